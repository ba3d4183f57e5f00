using System;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// Holds the screens' panels as its children and shows or hides them by name.
/// </summary>
public class UI : SingletonMonoBehaviour<UI>
{
    public event Action<UIPanel> OnPanelEnabled;
    public event Action<UIPanel> OnPanelDisabled;
    /// <summary>
    /// The player cancelled the wait panel with its back button.
    /// </summary>
    public event Action OnWaitBackButtonPressed;

    public GameObject m_MainCameraGO;

    private GameController.backButtonDelegate m_BackButtonBeforeWait;

    /// <summary>
    /// The page shown over a run.
    /// </summary>
    public HUDEndlessPage GetHUDEndlessPage { get { return GetComponentInChildren<HUDEndlessPage>(true); } }

    /// <summary>
    /// The player's skateboards.
    /// </summary>
    public int m_Skateboards
    {
        get
        {
            int boards;
            User.Instance.GetSetting("Boost_Skateboard", out boards);
            return boards;
        }
    }

    /// <summary>
    /// Shows or hides the panel of that name and returns it, or null when UI holds no such panel.
    /// </summary>
    public UIPanel DisplayPanel(string panelName, bool show)
    {
        UIPanel panel = GetPanel(panelName);
        if (panel != null)
        {
            panel.gameObject.SetActive(show);
            Action<UIPanel> handler = show ? OnPanelEnabled : OnPanelDisabled;
            if (handler != null) handler(panel);
        }
        return panel;
    }

    public UIPanel GetPanel(string panelName)
    {
        return FindChild<UIPanel>(panelName);
    }

    public UISprite GetSprite(string spriteName)
    {
        return FindChild<UISprite>(spriteName);
    }

    public UILabel GetLabel(string labelName)
    {
        return FindChild<UILabel>(labelName);
    }

    public void SetSprite(UISprite sprite, string spriteName)
    {
        sprite.spriteName = spriteName;
    }

    /// <summary>
    /// Shows or hides the "WaitPanel" over the screens while the game waits for the server; while it shows, the
    /// back button cancels the wait, and once it is hidden the back button does what it did before.
    /// </summary>
    public void DisplayWaitPanelWithCancelButton(bool show)
    {
        DisplayPanel("WaitPanel", show);
        if (GameController.Instance == null) return;
        if (show) m_BackButtonBeforeWait = GameController.Instance.BackButtonFN;
        GameController.Instance.BackButtonFN = show ? (GameController.backButtonDelegate)WaitBackButton : m_BackButtonBeforeWait;
    }

    private void WaitBackButton()
    {
        DisplayPanel("WaitPanel", false);
        if (OnWaitBackButtonPressed != null) OnWaitBackButtonPressed();
    }

    /// <summary>
    /// The loading screen shows while the game loads.
    /// </summary>
    public void BeginGame()
    {
        LoadingScreen.Instance.ShowMenu();
    }

    /// <summary>
    /// Loading is done: the main menu replaces the loading screen, and there the back button leaves the game.
    /// </summary>
    public void LoadingEndCallback()
    {
        LoadingScreen.Instance.HideMenu();
        ShowMainMenu();
    }

    private void ShowMainMenu()
    {
        FindChild<UIScreen>("MainMenu").ShowMenu();
        GameController.Instance.BackButtonFN = ExitApplicationCallback;
    }

    public void Start()
    {
        if (GameController.Instance != null) GameController.Instance.OnDidBeginState += OnGameStateBegan;
    }

    /// <summary>
    /// The screens follow the game: a run shows its page in place of the main menu, which is shown again when the
    /// game comes back from a run.
    /// </summary>
    private void OnGameStateBegan(GameController.State oldState, GameController.State newState)
    {
        if (newState == GameController.State.Intro)
        {
            FindChild<UIScreen>("MainMenu").HideMenu();
            GetHUDEndlessPage.ShowMenu();
        }
        else if (newState == GameController.State.MainMenu && oldState > GameController.State.MainMenu)
        {
            GetHUDEndlessPage.HideMenu();
            ShowMainMenu();
        }
    }

    /// <summary>
    /// The back button on the main menu leaves the game.
    /// </summary>
    public void ExitApplicationCallback()
    {
        Application.Quit();
    }

    /// <summary>
    /// The character on the menus shows the player's current choice and outfit again.
    /// </summary>
    public void FrontendCharacterUpdate()
    {
        CharacterManager.Instance.ResetCharacter();
    }

    public void InitStore(StoreFront[] storeFronts)
    {
        StoreManager.Instance.StoreFronts = storeFronts;
    }

    /// <summary>
    /// The screens that show the player's settings, such as their coins, read them again.
    /// </summary>
    public void UpdateValues()
    {
        foreach (Transform screen in transform)
        {
            screen.BroadcastMessage("UpdateValues", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void DestroyItemNGUI(GameObject item)
    {
        item.transform.parent = null;
        Destroy(item);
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
