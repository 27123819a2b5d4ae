using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using UnityEngine;

/// <summary>
/// Reads the EEG headset over its serial port (or makes up readings in demo mode) and keeps the
/// latest attention, meditation and signal quality in static fields for the rest of the game.
/// </summary>
public class ThinkGearEx : MonoBehaviour {
	// Latest readings. poorSignal is 0 (good) to 200 (off the head); it stays 200 until a reading
	// says otherwise.
	public static float attention = 0;
	public static float meditation = 0;
	public static float poorSignal = 200;

	public string status = "Not connected";
	public bool isDemo = false;
	public bool enableLogging = false;
	public GUIText debugText;
	// How long StartStream waits on each port for one valid packet, in seconds.
	public float connectTimeout = 2.5f;

	private const string logFileName = "thinkgear.log";
	// Payload rows: codes below 0x80 carry one value byte, codes from 0x80 a length byte and that
	// many bytes.
	private const byte SYNC = 0xAA;
	private const byte CODE_POOR_SIGNAL = 0x02;
	private const byte CODE_ATTENTION = 0x04;
	private const byte CODE_MEDITATION = 0x05;
	private const int MAX_PAYLOAD = 169;

	private enum ParseState { Sync, Sync2, Length, Payload, Checksum }

	private SerialPort port;
	private string portName = "-1";
	private bool streaming = false;
	private bool demoStream = false;
	private byte[] readBuffer = new byte[4096];

	// Parser state, kept between reads so that a packet split across them still counts.
	private ParseState parseState = ParseState.Sync;
	private byte[] payload = new byte[MAX_PAYLOAD];
	private int payloadLength;
	private int payloadCount;
	private int payloadSum;

	// Demo mode: every second new targets a little way off, approached slowly.
	private System.Random random = new System.Random();
	private float demoTimer;
	private float demoAttentionTarget;
	private float demoMeditationTarget;
	private const float demoSpeed = 10;	// points per second
	private const float demoStep = 15;	// largest change of a target per second

	public bool isHeadsetInitialized() {
		return streaming;
	}

	/// <summary>
	/// Starts reading the headset. Returns the port that streams, else "-1"; demo mode opens no
	/// port and returns "-1" with the stream running. With scanPorts the machine's other serial
	/// ports are tried after portName. Blocks up to connectTimeout seconds for each port tried.
	/// The id and the firmware version do not change the stream format and are not used.
	/// </summary>
	public string StartStream(int id, string portName, int baudRate, int firmwareIndex, bool scanPorts) {
		if(streaming)
			StopStream();

		if(isDemo) {
			demoStream = true;
			streaming = true;
			attention = meditation = 50;
			demoAttentionTarget = demoMeditationTarget = 50;
			poorSignal = 0;
			demoTimer = 0;
			status = "Demo mode";
			Debug.Log("ThinkGearEx: demo mode");
			return "-1";
		}

		// The named port first, then (when scanning) every other port of the machine.
		List<string> candidates = new List<string>();
		if(!string.IsNullOrEmpty(portName))
			candidates.Add(portName.Trim());
		if(scanPorts) {
			string[] names;
			try {
				names = SerialPort.GetPortNames();
			} catch(Exception e) {
				Debug.Log("ThinkGearEx: cannot list serial ports: " + e.Message);
				names = new string[0];
			}
			foreach(string name in names)
				if(!candidates.Contains(name))
					candidates.Add(name);
		}

		foreach(string name in candidates) {
			if(TryPort(name, baudRate)) {
				this.portName = name;
				streaming = true;
				status = "Connected (" + name + ")";
				Debug.Log("ThinkGearEx: headset streaming on " + name);
				return name;
			}
		}

		status = "Connection failed";
		Debug.Log("ThinkGearEx: no headset found");
		return "-1";
	}

	/// <summary>Stops the stream and closes the port. The readings go back to off the head.</summary>
	public void StopStream() {
		ClosePort();
		if(streaming) {
			streaming = false;
			demoStream = false;
			attention = 0;
			meditation = 0;
			poorSignal = 200;
			status = "Disconnected";
		}
	}

	// Quitting from any menu releases the port.
	public void OnApplicationQuit() {
		StopStream();
	}

	public void Update() {
		if(streaming) {
			if(demoStream)
				UpdateDemo();
			else
				ReadPort();
		}

		if(debugText)
			debugText.text = "Attention " + Format(attention) + "  Meditation " + Format(meditation) + "  Signal " + Format(poorSignal);
	}

	// Opens the port and waits for one valid packet; keeps it open when one comes.
	private bool TryPort(string name, int baudRate) {
		SerialPort candidate = null;
		try {
			candidate = new SerialPort(name, baudRate, Parity.None, 8, StopBits.One);
			candidate.Open();
		} catch(Exception e) {
			Debug.Log("ThinkGearEx: cannot open " + name + ": " + e.Message);
			Close(candidate);
			return false;
		}

		ResetParser();
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		long timeout = (long)(connectTimeout * 1000);
		try {
			while(clock.ElapsedMilliseconds < timeout) {
				candidate.ReadTimeout = (int)Math.Max(1, timeout - clock.ElapsedMilliseconds);
				int count = candidate.Read(readBuffer, 0, readBuffer.Length);
				if(Parse(readBuffer, count) > 0) {
					port = candidate;
					return true;
				}
			}
		} catch(TimeoutException) {
		} catch(Exception e) {
			Debug.Log("ThinkGearEx: cannot read " + name + ": " + e.Message);
		}
		Close(candidate);
		return false;
	}

	// Reads what the port has and parses it, without waiting.
	private void ReadPort() {
		try {
			for(int reads = 0; reads < 16 && port.BytesToRead > 0; reads++) {
				int count = port.Read(readBuffer, 0, Math.Min(readBuffer.Length, port.BytesToRead));
				Parse(readBuffer, count);
			}
		} catch(Exception e) {
			Debug.Log("ThinkGearEx: lost " + portName + ": " + e.Message);
			StopStream();
			status = "Connection lost";
		}
	}

	private void ResetParser() {
		parseState = ParseState.Sync;
		payloadLength = payloadCount = payloadSum = 0;
	}

	// Feeds bytes to the packet parser; returns the number of valid packets completed.
	private int Parse(byte[] buffer, int count) {
		int packets = 0;
		for(int i = 0; i < count; i++) {
			byte b = buffer[i];
			switch(parseState) {
				case ParseState.Sync:
					if(b == SYNC)
						parseState = ParseState.Sync2;
					break;
				case ParseState.Sync2:
					parseState = (b == SYNC) ? ParseState.Length : ParseState.Sync;
					break;
				case ParseState.Length:
					// A third sync byte still waits for the length; 170 and up is no length.
					if(b == SYNC)
						break;
					if(b > MAX_PAYLOAD) {
						parseState = ParseState.Sync;
						break;
					}
					payloadLength = b;
					payloadCount = 0;
					payloadSum = 0;
					parseState = (payloadLength == 0) ? ParseState.Checksum : ParseState.Payload;
					break;
				case ParseState.Payload:
					payload[payloadCount++] = b;
					payloadSum += b;
					if(payloadCount == payloadLength)
						parseState = ParseState.Checksum;
					break;
				case ParseState.Checksum:
					// A bad checksum drops the packet.
					if(b == (byte)(~payloadSum & 0xFF)) {
						packets++;
						ParsePayload();
					}
					parseState = ParseState.Sync;
					break;
			}
		}
		return packets;
	}

	private void ParsePayload() {
		bool reading = false;
		int i = 0;
		while(i < payloadLength) {
			byte code = payload[i++];
			if(code >= 0x80) {
				// Long rows (raw wave, band powers...) are skipped.
				if(i >= payloadLength)
					break;
				i += 1 + payload[i];
				continue;
			}
			if(i >= payloadLength)
				break;
			byte value = payload[i++];
			switch(code) {
				case CODE_POOR_SIGNAL: poorSignal = value; reading = true; break;
				case CODE_ATTENTION: attention = value; reading = true; break;
				case CODE_MEDITATION: meditation = value; reading = true; break;
			}
		}
		if(reading)
			LogReading();
	}

	private void UpdateDemo() {
		demoTimer -= Time.deltaTime;
		if(demoTimer <= 0) {
			demoTimer += 1;
			demoAttentionTarget = NextDemoTarget(demoAttentionTarget);
			demoMeditationTarget = NextDemoTarget(demoMeditationTarget);
			LogReading();
		}
		float step = demoSpeed * Time.deltaTime;
		attention = MoveTowards(attention, demoAttentionTarget, step);
		meditation = MoveTowards(meditation, demoMeditationTarget, step);
		poorSignal = 0;
	}

	private float NextDemoTarget(float target) {
		float next = target + (float)(random.NextDouble() * 2 - 1) * demoStep;
		return Math.Max(0, Math.Min(100, next));
	}

	private static float MoveTowards(float current, float target, float maxStep) {
		if(Math.Abs(target - current) <= maxStep)
			return target;
		return current + Math.Sign(target - current) * maxStep;
	}

	// One line a reading: wall-clock time, game time, attention, meditation, poor signal.
	private void LogReading() {
		if(!enableLogging)
			return;
		try {
			string folder = Application.persistentDataPath;
			Directory.CreateDirectory(folder);
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\t"
				+ Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "\t"
				+ Format(attention) + "\t" + Format(meditation) + "\t" + Format(poorSignal) + "\n";
			File.AppendAllText(Path.Combine(folder, logFileName), line);
		} catch(Exception e) {
			Debug.Log("ThinkGearEx: cannot write the log: " + e.Message);
		}
	}

	private static string Format(float value) {
		return value.ToString("0.#", CultureInfo.InvariantCulture);
	}

	private void ClosePort() {
		Close(port);
		port = null;
		portName = "-1";
	}

	private static void Close(SerialPort serialPort) {
		if(serialPort == null)
			return;
		try {
			serialPort.Close();
		} catch(Exception) {
		}
		serialPort.Dispose();
	}
}
