/*
 * Runs a gift box cutscene screen in two modes. In Give mode the player opens boxes counted in
 * HugoController.GiftBoxesCollected, and each box gives a random prize to send to a friend or
 * skip. In Receive mode it opens a friend's gift bulletin, rewards the player and marks the
 * bulletin read. Control passes from ShowMenu to SetupGifting and OpenPressed, then to Update,
 * which animates the prize until the Gift or Continue button appears; Skip, Continue or a sent
 * gift then lead to MysteryBoxFadeToBlackComplete. That step loops back to SetupGifting while Give
 * mode has boxes left; otherwise it restores the cameras and hides the page, which reports the
 * outcome to the receive callback. Receive mode needs the bulletin overload of ShowMenu, because
 * setup reads the sender from m_RecievingData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.HugoTrollRace2.Gifting;
using FuzzNetClient.Leaderboards.Standard;

public class GiftBoxPage : UISingletonScreen<GiftBoxPage>
{
    /// <summary>
    /// Chooses the button group, the header text and the button shown when the animation ends; it
    /// is set on every ShowMenu call.
    /// </summary>
    public enum GiftingMode
    {
        Give,
        Recieve
    }

    public AnimationCurve mysteryBoxScaleAnimation;
    public Transform CharacterHackTransform;

    public float kMysteryBoxAnimDuration = 1f;

    [SerializeField]
    UILabel m_HeaderLabel;

    [SerializeField]
    GameObject m_FriendPanel;

    [SerializeField]
    UITexture m_FriendTexture;

    [SerializeField]
    UILabel m_FriendName;

    [SerializeField]
    [Header("-= Give Mode Buttons =-")]
    GameObject m_GiveButtonGroup;

    [SerializeField]
    GameObject m_GiveOpenButton;

    [SerializeField]
    GameObject m_GiftButton;

    [SerializeField]
    GameObject m_SkipButton;

    [SerializeField]
    [Header("-= Receive Mode Buttons =-")]
    GameObject m_ReceiveButtonGroup;

    [SerializeField]
    GameObject m_ReceiveOpenButton;

    [SerializeField]
    GameObject m_ContinueButton;

    /// <summary>
    /// Points at the give or the receive open button, chosen by mode in ShowMenu and shown again by
    /// SetupGifting.
    /// </summary>
    GameObject m_OpenButton;

    /// <summary>
    /// Holds the animation state for the opened prize. A target above zero means Update is still
    /// animating, while the remaining time counts down from kMysteryBoxAnimDuration to zero.
    /// </summary>
    int mysteryBoxTarget = 0;
    float mysteryBoxAnimRemain = 0;
    Transform mysteryBoxPrize;
    string mysteryBoxPrizeFormat;
    MysteryBoxPrizeDistribution.MysteryBoxPrize mysteryBoxReward = null;

    GiftingMode m_Mode;
    GiftBulletin m_RecievingData;
    System.Action<bool> m_GiftRecieveCallback;
    Texture2D m_LoadedProfilePic;
    static Texture2D m_StaticTempTexture;

    protected override string m_ScreenName { get { return "GiftBoxInternal"; } }

    public override void ShowMenu()
    {
        ShowMenu( GiftingMode.Give );
    }

    protected override void BackButton()
    {
        SkipPressed();
    }

    public void ShowMenu( GiftingMode lMode = GiftingMode.Give )
    {
        // Receive mode is shown as a popup, and m_Popup is assigned before the base ShowMenu call.
        m_Popup = lMode == GiftingMode.Recieve;

        base.ShowMenu();

        m_ContinueButton.SetActive(false);

        this.m_Mode = lMode;

        if (m_Mode == GiftingMode.Give)
        {
            m_FriendPanel.SetActive(false);
            m_SkipButton.SetActive(true);
            m_ReceiveButtonGroup.SetActive(false);
            m_GiveButtonGroup.SetActive(true);
            m_OpenButton = m_GiveOpenButton;
        }
        else
        {
            m_ReceiveButtonGroup.SetActive(true);
            m_GiveButtonGroup.SetActive(false);
            m_FriendPanel.SetActive(true);
            m_SkipButton.SetActive(false);
            // The picture loads in the background while the name is set at once; a null image URL
            // leaves the texture unchanged.
            StartCoroutine(LoadSocialNetworkProfilePictureAsync(m_RecievingData.Sender.ImageUrl, m_FriendTexture, m_RecievingData.Sender.DisplayName));
            m_FriendName.text = m_RecievingData.Sender.DisplayName;
            m_OpenButton = m_ReceiveOpenButton;
        }

        HugoController.Instance.m_HugoTransform.position = CharacterHackTransform.position;
        HugoController.Instance.m_HugoTransform.rotation = CharacterHackTransform.rotation;

        SetupGifting();
    }

    /// <summary>
    /// The bulletin and callback are stored before showing, because the receive path of ShowMenu
    /// reads the sender straight away.
    /// </summary>
    public void ShowMenu(GiftBulletin lGiftBulletin, System.Action<bool> lCallback)
    {
        this.m_GiftRecieveCallback = lCallback;
        m_RecievingData = lGiftBulletin;
        ShowMenu(GiftingMode.Recieve);
    }

	public override void HideMenu() {
		base.HideMenu();
        // However a received gift ends, its callback learns whether it was opened.
        System.Action<bool> callback = m_GiftRecieveCallback;
        // The bulletin is cleared only in OpenPressed, after a known gift is marked read. So true
        // means the gift was opened, and false covers an unknown gift type or leaving before
        // opening.
        bool received = m_RecievingData == null;
        m_GiftRecieveCallback = null;
        m_RecievingData = null;
        if (callback != null) callback(received);
    }

    public void GiftTheGift( LeaderboardEntry entry )
    {
        // The prize is captured for the metrics logged in the callback. The confirmation message
        // appears straight after sending, without waiting for the reply, and closing it exits the
        // page even if boxes remain.
        MysteryBoxPrizeDistribution.MysteryBoxPrize gift = mysteryBoxReward;
        // Show Gifted
        SendGift sendGiftRequest = new SendGift()
        {
            GiftType = mysteryBoxReward.m_Id,
            Quantity = mysteryBoxReward.quantityAwarded,
            TargetIdentifier = entry.User.Identifier,
            fuzznetRequestCompleteCallback = ( lReq ) =>
                {
                    Dictionary<string, string> parameters;

                    if( lReq.fuzznetError != null )
                    {
                        parameters = new Dictionary<string, string>();
                        parameters.Add( "status", "server_error" );
                        parameters.Add( "message", lReq.fuzznetError.message );
                        MetricsManager.LogEventWithParameters( "Gifting", parameters );
                        return;
                    }
                    else
                    { 
                        // Update local model
                        MissionManager.Instance.IncrementMissionScore( Mission.EObjectiveType.k_sendGifts);

                        parameters = new Dictionary<string, string>();
                        parameters.Add("status", "gifted");
                        parameters.Add("gift", gift.m_Id);
                        parameters.Add("quantity",gift.quantityAwarded.ToString());

                        MetricsManager.LogEventWithParameters("Gifting", parameters);
                    }

                }
        };

        GameController.Instance.fuzzNetter.Send( sendGiftRequest, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true } );

        Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.GiftSent.ToString()), string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.GiftSentMessage.ToString()), entry.User.DisplayName), MysteryBoxExitCallback);
    }

    public void SetupGifting() {
        // Clearing the reward marks the box as unopened, which SkipPressed checks to decide
        // whether a box must still be used up.
        mysteryBoxReward = null;
        m_GiftButton.SetActive(false);
        m_OpenButton.SetActive(true);

        if (m_Mode == GiftingMode.Give ) 
        {
            m_HeaderLabel.text = LocalisationManager.Instance.GetLocalisation("LuckyGiftDesc");
            m_ContinueButton.SetActive(false);
        }
        else
        {
            m_HeaderLabel.text = LocalisationManager.Instance.GetLocalisation("GiftReceivedMessage");

            m_ContinueButton.SetActive(false);
            m_SkipButton.SetActive( false );
        }

        // Swaps the main camera for the cutscene camera at depth 15. It hides every child of the
        // mystery box object, then shows only GiftBox.
        UiInstance.m_MainCameraGO.SetActive(false);

        CutsceneManager.Instance.StopCutscene();
        CutsceneManager.Instance.CutsceneCameraGameObject = true;
        CutsceneManager.Instance.CutsceneCamera.depth = 15;
        HugoController.Instance.m_CutsceneMysteryBox.SetActive(true);
        
        for( int i = 0; i < HugoController.Instance.m_CutsceneMysteryBox.transform.childCount; ++i )
        {
            HugoController.Instance.m_CutsceneMysteryBox.transform.GetChild(i).gameObject.SetActive( false );
        }
            
        Transform giftBox = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild( "GiftBox" );
        giftBox.gameObject.SetActive( true );
        CameraController.Instance.CurveWorld = true;
    }
        
    public IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture, string displayName)
    {
        if (url == null)
        {
            yield break;
        }

        // After a successful download, the image is copied into a new RGB24 texture without
        // mipmaps and the temporary non-readable texture is destroyed at once. The request is
        // disposed on both the error and success paths.
        WWW getImageWWW = new WWW(url);
        yield return getImageWWW;

        if (!string.IsNullOrEmpty(getImageWWW.error))
        {
            MoonBug.Log("[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error);
        }
        else
        {
            m_StaticTempTexture = getImageWWW.textureNonReadable;
            m_StaticTempTexture.name = "www_image_" + displayName;
            m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGB24, false);
            m_LoadedProfilePic.name = "ProfilePic_" + displayName;

            getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
            texture.mainTexture = m_LoadedProfilePic;

            DestroyImmediate(m_StaticTempTexture);
        }

        getImageWWW.Dispose();
    }

    public void OpenPressed()
    {
        m_OpenButton.SetActive(false);

        if (m_Mode == GiftingMode.Give)
        {
            // Each opened box uses up one collected gift box and rolls a random prize from the
            // gift prize table.
            HugoController.Instance.GiftBoxesCollected--;
            mysteryBoxReward = MysteryBoxManager.Instance.GenerateRandomPrize(MysteryBoxManager.EMysteryBoxType.Gift);
        }
        else
        {
            mysteryBoxReward = null;
            // Only the first rarity's prize list is searched for the bulletin's gift type, and the
            // matching entry takes the quantity the friend sent.
            List<MysteryBoxPrizeDistribution.MysteryBoxPrize> lPrizesList = MysteryBoxManager.Instance.giftMysteryBox.m_rarities[0].prizes;

            for( int i = 0; i < lPrizesList.Count; ++i )
            {
                if( lPrizesList[i].m_Id == m_RecievingData.GiftType)
                {
                    mysteryBoxReward = lPrizesList[i];
                    mysteryBoxReward.quantityAwarded = m_RecievingData.Quantity;
                    break;
                }
            }

            // A gift type this game does not know is left unread and the page closes.
            if (mysteryBoxReward == null)
            {
                MysteryBoxExitCallback();
                return;
            }

            // The bulletin is marked read by a request that nothing waits on, and the prize is
            // granted locally at once. Clearing m_RecievingData afterwards is what makes HideMenu
            // report true.
            MarkBulletinsAsRead request = new MarkBulletinsAsRead()
            {
                Identifiers = new string[] { m_RecievingData.Identifier }
            };

            GameController.Instance.fuzzNetter.Send( request );

            MysteryBoxManager.Instance.RewardPlayerForPrize(mysteryBoxReward);

            m_RecievingData = null;
        }

        Transform giftBox = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild("GiftBox");
        // The prize model replaces the gift box under the cutscene object. Setting the target with
        // a full remaining time starts Update's animation.
        GameObject go = Instantiate( mysteryBoxReward.m_rewardModel ) as GameObject;
        mysteryBoxPrize = go.transform;
        Generic.ObjectAttach( mysteryBoxPrize, HugoController.Instance.m_CutsceneMysteryBox.transform );
        giftBox.gameObject.SetActive( false );
        mysteryBoxPrize.gameObject.SetActive( true );

        mysteryBoxTarget = mysteryBoxReward.quantityAwarded;
        mysteryBoxPrizeFormat = LocalisationManager.Instance.GetLocalisation( "MysteryBox_Prize" );
        mysteryBoxAnimRemain = kMysteryBoxAnimDuration;

        Transform effect = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild("OpenEffect");
        effect.gameObject.SetActive(true);
        ParticleSystem particleSystem = effect.GetComponent<ParticleSystem>();
        particleSystem.Play();
    }

    public void GiftPressed()
    {
        // The give dialog reports back through _GiftSendCallback. A cancelled send leaves this
        // page as it is, so the player can still skip.
        GiftBoxGive.Instance.SetGiftingCallback( _GiftSendCallback);
        GiftBoxGive.Instance.Display(mysteryBoxReward);
    }

    void _GiftSendCallback( bool lDidSend )
    {
        if ( lDidSend )
        {
            MysteryBoxFadeToBlackComplete();
        }
        else
        {
            
        }
    }

    public void SkipPressed()
    {
        // Track that the gifts were skipped
        if (m_Mode == GiftingMode.Give)
        {
            // Each box is used up exactly once: either here, when it is skipped unopened and
            // logged as Unknown, or earlier in OpenPressed.
            if (mysteryBoxReward != null)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("status", "skipped");
                parameters.Add("gift", mysteryBoxReward.m_Id);
                parameters.Add("quantity", mysteryBoxReward.quantityAwarded.ToString());
                MetricsManager.LogEventWithParameters("Gifting", parameters);
            }
            else
            {
                HugoController.Instance.GiftBoxesCollected--;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("status", "skipped");
                parameters.Add("gift", "Unknown");
                parameters.Add("quantity", "Unknown");
                MetricsManager.LogEventWithParameters("Gifting", parameters);
            }
        }

        MysteryBoxFadeToBlackComplete();
    }

    public void RewardContinuePressed()
    {
        MysteryBoxFadeToBlackComplete();
    }

    void MysteryBoxFadeToBlackComplete()
    {
        // Destroying the prize and zeroing the target stops Update's animation before the next box
        // or the exit.
        if( mysteryBoxPrize != null )
        {
            Destroy(mysteryBoxPrize.gameObject);
        }

        mysteryBoxTarget = 0;

        // Give mode loops to another box while any remain: with 2 collected, opening one leaves 1
        // and the page resets for it. Receive mode always exits.
        if( m_Mode == GiftingMode.Give && HugoController.Instance.GiftBoxesCollected > 0 )
        {
            SetupGifting();    
        }
        else
        {
            MysteryBoxExitCallback();
        }
    }

    public void MysteryBoxExitCallback()
    {
        // Cancels any pending Invoke calls on this component before the cameras and world
        // curvature are restored and unused assets are unloaded.
        CancelInvoke();

        CutsceneManager.Instance.StopCutscene();
        UiInstance.m_MainCameraGO.SetActive(true);
        Resources.UnloadUnusedAssets();
        CameraController.Instance.CurveWorld = false;
        HideMenu();
    }

    public void Update() {
        if( IsScreenActive )
        {
            if (mysteryBoxTarget > 0)
            {
                mysteryBoxAnimRemain -= Time.deltaTime;
                // The scale curve is sampled at the elapsed fraction. With a duration of 1 and
                // 0.25 s remaining, it is sampled at t = 0.75.
                float scaleValue = mysteryBoxScaleAnimation.Evaluate((kMysteryBoxAnimDuration - mysteryBoxAnimRemain) / kMysteryBoxAnimDuration);
                mysteryBoxPrize.localScale = new Vector3(scaleValue, scaleValue, scaleValue);

                if (mysteryBoxAnimRemain <= 0)
                {
                    mysteryBoxAnimRemain = 0f;
                    // At the end, the header shows the full count with its plural label and the
                    // mode's next button appears.
                    m_HeaderLabel.text = string.Format(mysteryBoxPrizeFormat, mysteryBoxTarget, LocalisationManager.Instance.GetLocalisationPlural(mysteryBoxReward.m_Id, mysteryBoxTarget));

                    mysteryBoxTarget = 0;

                    if (m_Mode == GiftingMode.Give)
                        m_GiftButton.SetActive(true);
                    else
                    {
                        m_ContinueButton.SetActive(true);
                    }
                }
                else
                {
                    int val = mysteryBoxTarget;

                    // Counts above 10 tick up with elapsed time: target 40 with 0.25 of 1 s left
                    // shows (int)Lerp(0, 40, 0.75) = 30. Smaller counts show their final value
                    // throughout.
                    if (mysteryBoxTarget > 10)
                    {
                        val = (int)Mathf.Lerp(0, mysteryBoxTarget, 1f - (mysteryBoxAnimRemain / kMysteryBoxAnimDuration));
                    }

                    m_HeaderLabel.text = string.Format(mysteryBoxPrizeFormat, val, LocalisationManager.Instance.GetLocalisationPlural(mysteryBoxReward.m_Id, val));
                }
            }
        }
    }
}
