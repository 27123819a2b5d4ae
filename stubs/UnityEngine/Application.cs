// Stand-in for the game engine's API: application, time, screen, log, player preferences and
// resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's application, time, screen, log, preference and resource calls; the
	/// platform, deltaTime (0.02) and screen size (1024x768) are fixed here, where the engine
	/// reports the real ones.
	/// </summary>
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath => StandIn.DataPath;
		internal static bool quit;

		public static void LoadLevel(string name)
		{
			foreach (var level in Scene.levels)
				if (level.Value.name == name)
				{
					Scene.levelToLoad = level.Key;
					return;
				}
			Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}

		public static void Quit()
		{
			foreach (var go in Scene.objects.ToList()) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
			quit = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime => 0.02f;
	}

	public static class Screen
	{
		public static int width => 1024;
		public static int height => 768;
	}

	public static class Debug
	{
		public static void Log(object message) => StandIn.Output.WriteLine("log: " + message);
		public static void LogError(object message)
		{
			StandIn.Errors.Add(message.ToString());
			StandIn.Output.WriteLine("error: " + message);
		}
		public static void LogException(Exception exception) => LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
	}

	/// <summary>Kept in a file in the data folder, so that the next run sees them.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Each Get rereads this file and each Set rewrites it at once, whereas the engine keeps
		/// preferences in memory and writes them on Save or quit.
		/// </summary>
		static string File => Path.Combine(StandIn.DataPath, "playerprefs.txt");

		static Dictionary<string, string> Read() => System.IO.File.Exists(File)
			? System.IO.File.ReadAllLines(File).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
			: new Dictionary<string, string>();

		static void Write(string key, string value)
		{
			var prefs = Read();
			prefs[key] = value;
			Directory.CreateDirectory(StandIn.DataPath);
			System.IO.File.WriteAllLines(File, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static string GetString(string key, string defaultValue) => Read().TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static void SetString(string key, string value) => Write(key, value);
		public static void SetInt(string key, int value) => Write(key, value.ToString());
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.txt beside the program.</summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return System.IO.File.Exists(file) ? new TextAsset { name = path, text = System.IO.File.ReadAllText(file) } : null;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}
}
