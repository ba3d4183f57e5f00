/*
 * Lets the player type a twelve-character reward code, check it against codes already redeemed on
 * this device, and send it to the server. The input's validator rejects anything past twelve
 * characters or anything other than letters and digits, and it upper-cases letters. OnInput
 * mirrors the text into a label with a dash after every four characters and enables submit only at
 * full length. OnSubmit shows a cancellable wait panel and sends the request; on success the reply
 * records the code and grants the rewarded items.
 */
using System.Text.RegularExpressions;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Store.RewardCode;
using UnityEngine;

public class RedeemCodePanel : UISingletonScreen<RedeemCodePanel>
{
    [SerializeField] [Header ("-Variables-")] private UIInput p_Input;
    [SerializeField] private UILabel p_Label;
    [SerializeField] private UIButton p_Button;
    /// <summary>
    /// Cleared when the wait panel is cancelled so that the reply's messages are skipped; it is
    /// reset to true on each submit.
    /// </summary>
    private bool p_Active = true;
    
    public override void ShowMenu()
    {
        // Opening the panel clears any previous entry and disables submit until twelve characters
        // are typed.
        p_Input.value = string.Empty;
        p_Label.text = string.Empty;
        p_Button.isEnabled = false;
        base.ShowMenu();
    }
    
    protected override string m_ScreenName
    {
        get { return "RedeemCodeEntry"; }
    }
    
    public override void Start()
    {
        p_Input.onValidate = p_OnValidate;
        base.Start();
    }
    
    protected override void BackButton()
    {
        base.BackButton();
    }
    
    public void OnInput()
    {
        string newLabel = p_Input.value;
        // Each pass inserts a missing dash at every fifth position: "ABCDEFGHIJKL" becomes
        // "ABCD-EFGHIJKL" at index 4, then "ABCD-EFGH-IJKL" at index 9, and the loop ends at
        // length 14.
        for (int i = 4; i < newLabel.Length; i += 5)
        {
            if (newLabel[i] != '-')
            {
                newLabel = newLabel.Insert(i, "-");
            }
        }
        p_Label.text = newLabel;
        p_Button.isEnabled = p_Input.value.Length == 12;
    }
    
    public void OnSubmit()
    {
        if (p_Input.value.Length == 12)
        {
            Debug.Log("[Redeem Code] Sending redeem code for verification.");
            
            string redeemHistory = null;
            // Redeemed codes are kept as one comma-separated setting; a match shows the
            // already-redeemed message and sends nothing.
            if (User.Instance.GetSetting("RedeemCodes", out redeemHistory))
            {
                string[] pastCodes = redeemHistory.Split(',');
                foreach (string pastCode in pastCodes)
                {
                    if (p_Input.value == pastCode)
                    {
                        Message.Instance
                            .DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode),
                                                  LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_AlreadyRedeemed));
                        return;
                    }
                }
            }
            
            p_Active = true;
            UI.Instance.DisplayWaitPanelWithCancelButton(true);
            // The handler unsubscribes itself when back is pressed, and the reply callback also
            // unsubscribes it.
            UI.Instance.OnWaitBackButtonPressed += p_WaitBackPressed;
            
            var request = new RedeemRewardCode();
            request.RewardCode = p_Input.value;
             
            var options = new FuzzNetClient.BasicFuzzNetter.Options();
            options.networkErrorAsFuzzNetError = true;
            
            // The code is captured here because the input is cleared before the code is added to
            // the history on success.
            string goodCode = string.Copy(p_Input.value);
            
            request.fuzznetRequestCompleteCallback = lResult =>
            {
                UI.Instance.DisplayWaitPanelWithCancelButton(false);
                UI.Instance.OnWaitBackButtonPressed -= p_WaitBackPressed;
                
                if (lResult.fuzznetError == null)
                {
                    HideMenu();
                    p_Input.value = string.Empty;
                    
                    // Appends to the stored history, or starts it with this code when none is
                    // stored.
                    if (User.Instance.GetSetting("RedeemCodes", out redeemHistory))
                    {
                        redeemHistory = redeemHistory + "," + goodCode;
                        User.Instance.SetSetting("RedeemCodes", redeemHistory);
                    }
                    else
                    {
                        User.Instance.SetSetting("RedeemCodes", goodCode);
                    }
                    
                    var response = (RedeemRewardCodeResponse)lResult.fuzznetResponse;
                    
                    foreach(StoreItem item in response.RewardItems)
                    { 
                        // Null entries in the reward list are skipped.
                        if (item == null) continue;
                        Debug.Log("[Redeem Code] Awarding store item: " + item.Name);
                        StoreManager.Instance.ProcessItemRewards(item);
                    }
                     
                    GetLabel("ManagedLabel MainMenuBoards").text = UI.Instance.m_Skateboards.ToString();
                    
                    // Rewards and history are already applied at this point, so a cancelled wait
                    // still grants them and only the message is dropped.
                    if (!p_Active) return;

                    Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode),
                                                                             LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_Accepted));
                }
                else
                {
                    if (!p_Active) return;
                    
                    // Each known error type maps to its own message; any other error shows a
                    // generic message and is logged.
                    if (lResult.fuzznetError as NoSuchRewardCode != null)
                    {
                        Message.Instance
                            .DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode),
                                                  LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_DoesNotExist));
                    }
                    else if (lResult.fuzznetError as FuzzNetClient.FuzznetNetworkAccessError != null)
                    {
                        Message.Instance.DisplayConnectionRequired();
                    }
                    else if (lResult.fuzznetError as FuzzNetClient.DownForMaintenanceError != null)
                    {
                        Message.Instance
                            .DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode),
                                                  LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_CannotProcess));
                    }
                    else
                    {
                        Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode),
                                                                                 LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RedeemCode_Error));
                        Debug.LogError(string.Format("[Redeem Code] Encountered an unexpected FuzzNetError: {0}", lResult.fuzznetError.message));
                    }
                }
            };
            
            GameController.Instance.fuzzNetter.Send(request, options);
        }
        else
        {
            Debug.LogError("[Redeem Code] Allowed submission click on invalid code.");
        }
    }
    
    private void p_WaitBackPressed()
    {
        UI.Instance.OnWaitBackButtonPressed -= p_WaitBackPressed;
        p_Active = false;
    }
    
    private char p_OnValidate(string lText, int lCharIndex, char lAddedChar)
    {
        // Returning the null character rejects the keystroke, which caps the entry at twelve
        // characters.
        if (lText.Length >= 12)
        {
            return '\0';
        }
        
        string chr = new string(lAddedChar, 1);
        if (new Regex("[a-zA-Z0-9]").IsMatch(chr))
        {
            // For example, typing 'k' enters 'K'; punctuation and spaces are refused.
            return chr.ToUpper()[0];
        }
        
        return '\0';
    }
}
