// Stand-in for Unity's core engine (UnityEngine): Object, GameObject, components and their messages, Transform,
// Instantiate/Destroy, ScriptableObject, coroutine yields, PlayerPrefs, Application, Debug, KeyCode and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool dead;

		static Object()
		{
			GameLoop.Install();
		}

		public string name
		{
			get { return this is Component c ? c.go._name : _name; }
			set { if (this is Component c) c.go._name = value; else _name = value; }
		}

		public override string ToString() => $"{name} ({GetType().Name})";
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.dead;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		// Calls a message (Awake, Update, ...) found by reflection on MonoBehaviours and ScriptableObjects; false when absent.
		internal bool Msg(string m)
		{
			if (!(this is MonoBehaviour || this is ScriptableObject))
				return false;
			// Only a parameterless method is found, so a message declared with parameters is never
			// called here, while Unity passes arguments to such messages.
			var mi = GameLoop.Find(GetType(), m);
			if (mi == null)
				return false;
			try
			{
				if (mi.Invoke(this, null) is IEnumerator e && this is MonoBehaviour mb)
					mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default);
		/// <summary>
		/// The rotation is ignored because this Transform keeps no rotation, unlike Unity, which
		/// applies it to the copy.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position);

		public static void Destroy(Object obj)
		{
			if (obj && !GameLoop.doomed.Contains(obj))
				GameLoop.doomed.Add(obj);
		}

		/// <summary>
		/// Empty body: the object stays in the one scene and DestroyScene destroys it with the
		/// rest, where Unity moves it to a scene that survives loading.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
			=> GameLoop.objects.Cast<Object>().Concat(GameLoop.comps).OfType<T>()
				.Where(o => includeInactive || (o is Component c ? c.go : (GameObject)(Object)o).activeInHierarchy).ToArray();

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.dead)
				return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy)
					g.Propagate(false);
				g.transform.parentT?.children.Remove(g.transform);
				Kill(g);
			}
			else if (o is Component c)
			{
				// A Transform is left alone silently here, whereas Unity refuses to destroy it and
				// logs an error.
				if (c is Transform)
					return;
				c.Deactivate(true);
				if (c.awoken)
					c.Msg("OnDestroy");
				c.dead = true;
				c.go.comps.Remove(c);
				GameLoop.comps.Remove(c);
			}
			else
			{
				o.Msg("OnDestroy");
				o.dead = true;
			}
		}

		static void Kill(GameObject g)
		{
			foreach (var c in g.comps.ToArray())
			{
				if (c.awoken)
					c.Msg("OnDestroy");
				c.dead = true;
				GameLoop.comps.Remove(c);
			}
			foreach (var ch in g.transform.children.ToArray())
				Kill(ch.go);
			g.dead = true;
			GameLoop.objects.Remove(g);
		}

		// Instantiate: a copy of the whole hierarchy; references into the hierarchy are remapped to the copies.
		static T Clone<T>(T original, Transform parent, bool setPos, Vector3 pos) where T : Object
		{
			var src = original is Component oc ? oc.go : original as GameObject;
			if (src == null)
				throw new ArgumentException("Instantiate expects a GameObject or a Component");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(src, map);
			foreach (var kv in map.ToArray())
				if (kv.Key is Component c && !(c is Transform))
					CopyFields(c, kv.Value, c.GetType(), map);
			root.name = src.name + "(Clone)";
			root.transform.SetParent(parent, false);
			if (setPos)
				root.transform.position = pos;
			root._active = src._active;
			if (root.activeInHierarchy)
				root.Propagate(true);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject s, Dictionary<object, object> map)
		{
			var g = new GameObject(s.name, s.transform is RectTransform, false);
			map[s] = g;
			foreach (var c in s.comps)
			{
				if (c is Transform t)
				{
					var nt = g.transform;
					nt.localPosition = t.localPosition;
					nt.localScale = t.localScale;
					if (t is RectTransform r)
					{
						((RectTransform)nt).sizeDelta = r.sizeDelta;
						((RectTransform)nt).pivot = r.pivot;
					}
					map[t] = nt;
					continue;
				}
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
					((Behaviour)n)._enabled = b._enabled;
				g.Attach(n);
				map[c] = n;
			}
			foreach (var ch in s.transform.children)
			{
				var cg = CopyTree(ch.go, map);
				cg.transform.SetParent(g.transform, false);
				cg._active = ch.go._active;
			}
			return g;
		}

		static readonly Assembly engine = typeof(Object).Assembly;

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute))
						&& (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField))))
						f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map));
		}

		// Copies a serialized value as Unity does: hierarchy objects remapped, other Objects shared, lists/arrays and
		// [Serializable] plain classes/structs copied; anything Unity would not serialize keeps the fallback.
		static object CopyValue(object v, object fallback, Dictionary<object, object> map)
		{
			// A null stays null here, though on Instantiate Unity's serializer turns a null field
			// of a [Serializable] plain class into a new instance.
			if (v == null)
				return null;
			if (map.TryGetValue(v, out var m))
				return m;
			if (v is Object || v is string || v is Delegate)
				return v is Delegate ? fallback : v;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is decimal)
				return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					na.SetValue(CopyValue(a.GetValue(i), null, map), i);
				return map[v] = na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var e in (IList)v)
					if (!(e is Delegate))
						nl.Add(CopyValue(e, null, map));
				return nl;
			}
			if (t.IsValueType && (t.Assembly == engine || t.Assembly == typeof(object).Assembly))
				return v;
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || t.Namespace?.StartsWith("System") == true)
				return fallback;
			var n = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType)
				map[v] = n;
			CopyFields(v, n, t, map);
			return n;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool _active;

		public GameObject(string name = "New Game Object", params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
		{
			foreach (var t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform))
					AddComponent(t);
		}

		internal GameObject(string name, bool rect, bool active)
		{
			this.name = name;
			_active = active;
			GameLoop.objects.Add(this);
			Attach(rect ? new RectTransform() : new Transform());
		}

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == _active || dead)
				return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy)
				Propagate(value);
		}

		// This object's activeInHierarchy changed to `on`: Awake/OnEnable or OnDisable down the hierarchy.
		internal void Propagate(bool on)
		{
			foreach (var c in comps.ToArray())
				if (on)
					c.Activate();
				else
					c.Deactivate(true);
			foreach (var ch in transform.children.ToArray())
				if (ch.go._active)
					ch.go.Propagate(on);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			GameLoop.comps.Add(c);
			if (activeInHierarchy)
				c.Activate();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
				MakeRect();
			if (typeof(Transform).IsAssignableFrom(type))
				return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!comps.Any(r.type.IsInstanceOfType))
					AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}

		void MakeRect()
		{
			var o = transform;
			if (o is RectTransform)
				return;
			var r = new RectTransform { go = this, localPosition = o.localPosition, localScale = o.localScale, parentT = o.parentT, awoken = o.awoken, onEnabled = o.onEnabled };
			r.children.AddRange(o.children);
			foreach (var ch in r.children)
				ch.parentT = r;
			if (o.parentT != null)
				o.parentT.children[o.parentT.children.IndexOf(o)] = r;
			comps[0] = r;
			GameLoop.comps[GameLoop.comps.IndexOf(o)] = r;
			o.dead = true;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps)
				if (c is T t)
					return t;
			return default;
		}

		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool inactive)
		{
			if (!inactive && !activeInHierarchy)
				return;
			list.AddRange(comps.OfType<T>());
			foreach (var ch in transform.children)
				ch.go.Collect(list, inactive);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parentT)
				if (t.go.GetComponent<T>() is T c && c != null)
					return c;
			return default;
		}

		public void SendMessage(string methodName)
		{
			bool found = false;
			foreach (var c in comps.ToArray())
				found |= c.Msg(methodName);
			if (!found)
				Debug.LogError($"SendMessage {methodName} has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, onEnabled;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		internal virtual bool Enabled => true;

		internal void Activate()
		{
			if (dead || !go.activeInHierarchy)
				return;
			if (!awoken)
			{
				awoken = true;
				Msg("Awake");
			}
			if (onEnabled || !Enabled || dead || !go.activeInHierarchy)
				return;
			onEnabled = true;
			Msg("OnEnable");
			if (!started && this is MonoBehaviour)
				GameLoop.starts.Add(this);
		}

		internal void Deactivate(bool objectOff)
		{
			if (objectOff && this is MonoBehaviour m)
				GameLoop.StopAll(m);
			if (!onEnabled)
				return;
			onEnabled = false;
			Msg("OnDisable");
		}

		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (value)
					Activate();
				else
					Deactivate(false);
			}
		}

		internal override bool Enabled => _enabled;
		public bool isActiveAndEnabled => onEnabled;

		protected internal virtual void EngineUpdate() { }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => GameLoop.StartCo(this, routine);

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		public void Invoke(string methodName, float time) => GameLoop.timers.Add((this, methodName, Time.t + time));
		public void CancelInvoke(string methodName) => GameLoop.timers.RemoveAll(x => x.o == this && x.m == methodName);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public bool IsChildOf(Transform other)
		{
			for (Transform t = this; t != null; t = t.parentT)
				if (t == other)
					return true;
			return false;
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value); }
		}

		public Vector3 lossyScale => parentT == null ? localScale : Mul(parentT.lossyScale, localScale);

		/// <summary>
		/// World position and lossyScale ignore rotation, which this Transform lacks. Unity also
		/// rotates each offset and scale by the parents' rotations, so results differ once anything
		/// is rotated.
		/// </summary>
		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.position + Mul(localPosition, parentT.lossyScale); }
			set { localPosition = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == this || p == parentT)
				return;
			var pos = position;
			var scale = lossyScale;
			bool was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				localScale = p == null ? scale : Div(scale, p.lossyScale);
			}
			if (was != go.activeInHierarchy)
				go.Propagate(!was);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// With no anchors, anchoredPosition is just localPosition's x and y. In Unity that holds
		/// only when the anchor point sits at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var s = (T)Activator.CreateInstance(typeof(T), true);
			s.name = "";
			s.Msg("Awake");
			s.Msg("OnEnable");
			return s;
		}
	}

	public class TextAsset : Object { }

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float t;
		public WaitForSeconds(float seconds) { t = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float t;
		public WaitForSecondsRealtime(float time) { t = time; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> d;
		static string file;

		static Dictionary<string, string> D
		{
			get
			{
				var f = Path.Combine(Application.DataFolder, "PlayerPrefs.json");
				if (d == null || file != f)
				{
					file = f;
					d = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
				}
				return d;
			}
		}

		static string Get(string key, char type) => D.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static void SetInt(string key, int value) => D[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => D[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => D[key] = "s:" + value;
		public static bool HasKey(string key) => D.ContainsKey(key);

		public static void Save()
		{
			var data = D;
			Directory.CreateDirectory(Application.DataFolder);
			File.WriteAllText(file, JsonSerializer.Serialize(data));
		}
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Ukrainian, Unknown }

	public static class Application
	{
		static string folder;

		// Host-set folder holding persistentDataPath, dataPath and PlayerPrefs.
		public static string DataFolder
		{
			get { return folder ??= Path.Combine(Path.GetTempPath(), "UnityStandIn"); }
			set { folder = value; }
		}

		public static string persistentDataPath => Dir("persistent");
		public static string dataPath => Dir("data");
		public static bool isPlaying => true;
		// Tests set it, running the game as the editor's play mode does.
		public static bool isEditor { get; set; }
		public static bool IsQuitting { get; internal set; }

		/// <summary>
		/// Any culture not listed here reads as English, where Unity would report the actual
		/// language or Unknown.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
		{
			"zh" => SystemLanguage.Chinese, "fr" => SystemLanguage.French, "de" => SystemLanguage.German, "it" => SystemLanguage.Italian,
			"ja" => SystemLanguage.Japanese, "ko" => SystemLanguage.Korean, "pl" => SystemLanguage.Polish, "pt" => SystemLanguage.Portuguese,
			"ru" => SystemLanguage.Russian, "es" => SystemLanguage.Spanish, "uk" => SystemLanguage.Ukrainian, _ => SystemLanguage.English,
		};

		static string Dir(string n)
		{
			var p = Path.Combine(DataFolder, n);
			Directory.CreateDirectory(p);
			return p;
		}

		// As Unity: OnApplicationQuit to every script, PlayerPrefs written, then the scene destroyed; the host stops the loop on IsQuitting.
		public static void Quit()
		{
			// isEditor is never checked, so Quit also runs in editor mode, where Unity ignores
			// Application.Quit.
			if (IsQuitting)
				return;
			IsQuitting = true;
			foreach (var c in GameLoop.comps.ToArray())
				if (c.awoken && !c.dead)
					c.Msg("OnApplicationQuit");
			PlayerPrefs.Save();
			GameLoop.DestroyScene();
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
	}

	/// <summary>
	/// Members are numbered from 0 in order, not with Unity's values (in Unity, Space is 32 and A
	/// is 97), so casts between KeyCode and int differ, and many of Unity's keys are missing.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, Plus, Minus, Equals, Comma, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadPlus, KeypadMinus, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2,
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public sealed class SpaceAttribute : Attribute { }
	public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}

namespace UnityEngine.Serialization
{
	public sealed class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
