/*
 * Runs the local player's life cycle. Spawn network-instantiates the chosen model at the first
 * Respawn-tagged point, resets the attributes and sends OnPlayerSpawned to every GameObject.
 * Damage is applied only on the owning peer. Once health is gone the owner runs Die, which
 * broadcasts OnPlayerDied, informs all peers by RPC and after 3 s sets the state to dead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayerAttributes))]
[System.Serializable]
public class PlayerStateController : MonoBehaviour {

    private PlayerAttributes attributes;
    private GameObject[] spawnPoints;

    public void Awake() {
        attributes = GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;
        // Collected once in Awake; Spawn uses only the first entry, so at least one Respawn-tagged
        // object must exist.
        spawnPoints = GameObject.FindGameObjectsWithTag("Respawn");
    }

    public void LateUpdate() {
        // Only the owner checks health, so a death is detected on one machine and shared through
        // the RPC in Die.
        if (networkView.isMine && attributes.hasNoHealth)
            StartCoroutine(Die());
    }

    public void Spawn() {
        Transform spawnPoint = spawnPoints[0].transform;

        // Remove the old prefab and instantiate a new player
        Network.RemoveRPCs(Network.player, 11);
        Transform character = Network.Instantiate(attributes.modelPrefab, spawnPoint.position, spawnPoint.rotation, 11) as Transform;

        // Set player model's parent.
        character.SendMessage("FindParent", Network.player);

        // Reset Player Attributes.
        attributes.Reset();
        // Assigned after Reset; FindModelParent on the model later assigns the same field on every
        // peer.
        attributes.character = character;

        foreach (GameObject obj in FindObjectsOfType(typeof(GameObject)))
            obj.SendMessage("OnPlayerSpawned", null, SendMessageOptions.DontRequireReceiver);
    }

    public void OnPlayerDamaged(float damage) {
        // Place our damage on our own player.
        if (networkView.isMine)
            attributes.health = attributes.health - damage;
    }

    public IEnumerator Die() {
        attributes.state = PlayerAttributes.PlayerStates.dying;
        foreach (GameObject obj in FindObjectsOfType(typeof(GameObject)))
            obj.SendMessage("OnPlayerDied", null, SendMessageOptions.DontRequireReceiver);
        // RPCMode.All runs PlayerDiedRPC here and on every peer, each broadcasting PlayerDied with
        // this player's id down this object's hierarchy.
        networkView.RPC("PlayerDiedRPC", RPCMode.All, Network.player);
        // The state stays dying for 3 s, during which PlayerSpawnController ignores key presses.
        yield return new WaitForSeconds(3);
        attributes.state = PlayerAttributes.PlayerStates.dead;
    }

    [RPC]
    public void PlayerDiedRPC(NetworkPlayer player) {
        BroadcastMessage("PlayerDied", player, SendMessageOptions.DontRequireReceiver);
    }
}
