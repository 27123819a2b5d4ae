using UnityEngine;

[System.Serializable]
public class Burnable : MonoBehaviour {
	// A reading of 60 every 0.02 s physics step burns through in 3 s.
	public int burnThreshold = 9000;
	
	private int heat;
	private bool exploded;
	
	// Sent by NetworkServerForceController every physics step while it is being burnt.
	public void TriggerBurn(int amount) {
		if (exploded)
			return;
		heat += amount;
		// Burning goes on after the explosion until the object is removed, so this fires once.
		if (heat >= burnThreshold) {
			exploded = true;
			SendMessage("OnExploded", SendMessageOptions.DontRequireReceiver);
		}
	}
}
