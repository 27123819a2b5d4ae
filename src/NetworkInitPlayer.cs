/*
 * On network instantiation, names the local player's object "Player". A remote copy gets " Remote"
 * appended and its AttributeController disabled.
 */
using UnityEngine;
using System;

[AddComponentMenu("Network/Initialize Player")]
[Serializable]
public class NetworkInitPlayer : MonoBehaviour
{
    // On instantiate, disable another player's HP readout
    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        if (networkView.isMine)
            name = "Player";
        else
        {
            name += " Remote";
            ((Behaviour) this.GetComponent(typeof(AttributeController))).enabled = false;
        }
    }
}
