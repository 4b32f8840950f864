// Stand-in for Unity 4's Time, Application, Resources, TextAsset, Debug, Screen, SleepTimeout, CrashReport,
// PlayerPrefs and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float levelStart;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// Always equal to frameCount here, whereas Unity counts only the frames it actually
		/// rendered.
		/// </summary>
		public static int renderedFrameCount { get { return frameCount; } }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		/// <summary>
		/// Returns the raw deltaTime, whereas Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
		internal static void LevelLoaded() { levelStart = time; }
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; levelStart = 0; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		/// <summary>Where the game keeps its files; the host sets it from its settings.</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The last address OpenURL was asked for: there is no browser here.</summary>
		public static string lastOpenedURL;
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only logs the call; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		/// <summary>
		/// The UTF-8 encoding of the text, not the raw bytes of the asset file that Unity gives.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	public static class Resources
	{
		/// <summary>The folder that holds src/Resources as copied beside the build.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly string[] extensions = { ".txt", ".json", ".bytes", ".xml", ".csv", "" };

		internal static string ReadText(string path)
		{
			foreach (string ext in extensions) {
				string f = Path.Combine(root, path + ext);
				if (File.Exists(f)) return File.ReadAllText(f);
			}
			return null;
		}
		public static Object Load(string path) { return Engine.Load(path, null); }
		public static Object Load(string path, Type type) { return Engine.Load(path, type); }
		public static T Load<T>(string path) where T : Object { return Engine.Load(path, typeof(T)) as T; }
		/// <summary>
		/// Frees nothing and returns a new operation, whereas Unity unloads the assets that are no
		/// longer used.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset) { }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is dropped; Unity uses it to highlight that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static float dpi = 326f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>Crash reports of the last run of the player: none here, since nothing crashes a run of this stand-in.</summary>
	public sealed class CrashReport
	{
		static readonly List<CrashReport> all = new List<CrashReport>();
		public string text;
		public DateTime time;
		public static CrashReport[] reports { get { return all.ToArray(); } }
		public static CrashReport lastReport { get { return all.Count == 0 ? null : all[all.Count - 1]; } }
		public void Remove() { all.Remove(this); }
		public static void RemoveAll() { all.Clear(); }
	}

	/// <summary>PlayerPrefs kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath)) {
							int i = line.IndexOf('\t');
							if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
						}
				}
				return values;
			}
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string def = "") { string v; return Values.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key, int def = 0) { int v; return int.TryParse(GetString(key, null), out v) ? v : def; }
		public static float GetFloat(string key, float def = 0f) { float v; return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : def; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values) lines.Add(Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value));
			File.WriteAllLines(FilePath, lines);
		}
		/// <summary>Forgets what was read, so the next read comes from the file (a new start of the player).</summary>
		public static void Reload() { values = null; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// min and max are discarded, whereas Unity's RangeAttribute keeps them as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	/// <summary>Marks a method that Photon's RPC calls may reach (Unity 4 kept it in UnityEngine).</summary>
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
}
