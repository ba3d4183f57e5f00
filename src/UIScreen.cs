using UnityEngine;

/// <summary>
/// A screen of the game, shown through its panel in UI. The screen shown last is the top screen.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public static UIScreen TopScreen { get; private set; }

    /// <summary>
    /// The name of the screen's panel in UI; the screen object's own name unless a screen says otherwise.
    /// </summary>
    protected virtual string m_ScreenName { get { return name; } }

    public string ScreenName { get { return m_ScreenName; } }

    public bool IsScreenActive
    {
        get
        {
            UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_ScreenName);
            return panel != null && panel.gameObject.activeInHierarchy;
        }
    }

    public virtual void ShowMenu()
    {
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel(m_ScreenName, true);
        TopScreen = this;
    }

    public virtual void HideMenu()
    {
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel(m_ScreenName, false);
        if (TopScreen == this) TopScreen = null;
    }
}
