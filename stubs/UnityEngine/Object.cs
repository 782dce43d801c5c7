// Stand-in for the Unity engine (not Unity's code): the object and component model the game's
// scripts use, with the lifecycle that Host.Frame drives.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed;
			bool bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : false; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Clones a GameObject hierarchy (or the hierarchy of a component) into the scene.
		public static Object Instantiate(Object original)
		{
			if (original is Component c) {
				GameObject go = (GameObject)Instantiate(c.gameObject);
				return go.GetComponent(c.GetType());
			}
			if (original is GameObject src) {
				var map = new Dictionary<Object, Object>();
				GameObject copy = CloneTree(src, null, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map) {
					if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
				}
				copy.Activate();
				return copy;
			}
			// Any other object comes back as the very same instance in this stub, while Unity's
			// Instantiate returns a new copy of it.
			return original;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.position = src.transform.position;
			go.transform.rotation = src.transform.rotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.parent = parent;
			foreach (Component comp in src.components) {
				if (comp is Transform) continue;
				Component nc = go.AddComponentNoAwake(comp.GetType());
				map[comp] = nc;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Copies the public fields as the engine's serializer does: arrays are copied, and
		// references into the cloned hierarchy point at the clones.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
				// Only public fields are copied here; Unity's clone also copies private fields
				// marked with SerializeField.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(from);
					if (v is Array arr) {
						var na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
						v = na;
					} else {
						v = Remap(v, map);
					}
					f.SetValue(to, v);
				}
			}
			if (from is Renderer rs) {
				var rt = (Renderer)to;
				rt.enabled = rs.enabled;
				rt.material.mainTexture = rs.material.mainTexture;
				rt.material.color = rs.material.color;
			}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			return v is Object o && map.TryGetValue(o, out Object n) ? n : v;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null)) Host.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			if (go != null) go.transform.Root.gameObject.keep = true;
		}

		// Active scene objects only: never prefabs or other assets.
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Host.scene) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal void Call(string method)
		{
			MethodInfo m;
			var key = (GetType(), method);
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = GetType(); m == null && t != null; t = t.BaseType) {
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(this, null);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool keep;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset || Host.building;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (!isAsset) Host.scene.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// No OnEnable or OnDisable is sent when the object's activity changes in this stub,
			// unlike Unity, which calls them.
			activeSelf = value;
			if (value) Activate();
		}

		// Awake runs once a component sits on an active scene object.
		internal void Activate()
		{
			if (isAsset || !activeInHierarchy) return;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.awoken) {
					mb.awoken = true;
					mb.Call("Awake");
				}
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Activate();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AddComponentNoAwake(type);
			Activate();
			return c;
		}

		internal Component AddComponentNoAwake(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in transform.children) {
				if (!child.gameObject.activeSelf) continue;
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		// Active scene objects only.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.scene) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	public class Transform : Component
	{
		/// <summary>
		/// One stored position with no local and world split: moving a parent here leaves its
		/// children where they were, unlike Unity, where they follow it.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		internal Transform Root { get { return parentTransform == null ? this : parentTransform.Root; } }

		public Transform FindChild(string childName)
		{
			// Only direct children are matched, by exact name; Unity's lookup also follows a
			// slash-separated path down the hierarchy.
			foreach (Transform child in children) {
				if (child.gameObject.name == childName) return child;
			}
			return null;
		}
	}
}
