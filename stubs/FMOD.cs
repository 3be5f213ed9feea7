// Stand-in for FMOD Studio and its Unity integration (FMOD.Studio, FMODUnity): a sound device whose buses keep their volume and whose event instances keep their playing state and parameters; what plays is printed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	public struct Bus
	{
		internal string path;

		public void setVolume(float volume)
		{
			if (path != null)
				FMODUnity.RuntimeManager.Volumes[path] = volume;
		}

		public void getVolume(out float volume)
		{
			volume = FMODUnity.RuntimeManager.VolumeOf(path);
		}
	}

	internal class EventState
	{
		public string path;
		public bool playing;
		public bool released;
		public Dictionary<string, string> parameters = new Dictionary<string, string>();
	}

	// A handle, as in FMOD: copies share one instance; a default (never created) handle does nothing.
	public struct EventInstance
	{
		internal EventState state;

		public void start()
		{
			if (state == null || state.released)
				return;
			state.playing = true;
			var labels = "";
			foreach (var p in state.parameters)
				labels += $" {p.Key}={p.Value}";
			FMODUnity.RuntimeManager.Print("start", state.path, labels);
		}

		public void stop(STOP_MODE mode)
		{
			if (state == null || !state.playing)
				return;
			state.playing = false;
			FMODUnity.RuntimeManager.Print("stop", state.path, "");
		}

		// Frees the instance once it has stopped; the handle then does nothing.
		public void release()
		{
			if (state != null)
				state.released = true;
		}

		public void setParameterByNameWithLabel(string name, string label)
		{
			if (state == null || (state.parameters.TryGetValue(name, out var old) && old == label))
				return;
			state.parameters[name] = label;
			if (state.playing)
				global::System.Console.WriteLine($"[sound] {state.path} {name} = {label}");
		}
	}

	// Global parameters (heard by whatever is playing).
	public struct System
	{
		public void setParameterByNameWithLabel(string name, string label)
		{
			var globals = FMODUnity.RuntimeManager.Globals;
			if (globals.TryGetValue(name, out var old) && old == label)
				return;
			globals[name] = label;
			global::System.Console.WriteLine($"[sound] {name} = {label}");
		}
	}
}

namespace FMODUnity
{
	using FMOD.Studio;

	public static class RuntimeManager
	{
		internal static readonly Dictionary<string, float> Volumes = new Dictionary<string, float>();
		internal static readonly Dictionary<string, string> Globals = new Dictionary<string, string>();

		static RuntimeManager()
		{
			GameLoop.OnClear += () =>
			{
				Volumes.Clear();
				Globals.Clear();
			};
		}

		public static FMOD.Studio.System StudioSystem => default;

		public static void PlayOneShot(string path, Vector3 position = default)
		{
			Print("one-shot", path, "");
		}

		public static EventInstance CreateInstance(string path)
		{
			return new EventInstance { state = new EventState { path = path } };
		}

		public static Bus GetBus(string path)
		{
			return new Bus { path = path };
		}

		internal static float VolumeOf(string bus)
		{
			return bus != null && Volumes.TryGetValue(bus, out var v) ? v : 1f;
		}

		// The game's buses are bus:/Music, bus:/SFX/UI and bus:/SFX/An; events are picked by path.
		static string BusOf(string path)
		{
			if (path.StartsWith("event:/Music/"))
				return "bus:/Music";
			return path.StartsWith("event:/UI_") ? "bus:/SFX/UI" : "bus:/SFX/An";
		}

		internal static void Print(string what, string path, string extra)
		{
			var bus = BusOf(path);
			var volume = VolumeOf(bus).ToString("0.00", CultureInfo.InvariantCulture);
			global::System.Console.WriteLine($"[sound] {what} {path}{extra} ({bus} volume {volume})");
		}
	}
}
