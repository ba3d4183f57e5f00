using System;

/// <summary>
/// The screen shown over a run the player has paused.
/// </summary>
public class PauseMenu : UISingletonScreen<PauseMenu>
{
    /// <summary>
    /// Hiding the menu, by its resume or its back button, sets the run going again.
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();
        UnityEngine.Time.timeScale = 1f;
    }
}

/// <summary>
/// The screen shown while the game loads, with how far it has got (0 to 1).
/// </summary>
public class LoadingScreen : UISingletonScreen<LoadingScreen>
{
    public UILabel m_ProgressLabel;

    public float Progress { get; private set; }

    public void SetLoadingProgress(float progress)
    {
        Progress = progress;
        if (m_ProgressLabel != null) m_ProgressLabel.text = UnityEngine.Mathf.RoundToInt(progress * 100f) + "%";
    }
}

/// <summary>
/// The screen that tells the player of their reward for connecting to Facebook.
/// </summary>
public class FacebookReward : UISingletonScreen<FacebookReward>
{
}

/// <summary>
/// The screen that opens a mystery box of the type set before it is shown, and gives the player its prize.
/// </summary>
public class MysteryBoxRewardsPage : UISingletonScreen<MysteryBoxRewardsPage>
{
    private static MysteryBoxManager.EMysteryBoxType s_Type;

    public static void SetType(MysteryBoxManager.EMysteryBoxType type)
    {
        s_Type = type;
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        MysteryBoxManager boxes = MysteryBoxManager.Instance;
        boxes.RewardPlayerForPrize(boxes.GenerateRandomPrize(s_Type));
    }
}

/// <summary>
/// A simple message to the player: a title and a text, with a button, which can carry its own label, that closes
/// it and calls onClose.
/// </summary>
public class Message : UISingletonScreen<Message>
{
    public UILabel m_Title;
    public UILabel m_Body;
    public UILabel m_ButtonLabel;

    private Action m_OnClose;

    public void DisplaySimpleMessage(string title, string body, Action onClose = null, string buttonLabel = null)
    {
        m_Title.text = title;
        m_Body.text = body;
        if (buttonLabel != null && m_ButtonLabel != null) m_ButtonLabel.text = buttonLabel;
        m_OnClose = onClose;
        ShowMenu();
    }

    public void OnClosePressed()
    {
        HideMenu();
        Action onClose = m_OnClose;
        m_OnClose = null;
        if (onClose != null) onClose();
    }

    /// <summary>
    /// Back does what the message's button does.
    /// </summary>
    protected override void BackButton()
    {
        OnClosePressed();
    }

    /// <summary>
    /// Tells the player that this needs the game to be online.
    /// </summary>
    public void DisplayConnectionRequired()
    {
        LocalisationManager strings = LocalisationManager.Instance;
        DisplaySimpleMessage(strings.GetLocalisation(LocalisationEnum.OfflineMsgTitle), strings.GetLocalisation(LocalisationEnum.OfflineMsgBody));
    }
}

/// <summary>
/// A store screen of which UI holds one.
/// </summary>
public class ShopBaseSingleton<T> : UISingletonScreen<T> where T : UIScreen
{
}

/// <summary>
/// The last screen of the weekly hunt event.
/// </summary>
public class CelebrityScoopEndFlow : UISingletonScreen<CelebrityScoopEndFlow>
{
}

/// <summary>
/// Offers the weekly hunt's grand prize for sale.
/// </summary>
public class CelebrityScoopUpsellPopup : UISingletonScreen<CelebrityScoopUpsellPopup>
{
}

/// <summary>
/// The page shown over a run, with the weekly hunt's token counter.
/// </summary>
public class HUDEndlessPage : UIScreen
{
    public UnityEngine.GameObject m_tokenHUDRef;

    /// <summary>
    /// Back does nothing in a run.
    /// </summary>
    protected override void BackButton()
    {
    }
}

/// <summary>
/// The small store that opens over other screens to buy coins.
/// </summary>
public class MiniShopPopup : ShopBaseSingleton<MiniShopPopup>
{
}

/// <summary>
/// Asks the player to rate the game, on its store page.
/// </summary>
public class RateMeScreen : UISingletonScreen<RateMeScreen>
{
    public void OpenAppStoreURL()
    {
        UnityEngine.Application.OpenURL(BuildConfig.GetData("AppStoreURL"));
    }
}

/// <summary>
/// Shows a new player how to buy in the store; once done, it is done for good.
/// </summary>
public class PurchaseTutorial : UISingletonScreen<PurchaseTutorial>
{
    public bool IsTutorialComplete()
    {
        bool complete;
        User.Instance.GetSetting("PurchaseTutorialComplete", out complete);
        return complete;
    }
}
