using UnityEngine;

[System.Serializable]
public class MainMenu : MonoBehaviour {
	private GUISkin skin;
	
	public void Start() {
		OnLanguageChanged();
	}
	
	public void OnLanguageChanged() {
		skin = Localizer.Skins["menu"];
	}
	
	public void OnGUI() {
		// Behind the credits (depth 1), which take the clicks while they show.
		GUI.depth = 2;
		GUI.skin = skin;
		
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical(skin.box, GUILayout.Width(200));
			if (GUILayout.Button("Tutorial"))
				StartTutorial();
			if (GUILayout.Button("Multiplayer"))
				Application.LoadLevel("PlayerConfig");
			if (GUILayout.Button("Credits")) {
				foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
					go.SendMessage("OnEnableCredits", SendMessageOptions.DontRequireReceiver);
			}
			if (GUILayout.Button("Quit"))
				Application.Quit();
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// The tutorial runs as a single-player server, so the level loads through the network
	/// controller like every game level.
	/// </summary>
	public void StartTutorial() {
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject))) {
			// The start request comes first, so the server exists before the level loads.
			go.SendMessage("OnRequestServerStart", "Singleplayer Game", SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnRequestLevelLoad", "Tutorial", SendMessageOptions.DontRequireReceiver);
		}
	}
}
