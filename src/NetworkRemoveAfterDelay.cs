/*
 * Removes its GameObject from every peer through Network.Destroy after delay seconds, optionally
 * first fading all child renderers to transparent over fadeOutDuration.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Network/Remove After Delay")]
public class NetworkRemoveAfterDelay : MonoBehaviour
{
	public bool enableFade = false;
	public float fadeOutDuration = 2f;
	public float delay = 1f;
	
	// Keep track of the rendering components so we can access the materials
	private Component[] renderers;
	private Shader alphaShader;

	public virtual void Awake()
	{
		// Looked up once; swapping renderers to this shader lets their alpha changes show.
		alphaShader = Shader.Find( "Transparent/Diffuse" );
	}
	
	public virtual IEnumerator Start()
	{
		// Get the rendering components
		renderers = gameObject.GetComponentsInChildren( typeof( Renderer ) );

		if ( enableFade )
		{
			// With fading on, the object lives delay plus fadeOutDuration seconds before being
			// removed.
			yield return StartCoroutine_Auto( FadeOut( delay ) );
		}
		else
		{
			yield return new WaitForSeconds( delay );
		}

		// Remove!
		Network.Destroy( gameObject );
	}
	
	public virtual IEnumerator FadeOut( float delay )
	{
		yield return new WaitForSeconds( delay );

		foreach ( Renderer rendererObj in renderers )
		{
			rendererObj.material.shader = alphaShader;
		}
		
		var timeLeft = fadeOutDuration;

		while ( timeLeft > 0 )
		{
			timeLeft -= Time.deltaTime;
			// Alpha follows remaining time: with a duration of 2, alpha is 0.75 after 0.5 s; Lerp
			// clamps, so the final overshoot gives 0.
			var alpha = Mathf.Lerp( 0, 1, timeLeft / fadeOutDuration );
			
			// change rendering components (MeshRenderers) alpha
			foreach ( Renderer rendererObj in renderers )
			{
				var color = rendererObj.material.color;
				color.a = alpha;
				rendererObj.material.color = color;
			}

			yield return null;
		}
	}
	
	public virtual void OnApplicationQuit() => Destroy( gameObject );
}
