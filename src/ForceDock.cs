/*
 * Draws a vertical dock of weapon buttons at the bottom-left of the screen and lets number keys
 * 1–4 or clicks choose the player's active weapon. Awake reads two styles from the skin and
 * computes the magnified button size. OnPlayerInitialized links the player's attributes, and until
 * then OnGUI returns at once. OnGUI handles key events first, then, unless the player is dead,
 * lays out the dock with the active button full size and opaque and the others shorter and
 * translucent.
 */
using UnityEngine;

/// <summary>
/// Pairs a weapon state with the textures drawn when that weapon is or isn't active.
/// </summary>
[System.Serializable]
public class DockButton {
	public PlayerAttributes.WeaponStates force;
	public Texture inactive;
	public Texture active;
}

[System.Serializable]
public class ForceDock : MonoBehaviour {
	
	public GUISkin skin;
	
	public DockButton[] buttons;
	public RectOffset padding;
	
	PlayerAttributes attributes;
	
	GUIStyle dockButtonStyle;
	GUIStyle dockStyle;
	
	float maxMagnification = 1.5f;
	
	int buttonSize = 75;
	
	int maxSize;
	
	Color offColor = new Color(1,1,1,0.4f);
	
	public void Awake() {
		dockButtonStyle = skin.FindStyle("DockButton");
		dockStyle = skin.FindStyle("Dock");
		// 1.5 * 75 = 112.5, truncated to 112 pixels.
		maxSize = (int)(maxMagnification * buttonSize);
	}
	
	public void OnPlayerInitialized() {
		attributes = (PlayerAttributes)GameObject.Find("Player").GetComponent(typeof(PlayerAttributes));
	}
	
	/// <summary>
	/// Makes the number keys toggle: pressing the key of the weapon already active returns NONE,
	/// which deselects it.
	/// </summary>
	PlayerAttributes.WeaponStates SelectActiveWeapon(PlayerAttributes.WeaponStates desiredWeapon) {
		if (attributes.activeWeapon == desiredWeapon)
			return PlayerAttributes.WeaponStates.NONE;
		return desiredWeapon;
	}
	
	public void OnGUI() {
		if (!attributes) return;
		GUI.depth = 0;
		GUI.skin = skin;
		
		// Keys are read from the current GUI event, so a weapon changes only on a KeyDown event.
		if (Event.current != null && Event.current.type == EventType.KeyDown) {
			switch (Event.current.keyCode) {
				case KeyCode.Alpha1:
					attributes.activeWeapon = SelectActiveWeapon(PlayerAttributes.WeaponStates.FORCE_PULL);
				break;
				case KeyCode.Alpha2:
					attributes.activeWeapon = SelectActiveWeapon(PlayerAttributes.WeaponStates.FORCE_PUNT);
				break;
				case KeyCode.Alpha3:
					attributes.activeWeapon = SelectActiveWeapon(PlayerAttributes.WeaponStates.FORCE_REJECT);
				break;
				case KeyCode.Alpha4:
					attributes.activeWeapon = SelectActiveWeapon(PlayerAttributes.WeaponStates.FORCE_BURN);
				break;
			}
		}
		
		if (attributes.state != PlayerAttributes.PlayerStates.DEAD) {
			// A full-height column with flexible space above pushes the dock to the bottom, and
			// padding.bottom then leaves a gap below it.
			GUILayout.BeginVertical(GUILayout.Height(Screen.height));
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
			
			GUILayout.Space(padding.left);
			
			GUILayout.BeginVertical(dockStyle);
			
			for (int i = 0; i < buttons.Length; i++) {
				// Clicking the active button deselects the weapon, so a click toggles it like its
				// key.
				if (buttons[i].force == attributes.activeWeapon) {
					GUI.color = Color.white;
					if (GUILayout.Button(buttons[i].active, dockButtonStyle, GUILayout.Width(maxSize), GUILayout.Height(maxSize))) {
						attributes.activeWeapon = PlayerAttributes.WeaponStates.NONE;
					}
				} else {
					GUI.color = offColor;
					// Inactive buttons keep the full width but only the 75-pixel height, so the
					// active one stands out taller.
					if (GUILayout.Button(buttons[i].inactive, dockButtonStyle, GUILayout.Width(maxSize), GUILayout.Height(buttonSize))) {
						attributes.activeWeapon = buttons[i].force;
					}
				}
			}
			
			GUILayout.EndVertical();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(padding.bottom);
			GUILayout.EndVertical();
		}
	}
}
