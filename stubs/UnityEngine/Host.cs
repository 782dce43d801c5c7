// Stand-in for the Unity engine (not Unity's code): the frame loop, scene loading, resources,
// input, time and player prefs, with the few calls a host program uses to drive them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>What the host program uses to drive the engine stand-in.</summary>
	public static class Host
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;
		internal static bool building;

		/// <summary>Scene builders by name; an unknown scene loads empty.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		/// <summary>Assets the host provides by Resources path (prefabs, placeholder art).</summary>
		public static Func<string, Object> Provide = path => null;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Action<string> Print = text => { };
		public static string LoadedScene { get; private set; }
		public static int FrameCount { get; private set; }

		/// <summary>Creates an object that is an asset (a prefab), not part of the scene.</summary>
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		/// <summary>Builds prefabs: every GameObject made inside the action is an asset.</summary>
		public static T Build<T>(Func<T> make)
		{
			bool was = building;
			building = true;
			try { return make(); } finally { building = was; }
		}

		/// <summary>Active scene objects, for reading what the screen shows.</summary>
		public static IEnumerable<GameObject> Objects {
			get { foreach (GameObject go in scene.ToArray()) if (go.activeInHierarchy) yield return go; }
		}

		/// <summary>Forgets every object, scene, input and saved pref.</summary>
		public static void Reset()
		{
			scene.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			LoadedScene = null;
			FrameCount = 0;
			Time.time = 0f;
			Input.Clear();
			PlayerPrefs.DeleteAll();
			GUI.draws.Clear();
		}

		/// <summary>Runs one frame of 1/60 s: Start, Update, LateUpdate, OnGUI, then the end of
		/// the frame (destroys and a pending scene load).</summary>
		public static void Frame()
		{
			FrameCount++;
			Time.time += Time.deltaTime;
			var behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					if (c is MonoBehaviour mb && mb.enabled && mb.awoken) behaviours.Add(mb);
				}
			}
			foreach (MonoBehaviour mb in behaviours) {
				if (!mb.started && Alive(mb)) {
					mb.started = true;
					mb.Call("Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours) if (Alive(mb)) mb.Call("Update");
			foreach (MonoBehaviour mb in behaviours) if (Alive(mb)) mb.Call("LateUpdate");
			GUI.draws.Clear();
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
			foreach (MonoBehaviour mb in behaviours) if (Alive(mb)) mb.Call("OnGUI");
			EndOfFrame();
		}

		static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void EndOfFrame()
		{
			foreach (Object obj in pendingDestroy.ToArray()) Kill(obj);
			pendingDestroy.Clear();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in scene.ToArray()) {
					if (go.transform.parent == null && !go.keep) Kill(go);
				}
				LoadedScene = level;
				Print("scene: " + level);
				Action build;
				if (Scenes.TryGetValue(level, out build)) build();
			}
		}

		static void Kill(Object obj)
		{
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				scene.Remove(go);
				if (go.transform.parent != null) go.transform.parent = null;
			} else if (obj is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else if (obj != null) {
				obj.destroyed = true;
			}
		}
	}

	public static class Application
	{
		// The scene is built at the end of the frame.
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60f;
		public static float time;
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 544;
	}

	/// <summary>Answers from the state the host sets each frame.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> state = new Dictionary<string, float>();

		public static void Set(string name, float value) { state[name] = value; }
		public static void Clear() { state.Clear(); }

		public static bool GetButton(string name) { return GetAxisRaw(name) != 0f; }
		public static float GetAxis(string name) { return GetAxisRaw(name); }
		public static float GetAxisRaw(string name)
		{
			float v;
			return state.TryGetValue(name, out v) ? v : 0f;
		}
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class Resources
	{
		// What the host provides for the path, else a TextAsset from Resources/<path>.csv or
		// .txt, else null.
		public static Object Load(string path)
		{
			Object provided = Host.Provide(path);
			if (provided != null) return provided;
			foreach (string ext in new[] { ".csv", ".txt" }) {
				string file = Path.Combine(Host.ResourcesRoot, path + ext);
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			return null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
