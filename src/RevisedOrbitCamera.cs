using UnityEngine;

[System.Serializable]
public class RevisedOrbitCamera : MonoBehaviour {
	public float distance = 10.0f;
	public float height = 3.0f;
	// Degrees per unit of mouse movement.
	public float xSpeed = 5.0f;
	public float ySpeed = 2.5f;
	
	private Transform target;
	private float yaw;
	private float pitch;
	private float minPitch = -20.0f;
	private float maxPitch = 60.0f;
	
	public void SetTarget(Transform newTarget) {
		target = newTarget;
		// Start from behind the new target.
		yaw = target.eulerAngles.y;
		pitch = 0;
	}
	
	// The orbit goes on around the ragdoll from where it was.
	public void SetRagdollTarget(Transform ragdoll) {
		target = ragdoll;
	}
	
	// After the target has moved this frame.
	public void LateUpdate() {
		if (!target)
			return;
		
		// Orbits while the right button is held, so that the mouse can point at objects.
		if (Input.GetMouseButton(1)) {
			yaw += Input.GetAxis("Mouse X") * xSpeed;
			pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * ySpeed, minPitch, maxPitch);
		}
		
		Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
		transform.position = target.position + Vector3.up * height + rotation * new Vector3(0, 0, -distance);
		transform.LookAt(target);
	}
}
