// Stands in for NGUI 3.x: Localization. Reads the TextAsset "Localization" from Resources: a CSV table
// whose first row is `KEY,<language>,<language>...` and whose other rows are a key and its texts.
// Fields may be quoted ("" is a quote; a quoted field may hold commas and line breaks) and `\n` in a
// text is a line break, as NGUI's CSV reader allows.
// `language` selects a column (and is kept in PlayerPrefs "Language", as NGUI does); a language the
// table lacks shows the first language's column. Get falls back to the first language when the text is
// empty, then to the key itself.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

static public class Localization
{
	static string[] mLanguages;
	static Dictionary<string, string[]> mDictionary;
	static string mLanguage;
	static int mLanguageIndex = 0;

	static public string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				Load();
				string saved = PlayerPrefs.GetString("Language");
				mLanguage = string.IsNullOrEmpty(saved) && mLanguages.Length > 0 ? mLanguages[0] : saved;
				Select(mLanguage);
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			Load();
			mLanguage = value;
			Select(value);
			UILocalize.LocalizeAll();
		}
	}

	static public string Get (string key)
	{
		string lang = language;
		string[] vals;
		if (key == null || !mDictionary.TryGetValue(key, out vals)) return key;
		if (mLanguageIndex < vals.Length && !string.IsNullOrEmpty(vals[mLanguageIndex])) return vals[mLanguageIndex];
		if (vals.Length > 0 && !string.IsNullOrEmpty(vals[0])) return vals[0];
		return key;
	}

	static void Select (string lang)
	{
		int index = Array.IndexOf(mLanguages, lang);
		if (index >= 0) PlayerPrefs.SetString("Language", lang);
		mLanguageIndex = index >= 0 ? index : 0;
	}

	static void Load ()
	{
		if (mDictionary != null) return;
		mLanguages = new string[0];
		mDictionary = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset == null) return;

		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0) return;
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			string[] vals = new string[mLanguages.Length];
			for (int i = 0; i < vals.Length; ++i) vals[i] = i + 1 < row.Count ? row[i + 1] : "";
			mDictionary[row[0]] = vals;
		}
	}

	// Splits the text into rows of fields; blank lines are skipped.
	static List<List<string>> ReadCSV (string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool fieldStarted = false;

		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
					else quoted = false;
				}
				else if (c != '\r') field.Append(c);
			}
			else if (c == '"' && field.Length == 0) { quoted = true; fieldStarted = true; }
			else if (c == ',') { row.Add(Unescape(field)); field.Clear(); fieldStarted = true; }
			else if (c == '\n')
			{
				if (fieldStarted || field.Length > 0) { row.Add(Unescape(field)); rows.Add(row); }
				row = new List<string>();
				field.Clear();
				fieldStarted = false;
			}
			else if (c != '\r') { field.Append(c); fieldStarted = true; }
		}
		if (fieldStarted || field.Length > 0) { row.Add(Unescape(field)); rows.Add(row); }
		return rows;
	}

	static string Unescape (StringBuilder field) { return field.ToString().Replace("\\n", "\n"); }
}
