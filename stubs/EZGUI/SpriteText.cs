// Stand-in for EZ GUI's SpriteText: a text label that holds its text, colour, font and character size, and measures
// the text as laid out (every character half as wide as it is high, lines wrapped at maxWidth); nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	/// <summary>A character's width as a part of its height (characterSize).</summary>
	public const float CharWidth = 0.5f;
	static readonly Regex colorTag = new Regex(@"\[#[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]");

	public string text = "";
	public Color color = Color.white;
	/// <summary>A character's height in world units.</summary>
	public float characterSize = 1f;
	/// <summary>Lines longer than this (in world units) wrap at a space; 0 for no wrapping.</summary>
	public float maxWidth;
	public TextAsset font;
	public Material fontMaterial;

	/// <summary>The text as it was set, colour tags such as [#FF0000] included.</summary>
	public string Text {
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color {
		get { return color; }
		set { color = value; }
	}

	public void SetColor(Color c) { color = c; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void SetFont(TextAsset newFont, Material newMaterial) { font = newFont; fontMaterial = newMaterial; }

	/// <summary>The text without its colour tags.</summary>
	public string PlainText { get { return colorTag.Replace(text ?? "", ""); } }

	/// <summary>The lines shown: the plain text split at line breaks and wrapped at maxWidth.</summary>
	public string[] DisplayLines {
		get {
			List<string> lines = new List<string>();
			float charWidth = characterSize * CharWidth;
			foreach (string line in PlainText.Split('\n')) {
				if (maxWidth <= 0f || charWidth <= 0f || line.Length * charWidth <= maxWidth) { lines.Add(line); continue; }
				string current = "";
				foreach (string word in line.Split(' ')) {
					string joined = current.Length == 0 ? word : current + " " + word;
					if (current.Length > 0 && joined.Length * charWidth > maxWidth) { lines.Add(current); current = word; }
					else current = joined;
				}
				lines.Add(current);
			}
			return lines.ToArray();
		}
	}

	/// <summary>The number of lines shown.</summary>
	public int GetDisplayLineCount() { return DisplayLines.Length; }

	/// <summary>The width in world units of the widest line shown.</summary>
	public float TotalWidth {
		get {
			int longest = 0;
			foreach (string line in DisplayLines) if (line.Length > longest) longest = line.Length;
			return longest * characterSize * CharWidth;
		}
	}
}
