using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen of the game, shown through its panel in UI. The screen shown last is the top screen; when it is hidden,
/// the one shown before it is on top again.
/// </summary>
public class UIScreen : MonoBehaviour
{
    /// <summary>
    /// The screens shown, popups too, in the order they were shown.
    /// </summary>
    private static readonly List<UIScreen> s_Shown = new List<UIScreen>();

    public static UIScreen TopScreen
    {
        get
        {
            s_Shown.RemoveAll(screen => screen == null);
            return s_Shown.FindLast(screen => !screen.m_Popup);
        }
    }

    /// <summary>
    /// The name of the screen's panel in UI; the screen object's own name unless a screen says otherwise.
    /// </summary>
    protected virtual string m_ScreenName { get { return name; } }

    public string ScreenName { get { return m_ScreenName; } }

    /// <summary>
    /// A popup shows over the top screen and does not take its place.
    /// </summary>
    protected bool m_Popup;

    private GameController.backButtonDelegate m_ReplacedBackButton;

    protected UI UiInstance { get { return UI.Instance; } }

    public bool IsScreenActive
    {
        get
        {
            UIPanel panel = UI.Instance.GetPanel(m_ScreenName);
            return panel != null && panel.gameObject.activeInHierarchy;
        }
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Shows the screen on top, where the back button closes it; once it is hidden, the back button does what it did
    /// before.
    /// </summary>
    public virtual void ShowMenu()
    {
        UI.Instance.DisplayPanel(m_ScreenName, true);
        LeaveBackChain();
        s_Shown.Add(this);
        if (GameController.Instance == null) return;
        if (GameController.Instance.BackButtonFN != BackButton) m_ReplacedBackButton = GameController.Instance.BackButtonFN;
        GameController.Instance.BackButtonFN = BackButton;
    }

    public virtual void HideMenu()
    {
        UI.Instance.DisplayPanel(m_ScreenName, false);
        LeaveBackChain();
        if (GameController.Instance != null && GameController.Instance.BackButtonFN == BackButton) GameController.Instance.BackButtonFN = m_ReplacedBackButton;
    }

    /// <summary>
    /// The screen is no longer shown where it was: a shown screen that had replaced this screen's back takes what
    /// this screen had replaced instead, so that back always goes through the screens still shown.
    /// </summary>
    private void LeaveBackChain()
    {
        s_Shown.Remove(this);
        foreach (UIScreen screen in s_Shown)
        {
            if (screen != null && screen.m_ReplacedBackButton == BackButton) screen.m_ReplacedBackButton = m_ReplacedBackButton;
        }
    }

    protected virtual void BackButton()
    {
        HideMenu();
    }

    protected UILabel GetLabel(string labelName)
    {
        return UI.Instance.GetLabel(labelName);
    }
}
