/*
 * Destroys its GameObject after a delay, optionally fading every child renderer's alpha from 1 to
 * 0 first. Start collects the renderers, then either runs FadeOut or just waits, and destroys the
 * object when that finishes. With fading on, the object lives for delay plus fadeOutDuration.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RemoveAfterDelay : MonoBehaviour
{
	public bool enableFade;
	public float fadeOutDuration;
	public float delay;
	Component[] renderers;
	Shader alphaShader;
	public RemoveAfterDelay()
	{
		this.enableFade = false;
		this.fadeOutDuration = 2f;
		this.delay = 1f;
		this.alphaShader = Shader.Find("Transparent/VertexLit with Z");
	}

	public IEnumerator Start()
	{
		this.renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		if (this.enableFade)
		{
			yield return this.StartCoroutine_Auto(this.FadeOut(this.delay));
		}
		else
		{
			yield return new WaitForSeconds(this.delay);
		}
		Destroy(gameObject);
	}

	public IEnumerator FadeOut(float delay)
	{
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < this.renderers.Length; i++)
		{
			((Renderer)this.renderers[i]).material.shader = alphaShader;
		}
		float timer = this.fadeOutDuration;
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			for (int i = 0; i < this.renderers.Length; i++)
			{
				Material material = ((Renderer)this.renderers[i]).material;
				Color color = material.color;
				// Alpha tracks the time left: with a 2 s duration and 1 s left, alpha is 0.5. On
				// the last frame timer may dip below zero, and Lerp clamps that to 0.
				color.a = Mathf.Lerp(0f, 1f, timer / this.fadeOutDuration);
				material.color = color;
			}
			yield return null;
		}
	}

	public void OnApplicationQuit()
	{
		Destroy(gameObject);
	}
}
