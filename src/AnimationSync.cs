using UnityEngine;

/// <summary>
/// Receives the SyncAnimation messages PlayerAnimation sends on the owner's model and plays them
/// on the other peers' copies, whose PlayerAnimation is disabled.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(NetworkView))]
public class AnimationSync : MonoBehaviour {
	private string lastSent;
	
	public void SyncAnimation(string name) {
		// PlayerAnimation sends every frame, so only changes go over the network.
		if (name == lastSent)
			return;
		lastSent = name;
		networkView.RPC("SyncAnimationRPC", RPCMode.Others, name);
	}
	
	[RPC]
	public void SyncAnimationRPC(string name) {
		animation.CrossFade(name);
	}
}
