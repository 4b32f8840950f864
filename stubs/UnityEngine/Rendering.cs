// Stand-in for Unity 4's rendering and sound components: nothing is drawn or heard, but each holds and reports its
// state (Renderer, Material, Shader, Texture, Camera, ParticleSystem, TrailRenderer, AudioClip, AudioSource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Components keep settings and counters only: a Renderer copies its first shared material when
	/// material is first read, and an AudioSource plays from Play until Time.time passes the clip's
	/// length.
	/// </summary>
	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Any non-empty data returns true and leaves width and height unchanged; Unity resizes the
		/// texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, where Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;
		public int renderQueue = 2000;
		public Material() { colors["_Color"] = Color.white; }
		public Material(Shader shader) : this() { this.shader = shader; }
		public Material(Material source) : this()
		{
			name = source.name; shader = source.shader; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			foreach (KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color c) { colors[property] = c; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public bool HasProperty(string property) { return colors.ContainsKey(property) || floats.ContainsKey(property); }
		public void SetFloat(string property, float f) { floats[property] = f; }
		public float GetFloat(string property) { float f; return floats.TryGetValue(property, out f) ? f : 0f; }
	}

	public abstract class Renderer : Component
	{
		Material[] shared = { new Material() };
		bool ownsMaterial;
		public bool enabled = true;
		public bool castShadows, receiveShadows;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; ownsMaterial = false; } }
		public Material[] sharedMaterials { get { return shared; } set { shared = value; ownsMaterial = false; } }
		/// <summary>As in Unity, the first read gives this renderer a material of its own.</summary>
		public Material material {
			get {
				if (!ownsMaterial && shared.Length > 0 && shared[0] != null) { shared = (Material[])shared.Clone(); shared[0] = new Material(shared[0]); ownsMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownsMaterial = true; }
		}
		public Material[] materials { get { Material m = material; return shared; } set { shared = value; ownsMaterial = true; } }
		/// <summary>
		/// Bounds are the transform's position and lossy scale, not the mesh's world bounds as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 p) { }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth;
		public bool autodestruct;
	}

	public class Camera : Behaviour
	{
		float aspectSet = -1f;
		public float orthographicSize = 5f;
		/// <summary>
		/// Defaults to orthographic, unlike a new Unity camera; the world conversions use
		/// orthographic formulas even when this is false.
		/// </summary>
		public bool orthographic = true;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect { get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; } set { aspectSet = value; } }
		public void ResetAspect() { aspectSet = -1f; }
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Object o in Engine.FindAll(typeof(Camera))) { Camera c = (Camera)o; if (c.enabled && c.gameObject.tag == "MainCamera") return c; }
				return null;
			}
		}
		public static Camera[] allCameras {
			get {
				List<Camera> l = new List<Camera>();
				foreach (Object o in Engine.FindAll(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o);
				return l.ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		// Orthographic: the screen spans 2 * orthographicSize world units in height around the camera's position.
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3((v.x * rect.width + rect.x) * Screen.width, (v.y * rect.height + rect.y) * Screen.height, v.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 local = new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2, (local.y / orthographicSize + 1) / 2, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)) - transform.forward * nearClipPlane, transform.forward); }
		public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool playOnAwake = true;
		public bool loop = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startDelay;
		public float startRotation;
		public float gravityModifier;
		public float playbackSpeed = 1f;
		public Color startColor = Color.white;
		public int maxParticles = 1000;
		public float time;
		public int emitted;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public bool isPaused { get { return false; } }
		public int particleCount { get { return playing ? Math.Min(emitted, maxParticles) : 0; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; foreach (ParticleSystem ps in Children(withChildren)) ps.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; foreach (ParticleSystem ps in Children(withChildren)) ps.playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { emitted = 0; foreach (ParticleSystem ps in Children(withChildren)) ps.emitted = 0; }
		public void Emit(int count) { emitted += count; }
		public void Simulate(float t) { time += t; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return playing; }
		IEnumerable<ParticleSystem> Children(bool withChildren)
		{
			if (!withChildren) yield break;
			foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) yield return ps;
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public int samples, channels = 1, frequency = 44100;
	}

	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public float time;
		public float priority;
		/// <summary>The clips played once on this source, in order (nothing is heard here).</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();
		public bool isPlaying { get { return startedAt >= 0 && clip != null && (loop || Time.time < startedAt + clip.length); } }
		public void Play() { startedAt = Time.time; if (clip != null) played.Add(clip); }
		/// <summary>
		/// The delay is ignored and the clip starts at once; Unity waits that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { if (c != null) played.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
		public void Stop() { startedAt = -1f; }
		/// <summary>
		/// Pause clears the start time like Stop, so a later Play starts over, while Unity resumes
		/// where it paused.
		/// </summary>
		public void Pause() { startedAt = -1f; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
