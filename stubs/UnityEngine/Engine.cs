// Stand-in for the engine's player loop (UnityEngine): levels built by the host, lifecycle methods
// called by name, invokes, coroutines, triggers, end-of-frame destroys and level loads on a fixed
// time step; and the small static services the scripts call (Application, Time, Screen, Input,
// PlayerPrefs kept in a file, Resources, layers, device settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Pending { public MonoBehaviour owner; public string method; public float due; public long order; }

		public static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		public static readonly List<string> errors = new List<string>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Component> waiting = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static long order;
		static int suspend, pendingLevel = -1;

		public static IEnumerable<GameObject> Live() { return objects.Where(go => go.live).ToArray(); }

		// Host: a fresh player, as if the previous one quit.
		public static void Reset(string dataFolder)
		{
			Quit();
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); waiting.Clear(); errors.Clear();
			suspend = 0; pendingLevel = -1;
			Time.time = 0; Time.frameCount = 0;
			Random.seed = 0;
			Application.dataFolder = dataFolder;
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.Load();
			GUI.Clear();
			WWW.inFlight.Clear();
		}

		// Host: builds objects, components and prefabs without waking them, then wakes the scene ones.
		public static void Build(Action compose)
		{
			suspend++;
			try { compose(); }
			finally { suspend--; }
			Wake();
		}

		// Host: a prefab is an asset: kept out of the scene, only cloned by Instantiate.
		public static GameObject Prefab(GameObject go)
		{
			foreach (GameObject o in go.transform.Hierarchy()) { o.isAsset = true; objects.Remove(o); }
			return go;
		}

		public static void LoadLevel(int index)
		{
			foreach (GameObject go in Live()) if (go.transform.parent == null && !go.persistent) DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			Debug.Log("LEVEL " + index + " " + levels[index].Key);
			Build(levels[index].Value);
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.gameObject.live) Send(mb, "OnApplicationQuit");
		}

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) Step();
		}

		/// <summary>
		/// One frame of the loop: no FixedUpdate or LateUpdate is ever sent, and a level requested
		/// during the frame loads only at its very end, after the due destroys.
		/// </summary>
		public static void Step()
		{
			WWW.WaitForRequests();
			Time.frameCount++;
			Time.time += Time.deltaTime;
			RunStarts();
			Physics.Triggers();
			foreach (MonoBehaviour mb in Runnable()) if (mb.started) Send(mb, "Update");
			foreach (Pending p in invokes.Where(p => p.due <= Time.time).OrderBy(p => p.due).ThenBy(p => p.order).ToArray())
			{
				if (!invokes.Remove(p) || p.owner.destroyed || p.owner.gameObject.destroyed) continue;
				MethodInfo m = FindMethod(p.owner.GetType(), p.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
				else Call(p.owner, m, null);
			}
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Resume(c);
			coroutines.RemoveAll(c => c.done);
			GUI.BeginFrame();
			foreach (MonoBehaviour mb in Runnable()) if (mb.started) Send(mb, "OnGUI");
			GUI.EndFrame();
			Input.EndFrame();
			foreach (KeyValuePair<Object, float> d in destroys.Where(d => d.Value <= Time.time).ToArray())
			{
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			behaviours.RemoveAll(mb => mb.destroyed);
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel(level);
			}
		}

		internal static void RequestLevel(int index) { pendingLevel = index; }

		static IEnumerable<MonoBehaviour> Runnable()
		{
			return behaviours.ToArray().Where(mb => !mb.destroyed && mb.gameObject.live && mb.gameObject.active && mb.enabled && mb.awoken);
		}

		static void RunStarts()
		{
			for (MonoBehaviour[] todo; (todo = Runnable().Where(mb => !mb.started).ToArray()).Length > 0; )
				foreach (MonoBehaviour mb in todo)
				{
					mb.started = true;
					Send(mb, "Start");
				}
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			if (c is AudioSource && suspend > 0) waiting.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			Defaults(mb);
			behaviours.Add(mb);
			if (suspend > 0) waiting.Add(mb);
			else Awaken(mb);
		}

		static void Wake()
		{
			if (suspend > 0) return;
			Component[] todo = waiting.ToArray();
			waiting.Clear();
			foreach (Component c in todo)
			{
				AudioSource source = c as AudioSource;
				if (source == null) Awaken((MonoBehaviour)c);
				else if (source.playOnAwake && source.gameObject.live && source.gameObject.active) source.Play();
			}
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed || !mb.gameObject.live || !mb.gameObject.active) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
		}

		internal static void SetActive(List<GameObject> all, bool state)
		{
			foreach (GameObject go in all) go.isActive = state;
			foreach (GameObject go in all)
			{
				if (!go.live) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (state && !mb.awoken) Awaken(mb);
					else if (mb.awoken && mb.enabled) Send(mb, state ? "OnEnable" : "OnDisable");
					if (!state) foreach (Coroutine c in coroutines) if (c.owner == (object)mb) c.done = true;
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.gameObject.live || !mb.gameObject.active) return;
			if (!mb.awoken) Awaken(mb);
			else Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		/// <summary>
		/// Sends OnDisable to enabled scripts but never OnDestroy, which the engine calls on each
		/// destroyed script.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<GameObject> all = go.transform.Hierarchy();
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (GameObject o in all) foreach (Component c in o.components.ToArray()) if (!(c is Transform)) Remove(c);
				foreach (GameObject o in all) { o.destroyed = true; o.transform.destroyed = true; objects.Remove(o); }
			}
			else if (component != null) Remove(component);
			else obj.destroyed = true;
		}

		static void Remove(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && mb.enabled && mb.gameObject.active && !mb.destroyed) Send(mb, "OnDisable");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			invokes.RemoveAll(p => p.owner == (object)c);
			foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
		}

		// Method lookup by name, private ones and base classes too; the most derived one wins.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + "." + name + "/" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && (ps.Length == 0 || (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))))
					{
						found = m;
						if (ps.Length == 1) break;
					}
				}
			methods[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0) Call(mb, m, null);
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Fail(mb.GetType().Name + "." + m.Name, e.InnerException);
			}
		}

		static void Fail(string where, Exception e)
		{
			string message = "EXCEPTION in " + where + ": " + e.GetType().Name + ": " + e.Message;
			Debug.Log(message + "\n" + e.StackTrace);
			errors.Add(message);
		}

		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed || c.owner.gameObject.destroyed) { c.done = true; return false; }
			if (c.frame >= Time.frameCount) return false;
			WWW www = c.waitingFor as WWW;
			Coroutine inner = c.waitingFor as Coroutine;
			// Only a WWW or an inner Coroutine can hold a coroutine back, so any other yielded
			// instruction, such as a wait for seconds, resumes it on the next frame, unlike the
			// engine.
			return (www == null || www.isDone) && (inner == null || inner.done);
		}

		internal static void Resume(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
				c.waitingFor = c.routine.Current;
				c.frame = Time.frameCount;
			}
			catch (Exception e)
			{
				c.done = true;
				Fail(c.owner.GetType().Name + " coroutine", e);
			}
		}

		// Instantiate: a clone of the hierarchy whose references inside it point at the clone; the
		// scripts' serialized fields are copied, the rest keep their initial values.
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> all = original.transform.Hierarchy();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			suspend++;
			foreach (GameObject o in all)
			{
				GameObject copy = new GameObject(o.name) { tag = o.tag, layer = o.layer, isActive = o.isActive };
				map[o] = copy;
				map[o.transform] = copy.transform;
				Transform from = o.transform, to = copy.transform;
				to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
				if (o != original) { Transform p = (Transform)map[from.parent]; p.children.Add(to); SetParent(to, p); }
				foreach (Component c in o.components.Skip(1).ToArray())
				{
					Component cc = copy.AddComponent(c.GetType());
					Behaviour b = cc as Behaviour;
					if (b != null) b.isEnabled = ((Behaviour)c).isEnabled;
					map[c] = cc;
					pairs.Add(new KeyValuePair<Component, Component>(c, cc));
				}
			}
			foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map);
			GameObject root = (GameObject)map[original];
			root.name = original.name + "(Clone)";
			suspend--;
			Wake();
			return root;
		}

		static readonly FieldInfo parentField = typeof(Transform).GetField("parentTransform", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetParent(Transform t, Transform p) { parentField.SetValue(t, p); }

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					bool engineOwn = t.Namespace == "UnityEngine";
					if (engineOwn || (f.IsPublic && Serialized(f.FieldType)))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
		}

		// As the editor leaves them: serialized strings empty, arrays and lists empty, plain
		// serializable classes made.
		static void Defaults(object target)
		{
			for (Type t = target.GetType(); t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
				{
					Type type = f.FieldType;
					if (f.GetValue(target) != null || !Serialized(type) || typeof(Object).IsAssignableFrom(type) || f.IsInitOnly) continue;
					object value = type == typeof(string) ? string.Empty : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
						: type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(type, true)
						: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
					f.SetValue(target, value);
					if (!type.IsArray && !type.IsGenericType && type != typeof(string)) Defaults(value);
				}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System");
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CloneValue(item, map));
				return copy;
			}
			if (!Serialized(value.GetType())) return value;
			object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			CopyFields(value, clone, map);
			return clone;
		}
	}

	public enum RuntimePlatform { IPhonePlayer }

	public static class Application
	{
		public static readonly List<string> openedURLs = new List<string>();
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// Always reports an iPhone, whatever the host runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.IPhonePlayer;
		internal static string dataFolder = ".";
		public static string persistentDataPath { get { return Path.GetFullPath(Path.Combine(dataFolder, "Documents")); } }
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }

		/// <summary>
		/// Nothing opens: the address is logged and kept in openedURLs, where the engine would hand
		/// it to the system browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OPEN URL " + url);
			openedURLs.Add(url);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// A fixed step, while the engine measures each frame; Run(1) therefore takes 30 steps.
		/// </summary>
		public static float deltaTime = 1 / 30f;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes, while the engine reports the device's actual resolution.
		/// </summary>
		public static int width = 480;
		public static int height = 320;
	}

	public static class Input
	{
		static bool mouseUp;
		/// <summary>
		/// Keeps whatever the host sets, while the engine reads the accelerometer each frame.
		/// </summary>
		public static Vector3 acceleration;
		public static Vector3 mousePosition;
		/// <summary>
		/// Only button 0 ever reports up, and only during the Step after a host Touch, since
		/// EndFrame clears it.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		// Host: a touch released at a screen point (origin bottom left) during the next frame.
		public static void Touch(float x, float y) { mousePosition = new Vector3(x, y, 0); mouseUp = true; }
		internal static void EndFrame() { mouseUp = false; }
	}

	// Kept in a file beside the documents folder, written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file { get { return Path.Combine(Application.dataFolder, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}

		static void Set(string key, string value)
		{
			values[key] = value;
			// The file is rewritten on every change, whereas the engine keeps changes in memory
			// until Save or quit.
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (values.Remove(key)) File.WriteAllText(file, JsonSerializer.Serialize(values)); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }

		public static int GetInt(string key)
		{
			string v;
			int i;
			return values.TryGetValue(key, out v) && v[0] == 'i' && int.TryParse(v.Substring(1), out i) ? i : 0;
		}

		public static string GetString(string key)
		{
			string v;
			return values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : string.Empty;
		}
	}

	public static class Resources
	{
		public static readonly Dictionary<string, Object> entries = new Dictionary<string, Object>();
		public static Object Load(string path) { Object o; return entries.TryGetValue(path, out o) ? o : null; }
	}

	public static class LayerMask
	{
		public static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
		public static int NameToLayer(string layerName) { return names.IndexOf(layerName); }
	}

	/// <summary>
	/// Fixed values, where the engine reports the device's own.
	/// </summary>
	public static class iPhoneSettings
	{
		public static string uniqueIdentifier = "0123456789abcdef0123456789abcdef01234567";
		public static string model = "iPhone";
		public static string systemVersion = "4.3";
		public static bool screenCanDarken = true;
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
