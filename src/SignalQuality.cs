/*
 * Draws a headset signal box at the top right of the screen, picking one of the meters textures
 * from ThinkGearEx.poorSignal. OnLanguageChanged reloads the skin from Localizer whenever it is
 * called.
 */
using UnityEngine;

public class SignalQuality : MonoBehaviour {
	public Texture[] meters;
	public Texture offHead;
	private GUISkin tempSkin;
	private GUIStyle boxStyle;
	
	public void Start() {
		OnLanguageChanged();
	}
	
	public void OnLanguageChanged() {
		tempSkin = Localizer.Skins["nsskin"];
		boxStyle = tempSkin.FindStyle("SignalBox");
	}
	
	public void OnGUI() {		
		GUI.skin = tempSkin;
		
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
			GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal(boxStyle);
					GUILayout.Label(Localizer.Content["playerstatus"]["headset"]);
					
					float signal = ThinkGearEx.poorSignal;				
					// Lower readings pick higher meters indices: 200 shows offHead, below 26 shows
					// meters[4], and 60 falls in the 50 to 74 band for meters[2]. meters needs at
					// least five entries.
					if (signal == 200)
						GUILayout.Label(offHead);					        
					else if (signal < 26) 
						GUILayout.Label(meters[4]);
					else if (signal >= 25 && signal < 50)
						GUILayout.Label(meters[3]);
					else if (signal >= 50 && signal < 75)
						GUILayout.Label(meters[2]);
					else if (signal >= 75 && signal < 100)
						GUILayout.Label(meters[1]);
					else if (signal >= 100)
						GUILayout.Label(meters[0]);
					else // indicates some unknown bug
						GUILayout.Label( signal.ToString() );					
				GUILayout.EndHorizontal();
				GUILayout.Space(10);
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
}
