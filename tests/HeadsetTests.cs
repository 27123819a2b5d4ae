/*
 * Tests the headset menu against a HeadsetStandIn that writes packets to a device path, checking
 * the driver status, the ThinkGearEx readings and the values saved in PlayerPrefs. Connect puts
 * one packet on the line before clicking, so readings are ready as soon as the click returns.
 * FrameUntil covers later packets, which are read only while frames run. Other tests cover demo
 * mode and its log, the signal-box thresholds, the language grid, and how packets with bad
 * checksums, extra rows or split writes are read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using Headset;
using UnityEngine;
using Xunit;

/// <summary>The headset menu, the stream from the stand-in headset, demo mode and logging, the
/// signal box and the language switch.</summary>
public class HeadsetTests : GameTest
{
	// Types the stand-in's path into the port field and connects while a packet waits on the line.
	static void Connect(HeadsetStandIn headset)
	{
		StandIn.Type(1, headset.DevicePath);
		StandIn.Frame();
		// Sending before the click puts a packet on the line for the connect attempt; the first
		// test checks (70, 30, 0) straight after Connect without running a frame.
		Driver.connectTimeout = 2;
		headset.Send();
		Click("Connect");
	}

	// Runs frames until the bytes written to the line have been read, or fails after a while.
	static void FrameUntil(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		// Sleeps 2 ms per pass for at most 3000 ms; the final assert calls done once more, so
		// running out of time fails the test instead of returning quietly.
		while (!done() && clock.ElapsedMilliseconds < 3000)
		{
			Thread.Sleep(2);
			StandIn.Frame();
		}
		Assert.True(done());
	}

	/// <summary>
	/// Orders the readings as attention, meditation, signal so one assert compares all three.
	/// </summary>
	static (float, float, float) Readings => (ThinkGearEx.attention, ThinkGearEx.meditation, ThinkGearEx.poorSignal);

	[Fact]
	public void ConnectingToTheHeadsetStreamsItsReadingsSavesThePortAndMovesOnToMain()
	{
		// The constructor takes attention, meditation and signal in that order, as the tuple
		// checked after Connect shows.
		using var headset = new HeadsetStandIn(70, 30, 0);
		Start();
		// Start has already tried to connect and failed before any packet was sent.
		Assert.Equal("Connection failed", Driver.status);
		Key(KeyCode.BackQuote);
		Assert.True(Shows("Grid \"1200\" \"9600\" [57600]") && Shows("Grid \"1.6\" \"1.7\" \"1.7.9+\" [ASIC]"));
		Click("9600");
		Connect(headset);
		Assert.True(Driver.isHeadsetInitialized());
		Assert.Equal("Connected (" + headset.DevicePath + ")", Driver.status);
		Assert.Equal((70f, 30f, 0f), Readings);
		Assert.Equal(headset.DevicePath, PlayerPrefs.GetString("COM Port", ""));
		// The baud rate is stored as its grid index: 1200 is 0, 9600 is 1, 57600 is 2.
		Assert.Equal(1, PlayerPrefs.GetInt("Baud Rate", -1));
		StandIn.Frames(2);
		Assert.Equal("Main", Application.loadedLevelName);

		headset.Attention = 40;
		headset.Signal = 25;
		headset.Send();
		FrameUntil(() => ThinkGearEx.attention == 40);
		// Meditation keeps 30 while attention and signal take the new 40 and 25.
		Assert.Equal((40f, 30f, 25f), Readings);

		// Quitting from the main menu stops the stream and closes the port.
		Click("Quit");
		Assert.False(Driver.isHeadsetInitialized());
		// Stopping resets the readings to 0, 0 and signal 200, the value the signal box shows as
		// off head.
		Assert.Equal((0f, 0f, 200f), Readings);

		// The next run tries the stored port (silent now) and offers it with the stored baud rate.
		StandIn.Reset();
		GameLevels.Register();
		Start();
		Key(KeyCode.BackQuote);
		Assert.Contains("Field #1 \"" + headset.DevicePath + "\"", StandIn.Screen);
		Assert.Contains("Grid \"1200\" [9600] \"57600\"", StandIn.Screen);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AMissingPortFailsAndTheMenuStaysReadyToTryAgain()
	{
		Start();
		Click("Scan ports");
		StandIn.Type(1, "/dev/no-such-headset");
		StandIn.Frame();
		Click("Connect");
		Assert.Contains("cannot open /dev/no-such-headset", log.ToString());
		Assert.False(Driver.isHeadsetInitialized());
		StandIn.Frames(2);
		Assert.Equal("Headset", Application.loadedLevelName);
		Assert.True(Shows("Label \"Connection failed\"") && Shows("Button \"Connect\""));
		// Nothing was stored on failure, so the lookup returns its default.
		Assert.Equal("none", PlayerPrefs.GetString("COM Port", "none"));

		// Demo mode lets the same Connect button succeed with no port.
		Click("Enable demo mode");
		Click("Connect");
		StandIn.Frames(2);
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void DemoModeDriftsWithinRangeLogsEachSecondAndShowsTheReadingsInTheDebugText()
	{
		Start();
		Click("Enable demo mode");
		Click("Enable data logging");
		Click("Connect");
		Assert.Equal("Demo mode", Driver.status);
		var seen = new System.Collections.Generic.List<float>();
		for (int i = 0; i < 1500; i++)
		{
			StandIn.Frame();
			seen.Add(ThinkGearEx.attention);
			seen.Add(ThinkGearEx.meditation);
			Assert.Equal(0, ThinkGearEx.poorSignal);
		}
		Assert.All(seen, value => Assert.InRange(value, 0, 100));
		// More than ten distinct values shows the readings drift rather than stay fixed.
		Assert.True(seen.Distinct().Count() > 10);
		// Matches the debug text format: 57.5 gives "57.5" and 42 gives "42", using a point in
		// every culture.
		string Format(float value) => value.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
		Assert.Equal("Attention " + Format(ThinkGearEx.attention) + "  Meditation " + Format(ThinkGearEx.meditation) + "  Signal 0",
			Driver.debugText.text);

		// One line a second: time, game time, attention, meditation, signal.
		var lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "thinkgear.log"));
		// At one line a second, 30 or 31 lines means the 1500 frames cover about 30 seconds of
		// game time.
		Assert.InRange(lines.Length, 30, 31);
		// After the two time columns, the first line holds the starting demo readings 50, 50 and
		// 0.
		Assert.Equal(new[] { "50", "50", "0" }, lines[0].Split('\t').Skip(2));
		Assert.All(lines, line => Assert.Equal(5, line.Split('\t').Length));
	}

	[Fact]
	public void TheSignalBoxShowsOffTheHeadThenTheFiveMetersByThreshold()
	{
		Start();
		// 200 is off head, 0 to 25 shows 4, 26 to 49 shows 3, 50 to 74 shows 2, 75 to 99 shows 1
		// and 100 to 199 shows 0; each bound is checked on both sides.
		foreach (var (signal, texture) in new[] { (200f, "off head"), (0f, "4"), (25f, "4"), (26f, "3"), (49f, "3"),
			(50f, "2"), (74f, "2"), (75f, "1"), (99f, "1"), (100f, "0"), (199f, "0") })
		{
			ThinkGearEx.poorSignal = signal;
			StandIn.Frame();
			Assert.Contains("Texture signal " + texture, StandIn.Screen);
		}
	}

	[Fact]
	public void TheLanguageGridSwitchesEveryLocalizedTextOnTheNextFrameAndBack()
	{
		Start();
		Click("日本語");
		// On the click's frame the grid already marks 日本語, but the labels are still English.
		Assert.True(Shows("Grid \"English\" [日本語]") && Shows("Label \"Status\""));
		StandIn.Frame();
		Assert.Equal(Localizer.Language.Japanese, Localizer.appLanguage);
		foreach (var line in new[] { "Label \"状態\"", "Label \"ポート\"", "Toggle [x] \"ポートを検索\"", "Label \"言語\"",
			"Toggle [ ] \"デモモードを有効にする\"", "Button \"接続\"", "Button \"終了\"", "Label \"ヘッドセット\"" })
			Assert.Contains(line, StandIn.Screen);
		Key(KeyCode.BackQuote);
		Assert.True(Shows("Label \"ボーレート\"") && Shows("Label \"ファームウェア\""));

		Click("English");
		StandIn.Frame();
		Assert.True(Shows("Label \"Status\"") && Shows("Button \"Connect\"") && Shows("Label \"Baud rate\"") && Shows("Label \"Headset\""));
	}

	[Fact]
	public void TheStreamDropsBadChecksumsSkipsLongRowsAndJoinsSplitPackets()
	{
		using var headset = new HeadsetStandIn(70, 30, 0);
		Start();
		Connect(headset);

		// Flipping every bit of the last byte spoils the checksum; the meditation packet after it
		// must still be read while attention stays 70.
		var bad = HeadsetStandIn.Frame(new byte[] { HeadsetStandIn.CodeAttention, 11 });
		bad[^1] ^= 0xFF;
		headset.Write(bad);
		headset.Write(HeadsetStandIn.Frame(new byte[] { HeadsetStandIn.CodeMeditation, 22 }));
		FrameUntil(() => ThinkGearEx.meditation == 22);
		Assert.Equal(70, ThinkGearEx.attention);

		// The row 0x80 holds "04 99", which is not an attention reading.
		headset.Write(HeadsetStandIn.Frame(new byte[] { HeadsetStandIn.CodeAttention, 33, 0x80, 2, HeadsetStandIn.CodeAttention, 99 }));
		// Attention becomes 33, not 99, because the 0x80 row's two payload bytes are skipped by
		// its length.
		FrameUntil(() => ThinkGearEx.attention != 70);
		Assert.Equal(33, ThinkGearEx.attention);

		var split = HeadsetStandIn.Frame(new byte[] { HeadsetStandIn.CodePoorSignal, 44 });
		// Only four bytes go out at first and the signal stays 0, so the partial packet is held
		// until the rest completes it.
		headset.Write(split, 0, 4);
		Thread.Sleep(20);
		StandIn.Frame();
		Assert.Equal(0, ThinkGearEx.poorSignal);
		headset.Write(split, 4, split.Length - 4);
		FrameUntil(() => ThinkGearEx.poorSignal == 44);
	}
}
