/*
 * Draws a bottom-left HUD gauge from the three textures of a meter asset, with the bar height
 * following the player's eSense value smoothed over time. Start scales the texture sizes, bar
 * offset and bar height once. Until OnPlayerInitialized links the player's attributes, Update and
 * OnGUI return at once. Update then picks the meter asset by eSense type, and OnGUI positions and
 * draws background, base and bar each frame.
 */
using UnityEngine;

[System.Serializable]
public class CartoonForceMeter : MonoBehaviour {
	
	public MeterAsset[] meters;
	
	public float scaling = 0.65f;
	public RectOffset padding;
	
	public Vector2 barBottomOffset = new Vector2(17, 523);
	public int barMaxHeight = 480;
	
	Rect backgroundRect;
	Rect bottomRect;
	Rect barRect;
	
	MeterAsset meter;
	
	PlayerAttributes attributes;
	
	float lerpedESense = 0;
	float eSenseVelocity;
	
	public void Start() {
		// The first asset sizes all three rects, so meters needs at least one entry here and a
		// second one for eSense type 2 in Update.
		meter = meters[0];
		
		backgroundRect = new Rect(0, 0, meter.background.width * scaling, meter.background.height * scaling);
		bottomRect = new Rect(0, 0, meter.bottom.width * scaling, meter.bottom.height * scaling);
		barRect = new Rect(0, 0, meter.bar.width * scaling, 1);
		
		// Scaled in place: with the default 0.65, the offset (17, 523) becomes (11.05, 339.95) and
		// the height 480 becomes 312.
		barBottomOffset *= scaling;
		barMaxHeight = (int)(barMaxHeight * scaling);
	}
	
	public void OnPlayerInitialized() {
		attributes = (PlayerAttributes)GameObject.Find("Player").GetComponent(typeof(PlayerAttributes));
		// Seeding the smoothed value with the current one keeps the bar from sliding up from zero
		// when the player appears.
		lerpedESense = attributes.eSenseValue;
	}
	
	public void Update() {
		if (!attributes) return;
		
		// Uses a 0.9 second smooth time, and unlike the health meter the result is not clamped to
		// 0–100.
		lerpedESense = Mathf.SmoothDamp(lerpedESense, attributes.eSenseValue, ref eSenseVelocity, 0.9f);

		// Any other eSense type leaves the last chosen meter in place.
		switch (attributes.eSenseType) {
			case 1:
				meter = meters[0];
				break;
			case 2:
				meter = meters[1];
				break;
		}
	}

	public void OnGUI() {
		if (!attributes) return;
		if (attributes.state != PlayerAttributes.PlayerStates.TRANSFORMED)
			GUI.color = new Color(1,1,1,0.3f);
		if (attributes.state != PlayerAttributes.PlayerStates.DEAD) {
			backgroundRect.x = padding.left;
			backgroundRect.y = Screen.height - backgroundRect.height - padding.bottom;

			bottomRect.x = backgroundRect.x + barBottomOffset.x;
			bottomRect.y = backgroundRect.y + barBottomOffset.y;
			
			barRect.x = bottomRect.x;
			// The bar grows upward from the base: at 50 eSense and the scaled 312 maximum, the
			// height is 156 and y moves up by 156, so the bar's bottom edge stays on bottomRect.y.
			barRect.height = barMaxHeight * (lerpedESense / 100.0f);
			barRect.y = bottomRect.y - barRect.height;
			
			GUI.DrawTexture(backgroundRect, meter.background);
			GUI.DrawTexture(bottomRect, meter.bottom);
			GUI.DrawTexture(barRect, meter.bar);
		}
	}
}
