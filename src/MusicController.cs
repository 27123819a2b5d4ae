/*
 * Picks background music from the loaded level's index. Indices below numMenus play menuMusic, the
 * next numTutorials play tutorialMusic, and all later indices play an entry of gameMusic.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[Serializable]
public class MusicController : MonoBehaviour
{
    public AudioClip menuMusic, tutorialMusic;
    public AudioClip[] gameMusic;
    public int numMenus = 4, numTutorials = 2;
    public float menuMusicVolume = 1, gameMusicVolume = 0.15f;

    public void OnLevelWasLoaded(int level)
    {
        if (level >= (numMenus + numTutorials))
        {
            this.audio.Stop();
            this.audio.volume = gameMusicVolume;
            this.audio.clip = null;
            // Level numMenus + numTutorials maps to gameMusic[0]. With the defaults 4 and 2, level
            // 7 plays gameMusic[1]. A null entry leaves the source silent, because the clip was
            // cleared above.
            if (gameMusic[level - numMenus - numTutorials])
            {
                this.audio.clip = gameMusic[level - numMenus - numTutorials];
                this.audio.Play();
            }
        }
        else if (level < (numMenus + numTutorials) && level >= numMenus && this.audio.clip != tutorialMusic)
        {
            this.audio.Stop();
            this.audio.volume = gameMusicVolume;
            this.audio.clip = tutorialMusic;
            this.audio.Play();
        }
        else if (level < numMenus && this.audio.clip != menuMusic)
        {
            this.audio.Stop();
            this.audio.volume = menuMusicVolume;
            this.audio.clip = menuMusic;
            this.audio.Play();
        }
    }
}
