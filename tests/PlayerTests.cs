/*
 * Tests spawning, walking, running, jumping, selecting objects and camera-relative movement in the
 * Tutorial level. Model is the character under the player, and Get is short for GetComponent.
 * Tests hold and release keys, advance game seconds, and check MovementState, animations, footstep
 * clips, velocity and position. Selection tests point at or select objects by name, then check
 * material alpha, the selection plane and the Lasso.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	static GameObject Model => Player.character.gameObject;
	static T Get<T>(GameObject go) where T : Component => go.GetComponent<T>();

	[Fact]
	public void SpawnShowsTheLevelThenThePromptAndAKeyPlacesTheModelUnderItsPlayer()
	{
		// With spawn off, the level title shows first and the spawn prompt appears after 1.6 s.
		StartTutorial(spawn: false);
		Assert.True(Shows("Label \"Tutorial\""));
		StandIn.Seconds(1.6f);
		Assert.True(Shows("Label \"Press any key to spawn.\""));
		Assert.True(Drawn("attention meter") != null && Drawn("health meter") != null);

		Key(KeyCode.Space);
		StandIn.Seconds(0.3f);
		Assert.Equal(PlayerAttributes.PlayerStates.TRANSFORMED, Player.state);
		// Spawning puts the model under the player at Respawn and brings the camera within 12
		// units.
		Assert.Equal(Player.transform, Model.transform.parent);
		Assert.True(Vector3.Distance(GameObject.Find("Respawn").transform.position, Model.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(Camera.main.transform.position, Model.transform.position) < 12);
		Assert.False(Shows("Label \"Press any key to spawn.\""));

		// Key 1 picks the pull weapon, which shows as "Pull (on)".
		Key(KeyCode.Alpha1);
		Assert.True(Shows("Button \"Pull (on)\""));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void HeldKeysRunWalkAndJumpWithTheirAnimationsAndFootsteps()
	{
		StartTutorial();
		var animation = Get<Animation>(Model);
		var controller = Get<ThirdPersonController>(Model);
		Assert.True(animation.IsPlaying("idle1"));

		StandIn.Hold(KeyCode.W);
		StandIn.Seconds(1);
		Assert.Equal(MovementState.walking, controller.movement);
		Assert.True(animation.IsPlaying("walk") && StandIn.Playing(Model.audio).name == "footsteps walk");
		// Walking forward keeps z velocity between 2.5 and 3.
		Assert.InRange(Get<KinematicsAttributes>(Model).velocity.z, 2.5f, 3);

		StandIn.Hold(KeyCode.LeftShift);
		StandIn.Seconds(1);
		Assert.Equal(MovementState.running, controller.movement);
		Assert.True(animation.IsPlaying("run"));
		Assert.True(StandIn.Playing(Model.audio).name == "footsteps run");
		// Running goes past 5, and two seconds of movement take the model beyond z 3.
		Assert.True(Get<KinematicsAttributes>(Model).velocity.z > 5);
		Assert.True(Model.transform.position.z > 3);

		StandIn.Release(KeyCode.W);
		StandIn.Release(KeyCode.LeftShift);
		StandIn.Seconds(1);
		Assert.Equal(MovementState.idle, controller.movement);
		// Footsteps stop once no movement key is held.
		Assert.False(Model.audio.isPlaying);

		Key(KeyCode.Space);
		StandIn.Seconds(0.2f);
		Assert.True(controller.IsJumping() && Model.transform.position.y > 0.5f);
		Assert.True(animation.IsPlaying("jump"));
		Assert.Contains(StandIn.OneShots(Model.audio), c => c.name == "jump");
		StandIn.Seconds(1);
		Assert.False(controller.IsJumping());
		// A second later the jump is over and the model is back at height 0.
		Assert.Equal(0, Model.transform.position.y, 3);
	}

	[Fact]
	public void MouseSelectsAMovableAndClickingTheGroundDeselectsIt()
	{
		StartTutorial();
		var block = GameObject.Find("TutorialTrigger");
		var plane = GameObject.Find("Selection Plane");
		float alpha = block.renderer.material.color.a;
		Point(block.name);
		// Hovering raises the block's alpha by 0.2; deselecting restores it.
		Assert.Equal(alpha + 0.2f, block.renderer.material.color.a, 3);

		Key(KeyCode.Alpha1);
		Select(block.name);
		Assert.Equal(block, Player.selectedObject);
		Assert.True(plane.renderer.enabled);
		// The plane's x scale is 1/6, about 0.167, and every vertex sits at height 0.045.
		Assert.Equal(1, plane.transform.localScale.x * 6, 3);
		Assert.All(Get<MeshFilter>(plane).mesh.vertices, v => Assert.Equal(0.045f, v.y, 3));
		var lasso = Object.FindObjectsOfType(typeof(Lasso)).Cast<Lasso>().Single();
		Assert.Equal(block.transform, lasso.target);
		Assert.Equal("neuroboy_rt_middle_a_jnt", lasso.source.name);

		// A click at (512, 50) hits the ground, which drops the selection, hides the plane and
		// removes the lasso.
		StandIn.MoveMouse(512, 50);
		Key(KeyCode.Mouse0);
		StandIn.Frame();
		Assert.Null(Player.selectedObject);
		Assert.False(plane.renderer.enabled);
		Assert.Equal(alpha, block.renderer.material.color.a, 3);
		Assert.Empty(Object.FindObjectsOfType(typeof(Lasso)));
	}

	[Fact]
	public void ClickingAnotherObjectSwitchesTheSelectionStraightAway()
	{
		StartTutorial();
		GameObject first = GameObject.Find("TutorialTrigger"), second = GameObject.Find("Light Block");
		float alpha = first.renderer.material.color.a;
		Select(first.name);
		// The second Select replaces the first at once and restores the first block's alpha.
		Select(second.name);
		StandIn.MoveMouse(512, 50);
		StandIn.Frame();
		Assert.Equal(second, Player.selectedObject);
		Assert.Equal(alpha, first.renderer.material.color.a, 3);
		Assert.Equal(alpha + 0.2f, second.renderer.material.color.a, 3);
	}

	[Fact]
	public void ASelectionOutOfRangeIsDropped()
	{
		StartTutorial();
		var block = GameObject.Find("TutorialTrigger");
		Select(block.name);
		// At z 80 the block is out of range, and one frame drops the selection.
		block.transform.position = new Vector3(0, 0.5f, 80);
		StandIn.Frame();
		Assert.Null(Player.selectedObject);
	}

	[Fact]
	public void HeldJumpRisesFurtherThenReachesItsApexAndGroundingOutlastsTheTakeOffBriefly()
	{
		StartTutorial();
		var controller = Get<ThirdPersonController>(Model);
		// A jump height of 0.5 gives an upward speed of √20, about 4.472.
		Assert.Equal(Mathf.Sqrt(20), controller.CalculateJumpVerticalSpeed(0.5f), 3);
		StandIn.Hold(KeyCode.Space);
		StandIn.Frame();
		StandIn.Seconds(0.3f);
		Assert.False(controller.IsGrounded());
		// 0.3 s after take-off the model is airborne but still counts as grounded through the
		// timeout; 0.2 s later the timeout has run out.
		Assert.True(controller.IsGroundedWithTimeout());
		StandIn.Seconds(0.2f);
		Assert.False(controller.IsGroundedWithTimeout());
		Assert.False(controller.HasJumpReachedApex());
		Assert.True(Model.transform.position.y > 2);
		StandIn.Release(KeyCode.Space);
		StandIn.Seconds(0.4f);
		// Releasing Space lets the jump reach its apex within 0.4 s.
		Assert.True(controller.HasJumpReachedApex());
	}

	[Fact]
	public void MovementFollowsTheCameraDirection()
	{
		StartTutorial();
		// With the orbit camera off, the 90° yaw set here stays, so W moves the model along +x
		// with z unchanged.
		Camera.main.GetComponent<RevisedOrbitCamera>().enabled = false;
		Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
		StandIn.Hold(KeyCode.W);
		StandIn.Seconds(0.5f);
		Vector3 p = Model.transform.position;
		Assert.True(p.x > 1 && Mathf.Abs(p.z) < 0.01f);
	}
}
