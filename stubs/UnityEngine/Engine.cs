// Stand-in for the Unity engine's player loop (no Unity counterpart of its own): the scene's objects, the frame
// (physics, Start, Update, Invoke, coroutines, LateUpdate, deferred Destroy), Instantiate, scene loading and the
// blank placeholders that stand in for references and art set in the editor. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<Component> pending = new List<Component>();
		static int buildDepth;
		static string pendingLevel;
		internal static bool buildingTemplate;

		/// <summary>Exceptions thrown by game code during a frame; Unity logs them and goes on, and so does this.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		// ---- what the host registers ----
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Action<GameObject> build) { prefabs[path] = build; loaded.Remove(path); }
		public static bool HasScene(string name) { return scenes.ContainsKey(name); }
		/// <summary>An asset (a blank shader, clip, material...) that Resources.Load gives for a path.</summary>
		public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

		/// <summary>Destroys every object, kept ones too, and forgets loaded prefabs: a new start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invocations.Clear(); destroyQueue.Clear();
			loaded.Clear(); pending.Clear(); errors.Clear();
			buildDepth = 0; pendingLevel = null; buildingTemplate = false;
			Time.Reset();
			Input.Clear();
			Application.loadedLevelName = null;
		}

		/// <summary>Loads a registered scene at once (the host's start; Application.LoadLevel waits for the frame's end).</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject go in roots.ToArray()) if (!go.keepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Time.LevelLoaded();
			BeginBuild();
			try { build(); } finally { EndBuild(); }
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds, float step = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += step) Step(step);
		}

		/// <summary>
		/// Waits, up to the timeout, until every WWW request has its reply: a test's frames then do not outrun the
		/// replies of a loopback server on a busy machine.
		/// </summary>
		public static void AwaitRequests(int timeoutMilliseconds = 5000)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (WWW.inFlight > 0 && watch.ElapsedMilliseconds < timeoutMilliseconds) System.Threading.Thread.Sleep(1);
		}

		/// <summary>One frame.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			// FixedUpdate runs exactly once per frame, with that frame's own step, and physics
			// follows it. Unity runs FixedUpdate on a fixed timestep, which can mean zero or
			// several calls in one frame.
			foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "FixedUpdate");
			Physics.Step(Time.deltaTime);
			// Start comes after this frame's FixedUpdate and physics step, so a new behaviour gets
			// its first FixedUpdate one frame later. In Unity, Start runs before the first
			// FixedUpdate.
			foreach (MonoBehaviour mb in Live()) {
				if (mb.started || !Alive(mb)) continue;
				mb.started = true;
				IEnumerator e = Call(mb, "Start") as IEnumerator;
				if (e != null) StartCoroutine(mb, e, "Start");
			}
			foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "Update");
			TickInvokes();
			TickCoroutines(false);
			foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "LateUpdate");
			TickCoroutines(true);
			for (int i = 0; i < destroyQueue.Count; i++) {
				if (destroyQueue[i].Value > Time.time) continue;
				Object o = destroyQueue[i].Key;
				destroyQueue.RemoveAt(i--);
				DestroyNow(o);
			}
			Input.EndFrame();
			if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; LoadScene(l); }
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in behaviours) if (Alive(mb) && mb.enabled) l.Add(mb);
			return l;
		}
		static bool Alive(MonoBehaviour mb) { return !mb.destroyed && mb.awakened && mb.gameObject.activeInHierarchy; }

		// ---- the object tree ----
		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		internal static List<GameObject> Roots() { return roots.FindAll(g => !g.destroyed); }
		internal static List<GameObject> AllObjects()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Collect(r, l);
			return l;
		}
		static void Collect(GameObject go, List<GameObject> l)
		{
			if (go.destroyed) return;
			l.Add(go);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, l);
		}
		internal static List<Object> FindAll(Type type)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject go in AllObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) l.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
			}
			return l;
		}
		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- building: scenes, prefabs and clones are awakened once whole ----
		static void BeginBuild() { buildDepth++; }
		static void EndBuild()
		{
			if (buildDepth == 1) for (int i = 0; i < pending.Count; i++) FillPlaceholders(pending[i]);
			if (--buildDepth > 0) return;
			List<Component> list = new List<Component>(pending);
			pending.Clear();
			foreach (Component c in list) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && !c.gameObject.isTemplate && c.gameObject.activeInHierarchy) Awaken(mb);
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(go);
			go.components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.isTemplate) behaviours.Add(mb);
			if (buildDepth > 0) { pending.Add(c); return c; }
			FillPlaceholders(c);
			if (mb != null && !go.isTemplate && go.activeInHierarchy) Awaken(mb);
			return c;
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.awakened) return;
			mb.awakened = true;
			Call(mb, "Awake");
			if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.enableSent = true; Call(mb, "OnEnable"); }
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isTemplate || buildDepth > 0 || go.destroyed) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active) {
					if (!mb.awakened) Awaken(mb);
					else if (mb.enabled && !mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable"); }
				} else {
					StopCoroutines(mb, co => true);
					if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) ActivationChanged(t.gameObject, active);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awakened || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (value && !mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable"); }
			else if (!value && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
		}

		// ---- placeholders for what the editor would have set ----
		static readonly Assembly stubs = typeof(Engine).Assembly;

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != stubs; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
		}

		/// <summary>
		/// Every null serialized reference field of a game component gets a new child object named
		/// after the field when the field's type is GameObject, Transform or a stub component. A
		/// null field of a stub asset type gets a blank asset instead. In Unity, an unassigned
		/// reference stays null, so code that reads one works here where it would throw there.
		/// </summary>
		static void FillPlaceholders(Component c)
		{
			if (c.destroyed || c.GetType().Assembly == stubs) return;
			foreach (FieldInfo f in SerializedFields(c.GetType())) {
				if (f.GetValue(c) != null) continue;
				object blank = Placeholder(c.gameObject, f.FieldType, f.Name);
				if (blank != null) f.SetValue(c, blank);
			}
		}

		static object Placeholder(GameObject owner, Type type, string name)
		{
			if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && type.Assembly == stubs)) {
				GameObject child = new GameObject(name);
				child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject)) return child;
				if (type == typeof(Transform)) return child.transform;
				Type concrete = type == typeof(Collider) ? typeof(BoxCollider) : type == typeof(Renderer) ? typeof(MeshRenderer) : type;
				return child.AddComponent(concrete);
			}
			if (typeof(Object).IsAssignableFrom(type) && type.Assembly == stubs && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) {
				Object asset = (Object)Activator.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			return null;
		}

		// ---- prefabs and Resources.Load ----
		internal static Object Load(string path, Type type)
		{
			Object o;
			if (assets.TryGetValue(path, out o)) return o;
			if (!loaded.TryGetValue(path, out o) || o.destroyed) {
				o = null;
				Action<GameObject> build;
				string leaf = path.Substring(path.LastIndexOf('/') + 1);
				if (prefabs.TryGetValue(path, out build)) {
					// A prefab is built whole on its own, even when a scene being built asks for it.
					bool was = buildingTemplate;
					int depth = buildDepth;
					List<Component> outer = new List<Component>(pending);
					pending.Clear();
					buildDepth = 0;
					buildingTemplate = true;
					BeginBuild();
					GameObject root = new GameObject(leaf);
					try { build(root); } finally { EndBuild(); buildingTemplate = was; buildDepth = depth; pending.AddRange(outer); }
					o = root;
				} else {
					string text = Resources.ReadText(path);
					if (text != null) o = new TextAsset(text) { name = leaf };
					else {
						bool was = buildingTemplate;
						buildingTemplate = true;
						o = new GameObject(leaf);
						buildingTemplate = was;
					}
				}
				loaded[path] = o;
			}
			if (type == null || type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (type == typeof(TextAsset)) return null;
			return Placeholder(null, type, path.Substring(path.LastIndexOf('/') + 1)) as Object;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) {
				Material m = original as Material;
				if (m != null) return new Material(m);
				// An object that is neither a GameObject, a component nor a material is copied
				// field by field, including private fields that are not serialized. The references
				// it holds are shared with the original, not remapped or cloned. Unity's
				// Instantiate copies only serialized data.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool was = buildingTemplate;
			buildingTemplate = false;
			BeginBuild();
			GameObject clone;
			try {
				clone = CloneTree(srcGo, null, map);
				clone.name = srcGo.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> p in map) {
					Component sc = p.Key as Component;
					if (sc != null && !(sc is Transform)) CopyFields(sc, p.Value, map, sc.GetType().Assembly == stubs);
				}
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			} finally { EndBuild(); buildingTemplate = was; }
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				go.components.Add(nc);
				if (nc is MonoBehaviour) behaviours.Add((MonoBehaviour)nc);
				pending.Add(nc);
				map[c] = nc;
			}
			foreach (Transform t in src.transform.children) CloneTree(t.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
		{
			IEnumerable<FieldInfo> fields = all ? AllFields(src.GetType()) : SerializedFields(src.GetType());
			foreach (FieldInfo f in fields)
				if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsNotSerialized) f.SetValue(dst, Remap(f.GetValue(src), map));
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).enabled = sb.enabled;
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null || map == null) return v;
			Object o = v as Object;
			Object mapped;
			if (o != null) return map.TryGetValue(o, out mapped) ? mapped : v;
			Array arr = v as Array;
			if (arr != null) {
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type type = v.GetType();
			IList list = v as IList;
			if (list != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object e in list) copy.Add(Remap(e, map));
				return copy;
			}
			// Unity copies serializable classes by value.
			if (type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && !(v is Delegate)) {
				object copy = memberwiseClone.Invoke(v, null);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(copy), map));
				return copy;
			}
			return v;
		}

		// ---- Destroy ----
		internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				go.transform.destroyed = true;
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				StopCoroutines(mb, co => true);
				invocations.RemoveAll(i => i.owner == mb);
				if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
				if (mb.awakened) Call(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// ---- messages ----
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			string key = name + "/" + args;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (args >= 0 ? n == args : n <= 1) { if (found == null || n == 0) found = m; }
				}
			}
			byName[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			return m == null ? null : Invoke(mb, m, args);
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
		}

		internal static void Report(Exception e)
		{
			errors.Add(e);
			Debug.LogException(e);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, -1);
				if (m == null) continue;
				any = true;
				Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : new object[0]);
			}
			return any;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			invocations.Add(new Invocation { owner = mb, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour mb, string method) { invocations.RemoveAll(i => i.owner == mb && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour mb, string method) { return invocations.Exists(i => i.owner == mb && (method == null || i.method == method)); }

		static void TickInvokes()
		{
			foreach (Invocation i in invocations.ToArray()) {
				if (i.at > Time.time || !invocations.Contains(i)) continue;
				if (i.owner.destroyed) { invocations.Remove(i); continue; }
				if (i.repeat > 0) i.at += i.repeat; else if (i.repeat == 0) i.at = Time.time + 1e-6f; else invocations.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Invoke(i.owner, m, new object[0]);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == owner && which(co)) { co.done = true; coroutines.Remove(co); }
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || co.done) { co.done = true; coroutines.Remove(co); return; }
			object y = co.routine.Current;
			co.waitFor = y;
			co.resumeAt = Time.time;
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null) co.resumeAt = Time.time + ws.seconds;
			IEnumerator nested = y as IEnumerator;
			if (nested != null) co.waitFor = StartCoroutine(co.owner, nested, null);
			co.stepFrame = Time.frameCount;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (co.stepFrame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void TickCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}
	}
}
