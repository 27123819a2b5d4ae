/*
 * Pushes networked players back when they hit this rigidbody. When a body with
 * NetworkKinematicController collides, a push vector is built from the impact. If it is large
 * enough and damagePlayer is set, it goes to that body as TransmitSlam. OnPunt sends a force to
 * every peer, and each peer applies it as an impulse.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(Rigidbody))]
[Serializable]
public class KnockBack : MonoBehaviour
{
    public bool damagePlayer = true;
    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent(typeof(NetworkKinematicController)))
        {
            Vector3 fwd = collision.transform.position - this.transform.position;
            if (collision.relativeVelocity.y < 0)
                fwd.y = 0;
            fwd = fwd.normalized;

            float speed = collision.relativeVelocity.magnitude;
            // The push grows with the square of impact speed. Speed 10 and mass 1 give 100 × 1 ×
            // 0.1 = 10 along fwd, which clears the threshold of 5 below.
            Vector3 punt = speed * speed * this.rigidbody.mass * fwd * 0.1f;

            if (punt.magnitude < 5f)
                return;

            // A slam inflicts damage based on the momentum of the movable.
            if (damagePlayer)
                collision.gameObject.SendMessage("TransmitSlam", punt, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnPunt(Vector3 force)
    {
        networkView.RPC("ServerOnPunt", RPCMode.All, force);
    }

    [RPC]
    public void ServerOnPunt(Vector3 force)
    {
        this.rigidbody.AddForce(force, ForceMode.Impulse);
    }
}
