using UnityEngine;

/// <summary>
/// Holds the screens' panels as its children and shows or hides them by name.
/// </summary>
public class UI : SingletonMonoBehaviour<UI>
{
    /// <summary>
    /// Shows or hides the panel of that name and returns it, or null when UI holds no such panel.
    /// </summary>
    public UIPanel DisplayPanel(string panelName, bool show)
    {
        UIPanel panel = FindChild<UIPanel>(panelName);
        if (panel != null)
        {
            panel.gameObject.SetActive(show);
        }
        return panel;
    }

    public UISprite GetSprite(string spriteName)
    {
        return FindChild<UISprite>(spriteName);
    }

    private T FindChild<T>(string objectName) where T : Component
    {
        foreach (T child in GetComponentsInChildren<T>(true))
        {
            if (child.name == objectName) return child;
        }
        return null;
    }
}
