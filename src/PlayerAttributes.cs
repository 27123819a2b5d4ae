using UnityEngine;

[System.Serializable]
public class PlayerAttributes : MonoBehaviour {
	// Callers use several names for one state, so the aliases share its value.
	public enum PlayerStates {
		Normal, notRunning = Normal,
		Spawn, alive = Spawn,
		TRANSFORMED, ATTACHED = TRANSFORMED,
		dying,
		DEAD, dead = DEAD, Dead = DEAD
	}
	
	public enum WeaponStates {
		NONE, nothing = NONE,
		FORCE_PULL, PULL = FORCE_PULL, pull = FORCE_PULL,
		SHOCKWAVE, PUSH = SHOCKWAVE, push = SHOCKWAVE,
		FORCE_REJECT, LIFT = FORCE_REJECT, lift = FORCE_REJECT,
		FORCE_PUNT, Lifter = FORCE_PUNT, shoot = FORCE_PUNT,
		FORCE_BURN, BURN = FORCE_BURN, slow = FORCE_BURN
	}
	
	public NetworkPlayer player;
	public Color playerColor;
	public string playerName;
	public Transform modelPrefab;
	public Transform character;
	public GameObject selectedObject;
	public WeaponStates activeWeapon;
	public int eSenseType;
	public int eSenseValue;
	public float health = 100;
	public float chargeValue;
	public PlayerStates state;
	
	// Only while playing, so PlayerStateController starts Die once: dying leaves this false.
	public bool hasNoHealth {
		get { return state == PlayerStates.TRANSFORMED && health <= 0; }
	}
	
	// Called after a spawn; the engine's own Reset message runs only in its editor.
	public void Reset() {
		health = 100;
		selectedObject = null;
		chargeValue = 0;
		state = PlayerStates.TRANSFORMED;
	}
}
