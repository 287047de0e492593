/*
 * String table of the game's language. The table is the text file Resources/Strings/<language>.txt under
 * Application.dataPath (English.txt when there is none for the language): one "Key=Text" a line, Key being
 * the name of a T value, "\n" in a text a line break; empty lines and lines starting with # are skipped.
 * Get returns the key's name for a key the table lacks, so it never returns null.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrozenFramework.Localization
{
	public static class Strings<T> where T : struct
	{
		private static Dictionary<string, string> _texts;

		public static SystemLanguage? MyLanguage
		{
			get { return Application.systemLanguage; }
		}

		public static string Get(T key)
		{
			if (_texts == null)
				_texts = Load();

			string text;
			if (_texts.TryGetValue(key.ToString(), out text))
				return text;
			return key.ToString();
		}

		private static Dictionary<string, string> Load()
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();

			string folder = Path.Combine(Application.dataPath, "Resources", "Strings");
			string path = Path.Combine(folder, MyLanguage + ".txt");
			if (!File.Exists(path))
				path = Path.Combine(folder, "English.txt");
			if (!File.Exists(path))
				return texts;

			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Length == 0 || line[0] == '#')
					continue;
				int equals = line.IndexOf('=');
				if (equals <= 0)
					continue;
				texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
			}
			return texts;
		}
	}
}
