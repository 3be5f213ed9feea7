// Stand-in for SimpleLocalization's LocalizationManager: reads Localization.csv (a Key column, then one column per language) from beside the game's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.SimpleLocalization.Scripts
{
	public static class LocalizationManager
	{
		static Dictionary<string, Dictionary<string, string>> _dictionary;
		static string _language = "English";

		public static event Action OnLocalizationChanged;

		static LocalizationManager()
		{
			GameLoop.OnClear += () =>
			{
				_language = "English";
				OnLocalizationChanged = null;
			};
		}

		public static string Language
		{
			get => _language;
			set
			{
				_language = value;
				OnLocalizationChanged?.Invoke();
			}
		}

		public static void Read()
		{
			if (_dictionary != null)
				return;
			var rows = ParseCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.csv")));
			var dictionary = new Dictionary<string, Dictionary<string, string>>();
			for (int c = 1; c < rows[0].Count; c++)
			{
				var words = dictionary[rows[0][c]] = new Dictionary<string, string>();
				for (int r = 1; r < rows.Count; r++)
				{
					if (rows[r][0] != "")
						words[rows[r][0]] = c < rows[r].Count ? rows[r][c] : "";
				}
			}
			_dictionary = dictionary;
		}

		// An unknown key or language is shown as the key itself (callers put the result straight into a label).
		public static string Localize(string key)
		{
			Read();
			if (key != null && _dictionary.TryGetValue(_language, out var words) && words.TryGetValue(key, out var text))
				return text;
			Debug.LogWarning($"Localization: no '{key}' for {_language}");
			return key;
		}

		static List<List<string>> ParseCsv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (quoted)
				{
					if (ch != '"')
						cell.Append(ch);
					else if (i + 1 < text.Length && text[i + 1] == '"')
						cell.Append(text[++i]);
					else
						quoted = false;
				}
				else if (ch == '"')
					quoted = true;
				else if (ch == ',' || ch == '\n')
				{
					row.Add(cell.ToString());
					cell.Clear();
					if (ch == '\n')
					{
						rows.Add(row);
						row = new List<string>();
					}
				}
				else if (ch != '\r')
					cell.Append(ch);
			}
			if (cell.Length > 0 || row.Count > 0)
			{
				row.Add(cell.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
