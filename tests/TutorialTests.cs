using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static void Select(GameObject target)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(target.collider.bounds.center);
		StandIn.MoveMouse(p.x, p.y);
		StandIn.Frame();
		Key(KeyCode.Mouse0);
	}

	[Fact]
	public void TheTutorialRunsFromTheFirstInfoboxThroughGateAndCrateToTheArena()
	{
		StartTutorial();
		Readings(70, 70);
		StandIn.Seconds(0.5f);
		Assert.True(Shows("Label \"Moving objects\""));

		// Push the tagged block into the gate.
		Select(GameObject.Find("TutorialTrigger"));
		Click("Push");
		StandIn.Seconds(6);
		Assert.False(GameObject.Find("Gate"));
		Assert.False(GameObject.Find("TutorialTrigger"));
		Assert.False(GameObject.Find("Barrier"));
		Assert.False(Shows("Label \"Moving objects\""));
		Assert.True(Shows("Label \"Burning\""));

		// Burn the crate that the gate spawned.
		var crate = GameObject.Find("Crate(Clone)");
		Select(crate);
		Click("Push (on)");
		Key(KeyCode.Alpha4);
		Assert.Equal(PlayerAttributes.WeaponStates.FORCE_BURN, Player.activeWeapon);
		StandIn.Seconds(1);
		Assert.Equal(2, Player.eSenseType);
		StandIn.Seconds(2.5f);
		Assert.True(Shows("Label \"Step complete!\""));
		StandIn.Seconds(3);
		Assert.False(crate);
		Assert.True(Shows("Label \"To the arena\""));

		// Walk into the exit portal.
		StandIn.Hold(KeyCode.W);
		StandIn.Seconds(6);
		Assert.Equal("Arena Park", Application.loadedLevelName);
		Assert.True(Network.isServer);
	}
}
