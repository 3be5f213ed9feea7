// Stand-in for Unity's player loop (UnityEngine): frames on a fixed step, Time, Input fed by the host, coroutines,
// Invoke timers and the single-threaded SynchronizationContext that awaits resume on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class GameLoop
	{
		public const float Step = 0.02f;
		public static event Action OnFixedUpdate;
		public static event Action OnUpdate;
		public static event Action OnLateUpdate;
		public static event Action OnClear;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<Component> starts = new List<Component>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<(MonoBehaviour o, string m, double at)> timers = new List<(MonoBehaviour, string, double)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> msgs = new Dictionary<(Type, string), MethodInfo>();
		static readonly LoopContext ctx = new LoopContext();
		static double fixedAcc;

		static GameLoop()
		{
			Install();
		}

		internal static void Install()
		{
			if (SynchronizationContext.Current != ctx)
				SynchronizationContext.SetSynchronizationContext(ctx);
		}

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / Step - 1e-3); n > 0; n--)
				Frame();
		}

		public static void Frame()
		{
			Install();
			Input.Next();
			Time.frameCount++;
			Time.unscaledDeltaTime = Step;
			float dt = Time.deltaTime = Step * Time.timeScale;
			Time.ut += Step;
			Time.t += dt;
			var s = starts.ToArray();
			starts.Clear();
			foreach (var c in s)
				if (!c.started && c.onEnabled && !c.dead)
				{
					c.started = true;
					c.Msg("Start");
				}
			for (fixedAcc += dt; Time.fixedDeltaTime > 0 && fixedAcc >= Time.fixedDeltaTime - 1e-5; fixedAcc -= Time.fixedDeltaTime)
			{
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Raise(OnFixedUpdate);
			}
			Time.deltaTime = dt;
			Each("Update");
			foreach (var c in coroutines.ToArray())
				if (!c.done && Ready(c))
					Advance(c);
			var due = timers.Where(x => x.at <= Time.t + 1e-5).ToArray();
			timers.RemoveAll(x => x.at <= Time.t + 1e-5);
			foreach (var x in due)
				if (x.o && !x.o.Msg(x.m))
					Debug.LogError($"Trying to Invoke method: {x.o.GetType().Name}.{x.m} couldn't be called.");
			foreach (var c in comps.ToArray())
				if (c is Behaviour b && b.onEnabled && !b.dead)
					try
					{
						b.EngineUpdate();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
			ctx.Run();
			Raise(OnUpdate);
			Each("LateUpdate");
			Raise(OnLateUpdate);
			coroutines.RemoveAll(c => c.done);
			var d = doomed.ToArray();
			doomed.Clear();
			foreach (var o in d)
				Object.DestroyNow(o);
		}

		// Destroys every object of the scene: OnDisable/OnDestroy run, as on quitting or unloading.
		internal static void DestroyScene()
		{
			foreach (var g in objects.Where(g => g.transform.parentT == null).ToArray())
				Object.DestroyNow(g);
		}

		// Between tests: destroys every object, resets Time, Input and queues, raises OnClear.
		public static void Clear()
		{
			Install();
			DestroyScene();
			objects.Clear();
			comps.Clear();
			starts.Clear();
			doomed.Clear();
			timers.Clear();
			coroutines.Clear();
			ctx.Clear();
			fixedAcc = 0;
			Time.t = Time.ut = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = Time.deltaTime = Time.unscaledDeltaTime = Step;
			Input.Reset();
			Application.IsQuitting = false;
			Raise(OnClear);
		}

		static void Raise(Action a)
		{
			try
			{
				a?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static void Each(string m)
		{
			foreach (var c in comps.ToArray())
				if (c.started && c.onEnabled && !c.dead)
					c.Msg(m);
		}

		internal static MethodInfo Find(Type t, string name)
		{
			if (msgs.TryGetValue((t, name), out var m))
				return m;
			for (var b = t; m == null && b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
				m = b.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return msgs[(t, name)] = m;
		}

		internal static Coroutine StartCo(MonoBehaviour o, IEnumerator e)
		{
			if (e == null)
				return null;
			if (!o.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{o.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = o };
			c.stack.Push(e);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopAll(MonoBehaviour o)
		{
			foreach (var c in coroutines)
				if (ReferenceEquals(c.owner, o))
					c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			if (!c.owner || !c.owner.gameObject.activeInHierarchy)
				return !(c.done = true);
			if (c.frame >= Time.frameCount)
				return false;
			try
			{
				switch (c.wait)
				{
					case WaitForSeconds _: return Time.t >= c.until - 1e-5;
					case WaitForSecondsRealtime _: return Time.ut >= c.until - 1e-5;
					case Coroutine o: return o.done;
					default: return true;
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				return !(c.done = true);
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator n)
				{
					c.stack.Push(n);
					continue;
				}
				c.wait = y;
				c.frame = Time.frameCount;
				c.until = y is WaitForSeconds w ? Time.t + w.t : y is WaitForSecondsRealtime r ? Time.ut + r.t : 0;
				return;
			}
		}

		sealed class LoopContext : SynchronizationContext
		{
			readonly Queue<(SendOrPostCallback d, object s)> q = new Queue<(SendOrPostCallback, object)>();

			public override void Post(SendOrPostCallback d, object state)
			{
				lock (q)
					q.Enqueue((d, state));
			}

			public override void Send(SendOrPostCallback d, object state) => d(state);
			public override SynchronizationContext CreateCopy() => this;

			internal void Clear()
			{
				lock (q)
					q.Clear();
			}

			internal void Run()
			{
				int n;
				lock (q)
					n = q.Count;
				while (n-- > 0)
				{
					(SendOrPostCallback d, object s) w;
					lock (q)
						w = q.Dequeue();
					try
					{
						w.d(w.s);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}

	public static class Time
	{
		internal static double t, ut;
		public static float time => (float)t;
		public static float deltaTime { get; internal set; } = GameLoop.Step;
		public static float unscaledDeltaTime { get; internal set; } = GameLoop.Step;
		public static float fixedDeltaTime { get; set; } = GameLoop.Step;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static int nextMouse, downMouse;

		public static Vector3 mousePosition { get; set; }

		// Host side: these keys / this mouse button are down during the next frame.
		public static void Press(params KeyCode[] keys) => next.UnionWith(keys);
		public static void PressMouse(int button) => nextMouse |= 1 << button;

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// A key counts as down only in the frame after Press, so GetKey is true only in that
		/// frame, while Unity's GetKey stays true in every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) => down.Contains(key);
		public static bool GetMouseButtonDown(int button) => (downMouse & 1 << button) != 0;

		internal static void Next()
		{
			(down, next) = (next, down);
			next.Clear();
			downMouse = nextMouse;
			nextMouse = 0;
		}

		internal static void Reset()
		{
			next.Clear();
			down.Clear();
			nextMouse = downMouse = 0;
			mousePosition = default;
		}
	}
}
