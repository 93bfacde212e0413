// Stand-in for Unity's PlayerPrefs: int, float and string values by key, kept in a file in the data folder
// (PlayerPrefs.txt, one "kind<TAB>key<TAB>value" line each), read on first use and written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(StandInPlayer.dataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) Load();
				return s_Values;
			}
		}

		internal static void Reload() { s_Values = null; }

		static void Load()
		{
			s_Values = new Dictionary<string, object>();
			string file = FilePath;
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), value = Unescape(p[2]);
				if (p[0] == "i") { int i; if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i; }
				else if (p[0] == "f") { float f; if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f; }
				else if (p[0] == "s") s_Values[key] = value;
			}
		}

		public static void Save()
		{
			if (s_Values == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_Values)
			{
				string kind = kv.Value is int ? "i" : (kv.Value is float ? "f" : "s");
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			try
			{
				Directory.CreateDirectory(StandInPlayer.dataPath);
				File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
			}
			catch (IOException e) { Debug.LogException(e); }
			catch (UnauthorizedAccessException e) { Debug.LogException(e); }
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		// A key holding another kind of value answers the default, as in Unity.
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		/// <summary>
		/// Unity's PlayerPrefs also has DeleteKey to remove a single key; here only DeleteAll
		/// removes keys.
		/// </summary>
		public static void DeleteAll() { Values.Clear(); }
	}
}
