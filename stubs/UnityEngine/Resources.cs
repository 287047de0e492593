// Stand-in for Unity's Resources, TextAsset and PlayerPrefs (engine): resources are the files under
// Application.dataPath/Resources; PlayerPrefs live in a text file (PlayerPrefs.FilePath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resources.LoadAll reads the files of a folder under Application.dataPath/Resources into
	/// TextAssets, and PlayerPrefs holds a tab-separated text file in a dictionary that is read on
	/// first access and rewritten in full by Save.
	/// </summary>
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		// The files of Resources/<path>/ as TextAssets, sorted by name; name = file name without extension.
		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(dir))
				return new Object[0];
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
				.Select(f => (Object)new TextAsset { name = Path.GetFileNameWithoutExtension(f), bytes = File.ReadAllBytes(f) }).ToArray();
		}
	}

	// Lines "key<TAB>type<TAB>value" (type int or string; tabs, newlines and backslashes escaped).
	public static class PlayerPrefs
	{
		static string _filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
		static Dictionary<string, object> _values;

		// Setting it makes the next access read the new file.
		public static string FilePath
		{
			get { return _filePath; }
			set { _filePath = value; _values = null; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, object>();
					if (File.Exists(_filePath))
						foreach (string line in File.ReadAllLines(_filePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
								continue;
							string key = Unescape(parts[0]), value = Unescape(parts[2]);
							_values[key] = parts[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture) : (object)value;
						}
				}
				return _values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					sb.Append(s[i]);
			return sb.ToString();
		}

		public static void Save()
		{
			var lines = Values.Select(p => Escape(p.Key) + "\t" + (p.Value is int ? "int" : "string") + "\t"
				+ Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
			string dir = Path.GetDirectoryName(Path.GetFullPath(_filePath));
			Directory.CreateDirectory(dir);
			File.WriteAllLines(_filePath, lines);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each set writes the whole file at once, unlike Unity, which keeps changes in memory
			// until Save or quit.
			Save();
		}

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}
}
