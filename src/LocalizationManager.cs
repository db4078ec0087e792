/*
 * Keeps a single instance that survives scene loads and maps localization keys to display text.
 * LocalizationItem and LocalizationData give the JSON shape JsonUtility reads: an "items" array of
 * key/value objects. Awake loads the English table and then, for some system languages, a second
 * table over it. Keys missing from that second table keep their English text. Lookups of unknown
 * keys return a placeholder string, not an error.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[System.Serializable]
public class LocalizationItem {
	public string key;
	public string value;
}

[System.Serializable]
public class LocalizationData {
	public LocalizationItem[] items;
}

public class LocalizationManager : MonoBehaviour {
	public static LocalizationManager instance;
	
	private Dictionary<string, string> localizedText = new Dictionary<string, string>();
	private string missingTextString = "Localized text not found";
	
	void Awake () {
		// The first instance wins. A later duplicate destroys its own object and returns before
		// any text is loaded, so the tables are loaded once.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		
		// English is loaded first as the base that every language table overrides.
		LoadLocalizedText("localizedText_en");
		// Only cases that call LoadLocalizedText add a table. All the others, English and default
		// among them, keep the English text alone.
		switch (Application.systemLanguage) {
		case SystemLanguage.Afrikaans:
			break;
		case SystemLanguage.Arabic:
			break;
		case SystemLanguage.Basque:
			break;
		case SystemLanguage.Belarusian:
			break;
		case SystemLanguage.Bulgarian:
			break;
		case SystemLanguage.Catalan:
			break;
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
		case SystemLanguage.ChineseTraditional:
			LoadLocalizedText("localizedText_ch");
			break;
		case SystemLanguage.Czech:
			break;
		case SystemLanguage.Danish:
			break;
		case SystemLanguage.Dutch:
			LoadLocalizedText("localizedText_du");
			break;
		case SystemLanguage.English:
			break;
		case SystemLanguage.Estonian:
			break;
		case SystemLanguage.Faroese:
			break;
		case SystemLanguage.Finnish:
			break;
		case SystemLanguage.French:
			LoadLocalizedText("localizedText_fr");
			break;
		case SystemLanguage.German:
			LoadLocalizedText("localizedText_de");
			break;
		case SystemLanguage.Greek:
			break;
		case SystemLanguage.Hebrew:
			LoadLocalizedText("localizedText_he");
			break;
		case SystemLanguage.Hungarian:
			break;
		case SystemLanguage.Icelandic:
			break;
		case SystemLanguage.Indonesian:
			break;
		case SystemLanguage.Italian:
			LoadLocalizedText("localizedText_it");
			break;
		case SystemLanguage.Japanese:
			LoadLocalizedText("localizedText_jp");
			break;
		case SystemLanguage.Korean:
			LoadLocalizedText("localizedText_ko");
			break;
		case SystemLanguage.Latvian:
			break;
		case SystemLanguage.Lithuanian:
			break;
		case SystemLanguage.Norwegian:
			break;
		case SystemLanguage.Polish:
			break;
		case SystemLanguage.Portuguese:
			LoadLocalizedText("localizedText_po");
			break;
		case SystemLanguage.Romanian:
			break;
		case SystemLanguage.Russian:
			break;
		case SystemLanguage.SerboCroatian:
			break;
		case SystemLanguage.Slovak:
			break;
		case SystemLanguage.Slovenian:
			break;
		case SystemLanguage.Spanish:
			LoadLocalizedText("localizedText_es");
			break;
		case SystemLanguage.Swedish:
			LoadLocalizedText("localizedText_sv");
			break;
		case SystemLanguage.Thai:
			break;
		case SystemLanguage.Turkish:
			break;
		case SystemLanguage.Ukrainian:
			break;
		case SystemLanguage.Unknown:
			break;
		case SystemLanguage.Vietnamese:
			break;
		default:
			break;
		}
	}
	
	public void LoadLocalizedText (string fileName) { 
		// Loads by resource name without an extension. A missing asset only logs an error and
		// leaves the dictionary unchanged.
		TextAsset target = Resources.Load<TextAsset> (fileName);
		if (target != null) {
			LocalizationData localizationData = JsonUtility.FromJson<LocalizationData>(target.text);
			
			for (int i=0; i < localizationData.items.Length; i++) {
				// Replaces keys already present rather than calling Add, which would throw on a
				// duplicate. A key repeated within one file therefore ends with its last value.
				if(localizedText.ContainsKey(localizationData.items[i].key)) {
					localizedText[localizationData.items[i].key] = localizationData.items[i].value;
				} else {
					localizedText.Add (localizationData.items[i].key, localizationData.items[i].value);
				}
			}
			Debug.Log ("Data loaded, dictionary contains: " + localizedText.Count + " entries");
		} else {
			Debug.LogError ("Cannot find file!");
		}
	}
	
	
	public string GetLocalizedValue (string key) {
		// Unknown keys yield the placeholder text instead of throwing.
		string result = missingTextString;
		
		if(localizedText.ContainsKey(key)) {
			result = localizedText[key];
		}
		
		return result;
	}
}
