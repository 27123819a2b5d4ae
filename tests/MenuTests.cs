/*
 * Tests the main menu, credits, player configuration, multiplayer lobby, level changes with music,
 * and the escape menu. NetEvents records network callbacks and the game times of a level load and
 * of OnNetworkLoadedLevel, and Events keeps it across loads. Until runs frames because socket
 * answers arrive on another thread. Hosts reads the master server list for the game type, and
 * KeptOnce checks that the objects kept between levels exist exactly once and that the music is
 * playing. Lobby reaches the Multiplayer level through demo mode and player configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Main menu, credits, player set-up, lobby, level flow with music and kept objects, escape menu.</summary>
public class MenuTests : GameTest
{
	/// <summary>Takes the network messages, kept through level loads.</summary>
	class NetEvents : MonoBehaviour
	{
		public string failed, loaded;
		public bool connected;
		/// <summary>
		/// Both times stay -1 until their message arrives.
		/// </summary>
		public float levelAt = -1, networkLoadedAt = -1;
		public void OnFailedToConnect(NetworkConnectionError error) => failed = error.ToString();
		public void OnConnectedToServer() => connected = true;
		public void OnLevelWasLoaded(int level) => levelAt = Time.time;
		public void OnNetworkLoadedLevel()
		{
			loaded = Application.loadedLevelName;
			networkLoadedAt = Time.time;
		}
	}

	static NetEvents Events()
	{
		var go = new GameObject("Events");
		// Kept through loads so it still receives OnNetworkLoadedLevel once the new level is in.
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go.AddComponent<NetEvents>();
	}

	/// <summary>Runs frames until the network answers; a socket's answer comes from another thread.</summary>
	static void Until(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		// Each pass runs a frame and then sleeps 5 ms, for up to 5000 ms; the last assert fails
		// the test on a timeout.
		while (!done() && clock.ElapsedMilliseconds < 5000)
		{
			StandIn.Frame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	void Lobby()
	{
		StartDemo();
		Click("Multiplayer");
		// Continue goes from player configuration on to the Multiplayer level.
		Click("Continue");
		StandIn.Frame();
		Assert.Equal("Multiplayer", Application.loadedLevelName);
	}

	static string Music => GameObject.Find("Music").audio.clip.name;

	static HostData[] Hosts()
	{
		// The list is polled right after the request, and callers assert on it at once.
		MasterServer.RequestHostList("NeuroBoyDeathmatch");
		return MasterServer.PollHostList();
	}

	/// <summary>The kept objects are there once each, whatever was loaded.</summary>
	static void KeptOnce()
	{
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(ThinkGearEx)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(NetworkController)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MusicController)));
		// The attribute holder is found by name, so only one GameObject with that name may exist.
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>(), g => g.name == "Local Attributes");
		Assert.True(GameObject.Find("Music").audio.isPlaying);
	}

	[Fact]
	public void MainMenuCreditsShowTakeTheClicksAndCloseThenQuitEnds()
	{
		StartDemo();
		foreach (var b in new[] { "Tutorial", "Multiplayer", "Credits", "Quit" }) Assert.Contains("Button \"" + b + "\"", StandIn.Screen);
		Click("Credits");
		StandIn.Frame();
		Assert.True(Shows("Label \"Credits\""));
		// The credits overlay takes the clicks, so the Multiplayer click below leaves the level at
		// Main.
		Assert.True(Drawn("credits overlay") != null);
		// The credits lie on top of the menu and use the click, so the menu behind doesn't react.
		Click("Multiplayer");
		StandIn.Frame();
		Assert.Equal("Main", Application.loadedLevelName);
		Click("Close");
		StandIn.Frame();
		Assert.False(Shows("Label \"Credits\""));
		Assert.False(Shows("Button \"Close\""));
		Click("Quit");
		Assert.True(StandIn.QuitRequested);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PlayerSetupIsKeptAndReachesTheSpawnedPlayer()
	{
		StartDemo();
		Click("Multiplayer");
		Click("Red");
		Assert.True(Shows("Field #1 \"Player\""));
		// The name field keeps 20 characters: "Alice the very long name" becomes "Alice the very
		// long ".
		StandIn.Type(1, "Alice the very long name");
		StandIn.Frame();
		var local = GameObject.Find("Local Attributes").GetComponent<PlayerAttributes>();
		Assert.Equal("Alice the very long ", local.playerName);
		Assert.Equal(Color.red, local.playerColor);

		Click("Back");
		Assert.Equal("Main", Application.loadedLevelName);
		// Leaving and coming back shows that the name and the Red choice were kept.
		Click("Multiplayer");
		StandIn.Frame();
		Assert.True(Shows("Field #1 \"Alice the very long\""));
		Assert.True(Shows("Grid \"White\" [Red] \"Green\" \"Blue\""));
		Click("Back");
		Click("Tutorial");
		// Three frames load the tutorial, 1.6 s brings the spawn prompt and Space spawns the
		// player, who carries the configured name and colour.
		StandIn.Frames(3);
		StandIn.Seconds(1.6f);
		Key(KeyCode.Space);
		StandIn.Seconds(0.3f);
		Assert.Equal("Alice the very long ", Player.playerName);
		Assert.Equal(Color.red, Player.playerColor);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LobbyConnectSavesTheAddressAndFailsWhereNothingListens()
	{
		Lobby();
		var events = Events();
		Assert.True(Shows("Field #1 \"127.0.0.1\""));
		StandIn.Type(1, "127.0.0.2");
		StandIn.Frame();
		Click("Connect");
		Until(() => events.failed != null);
		Assert.Equal("ConnectionFailed", events.failed);
		Assert.False(events.connected);
		Assert.Equal("-1", Network.player.ToString());

		// The typed address is shown again after leaving the lobby and coming back.
		Click("Back to player configuration");
		StandIn.Frame();
		Assert.Equal("PlayerConfig", Application.loadedLevelName);
		Click("Continue");
		StandIn.Frame();
		Assert.True(Shows("Field #1 \"127.0.0.2\""));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LobbyStartsAServerThatOtherRunsSee()
	{
		Lobby();
		var events = Events();
		Assert.True(Shows("Label \"No servers found.\""));
		Click("Start a server...");
		Assert.True(Shows("Window \"Create a server\""));
		Click("Cancel");
		StandIn.Frame();
		Assert.False(Shows("Window \"Create a server\""));
		Click("Start a server...");
		// Field 2 of the window holds the comment that other runs see in the host list.
		StandIn.Type(2, "Friday game");
		StandIn.Frame();
		Click("Start");
		StandIn.Frames(3);

		Assert.Equal("Arena Park", Application.loadedLevelName);
		Assert.True(Network.isServer);
		Assert.Contains(StandIn.SentRPCs, r => r.method == "LoadLevel" && (string)r.args[0] == "Arena Park");
		Assert.Equal("Arena Park", events.loaded);
		// OnNetworkLoadedLevel follows the level load by 0.04 s, compared to three decimals.
		Assert.Equal(0.04f, events.networkLoadedAt - events.levelAt, 3);
		var host = Assert.Single(Hosts());
		Assert.Equal("Friday game", host.comment);

		Key(KeyCode.Escape);
		Assert.True(Shows("Button \"Main menu\""));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LobbyListsTheHostOfAnotherRunAndJoinsIt()
	{
		// Another run: a live process whose host line is in the shared list, and its server's port.
		using var other = Process.Start(new ProcessStartInfo("sleep", "30"));
		// The sleep process stays alive for up to 30 s and its id begins the host line written
		// below; this listener opens the port that the join connects to.
		var server = new TcpListener(IPAddress.Loopback, GamePort + StandIn.PortOffset);
		server.Start();
		try
		{
			Lobby();
			var events = Events();
			Assert.True(Shows("Label \"No servers found.\""));
			File.WriteAllText(StandIn.MasterServerFile, other.Id + "\tNeuroBoyDeathmatch\tOther\tTheir game\t" + GamePort + "\t32\t2\n");
			StandIn.Frame();
			// The new line appears only after Refresh asks for the list again.
			Assert.True(Shows("Label \"No servers found.\""));
			Click("Refresh");
			StandIn.Frame();
			Assert.True(Shows("Label \"Other 2/32:  Their game (127.0.0.1)\""));

			Click("Join");
			Until(() => events.connected);
			// Player id 1 marks the client as joined, and the host address is stored.
			Assert.Equal("1", Network.player.ToString());
			Assert.Equal("127.0.0.1", PlayerPrefs.GetString("host", ""));
			Assert.Empty(StandIn.Errors);
		}
		finally
		{
			// Stops the listener and ends the process even when an assert failed.
			server.Stop();
			if (!other.HasExited) other.Kill();
		}
	}

	[Fact]
	public void LevelsChangeTheMusicAndKeepTheKeptObjectsOnce()
	{
		Start();
		Assert.Equal("menu music", Music);
		KeptOnce();
		Click("Enable demo mode");
		Click("Connect");
		StandIn.Frames(2);
		Assert.Equal("menu music", Music);
		KeptOnce();

		Click("Tutorial");
		StandIn.Frames(3);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Assert.True(Network.isServer);
		Assert.Contains(StandIn.SentRPCs, r => r.method == "LoadLevel" && (string)r.args[0] == "Tutorial");
		// The tutorial runs as a single-player server with its own host entry.
		Assert.Equal("Singleplayer Game", Assert.Single(Hosts()).comment);
		Assert.Equal("tutorial music", Music);
		// Tutorial music plays at volume 0.15, and the menu music comes back at 1.
		Assert.Equal(0.15f, GameObject.Find("Music").audio.volume);
		KeptOnce();

		Key(KeyCode.Escape);
		Click("Main menu");
		Assert.Equal("Main", Application.loadedLevelName);
		// Returning to the main menu ends the server.
		Assert.False(Network.isServer);
		Assert.Equal("menu music", Music);
		Assert.Equal(1f, GameObject.Find("Music").audio.volume);
		KeptOnce();

		// A second single-player server gets the port again.
		Click("Tutorial");
		StandIn.Frames(3);
		Assert.True(Network.isServer);
		// After back-quote, the escape menu offers Arena Park to load.
		Key(KeyCode.BackQuote);
		Key(KeyCode.Escape);
		Click("Arena Park");
		StandIn.Frames(3);
		Assert.Equal("Arena Park", Application.loadedLevelName);
		Assert.Equal("arena park music", Music);
		KeptOnce();
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void EscapeMenuTogglesSwitchesLanguageQuickLoadsAndQuits()
	{
		StartTutorial();
		Assert.False(Shows("Button \"Main menu\""));
		Key(KeyCode.Escape);
		Assert.True(Drawn("escape overlay") != null);
		Assert.True(Shows("Button \"Main menu\""));
		// The QuickLoader list stays hidden until back-quote is pressed.
		Assert.False(Shows("Label \"QuickLoader\""));
		Key(KeyCode.Escape);
		Assert.False(Shows("Button \"Main menu\""));

		Key(KeyCode.Escape);
		// The language changes on the frame after the click, as in the headset menu.
		Click("日本語");
		StandIn.Frame();
		Assert.Equal(Localizer.Language.Japanese, Localizer.appLanguage);
		Assert.True(Shows("Grid \"English\" [日本語]"));
		Assert.True(Shows("Button \"メインメニュー\""));
		Click("English");
		StandIn.Frame();
		Assert.Equal(Localizer.Language.English, Localizer.appLanguage);
		Assert.True(Shows("Button \"Main menu\""));

		Key(KeyCode.BackQuote);
		Assert.True(Shows("Label \"QuickLoader\""));
		Click("The Training Grounds");
		StandIn.Frames(3);
		Assert.Equal("The Training Grounds", Application.loadedLevelName);
		Assert.Contains(StandIn.SentRPCs, r => r.method == "LoadLevel" && (string)r.args[0] == "The Training Grounds");
		Assert.Equal("tutorial music", Music);

		// Quitting a server ends it and takes its host off the shared list.
		Key(KeyCode.Escape);
		Click("Quit");
		Assert.True(StandIn.QuitRequested);
		Assert.False(Network.isServer);
		Assert.Empty(Hosts());
		Assert.Empty(StandIn.Errors);
	}
}
