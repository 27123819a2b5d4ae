/*
 * Plays looping footstep audio that matches the ThirdPersonController's movement state, plus
 * one-shot clips on the jump and damage messages. The death clip plays on a spawned deathAudio
 * object rather than on this player's AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class PlayerSounds : MonoBehaviour {
	public AudioClip walk;
	public AudioClip run;
	public AudioClip jump;
	public AudioClip damage;
	public AudioClip die;
	public Transform deathAudio;
	
	private ThirdPersonController controller;
	
	public void Awake() {
		this.controller = GetComponent(typeof(ThirdPersonController)) as ThirdPersonController;
	}
	
	public void Start() {
		// Looping lets the walk or run clip repeat for as long as the state lasts; PlayOneShot
		// calls are unaffected.
		audio.loop = true;
	}
	
	public void Update() {
		MovementState movement = this.controller.movement;

		if (movement == MovementState.idle) {
			if (audio.isPlaying)
				audio.Stop();
		} else if (movement == MovementState.walking) {
			// On a switch from run to walk the run clip stops first, and the check below then
			// starts walk in the same frame.
			if (audio.isPlaying && audio.clip != this.walk)
				audio.Stop();
			
			if (!audio.isPlaying) {
				audio.clip = this.walk;
				audio.Play();
			}
		} else if (movement == MovementState.running) {
			if (audio.isPlaying && audio.clip != this.run)
				audio.Stop();
			
			if (!audio.isPlaying) {
				audio.clip = this.run;
				audio.Play();
			}
		} else if (movement == MovementState.in_air) {
			if (audio.isPlaying)
				audio.Stop();
		}
	}
			
	public void OnPlayerJumped() {
		if (this.jump)
			audio.PlayOneShot(this.jump);
	}
	
	public void OnPlayerDamaged() {
		if (this.damage)
			audio.PlayOneShot(this.damage);
	}
	
	public void OnPlayerDied() {
		if (this.die) {
			// The deathAudio prefab needs an AudioSource; the clone plays the clip at the player's
			// current position.
			Transform clone = Instantiate(this.deathAudio, transform.position, Quaternion.identity) as Transform;
			clone.audio.clip = this.die;
			clone.audio.Play();
		}
	}
}
