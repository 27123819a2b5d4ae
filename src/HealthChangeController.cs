/*
 * Watches the player's health each frame and spawns a floating damage label above the character
 * whenever health drops. OnModelInitialized finds the child CharacterController. Until then,
 * labels appear at the last known position, which starts at the origin. The lost amount reaches
 * the label through a sent message.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(PlayerAttributes))]
public class HealthChangeController : MonoBehaviour {
	
	public Transform damageDisplayPrefab;
	
	float lastHealth;
	
	PlayerAttributes attributes;
	CharacterController controller;

	Vector3 lastPosition;
	
	public void Start() {
		attributes = (PlayerAttributes)GetComponent(typeof(PlayerAttributes));
	}
	
	public void Update() {
		if (controller)
			lastPosition = GetControllerPosition();
		if (attributes) {
			// Only decreases spawn a label: a drop from 80 to 65.5 shows 14, because the
			// difference is truncated by the int cast. lastHealth starts at 0, so no label appears
			// before the first frame's health is recorded.
			if (lastHealth > attributes.health) {
				InstantiateDamageText((int)(lastHealth - attributes.health), lastPosition);
			}
			lastHealth = attributes.health;
		}
	}
	
	public void OnModelInitialized() {
		controller = (CharacterController)GetComponentInChildren(typeof(CharacterController));
		lastPosition = GetControllerPosition();
	}
	
	public Vector3 GetControllerPosition() {
		// Half a unit above the controller's height, measured from its transform position.
		return controller.transform.position + Vector3.up * (controller.height + 0.5f);
	}
	
	public void InstantiateDamageText(int damage, Vector3 position) {
		Transform instance = (Transform)Instantiate(damageDisplayPrefab, position, Quaternion.identity);
		
		DamageLabel labelComponent = (DamageLabel)instance.GetComponent(typeof(DamageLabel));
		
		labelComponent.SendMessage("OnDisplayDamage", damage);
	}
}
