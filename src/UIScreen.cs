using UnityEngine;

/// <summary>
/// A screen of the game, shown through its panel in UI.
/// </summary>
public class UIScreen : MonoBehaviour
{
    /// <summary>
    /// The name of the screen's panel in UI; the screen object's own name unless a screen says otherwise.
    /// </summary>
    protected virtual string m_ScreenName { get { return name; } }

    public virtual void ShowMenu()
    {
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel(m_ScreenName, true);
    }
}
