/*
 * Checks the first menu screen and two pieces of shared game state. The headset test reads the
 * menu's drawn lines and follows a demo connect through to the Main level. The PlayerAttributes
 * tests work on a bare component: enum aliases must read back as their counterparts, and Reset
 * must restore health, charge and state. The Localizer test switches the language and counts how
 * often a listening object is told.
 */
using UnityEngine;
using Xunit;

public class HeadsetMenuTests : GameTest
{
	[Fact]
	public void HeadsetMenuShowsItsLabelsAndDemoConnectMovesOnToMain()
	{
		Start();
		foreach (var line in new[] { "Label \"Status\"", "Label \"Port\"", "Toggle [x] \"Scan ports\"", "Grid [English] \"日本語\"",
			"Toggle [ ] \"Enable demo mode\"", "Toggle [ ] \"Enable data logging\"", "Button \"Connect\"", "Button \"Quit\"" })
			Assert.Contains(line, StandIn.Screen);
		Assert.Equal("Headset", Application.loadedLevelName);

		Click("Enable demo mode");
		Click("Connect");
		// In demo mode Connect initialises the headset at once, and two more frames load Main.
		Assert.True(Driver.isHeadsetInitialized());
		StandIn.Frames(2);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}
}

public class PlayerAttributesTests : GameTest
{
	[Fact]
	public void AliasesReadBackTheValueSetUnderTheOtherName()
	{
		// No level is loaded, so the component sits on a new object named Player.
		var attributes = new GameObject("Player").AddComponent<PlayerAttributes>();
		attributes.state = PlayerAttributes.PlayerStates.notRunning;
		// Setting a value under one name reads back as equal to the other name, so each pair
		// shares one underlying value.
		Assert.Equal(PlayerAttributes.PlayerStates.Normal, attributes.state);
		attributes.state = PlayerAttributes.PlayerStates.alive;
		Assert.Equal(PlayerAttributes.PlayerStates.Spawn, attributes.state);
		attributes.state = PlayerAttributes.PlayerStates.dead;
		Assert.Equal(PlayerAttributes.PlayerStates.Dead, attributes.state);
		Assert.Equal(PlayerAttributes.PlayerStates.DEAD, attributes.state);
		attributes.activeWeapon = PlayerAttributes.WeaponStates.FORCE_PUNT;
		Assert.Equal(PlayerAttributes.WeaponStates.Lifter, attributes.activeWeapon);
		Assert.Equal(PlayerAttributes.WeaponStates.shoot, attributes.activeWeapon);
		attributes.activeWeapon = PlayerAttributes.WeaponStates.slow;
		Assert.Equal(PlayerAttributes.WeaponStates.FORCE_BURN, attributes.activeWeapon);
	}

	[Fact]
	public void HasNoHealthHoldsOnlyWhilePlayingAndResetRestoresIt()
	{
		var attributes = new GameObject("Player").AddComponent<PlayerAttributes>();
		attributes.health = 0;
		attributes.state = PlayerAttributes.PlayerStates.dying;
		// At zero health, hasNoHealth is false while dying and true once attached.
		Assert.False(attributes.hasNoHealth);
		attributes.state = PlayerAttributes.PlayerStates.ATTACHED;
		Assert.True(attributes.hasNoHealth);
		attributes.chargeValue = 50;
		attributes.Reset();
		Assert.False(attributes.hasNoHealth);
		Assert.Equal(100, attributes.health);
		Assert.Equal(0, attributes.chargeValue);
		Assert.Equal(PlayerAttributes.PlayerStates.TRANSFORMED, attributes.state);
	}
}

public class LocalizerTests : GameTest
{
	class Listener : MonoBehaviour
	{
		public int changes;
		public void OnLanguageChanged() => changes++;
	}

	[Fact]
	public void SwitchingTheLanguageSwitchesContentAndTellsTheObjects()
	{
		var listener = new GameObject("Listener").AddComponent<Listener>();
		string english = Localizer.Content["thinkgear"]["connect"];
		// JP reads back as Japanese, the content changes, and the listener gets exactly one
		// OnLanguageChanged call.
		Localizer.SetLanguage(Localizer.Language.JP);
		Assert.Equal(Localizer.Language.Japanese, Localizer.appLanguage);
		Assert.NotEqual(english, Localizer.Content["thinkgear"]["connect"]);
		Assert.Equal(1, listener.changes);
		Localizer.SetLanguage(Localizer.Language.English);
		Assert.Equal(english, Localizer.Content["thinkgear"]["connect"]);
	}
}
