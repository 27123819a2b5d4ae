/*
 * On the network server only, applies each attached player's active weapon to that player's
 * selected rigidbody every physics step. Pull and push move the object along the line to the
 * character within pushPullCutoffDistance, lift pushes it upward, and burn sends it a TriggerBurn
 * message. Strength in every mode scales with the player's eSenseValue. The player list is rebuilt
 * each second, so new players join within a second.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Network/Server Force Controller")]
public class NetworkServerForceController : MonoBehaviour
{
    PlayerAttributes[] attributes;
    string debugString = string.Empty;

    public float pushPullCutoffDistance = 60;

    public virtual void Start()
    {
        // Clients deactivate the whole object, so FixedUpdate never applies forces there.
        if (!Network.isServer)
        {
            gameObject.active = false;
            return;
        }

        UpdateAttributeList();
        // The immediate call fills attributes before the first FixedUpdate; players destroyed
        // between refreshes are skipped by the truth check below.
        InvokeRepeating("UpdateAttributeList", 1f, 1f);
    }

    public virtual void UpdateAttributeList()
    {
        attributes = (PlayerAttributes[])FindObjectsOfType(typeof(PlayerAttributes));
    }

    public virtual void OnGUI()
    {
        GUI.color = Color.black;
        GUI.Label(new Rect(50, 50, 600, 200), debugString);
    }

    public virtual void FixedUpdate()
    {
        var eSense = 0;

        GameObject selectedObject = null;
        Transform character = null;

        var burnHeat = 0;

        foreach (PlayerAttributes attribute in attributes)
        {
            if (attribute && attribute.character && attribute.state == PlayerAttributes.PlayerStates.ATTACHED)
            {
                // Reset for each player so burn heat is sent per player, not summed across them.
                burnHeat = 0;
                character = attribute.character;
                eSense = attribute.eSenseValue;
                selectedObject = attribute.selectedObject;

                if (selectedObject && attribute.activeWeapon != PlayerAttributes.WeaponStates.NONE)
                {
                    var force = Vector3.zero;
                    var distanceToTarget = (selectedObject.transform.position - character.position);
                    // The selected object must carry a rigidbody; it receives the force at the
                    // end.
                    var weight = selectedObject.rigidbody.mass;
                    var mode = attribute.activeWeapon;

                    if (mode == PlayerAttributes.WeaponStates.PULL)
                    {
                        if (distanceToTarget.magnitude < pushPullCutoffDistance)
                        {
                            // Force points toward the character with magnitude eSense / 15: eSense
                            // 60 gives 4; the float cast keeps eSense 7 at about 0.47 instead of
                            // 0.
                            force = Vector3.Normalize(-distanceToTarget) * ((float)eSense / 15);
                        }
                    }
                    else if (mode == PlayerAttributes.WeaponStates.PUSH)
                    {
                        if (distanceToTarget.magnitude < pushPullCutoffDistance)
                        {
                            force = Vector3.Normalize(distanceToTarget) * ((float)eSense / 15);
                        }
                    }
                    else if (mode == PlayerAttributes.WeaponStates.LIFT)
                    {
                        // Below 5 units of height difference the divisor is 15, otherwise 3y²/5: y
                        // = 10 gives 60, so lift weakens quickly with height.
                        float divisor = (distanceToTarget.y >= 5) ? ((distanceToTarget.y * distanceToTarget.y * 3) / 5) : 15;
                        // For mass 2, eSense 38 and y = 2: 2 × 1.25 × 100 / 15 ≈ 16.7, plus a sine
                        // wobble between -1 and 1.
                        force = Vector3.up * (weight * 1.25f * (eSense + 62) / divisor + Mathf.Sin(Time.time * 9));
                    }
                    else if (mode == PlayerAttributes.WeaponStates.BURN)
                    {
                        // Burn leaves force at zero, so the AddForce below does nothing in this
                        // mode; objects without TriggerBurn ignore the message.
                        burnHeat += eSense;
                    }

                    if (burnHeat > 0)
                        selectedObject.SendMessage("TriggerBurn", burnHeat, SendMessageOptions.DontRequireReceiver);

                    selectedObject.rigidbody.AddForce(force);
                }
            }
        }
    }
}
