/*
 * Moves a CharacterController player relative to the main camera, with smoothed walking and
 * running, buffered jumps, a higher jump while the button is held, slowed descent and a slam
 * knock-back. Update does nothing until OnModelInitialized has found the parent's
 * PlayerStateController. After that it records jump presses and runs
 * UpdateSmoothedMovementDirection, ApplyGravity and ApplyJumping, which share moveDirection,
 * moveSpeed, verticalSpeed and inAirVelocity, then moves the controller. IsGrounded reads the
 * collision flags of the last Move, so grounded tests before the Move see the previous frame.
 */
using System;
using UnityEngine;

public enum MovementState
{
    idle,
    walking,
    running,
    in_air,
}

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Third Person Player/Third Person Controller")]
public class ThirdPersonController : MonoBehaviour
{
    public float walkSpeed = 3f;
    public float trotSpeed = 4;
    public float runSpeed = 6f;
    public float inAirControlAcceleration = 3f;
    public float jumpHeight = 0.5f;
    public float extraJumpHeight = 2.5f;
    public float gravity = 20f;
    public float controlledDescentGravity = 2;
    public float speedSmoothing = 10f;
    public float rotateSpeed = 500f;
    public float trotAfterSeconds = 3f;
    public bool canJump = true;
    public bool canControlDescent = true;
    public bool canWallJump = false;
    //extra - states
    public MovementState movement = MovementState.idle;
    float jumpRepeatTime = 0.05f;
    float wallJumpTimeout = 0.15f;
    float jumpTimeout = 0.25f;
    float groundedTimeout = 0.4f;
    float lockCameraTimer = 0f;
    Vector3 moveDirection = Vector3.zero;
    float verticalSpeed = 0f;
    float moveSpeed = 0f;
    CollisionFlags collisionFlags;
    bool jumping = false;
    bool jumpingReachedApex = false;
    bool movingBack = false;
    bool isMoving = false;
    float walkTimeStart = 0f;
    /// <summary>
    /// Starting far in the past means no jump press is buffered when play begins.
    /// </summary>
    float lastJumpButtonTime = -10f;
    float lastJumpTime = -1f;
    Vector3 wallJumpContactNormal;
    float wallJumpContactNormalHeight;
    float lastJumpStartHeight = 0f;
    float touchWallJumpTime = -1f;
    Vector3 inAirVelocity = Vector3.zero;
    float lastGroundedTime = 0f;
    float lean = 0f;
    bool slammed = false;
    bool isControllable = true;
    float slamMomentum = 0f;
    PlayerStateController playerController;
    CharacterController controller;
    public void Awake()
    {
        moveDirection = transform.TransformDirection(Vector3.forward);
    }

    public void Start()
    {
        controller = (CharacterController)GetComponent(typeof(CharacterController));
    }

    public void OnModelInitialized()
    {
        playerController = (PlayerStateController)transform.parent.GetComponent(typeof(PlayerStateController));
    }

    public void HidePlayer()
    {
        // The renderer is looked up by the name rootJoint across the whole scene, not under this
        // transform.
        SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)GameObject.Find("rootJoint").GetComponent(typeof(SkinnedMeshRenderer));
        renderer.enabled = false;
        isControllable = false;
    }

    public void ShowPlayer()
    {
        SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)GameObject.Find("rootJoint").GetComponent(typeof(SkinnedMeshRenderer));
        renderer.enabled = true;
        isControllable = true;
    }

    public void UpdateSmoothedMovementDirection()
    {
        Transform cameraTransform = Camera.main.transform;
        bool grounded = IsGrounded();
        Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;
        // This is forward turned 90 degrees clockwise about Y: a forward of (0,0,1) gives a right
        // of (1,0,0).
        Vector3 right = new Vector3(forward.z, 0, -forward.x);
        float v = Input.GetAxisRaw("Vertical");
        float h = Input.GetAxisRaw("Horizontal");
        if (v < -0.2f)
        {
            movingBack = true;
        }
        else
        {
            movingBack = false;
        }
        bool wasMoving = isMoving;
        isMoving = Mathf.Abs(h) > 0.1f || Mathf.Abs(v) > 0.1f;
        Vector3 targetDirection = h * right + v * forward;
        if (grounded)
        {
            // Counts grounded time since the player last started or stopped moving.
            lockCameraTimer += Time.deltaTime;
            if (isMoving != wasMoving)
            {
                lockCameraTimer = 0.0f;
            }
            if (targetDirection != Vector3.zero)
            {
                // Below 90% of walk speed the direction snaps to the input. Faster, it turns at
                // rotateSpeed degrees per second, about 8.3 degrees per frame at 500 and 60 fps.
                if (moveSpeed < walkSpeed * 0.9f && grounded)
                {
                    moveDirection = targetDirection.normalized;
                }
                else
                {
                    moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
                    moveDirection = moveDirection.normalized;
                }
            }
            float curSmooth = speedSmoothing * Time.deltaTime;
            // A diagonal input of length about 1.41 is clamped to 1, so diagonals are not faster.
            float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
            // Holding "Run" targets runSpeed; otherwise the target is walkSpeed.
            if (Input.GetButton("Run"))
            {
                targetSpeed *= runSpeed;
            }
            else
            {
                targetSpeed *= walkSpeed;
            }
            // With speedSmoothing 10 at 60 fps, moveSpeed closes about 16% of the gap to the
            // target each frame.
            moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
            if (moveSpeed < walkSpeed * 0.3f)
            {
                walkTimeStart = Time.time;
            }
        }
        else
        {
            if (jumping)
            {
                lockCameraTimer = 0.0f;
            }
            if (isMoving)
            {
                // In the air, input adds inAirControlAcceleration per second to inAirVelocity,
                // which is cleared on landing.
                inAirVelocity += targetDirection.normalized * Time.deltaTime * inAirControlAcceleration;
            }
        }
        // A speed above runSpeed + 0.1 matches no branch and leaves movement unchanged.
        if (!IsJumping())
        {
            if (!(moveSpeed > 0.1f))
            {
                movement = MovementState.idle;
            }
            else if (moveSpeed > 0.1f && !(moveSpeed > walkSpeed + 0.1f))
            {
                movement = MovementState.walking;
            }
            else if (moveSpeed > walkSpeed + 0.1f && !(moveSpeed > runSpeed + 0.1f))
            {
                movement = MovementState.running;
            }
        }
        else
        {
            movement = MovementState.in_air;
        }
    }

    public void ApplyJumping()
    {
        // Blocks a new jump within jumpRepeatTime of the last one.
        if (lastJumpTime + jumpRepeatTime > Time.time)
            return;
        if (IsGrounded())
        {
            // A press up to jumpTimeout (0.25 s) before touching ground still triggers the jump.
            if (canJump && Time.time < lastJumpButtonTime + jumpTimeout)
            {
                verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
                // SendMessage reaches this component's own DidJump, which sets the jumping state.
                SendMessage("DidJump", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void ApplyGravity()
    {
        if (isControllable)
        {
            bool jumpButton = Input.GetButton("Jump");
            bool controlledDescent;
            // Slowed descent applies only when the player is falling during a jump with the button
            // held, using controlledDescentGravity instead of gravity.
            if (!canControlDescent || verticalSpeed > 0.0f || !jumpButton || !jumping)
            {
                controlledDescent = false;
            }
            else
            {
                controlledDescent = true;
            }
            if (jumping && !jumpingReachedApex && !(verticalSpeed > 0.0f))
            {
                jumpingReachedApex = true;
                SendMessage("DidJumpReachApex", null, SendMessageOptions.DontRequireReceiver);
            }
            // While rising with the button held and below the start height plus extraJumpHeight,
            // gravity is skipped. Vertical speed then stays constant and the jump goes higher.
            bool extraPowerJump = IsJumping() && verticalSpeed > 0.0f && jumpButton && transform.position.y < lastJumpStartHeight + extraJumpHeight;
            if (controlledDescent)
            {
                verticalSpeed -= controlledDescentGravity * Time.deltaTime;
            }
            else
            {
                if (extraPowerJump)
                    return;
                // Grounded, the vertical speed resets to zero instead of building up.
                if (IsGrounded())
                    verticalSpeed = 0.0f;
                else
                    verticalSpeed -= gravity * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Uses v = sqrt(2gh): a height of 0.5 with gravity 20 gives sqrt(20), about 4.47.
    /// </summary>
    public float CalculateJumpVerticalSpeed(float targetJumpHeight)
    {
        return Mathf.Sqrt(2 * targetJumpHeight * gravity);
    }

    public void DidJump() 
    {
        jumping = true;
        jumpingReachedApex = false;
        lastJumpTime = Time.time;
        lastJumpStartHeight = transform.position.y;
        touchWallJumpTime = -1;
        // Clears the buffered press so one press yields one jump.
        lastJumpButtonTime = -10;
    }

    public void Update()
    {
        if (!playerController)
            return;
        if (!isControllable)
        {
            // Zeroes the input axes, so a hidden player gets no movement input.
            Input.ResetInputAxes();
        }
        if (Input.GetButtonDown("Jump"))
        {
            if (!IsJumping())
                SendMessage("OnPlayerJumped", null, SendMessageOptions.DontRequireReceiver);
            lastJumpButtonTime = Time.time;
        }
        UpdateSmoothedMovementDirection();
        ApplyGravity();
        ApplyJumping();
        // Combines the per-second velocities, then scales them by deltaTime into this frame's
        // displacement for Move.
        Vector3 velocity = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0) + inAirVelocity;
        velocity *= Time.deltaTime;
        CharacterController characterController = (CharacterController)GetComponent(typeof(CharacterController));
        collisionFlags = characterController.Move(velocity);
        if (IsGrounded())
        {
            if (slammed)
                slammed = false;
            // On the ground the player faces moveDirection. In the air it faces its horizontal
            // travel, unless slammed.
            transform.rotation = Quaternion.LookRotation(moveDirection);
        }
        else if (!slammed)
        {
            Vector3 xzMove = velocity;
            xzMove.y = 0;
            if (xzMove.sqrMagnitude > 0.001f)
                transform.rotation = Quaternion.LookRotation(xzMove);
        }
        if (IsGrounded())
        {
            lastGroundedTime = Time.time;
            inAirVelocity = Vector3.zero;
            if (jumping)
            {
                jumping = false;
                // DidLand is sent only once per jump, because jumping is cleared first.
                SendMessage("DidLand", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public float GetSpeed() { return moveSpeed; }

    public bool IsJumping()
    {
        return jumping && !slammed;
    }
    public bool IsGrounded()
    {
        return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
    }

    public bool InWater()
    {
        return false;
    }

    public void Slam(Vector3 momentum)
    {
        slammed = true;
        slamMomentum = momentum.magnitude;
        // Every GameObject in the scene gets OnPlayerDamaged with five times the momentum
        // magnitude, so a momentum of 4 gives 20.
        UnityEngine.Object[] gameObjects = FindObjectsOfType(typeof(GameObject));
        for (int i = 0; i < gameObjects.Length; i++)
        {
            ((GameObject)gameObjects[i]).SendMessage("OnPlayerDamaged", slamMomentum * 5, SendMessageOptions.DontRequireReceiver);
        }
        // Pops the player up by about sqrt(8), roughly 2.83, with gravity 20.
        verticalSpeed = CalculateJumpVerticalSpeed(0.2f);
        inAirVelocity = momentum / rigidbody.mass * 1.8f;
        // Clearing the flags makes IsGrounded false until the next Move. DidJump then marks a
        // jump, but IsJumping stays false while slammed.
        collisionFlags = CollisionFlags.None;
        DidJump();
    }

    public Vector3 GetDirection()
    {
        return moveDirection;
    }

    public bool IsMovingBackwards()
    {
        return movingBack;
    }

    public float GetLockCameraTimer()
    {
        return lockCameraTimer;
    }

    public bool IsMoving()
    {
        // Unlike the isMoving field, which uses 0.1 per axis, this needs the combined raw axes to
        // exceed 0.5.
        return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5f;
    }

    public bool HasJumpReachedApex()
    {
        return jumpingReachedApex;
    }

    public bool IsGroundedWithTimeout()
    {
        // Counts as grounded for groundedTimeout (0.4 s) after the last ground contact.
        return IsGrounded() || lastGroundedTime + groundedTimeout > Time.time;
    }

    public void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, which tags the
        // object as Player.
        gameObject.tag = "Player";
    }
}
