// Stand-in for Steamworks.NET (Steamworks): a signed-in user whose achievements are kept in achievements.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return true;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}

	// Knows every name it is given; enumerates only the achievements set so far (stored and read back).
	public static class SteamUserStats
	{
		static List<string> _achieved;

		static SteamUserStats()
		{
			GameLoop.OnClear += () => _achieved = null;
		}

		static string FilePath => Path.Combine(Application.persistentDataPath, "achievements.txt");

		static List<string> Achieved => _achieved ??= File.Exists(FilePath) ? new List<string>(File.ReadAllLines(FilePath)) : new List<string>();

		public static bool SetAchievement(string name)
		{
			if (!Achieved.Contains(name))
				Achieved.Add(name);
			return true;
		}

		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = Achieved.Contains(name);
			return true;
		}

		public static uint GetNumAchievements()
		{
			return (uint)Achieved.Count;
		}

		public static string GetAchievementName(uint index)
		{
			return index < Achieved.Count ? Achieved[(int)index] : "";
		}

		public static bool StoreStats()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, Achieved);
			return true;
		}
	}
}
