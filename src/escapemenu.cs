/*
 * Toggles an in-game menu with the Escape key, drawn over a tinted full-screen overlay, with a
 * language picker, a return-to-main-menu button and a quit button. The language grid only writes
 * languageIndex during OnGUI. Update compares that value with the previous frame's and calls
 * Localizer.SetLanguage when it changes. On the server, the backquote key shows extra buttons that
 * ask every GameObject to load a named level.
 */
using UnityEngine;

[System.Serializable]
public class escapemenu : MonoBehaviour {
	public Texture overlay;
	public Color overlayColor;
	
	private GUISkin tempSkin;
	private bool enableWindow = false;
	private bool showAdvanced = false;
	private Rect overlayRect;
	
	private GUIStyle languageButtonStyle;
	
	private int languageIndex;
	private int prevLanguageIndex;
	private string[] languages = new string[] {"English", "日本語"};
	
	public void Start() {
		//drawing arguments
		overlayRect = new Rect(0, 0, Screen.width, Screen.height);
		OnLanguageChanged();
		
		// The grid index is cast to and from the Language enum, so position i in languages stands
		// for enum value i.
		languageIndex = (int)Localizer.appLanguage;
		prevLanguageIndex = languageIndex;
	}
	
	public void OnLanguageChanged() {
		tempSkin = Localizer.Skins["menu"];
		languageButtonStyle = tempSkin.GetStyle("Language");
	}
	
	public void Update() {
		if(Input.GetKeyDown(KeyCode.BackQuote)) showAdvanced = !showAdvanced;
		
		// Comparing with the previous frame's value calls SetLanguage once per change, not every
		// frame.
		if(prevLanguageIndex != languageIndex) {
			Localizer.SetLanguage((Localizer.Language)languageIndex);
		}
		
		prevLanguageIndex = languageIndex;
	}
	
	public void OnGUI() {
		GUI.skin = tempSkin;
		
		if(Event.current != null) {
			// Escape is read as a GUI key event and marked used, so each press toggles the window
			// once and OnGUI code that runs later sees it as used.
			if(Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape) {
				enableWindow = !enableWindow;
				Event.current.Use();
			}
		}
		
		if(enableWindow) {
			GUI.color = overlayColor;
			GUI.DrawTexture(overlayRect, overlay);
			GUI.color = Color.white;
			
			GUILayout.BeginVertical(GUILayout.Height(Screen.height));
			
			//resizable menu
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			
			EscapeWindow();
		
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			
			GUILayout.EndVertical();
		}
	}
		
	public void EscapeWindow() {
		if(Network.isServer && showAdvanced) {
			GUILayout.BeginVertical(new GUIStyle("Box"));
				GUILayout.Label("QuickLoader");
				if(GUILayout.Button(Localizer.Content["escapemenu"]["world"])) {
					// Every GameObject in the scene is sent OnRequestLevelLoad with the scene
					// name. Objects without a receiver ignore it.
					foreach(GameObject go in FindObjectsOfType(typeof(GameObject))) {
						 go.SendMessage("OnRequestLevelLoad", "Arena Park", SendMessageOptions.DontRequireReceiver);
					}
				}
				if(GUILayout.Button(Localizer.Content["escapemenu"]["blackspace"])) {
					foreach(GameObject go in FindObjectsOfType(typeof(GameObject))) {
						 go.SendMessage("OnRequestLevelLoad", "The Training Grounds", SendMessageOptions.DontRequireReceiver);
					}
				}
			GUILayout.EndVertical();
		}
			
		GUILayout.BeginVertical(new GUIStyle("Box"));
			GUILayout.BeginHorizontal();
				GUILayout.Label("Language:");
				languageIndex = GUILayout.SelectionGrid(languageIndex, languages, 2, languageButtonStyle, GUILayout.Width(200));
			GUILayout.EndHorizontal();
			
			if(GUILayout.Button(Localizer.Content["escapemenu"]["mainmenu"])) {
				// The network session is closed before the Main scene loads.
				Network.Disconnect();
				Application.LoadLevel("Main");
			}
			
			if(GUILayout.Button(Localizer.Content["escapemenu"]["quit"])) {
				Application.Quit();
			}
		GUILayout.EndVertical();
	}
}
