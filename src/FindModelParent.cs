/*
 * Attaches a networked player model to its owner's PlayerAttributes object on every peer, then
 * broadcasts OnModelInitialized from that object so its components know the model is ready.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FindModelParent : MonoBehaviour {

    public void FindParent(NetworkPlayer owner) {
        // AllBuffered makes peers that join later also run the RPC, so the model gets parented
        // there too.
        networkView.RPC("FindParentRPC", RPCMode.AllBuffered, owner);
    }

    [RPC]
    public IEnumerator FindParentRPC(NetworkPlayer owner) {
        // Waits 0.2 s, then searches once; if no match is found in that pass the model stays
        // unparented.
        yield return new WaitForSeconds(0.2f);

        // Find the parent of the model.
        foreach (PlayerAttributes c in FindObjectsOfType(typeof(PlayerAttributes))) {
            if (c.gameObject.name == "Local Attributes") continue;

            // An owner whose string form is "-1" is replaced by this machine's own player.
            NetworkPlayer player = owner.ToString() != "-1" ? owner : Network.player;
            if (c.player == player) {
                transform.parent = c.transform;
                c.character = transform;
                c.BroadcastMessage("OnModelInitialized", null, SendMessageOptions.DontRequireReceiver);
                break;
            }
        }
    }
}
