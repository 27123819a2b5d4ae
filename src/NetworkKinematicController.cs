/*
 * Routes slam momentum to the peer that owns a networked player. Only the server acts: it calls
 * SlamRPC directly when it owns the object, and otherwise sends the RPC to the owner.
 */
using UnityEngine;
using System;

[AddComponentMenu("Network/Kinematic Attributes")]
[Serializable]
public class NetworkKinematicController : MonoBehaviour
{
    public ThirdPersonController controller;
    
    public void Start()
    {
        // Only the owner caches its controller, which is why SlamRPC is sent to the owning peer.
        if (networkView.isMine)
            controller = (ThirdPersonController) this.GetComponent(typeof(ThirdPersonController));
    }

    public void TransmitSlam(Vector3 momentum)
    {
        if (!Network.isServer)
            return;
        if (networkView.isMine && Network.isServer)
            SlamRPC(momentum);
        else
            networkView.RPC("SlamRPC", networkView.owner, momentum);
    }

    [RPC]
    public void SlamRPC(Vector3 momentum)
    {
        controller.Slam(momentum);
    }
}
