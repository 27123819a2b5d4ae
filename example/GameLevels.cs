// The levels of the game, built in code the way the engine would load them from its scene files,
// with blank placeholder art.
using UnityEngine;

namespace Example
{
	public static class GameLevels
	{
		public static readonly string[] Names = { "Headset", "Main", "PlayerConfig", "Multiplayer", "Tutorial", "The Training Grounds", "Arena Park" };

		public static void Register()
		{
			StandIn.RegisterLevel(0, Names[0], Headset);
			for (int i = 1; i < Names.Length; i++)
			{
				int index = i;
				StandIn.RegisterLevel(index, Names[index], () => Debug.LogError("Level " + Names[index] + " is not built yet."));
			}
		}

		static Texture2D Texture(string name, int width = 64, int height = 64) => new Texture2D(width, height) { name = name };
		static AudioClip Clip(string name, float length = 2) => new AudioClip { name = name, length = length };

		static T Add<T>(GameObject go) where T : Component => (T)go.AddComponent(typeof(T));

		static GameObject Camera()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			Add<Camera>(camera);
			Add<GUILayer>(camera);
			return camera;
		}

		static void MenuBackground(GameObject go) => Add<MenuBackground>(go).background = Texture("menu background", 1024, 768);

		static void SignalQuality(GameObject go)
		{
			var signal = Add<SignalQuality>(go);
			signal.offHead = Texture("signal off head");
			signal.meters = new Texture[] { Texture("signal 0"), Texture("signal 1"), Texture("signal 2"), Texture("signal 3"), Texture("signal 4") };
		}

		/// <summary>Level 0: the headset set-up, and the objects kept through every level.</summary>
		static void Headset()
		{
			var driver = new GameObject("ThinkGear Driver");
			Add<DontDestroyOnLoad>(driver);
			var thinkGear = Add<ThinkGearEx>(driver);
			var debug = new GameObject("ThinkGear Debug");
			debug.transform.parent = driver.transform;
			thinkGear.debugText = Add<GUIText>(debug);

			var local = new GameObject("Local Attributes");
			Add<DontDestroyOnLoad>(local);
			var attributes = Add<PlayerAttributes>(local);
			attributes.playerName = "Player";
			attributes.playerColor = Color.white;

			var network = new GameObject("Network Controller");
			Add<DontDestroyOnLoad>(network);
			Add<NetworkController>(network);

			var music = new GameObject("Music");
			Add<DontDestroyOnLoad>(music);
			var controller = Add<MusicController>(music);
			controller.menuMusic = Clip("menu music", 120);
			controller.tutorialMusic = Clip("tutorial music", 120);
			controller.gameMusic = new[] { Clip("training grounds music", 120), Clip("arena park music", 120) };
			music.audio.loop = true;

			Camera();
			var menu = new GameObject("Headset Menu");
			Add<ThinkGearConfigMenu>(menu);
			SignalQuality(menu);
			MenuBackground(menu);
		}
	}
}
