using UnityEngine;
using System;

[AddComponentMenu("Network/Initialize Character Model")]
[Serializable]
public class NetworkInitModel : MonoBehaviour
{    
    // On instantiate, disable another player's character script (for duh i don't want
    // to look at your model, i wanna look at MYmodel)
    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        // Other players' copies stop taking input, animating and playing sounds. All three
        // components must exist on the object.
        if (!networkView.isMine)
        {
            ((Behaviour) this.GetComponent(typeof(ThirdPersonController))).enabled = false;
            ((Behaviour) this.GetComponent(typeof(PlayerAnimation))).enabled = false;
            ((Behaviour) this.GetComponent(typeof(PlayerSounds))).enabled = false;
        }
    }

    public void OnModelInitialized()
    {
        // Only the owner's model becomes the main camera's target.
        if (networkView.isMine)
            Camera.main.SendMessage("SetTarget", this.transform);
    }
}
