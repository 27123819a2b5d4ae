/*
 * Copies the local player's chosen color, name and model prefab from the scene object named "Local
 * Attributes" onto this object's PlayerAttributes, and stamps it with this machine's network
 * player. It then refreshes the concentration reading on a timer, picking which ThinkGearEx value
 * to copy from the active weapon.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerAttributes))]
[System.Serializable]
public class AttributeController : MonoBehaviour {

    private PlayerAttributes attributes;
    private PlayerAttributes localAttributes;

    public void Start() {
        attributes = GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;
        localAttributes = GameObject.Find("Local Attributes").GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;

        attributes.player = Network.player;
        attributes.playerColor = localAttributes.playerColor;
        attributes.playerName = localAttributes.playerName;
        attributes.modelPrefab = localAttributes.modelPrefab;

        // The first call comes after 1 s, then one every 0.5 s; the call is made by name, so the
        // string must match the method name.
        InvokeRepeating("UpdateESense", 1, 0.5f);
    }

    public void UpdateESense() {

        // Update the player's concentration status
        if (attributes.activeWeapon == PlayerAttributes.WeaponStates.lift ||
            attributes.activeWeapon == PlayerAttributes.WeaponStates.pull ||
            attributes.activeWeapon == PlayerAttributes.WeaponStates.push ||
            attributes.activeWeapon == PlayerAttributes.WeaponStates.shoot) {
            attributes.eSenseType = 1;
        } else if (attributes.activeWeapon == PlayerAttributes.WeaponStates.slow) {
            attributes.eSenseType = 2;
        } else {
            attributes.eSenseType = 1;
        }

        // Type 2 (the slow weapon) copies meditation, and any other weapon or none copies
        // attention; the cast truncates, e.g. 57.9 becomes 57.
        attributes.eSenseValue = (int)(attributes.eSenseType == 1 ? ThinkGearEx.attention : ThinkGearEx.meditation);
    }
}
