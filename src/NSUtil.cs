/*
 * Returns the largest extent of an object's collider bounds along x, y and z.
 */
using UnityEngine;

public static class NSUtil {
	public static float LongestSide(GameObject obj) {
		Vector3 size = obj.collider.bounds.size;
		return Mathf.Max(size.x, Mathf.Max(size.y, size.z));
	}
}
