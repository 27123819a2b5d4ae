/*
 * Spawns a lasso effect from the character's right hand to the player's selected object, picking
 * its prefab by the active weapon. Selection and deselection messages create or remove it. Update
 * rebuilds it when the weapon changes, sets its intensity from charge or eSense, and removes it
 * once its source or target is gone. OnModelInitialized must run before a lasso is made so the
 * hand and arm bones are found. Death and disabling destroy any current lasso.
 */
using UnityEngine;

[System.Serializable]
public class LassoController : MonoBehaviour {
	
	public Transform liftLasso;
	public Transform pushLasso;
	public Transform puntLasso;
	public Transform pullLasso;
	public Transform burnLasso;
	
	Transform lassoInstance;
	Lasso lassoComponent;
	
	PlayerAttributes player;
	
	PlayerAttributes.WeaponStates currentActiveWeapon;
	
	Transform modelHand;
	Transform modelArm;
	
	Transform target;

	public void Start() {
		player = (PlayerAttributes)GetComponent(typeof(PlayerAttributes));
	}
	
	public Transform ChooseActiveLasso() {
		// Recorded so Update can detect when the player switches weapons.
		currentActiveWeapon = player.activeWeapon;
		Transform activeLassoPrefab = null;
		switch (currentActiveWeapon) {
			// SHOCKWAVE maps to the push prefab and FORCE_REJECT to the lift prefab; any other
			// state, such as NONE, gives null and no lasso.
			case PlayerAttributes.WeaponStates.SHOCKWAVE:
				activeLassoPrefab = pushLasso; break;
			case PlayerAttributes.WeaponStates.FORCE_PULL:
				activeLassoPrefab = pullLasso; break;
			case PlayerAttributes.WeaponStates.FORCE_REJECT:
				activeLassoPrefab = liftLasso; break;
			case PlayerAttributes.WeaponStates.FORCE_BURN:
				activeLassoPrefab = burnLasso; break;
			case PlayerAttributes.WeaponStates.FORCE_PUNT:
				activeLassoPrefab = puntLasso; break;
			default:
				activeLassoPrefab = null; break;
		}
		return activeLassoPrefab;
	}
	
	public void OnModelInitialized() {
		// Find with a slash-separated path walks this exact chain of child joints and returns null
		// if any name doesn't match.
		modelArm = player.character.Find("neuroboy_Skeleton_grp/" +
			"neuroboy_spine_low_jnt/" +
			"neuroboy_spine_mid_jnt/" +
			"neuroboy_spine_hi_jnt/" +
			"neuroboy_spine_end_jnt/" +
			"neuroboy_rt_clavicle_jnt/" +
			"neuroboy_rt_upArm_jnt/" +
			"neuroboy_rt_upArmSplit1_jnt/" +
			"neuroboy_rt_upArmSplit2_jnt/" +
			"neuroboy_rt_elbow_jnt/" +
			"neuroboy_rt_foreArmSplit1_jnt");
		
		// Same chain as the arm, continued through the wrist and hand to a middle finger joint.
		modelHand = player.character.Find("neuroboy_Skeleton_grp/" +
			"neuroboy_spine_low_jnt/" +
			"neuroboy_spine_mid_jnt/" +
			"neuroboy_spine_hi_jnt/" +
			"neuroboy_spine_end_jnt/" +
			"neuroboy_rt_clavicle_jnt/" +
			"neuroboy_rt_upArm_jnt/" +
			"neuroboy_rt_upArmSplit1_jnt/" +
			"neuroboy_rt_upArmSplit2_jnt/" +
			"neuroboy_rt_elbow_jnt/" +
			"neuroboy_rt_foreArmSplit1_jnt/" +
			"neuroboy_rt_foreArmSplit2_jnt/" +
			"neuroboy_rt_wrist_jnt/" +
			"neuroboy_rt_hand_jnt/" +
			"neuroboy_rt_middle_a_jnt");
	}
	
	public void OnPlayerSelectedObject(Transform @object) {
		target = @object;
		// The old lasso goes first, so a new selection never leaves two lassos.
		DestroyLasso();
		InstantiateLasso();
	}
	
	public void OnPlayerDeselectedObject() {
		DestroyLasso();
	}
	
	public void PlayerDied() {
		DestroyLasso();
	}
	
	public void Update() {
		// currentActiveWeapon changes only inside ChooseActiveLasso, so while nothing is selected
		// this branch runs again each frame until a lasso is made.
		if (currentActiveWeapon != player.activeWeapon) {
			DestroyLasso();
			if (player.selectedObject)
				InstantiateLasso();
		}
		if (lassoInstance)
			if (player.activeWeapon == PlayerAttributes.WeaponStates.FORCE_PUNT)
				lassoComponent.intensity = Mathf.Clamp(player.chargeValue - 40, 0, 60) / 60.0f;
			else
				lassoComponent.intensity = Mathf.Clamp(player.eSenseValue - 40, 0, 60) / 60.0f;
		// Removes the lasso once either end's Transform has been destroyed.
		if (lassoInstance)
			if (!lassoComponent.source || !lassoComponent.target)
				Destroy(lassoInstance.gameObject);
	}
	
	void InstantiateLasso() {
		Transform prefab = ChooseActiveLasso();
		if (prefab) {
			lassoInstance = (Transform)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			lassoComponent = (Lasso)lassoInstance.GetComponent(typeof(Lasso));
			lassoComponent.source = modelHand;
			lassoComponent.target = target;
			lassoComponent.model = modelArm;
			// Starts at 0; Update sets the real intensity from the next frame on.
			lassoComponent.intensity = 0;
		}
	}
	
	void DestroyLasso() {
		if (lassoInstance)
			Destroy(lassoInstance.gameObject);
	}
	
	/// <summary>
	/// Clears the lasso so it doesn't stay in the scene after the component is disabled.
	/// </summary>
	public void OnDisable() {
		DestroyLasso();
	}
}
