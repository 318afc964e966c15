/*
 * Draws one lobby row per networked lobby player with Unity's immediate-mode GUI, plus header
 * boxes and Start controls, each OnGUI call. Each instance places its row by its index in
 * myServer.lobbySlots, which is looked up again on every GUI pass. Name and level travel from the
 * owning client to the server once, through a command in Start. Latency is sent through a command
 * on every local GUI pass. The server then replicates these values to every copy as SyncVars.
 * Ready tick boxes send the lobby ready or not-ready messages. The Start and Force Start buttons
 * switch every player to myServer.playScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LobbyTestPlayer : NetworkLobbyPlayer
{
    /// <summary>
    /// SyncVar fields change on the server, through the commands below, and are copied to all
    /// clients; showGUI only stops drawing, while the row position is still recomputed.
    /// </summary>
    [SyncVar, Header("")]
    public bool showGUI;
    [SyncVar]
    public string playerName;
    [SyncVar]
    public int level;
    [SyncVar]
    public int pingVal;

    /// <summary>
    /// Sized from the screen in Start; only position.y changes later, once per GUI pass.
    /// </summary>
    public Vector2 position;
    public float width;
    public float height;

    public GUISkin skin;

    public MyServerScript myServer;
    /// <summary>
    /// Set once Force Start runs so the forced start is not repeated.
    /// </summary>
    bool forced = false;


    [SyncVar]
    public float latency;

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        // With a 1920x1080 screen the integer divisions give position (48, 270), a width of about
        // 1745.45 and a height of 108.
        position = new Vector2(Screen.width/40, Screen.height/4);
        myServer = FindObjectOfType<MyServerScript>(); 
        width = Screen.width / 1.1f;
        height = Screen.height / 10;
        skin.button.fontSize = Screen.height / 40;
        skin.box.fontSize = Screen.height / 20;
        skin.label.fontSize = Screen.height / 20;


        // Only the owning client sends the command, so the server sets the SyncVars that replicate
        // to everyone.
        if (hasAuthority)
        {
            CmdSetName(MainMenu.playerName,PlayerPrefs.GetInt("Level"));
        }
    }

    [Command]
    public void CmdSetName(string nameToSet, int levelToSet)
    {
        playerName = nameToSet;
        level = levelToSet;
    }

    /// <summary>
    /// Sets the local copy for this client's own display and sends it to the server so other
    /// clients receive it as a SyncVar.
    /// </summary>
    void SetLatency()
    { 
        latency = NetworkManager.singleton.client.GetRTT();
        CmdSetLatency(latency);
    }

    [Command]
    void CmdSetLatency(float boi)
    {
        latency = boi;
    }

    void OnGUI()
    {
        // OnGUI can run several times a frame, so the RTT command is sent on each pass.
        if (isLocalPlayer)
        {
            SetLatency();
        }

        // The last matching slot wins; if none matches, p stays 0 and this row draws over the
        // first slot.
        int p = 0;
        for (int i = 0; i < myServer.lobbySlots.Length; i++)
        {
            if (myServer.lobbySlots[i] == this)
            {
                p = i;
            }
        }
        // At 1080 px high with height 108, slot 2 gives 360 + 216 = 576.
        position.y = Screen.height/3 + (p) *height;
        GUI.depth = -10;

        if (!showGUI){
            return;
        }
            
        GUI.skin = skin;
        // Every visible instance draws these same header boxes at the same rectangles.
        GUI.Box(new Rect(Screen.width / 40, Screen.height / 40, Screen.width / 4f, Screen.width / 4f / 3.259f), string.Empty, "Lobby Title");
        GUI.Box(new Rect(Screen.width / 40 + Screen.width/3.5f, Screen.height / 40 + Screen.width / 4f / 3.259f - Screen.width / 6/ 3.073f, Screen.width / 6, Screen.width / 6 / 3.073f), string.Empty, "Level:");
        GUI.Label(new Rect(Screen.width / 40 + Screen.width / 3.5f + Screen.width / 5.8f, Screen.height / 20, Screen.width/6, Screen.height/6),string.Empty+myServer.playScene);
        GUI.Box(new Rect(Screen.width / 40 , Screen.height / 5, Screen.width / 4.5f, Screen.width / 4.5f / 4.222f), string.Empty, "Players");
        GUI.Box(new Rect(position.x+Screen.width/1.4f-Screen.width/9f, Screen.height / 5, Screen.width / 9f, Screen.width / 9f / 2.242f), string.Empty, "Ping");
        GUI.Box(new Rect(Screen.width - Screen.width/4.5f, Screen.height / 5, Screen.width / 5f, Screen.width / 5f / 4.222f), string.Empty, "Ready");


        GUILayout.BeginArea(new Rect(position.x, position.y, width, height)); 
        GUILayout.BeginHorizontal();
        GUILayout.Box(string.Empty, "Box BG", GUILayout.Width(Screen.width/1.4f), GUILayout.Height(height));

        // Nested area coordinates are relative to the enclosing row area.
        GUILayout.BeginArea(new Rect(Screen.width / 40, 0, width, height));
        GUILayout.BeginHorizontal();
        skin.label.alignment = TextAnchor.MiddleLeft;
        GUILayout.Label(string.Empty +playerName + "\tLVL: "+level, GUILayout.Width(Screen.width / 2.9f), GUILayout.Height(height));

        GUILayout.Space(Screen.width/4f);
        skin.label.alignment = TextAnchor.MiddleCenter;
        CheckPing(PlayerPrefs.GetString("ServerIP"));
        GUILayout.Label(string.Empty + latency, GUILayout.Width(height*1.5f), GUILayout.Height(height));
        GUILayout.EndHorizontal();
        GUILayout.EndArea();


        // Pushes the tick box past the row background.
        GUILayout.Space(height * 1.9f);
        // Every copy shows the tick state, but only the local player's click changes it.
        if (readyToBegin)
        {
            if (GUILayout.Button(string.Empty, "Tick Box On", GUILayout.Width(height), GUILayout.Height(height)) && isLocalPlayer)
            {
                readyToBegin = false;
                SendNotReadyToBeginMessage();
            }
        }
        else
        {
            if ( GUILayout.Button(string.Empty, "Tick Box", GUILayout.Width(height), GUILayout.Height(height)) && isLocalPlayer)
            {
                readyToBegin = true;
                SendReadyToBeginMessage();
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        if (isLocalPlayer)
        {
            // Needs at least two lobby players besides the server's all-ready flag.
            if (myServer!=null&&myServer.allReady &&  FindObjectsOfType<LobbyTestPlayer>().Length>1)
            {
                if (GUI.Button(new Rect(Screen.width - Screen.width/5 * 1.2f, Screen.height - Screen.width / 5/2.795f*1.2f, Screen.width/5, Screen.width/5/2.795f), string.Empty, "Start"))
                {
                    FindObjectOfType<NetworkLobbyManager>().ServerChangeScene(myServer.playScene);
                }
            }
            else
            {
                GUI.Button(new Rect(Screen.width - Screen.width / 5 * 1.2f, Screen.height - Screen.width / 5 / 2.795f * 1.2f, Screen.width / 5, Screen.width / 5 / 2.795f), string.Empty,"Start Off");
            }
        }

        if (isServer)
        {
            // GUI.Button is evaluated before the forced check, so the button is still drawn after
            // use.
            if (FindObjectsOfType<LobbyTestPlayer>().Length > 1 && GUI.Button(new Rect(Screen.width - Screen.width / 5 * 1.2f - Screen.width / 2.575f*1.1f, Screen.height - Screen.width / 5 / 2.795f * 1.2f, Screen.width / 2.575f, Screen.width / 2.575f / 5.393f), string.Empty,"Force Start") && forced == false)
            {
                forced = true;
                // Marks every lobby player ready before changing scene.
                NetworkLobbyPlayer[] lp = FindObjectsOfType<NetworkLobbyPlayer>();
                foreach (NetworkLobbyPlayer l in lp)
                {
                    l.readyToBegin = true;
                    l.SendReadyToBeginMessage();
                }
                FindObjectOfType<NetworkManager>().ServerChangeScene(myServer.playScene);
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the ping finishes, then stores its time in pingVal.
    /// </summary>
    public IEnumerator CheckPing(string serverAddress)
    {
        Ping ping = new Ping(serverAddress);
        while (!ping.isDone)
        {
            yield return null;
        }
        pingVal = ping.time;
    }
}
