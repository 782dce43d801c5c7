/*
 * Sets up a game run without scene files. Boot clears the Host and registers, for each scene name,
 * a builder that creates that scene's objects with their Inspector fields filled in. It then
 * creates the root Main and can start one scene directly. Resource loads go to Provide, which
 * makes each asset from its path prefix and caches it. Hold advances frames with scripted input,
 * and Show lists what the last frame drew; both expect Boot to have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The engine's part of the game: the scene table with the Inspector values of each scene, the
/// prefabs and blank placeholder art, input from a script and what the screen shows.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Keyed by the full resource path, so loading the same path again returns the same object.
	/// Only assets that Provide could make are stored here.
	/// </summary>
	static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

	/// <summary>Boots the root object as the game does; with a scene, loads it as the editor
	/// plays one scene, with Main's flow parked in WAIT. Each "Name=value" sets that int field
	/// of Main's Work after Main's Start and before the scene's, as the main menu does.</summary>
	public static Main Boot(string scene = null, params string[] work)
	{
		Host.Reset();
		// Cleared on every Boot, so a second run rebuilds all assets instead of reusing objects
		// from the previous run.
		assets.Clear();
		Host.Provide = Provide;
		Host.Scenes.Clear();
		Host.Scenes["Logo"] = () => Add<gmLogo>("Logo", c => { c.Style = new GUIStyle(); c.Window = Blank("Window"); c.Logo = Blanks("Logo", 2); });
		// Built by hand rather than with Add. The object stays inactive until the GUITexture
		// exists and MovTex is set, so OpMovie wakes with both already in place.
		Host.Scenes["OpMovie"] = () => {
			var go = new GameObject("OpMovie");
			go.SetActive(false);
			go.AddComponent<GUITexture>();
			go.AddComponent<OpMovie>().MovTex = new MovieTexture { name = "OpMovie", duration = 2f };
			go.SetActive(true);
		};
		Host.Scenes["Title"] = () => Add<gmTitle>("Title", c => c.Bg = Blank("TitleBg"));
		Host.Scenes["Option"] = () => Add<gmOption>("Option", c => {
			c.Style = new GUIStyle();
			c.Bg = Blank("OptionBg");
			c.Cursor = Blank("Cursor");
			c.SelectOn = Blanks("SelectOn", 9);
			c.SelectOff = Blanks("SelectOff", 9);
			c.Bar = Blank("Bar");
			c.Point = Blank("Point");
			c.DataOn = Blanks("DataOn", 4);
			c.DataOff = Blanks("DataOff", 4);
			c.Window = Blanks("Window", 2);
		});
		Host.Scenes["Cg"] = () => Add<gmCg>("Cg", null);
		Host.Scenes["GameMain"] = () => {
			Add<gmBattle>("gmBattle", c => {
				c.Style = new GUIStyle();
				c.Turn = Blank("Turn");
				c.Help = Blank("Help");
				c.MapInfo = Blank("MapInfo");
				c.WinLose = Blank("WinLose");
				c.UnitInfo = Blanks("UnitInfo", 2);
				c.UnitInfoFace = Blanks("UnitInfoFace", 49);
				c.Command = Blanks("Command", 3);
				c.Message = Blanks("Message", 3);
				c.CutIn = new Texture[49];
				c.CutInBg = new Texture[5];
				c.PauseMenu = Blanks("PauseMenu", 4);
				c.MapTitle = Blank("MapTitle");
				c.BGuide = Blank("BGuide");
			});
			Add3D();
		};
		Host.Scenes["Battle3D"] = () => {
			Add<GameMain>("GameMain", null);
			Add3D();
		};
		var main = Add<Main>("Main", m => m.SoundPref = SoundPrefab());
		if (scene != null) {
			main.SetGameFlow((int)Main.FLOW.WAIT);
			Application.LoadLevel(scene);
			Action build;
			// The scene's own builder is read out before its entry is replaced, and the wrapper
			// calls that captured copy; reading Host.Scenes[scene] inside the wrapper would call
			// the wrapper itself. An unregistered scene name leaves build null, so only the Work
			// fields are set.
			Host.Scenes.TryGetValue(scene, out build);
			Host.Scenes[scene] = () => {
				foreach (string word in work) {
					int eq = word.IndexOf('=');
					// Each word has the form Name=value; "Name=12" gives eq 4, the field "Name"
					// and the value 12. A word without '=' gives eq -1, and Substring throws. A
					// name that matches no public field makes GetField return null, and SetValue
					// then throws.
					typeof(Work).GetField(word.Substring(0, eq)).SetValue(main.Wk, int.Parse(word.Substring(eq + 1), CultureInfo.InvariantCulture));
				}
				if (build != null) build();
			};
		}
		return main;
	}

	/// <summary>
	/// Shared by the GameMain and Battle3D scenes: each gets a Battle3D with its cursor and area
	/// prefabs, plus a MainCamera.
	/// </summary>
	static void Add3D()
	{
		Add<Battle3D>("Battle3D", c => {
			c.CurPref = CursorPrefab();
			c.AreaA = AreaPrefab("AreaA");
			c.AreaM = AreaPrefab("AreaM");
		});
		Add<MainCamera>("MainCamera", null);
	}

	// A scene object whose Inspector values are set before Awake, as a scene file does.
	static T Add<T>(string name, Action<T> set) where T : Component
	{
		// The object stays inactive while set runs, so the fields are in place before the
		// component wakes on SetActive(true).
		var go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		go.SetActive(true);
		return c;
	}

	static Texture Blank(string name) { return new Texture(name); }

	static Texture[] Blanks(string name, int count)
	{
		// Each name is the base plus its index: Blanks("Logo", 2) gives Logo0 and Logo1.
		var list = new Texture[count];
		for (int i = 0; i < count; i++) list[i] = Blank(name + i);
		return list;
	}

	static GameObject Child(GameObject parent, string name, bool renderer)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		if (renderer) go.AddComponent<Renderer>();
		return go;
	}

	static GameObject SoundPrefab()
	{
		return Host.Build(() => {
			var go = new GameObject("SoundMan");
			var snd = go.AddComponent<SoundMan>();
			snd.Bgm = Child(go, "BGM", false).AddComponent<AudioSource>();
			snd.Se = Child(go, "SE", false).AddComponent<AudioSource>();
			snd.Voice = Child(go, "VOICE", false).AddComponent<AudioSource>();
			return go;
		});
	}

	static GameObject CursorPrefab()
	{
		return Host.Build(() => {
			var go = new GameObject("Cursor");
			go.AddComponent<Cursor>();
			Child(go, "map_cursor", true);
			Child(go, "map_cursor_square", true);
			return go;
		});
	}

	static GameObject AreaPrefab(string name)
	{
		return Host.Build(() => {
			var go = new GameObject(name);
			go.AddComponent<Area>();
			go.AddComponent<Renderer>();
			return go;
		});
	}

	// Resources the game loads: prefabs, blank art and sounds.
	static UnityEngine.Object Provide(string path)
	{
		UnityEngine.Object asset;
		if (assets.TryGetValue(path, out asset)) return asset;
		// Takes the part after the last '/'. With no '/', LastIndexOf returns -1, so the whole
		// path is kept.
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (path.StartsWith("Sound/")) {
			asset = new AudioClip { name = name, length = 2f };
		} else if (path.StartsWith("Texture/")) {
			asset = Blank(path);
		} else if (path.StartsWith("Prefabs/Map/")) {
			asset = Host.Build(() => {
				var go = new GameObject(name);
				go.AddComponent<Map>();
				go.AddComponent<Renderer>();
				return go;
			});
		} else if (path.StartsWith("Prefabs/MapObj/")) {
			asset = Host.Build(() => {
				var go = new GameObject(name);
				go.AddComponent<MapGrid>();
				Child(go, "Grid", true);
				return go;
			});
		} else if (path.StartsWith("Prefabs/Unit/U")) {
			// Reads the three digits after the leading U: "U012" gives 12. A name shorter than
			// four characters makes Substring throw.
			int chr = int.Parse(name.Substring(1, 3), CultureInfo.InvariantCulture);
			asset = Host.Build(() => {
				var go = new GameObject(name);
				go.AddComponent<Unit>().Anim = Blanks(name + "_", 14);
				// Numbers up to 95 get four child renderers, 103 gets five planes (Plane001 to
				// Plane005), and any other number gets one renderer on the root.
				if (chr <= 95) {
					foreach (string part in new[] { "PiC", "State", "HpBar", "End" }) Child(go, part, true);
				} else if (chr == 103) {
					for (int i = 1; i <= 5; i++) Child(go, string.Format("Plane{0:D3}", i), true);
				} else {
					go.AddComponent<Renderer>();
				}
				return go;
			});
		} else {
			// Unknown prefixes return null and are not cached, so every such call runs this chain
			// again.
			return null;
		}
		assets[path] = asset;
		return asset;
	}

	/// <summary>One script line: "N [Name[=value] ...]" holds those inputs for N frames.</summary>
	public static void Hold(string line)
	{
		// Splits on any whitespace, and words[0] must parse as the frame count. For example, "3
		// Fire" holds Fire at 1 for three frames, and "0" runs no frame.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		int frames = int.Parse(words[0], CultureInfo.InvariantCulture);
		for (int f = 0; f < frames; f++) {
			// Inputs are cleared and set again on every frame, and cleared once more after the
			// loop, so nothing this line holds carries into the next line.
			Input.Clear();
			for (int i = 1; i < words.Length; i++) {
				int eq = words[i].IndexOf('=');
				// A bare name is held at 1. "Horizontal=-0.5" sets that input to -0.5, parsed with
				// the invariant culture.
				if (eq < 0) Input.Set(words[i], 1f);
				else Input.Set(words[i].Substring(0, eq), float.Parse(words[i].Substring(eq + 1), CultureInfo.InvariantCulture));
			}
			Host.Frame();
		}
		Input.Clear();
	}

	/// <summary>What the last frame showed: its GUI draws and the enabled renderers.</summary>
	public static List<string> Show()
	{
		var lines = new List<string>();
		foreach (GUIDraw draw in GUI.Draws) lines.Add(draw.ToString());
		// Renderers on Area objects are counted by name instead of listed one by one. The sorted
		// dictionary puts those lines in name order, after all the other lines.
		var areas = new SortedDictionary<string, int>();
		foreach (GameObject go in Host.Objects) {
			var r = go.GetComponent<Renderer>();
			if (r == null || !r.enabled) continue;
			if (go.GetComponent<Area>() != null) {
				int n;
				areas.TryGetValue(go.name, out n);
				areas[go.name] = n + 1;
				continue;
			}
			Transform root = go.transform;
			string path = go.name;
			while (root.parent != null) {
				root = root.parent;
				path = root.gameObject.name + "/" + path;
			}
			// Parts of a unit report the unit root's position, so all of its child renderers show
			// the same place. Every other renderer reports its own position.
			Vector3 pos = root.GetComponent<Unit>() != null ? root.position : go.transform.position;
			lines.Add(string.Format("renderer {0} at {1}", path, pos));
		}
		foreach (var area in areas) lines.Add(string.Format("renderer {0} on {1} cells", area.Key, area.Value));
		return lines;
	}
}
