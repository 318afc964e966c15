// Stand-in for Unity's UNet HLAPI and matchmaker, plain: this process is the host. [SyncVar], [Command] and
// [ClientRpc] mark plain fields and calls; matches are kept in a list of this process (no request leaves the machine).
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal bool local;
        public bool isLocalPlayer { get { return local; } }
        public bool hasAuthority { get { return local; } }
        public bool isServer { get { return NetworkServer.active; } }

        /// <summary>Host API: marks the player objects of this hierarchy as this device's own.</summary>
        public static void MarkLocal(GameObject player)
        {
            foreach (NetworkBehaviour b in player.GetComponentsInChildren<NetworkBehaviour>()) b.local = true;
        }
    }

    public static class NetworkServer
    {
        public static bool active;
        /// <summary>
        /// Spawn has an empty body here, while in UNet it creates the object on every ready client
        /// and starts syncing it.
        /// </summary>
        public static void Spawn(GameObject obj) { }
    }

    public class NetworkClient
    {
        public static bool active;
        /// <summary>
        /// GetRTT always returns 0 in this stub, while UNet returns the measured round-trip time to
        /// the server in milliseconds.
        /// </summary>
        public int GetRTT() { return 0; }
    }

    public class NetworkConnection
    {
        public int connectionId;
        /// <summary>
        /// Disconnect has an empty body here, while in UNet it closes the connection.
        /// </summary>
        public void Disconnect() { }
    }

    public static class Network
    {
        public static void Disconnect(int timeout) { }
    }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = string.Empty;
        public NetworkClient client;
        public string onlineScene = string.Empty, offlineScene = string.Empty;
        public string matchName = "default";
        public uint matchSize = 4;
        public GameObject playerPrefab;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public List<MatchInfoSnapshot> matches;

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// All three arguments are ignored here, while UNet points its matchmaker at the given
        /// host, port and scheme.
        /// </summary>
        public void SetMatchHost(string newHost, int port, bool https) { matchMaker = new NetworkMatch(this); }
        public void StopMatchMaker() { matchMaker = null; }

        public NetworkClient StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            client = new NetworkClient();
            if (onlineScene != string.Empty) ServerChangeScene(onlineScene);
            return client;
        }

        public NetworkClient StartHost(MatchInfo info)
        {
            matchInfo = info;
            return StartHost();
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            matchInfo = info;
            NetworkClient.active = true;
            client = new NetworkClient();
            ServerChangeScene(info.scene);
            return client;
        }

        public void StopHost()
        {
            NetworkServer.active = false;
            StopClient();
        }

        public void StopClient()
        {
            NetworkClient.active = false;
            client = null;
        }

        public static void Shutdown()
        {
            NetworkServer.active = NetworkClient.active = false;
            networkSceneName = string.Empty;
            singleton = null;
        }

        /// <summary>Loads the scene, then spawns the player prefab at a NetworkStartPosition as the local player.</summary>
        public void ServerChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            GameObject prefab = playerPrefab;
            Host.LoadAsync(newSceneName).completed = () =>
            {
                if (prefab == null) return;
                NetworkStartPosition start = FindObjectOfType<NetworkStartPosition>();
                Transform at = start ? start.transform : null;
                Host.Clone(prefab, at ? at.position : Vector3.zero, at ? at.rotation : Quaternion.identity, NetworkBehaviour.MarkLocal);
            };
        }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) { if (success) StartHost(matchInfo); }
        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) { matches = matchList; }
        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo) { if (success) StartClient(matchInfo); }
        public virtual void OnDestroyMatch(bool success, string extendedInfo) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
        public virtual void OnServerConnect(NetworkConnection conn) { }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];
        public string playScene = string.Empty;
        public int maxPlayers = 4;

        public int numPlayers { get { return Array.FindAll(lobbySlots, p => p != null).Length; } }

        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        public void SendReadyToBeginMessage()
        {
            readyToBegin = true;
            NetworkLobbyManager lobby = FindObjectOfType<NetworkLobbyManager>();
            // The flag is set locally and the lobby check runs at once, while UNet sends a ready
            // message to the server, which checks the players there.
            if (lobby && Array.TrueForAll(lobby.lobbySlots, p => p == null || p.readyToBegin)) lobby.OnLobbyServerPlayersReady();
        }

        public void SendNotReadyToBeginMessage() { readyToBegin = false; }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfoSnapshot
    {
        public string name;
        public int currentSize, maxSize;
        public ulong networkId;
        internal string scene;
    }

    public class MatchInfo
    {
        public ulong networkId;
        internal string scene;
    }

    public class NetworkMatch
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        internal static List<MatchInfoSnapshot> list = new List<MatchInfoSnapshot>();
        static ulong nextId = 1;
        NetworkManager manager;

        internal NetworkMatch(NetworkManager manager) { this.manager = manager; }

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchInfoSnapshot m = new MatchInfoSnapshot { name = matchName, currentSize = 1, maxSize = (int)matchSize, networkId = nextId++, scene = manager.onlineScene };
            list.Add(m);
            callback(true, string.Empty, new MatchInfo { networkId = m.networkId, scene = m.scene });
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            // Page number, page size, private filter and score are ignored here, so every matching
            // entry is returned, while Unity returns at most resultPageSize entries per page.
            callback(true, string.Empty, list.FindAll(m => m.name.Contains(matchNameFilter)));
        }

        public void JoinMatch(ulong netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchInfoSnapshot m = list.Find(x => x.networkId == netId);
            if (m == null || m.currentSize >= m.maxSize)
            {
                callback(false, "match not found or full", null);
                return;
            }
            m.currentSize++;
            callback(true, string.Empty, new MatchInfo { networkId = netId, scene = m.scene });
        }

        public void DestroyMatch(ulong netId, int requestDomain, BasicResponseDelegate callback)
        {
            list.RemoveAll(m => m.networkId == netId);
            callback(true, string.Empty);
        }
    }
}
