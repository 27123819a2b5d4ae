/*
 * Shows the background texture as a gray-tinted, screen-sized GUITexture added to this object on
 * wake-up. Zero scale lets pixelInset alone set its size, and z = -10 sets its layering among GUI
 * elements.
 */
using UnityEngine;

[System.Serializable]
public class MenuBackground : MonoBehaviour {
	public Texture background;
	
	private Color tintColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);
	private Rect backgroundRect;
	private GUITexture backgroundGUI;
	
	public void Awake() {
		backgroundRect = new Rect(0, 0, Screen.width, Screen.height);
		
		transform.position = Vector3.zero;
		transform.localScale = Vector3.zero;
		
		backgroundGUI = (GUITexture)gameObject.AddComponent(typeof(GUITexture));
		backgroundGUI.texture = background;
		backgroundGUI.color = tintColor;
		backgroundGUI.pixelInset = backgroundRect;
		
		Vector3 position = transform.position;
		position.z = -10;
		transform.position = position;
	}
}
