/*
 * Holds a static table of translated strings read from gettext-style msgid/msgstr lines in a
 * Resources text asset under Languages/. The first GetText call creates the singleton object,
 * which loads the language saved in PlayerPrefs, or "en" if none is saved. LoadLanguage can
 * replace the table at any time and saves the chosen name.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.IO;
public class TextManager : MonoBehaviour {
	static Hashtable textTable;
	
	public static string loadedLang;

	private TextManager(){}
	
	private static TextManager instance = null;
	
	private static TextManager Instance { 
		get { 
			if (instance == null) { 
				GameObject go = new GameObject("Default TextManager"); 
				instance = (TextManager)go.AddComponent(typeof(TextManager)); 
				LoadLanguage(PlayerPrefs.GetString("loadedLanguage","en")); 
			} 
			return instance; 
		}  
	} 
  	
	public static TextManager GetInstance() { 
		return Instance; 
	}
	
	/// <summary>
	/// Keeps the lazily created object across scene loads, so the singleton is not rebuilt.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public static bool LoadLanguage ( string filename ) 
	{
		loadedLang = filename;
		
		if ( filename == null ) {
			Debug.Log("[TextManager] loading default language.");
			textTable = null;
			return false;
		}
		
		string path = "Languages/" + filename;
		TextAsset langFile = (TextAsset)Resources.Load( path, typeof(TextAsset));
		if (langFile == null) {
			Debug.LogError ("[TextManager] " + path + " file not found.");
			return false; 
		}
		if (textTable == null) {
			textTable = new Hashtable();
		}
		textTable.Clear();
		StringReader reader = new StringReader ( langFile.text );
		string msgid = null;
		string msgstr = null;

		string line;
		while (( line = reader.ReadLine() ) != null) {
			if (line.StartsWith ("msgid \"")) {
				// The substring drops the 'msgid "' prefix and the final quote, so msgid "Hello"
				// yields Hello.
				msgid = line.Substring(7, line.Length-8);
			}
			else
			if (line.StartsWith ("msgstr \"")) {
				msgstr = line.Substring(8, line.Length-9);
			}
			else
			if (msgid != null && msgstr != null) {
				textTable.Add(msgid, msgstr);
				msgstr = null;
				msgid = null;
				continue;
			}
		}
		if (msgid != null && msgstr != null) {
			textTable.Add(msgid, msgstr);
		}
		reader.Close();
		PlayerPrefs.SetString("loadedLanguage", filename);
		return true;
	}
	
	public static string GetText ( string key ) 
	{
		TextManager.GetInstance();
		
		if (key == null) return "";
		
		string entry = null;
		
		if (textTable != null && textTable.ContainsKey(key)) {
			{
				entry = (string)textTable[key];
				if (entry.Length > 0) key = entry;
			}
		}
		if (entry == null) entry = string.Empty;
		
		// A null, missing or empty entry returns an empty string, not the key. Each '$' in an
		// entry marks a line break, so "A$B" returns "A\nB\n", while an entry without '$' comes
		// back unchanged.
		key = null;
		string[] lines = entry.Split ("$"[0]);
		foreach (string s in lines) {
			if (lines.Length > 1) key = key + s + "\n"; else key = s;
		}
		
		return key;
	}
}
