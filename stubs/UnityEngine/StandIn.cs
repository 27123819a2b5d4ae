// The host side of the engine stand-in, not part of the engine's API: the program that starts the
// game (example/) and the tests register levels, make prefabs, run frames, give input, read the
// screen, and run the console player with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class StandIn
	{
		public static TextWriter Output = Console.Out;
		/// <summary>The errors logged since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>The folder of PlayerPrefs and Application.persistentDataPath.</summary>
		public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin-player");
		/// <summary>The master server's list of hosts, shared by the runs on this machine.</summary>
		public static string MasterServerFile = Path.Combine(Path.GetTempPath(), "standin-masterserver.txt");
		/// <summary>Added to the ports that servers listen on and clients connect to, so that test runs
		/// beside each other, or beside a running game, don't share one.</summary>
		public static int PortOffset;

		public static void RegisterLevel(int index, string name, Action build) => Scene.levels[index] = (name, build);
		public static void LoadFirstLevel() => Scene.LoadLevel(0);

		/// <summary>Makes a prefab: an asset that is not in the level and is only copied by Instantiate.</summary>
		public static T Prefab<T>(Func<T> build)
		{
			Scene.buildingPrefab++;
			try { return build(); }
			finally { Scene.buildingPrefab--; }
		}

		/// <summary>A copy made by another peer: its NetworkViews belong to that player.</summary>
		public static Object InstantiateRemote(Object prefab, Vector3 position, Quaternion rotation, int player) =>
			Network.InstantiateFor(new NetworkPlayer(player), prefab, position, rotation);

		/// <summary>The RPCs sent so far: the object, the method and its arguments.</summary>
		public static IEnumerable<(GameObject target, string method, object[] args)> SentRPCs =>
			Network.sent.Select(s => (s.view.gameObject, s.name, s.args));

		public static IReadOnlyList<AudioClip> OneShots(AudioSource source) => source.oneShots;
		/// <summary>The clip that the source sounds now, else null.</summary>
		public static AudioClip Playing(AudioSource source) => source.isPlaying ? source.played : null;

		public static void Frame() => Scene.Frame();
		public static void Frames(int count)
		{
			for (int i = 0; i < count && !Application.quit; i++) Scene.Frame();
		}
		public static void Seconds(float seconds) => Frames(Mathf.RoundToInt(seconds / Time.deltaTime));

		public static void Press(KeyCode key) => Input.Queue(key, true, true);
		public static void Hold(KeyCode key) => Input.Queue(key, true, false);
		public static void Release(KeyCode key) => Input.Queue(key, false, false);
		public static void MoveMouse(float x, float y) => Input.mouse = new Vector3(x, y, 0);
		public static void Click(string text) => GUI.click = text.Trim();
		public static void Type(int field, string text) => GUI.typed = (field, text);

		public static IReadOnlyList<string> Screen => GUI.lines;
		public static string ScreenText => string.Join("\n", GUI.lines);
		public static bool QuitRequested => Application.quit;

		/// <summary>Clears everything: objects, levels, input, network and time.</summary>
		public static void Reset()
		{
			Network.Reset();
			Scene.Reset();
			Errors.Clear();
			Input.Reset();
			Physics.Reset();
			GUI.lines = new List<string>();
			GUI.click = null;
			GUI.typed = null;
			Application.quit = false;
			Application.loadedLevelName = "";
			Time.time = 0;
		}

		/// <summary>Reads commands, one a line, runs them, and prints the screen when it changed.</summary>
		public static void RunConsole(TextReader input, TextWriter output)
		{
			Output = output;
			string shown = null;
			void Show(bool always)
			{
				if (!always && ScreenText == shown) return;
				shown = ScreenText;
				output.WriteLine("-- screen: " + Application.loadedLevelName + ", " + Time.time.ToString("0.00") + " s --");
				foreach (var line in Screen) output.WriteLine(line);
			}
			Frame();
			Show(false);
			string command;
			while (!Application.quit && (command = input.ReadLine()) != null)
			{
				var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				string arg = words.Length > 1 ? words[1].Trim() : "";
				try
				{
					switch (words[0])
					{
						case "frames": Frames(int.Parse(arg)); break;
						case "wait": Seconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
						case "key": Press(ParseKey(arg)); Frame(); break;
						case "hold": Hold(ParseKey(arg)); Frame(); break;
						case "release": Release(ParseKey(arg)); Frame(); break;
						case "mouse":
							var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
							MoveMouse(float.Parse(xy[0]), float.Parse(xy[1]));
							Frame();
							break;
						case "click": Click(arg); Frame(); break;
						case "type":
							var field = arg.Split(' ', 2);
							Type(int.Parse(field[0]), field.Length > 1 ? field[1] : "");
							Frame();
							break;
						case "point":
							var target = Named(arg);
							if (target == null) break;
							Vector3 p = Camera.main.WorldToScreenPoint(target.collider ? target.collider.bounds.center : target.transform.position);
							MoveMouse(p.x, p.y);
							Frame();
							output.WriteLine("mouse at " + (int)p.x + " " + (int)p.y);
							break;
						case "where":
							var found = Named(arg);
							if (found != null) output.WriteLine(arg + " at " + found.transform.position);
							break;
						case "screen": Show(true); continue;
						case "quit": Application.Quit(); break;
						default: output.WriteLine("unknown command: " + words[0]); continue;
					}
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
				{
					output.WriteLine("bad command: " + command + " (" + e.Message + ")");
				}
				Show(false);
			}

			GameObject Named(string name)
			{
				var go = GameObject.Find(name);
				if (go == null) output.WriteLine("no object named " + name);
				return go;
			}
		}

		static KeyCode ParseKey(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}
}
