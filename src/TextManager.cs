using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Translates the game's French texts from a gettext catalog, Resources/Languages/{locale}. A text
/// missing from the catalog, or a locale without a catalog, shows the French text.
/// </summary>
public static class TextManager {

	private static Dictionary<string, string> translations = new Dictionary<string, string>();
	private static bool isLanguageLoaded = false;

	/// <summary>
	/// The first call loads the player's language.
	/// </summary>
	public static string _GetText(string text, string context) {
		if (!isLanguageLoaded) {
			Languages.LoadLanguageToDisplay();
		}

		string translation;
		if (text != null && translations.TryGetValue(GetKey(context, text), out translation)) {
			return translation;
		}
		return text;
	}

	public static string _GetTextWithParams(string text, string context, params object[] args) {
		return string.Format(_GetText(text, context), args);
	}

	public static void LoadLanguage(string locale) {
		translations = new Dictionary<string, string>();
		isLanguageLoaded = true;

		TextAsset catalog = Resources.Load("Languages/" + locale) as TextAsset;
		if (catalog == null) {
			Debug.Log("No translations for " + locale);
			return;
		}

		ParseCatalog(catalog.text);
	}

	/// <summary>
	/// Reads the msgctxt, msgid and msgstr of each entry; comments, plural forms and untranslated
	/// entries are skipped.
	/// </summary>
	private static void ParseCatalog(string catalog) {
		string context = null;
		string id = null;
		string str = null;
		string field = null;

		foreach (string rawLine in catalog.Split('\n')) {
			string line = rawLine.Trim();

			// An entry starts at its msgctxt, or at its msgid when it has no context.
			if (line.StartsWith("msgctxt ") || (line.StartsWith("msgid ") && field != "msgctxt")) {
				AddTranslation(context, id, str);
				context = null;
				id = null;
				str = null;
			}

			if (line.StartsWith("msgctxt ")) {
				field = "msgctxt";
				context = Unquote(line.Substring(8));
			} else if (line.StartsWith("msgid ")) {
				field = "msgid";
				id = Unquote(line.Substring(6));
			} else if (line.StartsWith("msgstr ")) {
				field = "msgstr";
				str = Unquote(line.Substring(7));
			} else if (line.StartsWith("\"")) {
				// Continuation of the field above
				if (field == "msgctxt") {
					context += Unquote(line);
				} else if (field == "msgid") {
					id += Unquote(line);
				} else if (field == "msgstr") {
					str += Unquote(line);
				}
			} else if (line.StartsWith("msg")) {
				field = null;
			}
		}
		AddTranslation(context, id, str);
	}

	private static void AddTranslation(string context, string id, string str) {
		if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(str)) {
			translations[GetKey(context, id)] = str;
		}
	}

	private static string GetKey(string context, string text) {
		return context + "\u0004" + text;
	}

	private static string Unquote(string quoted) {
		quoted = quoted.Trim();
		if (quoted.Length < 2 || quoted[0] != '"' || quoted[quoted.Length - 1] != '"') {
			return string.Empty;
		}

		var sb = new StringBuilder();
		for (int i = 1; i < quoted.Length - 1; i++) {
			char c = quoted[i];
			if (c == '\\' && i + 1 < quoted.Length - 1) {
				i++;
				c = quoted[i];
				if (c == 'n') {
					c = '\n';
				} else if (c == 't') {
					c = '\t';
				}
			}
			sb.Append(c);
		}
		return sb.ToString();
	}
}
