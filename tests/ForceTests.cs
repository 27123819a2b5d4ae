/*
 * Plays the tutorial level through GameTest's input helpers and checks forces, the punt charge,
 * slams, death and respawn, achievements and another player's remote copies. Each test starts the
 * tutorial and holds the headset readings with Reading. It then drives keys, clicks, the mouse and
 * frames through StandIn, and reads results back from the player's attributes, scene objects,
 * drawn screen lines and sent RPCs. Reading must come after StartTutorial, since it disables the
 * driver object found in the loaded scene.
 */
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using W = PlayerAttributes.WeaponStates;

/// <summary>Forces, punt, slam, death, achievements and remote copies, in the tutorial level.</summary>
public class ForceTests : GameTest
{
	/// <summary>Readings held still; AttributeController's next sample (every 0.5 s) picks them up.</summary>
	static void Reading(float attention, float meditation)
	{
		HoldReadings(attention, meditation);
		StandIn.Seconds(0.5f);
	}

	static Transform Model => Player.character;
	/// <summary>
	/// Distance in the x–z plane only, so rising or falling does not change it; e.g. an object at
	/// (3, 5, 4) with the model at the origin gives 5.
	/// </summary>
	static float Flat(GameObject go) => new Vector2(go.transform.position.x - Model.position.x, go.transform.position.z - Model.position.z).magnitude;
	/// <summary>
	/// Reads a non-public instance field by name through reflection and unboxes it as a float; a
	/// misspelt name makes GetField return null and the call throw.
	/// </summary>
	static float Private(Component c, string field) => (float)c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
	/// <summary>
	/// Passes when actual lies in [expected − within, expected + within]; the default tolerance is
	/// 0.01.
	/// </summary>
	static void Near(float expected, float actual, float within = 0.01f) => Assert.InRange(actual, expected - within, expected + within);
	/// <summary>
	/// Matches names exactly, so clones must be counted under their "(Clone)" name.
	/// </summary>
	static int Count(string name) => Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name == name);

	/// <summary>
	/// Sums the heat of every TriggerBurn message sent to the object it is added to, so a test can
	/// see what each burn frame delivered.
	/// </summary>
	class Heat : MonoBehaviour
	{
		public int total;
		public void TriggerBurn(int heat) => total += heat;
	}

	[Fact]
	public void KeysAndDockChooseTheForceAndTheReadingMovesTheSelectedObject()
	{
		StartTutorial();
		Reading(90, 30);
		var block = Select("Light Block");
		Assert.Equal(block, Player.selectedObject);

		Key(KeyCode.Alpha1);
		Assert.Equal(W.PULL, Player.activeWeapon);
		Assert.Contains("Button \"Pull (on)\"", StandIn.Screen);
		float before = Flat(block);
		StandIn.Seconds(1);
		Assert.True(Flat(block) < before - 1);
		// Under pull the shown reading is attention: type 1 with value 90.
		Assert.Equal((1, 90), (Player.eSenseType, Player.eSenseValue));
		Assert.NotNull(Drawn("attention meter"));
		// After one second the meter's eased value lies between 40 and 90, so it moves toward the
		// reading rather than jumping to it.
		Assert.InRange(Private(GameObject.Find("HUD").GetComponent<CartoonForceMeter>(), "lerpedESense"), 40, 90);

		Key(KeyCode.Alpha1);
		Assert.Equal(W.NONE, Player.activeWeapon);
		Assert.Contains("Button \"Pull\"", StandIn.Screen);
		Vector3 sliding = block.rigidbody.velocity;
		StandIn.Frames(5);
		// With pull off nothing acts on the sliding block, so its velocity is exactly the same
		// five frames later.
		Assert.True(sliding == block.rigidbody.velocity);

		var heat = block.AddComponent<Heat>();
		Key(KeyCode.Alpha4);
		Assert.Equal(W.BURN, Player.activeWeapon);
		StandIn.Seconds(0.5f);
		// Burn switches the shown reading to meditation (type 2, value 30) once the next
		// half-second sample is taken.
		Assert.Equal((2, 30), (Player.eSenseType, Player.eSenseValue));
		Assert.NotNull(Drawn("meditation meter"));
		int total = heat.total;
		StandIn.Frames(5);
		// Each burn frame adds the meditation value as heat: five frames at 30 add 150.
		Assert.Equal(total + 5 * 30, heat.total);
		// Another player pulling the heavy block in the same steps burns nothing.
		var other = ((Transform)StandIn.InstantiateRemote(Prefabs.Player, Vector3.zero, Quaternion.identity, 1)).GetComponent<PlayerAttributes>();
		var heavy = GameObject.Find("Heavy Block").AddComponent<Heat>();
		(other.character, other.selectedObject, other.activeWeapon, other.state) = (other.transform, heavy.gameObject, W.PULL, PlayerAttributes.PlayerStates.ATTACHED);
		StandIn.Seconds(1);
		// The remote pull sends no burn to the heavy block, and the light block's velocity is
		// still what it was when pull was turned off.
		Assert.Equal(0, heavy.total);
		Assert.True(sliding == block.rigidbody.velocity);
		Click("Burn (on)");
		Assert.Equal(W.NONE, Player.activeWeapon);

		// Keys 2 and 3 choose punt and reject, while the Push button chooses SHOCKWAVE and its
		// "(on)" label turns it off again.
		foreach (var (key, weapon) in new[] { (KeyCode.Alpha2, W.FORCE_PUNT), (KeyCode.Alpha3, W.FORCE_REJECT) })
		{
			Key(key);
			Assert.Equal(weapon, Player.activeWeapon);
		}
		Click("Push");
		Assert.Equal(W.SHOCKWAVE, Player.activeWeapon);
		Click("Push (on)");
		Assert.Equal(W.NONE, Player.activeWeapon);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PushDrivesAwayLiftNeedsAttentionAgainstGravityAndNoPushOrPullActsBeyondTheCutoff()
	{
		StartTutorial();
		// At attention 30 the lift gains no height against gravity and the block stays near 0.5;
		// at 90 it rises and is still moving up.
		Reading(30, 0);
		var block = Select("Light Block");
		Key(KeyCode.Alpha3);
		StandIn.Seconds(1);
		Near(0.5f, block.transform.position.y);
		Reading(90, 0);
		StandIn.Seconds(1);
		Assert.True(block.transform.position.y > 1 && block.rigidbody.velocity.y > 0);

		// Pressing 3 again turns the force off, and two seconds pass before the push.
		Key(KeyCode.Alpha3);
		StandIn.Seconds(2);
		var forces = GameObject.Find("Force Controller").GetComponent<NetworkServerForceController>();
		// Puts the cutoff two units beyond the block's present distance, so the push carries it
		// past within the next 1.5 seconds.
		forces.pushPullCutoffDistance = Flat(block) + 2;
		Click("Push");
		float before = Flat(block);
		StandIn.Seconds(0.5f);
		Assert.True(Flat(block) > before);
		Vector3 away = block.rigidbody.velocity;
		// The horizontal velocity points away from the model: its dot product with the
		// model-to-block vector is positive.
		Assert.True(Vector3.Dot(new Vector3(away.x, 0, away.z), block.transform.position - Model.position) > 0);
		StandIn.Seconds(1);
		Assert.True(Flat(block) > forces.pushPullCutoffDistance);
		away = block.rigidbody.velocity;
		StandIn.Seconds(0.2f);
		// Past the cutoff neither push nor, after key 1, pull changes the velocity.
		Assert.True(away == block.rigidbody.velocity);
		Key(KeyCode.Alpha1);
		StandIn.Seconds(0.2f);
		Assert.True(away == block.rigidbody.velocity);
	}

	[Fact]
	public void HoldingMouse0OnTheObjectChargesAndReleasingPuntsItAwayHorizontally()
	{
		StartTutorial();
		Reading(100, 0);
		Key(KeyCode.Alpha2);
		var block = Point("Heavy Block");
		// Holding Mouse0 over the pointed block selects it on the next frame and starts the
		// charge.
		StandIn.Hold(KeyCode.Mouse0);
		StandIn.Frame();
		Assert.Equal(block, Player.selectedObject);
		StandIn.Seconds(2);
		// At attention 100, two seconds of holding bring the charge to 50.
		Near(50, Player.chargeValue);
		Assert.NotNull(Drawn("pow ring"));
		Assert.NotNull(Drawn("pow fill"));

		StandIn.Release(KeyCode.Mouse0);
		StandIn.Frame();
		// Releasing sends exactly one ServerOnPunt RPC aimed at the block, and clears the
		// selection and the charge.
		var punt = StandIn.SentRPCs.Single(r => r.method == "ServerOnPunt");
		Assert.Equal(block, punt.target);
		Vector3 away = block.transform.position - Model.position;
		// Zeroing y makes the expected punt vector the horizontal direction scaled by 37.5.
		away.y = 0;
		Assert.True(away.normalized * 37.5f == (Vector3)punt.args[0]);
		Assert.Null(Player.selectedObject);
		Assert.Equal(0, Player.chargeValue);
		StandIn.Frame();
		// One frame later the block moves at the punt vector divided by 20.
		Assert.True(away.normalized * 37.5f / 20 == block.rigidbody.velocity);
		Assert.Null(Drawn("pow ring"));
	}

	[Fact]
	public void ChargeGrowsOnlyAboveForty()
	{
		StartTutorial();
		// At attention 40 the charge stays 0, and releasing it leaves the block still.
		Reading(40, 0);
		Key(KeyCode.Alpha2);
		var block = Point("Light Block");
		StandIn.Hold(KeyCode.Mouse0);
		StandIn.Seconds(1);
		Assert.Equal(0, Player.chargeValue);
		StandIn.Release(KeyCode.Mouse0);
		StandIn.Seconds(0.5f);
		Assert.True(Vector3.zero == block.rigidbody.velocity);

		// At 46 one second gives 2.5, and at 100 two seconds give 50, so both fit a rate
		// proportional to the reading above 40 (6 → 2.5, 60 → 25 per second).
		Reading(46, 0);
		StandIn.Hold(KeyCode.Mouse0);
		StandIn.Frame();
		StandIn.Seconds(1);
		Near(2.5f, Player.chargeValue);
	}

	/// <summary>Pulls the light block through the player until the health drops or the time is up.</summary>
	static GameObject PullThrough(float seconds)
	{
		var block = Select("Light Block");
		Key(KeyCode.Alpha1);
		// Runs seconds / Time.deltaTime frames, stopping on the first frame the health differs
		// from 100, so the slam is caught on the frame it happens.
		for (int i = 0; i < seconds / Time.deltaTime && Player.health == 100; i++) StandIn.Frame();
		return block;
	}

	[Fact]
	public void AFastObjectSlamsThePlayerBackWithDamageShownAndHeard()
	{
		StartTutorial();
		Reading(100, 0);
		var model = Model;
		PullThrough(3);
		// The fast pull hurts without killing: damage lies between 20 and 99, and the model is
		// thrown toward negative x and z.
		float damage = 100 - Player.health;
		Assert.InRange(damage, 20, 99);
		Assert.True(model.position.x < 0 && model.position.z < 0);
		// Exactly one one-shot clip, named "damage", plays on the model's audio.
		Assert.Equal("damage", StandIn.OneShots(model.audio).Single().name);
		var label = GameObject.Find("Damage Label(Clone)");
		// The label shows the damage truncated to a whole number, e.g. 37.8 shows "37".
		Assert.True(Shows("Text \"" + (int)damage + "\""));
		float y = label.transform.position.y;
		StandIn.Seconds(1.5f);
		// Over 1.5 seconds the label rises 0.7 to 0.8 and its alpha falls to about half, while the
		// font material stays white.
		Assert.InRange(label.transform.position.y - y, 0.7f, 0.8f);
		Assert.InRange(label.renderer.material.color.a, 0.4f, 0.6f);
		Assert.Equal(Color.white, label.GetComponent<TextMesh>().font.material.color);
		// The health bar's full height is 267 px scaled by 0.65.
		Near(173 * Player.health / 100, Drawn("health meter bar").Value.height, 1);
		StandIn.Seconds(0.6f);
		// After 2.1 seconds in all the label is destroyed, so the Unity object compares false.
		Assert.False(label);
	}

	[Fact]
	public void ASlowObjectPassesThroughWithoutKnockBack()
	{
		StartTutorial();
		Reading(30, 0);
		var block = PullThrough(4);
		// At attention 30 the block ends past the player, beyond x = −3, yet health, model
		// position and damage labels are untouched.
		Assert.True(block.transform.position.x < -3);
		Assert.Equal(100, Player.health);
		Assert.True(Vector3.zero == Model.position);
		Assert.Equal(0, Count("Damage Label(Clone)"));
	}

	[Fact]
	public void ASlamOnAnotherPlayersModelGoesToItsOwner()
	{
		StartTutorial();
		Reading(100, 0);
		var model = (Transform)StandIn.InstantiateRemote(Prefabs.Model, new Vector3(1, 0, 1), Quaternion.identity, 1);
		Select("Light Block");
		Key(KeyCode.Alpha1);
		// Pulls for at most 100 frames until a SlamRPC has been sent.
		for (int i = 0; i < 100 && !StandIn.SentRPCs.Any(r => r.method == "SlamRPC"); i++) StandIn.Frame();
		var slam = StandIn.SentRPCs.Single(r => r.method == "SlamRPC");
		// The slam goes as one SlamRPC to the remote model, and neither the local player nor that
		// model changes here.
		Assert.Equal(model.gameObject, slam.target);
		Assert.Equal(100, Player.health);
		Assert.True(new Vector3(1, 0, 1) == model.position);
	}

	[Fact]
	public void AtNoHealthThePlayerDiesOnceIntoARagdollAndAnyKeyRespawnsAfterThreeSeconds()
	{
		StartTutorial();
		Reading(100, 0);
		var model = Model;
		var kinematics = model.GetComponent<KinematicsAttributes>();
		var bones = ((SkinnedMeshRenderer)model.GetComponentInChildren(typeof(SkinnedMeshRenderer))).bones;
		Select("Light Block");
		Key(KeyCode.Alpha1);
		// Keeps pulling for up to 600 frames until the state is dying.
		for (int i = 0; i < 600 && Player.state != PlayerAttributes.PlayerStates.dying; i++) StandIn.Frame();
		Assert.True(Player.health <= 0);
		// Death sends PlayerDiedRPC once, plays one "die" sound and clears the selection, the
		// lasso and the selection plane.
		Assert.Single(StandIn.SentRPCs, r => r.method == "PlayerDiedRPC");
		Assert.Equal(1, Count("Death Sound(Clone)"));
		Assert.Equal("die", StandIn.Playing(GameObject.Find("Death Sound(Clone)").audio).name);
		Assert.Null(Player.selectedObject);
		Assert.Equal(0, Count("Pull Lasso(Clone)"));
		Assert.False(GameObject.Find("Selection Plane").renderer.enabled);

		// Holding W gives the model a velocity above 1, which the ragdoll takes at half.
		StandIn.Hold(KeyCode.W);
		GameObject ragdoll = null;
		Vector3[] pose = null;
		for (int i = 0; i < 10 && !ragdoll; i++)
		{
			// The pose is recorded before each frame, so when the ragdoll appears the last pose is
			// from the frame before, and every ragdoll bone must lie within 0.15 of it.
			pose = bones.Select(b => b.position).ToArray();
			StandIn.Frame();
			ragdoll = GameObject.Find("Ragdoll(Clone)");
		}
		Assert.True(kinematics.velocity * 0.5f == ragdoll.rigidbody.velocity && kinematics.velocity.magnitude > 1, kinematics.velocity.ToString());
		var ragdollBones = ((SkinnedMeshRenderer)ragdoll.GetComponentInChildren(typeof(SkinnedMeshRenderer))).bones;
		Assert.True(pose.Zip(ragdollBones).All(b => Vector3.Distance(b.First, b.Second.position) < 0.15f));
		StandIn.Release(KeyCode.W);
		StandIn.Frame();
		// The model is destroyed and the ragdoll projects to the screen point (512, 384).
		Assert.False(model);
		Vector3 onScreen = Camera.main.WorldToScreenPoint(ragdoll.transform.position);
		Assert.True(new Vector2(512, 384) == new Vector2(Mathf.Round(onScreen.x), Mathf.Round(onScreen.y)));

		// Space while dying does nothing; 2.9 seconds later the sound is gone, the state is DEAD,
		// the death label shows and the health meter is hidden.
		Key(KeyCode.Space);
		Assert.Equal(PlayerAttributes.PlayerStates.dying, Player.state);
		StandIn.Seconds(2.9f);
		Assert.Equal(0, Count("Death Sound(Clone)"));
		Assert.Equal(PlayerAttributes.PlayerStates.DEAD, Player.state);
		Assert.Contains("Label \"You are dead.\"", StandIn.Screen);
		Assert.Null(Drawn("health meter"));
		Assert.Single(StandIn.SentRPCs, r => r.method == "PlayerDiedRPC");

		// The next key respawns: after 0.3 seconds the state is TRANSFORMED, with full health and
		// a new model.
		Key(KeyCode.Space);
		StandIn.Seconds(0.3f);
		Assert.Equal(PlayerAttributes.PlayerStates.TRANSFORMED, Player.state);
		Assert.Equal(100, Player.health);
		Assert.True(Model && Model != model);
		Assert.DoesNotContain("Label \"You are dead.\"", StandIn.Screen);
		Assert.NotNull(Drawn("health meter"));
		Assert.Empty(StandIn.Errors);
	}

	static AchievementController Achievements => GameObject.Find("Achievements").GetComponent<AchievementController>();

	[Fact]
	public void PushingALightObjectFiveMetresCompletesItsAchievementWithANotificationAndTabListsIt()
	{
		StartTutorial();
		Reading(100, 0);
		var block = Select("Light Block");
		Click("Push");
		StandIn.Seconds(1.5f);
		// Pushing at attention 100 for 1.5 seconds earns 25 points and removes the block's
		// PushLight component.
		Assert.Equal(25, Achievements.GetScore());
		Assert.False(block.GetComponent<PushLight>());
		foreach (var line in new[] { "GUITexture achievement background", "GUIText \"Push: Level 1\"", "GUIText \"Pushed or pulled a light object a distance of 5 metres\"" })
			Assert.Contains(line, StandIn.Screen);
		var notification = GameObject.Find("Push: Level 1 Notification");
		Assert.Equal("achievement", notification.audio.clip.name);
		Assert.True(notification.audio.isPlaying);

		Key(KeyCode.Tab);
		// The achievement's label must be the line right after the window line; a second Tab
		// closes the window.
		int window = StandIn.Screen.ToList().IndexOf("Window \"Completed Achievements\"");
		Assert.Equal("Label \"Push: Level 1\"", StandIn.Screen[window + 1]);
		Key(KeyCode.Tab);
		Assert.DoesNotContain("Window \"Completed Achievements\"", StandIn.Screen);

		StandIn.Seconds(3);
		// The notification has faded after three seconds and is destroyed by four.
		Assert.True(notification.GetComponent<GUITexture>().color.a < 0.4f);
		StandIn.Seconds(1);
		Assert.DoesNotContain("GUITexture achievement background", StandIn.Screen);
		Assert.False(notification);
	}

	[Fact]
	public void AnAchievementCountsOnlyWhileSelectedFromTheSelectionPointAndCompletesOnce()
	{
		StartTutorial();
		Reading(100, 0);
		var block = Select("Light Block");
		Vector3 start = block.transform.position;
		Click("Push");
		StandIn.Seconds(0.6f);
		// Clicking at (512, 740) clears the selection, and the block then travels over 6 units
		// without scoring.
		StandIn.MoveMouse(512, 740);
		Key(KeyCode.Mouse0);
		Assert.Null(Player.selectedObject);
		StandIn.Seconds(1.5f);
		Assert.True(Vector3.Distance(start, block.transform.position) > 6);
		Assert.Equal(0, Achievements.GetScore());

		// Reselecting counts only from the block's new position, so the score stays 0 until 2.5
		// more seconds have passed.
		Select("Light Block");
		Assert.Equal(0, Achievements.GetScore());
		StandIn.Seconds(2.5f);
		Assert.Equal(25, Achievements.GetScore());
		// Completing an achievement a second time adds no score, no second notification and no
		// second key.
		Achievements.CompleteAchievement("Push: Level 1");
		Assert.Equal(25, Achievements.GetScore());
		Assert.Equal(1, Count("Push: Level 1 Notification"));
		Assert.Single(Achievements.completedAchievements.Keys);
	}

	[Fact]
	public void AnotherPlayersCopiesTakeNoInputShowTheNameFollowItsAnimationAndFadeAwayOnDeath()
	{
		StartTutorial();
		// The local model sent a SyncAnimationRPC with "idle1" when it was spawned.
		Assert.Contains(StandIn.SentRPCs, r => r.target == Model.gameObject && r.method == "SyncAnimationRPC" && (string)r.args[0] == "idle1");
		var player = (Transform)StandIn.InstantiateRemote(Prefabs.Player, Vector3.zero, Quaternion.identity, 1);
		var model = (Transform)StandIn.InstantiateRemote(Prefabs.Model, new Vector3(3, 0, 0), Quaternion.identity, 1);
		// Remote copies get the " Remote" suffix, and their input, status, animation and sound
		// components are disabled.
		Assert.Equal("Player Prefab(Clone) Remote", player.name);
		Assert.False(player.GetComponent<AttributeController>().enabled);
		Assert.False(player.GetComponent<PlayerStatusDisplay>().enabled);
		Assert.False(model.GetComponent<ThirdPersonController>().enabled);
		Assert.False(model.GetComponent<PlayerAnimation>().enabled);
		Assert.False(model.GetComponent<PlayerSounds>().enabled);

		// What the network would bring: the other player's attributes and its FindParent call.
		var attributes = player.GetComponent<PlayerAttributes>();
		NetworkPlayer other = player.networkView.owner;
		attributes.player = other;
		attributes.playerName = "Bob";
		attributes.playerColor = Color.red;
		// Given the owner, FindParent makes the model a child of that player's object; the name
		// label, also under the player, sits 2.2 above the model in the player's colour.
		model.SendMessage("FindParent", other);
		StandIn.Seconds(0.3f);
		Assert.Equal(player, model.parent);
		var label = GameObject.Find("Name Label(Clone)");
		Assert.Equal(player, label.transform.parent);
		Assert.Equal("Bob", label.GetComponent<TextMesh>().text);
		Assert.Equal(Color.red, label.renderer.material.color);
		Assert.True(new Vector3(3, 2.2f, 0) == label.transform.position);
		Vector3 camera = Camera.main.transform.position;

		model.SendMessage("SyncAnimationRPC", "run");
		Assert.True(model.animation.IsPlaying("run"));

		// A remote death destroys the model and its label within 0.2 seconds and leaves the local
		// camera where it was.
		player.SendMessage("PlayerDiedRPC", other);
		StandIn.Seconds(0.2f);
		Assert.False(model);
		Assert.False(label);
		var ragdoll = GameObject.Find("Ragdoll(Clone)");
		Assert.True(camera == Camera.main.transform.position);
		var skin = (Renderer)ragdoll.GetComponentInChildren(typeof(Renderer));
		StandIn.Seconds(5.8f);
		// Six seconds after death the ragdoll's material is Transparent/Diffuse at about half
		// alpha, and 1.3 seconds later the ragdoll is gone.
		Assert.Equal("Transparent/Diffuse", skin.material.shader.name);
		Assert.InRange(skin.material.color.a, 0.4f, 0.6f);
		StandIn.Seconds(1.3f);
		Assert.False(ragdoll);
		Assert.Empty(StandIn.Errors);
	}
}
