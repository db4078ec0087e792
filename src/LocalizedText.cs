/*
 * Fills the sibling UI Text in Start. Either it shows the localized value for key, or, when
 * replaceKeys has entries, it treats the Text's existing string as a format whose {0}, {1}… take
 * the localized values of replaceKeys in order. LocalizationManager.instance must already exist by
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
	public string key;

	public string[] replaceKeys;

	void Start () {
		Text text = GetComponent<Text> ();
		if (replaceKeys.Length == 0) {
			text.text = LocalizationManager.instance.GetLocalizedValue (this.key);
		} else {
			text.text = string.Format( text.text, replaceKeys.Select ( key => LocalizationManager.instance.GetLocalizedValue(key) ).ToArray());
		}
	}
}
