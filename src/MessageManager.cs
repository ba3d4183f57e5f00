/*
 * Queues pop-up messages by type and shows at most one at a time on the current top screen,
 * picking by the order of MessageTypes. CreateMessage resolves a message's MessageTypePriority and
 * adds it to the queue. Each frame, Update walks the types in list order, checks screen and
 * tutorial rules and ReadyToDisplayMessage, then shows the first ready message through ShowScreen,
 * either at once or later through DelayedShowPanel. The shown message stays in _activeMessage
 * until its panel is disabled, which blocks any further message, and m_CurrentTriggerCount caps
 * how many show until ResetTriggerEvent clears it. Last show times, run counts and first play date
 * are kept in User settings, and ResetTriggerEvent can replace MessageTypes once from server data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using System.Linq;

public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
    /// <summary>
    /// Static, so one debug window state is shared by every MessageManager instance.
    /// </summary>
    private static DebugWindow debugWin = new DebugWindow();

    public event Action<MessageData> OnMessageDisplayed;
    public string[] ActiveScreenNames;
    /// <summary>
    /// Update compares m_CurrentTriggerCount against this, so a value of 0 stops every message;
    /// ResetTriggerEvent can overwrite it from the server key MaxPopupsPerScreen.
    /// </summary>
    public int m_MaxTriggersPerScreen; // How many popups can we show per screen?
    /// <summary>
    /// Counts messages shown since the last ResetTriggerEvent or TestMessage call; a delayed
    /// message is counted only when DelayedShowPanel actually shows it.
    /// </summary>
    private int m_CurrentTriggerCount;
    /// <summary>
    /// Set the first time server override data is found, so the overrides are applied only once per
    /// instance.
    /// </summary>
    private bool m_CheckedServerOverrides;
    /// <summary>
    /// Runs started this session (see OnNewRunStarted); ReadyToDisplayMessage blocks types without
    /// allowOnFirstBoot until this reaches 1.
    /// </summary>
    private int m_MenuHits;
    /// <summary>
    /// A null value means no debug override; TestMessage sets it, and Update clears it once that
    /// type is shown or dropped.
    /// </summary>
    private string debugPrioritisePanel; //Any message of this type will be displayed as the next message with priority over all others.

    private string m_LastTriggerPanel = string.Empty;

    /// <summary>
    /// Display rules for one message type: displayBlackout and firstShownHours are in hours,
    /// firstShownRuns is a run count, and the server override key for showDelay names it in
    /// seconds.
    /// </summary>
    [Serializable]
    public class MessageTypePriority
    {
        public string typeName;
        [UnityEngine.Serialization.FormerlySerializedAs("param1")]
        public string panelName;
        public float displayBlackout;
        public float showDelay;
        public bool removeIfNotReady;
        public bool allowOnFirstBoot;
        public bool allowBeforeTutorial;

        public override string ToString()
        {
            return "{MessageTypePriority:"+typeName+"}";
        }

        public float firstShownHours;
        public float firstShownRuns;
        public bool ignoredInChinaBuilds;

        // Screens this message may appear on.
        public List<string> activeScreens = new List<string>();
    }

    /// <summary>
    /// Index order is priority order: Update scans from index 0, so an earlier type wins when
    /// several are ready on the same frame.
    /// </summary>
    public List<MessageTypePriority> MessageTypes;

    // Managed at runtime.
    private List<MessageData> _messageQueue = new List<MessageData>();
    /// <summary>
    /// One queued request: the type name, the panel it will show on, and a free-form payload handed
    /// to the panel through IMessage.MessageSetup.
    /// </summary>
    public class MessageData
    {
        public string messageTypeName;
        public string panelName= null;
        public object messageData;

        private MessageTypePriority _messagePriorityRef = null;
        /// <summary>
        /// Resolved lazily by type name through the singleton's LookupMessagePriority, giving null
        /// for an unknown type; Update later overwrites it with the matching MessageTypes entry.
        /// </summary>
        public MessageTypePriority messagePriorityRef
        {
            get
            {
                if(_messagePriorityRef==null){
                    _messagePriorityRef=MessageManager.Instance.LookupMessagePriority(messageTypeName);
                }
                return _messagePriorityRef;
            }
            set
            {
                _messagePriorityRef = value;
            }
        }

        public override string ToString(){
            return "{MessageData:"+messageTypeName+"}";
        }
    }

    public int m_delayedMessageRetryInterval = 0;
    private MessageData _activeMessage = null;

    /// <summary>
    /// Non-null from the moment Update picks a message, including during a showDelay wait, until
    /// the panel named in it is disabled or DelayedShowPanel re-queues it.
    /// </summary>
    public MessageData GetActiveMessage()
    {
        return _activeMessage;
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    public void Start()
    {
        // The disable handler is what frees the manager to show the next queued message; the
        // enable handler does nothing.
        UI.Instance.OnPanelEnabled += UIPanelEnabled;
        UI.Instance.OnPanelDisabled += UIPanelDisabled;
        MoonBug.AddFunction(22, "Show MessageManager", ToggleDebugWindow);
    }

    private void UIPanelDisabled(UIPanel pPanel)
    {
        // Matches by panel name, so closing a message's panel clears _activeMessage and lets
        // Update pick another message on a later frame.
        if (_activeMessage != null && pPanel.name == _activeMessage.panelName)
        {
            _activeMessage = null;
        }
    }

    private void UIPanelEnabled(UIPanel pPanel)
    {

    }

    public void CreateMessage(string pMessageTypeName)
    {
        // Queues a message with no payload.
        CreateMessage(pMessageTypeName, null);
    }

    public void CreateMessage(string pMessageTypeName, object pMessageData)
    {
        // Check the typeName is valid.
        if (MessageTypes.FindIndex(t=>t.typeName==pMessageTypeName)==-1)
        {
            // Only logs; the missing priority entry then ends the call at the null check below.
            Debug.LogError("[MessageManager] Unknown messageType: "+pMessageTypeName);
        }

        MessageData msg = new MessageData();
        msg.messageTypeName = pMessageTypeName;
        msg.messageData = pMessageData;

        // Reading messagePriorityRef here triggers the lookup, so an unknown type or a type
        // without a panel name is never queued.
        if(msg.messagePriorityRef == null || msg.messagePriorityRef.panelName == null){
            Debug.Log("Invalid message data, no messagePriorityRef associated with data.");
            return;
        }
        
        // MessageSetup runs before the duplicate check, so the panel receives this payload even
        // when an older message of the same type stays queued instead.
        IMessage panelMessage = GetMessageInterface(msg.messagePriorityRef.panelName);
        if(panelMessage != null) {
            panelMessage.MessageSetup(msg);
        }
        
        // Don't double-up the queue
        foreach (MessageData m in _messageQueue){
            // At most one queued message per type: a second request for the same type is dropped,
            // keeping the first message's data.
            if (m.messageTypeName == pMessageTypeName){
                // already exists.
                return;
            }
        }
        
        _messageQueue.Add(msg);
    }

    public bool IsDebugMessagePending
    {
        get
        {
            return debugPrioritisePanel != null;
        }
    }

    /// <summary>
    /// Runs every frame, but picks nothing while no top screen exists or a message is active.
    /// </summary>
    public void Update()
    {
        if (UIScreen.TopScreen == null)
            return;

        bool tutorialComplete = PurchaseTutorial.Instance.IsTutorialComplete();
        
        // Process the message queue for if we should be showing anything right now.
        if (_messageQueue.Count > 0 && _activeMessage == null && m_CurrentTriggerCount < m_MaxTriggersPerScreen)
        {
            // By default every type index is scanned; a pending debug type narrows the range to
            // its own index so only that type can be picked.
            int min = 0;
            int max = MessageTypes.Count;

            if (IsDebugMessagePending)
            {
                min = MessageTypes.FindIndex(t => t.typeName == debugPrioritisePanel);
                if (min != -1)
                {
                    max = min + 1;
                }
                else
                {
                    DebugUtil.LogError("[MessageManager] Unrecognised debugPrioritisePanel:" + debugPrioritisePanel, null);
                    // An unknown debug type is cleared and the full range is scanned, since max
                    // still equals MessageTypes.Count.
                    min = 0;
                    debugPrioritisePanel = null;
                }
            }

            // Outer loop is by type priority, inner loop by queue order; while a debug type is
            // pending the tutorial gate below is skipped.
            for (int i=min; i<max; i++)
            {
                // Do we allow this type?
                if (!tutorialComplete && !MessageTypes[i].allowBeforeTutorial && !IsDebugMessagePending)
                {
                    continue;
                }
                // Types flagged this way are never shown by this loop, even for a debug request.
                if (MessageTypes[i].ignoredInChinaBuilds == true)
                {
                    continue;
                }

                // Can we show this type on the current screen?
                if (MessageTypes[i].activeScreens.FindIndex(s => s == UIScreen.TopScreen.ScreenName) != -1)
                {
                    //Does the queue contain one of these messages?
                    for (int j=0; j<_messageQueue.Count; j++)
                    {
                        // Only messages of type i are handled in this pass; others wait for their
                        // own type's turn.
                        MessageData msg = _messageQueue[j];
                        if (msg.messageTypeName==MessageTypes[i].typeName){
                            // Setting the reference to this message type for this object (as it holds all the parameters)
                            msg.messagePriorityRef = MessageTypes[i];

                            // We have a queued message of this type, which is in this message type's allowed screens.
                            // Is the type ready to display msg?
                            if (ReadyToDisplayMessage(msg, MessageTypes[i]))
                            {
                                // Set before any delay so no second message can start while a
                                // showDelay wait is running.
                                _activeMessage = msg;

                                // Create and save the trigger time for the message type before...
                                if (MessageTypes[i].showDelay > 0)
                                {
                                    // Scheduled through InvokeFF with the delay and the message;
                                    // the show time, trigger count and event are handled later in
                                    // DelayedShowPanel.
                                    this.InvokeFF("DelayedShowPanel", MessageTypes[i].showDelay, msg);
                                }
                                else{
                                    ShowScreen(msg.messagePriorityRef.panelName, true);
                                    // Create and save the trigger time for the message type.
                                    User.Instance.SetSetting("MM_"+msg.messageTypeName,(long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                                    // The setting saved just above is milliseconds since the Unix
                                    // epoch in UTC, which ReadyToDisplayMessage reads back for the
                                    // blackout check.
                                    m_CurrentTriggerCount++;
                                    if (OnMessageDisplayed != null)
                                    {
                                        OnMessageDisplayed(msg);
                                    }
                                }
                                // Recorded so that UIPanelDisabled can match the panel and clear
                                // _activeMessage when it closes.
                                _activeMessage.panelName = MessageTypes[i].panelName;
                                // Removed from the queue right away, so a later request of the
                                // same type is no longer rejected as a duplicate.
                                _messageQueue.Remove(msg);
                    
                                if (debugPrioritisePanel == MessageTypes[i].typeName)
                                {
                                    debugPrioritisePanel = null;
                                }
                                
                                // Exit from both loops.
                                return;
                            }
                            // else it's not the right time to show this message type.
                            else
                            {

                                // A not-ready message without removeIfNotReady stays queued and is
                                // retried every frame; with it, the message is dropped.
                                if (msg.messagePriorityRef.removeIfNotReady)
                                {
                                    _messageQueue.Remove(msg);
                                    if (debugPrioritisePanel == MessageTypes[i].typeName)
                                    {
                                        debugPrioritisePanel = null;
                                    }
                                    //since we have removed an element from the queue, we should reduce its index j by 1
                                    j--;
                                    // j was decremented because Remove shifted the next message
                                    // into slot j; without it that message would be skipped.
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// When showing, the panel's IMessage gets OnMessageManagerWillShow first; when hiding, it is
    /// not notified.
    /// </summary>
    public void ShowScreen(string panelName, bool show)
    {
        IMessage panelMessage = GetMessageInterface(panelName);
        if (panelMessage != null && show)
        {
            panelMessage.OnMessageManagerWillShow();
        }
        
        UIPanel panel = UI.Instance.GetPanel(panelName);
        // If the panel's parent has a UIScreen, the whole screen's menu is shown or hidden;
        // otherwise only the panel itself is toggled.
        UIScreen parentScreen = panel.transform.parent.GetComponent<UIScreen>();
        // should still get valid results where the panel is within a backdrop or timer sequence
        if (parentScreen)
        {
            if (show)
            {
                parentScreen.ShowMenu();
            }
            else
            {
                parentScreen.HideMenu();
            }
        }
        else
        {
            UI.Instance.DisplayPanel(panelName, show);
        }
    }

    /// <summary>
    /// Runs after showDelay: it shows the message only if the top screen is still one of the type's
    /// activeScreens and the per-screen cap is not yet reached.
    /// </summary>
    public void DelayedShowPanel(MessageManager.MessageData msg)
    {
        // The top screen may have changed during the delay, so activeScreens is checked again
        // here.
        if (UIScreen.TopScreen != null && Array.FindIndex(msg.messagePriorityRef.activeScreens.ToArray(), s => s==UIScreen.TopScreen.ScreenName) != -1)
        {
            // specified panel is active...
            if (m_CurrentTriggerCount < m_MaxTriggersPerScreen)
            {
                ShowScreen(msg.messagePriorityRef.panelName, true);
                // Create and save the trigger time for the message type.
                User.Instance.SetSetting("MM_" + msg.messageTypeName, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
                m_CurrentTriggerCount++;
            }
        }
        else
        {
            // Clearing _activeMessage and queuing the type anew lets Update pick it again later;
            // the original payload is not carried over.
            _activeMessage = null;
            CreateMessage(msg.messageTypeName);
            // re-queue message since top menu has changed
        }

        // Raised in every branch, including when the cap stopped the show or the message was
        // re-queued.
        if (OnMessageDisplayed != null)
        {
            OnMessageDisplayed(msg);
        }
    }

    /// <summary>
    /// Outside debug mode, the timing gates are checked in order: blackout since last show, minimum
    /// runs and hours since first play, and the first-boot rule; then the panel's own IMessage
    /// check decides.
    /// </summary>
    private bool ReadyToDisplayMessage(MessageData pMsg, MessageTypePriority pMsgType)
    {
        if (!IsDebugMessagePending)
        {
            // If the setting still holds 0, the date below is the epoch itself, so the blackout
            // check passes.
            long lastDisplayed = 0;
            User.Instance.GetSetting("MM_"+pMsg.messageTypeName, out lastDisplayed);
            long tickTime = new DateTime(1970, 1, 1).Ticks;
            // Turns stored epoch milliseconds back into a UTC date: for example 86,400,000 ms is
            // 864,000,000,000 ticks, one day after the epoch.
            DateTime date = new DateTime(lastDisplayed * TimeSpan.TicksPerMillisecond + tickTime, DateTimeKind.Utc);
            // Example: with displayBlackout 24 and a last show 10 hours ago, 10h <= 24h so the
            // message waits; at 0 hours only a show at exactly this moment blocks it.
            if (DateTime.UtcNow - date <= TimeSpan.FromHours(pMsgType.displayBlackout))
            {
                return false;
            }
            int runs = 0;
            User.Instance.GetSetting("NumberOfRuns", out runs);
            long firstPlayedDate = 0;
            User.Instance.GetSetting("FirstPlayedDate", out firstPlayedDate);
            // firstShownHours is turned into milliseconds: 2 hours adds 2 × 3,600,000 = 7,200,000
            // to FirstPlayedDate.
            long mandatoryDate = firstPlayedDate + (long)(pMsgType.firstShownHours * 1000f * 60f * 60f);
            long nowTime = FuzzNetTime.DateTimeToEpoch(System.DateTime.Now, false);

            // Both gates must pass: with firstShownRuns 3 and runs 2 the message waits, whatever
            // the elapsed time.
            if (runs < pMsgType.firstShownRuns || nowTime < mandatoryDate){
                return false;
            }

            // If this is a boot up MessageType, and we've run a game since boot:
            bool hasRunGames = this.m_MenuHits >= 1;
            // m_MenuHits is a field that starts at 0, so before the first counted run only types
            // with allowOnFirstBoot can pass.
            if (!hasRunGames && !pMsgType.allowOnFirstBoot)
            {
                return false;
            }
        }

        // Otherwise, all class specific logic.
        IMessage panelMessage = GetMessageInterface(pMsg.messagePriorityRef.panelName);
        // Used for both debug and normal requests, so the panel can still veto a debug message.
        if (panelMessage != null)
        {
            return panelMessage.ReadyToDisplayMessage();
        }

        // If the panel doesn't offer us an interface to ask, just say true.
        return true;
    }

    /// <summary>
    /// Looks for IMessage first on the parent UIScreen, then on the panel's own components,
    /// returning the first match, or null when the panel is not found or nothing implements it.
    /// </summary>
    private IMessage GetMessageInterface(string panelName){
        UIPanel panel = UI.Instance.GetPanel(panelName);
        if(panel != null){
            // UIPanel transforms will always be child of their corresponding UIScreens, in the scenes.
            if (panel.transform.parent)
            {
                // Parent screen is checked first, so when both the screen and the panel implement
                // IMessage the screen's one is used.
                UIScreen screen = panel.transform.parent.GetComponent<UIScreen>();
                if (screen && screen is IMessage)
                {
                    return (IMessage)screen;
                }                
            }
                
            // Otherwise check the panel's own components.
            Component[] components = panel.GetComponents<Component>();
            // Components are checked in GetComponents order, and the first one implementing
            // IMessage is returned.
            for(int c=0; c<components.Length; c++){
                if(components[c] is IMessage){
                    return (IMessage)components[c];
                }
            }
            
        }
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive match on typeName, returning the first entry or null;
    /// _GetPriorityFromName below ignores case instead.
    /// </summary>
    private MessageTypePriority LookupMessagePriority(string messageTypeName)
    {
        for (int i = 0; i < MessageTypes.Count; i++)
        {
            if (MessageTypes[i].typeName == messageTypeName)
            {
                return MessageTypes[i];
            }
        }
        return null;
    }

    // Called by the following events / resulting actions from this event.
    public void ResetTriggerEvent()
    {       
        // Starts a new per-screen allowance: after this, Update may show up to
        // m_MaxTriggersPerScreen messages again.
        m_LastTriggerPanel = string.Empty;
        m_CurrentTriggerCount = 0;


        // Download override settings.
        if (!m_CheckedServerOverrides)
        {
            // While this data is null the flag stays false, so the check is repeated on every call
            // until data is found.
            Dictionary<string, object> overrideSettings = HTR2GlobalConfig.Instance.MessageManagementData;
            if (overrideSettings != null)
            {
                m_CheckedServerOverrides = true;

                if (overrideSettings.ContainsKey("MaxPopupsPerScreen"))
                {
                    // GetAsFloat accepts boxed double or long; the result is truncated to int, so
                    // 2.9 becomes 2.
                    m_MaxTriggersPerScreen = (int)GetAsFloat(overrideSettings["MaxPopupsPerScreen"], 0);
                }
                if (overrideSettings.ContainsKey("MessageData"))
                {
                    // The rebuilt list keeps only server entries whose MessageType matches an
                    // existing type ignoring case, in server order, so that order becomes the new
                    // priority order and unmatched local types are dropped.
                    List<object> messagePriorities = overrideSettings["MessageData"] as List<object>;
                    List<MessageTypePriority> newMessageTypes = new List<MessageTypePriority>();

                    for (int i = 0; i < messagePriorities.Count; ++i)
                    {
                        Dictionary<string, object> msgType = (messagePriorities[i] as Dictionary<string, object>);

                        // The existing MessageTypePriority objects are changed in place, so
                        // messages that already cached them see the new values.
                        MessageTypePriority msgTypeData = _GetPriorityFromName(msgType["MessageType"] as string);
                        if (msgTypeData != null)
                        {
                            msgTypeData.firstShownHours = GetAsFloat(msgType["MinHours"], 0);
                            msgTypeData.firstShownRuns = GetAsFloat(msgType["MinRuns"], 0);
                            msgTypeData.showDelay = GetAsFloat(msgType["DisplayDelaySeconds"], 0);
                            msgTypeData.displayBlackout = GetAsFloat(msgType["FrequencyHours"], 0);
                            // MinHours, MinRuns, DisplayDelaySeconds, FrequencyHours and
                            // AllowedOnBoot are read without ContainsKey, so a missing key throws
                            // KeyNotFoundException; the two flags below are optional.
                            msgTypeData.allowOnFirstBoot = bool.Parse(msgType["AllowedOnBoot"].ToString());
                            if (msgType.ContainsKey("IgnoredInChinaBuilds"))
                            {
                                msgTypeData.ignoredInChinaBuilds = bool.Parse(msgType["IgnoredInChinaBuilds"].ToString());
                            }
                            if (msgType.ContainsKey("AllowBeforeTutorial"))
                            {
                                msgTypeData.allowBeforeTutorial = bool.Parse(msgType["AllowBeforeTutorial"].ToString());
                            }

                            newMessageTypes.Add(msgTypeData);
                        }
                    }

                    // Replace with updated.
                    MessageTypes = newMessageTypes;
                }
            }
        }
    }

    /// <summary>
    /// Case-insensitive match, so a server name "gift" finds a local type "Gift".
    /// </summary>
    private MessageTypePriority _GetPriorityFromName(string lMessageName)
    {
        for (int i = 0; i < MessageTypes.Count; ++i)
        {
            if (MessageTypes[i].typeName.Equals(lMessageName, StringComparison.OrdinalIgnoreCase))
            {
                return MessageTypes[i];
            }
        }
        return null;
    }

    public float GetAsFloat(object lObject, float lDefault = 0f)
    {
        if (lObject == null)
            return lDefault;

        // A boxed double is used as is and any other object is unboxed as long, so a boxed int
        // throws InvalidCastException; for example a boxed long 3 gives 3f.
        return (float)((lObject.GetType() == typeof(double)) ? (double)lObject : (long)lObject);
    }

    /// <summary>
    /// Counts a run only once both tutorial flags report complete; runs before that raise neither
    /// the session count nor the saved NumberOfRuns.
    /// </summary>
    public void OnNewRunStarted(){
        if(GameController.Instance.tutorialComplete && PurchaseTutorial.Instance.IsTutorialComplete() == true){
            m_MenuHits++;
            User.Instance.IncrementSetting("NumberOfRuns", 1);
        }
    }

    /// <summary>
    /// Debug entry point: forces the given type to be shown next, skipping the timing gates in
    /// ReadyToDisplayMessage but not the panel's own check or the screen match.
    /// </summary>
    public void TestMessage(string messageType)
    {
        MessageTypePriority messageTypeData = LookupMessagePriority(messageType);
        IMessage panelMessage = GetMessageInterface(messageTypeData.panelName);
        if(panelMessage != null)
        {
            if(IsDebugMessagePending)
            {
                Debug.LogWarning("[MessageManager] Overriding debug prioritisePanel from:"+debugPrioritisePanel+" to "+messageType);
            }
            // A later call replaces an earlier pending debug type, as the warning above records.
            debugPrioritisePanel = messageType;
            m_CurrentTriggerCount = 0;
            // naively hide any active message immediately:
            if (_activeMessage != null)
            {
                // Hides the current message's screen or panel; _activeMessage itself is cleared
                // only when UIPanelDisabled sees that panel disabled.
                ShowScreen(_activeMessage.panelName, false);
            }

            object lMessageData;
            // The panel supplies its own test payload, which CreateMessage then passes to
            // MessageSetup.
            panelMessage.OnTestMessage(out lMessageData);
            CreateMessage(messageType, lMessageData);
        }
        else
        {
            Debug.LogError("[MessageManager] Expected panel:"+messageTypeData.panelName+" to have a UIScreen parent implementing IMessage", this.gameObject);
        }
    }

    /* DEBUG / TESTING */

    public void ToggleDebugWindow()
    {
        // Only flips the flag; the shared debugWin instance holds the state.
        debugWin.show = !debugWin.show;
    }

    private void DrawDebugWindow(int pWindowId)
    {
        if (debugWin.id == pWindowId)
        {
            GUILayout.BeginVertical("Box");
            {
                
                GUILayout.BeginVertical("Box");
                {
                    GUILayout.Label("- Test Message Types -");
                    GUILayout.Space(4);

                    // Vending machine:
                    string[] typeNames = MessageTypes.Select(type => type.typeName).ToArray();
                    // With -1 as the selection no button starts selected, so a value other than -1
                    // means a button was clicked this frame, and its index matches MessageTypes
                    // order.
                    int option = GUILayout.SelectionGrid(-1, typeNames, 1);
                    if(option!=-1)
                    {
                        TestMessage(typeNames[option]);
                    }             
                }
                GUILayout.EndVertical();
                GUILayout.Space(4);

                if (GUILayout.Button("Close"))
                {
                    ToggleDebugWindow();
                }
            }
            GUILayout.EndVertical();
            GUI.DragWindow();
        }
    }

    /// <summary>
    /// Because of Conditional, calls to these helpers are removed unless the MESSAGE_MGR_LOG symbol
    /// is defined.
    /// </summary>
    [Conditional("MESSAGE_MGR_LOG")]
    private static void DebugLog(string lLog)
    {
        Debug.Log(string.Format("[MessageManager]{0}", lLog));
    }

    [Conditional("MESSAGE_MGR_LOG")]
    private static void DebugLogWarning(string lLog)
    {
        Debug.LogWarning(string.Format("[MessageManager]{0}", lLog));
    }

    [Conditional("MESSAGE_MGR_LOG")]
    private static void DebugLogError(string lLog)
    {
        Debug.LogError(string.Format("[MessageManager]{0}", lLog));
    }

    private class DebugWindow
    {
        public int id;
        public Rect window;
        public bool show;
        public string selectedType;
    }
}
