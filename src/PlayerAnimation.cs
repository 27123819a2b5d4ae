/*
 * Drives the character model's legacy Animation. Start sets up layers, wrap modes, idle copies of
 * the tool clips and upper-body masking. Update cross-fades tool, movement, jump and fall clips
 * from the ThirdPersonController's state and the parent's PlayerAttributes, and does nothing until
 * OnModelInitialized supplies those attributes after parenting. Most clip changes are also sent as
 * SyncAnimation messages so a receiver on the object can mirror them.
 */
using UnityEngine;

[System.Serializable]
public class PlayerAnimation : MonoBehaviour {

	/// <summary>
	/// Multiplies the normalized playback speed of the run and walk clips; applied every frame, so
	/// changes take effect live.
	/// </summary>
	public float runSpeedScale = 1.0f;
	public float walkSpeedScale = 1.0f;
	
	private Animation modelAnimation;
	private PlayerAttributes playerAttributes;
	private ThirdPersonController playerController;
		
	public void Start() {
		modelAnimation = GetComponent(typeof(Animation)) as Animation;
		playerController = GetComponent(typeof(ThirdPersonController)) as ThirdPersonController;

		// Default wrap mode; the jump, land and shoot clips override it below.
		modelAnimation.wrapMode = WrapMode.Loop;
		// Registers the four tool clips a second time under idle names, giving idle and moving
		// variants separate states with their own blending and masking.
		modelAnimation.AddClip(modelAnimation["push"].clip, "pushIdle");
		modelAnimation.AddClip(modelAnimation["pull"].clip, "pullIdle");
		modelAnimation.AddClip(modelAnimation["float"].clip, "floatIdle");
		modelAnimation.AddClip(modelAnimation["shoot"].clip, "shootIdle");
		
		// Movement clips sit on negative layers, below the tool clips on layer 1 and the jump
		// clips on layer 10, so higher layers take weight first; SyncLayer(-1) keeps the run and
		// walk cycles in step while they blend.
		modelAnimation["run"].layer = -1;
		modelAnimation["walk"].layer = -1;
		modelAnimation["idle1"].layer = -2;
		modelAnimation.SyncLayer(-1);
		
		// The airborne clips use the top layers so they override both movement and tools; jump and
		// jumpfall hold their last frame until replaced, while jumpland plays once.
		modelAnimation["ledgefall"].layer = 9;
		modelAnimation["ledgefall"].wrapMode = WrapMode.Loop;
		modelAnimation["jump"].layer = 10;
		modelAnimation["jump"].wrapMode = WrapMode.ClampForever;
		modelAnimation["jumpfall"].layer = 10;
		modelAnimation["jumpfall"].wrapMode = WrapMode.ClampForever;
		modelAnimation["jumpland"].layer = 10;
		modelAnimation["jumpland"].wrapMode = WrapMode.Once;
		
		// The tool clips share layer 1, so each CrossFade among them fades out the others on that
		// layer.
		modelAnimation["push"].layer = 1;
		modelAnimation["pull"].layer = 1;
		modelAnimation["float"].layer = 1;
		modelAnimation["shoot"].layer = 1;
		modelAnimation["pushIdle"].layer = 1;
		modelAnimation["pullIdle"].layer = 1;
		modelAnimation["floatIdle"].layer = 1;
		modelAnimation["shootIdle"].layer = 1;
		modelAnimation["shoot"].wrapMode = WrapMode.ClampForever;
		modelAnimation["shootIdle"].wrapMode = WrapMode.ClampForever;
				
		// The path must match the model's joint names exactly, or Find returns null.
		Transform spine = transform.Find("neuroboy_Skeleton_grp/" +
		                                 "neuroboy_spine_low_jnt/" +
		                                 "neuroboy_spine_mid_jnt/" +
		                                 "neuroboy_spine_hi_jnt/" +
		                                 "neuroboy_spine_end_jnt");
		// Masks the moving tool clips to the spine joint and its children, so the upper body shows
		// the tool pose while the legs keep running or walking; the idle copies stay unmasked and
		// drive the whole body.
		modelAnimation["push"].AddMixingTransform(spine);
		modelAnimation["pull"].AddMixingTransform(spine);
		modelAnimation["float"].AddMixingTransform(spine);
		modelAnimation["shoot"].AddMixingTransform(spine);

        // Clears any clip that played automatically before settling on idle1.
        modelAnimation.Stop();
		modelAnimation.Play("idle1");
        // Plain SendMessage requires a receiver; AnimationSync on the model receives it.
        SendMessage("SyncAnimation", "idle1");
	}

    /// <summary>
    /// Reached by FindModelParent's broadcast after the model is parented, so the parent's
    /// PlayerAttributes can be read here.
    /// </summary>
    public void OnModelInitialized() {
        playerAttributes = transform.parent.GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;
    }

    public void Update() {

        // Until the model is parented there are no attributes, so no animation logic runs.
        if (!playerAttributes)
            return;

        // Tool / Action Specific Animations
        if (playerAttributes.selectedObject &&
            !(playerAttributes.activeWeapon == PlayerAttributes.WeaponStates.nothing)) {

            // With a selected object and an active tool, the controller's idle state picks the
            // tool's idle copy and any other state picks the moving clip; lift reuses the push
            // clips.
            switch (playerAttributes.activeWeapon) {
                case PlayerAttributes.WeaponStates.lift:
                    if (playerController.movement == MovementState.idle)
                        modelAnimation.CrossFade("pushIdle");
                    else
                        modelAnimation.CrossFade("push");
                    break;

                case PlayerAttributes.WeaponStates.push:
                    if (playerController.movement == MovementState.idle)
                        modelAnimation.CrossFade("pushIdle");
                    else
                        modelAnimation.CrossFade("push");
                    break;

                case PlayerAttributes.WeaponStates.pull:
                    if (playerController.movement == MovementState.idle)
                        modelAnimation.CrossFade("pullIdle");
                    else
                        modelAnimation.CrossFade("pull");
                    break;

                case PlayerAttributes.WeaponStates.slow:
                    if (playerController.movement == MovementState.idle)
                        modelAnimation.CrossFade("floatIdle");
                    else
                        modelAnimation.CrossFade("float");
                    break;

                case PlayerAttributes.WeaponStates.shoot:
                    if (playerController.movement == MovementState.idle)
                        modelAnimation.CrossFade("shootIdle");
                    else
                        modelAnimation.CrossFade("shoot");
                    break;
            }

        } else {
            // With no tool in use, all eight tool clips fade toward zero weight, letting the
            // movement layers show through.
            modelAnimation.Blend("push", 0);
            modelAnimation.Blend("pull", 0);
            modelAnimation.Blend("float", 0);
            modelAnimation.Blend("shoot", 0);
            modelAnimation.Blend("pushIdle", 0);
            modelAnimation.Blend("pullIdle", 0);
            modelAnimation.Blend("floatIdle", 0);
            modelAnimation.Blend("shootIdle", 0);
        }

        MovementState state = playerController.movement;

        // Movement Mode Animations
        switch (state) {
            // Running and walking cross-fade their clip and fade out any lingering landing clip;
            // other states such as in_air leave the movement clips as they are.
            case MovementState.running:
                modelAnimation.CrossFade("run");
                SendMessage("SyncAnimation", "run");
                modelAnimation.Blend("jumpland", 0);
                break;
            case MovementState.walking:
                modelAnimation.CrossFade("walk");
                SendMessage("SyncAnimation", "walk");
                modelAnimation.Blend("jumpland", 0);
                break;
            case MovementState.idle:
                // Idle stops this object's audio source and fades walk and run out over 0.3 s,
                // leaving idle1 on its lower layer to show.
                audio.Stop();

                modelAnimation.Blend("walk", 0, 0.3f);
                modelAnimation.Blend("run", 0, 0.3f);
                modelAnimation.Blend("run", 0, 0.3f);
                modelAnimation.Blend("jumpland", 0);

                SendMessage("SyncAnimation", "idle1");
                break;
        }

        modelAnimation["run"].normalizedSpeed = runSpeedScale;
        modelAnimation["walk"].normalizedSpeed = walkSpeedScale;

        // Adjust jump
        if (playerController.IsJumping()) {
            if (playerController.HasJumpReachedApex()) {
                modelAnimation.CrossFade("jumpfall", 0.2f);
                SendMessage("SyncAnimation", "jumpfall");
            } else {
                modelAnimation.CrossFade("jump", 0.2f);
                SendMessage("SyncAnimation", "jump");
            }
        } else {
            if (!playerController.IsGroundedWithTimeout()) {
                modelAnimation.CrossFade("ledgefall", 0.2f);
                SendMessage("SyncAnimation", "ledgefall");
            } else {
                modelAnimation.Blend("ledgefall", 0, 0.2f);
            }
        }
    }

    /// <summary>
    /// Restarts jumpland, which plays once; the next Update with a walk, run or idle state fades it
    /// out.
    /// </summary>
    public void DidLand() {
        modelAnimation.Play("jumpland");
        SendMessage("SyncAnimation", "jumpland");
    }
}
