/*
 * Plays through the tutorial: infoboxes that advance on OnAchievementCompleted, the gate that
 * reacts only to the tagged block, burn heat on a crate, and the exit portal. Readings are held
 * fixed with HoldReadings, and the tests advance game seconds between checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	[Fact]
	public void TheTutorialRunsFromTheFirstInfoboxThroughGateAndCrateToTheArena()
	{
		StartTutorial();
		// Attention and meditation stay at 70 for the whole test.
		HoldReadings(70, 70);
		StandIn.Seconds(0.5f);
		Assert.True(Shows("Label \"Moving objects\""));

		// Push the tagged block into the gate.
		Select("TutorialTrigger");
		Click("Push");
		// Six seconds carry the tagged block into the gate; gate, block and barrier are removed
		// and the next infobox, Burning, appears.
		StandIn.Seconds(6);
		Assert.False(GameObject.Find("Gate"));
		Assert.False(GameObject.Find("TutorialTrigger"));
		Assert.False(GameObject.Find("Barrier"));
		Assert.False(Shows("Label \"Moving objects\""));
		Assert.True(Shows("Label \"Burning\""));

		// Burn the crate that the gate spawned.
		var crate = Select("Crate(Clone)");
		Click("Push (on)");
		// Key 4 selects the burn weapon, and 6.5 s later the crate is gone and the last infobox
		// shows.
		Key(KeyCode.Alpha4);
		Assert.Equal(PlayerAttributes.WeaponStates.FORCE_BURN, Player.activeWeapon);
		StandIn.Seconds(1);
		Assert.Equal(2, Player.eSenseType);
		StandIn.Seconds(2.5f);
		Assert.True(Shows("Label \"Step complete!\""));
		StandIn.Seconds(3);
		Assert.False(crate);
		Assert.True(Shows("Label \"To the arena\""));

		// Run into the exit portal.
		StandIn.Hold(KeyCode.W);
		// Running forward for six seconds reaches the portal, which loads Arena Park as a server.
		StandIn.Hold(KeyCode.LeftShift);
		StandIn.Seconds(6);
		Assert.Equal("Arena Park", Application.loadedLevelName);
		Assert.True(Network.isServer);
	}

	[Fact]
	public void InfoboxesFollowInOrderAfterEachCompletedStepAndEndAfterTheLast()
	{
		StartTutorial();
		var controller = GameObject.Find("Infobox Controller");
		foreach (var header in new[] { "Burning", "To the arena" })
		{
			// Each completed step brings the next header after 3 s, and the third completion
			// leaves no infobox.
			controller.SendMessage("OnAchievementCompleted");
			StandIn.Seconds(3);
			Assert.True(Shows("Label \"" + header + "\""));
		}
		controller.SendMessage("OnAchievementCompleted");
		StandIn.Seconds(3);
		Assert.Empty(Object.FindObjectsOfType(typeof(Infobox)));
	}

	[Fact]
	public void TheGateIgnoresAnUntaggedObject()
	{
		StartTutorial();
		var block = GameObject.Find("Light Block");
		// An untagged block sent at 5 units a second leaves the gate's trigger disabled and the
		// barrier standing.
		block.transform.position = new Vector3(0, 0.5f, 16);
		block.rigidbody.velocity = new Vector3(0, 0, 5);
		StandIn.Seconds(1);
		var gate = GameObject.Find("Gate");
		Assert.True(gate && !gate.GetComponent<TutorialEntryTrigger>().enabled);
		Assert.True(GameObject.Find("Barrier"));
	}

	class Explosions : MonoBehaviour
	{
		public int count;
		public void OnExploded() => count++;
	}

	[Fact]
	public void BurnHeatAddsUpToOneExplosion()
	{
		StartTutorial();
		var crate = (Transform)Object.Instantiate(Example.Prefabs.Crate, new Vector3(4, 0.5f, 4), Quaternion.identity);
		var explosions = crate.gameObject.AddComponent<Explosions>();
		int threshold = crate.GetComponent<Burnable>().burnThreshold;
		// Sends 60 heat while the running total is below threshold − 60; for a threshold of 300
		// that is four calls, 240 heat, with no explosion. Ten more calls pass the threshold but
		// cause only one explosion.
		for (int heat = 0; heat < threshold - 60; heat += 60) crate.SendMessage("TriggerBurn", 60);
		Assert.Equal(0, explosions.count);
		for (int i = 0; i < 10; i++) crate.SendMessage("TriggerBurn", 60);
		Assert.Equal(1, explosions.count);
	}

	[Fact]
	public void WithoutSinglePlayerTheExitConnectsAndOffersARetryOrASinglePlayerGame()
	{
		StartTutorial();
		var exit = GameObject.Find("Exit Portal");
		// With single-player only turned off, reaching the portal tries the main server; the
		// failure offers a retry, which asks again, or a single-player server in Arena Park.
		exit.GetComponent<TutorialPostFlight>().enableSinglePlayerOnly = false;
		Player.character.position = exit.transform.position;
		StandIn.Frames(10);
		Assert.False(Network.isServer);
		Assert.True(Shows("Label \"Couldn't find main server. Create a singleplayer game?\""));
		Click("No, retry");
		StandIn.Frame();
		Assert.True(Shows("Button \"No, retry\""));
		Click("Yes");
		StandIn.Frames(5);
		Assert.Equal("Arena Park", Application.loadedLevelName);
		Assert.True(Network.isServer);
	}
}
