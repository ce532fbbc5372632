// Stand-in for Unity's PlayerPrefs: int and float values by key, read lazily from the text file "playerprefs.txt"
// in Application.persistentDataPath (one "type<TAB>key<TAB>value" line each) and written back by Save().
// A Get with a missing key, or a key of another type, returns the default, as in Unity.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3) continue;
							string key = Unescape(parts[1]);
							if (parts[0] == "i") s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
							else if (parts[0] == "f") s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
						}
					}
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type, value;
				if (pair.Value is int) { type = "i"; value = ((int)pair.Value).ToString(CultureInfo.InvariantCulture); }
				else { type = "f"; value = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture); }
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString());
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					b.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}

		// Forgets the values read so far; the next use reads the file again.
		internal static void ResetState()
		{
			s_Values = null;
		}
	}
}
