using UnityEngine;

/// <summary>
/// The tether from the hand to the selected object. The mesh runs one unit along z from its
/// pivot, so scaling z by the distance makes it reach the target.
/// </summary>
[System.Serializable]
public class Lasso : MonoBehaviour {
	public Transform source;
	public Transform target;
	// The arm, set by LassoController; the tether only needs its two ends.
	public Transform model;
	public float intensity;
	
	public float minWidth = 0.1f;
	public float maxWidth = 0.5f;
	
	// After the hand has moved for this frame's animation.
	public void LateUpdate() {
		// LassoController destroys the tether once an end is gone, but only at the end of the frame.
		if (!source || !target)
			return;
		
		transform.position = source.position;
		transform.LookAt(target);
		float width = Mathf.Lerp(minWidth, maxWidth, intensity);
		transform.localScale = new Vector3(width, width, Vector3.Distance(source.position, target.position));
	}
}
