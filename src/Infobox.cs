/*
 * Shows a localized help panel with an optional image and audio while the player is inside this
 * object's trigger, fading it in and out. Start hides the panel and disables the component so
 * OnGUI doesn't draw. Trigger events start FadeIn or FadeOut, which enable the panel, play or stop
 * the audio and run Fade to animate the alpha of displayColor. OnLanguageChanged reloads the skin
 * and header style from the localizer. Finish fades out and then destroys the object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Infobox : MonoBehaviour {
	
	public string key;
	
	public Texture helpImage;
	public AudioClip helpAudio;
	
	Color displayColor = Color.white;
	float fadeTime = 0.3f;
	
	private GUIStyle headerStyle;		//cache this in OnLanguageChanged()
	private GUISkin tempSkin;
	
	public void Start() {
		displayColor.a = 0;
		enabled = false;
		OnLanguageChanged();
	}
	
	public void OnLanguageChanged() {
		tempSkin = Localizer.Skins["nsskin"];
		headerStyle = tempSkin.FindStyle("header");		
	}
	
	public void OnTriggerStay(Collider other) {
		// Restarts the fade-in only while disabled, such as after a fade-out finished while the
		// player was still inside.
		if (!enabled && other.CompareTag("Player"))
			StartCoroutine(FadeIn());
	}
	
	public void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player"))
			StartCoroutine(FadeIn());
	}
	
	public void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player"))
			StartCoroutine(FadeOut());
	}
	
	public IEnumerator FadeIn() {
		
		enabled = true;
		
		// Adds an AudioSource when one is needed; a rolloff factor of 0 keeps the volume from
		// dropping with distance.
		if (!gameObject.audio && helpAudio) {
			gameObject.AddComponent(typeof(AudioSource));
			gameObject.audio.volume = 1;
			gameObject.audio.rolloffFactor = 0;
		}
		
		if (helpAudio) {
			gameObject.audio.clip = helpAudio;
			gameObject.audio.Play();
		}
		
		// Starting from the current alpha lets an interrupted fade continue from where it stood.
		yield return StartCoroutine(Fade(fadeTime, displayColor.a, 1.0f));
	}
	
	public IEnumerator FadeOut() {
		if (helpAudio)
			gameObject.audio.Stop();
		yield return StartCoroutine(Fade(fadeTime, displayColor.a, 0.0f));
		// Disabling after the fade stops OnGUI from drawing the now transparent panel.
		enabled = false;
	}
	
	public IEnumerator Fade(float duration, float startValue, float endValue) {
		float counter = 0;
		// With duration 0.3 from 0 to 1, the alpha follows counter / 0.3 each frame, and the final
		// assignment sets it to exactly 1.
		while (counter < duration) {
			displayColor.a = Mathf.Lerp(startValue, endValue, counter / duration);
			counter += Time.deltaTime;
			yield return null;
		}
		displayColor.a = endValue;
	}
	
	public IEnumerator Finish() {
		yield return StartCoroutine(FadeOut());
		Destroy(gameObject);
	}
	
	public void OnGUI() {
		GUI.skin = tempSkin;
		GUI.color = displayColor;
		
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		GUILayout.BeginHorizontal(tempSkin.box, GUILayout.Width(Screen.width - 20));
		
		if (helpImage)
			GUILayout.Label(helpImage, GUILayout.Height(150), GUILayout.Width(150));
		
		GUILayout.BeginVertical();
		// key selects both the header and the body text from the localizer tables.
		GUILayout.Label(Localizer.Content["infoheaders"][key], headerStyle);
		GUILayout.Label(Localizer.Content["infocontent"][key]);
		GUILayout.EndVertical();
		
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndHorizontal();
		
		// The 80-pixel space and flexible space below the panel keep it at the top of the screen.
		GUILayout.Space(80);
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();	
	}
}
