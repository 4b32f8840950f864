// The host's console: the touchscreen and the screen of the device, as typed lines.
//   press NAME   click the tk2dButton on the active object named NAME
//   tap X Y      touch the screen at pixel X, Y (a touch that begins and ends there)
//   type PATH TEXT  fill the tk2dUITextInput on the active object PATH with TEXT, as the device keyboard does
//   hold NAME S  a finger held S seconds on the tk2dButton on the active object named NAME (on the button itself, as press), lifted there
//   drag X1 Y1 X2 Y2  a touch that begins at X1 Y1, moves to X2 Y2 over a few frames and ends there
//   wait S       run S seconds of frames while S seconds of the clock pass (the game's timers read the clock)
//   look         print the active panels, their texts, inputs, buttons and emoticons
//   quit         stop
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	public class HostConsole
	{
		public const float Step = 1f / 30f;
		readonly TextWriter output;

		public HostConsole(TextWriter output) { this.output = output; }

		/// <summary>Runs one command; false when it was quit.</summary>
		public bool Execute(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return true;
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0]) {
				case "quit": return false;
				case "wait": Paced(Number(arg)); break;
				case "look": output.Write(Look()); break;
				case "press": output.WriteLine(Press(arg) ? "pressed " + arg : "no button " + arg); break;
				case "tap":
					string[] xy = arg.Split(' ');
					Tap(Number(xy[0]), Number(xy[1]));
					break;
				case "type":
					string[] pathText = arg.Split(new[] { ' ' }, 2);
					output.WriteLine(Type(pathText[0], pathText.Length > 1 ? pathText[1] : "") ? "typed " + pathText[0] : "no input " + pathText[0]);
					break;
				case "hold":
					string[] nameSeconds = arg.Split(' ');
					output.WriteLine(Hold(nameSeconds[0], Number(nameSeconds[1])) ? "held " + nameSeconds[0] : "no button " + nameSeconds[0]);
					break;
				case "drag":
					string[] p = arg.Split(' ');
					Drag(new Vector2(Number(p[0]), Number(p[1])), new Vector2(Number(p[2]), Number(p[3])));
					break;
				default: output.WriteLine("unknown command: " + parts[0]); break;
			}
			return true;
		}

		public static void Tap(float x, float y)
		{
			Finger(new Vector2(x, y), Vector2.zero, TouchPhase.Began);
			Finger(new Vector2(x, y), Vector2.zero, TouchPhase.Ended);
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>Runs frames for that many seconds, each one no sooner than the clock reaches it.</summary>
		public static void Paced(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (int frame = 1; frame * Step < seconds + 1e-4f; frame++) {
				Engine.Step(Step);
				int ahead = (int)(frame * Step * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0) System.Threading.Thread.Sleep(ahead);
			}
		}

		/// <summary>A finger's touch (and the mouse) at a point in this phase, for one frame.</summary>
		static void Finger(Vector2 p, Vector2 delta, TouchPhase phase)
		{
			Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = delta, deltaTime = Step, phase = phase, tapCount = 1 });
			Input.SetMouse(p, phase != TouchPhase.Ended);
			Engine.Step(Step);
		}

		/// <summary>Sets the text of the input on the active object found by that name or path, as the keyboard does.</summary>
		public static bool Type(string path, string text)
		{
			GameObject go = GameObject.Find(path);
			tk2dUITextInput input = go == null ? null : go.GetComponent<tk2dUITextInput>();
			if (input == null) return false;
			input.Text = text;
			Engine.Step(Step);
			return true;
		}

		/// <summary>A finger held that many seconds on the named button and lifted there (on the button itself, as press is).</summary>
		public static bool Hold(string name, float seconds)
		{
			GameObject go = GameObject.Find(name);
			tk2dButton button = go == null ? null : go.GetComponent<tk2dButton>();
			if (button == null || !button.Hold()) return false;
			Paced(seconds);
			button.Release();
			Engine.Step(Step);
			return true;
		}

		/// <summary>A touch that begins at one point, moves to the other over a few frames and ends there.</summary>
		public static void Drag(Vector2 from, Vector2 to)
		{
			const int moves = 6;
			Finger(from, Vector2.zero, TouchPhase.Began);
			for (int i = 1; i <= moves; i++) Finger(Vector2.Lerp(from, to, (float)i / moves), (to - from) / moves, TouchPhase.Moved);
			Finger(to, Vector2.zero, TouchPhase.Ended);
		}

		public static bool Press(string name)
		{
			GameObject go = GameObject.Find(name);
			tk2dButton button = go == null ? null : go.GetComponent<tk2dButton>();
			if (button == null) return false;
			button.Press();
			Engine.Step(Step);
			return true;
		}

		/// <summary>What the screen shows: each active object tree with its texts, inputs, buttons and emoticons.</summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Application.loadedLevelName);
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
				if (root.transform.parent != null) continue;
				List<string> lines = new List<string>();
				Describe(root.transform, lines);
				if (lines.Count == 0) continue;
				sb.AppendLine("[" + root.name + "]");
				foreach (string l in lines) sb.AppendLine("  " + l);
			}
			return sb.ToString();
		}

		/// <summary>Whether an enabled camera shows this point (panels hide by moving off screen).</summary>
		static bool OnScreen(Vector3 p)
		{
			foreach (Camera c in Camera.allCameras) {
				Vector3 v = c.WorldToViewportPoint(p);
				if (v.x >= -0.05f && v.x <= 1.05f && v.y >= -0.05f && v.y <= 1.05f) return true;
			}
			return false;
		}

		static void Describe(Transform t, List<string> lines)
		{
			if (!t.gameObject.activeInHierarchy || !OnScreen(t.position)) return;
			SpriteText text = t.GetComponent<SpriteText>();
			if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.Text)) lines.Add(t.name + ": \"" + text.PlainText.Replace("\n", " / ") + "\"");
			tk2dUITextInput input = t.GetComponent<tk2dUITextInput>();
			if (input != null && input.enabled) lines.Add("input " + t.name + ": \"" + input.Text + "\"");
			tk2dButton button = t.GetComponent<tk2dButton>();
			if (button != null && button.enabled) lines.Add("button " + t.name);
			// An emoticon is a picture: the sprite named after the emoticon it shows.
			EmoticonScript emoticon = t.GetComponent<EmoticonScript>();
			if (emoticon != null && emoticon.emoticonSprite != null && emoticon.emoticonSprite.spriteName != "") lines.Add("emoticon " + emoticon.emoticonSprite.spriteName);
			foreach (Transform c in t) Describe(c, lines);
		}
	}
}
