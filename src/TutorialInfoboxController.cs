using System.Collections;
using UnityEngine;

public class TutorialInfoboxController : MonoBehaviour {
	public Transform[] infoboxes;
	private int infoboxIndex = 0;
	private Transform currentInfobox;//To keep track of existence
	public void Start() {
		// Requires at least one infobox. infoboxIndex always points at the next box to spawn.
		currentInfobox = SpawnInfobox( infoboxes[infoboxIndex++] );
	}
	
	/// <summary>
	/// The current box gets Finish right away, and the next one spawns 2.5 seconds later. After the
	/// last box nothing more spawns.
	/// </summary>
	public IEnumerator OnAchievementCompleted() {
		DestroyInfobox();
		yield return new WaitForSeconds(2.5f); // Allow time for rankup
		if(infoboxIndex < infoboxes.Length) {		
			currentInfobox = SpawnInfobox( infoboxes[infoboxIndex++] );
		}
	}
	
	// Spawn the infobox at this object's position and rotation
	private Transform SpawnInfobox( Transform infobox ) {
		return (Transform)Instantiate( infobox , transform.position, transform.rotation );
	}
	
	private void DestroyInfobox() {
		// Unity's bool check is also false for a box that has already been destroyed.
		if(currentInfobox) currentInfobox.SendMessage("Finish", SendMessageOptions.DontRequireReceiver );
	}
}
