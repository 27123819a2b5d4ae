using UnityEngine;
using System.Collections.Generic;

public static class Localizer {
	// The order of the language grids in ThinkGearConfigMenu and escapemenu.
	public enum Language { English, Japanese, JP = Japanese }
	
	public static Language appLanguage;
	public static Dictionary<string, Dictionary<string, string>> Content;
	public static Dictionary<string, GUISkin> Skins;
	
	// File names by language; the JP alias makes the enum's own names ambiguous.
	static string[] files = {"English", "Japanese"};
	
	static Localizer() {
		Skins = new Dictionary<string, GUISkin>();
		Skins["menu"] = ScriptableObject.CreateInstance<GUISkin>();
		Skins["nsskin"] = ScriptableObject.CreateInstance<GUISkin>();
		Skins["thinkgear"] = ScriptableObject.CreateInstance<GUISkin>();
		// No broadcast here: the first use may come from an OnLanguageChanged handler itself.
		Load(Language.English);
	}
	
	public static void SetLanguage(Language language) {
		Load(language);
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
			go.SendMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	static void Load(Language language) {
		TextAsset asset = (TextAsset)Resources.Load(files[(int)language]);
		Content = Parse(asset.text);
		appLanguage = language;
	}
	
	// "[section]" lines open a section and "key = text" lines fill it.
	static Dictionary<string, Dictionary<string, string>> Parse(string text) {
		Dictionary<string, Dictionary<string, string>> content = new Dictionary<string, Dictionary<string, string>>();
		Dictionary<string, string> section = null;
		foreach (string rawLine in text.Split('\n')) {
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			if (line.StartsWith("[")) {
				section = new Dictionary<string, string>();
				content[line.Substring(1, line.Length - 2)] = section;
			} else {
				// Split on the first " = ", since keys such as level names hold spaces.
				int split = line.IndexOf(" = ");
				section[line.Substring(0, split)] = line.Substring(split + 3);
			}
		}
		return content;
	}
}
