/*
 * Draws a bottom-right HUD gauge whose bar height follows the player's health, smoothed and
 * clamped to 0–100. Start scales texture sizes and bar geometry once, and OnPlayerInitialized
 * links the player's attributes. Each frame Update smooths the health value and OnGUI lays out and
 * draws the three meter textures. Both return at once until the player is linked.
 */
using UnityEngine;

[System.Serializable]
public class CartoonHealthMeter : MonoBehaviour {
	
	public MeterAsset meter;
	
	public float scaling = 0.65f;
	public RectOffset padding;
	
	public Vector2 barBottomOffset = new Vector2(123, 308);
	public int barMaxHeight = 267;
	
	Rect backgroundRect;
	Rect bottomRect;
	Rect barRect;
	
	PlayerAttributes attributes;
	
	float lerpedHealth = 0;
	float healthVelocity;
	
	public void Start() {
		backgroundRect = new Rect(0, 0, meter.background.width * scaling, meter.background.height * scaling);
		bottomRect = new Rect(0, 0, meter.bottom.width * scaling, meter.bottom.height * scaling);
		barRect = new Rect(0, 0, meter.bar.width * scaling, 1);
		
		// With the default 0.65, the offset (123, 308) becomes (79.95, 200.2) and 267 becomes 173,
		// since 173.55 is truncated by the int cast.
		barBottomOffset *= scaling;
		barMaxHeight = (int)(barMaxHeight * scaling);
	}
	
	public void OnPlayerInitialized() {
		attributes = (PlayerAttributes)GameObject.Find("Player").GetComponent(typeof(PlayerAttributes));
		lerpedHealth = attributes.health;
	}
	
	public void Update() {
		if (!attributes) return;
		// A 0.2 second smooth time makes this bar react faster than the eSense bar.
		lerpedHealth = Mathf.SmoothDamp(lerpedHealth, attributes.health, ref healthVelocity, 0.2f);
		// The clamp keeps the bar between empty and full height even if SmoothDamp overshoots or
		// health leaves 0–100.
		lerpedHealth = Mathf.Clamp(lerpedHealth, 0, 100);
	}
	
	public void OnGUI() {
		if (!attributes) return;
		if (attributes.state != PlayerAttributes.PlayerStates.TRANSFORMED)
			GUI.color = new Color(1,1,1,0.3f);
		if (attributes.state != PlayerAttributes.PlayerStates.DEAD) {
			// Anchored to the right edge, unlike the eSense meter, which uses padding.left.
			backgroundRect.x = Screen.width - backgroundRect.width - padding.right;
			backgroundRect.y = Screen.height - backgroundRect.height - padding.bottom;
			
			bottomRect.x = backgroundRect.x + barBottomOffset.x;
			bottomRect.y = backgroundRect.y + barBottomOffset.y;
			
			barRect.x = bottomRect.x;
			// At 40 health the height is 173 * 0.4 = 69.2 pixels, drawn upward from bottomRect.y.
			barRect.height = barMaxHeight * (lerpedHealth / 100.0f);
			barRect.y = bottomRect.y - barRect.height;
			
			GUI.DrawTexture(backgroundRect, meter.background);
			GUI.DrawTexture(bottomRect, meter.bottom);
			GUI.DrawTexture(barRect, meter.bar);
		}
	}
}
