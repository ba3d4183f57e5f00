using UnityEngine;

/// <summary>
/// A screen of the player's friends, filled from the server: shown online it asks for its content (OnConnected),
/// with the loading indicator up until the list is built; offline, or on a failed request, it shows the error.
/// </summary>
public class SocialPageBase : UIScreen
{
    public UIScrollView m_FFGrid;
    public UITable m_ItemTable;
    public GameObject m_ListTemplate;
    public GameObject m_DragControll;
    public GameObject m_LoadingIndicator;

    public override void ShowMenu()
    {
        base.ShowMenu();
        if (GameController.Instance.HasInternet)
        {
            OnConnected();
        }
        else
        {
            _DisplayError(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NeedConnection));
        }
    }

    protected virtual void OnConnected()
    {
        m_LoadingIndicator.SetActive(true);
        m_DragControll.SetActive(false);
    }

    protected void _DisplayError(string message)
    {
        m_LoadingIndicator.SetActive(false);
        Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title), message);
    }
}
