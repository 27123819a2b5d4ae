/*
 * Draws a full-screen credits panel with the immediate-mode GUI. An optional tinted overlay
 * texture covers the screen first, then a centered box lists section headers and their entries,
 * ending with a Close button that disables the component. OnEnableCredits turns the panel back on,
 * and OnLanguageChanged reloads the skin from Localizer.
 */
using UnityEngine;

[System.Serializable]
public class Credits : MonoBehaviour {
	public Texture overlay;
	public Color overlayColor;
	
	private string creditsText;
	private Rect overlayRect;
	private GUISkin skin;
	
	public void Start() {
		//drawing arguments
		overlayRect = new Rect(0, 0, Screen.width, Screen.height);
		// Loads the skin once at start. The method is public so it can be called again later to
		// refresh the skin.
		OnLanguageChanged();
	}
	
	public void OnEnableCredits() {
		enabled = true;
	}
	
	public void OnLanguageChanged() {
		skin = Localizer.Skins["menu"];
	}
	
	//layout
	public void OnGUI() {
		GUI.depth = 1;
		
		// Uses Unity's implicit bool check on the texture. The overlay rect is sized once in
		// Start, so it keeps the screen size from that moment.
		if(overlay) {
			GUI.color = overlayColor;
			GUI.DrawTexture(overlayRect, overlay);
		}
		
		GUI.skin = skin;
		GUI.color = Color.white;
			
		// Flexible spaces on both axes, inside a screen-sized vertical and horizontal pair, center
		// the Box on the screen.
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		
		//resizable menu
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical("Box");
			GUILayout.Label("Credits", new GUIStyle("Title"));
			GUILayout.Label("Director", new GUIStyle("Header"));
			GUILayout.Label("A. Sample");
			GUILayout.Label("Programming", new GUIStyle("Header"));
			GUILayout.Label("RalvoVia Applications Team");
			GUILayout.Label("Character Modeling & Animation", new GUIStyle("Header"));
			GUILayout.Label("Sam Example (http://modeler.example)");
			GUILayout.Label("Prop Modeling", new GUIStyle("Header"));
			GUILayout.Label("Jordan Sample");
			GUILayout.Label("Music", new GUIStyle("Header"));
			GUILayout.Label("Tone Example and Beat Sample");
			GUILayout.Label("Art & Interface Design", new GUIStyle("Header"));
			GUILayout.Label("Q.");
			GUILayout.Label("Sounds (Environmental)", new GUIStyle("Header"));
			GUILayout.Label("The FreeSound Project (http://www.freesound.org)");
			GUILayout.Label("Sounds (Interface)", new GUIStyle("Header"));
			GUILayout.Label("Casey Example with the Adium project");
			GUILayout.Space(20);
			// Disabling the component stops OnGUI, so the panel is gone from the next GUI pass
			// onward.
			if(GUILayout.Button("Close")) enabled = false;
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();
		
		// Marking mouse events as used means OnGUI code that runs later sees them as used,
		// including clicks outside the box.
		if(Event.current != null) { //is this a mouse click/release event?
			if(Event.current.isMouse) Event.current.Use(); //"anti-raycast"
		}
	}
}
