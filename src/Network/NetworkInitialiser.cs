using UnityEngine;

namespace Network
{
    /// <summary>
    /// Starts the game's connection to its server: the monitor that watches it, with its authenticated client.
    /// </summary>
    public static class NetworkInitialiser
    {
        /// <summary>
        /// The build the client is made for; its server data ships in the Resources folder of that name.
        /// </summary>
        public static string ClientBuildType = "Production";

        public static void InitialiseNetwork()
        {
            if (ConnectivityMonitor.Primary != null) return;
            var network = new GameObject("Network");
            Object.DontDestroyOnLoad(network);
            network.AddComponent<ConnectivityMonitor>().FuzzNetter = new FuzzNetClient.AuthenticatedFuzzNetter();
        }
    }
}
