// The host's console: the touchscreen and the screen of the device, as typed lines.
//   press NAME   click the tk2dButton on the active object named NAME
//   tap X Y      touch the screen at pixel X, Y (a touch that begins and ends there)
//   wait S       run S seconds of frames
//   look         print the active panels, their texts and buttons
//   quit         stop
using System;
using System.Collections.Generic;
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
				case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture), Step); break;
				case "look": output.Write(Look()); break;
				case "press": output.WriteLine(Press(arg) ? "pressed " + arg : "no button " + arg); break;
				case "tap":
					string[] xy = arg.Split(' ');
					Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					break;
				default: output.WriteLine("unknown command: " + parts[0]); break;
			}
			return true;
		}

		public static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began, tapCount = 1 });
			Input.SetMouse(p, true);
			Engine.Step(Step);
			Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Ended, tapCount = 1 });
			Input.SetMouse(p, false);
			Engine.Step(Step);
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

		/// <summary>What the screen shows: each active object tree with its texts and buttons.</summary>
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
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.Text)) lines.Add(t.name + ": \"" + text.PlainText.Replace("\n", " / ") + "\"");
			tk2dButton button = t.GetComponent<tk2dButton>();
			if (button != null && button.enabled) lines.Add("button " + t.name);
			foreach (Transform c in t) Describe(c, lines);
		}
	}
}
