/*
 * Shows a centered status box for the local player, chosen from the PlayerAttributes state in each
 * GUI pass. It shows the level's localized name while Normal, a localized spawn message while
 * Spawn, and a fixed death prompt while Dead. Awake picks the Japanese or the default skin once,
 * so the styles stay as they are if the language changes later.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(PlayerAttributes))]
[RequireComponent(typeof(NetworkView))]
public class PlayerStatusDisplay : MonoBehaviour {
	//declarations
	public GUISkin skin;
	public GUISkin skinJp;
	
	private GUISkin tempSkin;
	private PlayerAttributes attributes;
	private GUIStyle failStyle;
	private GUIStyle titleStyle;
	private GUIStyle headerStyle;
	
	//called on initialization
	public void Awake() {
		// Only the owning client draws this, and copies on other players' objects disable
		// themselves.
		if(!networkView.isMine) enabled = false;
		
		if(Localizer.appLanguage == Localizer.Language.Japanese) {
			tempSkin = skinJp;
		} else {
			tempSkin = skin;
		}
		
		// Styles are looked up once from the chosen skin and reused in every GUI pass.
		headerStyle = tempSkin.FindStyle("Header");
		failStyle = tempSkin.FindStyle("Fail");
		titleStyle = tempSkin.FindStyle("Title");
	}
	
	//called after initialization
	public void Start() {
		attributes = (PlayerAttributes)GetComponent(typeof(PlayerAttributes));
	}
	
	//draw the buttons
	public void OnGUI() {
		GUI.skin = tempSkin;
		
		//draw
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		GUILayout.FlexibleSpace();
			
		// Any other state draws nothing and leaves only the empty centering layout.
		if(attributes.state == PlayerAttributes.PlayerStates.Normal) {
			GUILayout.BeginVertical(skin.box);
				GUILayout.Label(Localizer.Content["levelnames"][Application.loadedLevelName], titleStyle);
			GUILayout.EndVertical();
		} else if(attributes.state == PlayerAttributes.PlayerStates.Spawn) {
			GUILayout.BeginVertical(skin.box);
				GUILayout.Label(Localizer.Content["playerstatus"]["spawn"]);
			GUILayout.EndVertical();
		} else if(attributes.state == PlayerAttributes.PlayerStates.Dead) {
			GUILayout.BeginVertical(skin.box);
				// Unlike the other states, these two strings do not come from Localizer.
				GUILayout.Label("You are dead.", headerStyle);
				GUILayout.Label("Click any mouse button to respawn.");
			GUILayout.EndVertical();
		}
			
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
}
