/*
 * Draws a charge gauge over the object the player has selected while the Lifter weapon is active.
 * A fill texture grows from the object's center with chargeValue, under a frame texture, and both
 * scale with the object's apparent size on screen. OnPlayerInitialized must run first to find the
 * Player object, and until then OnGUI draws nothing.
 */
using UnityEngine;

[System.Serializable]
public class PowIndicator : MonoBehaviour {
	public Texture powTexture;
	public Texture fillTexture;
	
	private float scaling = 3.0f;
	
	private PlayerAttributes attributes;
	private Rect powRect;
	private Vector2 centerPosition = new Vector2(201, 128);
	
	private Rect fillRectFull;
	private Color fillColor = new Color(1.0f, 1.0f, 1.0f, 0.75f);
	
	private float appliedScaling = 0.0f;
	private Vector2 appliedCenterPosition;
	
	public PowIndicator() {
		appliedCenterPosition = centerPosition;
	}
	
	public void OnPlayerInitialized() {
		attributes = (PlayerAttributes)GameObject.Find("Player").GetComponent(typeof(PlayerAttributes));
	}
	
	public void OnGUI() {
		if(attributes && attributes.state != PlayerAttributes.PlayerStates.Normal &&  attributes.activeWeapon == PlayerAttributes.WeaponStates.Lifter && attributes.selectedObject) {
			GameObject selObj = attributes.selectedObject;
			
			float distance = Vector3.Distance(selObj.transform.position, Camera.main.transform.position);
			// Object size over distance approximates size on screen. For example, a bounds
			// magnitude of 2 at distance 20 gives 3*2/20 = 0.3, and the result is clamped to
			// 0.15–0.8.
			appliedScaling = scaling * selObj.collider.bounds.size.magnitude / distance;
			appliedScaling = Mathf.Clamp(appliedScaling, 0.15f, 0.8f);
			
			powRect = new Rect(0, 0, powTexture.width * appliedScaling, powTexture.height * appliedScaling);
			appliedCenterPosition = centerPosition * appliedScaling;
			fillRectFull = new Rect(0, 0, fillTexture.width * appliedScaling, fillTexture.height * appliedScaling);
			
			Vector2 powPosition = Camera.main.WorldToScreenPoint(selObj.rigidbody.worldCenterOfMass);
			powRect.x = powPosition.x - appliedCenterPosition.x;
			// GUI y grows downward while screen y grows upward, hence the flip. centerPosition is
			// the pivot in texture pixels and is scaled along with the texture.
			powRect.y = Screen.height - powPosition.y - appliedCenterPosition.y;
			
			// chargeValue is read as 0–100. At 50 the fill is half the scaled texture's width and
			// height, centered on the object's center of mass.
			float fillFraction = attributes.chargeValue / 100.0f;
			Vector2 fillSize = new Vector2(fillFraction * fillRectFull.width, fillFraction * fillRectFull.height);
			Rect fillRect = new Rect(powPosition.x - fillSize.x / 2, Screen.height - powPosition.y - fillSize.y / 2, fillSize.x, fillSize.y);
			
			GUI.color = fillColor;
			GUI.DrawTexture(fillRect, fillTexture);
			GUI.color = Color.white;
			GUI.DrawTexture(powRect, powTexture);
		}
	}
}
