/*
 * Replaces a dead character with a ragdoll. PlayerDied waits a tenth of a second, destroys this
 * object and spawns the ragdoll in its pose. For the local player it also points the orbit camera
 * at the ragdoll. SpawnRagdoll copies bone poses and half the character's velocity onto the new
 * body.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Animation))]
public class SpawnRagdollOnDeath : MonoBehaviour
{
	public Transform ragdoll;
	RevisedOrbitCamera orbitCamera;
	public void Start()
	{	
		orbitCamera = (RevisedOrbitCamera)Camera.main.GetComponent(typeof(RevisedOrbitCamera));
	}

	public IEnumerator PlayerDied(NetworkPlayer player)
	{
		//These two lines are to simulate the lag that would occur in a network environment
		yield return new WaitForSeconds(0.1f);
		// Destroy takes effect at the end of the frame, so SpawnRagdoll can still read this
		// object's transform and components.
		Destroy(gameObject);
		Transform ragdoll = this.SpawnRagdoll();
		//Orbit camera stuff
		if(player == Network.player){
			orbitCamera.SetRagdollTarget (ragdoll);
		}
	}

	public Transform SpawnRagdoll()
	{
		Transform newRagdoll = (Transform)Instantiate(this.ragdoll, this.transform.position, this.transform.rotation);
		Component[] renderers = GetComponentsInChildren(typeof(SkinnedMeshRenderer));
		Component[] ragdollRenderers = newRagdoll.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
		// Renderers and bones are paired by index, so the ragdoll prefab must list them in the
		// same order as the character. Only bones carrying a CharacterJoint take the pose.
		for (int i = 0; i < renderers.Length; i++)
		{
			SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)renderers[i];
			SkinnedMeshRenderer ragdollRenderer = (SkinnedMeshRenderer)ragdollRenderers[i];
			Transform[] bones = renderer.bones;
			Transform[] ragdollBones = ragdollRenderer.bones;
			for (int j = 0; j < bones.Length; j++)
			{
				if (ragdollBones[j].GetComponent(typeof(CharacterJoint)) != null)
				{
					ragdollBones[j].position = bones[j].position;
					ragdollBones[j].rotation = bones[j].rotation;
				}
			}
		}
		KinematicsAttributes kinematics = (KinematicsAttributes)GetComponent(typeof(KinematicsAttributes));
		// Every ragdoll rigidbody gets half the character's velocity, so 8 m/s forward becomes 4
		// m/s.
		Vector3 velocity = kinematics.velocity * 0.5f;
		newRagdoll.rigidbody.velocity = velocity;
		Component[] rigidbodies = newRagdoll.GetComponentsInChildren(typeof(Rigidbody));
		foreach(Rigidbody ragdollRB in rigidbodies)
		{
			ragdollRB.velocity = velocity;
		}

		return newRagdoll;
	}
}
