// Stand-in for 2D Toolkit's tk2dUITextInput: a text field that holds the text it was given (typed or set by code).
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	/// <summary>The most characters the field takes; 0 for no limit.</summary>
	public int maxCharacterLength;
	[SerializeField] string text = "";

	/// <summary>The text in the field; never null, cut to maxCharacterLength when that is set.</summary>
	public string Text {
		get { return text; }
		set {
			text = value ?? "";
			if (maxCharacterLength > 0 && text.Length > maxCharacterLength) text = text.Substring(0, maxCharacterLength);
		}
	}
}
