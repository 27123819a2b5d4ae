/*
 * Lists games found through the Unity MasterServer and lets the player join one, type a host, or
 * start a server. OnGUI only records the player's choice in menuState, and Update acts on it the
 * next frame. Update either broadcasts a request by SendMessage to every GameObject in the scene
 * or loads another scene. After a broadcast the state moves to waiting, so each request is sent
 * once.
 */
using UnityEngine;

public class NetworkConfigMenu : MonoBehaviour {
	public string gameName = "A multiplayer NeuroBoy game.";
	public string host;

	private string gameType = "NeuroBoyDeathmatch";
	
	private MenuState menuState = MenuState.idle;
	private bool showServerWindow = false;
	private Rect serverWindowRect;

	public void Start() {
		// Prefills the last host that Update saved, falling back to the loopback address on first
		// run.
		host = PlayerPrefs.GetString("host", "127.0.0.1");
		// Centers a 350 by 60 window; on an 800 by 600 screen its corner sits at (225, 270).
		serverWindowRect = new Rect((Screen.width-350)/2, (Screen.height-60)/2, 350, 60);
		
		//
		// Autodiscover
		//
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(gameType);
	}
	
	public void Update() {
		switch (menuState) {
			case MenuState.idle:
				return;
			case MenuState.request_start_server:
				// Every GameObject gets both messages; DontRequireReceiver skips objects without a
				// matching method instead of logging an error.
				foreach (GameObject o in FindObjectsOfType(typeof(GameObject))) {
					o.SendMessage("OnRequestServerStart", gameName, SendMessageOptions.DontRequireReceiver);
					o.SendMessage("OnRequestLevelLoad", "Arena Park", SendMessageOptions.DontRequireReceiver);
				}
				menuState = MenuState.waiting;
				break;
			case MenuState.request_connect_server:
				PlayerPrefs.SetString("host", host);
				foreach (GameObject o in FindObjectsOfType(typeof(GameObject)))
					o.SendMessage("OnRequestServerConnect", host, SendMessageOptions.DontRequireReceiver);
				menuState = MenuState.waiting;
				break;
			case MenuState.request_main_menu:
				Application.LoadLevel("Main");
				break;
			case MenuState.request_player_config:
				Application.LoadLevel("PlayerConfig");
				break;
		}
	}

	public void ServerCreateWindow() {
		GUILayout.BeginHorizontal();
			GUILayout.Label("Game name: ");
			gameName = GUILayout.TextField(gameName, 50, GUILayout.Width(250));
		GUILayout.EndHorizontal();
		GUILayout.Space(40);
		GUILayout.BeginHorizontal();
			if (GUILayout.Button("Cancel"))
				showServerWindow = false;
			if (GUILayout.Button("Start"))
				menuState = MenuState.request_start_server;
		GUILayout.EndHorizontal();
	}

	public void OnGUI() {
		// The list is polled every frame, so hosts that arrive after a request appear without
		// further calls.
		HostData[] hosts = MasterServer.PollHostList();
		if (hosts.Length > 0) {
			foreach (HostData h in hosts) {
				GUILayout.BeginHorizontal();
					GUILayout.Label(h.gameName + " " + h.connectedPlayers + "/" + h.playerLimit + ":  " + h.comment + " (" + h.ip[0] + ")");
					if (GUILayout.Button("Join")) {
						// Only the host's first address is used.
						host = h.ip[0];
						menuState = MenuState.request_connect_server;
					}
				GUILayout.EndHorizontal();
			}
		} else
			GUILayout.Label("No servers found.");
			
		if (GUILayout.Button("Refresh")) {
			MasterServer.ClearHostList();
			MasterServer.RequestHostList(gameType); 
		}
			
		GUILayout.Space(15);

		GUILayout.BeginHorizontal();
			GUILayout.Label("Host: ");
			host = GUILayout.TextField(host, 20);
			if (GUILayout.Button("Connect"))
				menuState = MenuState.request_connect_server;
		GUILayout.EndHorizontal();
		
		GUILayout.Space(40);
		
		GUILayout.BeginHorizontal();
			if (GUILayout.Button("Back to player configuration"))
				menuState = MenuState.request_player_config;
			if (GUILayout.Button("Start a server...")) {
				showServerWindow = true;
			}
			if (showServerWindow)
				serverWindowRect = GUILayout.Window(0, serverWindowRect, id => ServerCreateWindow(), "Create a server");
		GUILayout.EndHorizontal();
	}
}
