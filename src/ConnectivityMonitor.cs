/*
 * Pings the server through FuzzNetter every checkInterval seconds, one ping at a time, and raises
 * OnConnectionUp or OnConnectionDown only when the result differs from CurrentlyOnline.
 * IndicatorController listens to both events and combines the online state with whether the player
 * is in a zone that may show the indicator. Each Awake makes that monitor the Primary. FuzzNetter
 * must be set before the first Update, which sends on it.
 */
using System;
using FuzzNetClient;
using FuzzNetClient.Serviceside;
using UnityEngine;

/// <summary>
/// Checks every checkInterval seconds whether the game's server can be reached through its fuzznetter, and
/// tells its listeners when the connection comes up or goes down.
/// </summary>
public class ConnectivityMonitor : MonoBehaviour
{
    /// <summary>
    /// Whether to show the offline indicator: only while offline and inside a zone where it may show.
    /// </summary>
    public class IndicatorController
    {
        private readonly ConnectivityMonitor m_Monitor;
        private bool m_IsInsideDisplayableZone;
        private bool m_Showing;

        public event Action<bool> OnDisplayStatusChange;

        public IndicatorController(ConnectivityMonitor monitor)
        {
            m_Monitor = monitor;
            monitor.OnConnectionUp += f => Refresh();
            monitor.OnConnectionDown += f => Refresh();
        }

        public bool IsInsideDisplayableZone
        {
            get { return m_IsInsideDisplayableZone; }
            set { m_IsInsideDisplayableZone = value; Refresh(); }
        }

        private void Refresh()
        {
            bool show = m_IsInsideDisplayableZone && !m_Monitor.CurrentlyOnline;
            // Listeners hear only changes: entering a zone while online leaves show false and
            // fires nothing.
            if (show == m_Showing) return;
            m_Showing = show;
            if (OnDisplayStatusChange != null) OnDisplayStatusChange(show);
        }
    }

    public static ConnectivityMonitor Primary { get; private set; }

    public float checkInterval = 5f;

    public BasicFuzzNetter FuzzNetter { get; set; }
    public bool CurrentlyOnline { get; private set; }

    public event Action<BasicFuzzNetter> OnConnectionUp;
    public event Action<BasicFuzzNetter> OnConnectionDown;

    private float m_NextCheck;
    private bool m_Checking;

    private void Awake()
    {
        Primary = this;
    }

    private void Update()
    {
        // m_Checking holds back a second ping until the first answers; m_NextCheck starts at zero,
        // so the first Update checks at once.
        if (m_Checking || Time.realtimeSinceStartup < m_NextCheck) return;
        m_Checking = true;
        var ping = new Ping();
        FuzzNetter.Send(ping, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
        ping.fuzznetRequestCompleteCallback = request =>
        {
            m_Checking = false;
            // The interval counts from the answer, so a 3 s reply with checkInterval 5 spaces
            // sends 8 s apart.
            m_NextCheck = Time.realtimeSinceStartup + checkInterval;
            bool online = request.fuzznetError == null;
            // CurrentlyOnline starts false, so a failed first ping raises nothing, while a
            // successful one raises OnConnectionUp.
            if (online == CurrentlyOnline) return;
            CurrentlyOnline = online;
            Action<BasicFuzzNetter> handler = online ? OnConnectionUp : OnConnectionDown;
            if (handler != null) handler(FuzzNetter);
        };
    }
}
