/*
 * Floats a name label above another player's model. OnModelInitialized instantiates the label
 * prefab under the model's parent. LateUpdate then keeps the label's text, color, position and
 * camera-facing rotation in step with that player's PlayerAttributes every frame.
 */
using UnityEngine;

[System.Serializable]
public class ShowPlayerName : MonoBehaviour {
	public Transform playerNamePrefab;
	
	private Transform nameLabel;
	private TextMesh textMesh;
	
	private PlayerAttributes attributes;
	private MeshRenderer meshRenderer;
	
	private CharacterController characterController;
	private Vector3 heightOffset;
	
	public void OnModelInitialized() {
		attributes = (PlayerAttributes)transform.parent.GetComponent(typeof(PlayerAttributes));
		
		// The local player's own model never gets a label, and the component turns itself off.
		if(attributes.player == Network.player) {
			enabled = false; //not needed on ourselves
		} else {
			nameLabel = (Transform)Instantiate(playerNamePrefab);
			textMesh = (TextMesh)nameLabel.GetComponent(typeof(TextMesh));
			meshRenderer = (MeshRenderer)nameLabel.GetComponent(typeof(MeshRenderer));
			nameLabel.parent = transform.parent;
			
			characterController = (CharacterController)GetComponent(typeof(CharacterController));
			heightOffset = new Vector3(0, characterController.height + 0.2f, 0);
		}
	}
	
	public void LateUpdate() {
		if(!nameLabel || !attributes) return;
		
		//update properties
		meshRenderer.material.color = attributes.playerColor;
		// The player color is applied with its alpha forced to 1, so the label is drawn opaque.
		Color labelColor = meshRenderer.material.color;
		labelColor.a = 1.0f;
		meshRenderer.material.color = labelColor;
		textMesh.text = attributes.playerName;
		
		//set positions and rotations
		textMesh.transform.position = transform.position + heightOffset;
		// Pointing the label's forward axis along the camera-to-label direction keeps the TextMesh
		// facing the viewer.
		textMesh.transform.localRotation = Quaternion.LookRotation(textMesh.transform.position - Camera.main.transform.position);
	}
	
	public void PlayerDied(NetworkPlayer player) {
		// Only the dead player's label is destroyed. After that nameLabel tests false, so
		// LateUpdate stops working on it.
		if(nameLabel && attributes.player == player) Destroy(nameLabel.gameObject);
	}
}
