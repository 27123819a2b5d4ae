/*
 * Shows a floating damage number that drifts upward, fades from red to transparent and then
 * destroys its own object. Awake hides the text and disables the component, so Update and
 * LateUpdate don't run until OnDisplayDamage enables it. OnDisplayDamage sets the text and size,
 * shows the label and starts the timer. LateUpdate keeps the label turned toward the main camera.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
public class DamageLabel : MonoBehaviour {
	public float disappearDuration = 2.0f;
	public float fadeDuration = 1.0f;
	public float floatSpeed = 0.5f;
	
	public float textScale = 0.5f;
	
	TextMesh textMesh;
	MeshRenderer meshRenderer;
	
	bool activated = false;
	float activationTime;
	
	public void Awake() {
		textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		meshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
		
		meshRenderer.material.color = Color.red;
		
		meshRenderer.enabled = false;
		
		enabled = false;
	}
	
	public void OnDisplayDamage(int damage) {
		enabled = true;
		textMesh.text = damage.ToString();
		// Size grows with damage: 50 gives (30 + 35) / 100 = 0.65, times 0.5 is 0.325. From about
		// 172 damage upward the 1.5 cap applies.
		transform.localScale = Vector3.one * Mathf.Clamp((30 + damage * 0.7f) / 100.0f, 0, 1.5f) * textScale;
		meshRenderer.enabled = true;
		activationTime = Time.time;
	}
	
	public void Update() {
		if (Time.time - activationTime < disappearDuration) {
			Vector3 position = transform.position;
			position.y = transform.position.y + Time.deltaTime * floatSpeed;
			transform.position = position;
			// Fading covers only the last fadeDuration seconds: with the defaults 2 and 1, colorT
			// runs from 0 at one second to 1 at two seconds.
			if (Time.time > activationTime + (disappearDuration - fadeDuration)) {
				float colorT = (Time.time - activationTime - (disappearDuration - fadeDuration)) / fadeDuration;
				meshRenderer.material.color = Color.Lerp(Color.red, Color.clear, colorT);
			}
		} else {
			Destroy(gameObject);
		}
	}
	
	public void LateUpdate() {
		// Points the label along the line from the camera to it, so the text stays turned toward
		// the camera.
		transform.localRotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
	}
}
