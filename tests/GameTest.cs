using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the program starts it: the levels of example/, level 0 first, with
/// player preferences and data in a temporary folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>The port NetworkController serves and joins on.</summary>
	protected const int GamePort = 25000;

	protected GameTest()
	{
		StandIn.Reset();
		StandIn.Output = log;
		StandIn.DataPath = data;
		StandIn.MasterServerFile = Path.Combine(data, "hosts.txt");
		// The game's server port moved to a free one, so that test runs beside each other don't clash.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		StandIn.PortOffset = ((IPEndPoint)probe.LocalEndpoint).Port - GamePort;
		probe.Stop();
		Directory.CreateDirectory(data);
		Localizer.SetLanguage(Localizer.Language.English);
		ThinkGearEx.attention = ThinkGearEx.meditation = 0;
		ThinkGearEx.poorSignal = 200;
		GameLevels.Register();
	}

	/// <summary>Loads level 0 and runs its first frame; no headset port answers quickly here.</summary>
	protected void Start()
	{
		StandIn.LoadFirstLevel();
		Driver.connectTimeout = 0.05f;
		StandIn.Frame();
	}

	/// <summary>Holds the headset readings still (the demo stream would move them).</summary>
	protected static void HoldReadings(float attention, float meditation)
	{
		Driver.enabled = false;
		ThinkGearEx.attention = attention;
		ThinkGearEx.meditation = meditation;
	}

	protected static ThinkGearEx Driver => GameObject.Find("ThinkGear Driver").GetComponent<ThinkGearEx>();

	protected static void Click(string text)
	{
		StandIn.Click(text);
		StandIn.Frame();
	}

	protected static void Key(KeyCode key)
	{
		StandIn.Press(key);
		StandIn.Frame();
	}

	/// <summary>Moves the mouse onto the named object, as the console's point command does.</summary>
	protected static GameObject Point(string name)
	{
		var go = GameObject.Find(name);
		Vector3 p = Camera.main.WorldToScreenPoint(go.collider.bounds.center);
		StandIn.MoveMouse(p.x, p.y);
		StandIn.Frame();
		return go;
	}

	protected static GameObject Select(string name)
	{
		var go = Point(name);
		Key(KeyCode.Mouse0);
		return go;
	}

	protected static bool Shows(string line) => StandIn.Screen.Contains(line);

	/// <summary>The rect, in whole pixels, that the named texture is drawn in on the screen, else null.</summary>
	protected static Rect? Drawn(string texture)
	{
		var at = StandIn.Screen.Select(line => Regex.Match(line, "^Texture " + Regex.Escape(texture) + @" (\d+)x(\d+) at (-?\d+),(-?\d+)$"))
			.FirstOrDefault(m => m.Success)?.Groups;
		return at == null ? null : new Rect(int.Parse(at[3].Value), int.Parse(at[4].Value), int.Parse(at[1].Value), int.Parse(at[2].Value));
	}

	/// <summary>From the headset menu in demo mode to the given menu level.</summary>
	protected void StartDemo()
	{
		Start();
		Click("Enable demo mode");
		Click("Connect");
		StandIn.Frames(2);
	}

	/// <summary>Main menu → Tutorial (a single-player server), then spawn the player.</summary>
	protected void StartTutorial(bool spawn = true)
	{
		StartDemo();
		Click("Tutorial");
		StandIn.Frames(3);
		if (!spawn) return;
		StandIn.Seconds(1.6f);
		Key(KeyCode.Space);
		StandIn.Seconds(0.3f);
	}

	protected static PlayerAttributes Player => GameObject.Find("Player").GetComponent<PlayerAttributes>();

	public void Dispose()
	{
		var driver = GameObject.Find("ThinkGear Driver");
		if (driver) driver.GetComponent<ThinkGearEx>().StopStream();
		StandIn.Reset();
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
