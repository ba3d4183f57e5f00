/// <summary>
/// A screen made of several child pages of type T, one shown at a time.
/// </summary>
public class MultiChildMenu<T> : UISingletonScreen<MultiChildMenu<T>> where T : UnityEngine.Component
{
    /// <summary>
    /// Shows the screen with the page of that name open and the other pages closed.
    /// </summary>
    public void ShowMenuWithTarget(string target)
    {
        ShowMenu();
        foreach (T page in GetComponentsInChildren<T>(true))
        {
            page.gameObject.SetActive(page.name == target);
        }
    }
}
