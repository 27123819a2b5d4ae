/*
 * Network-instantiates the local player when a level loads, sends OnPlayerInitialized to every
 * GameObject, and after 1.5 s marks the player alive. After that, while the player is alive or
 * dead, any key press asks its PlayerStateController to spawn a model.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Network/Player Spawn Controller")]
[System.Serializable]
public class PlayerSpawnController : MonoBehaviour {

	public Transform playerPrefab;
	public RevisedOrbitCamera followCamera;

	private Transform player;
	private PlayerStateController playerController;
	private PlayerAttributes attributes;

    public IEnumerator OnLevelWasLoaded() {

        // Create the local player and set the necessary attributes.
		player = CreatePlayer();
		playerController = player.GetComponent(typeof(PlayerStateController)) as PlayerStateController;
		attributes = player.GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;

		// The notRunning state keeps Update from spawning during the 1.5 s start-up delay.
		attributes.state = PlayerAttributes.PlayerStates.notRunning;

		// Notify the game that we are initializing the player.
		foreach (GameObject obj in FindObjectsOfType(typeof(GameObject)))
			obj.SendMessage("OnPlayerInitialized", null, SendMessageOptions.DontRequireReceiver);

        // The player has magically spawned.
        yield return new WaitForSeconds(1.5f);
        attributes.state = PlayerAttributes.PlayerStates.alive;
    }

    public void Update() {
        if (attributes) {
            // Spawning is accepted only in the alive or dead state, never during start-up or while
            // dying.
            if (attributes.state == PlayerAttributes.PlayerStates.alive ||
                attributes.state == PlayerAttributes.PlayerStates.dead) {

                if (Input.anyKeyDown)
                    playerController.Spawn();
            }
        }
    }

    public Transform CreatePlayer() {
        // Group 10 holds the player object; clearing this player's buffered RPCs there first keeps
        // late-joining peers from also receiving earlier instantiations.
        Network.RemoveRPCs(Network.player, 10);
        return Network.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity, 10) as Transform;
    }
}
