// Locale files: one JSON object, key -> text, UTF-8, named after the locale: "EN.json".
//   {"popup.poor_connection": "Poor connection...", "dialog.wifi_check": "Download %{data_size} MB?"}
// A parameter of T(key, params) is written %{name} in the text.
// - Built-in strings (start-up, login, loading): Resources "locale/<LOCALE>" (data/Resources/locale/EN.json).
// - Operation strings (the rest): the LOCALE pack of the file mirror, file "<LOCALE>.json" (data/locale/EN.json).
// T of a key that no file holds gives the key itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using proto_structs;
using UnityEngine;

public static class DI18n
{
	public const string RESOURCE_FOLDER = "locale";
	public const string FILE_EXTENSION = ".json";

	private static Dictionary<string, string> m_strings = new Dictionary<string, string>();
	private static Locale m_locale = Locale.EN;

	public static Locale CurrentLocale { get { return m_locale; } }

	public static void Clear()
	{
		m_strings.Clear();
	}

	/// <summary>
	/// Adds the built-in strings of the locale (text, when given, in place of the file under Resources), then
	/// the operation strings of that locale if the mirror already holds them.
	/// </summary>
	public static void Load(Locale locale, string text = null)
	{
		m_locale = locale;
		if (text == null)
		{
			TextAsset asset = Resources.Load<TextAsset>(RESOURCE_FOLDER + "/" + locale.ToString());
			if (asset == null)
			{
				Debug.LogError("DI18n: no built-in strings for locale " + locale);
				return;
			}
			text = asset.text;
		}
		Merge(text);
		if (App.FileMirror != null && App.FileMirror.IsMirrorFileExist(OperationFileName(locale)))
			LoadOperationLocale();
	}

	/// <summary>
	/// Adds the strings of the current locale that the LOCALE pack brought down.
	/// </summary>
	public static void LoadOperationLocale()
	{
		string name = OperationFileName(m_locale);
		if (App.FileMirror == null || !App.FileMirror.IsMirrorFileExist(name))
		{
			Debug.LogError("DI18n: no operation strings " + name);
			return;
		}
		Merge(App.FileMirror.ReadMirrorFileAsText(name));
	}

	public static string OperationFileName(Locale locale)
	{
		return locale.ToString() + FILE_EXTENSION;
	}

	private static void Merge(string json)
	{
		var strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
		if (strings == null)
			return;
		foreach (var pair in strings)
			m_strings[pair.Key] = pair.Value;
	}

	public static bool Lookup(string key, out string text)
	{
		if (key != null && m_strings.TryGetValue(key, out text))
			return true;
		text = null;
		return false;
	}

	public static string T(string key)
	{
		string text;
		return Lookup(key, out text) ? text : key;
	}

	/// <summary>
	/// The text of key with each %{name} replaced by the value of name in param.
	/// </summary>
	public static string T(string key, IDictionary param)
	{
		string text = T(key);
		if (param == null || text == null)
			return text;
		foreach (DictionaryEntry entry in param)
		{
			string value = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
			text = text.Replace("%{" + entry.Key + "}", value);
		}
		return text;
	}
}
