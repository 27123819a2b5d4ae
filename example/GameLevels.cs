// The levels of the game, built in code the way the engine would load them from its scene files,
// with blank placeholder art.
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Register only hands StandIn a builder delegate for each level number and name; none of the
	/// builders below runs here, and each one creates its level's objects anew whenever it is
	/// called.
	/// </summary>
	public static class GameLevels
	{
		/// <summary>
		/// Entry i is the name Register gives level i, so the order must match the calls there; the
		/// menus load levels by these strings, such as "Main", "PlayerConfig", "Multiplayer" and
		/// "Tutorial", so renaming an entry breaks those loads.
		/// </summary>
		public static readonly string[] Names = { "Headset", "Main", "PlayerConfig", "Multiplayer", "Tutorial", "The Training Grounds", "Arena Park" };

		public static void Register()
		{
			StandIn.RegisterLevel(0, Names[0], Headset);
			StandIn.RegisterLevel(1, Names[1], MainMenu);
			StandIn.RegisterLevel(2, Names[2], PlayerConfig);
			StandIn.RegisterLevel(3, Names[3], Multiplayer);
			StandIn.RegisterLevel(4, Names[4], Tutorial);
			StandIn.RegisterLevel(5, Names[5], () => Arena(false));
			StandIn.RegisterLevel(6, Names[6], () => Arena(true));
		}

		/// <summary>
		/// These forwards build level objects the same way Prefabs builds its prefabs, but this
		/// Clip defaults to 2 seconds where Prefabs.Clip defaults to 1.
		/// </summary>
		static Texture2D Texture(string name, int width = 64, int height = 64) => Prefabs.Texture(name, width, height);
		static AudioClip Clip(string name, float length = 2) => Prefabs.Clip(name, length);
		static T Add<T>(GameObject go) where T : Component => Prefabs.Add<T>(go);
		static GUISkin Skin() => ScriptableObject.CreateInstance<GUISkin>();

		static GameObject Camera()
		{
			// The MainCamera tag lets Unity's Camera.main find this camera; every builder below
			// calls this once, and only GameLevel uses the returned object.
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.transform.position = new Vector3(0, 5, -10);
			Add<Camera>(camera);
			Add<GUILayer>(camera);
			return camera;
		}

		static void MenuBackground(GameObject go) => Add<MenuBackground>(go).background = Texture("menu background", 1024, 768);

		static void SignalQuality(GameObject go)
		{
			var signal = Add<SignalQuality>(go);
			signal.offHead = Texture("signal off head");
			// Five meter textures, "signal 0" to "signal 4", plus the off-head texture; the same
			// set is built for the headset menu and for the in-game HUD.
			signal.meters = new Texture[] { Texture("signal 0"), Texture("signal 1"), Texture("signal 2"), Texture("signal 3"), Texture("signal 4") };
		}

		/// <summary>Level 0: the headset set-up, and the objects kept through every level.</summary>
		static void Headset()
		{
			var driver = new GameObject("ThinkGear Driver");
			// Only this builder makes the driver, the attributes, the network controller and the
			// music, each with DontDestroyOnLoad, so levels that look these objects up need level
			// 0 to have run first.
			Add<DontDestroyOnLoad>(driver);
			var thinkGear = Add<ThinkGearEx>(driver);
			var debug = new GameObject("ThinkGear Debug");
			debug.transform.parent = driver.transform;
			thinkGear.debugText = Add<GUIText>(debug);

			// PlayerConfigMenu fetches this object through GameObject.Find by this exact name and
			// writes the player's choices into its PlayerAttributes, so the name must not change.
			var local = new GameObject("Local Attributes");
			Add<DontDestroyOnLoad>(local);
			var attributes = Add<PlayerAttributes>(local);
			attributes.playerName = "Player";
			attributes.playerColor = Color.white;
			// This is the same cached transform that PlayerConfig lists as its only model, so
			// PlayerConfigMenu's IndexOf finds it at index 0.
			attributes.modelPrefab = Prefabs.Model;

			var network = new GameObject("Network Controller");
			Add<DontDestroyOnLoad>(network);
			Add<NetworkController>(network);

			var music = new GameObject("Music");
			Add<DontDestroyOnLoad>(music);
			var controller = Add<MusicController>(music);
			controller.menuMusic = Clip("menu music", 120);
			controller.tutorialMusic = Clip("tutorial music", 120);
			controller.gameMusic = new[] { Clip("arena park music", 120) };
			music.audio.loop = true;
			// Plays from the start; the menus after this one keep it going.
			music.audio.clip = controller.menuMusic;

			Camera();
			var menu = new GameObject("Headset Menu");
			Add<ThinkGearConfigMenu>(menu);
			SignalQuality(menu);
			MenuBackground(menu);
		}
	

		static void MainMenu()
		{
			Camera();
			var menu = new GameObject("Main Menu");
			Add<MainMenu>(menu);
			var credits = Add<Credits>(menu);
			credits.overlay = Texture("credits overlay", 1024, 768);
			credits.overlayColor = new Color(0, 0, 0, 0.7f);
			// The credits start hidden; MainMenu's Credits button sends OnEnableCredits to every
			// object, this one included.
			credits.enabled = false;
			MenuBackground(menu);
		}

		static void PlayerConfig()
		{
			Camera();
			var menu = new GameObject("Player Menu");
			var config = Add<PlayerConfigMenu>(menu);
			// Each value array pairs by index with its names array: the grid shows the names, and
			// the chosen index reads the other array, so both must keep the same length and order.
			config.colors = new[] { Color.white, Color.red, Color.green, Color.blue };
			config.colorNames = new[] { "White", "Red", "Green", "Blue" };
			config.models = new[] { Prefabs.Model };
			config.modelNames = new[] { "Boy" };
			MenuBackground(menu);
		}

		static void Multiplayer()
		{
			Camera();
			var menu = new GameObject("Network Menu");
			Add<NetworkConfigMenu>(menu);
			MenuBackground(menu);
		}

		static MeterAsset Meter(string name, MeterType type) => new MeterAsset
		{
			background = Texture(name + " meter", 160, 820),
			bottom = Texture(name + " meter bottom", 90, 30),
			bar = Texture(name + " meter bar", 90, 8),
			type = type
		};

		/// <summary>
		/// The inactive texture takes the button's name and the active one adds " (on)", so "Pull"
		/// gives "Pull" and "Pull (on)".
		/// </summary>
		static DockButton Dock(PlayerAttributes.WeaponStates force, string name) =>
			new DockButton { force = force, inactive = Texture(name), active = Texture(name + " (on)") };

		/// <summary>What every game level holds: ground, camera, spawn, HUD, forces, menus,
		/// achievements and the movable objects with their achievements.</summary>
		static void GameLevel()
		{
			var terrain = new GameObject("Terrain");
			Add<Terrain>(terrain);

			var camera = Camera();
			var orbit = Add<RevisedOrbitCamera>(camera);

			new GameObject("Respawn") { tag = "Respawn" };
			var spawn = Add<PlayerSpawnController>(new GameObject("Spawn Controller"));
			spawn.playerPrefab = Prefabs.Player;
			spawn.followCamera = orbit;

			var hud = new GameObject("HUD");
			var force = Add<CartoonForceMeter>(hud);
			force.meters = new[] { Meter("attention", MeterType.Attention), Meter("meditation", MeterType.Meditation) };
			force.padding = new RectOffset(10, 10, 10, 10);
			var health = Add<CartoonHealthMeter>(hud);
			health.meter = Meter("health", MeterType.Attention);
			health.padding = new RectOffset(10, 10, 10, 10);
			var dock = Add<ForceDock>(hud);
			dock.skin = Skin();
			dock.padding = new RectOffset(10, 10, 10, 10);
			// The Push button carries SHOCKWAVE and Reject carries FORCE_REJECT, values that
			// PlayerAttributes also names PUSH and LIFT.
			dock.buttons = new[] {
				Dock(PlayerAttributes.WeaponStates.FORCE_PULL, "Pull"), Dock(PlayerAttributes.WeaponStates.SHOCKWAVE, "Push"),
				Dock(PlayerAttributes.WeaponStates.FORCE_PUNT, "Punt"),
				Dock(PlayerAttributes.WeaponStates.FORCE_REJECT, "Reject"), Dock(PlayerAttributes.WeaponStates.FORCE_BURN, "Burn") };
			var pow = Add<PowIndicator>(hud);
			pow.powTexture = Texture("pow ring", 400, 256);
			pow.fillTexture = Texture("pow fill", 128, 128);
			SignalQuality(hud);

			Add<NetworkServerForceController>(new GameObject("Force Controller"));
			var escape = Add<escapemenu>(new GameObject("Escape Menu"));
			escape.overlay = Texture("escape overlay", 1024, 768);
			escape.overlayColor = new Color(0, 0, 0, 0.5f);

			var achievements = new GameObject("Achievements");
			Add<AchievementController>(achievements);
			var gui = Add<AchievementGUI>(achievements);
			gui.backgroundTexture = Texture("achievement background", 512, 128);
			gui.headerFontEn = gui.headerFontKo = new Font { name = "header font" };
			gui.descriptionFontEn = gui.descriptionFontKo = new Font { name = "description font" };
			gui.achievementSound = Clip("achievement");

			// Masses are 1, 5 and 20 with sizes 1, 1.5 and 2; each y is half the size (0.5, 0.75
			// and 1), so each scaled unit cube sits with its base at y 0.
			var light = Prefabs.Movable("Light Block", new Vector3(5, 0.5f, 5), 1, 1);
			Add<PushLight>(light);
			Add<RaiseLight>(light);
			var medium = Prefabs.Movable("Medium Block", new Vector3(-5, 0.75f, 5), 5, 1.5f);
			Add<PushMedium>(medium);
			Add<RaiseMedium>(medium);
			var heavy = Prefabs.Movable("Heavy Block", new Vector3(8, 1, 14), 20, 2);
			Add<PushHeavy>(heavy);
			Add<RaiseHeavy>(heavy);
		}

		static void Arena(bool park)
		{
			GameLevel();
			// Only the park level adds this rock, size 2 with its centre at y 4, so its base
			// starts 3 units above the ground; its Oscillate amplitude is set to 1.
			if (park) Add<Oscillate>(Prefabs.Movable("Floating Rock", new Vector3(-12, 4, 12), 50, 2)).amplitude = 1;
		}

		/// <summary>The tutorial: infoboxes, the gate that the tagged block is pushed into, the crate
		/// to burn, and the exit to the arena.</summary>
		static void Tutorial()
		{
			GameLevel();
			var infoboxes = new GameObject("Infobox Controller");
			// Along z the tutorial runs: block at 8, infobox controller at 15, gate at 18, crate
			// marker at 22, barrier at 24, exit at 30.
			infoboxes.transform.position = new Vector3(0, 0, 15);
			Add<TutorialInfoboxController>(infoboxes).infoboxes = Prefabs.Infoboxes;

			var block = Prefabs.Movable("TutorialTrigger", new Vector3(0, 0.5f, 8), 1, 1);
			block.tag = "TutorialTrigger";
			var barrier = new GameObject("Barrier");
			barrier.transform.position = new Vector3(0, 1, 24);
			Add<MeshRenderer>(barrier);
			var marker = new GameObject("Crate Marker");
			marker.transform.position = new Vector3(4, 0.5f, 22);

			var gate = new GameObject("Gate");
			gate.transform.position = new Vector3(0, 1, 18);
			var gateBox = Add<BoxCollider>(gate);
			gateBox.isTrigger = true;
			// The trigger box spans 4 across, 2 high and 2 deep around the gate's centre at (0, 1,
			// 18), so it covers y 0 to 2.
			gateBox.size = new Vector3(4, 2, 2);
			Add<MeshRenderer>(gate);
			var entry = Add<TutorialEntryTrigger>(gate);
			entry.skin = Skin();
			entry.skinJp = Skin();
			// The entry trigger is handed the barrier to destroy and the crate prefab together
			// with the marker's transform to spawn it at.
			entry.destroyObjects = new[] { barrier };
			entry.spawnObjects = new[] { new SpawnObject { @object = Prefabs.Crate, objectTransform = marker.transform } };
			entry.achievementSound = Clip("step complete");

			var exit = new GameObject("Exit Portal");
			exit.transform.position = new Vector3(0, 1, 30);
			var exitBox = Add<BoxCollider>(exit);
			exitBox.isTrigger = true;
			exitBox.size = new Vector3(4, 2, 2);
			Add<TutorialPostFlight>(exit).skin = Skin();
		}
	}
}
