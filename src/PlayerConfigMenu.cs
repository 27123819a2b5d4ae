using UnityEngine;

/// <summary>
/// Writes the chosen name, colour and model to the kept "Local Attributes" object, which each
/// new player copies in AttributeController.
/// </summary>
[System.Serializable]
public class PlayerConfigMenu : MonoBehaviour {
	public Color[] colors;
	public string[] colorNames;
	public Transform[] models;
	public string[] modelNames;
	
	private PlayerAttributes localAttributes;
	private GUISkin skin;
	private int colorIndex;
	private int modelIndex;
	
	public void Start() {
		OnLanguageChanged();
		localAttributes = (PlayerAttributes)GameObject.Find("Local Attributes").GetComponent(typeof(PlayerAttributes));
		
		// Start from the earlier choice; one not in the lists falls back to the first entry.
		if (string.IsNullOrEmpty(localAttributes.playerName))
			localAttributes.playerName = "Player";
		colorIndex = Mathf.Max(System.Array.IndexOf(colors, localAttributes.playerColor), 0);
		modelIndex = Mathf.Max(System.Array.IndexOf(models, localAttributes.modelPrefab), 0);
	}
	
	public void OnLanguageChanged() {
		skin = Localizer.Skins["menu"];
	}
	
	public void OnGUI() {
		GUI.skin = skin;
		
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical(skin.box, GUILayout.Width(300));
			GUILayout.BeginHorizontal();
				GUILayout.Label("Name: ");
				localAttributes.playerName = GUILayout.TextField(localAttributes.playerName, 20);
			GUILayout.EndHorizontal();
			
			GUILayout.Label("Color:");
			colorIndex = GUILayout.SelectionGrid(colorIndex, colorNames, 4);
			GUILayout.Label("Model:");
			modelIndex = GUILayout.SelectionGrid(modelIndex, modelNames, 4);
			// Written every frame, so the shown defaults apply even if nothing is picked.
			localAttributes.playerColor = colors[colorIndex];
			localAttributes.modelPrefab = models[modelIndex];
			
			GUILayout.Space(20);
			GUILayout.BeginHorizontal();
				if (GUILayout.Button("Back"))
					Application.LoadLevel("Main");
				if (GUILayout.Button("Continue"))
					Application.LoadLevel("Multiplayer");
			GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
}
