/*
 * Handles object picking for the owning player. Each frame it raycasts from the mouse against
 * layer 9 and raises the alpha of the rigidbody object under the cursor. A Fire1 press selects
 * that object, holding Fire1 with the Lifter charges PlayerAttributes.chargeValue, and releasing
 * it punts the object. LateUpdate places a selection plane on the terrain under the selection and
 * sends OnPlayerSelectedObject and OnPlayerDeselectedObject to this object's components. The
 * selection is mirrored in PlayerAttributes.selectedObject, which every copy reads at the start of
 * Update, but only the owner's copy writes new values back.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(PlayerAttributes))]
public class TargetHighlight : MonoBehaviour {
	public GameObject selectionPlane;
	public Color highlightColor;
	/// <summary>
	/// Serves both as the raycast length and as the distance from the character beyond which
	/// LateUpdate drops the selection.
	/// </summary>
	public float range = 50.0f;
	
	private PlayerAttributes playerAttributes;
	
	private GameObject stareObject;
	private float stareDuration;
	
	private GameObject selectedObject;
	private Color[] selectedObjectColors;
	private GameObject prevSelectedObject;
	
	private GameObject highlightedObject;
	private Color[] highlightedObjectColors;
	
	public void Awake() {
		selectedObjectColors = new Color[50];
		highlightedObjectColors = new Color[50];
		playerAttributes = (PlayerAttributes)GetComponent(typeof(PlayerAttributes));
	}
	
	public void Update() {
		// Re-read every frame so that non-owner copies follow the shared value. The owner writes
		// its result back at the end of Update.
		selectedObject = playerAttributes.selectedObject;
		
		if(networkView.isMine) {
			//update the ray
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			
			//if the mouse is hovering over the GUIs, stop here
			GUILayer guiLayer = (GUILayer)Camera.main.GetComponent(typeof(GUILayer));
			// While the cursor is over a GUI element, this return skips the highlight, the Fire1
			// handling and the final write-back.
			if(guiLayer.HitTest(Input.mousePosition)) return;
			
			// 1<<9 limits the ray to layer 9. A hit without a rigidbody counts as a miss.
			if(Physics.Raycast(ray, out hit, range, 1<<9) && hit.rigidbody) {
				//on the time we've made contact with an object
				if(hit.rigidbody.gameObject != highlightedObject) {
					UnsetHighlight(highlightedObject, highlightedObjectColors);
					highlightedObject = hit.rigidbody.gameObject;
					SetHighlight(highlightedObject, highlightedObjectColors);
				}
			} else {
				UnsetHighlight(highlightedObject, highlightedObjectColors); //unset the last selected object, if any
				highlightedObject = null;
			}
			
			if(Input.GetButton("Fire1")) {
				if(Input.GetButtonDown("Fire1")) { //on mouse down
					// hit.rigidbody is null after a miss or after a hit without a rigidbody, so
					// pressing on nothing deselects.
					if(hit.rigidbody) {
						//if this is a different object
						if(selectedObject != highlightedObject) {
							UnsetHighlight(selectedObject, selectedObjectColors); //unset the last selected object, if any
							if(selectedObject) selectedObject.BroadcastMessage("OnDeselected", playerAttributes.player, SendMessageOptions.DontRequireReceiver);
							
							selectedObject = highlightedObject;
							
							highlightedObject = null;
							
							for(int i = 0; i < highlightedObjectColors.Length; i++) {
								selectedObjectColors[i] = highlightedObjectColors[i];
							}
							
							selectedObject.BroadcastMessage("OnSelected", playerAttributes.player, SendMessageOptions.DontRequireReceiver);
						}
					} else { //otherwise, deselect
						DeselectObject();
					}
				} else if(selectedObject && playerAttributes.activeWeapon == PlayerAttributes.WeaponStates.Lifter) {
					// The charge rate is 0 at eSenseValue 40 or below and 1 at 100 or above. For
					// example, eSense 70 gives 0.5, which adds 12.5 charge per second up to the
					// cap of 100.
					float chargeRate = Mathf.Clamp((playerAttributes.eSenseValue - 40.0f) / 60.0f, 0, 1);
					playerAttributes.chargeValue = Mathf.Clamp(playerAttributes.chargeValue + (Time.deltaTime * 25.0f) * chargeRate, 0.0f, 100.0f);
				}
			} else if(Input.GetButtonUp("Fire1") && selectedObject && playerAttributes.activeWeapon == PlayerAttributes.WeaponStates.Lifter) {
				// Horizontal direction from the character to the object, scaled by the charge. A
				// full charge of 100 gives a force of magnitude 75.
				Vector3 force = selectedObject.transform.position - playerAttributes.character.position;
				force.y = 0;
				force.Normalize();
				selectedObject.SendMessage("OnPunt", force * playerAttributes.chargeValue * 0.75f, SendMessageOptions.DontRequireReceiver); //punt!
				
				DeselectObject();
			} else if(selectedObject && playerAttributes.activeWeapon == PlayerAttributes.WeaponStates.Lifter) {
				DeselectObject();
			}
		}
		
		//needs to be here so that we can set across the network
		if(networkView.isMine) playerAttributes.selectedObject = selectedObject;
	}
	
	public void LateUpdate() {
		//update the selection highlight
		if(selectedObject && playerAttributes.character) {
			//deselect if too far away
			if(Vector3.Distance(selectedObject.transform.position, playerAttributes.character.position) > range) {
				DeselectObject();
			} else {
				// The plane is scaled to the object's longest side divided by 6 and placed at
				// terrain height directly below the center of mass.
				float longestSide = NSUtil.LongestSide(selectedObject);
				
				selectionPlane.transform.localScale = Vector3.one * longestSide / 6.0f;
				Vector3 center = new Vector3(selectedObject.rigidbody.worldCenterOfMass.x, 0, selectedObject.rigidbody.worldCenterOfMass.z);
				selectionPlane.transform.position = center + Vector3.up * Terrain.activeTerrain.SampleHeight(center);
			
				// A selection switched from another without a deselect still sends the
				// deselect/select pair to listeners.
				if(prevSelectedObject && prevSelectedObject != selectedObject) {
					SendMessage("OnPlayerDeselectedObject", null, SendMessageOptions.DontRequireReceiver);
					SendMessage("OnPlayerSelectedObject", selectedObject.transform, SendMessageOptions.DontRequireReceiver);
				}
			
				// The plane renderer's enabled flag marks whether the selection is shown, so the
				// select message fires once each time it appears.
				if(!selectionPlane.renderer.enabled) {
					selectionPlane.renderer.enabled = true;
					
					selectionPlane.renderer.material.color = playerAttributes.playerColor;
					SendMessage("OnPlayerSelectedObject", selectedObject.transform, SendMessageOptions.DontRequireReceiver);
				}
			}
		} else {
			// Hiding the plane sends the deselect message only once.
			if(selectionPlane.renderer.enabled) {
				selectionPlane.renderer.enabled = false;
				SendMessage("OnPlayerDeselectedObject", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// Stored after the checks so the next LateUpdate can detect a switch between two objects.
		prevSelectedObject = selectedObject;
	}
	
	//on player destruction, reset highlights
	public void OnPlayerDied() {
		enabled = false;
		
		// Only the owner runs DeselectObject, which also broadcasts OnDeselected and resets the
		// charge. Other copies only hide the plane and clear the shared field.
		if(networkView.isMine) DeselectObject();
		selectionPlane.renderer.enabled = false;
		playerAttributes.selectedObject = null;
	}
	
	//on player respawn
	public void OnPlayerSpawned() {
		enabled = true;
		
		playerAttributes.selectedObject = null;
	}
	
	public void DeselectObject() {
		// Clears the selection both here and in PlayerAttributes, and resets the charge to 0 so
		// the next selection starts from empty. OnPlayerDeselectedObject is sent even when nothing
		// was selected.
		UnsetHighlight(selectedObject, selectedObjectColors);
		if(selectedObject) selectedObject.BroadcastMessage("OnDeselected", playerAttributes.player, SendMessageOptions.DontRequireReceiver);
		
		SendMessage("OnPlayerDeselectedObject", null, SendMessageOptions.DontRequireReceiver);
		
		selectedObject = null;
		playerAttributes.selectedObject = null;
		selectionPlane.renderer.enabled = false;
		playerAttributes.chargeValue = 0;
	}
	
	//raise the alpha of the materials of an object and its children, skipping particle shaders
	public void SetHighlight(GameObject @object, Color[] oldColors) {
		// Adds 0.2 to the alpha of every material on the object and its children, except materials
		// with Particle shaders. UnsetHighlight subtracts the same amount, so calls must be paired
		// to restore the original alpha. r.materials gives per-renderer material instances.
		if(!@object) return;
		
		//set colors
		foreach(Renderer r in @object.GetComponentsInChildren(typeof(Renderer))) {
			Material[] materials = r.materials;
			for(int i = 0; i < materials.Length; i++) {
				if(materials[i].shader.name.StartsWith("Particle")) continue;
				Color color = materials[i].color;
				color.a = color.a + 0.2f;
				materials[i].color = color;
			}
		}
	}
	
	//lower the alpha of the materials of an object and its children again, skipping particle shaders
	public void UnsetHighlight(GameObject @object, Color[] oldColors) {
		if(!@object) return;
		
		//unset colors
		foreach(Renderer r in @object.GetComponentsInChildren(typeof(Renderer))) {
			Material[] materials = r.materials;
			for(int i = 0; i < materials.Length; i++) {
				if(materials[i].shader.name.StartsWith("Particle")) continue;
				Color color = materials[i].color;
				color.a = color.a - 0.2f;
				materials[i].color = color;
			}
		}
	}
}
