// Stand-in for Unity's rendering side (Sprite, renderers, Camera, Canvas, CanvasGroup, Collider2D, Animator with clips and events, URP's Light2D, Tilemaps): plain values that the host reads to show the scene.
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
	// A blank named sprite: new Sprite { name = "..." }; bounds are one unit unless the host sets them.
	public class Sprite : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}

	// An axis-aligned box of the given size around the object's position.
	public class Collider2D : Behaviour
	{
		public Vector2 size = new Vector2(1f, 1f);

		public bool OverlapPoint(Vector2 point)
		{
			Vector2 d = point - (Vector2)transform.position;
			return System.Math.Abs(d.x) <= size.x / 2f && System.Math.Abs(d.y) <= size.y / 2f;
		}
	}

	// An orthographic camera of Unity's default size 5 over a 1920x1080 screen, centred on its position.
	public class Camera : Behaviour
	{
		const float Width = 1920f, Height = 1080f, UnitsPerPixel = 10f / Height;
		static readonly List<Camera> _all = new List<Camera>();

		static Camera() => GameLoop.OnClear += _all.Clear;
		public Camera() => _all.Add(this);

		public static Camera main => _all.FindLast(c => c && c.isActiveAndEnabled);

		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - Width / 2f) * UnitsPerPixel, (p.y - Height / 2f) * UnitsPerPixel, p.z);

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 d = p - transform.position;
			return new Vector3(d.x / UnitsPerPixel + Width / 2f, d.y / UnitsPerPixel + Height / 2f, d.z);
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	// A clip is a state of the Animator that holds it; length and isLooping are set by the host.
	public class AnimationClip : Object
	{
		public float length;
		public bool isLooping;
		public AnimationEvent[] events = new AnimationEvent[0];

		public void AddEvent(AnimationEvent evt)
		{
			var list = new List<AnimationEvent>(events) { evt };
			list.Sort((a, b) => a.time.CompareTo(b.time));
			events = list.ToArray();
		}
	}

	// Its clips are the Animator's states; the first one is the default state.
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash;
		public float length, normalizedTime;

		public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
	}

	// One layer. Play/CrossFade switch state at once; a trigger named as a state plays it, other triggers are only kept.
	// Each frame the state's time advances by Time.deltaTime and the clip's events passed are sent to the GameObject;
	// a looping clip fires them again each cycle. Coming back after a frame inactive or disabled restarts the default state.
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly HashSet<int> _triggers = new HashSet<int>();
		AnimationClip _state;
		float _time;
		int _plays;
		[System.NonSerialized] int _frame = int.MinValue;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		AnimationClip Find(int hash)
		{
			if (runtimeAnimatorController != null)
				foreach (var clip in runtimeAnimatorController.animationClips)
					if (StringToHash(clip.name) == hash)
						return clip;
			return null;
		}

		void Enter(AnimationClip clip, float normalizedTime)
		{
			_state = clip;
			_time = clip == null ? 0f : normalizedTime * clip.length;
			_plays++;
			_frame = Time.frameCount;
		}

		public bool HasState(int layerIndex, int stateID) => Find(stateID) != null;

		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			var clip = Find(stateNameHash);
			if (clip == null)
				Debug.LogWarning($"Animator.GotoState: State could not be found ({name})");
			else
				Enter(clip, normalizedTime);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, 0, 0f);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) => Play(stateHashName, 0, 0f);

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));

		public void SetTrigger(int id)
		{
			if (HasState(0, id))
				Play(id, 0, 0f);
			else
				_triggers.Add(id);
		}

		public void ResetTrigger(string name) => _triggers.Remove(StringToHash(name));

		public void Rebind()
		{
			_triggers.Clear();
			var clips = runtimeAnimatorController?.animationClips;
			Enter(clips != null && clips.Length > 0 ? clips[0] : null, 0f);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			shortNameHash = _state == null ? 0 : StringToHash(_state.name),
			length = _state == null ? 0f : _state.length,
			normalizedTime = _state == null || _state.length <= 0f ? 1f : _time / _state.length
		};

		protected internal override void EngineUpdate()
		{
			if (_frame < Time.frameCount - 1)
				Rebind();
			_frame = Time.frameCount;
			if (_state == null)
				return;
			var clip = _state;
			int plays = _plays;
			float len = clip.length, from = _time, to = _time += Time.deltaTime;
			bool loop = clip.isLooping && len > 0f;
			for (int k = loop ? (int)(from / len) : 0, last = loop ? (int)(to / len) : 0; k <= last; k++)
				foreach (var e in clip.events)
				{
					float t = k * len + e.time;
					if (t < from || t >= to)
						continue;
					gameObject.SendMessage(e.functionName);
					if (_plays != plays)
						return;
				}
		}
	}
}

namespace UnityEngine.Rendering.Universal
{
	public class Light2D : Behaviour
	{
		public Color color = Color.white;
		public float pointLightInnerRadius, pointLightOuterRadius = 1f;
	}
}

namespace UnityEngine.Tilemaps
{
	public class TileBase : Object
	{
	}

	// A rectangular grid from the object's position; the host fills it with SetTile.
	public class Tilemap : Behaviour
	{
		readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();
		public Vector3 cellSize = new Vector3(1f, 1f, 0f);

		public void SetTile(Vector3Int position, TileBase tile)
		{
			if (tile == null)
				_tiles.Remove(position);
			else
				_tiles[position] = tile;
		}

		public bool HasTile(Vector3Int position) => _tiles.ContainsKey(position);

		public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x * cellSize.x, cell.y * cellSize.y, cell.z * cellSize.z);

		public BoundsInt cellBounds
		{
			get
			{
				if (_tiles.Count == 0)
					return new BoundsInt(new Vector3Int(0, 0, 0), new Vector3Int(0, 0, 0));
				var min = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
				var max = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
				foreach (var p in _tiles.Keys)
				{
					min = new Vector3Int(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
					max = new Vector3Int(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
				}
				return new BoundsInt(min, new Vector3Int(max.x - min.x + 1, max.y - min.y + 1, max.z - min.z + 1));
			}
		}
	}
}
