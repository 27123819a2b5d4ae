/*
 * Destroys its GameObject once its audio source stops playing.
 */
using System;
using UnityEngine;

[Serializable]
public class OneShotAudioDestructor : MonoBehaviour
{
    public void Update()
    {
        if (!this.audio.isPlaying)
            Destroy(this.gameObject);
    }
}
