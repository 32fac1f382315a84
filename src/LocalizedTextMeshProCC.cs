using UnityEngine;
using TMPro;

using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Polyglot;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMeshProCC : MonoBehaviour,ILocalize
{
	private TextMeshProUGUI mTextMeshProUGUI;
	// The text as authored, with its keys, so each localization translates the keys again.
	private string mKeysText;

	public void OnLocalize()
    {
        // Looked up lazily because OnLocalize can be raised before anything else has cached the
        // component.
        if (!mTextMeshProUGUI)
        {
			mTextMeshProUGUI = GetComponent<TextMeshProUGUI>();
			mKeysText = mTextMeshProUGUI.text;
        }

		mTextMeshProUGUI.SetText(process(mKeysText));
    }

	void Start()
	{
		Localization.Instance.AddOnLocalizeEvent(this);
	}

	public static string process(string text)
	{
		StringBuilder sb = new StringBuilder(text);
		StringBuilder sbMatch = new StringBuilder();

		// Each bracketed token is looked up as a localization key and replaced by its translation.
		foreach (Match match in Regex.Matches(text,"\\[.*?\\]"))
		{
			sbMatch.Append(match.ToString()).Replace("[", string.Empty).Replace("]", string.Empty);
			sb.Replace(match.ToString(), Polyglot.Localization.Get(sbMatch.ToString()));
			// Clears the key buffer so the next match starts empty instead of appending to this
			// key.
			sbMatch.Remove(0, sbMatch.Length);
		}
		// The "[NEWLINE] " form with its trailing space is replaced first, so the space is dropped
		// along with the token.
		return sb.Replace("[NEWLINE] ", Environment.NewLine).Replace("[NEWLINE]", Environment.NewLine).ToString();
	}
}
