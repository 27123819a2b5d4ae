/*
 * Connects a headset through the ThinkGearEx component on the "ThinkGear Driver" object and shows
 * a centered settings window while no headset is connected. Awake restores port, baud rate and
 * firmware choices from PlayerPrefs, and Start makes one automatic connection attempt. Update
 * keeps the window visible while the headset is not initialized and otherwise loads "Main" when
 * enableLevelLoad is set. OnGUI draws MainWindow, whose fields are editable only before
 * connecting.
 */
using System;
using UnityEngine;

public class ThinkGearConfigMenu : MonoBehaviour {
	/// <summary>
	/// When false, a connected headset leaves this menu up instead of loading the Main scene.
	/// </summary>
	public bool enableLevelLoad = true;
	
	private string comPortName;
	private string comPortIndex;
	/// <summary>
	/// Restored indices from PlayerPrefs index these arrays directly, so the defaults 2 and 3
	/// select "57600" and "ASIC".
	/// </summary>
	private string[] baudRates = {"1200", "9600", "57600"};
	private int baudRateIndex = 2;
	private string[] firmwareVersions = {"1.6", "1.7", "1.7.9+", "ASIC"};
	private int firmwareVersionIndex = 3;
	private int languageIndex;
	private int lastLanguageIndex;
	private ThinkGearEx thinkGearClient;
	private bool guiEnabled = false;
	private GUIStyle headerStyle;
	private int labelWidth = 70;
	private bool showDebug = false;
	private GUIStyle textBoxStyle;
	private bool enablePortScan = true;
	private bool enableFullScreen = false;
	private bool showAdvancedMode = false;
	private GUISkin tempSkin;
	private GUIStyle langButtonStyle;

	public ThinkGearConfigMenu() {
		// languageIndex is still 0 here, so the first OnGUI sees no change and does not call
		// Localizer.SetLanguage.
		lastLanguageIndex = languageIndex;
	}
	
	public void Awake() {
		if(Application.platform == RuntimePlatform.WindowsPlayer)
			comPortName = PlayerPrefs.GetString("COM Port", "COM1");
		else
			comPortName = PlayerPrefs.GetString("COM Port", "/dev/tty.MindSet-DevB-1");
		// On Windows a stored bare number such as "3" becomes comPortName "COM3" and comPortIndex
		// "3". A value that does not parse, such as the default "COM1", is kept unchanged as
		// comPortIndex.
		if(Application.platform == RuntimePlatform.WindowsPlayer)
		{
			try {
				int comPortNumber = int.Parse(comPortName);
				comPortName = "COM" + comPortNumber;
				comPortIndex = comPortNumber.ToString();
			}catch(Exception) {
				comPortIndex = comPortName;// This might happen if a non-serial port was specified; just use it.
			}
			comPortIndex.Trim();
		}
		
		baudRateIndex = PlayerPrefs.GetInt("Baud Rate", baudRateIndex);
		firmwareVersionIndex = PlayerPrefs.GetInt("Firmware Version", firmwareVersionIndex);			
	}

	public void Start () {
		OnLanguageChanged();

		// The scene must hold an object named "ThinkGear Driver" with a ThinkGearEx component, or
		// this line throws.
		thinkGearClient = GameObject.Find("ThinkGear Driver").GetComponent<ThinkGearEx>();
		if(!thinkGearClient.isHeadsetInitialized()) {
			// The automatic attempt always scans ports, whatever the toggle says; "-1" counts as
			// failure and leaves the stored port alone.
			string comPort = thinkGearClient.StartStream(0, comPortName, Convert.ToInt32(baudRates[baudRateIndex]),
					firmwareVersionIndex, true);
			if(comPort != "-1") {
				if(Application.platform == RuntimePlatform.WindowsPlayer) {
					// Windows keeps the string after the first four characters as the port name,
					// and the part of that name after its first three characters as the index
					// shown in the text field.
					comPortName = comPort.Substring(4);
					comPortIndex = comPortName.Substring(3);
				}else
					comPortName = comPort;
				// On Windows the bare number is stored, which Awake reads back next run.
				PlayerPrefs.SetString("COM Port", Application.platform == RuntimePlatform.WindowsPlayer ? comPortIndex : comPort);
			}
		}
		// If the automatic attempt connected, the window stays hidden and the next Update loads
		// Main when enableLevelLoad is set.
		guiEnabled = !thinkGearClient.isHeadsetInitialized();
		
		// Hides the driver's debug text object when one is assigned.
		if(thinkGearClient.debugText)
			thinkGearClient.debugText.gameObject.active = false;
	}

	public void OnLanguageChanged() {
		tempSkin = Localizer.Skins["thinkgear"];
		
		headerStyle = tempSkin.GetStyle("Header");
		textBoxStyle = tempSkin.GetStyle("TextBox");
		langButtonStyle = tempSkin.GetStyle("langbutton");
		// The language buttons take the regular button style's background in each state while
		// keeping their other langbutton settings.
		langButtonStyle.normal.background = tempSkin.GetStyle("button").normal.background;
		langButtonStyle.hover.background = tempSkin.GetStyle("button").hover.background;
		langButtonStyle.active.background = tempSkin.GetStyle("button").active.background;
	}
	
	public void Update () {
		// A dropped or failed connection brings the window back on the next frame.
		if(!thinkGearClient.isHeadsetInitialized())
			guiEnabled = true;
		else if(enableLevelLoad)
			Application.LoadLevel("Main");
			
		// The advanced baud and firmware rows can be toggled only while the window is shown.
		if(guiEnabled && Input.GetKeyDown(KeyCode.BackQuote)) // Tilde / "~" / "NumLock" (on a Mac)
			showAdvancedMode = !showAdvancedMode;
	}

	public void OnGUI () {
		GUI.skin = tempSkin;
		
		if(guiEnabled) {
			GUI.depth = 30;
			GUILayout.BeginVertical(GUILayout.Height(Screen.height));
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
					GUILayout.FlexibleSpace();
					GUILayout.BeginVertical(new GUIStyle("Window"));
						MainWindow();
					GUILayout.EndVertical();
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			
			// The switch runs after the whole window is laid out, so one frame's labels all come
			// from one language. The selected button's position is cast directly to
			// Localizer.Language.
			if(lastLanguageIndex != languageIndex) {
				lastLanguageIndex = languageIndex;
				Localizer.SetLanguage((Localizer.Language)languageIndex);
			}
		}
	}
	
	public void MainWindow() {
		GUILayout.Label("NeuroSky Headset", headerStyle);
		
		// status
		GUILayout.BeginHorizontal();
			GUILayout.BeginVertical(GUILayout.Width(labelWidth));
				GUILayout.Label(Localizer.Content["thinkgear"]["status"]);
			GUILayout.EndVertical();
			GUILayout.BeginVertical(GUILayout.Width(150));
				GUILayout.Label(thinkGearClient.status);
			GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		// COM Port
		GUILayout.BeginHorizontal();
			GUILayout.BeginVertical(GUILayout.Width(labelWidth));
				GUILayout.Label(Localizer.Content["thinkgear"]["port"]);
			GUILayout.EndVertical();
			GUILayout.BeginVertical();
				if(!thinkGearClient.isHeadsetInitialized()) {
					GUILayout.BeginHorizontal(GUILayout.Height(20));
						if(Application.platform == RuntimePlatform.WindowsPlayer) {
							// The name is rebuilt from the index text before the field is drawn,
							// so it lags one frame behind typing.
							comPortName = "COM" + comPortIndex;
							GUILayout.BeginVertical(GUILayout.Width(30));
								GUILayout.Label("COM", textBoxStyle, GUILayout.Height(20));
							GUILayout.EndVertical();
							GUILayout.BeginVertical();
								// The index field accepts at most three characters.
								comPortIndex = GUILayout.TextField(comPortIndex, 3, GUILayout.Width(30));
							GUILayout.EndVertical();
						} else {
							GUILayout.BeginVertical();
								comPortName = GUILayout.TextField(comPortName, GUILayout.Width(95));
							GUILayout.EndVertical();
						}
						GUILayout.BeginVertical();
							enablePortScan = GUILayout.Toggle(enablePortScan, " "+Localizer.Content["thinkgear"]["scan"]);
						GUILayout.EndVertical();
					GUILayout.EndHorizontal();
				} else {
					GUILayout.Label(comPortName, GUILayout.Height(20));
				}
			GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	
		// Baud Rate
		if(showAdvancedMode) {
			GUILayout.BeginHorizontal();
				GUILayout.BeginVertical(GUILayout.Width(labelWidth));
					GUILayout.Label(Localizer.Content["thinkgear"]["baud"]);
				GUILayout.EndVertical();
				GUILayout.BeginVertical();
					if(!thinkGearClient.isHeadsetInitialized())
						baudRateIndex = GUILayout.SelectionGrid(baudRateIndex, baudRates, 3);
					else
						GUILayout.Label(baudRates[baudRateIndex] + " baud", GUILayout.Height(20));
				GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			// Firmware
			GUILayout.BeginHorizontal();
				GUILayout.BeginVertical(GUILayout.Width(labelWidth));
					GUILayout.Label(Localizer.Content["thinkgear"]["firmware"]);
				GUILayout.EndVertical();
				GUILayout.BeginVertical();
					if(!thinkGearClient.isHeadsetInitialized())
						firmwareVersionIndex = GUILayout.SelectionGrid(firmwareVersionIndex, firmwareVersions, 2);
					else
						GUILayout.Label(firmwareVersions[firmwareVersionIndex], GUILayout.Height(20));
				GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
		
		// Language
		GUILayout.BeginHorizontal();
			GUILayout.BeginVertical(GUILayout.Width(labelWidth));
				GUILayout.Label(Localizer.Content["thinkgear"]["language"]);
			GUILayout.EndVertical();
			GUILayout.BeginVertical();
				languageIndex = GUILayout.SelectionGrid(languageIndex,
						new string[] {Localizer.Content["thinkgear"]["langen"], Localizer.Content["thinkgear"]["langjp"]},
					 2, langButtonStyle);
			GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		// Options
		GUILayout.BeginHorizontal();
			GUILayout.BeginVertical(GUILayout.Width(labelWidth));
				GUILayout.Label(Localizer.Content["thinkgear"]["options"]);
			GUILayout.EndVertical();
			GUILayout.BeginVertical(GUILayout.Width(150));
				if(!thinkGearClient.isHeadsetInitialized()) {
					// Demo and logging flags are written straight into the driver and can change
					// only before connecting.
					thinkGearClient.isDemo = GUILayout.Toggle(thinkGearClient.isDemo, "    "+Localizer.Content["thinkgear"]["edemomode"]);
					thinkGearClient.enableLogging = GUILayout.Toggle(thinkGearClient.enableLogging, "    "+Localizer.Content["thinkgear"]["edatalogging"]);
				} else {
					GUILayout.Label(Localizer.Content["thinkgear"]["demomode"] + " " + (!thinkGearClient.isDemo? Localizer.Content["thinkgear"]["disabled"] : Localizer.Content["thinkgear"]["enabled"]) + ".");
					GUILayout.Label(Localizer.Content["thinkgear"]["datalogging"] + " " + (!thinkGearClient.enableLogging? Localizer.Content["thinkgear"]["disabled"] : Localizer.Content["thinkgear"]["enabled"]) + ".");
				}
			GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		
		
		// Connect / disconnect buttons
		GUILayout.BeginHorizontal(GUILayout.Height(50));

		GUILayout.EndHorizontal();
		
		GUILayout.Space(20);
		if(!thinkGearClient.isHeadsetInitialized()) {
			if(GUILayout.Button(Localizer.Content["thinkgear"]["connect"], GUILayout.Height(30))) {
				// Unlike Start, this attempt scans ports only if the scan toggle is set.
				string comPort = thinkGearClient.StartStream(0, comPortName, Convert.ToInt32(baudRates[baudRateIndex]),
						firmwareVersionIndex, enablePortScan);
				if(comPort != "-1") {
					Debug.Log(comPort);
					if(Application.platform == RuntimePlatform.WindowsPlayer) {
						comPortName = comPort.Substring(4);
						comPortIndex = comPortName.Substring(3);
					}else
						comPortName = comPort;
					PlayerPrefs.SetString("COM Port", Application.platform == RuntimePlatform.WindowsPlayer ? comPortIndex : comPort);
					// Baud rate and firmware are saved only after a successful connection, for
					// Awake to restore next run.
					PlayerPrefs.SetInt("Baud Rate", baudRateIndex);
					PlayerPrefs.SetInt("Firmware Version", firmwareVersionIndex);
				}
				// The window hides even when the attempt fails; Update shows it again next frame
				// because the headset is still not initialized.
				guiEnabled = false;
			}
		} else {
			if(GUILayout.Button(Localizer.Content["thinkgear"]["disconnect"], GUILayout.Height(30)))
				thinkGearClient.StopStream();
		}
		if(GUILayout.Button(Localizer.Content["thinkgear"]["quit"], GUILayout.Height(30))) {
			thinkGearClient.StopStream();
			Application.Quit();
		}
	}
}
