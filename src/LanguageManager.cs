/*
 * SetTexts writes each listed UI Text the word at CurLanguage and saves that index under
 * "language" when asked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour
{
	public static LanguageManager instance;

	// 0 English, 1 Turkish, 2 Russian, 3 German
	[HideInInspector]
	public int CurLanguage = 0;

	public List<TranslatedText> Texts = new List<TranslatedText>();
	[System.Serializable ()]
	public class TranslatedText
	{
		public Text text;
		public string[] words = new string[4];
	}

	void Awake()
	{
		instance = this;
	}

	public void SetTexts(bool _save)
	{
		foreach (TranslatedText _t in Texts)
		{
			// Each words array needs an entry at CurLanguage. An index outside the array, or a
			// null text, throws.
			_t.text.text = _t.words[CurLanguage];
		}

		if (_save)
		{
			ZPlayerPrefs.SetInt("language", CurLanguage);
		}
	}
}
