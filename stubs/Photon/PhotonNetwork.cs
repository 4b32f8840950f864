// Stand-in for Photon PUN's PhotonNetwork (with PhotonTargets, DisconnectCause, CloudRegionCode, ReceiverGroup,
// RaiseEventOptions and NetworkingPeer): there is no server; rooms live in this process and hold only the local player.
// offlineMode and the offline room answer at once, as PUN does; the "server's" answers (connect, join, create, leave,
// events sent back) come one frame later through PhotonHandler. Callbacks go by message name to every active object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// State sits in static fields, while each reply a server would send goes through Later into a list
/// stamped with the frame and the session, and Dispatch runs it on a later frame. Disconnect raises
/// the session number, so replies queued before it are dropped rather than run. While
/// isMessageQueueRunning is false, the list is held. No other player ever appears, so joining by
/// name or at random fails online, and RPCs and events reach only the local player.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause
{
	ExceptionOnConnect, SecurityExceptionOnConnect, TimeoutDisconnect, DisconnectByClientTimeout, InternalReceiveException,
	DisconnectByServer, DisconnectByServerLogic, DisconnectByServerUserLimit, Exception, InvalidRegion, MaxCcuReached,
	InvalidAuthentication, AuthenticationTicketExpired
}

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, none }

public enum ReceiverGroup { Others, All, MasterClient }

public class RaiseEventOptions
{
	public ReceiverGroup Receivers;
	public byte InterestGroup;
	public int[] TargetActors;
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class NetworkingPeer
{
	public ConnectionProtocol UsedProtocol = ConnectionProtocol.Udp;
	/// <summary>Milliseconds without an answer before a connection counts as lost.</summary>
	public int DisconnectTimeout = 10000;
	/// <summary>The region asked for last (every region is this process).</summary>
	public CloudRegionCode CloudRegion = CloudRegionCode.none;
}

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	/// <summary>Listeners of RaiseEvent: called for the events whose receivers include the local player.</summary>
	public static EventCallback OnEventCall;

	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static bool autoJoinLobby = true;
	public static bool CrcCheckEnabled;
	/// <summary>While false, the answers waiting for the next frame wait longer.</summary>
	public static bool isMessageQueueRunning = true;
	public static List<FriendInfo> Friends { get; private set; }

	static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, true);
	static bool offline, online, connectingNow, joining, lobby;
	static Room current;
	static int session;
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<int, int> lastViewNumber = new Dictionary<int, int>();
	static readonly List<GameObject> instantiated = new List<GameObject>();

	class Pending { public int frame, session; public Action action; }
	static readonly List<Pending> pending = new List<Pending>();

	// ---- state ----
	public static PhotonPlayer player { get { return localPlayer; } }
	public static string playerName { get { return localPlayer.name; } set { localPlayer.name = value ?? ""; } }
	public static bool connected { get { return offline || online; } }
	public static bool connecting { get { return connectingNow; } }
	public static bool inRoom { get { return current != null; } }
	public static bool insideLobby { get { return lobby; } }
	public static Room room { get { return current; } }
	public static bool isMasterClient { get { return offline || current != null; } }
	public static PhotonPlayer masterClient { get { return isMasterClient ? localPlayer : null; } }
	public static PhotonPlayer[] playerList { get { return offline || current != null ? new[] { localPlayer } : new PhotonPlayer[0]; } }
	/// <summary>
	/// Always empty in this stub, unlike PUN, where this lists the other players in the current
	/// room.
	/// </summary>
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	/// <summary>The shared clock: the engine's game time.</summary>
	public static double time { get { return Time.time; } }

	public static bool offlineMode
	{
		get { return offline; }
		set {
			if (value == offline) return;
			if (value && (online || connectingNow)) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			offline = value;
			if (value) {
				localPlayer.ID = 1;
				SendMonoMessage("OnConnectedToMaster");
			} else {
				current = null;
				localPlayer.ID = -1;
				SendMonoMessage("OnDisconnectedFromPhoton");
			}
		}
	}

	// ---- connecting ----
	public static bool ConnectUsingSettings(string gameVersion) { return Connect(); }
	public static bool ConnectToBestCloudServer(string gameVersion) { return Connect(); }
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return Connect(); }

	/// <summary>Every region is this process: the region is noted, and a client that is not connected connects.</summary>
	public static bool OverrideBestCloudServer(CloudRegionCode region)
	{
		networkingPeer.CloudRegion = region;
		return online || connectingNow || Connect();
	}

	static bool Connect()
	{
		if (offline) { Debug.LogWarning("Connect was called while offlineMode is on: there is no server to connect to."); return false; }
		if (online || connectingNow) { Debug.LogWarning("Connect was called while already connected or connecting."); return false; }
		connectingNow = true;
		Later(() => {
			connectingNow = false;
			// Connecting fails only when Application.internetReachability is NotReachable, and
			// otherwise always succeeds without contacting anything; PUN instead reports a failure
			// that comes from its actual attempt to reach the server.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			online = true;
			SendMonoMessage("OnConnectedToPhoton");
			ArriveAtMaster();
		});
		return true;
	}

	static void ArriveAtMaster()
	{
		if (autoJoinLobby) {
			lobby = true;
			SendMonoMessage("OnJoinedLobby");
			SendMonoMessage("OnReceivedRoomListUpdate");
		} else SendMonoMessage("OnConnectedToMaster");
	}

	public static void Disconnect()
	{
		if (offline) { LeaveCurrentRoom(); offlineMode = false; return; }
		if (!online && !connectingNow) return;
		session++;
		bool wasInRoom = current != null;
		LeaveCurrentRoom();
		online = connectingNow = joining = lobby = false;
		localPlayer.ID = -1;
		Later(() => {
			if (wasInRoom) SendMonoMessage("OnLeftRoom");
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	// ---- lobby ----
	public static bool JoinLobby()
	{
		if (!online || current != null || joining) { Debug.LogError("JoinLobby failed: not connected to the master server, or in a room."); return false; }
		if (lobby) return true;
		lobby = true;
		Later(() => { SendMonoMessage("OnJoinedLobby"); SendMonoMessage("OnReceivedRoomListUpdate"); });
		return true;
	}

	public static bool LeaveLobby()
	{
		if (!lobby) return false;
		lobby = false;
		Later(() => SendMonoMessage("OnLeftLobby"));
		return true;
	}

	/// <summary>The rooms others opened: none, there are no others.</summary>
	public static RoomInfo[] GetRoomList() { return new RoomInfo[0]; }

	/// <summary>Friends are never online: nobody else plays in this process.</summary>
	public static bool FindFriends(string[] friendsToFind)
	{
		if (!online || current != null || joining) { Debug.LogError("FindFriends failed: not connected to the master server."); return false; }
		List<FriendInfo> found = new List<FriendInfo>();
		if (friendsToFind != null) foreach (string f in friendsToFind) found.Add(new FriendInfo { Name = f });
		Later(() => { Friends = found; SendMonoMessage("OnUpdatedFriendsList"); });
		return true;
	}

	// ---- rooms ----
	static bool CanEnterRoom(string operation)
	{
		if (offline) {
			if (current == null) return true;
			Debug.LogError(operation + " failed: already in the offline room.");
			return false;
		}
		if (online && current == null && !joining) return true;
		Debug.LogError(operation + " failed: the client is not on the master server (not connected, in a room or entering one).");
		return false;
	}

	/// <summary>No room is open in this process (the local player is in none), so a random join fails; offline it makes the offline room.</summary>
	public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom")) return false;
		if (offline) { EnterOfflineRoom("offline room", null, false); return true; }
		joining = true;
		Later(() => { joining = false; SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }); });
		return true;
	}

	/// <summary>The named room is not open in this process, so the join fails; offline it makes the offline room.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		if (offline) { EnterOfflineRoom(roomName, null, false); return true; }
		joining = true;
		Later(() => { joining = false; SendMonoMessage("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }); });
		return true;
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, new RoomOptions(), null); }
	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		return CreateRoom(roomName, new RoomOptions { isVisible = isVisible, isOpen = isOpen, maxPlayers = maxPlayers }, null);
	}
	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		return CreateRoom(roomName, new RoomOptions { isVisible = isVisible, isOpen = isOpen, maxPlayers = maxPlayers, customRoomProperties = customRoomProperties, customRoomPropertiesForLobby = propsToListInLobby }, null);
	}
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (offline) { EnterOfflineRoom(roomName, roomOptions, true); return true; }
		joining = true;
		Room made = new Room(roomName, roomOptions);
		Later(() => {
			joining = false;
			lobby = false;
			current = made;
			localPlayer.ID = 1;
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>The room does not exist in this process, so it is created.</summary>
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		return CreateRoom(roomName, roomOptions, typedLobby);
	}

	static void EnterOfflineRoom(string roomName, RoomOptions options, bool created)
	{
		current = new Room(roomName, options);
		if (created) SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	/// <summary>Leaves the room, destroying what was instantiated in it; online the client goes back to the master server.</summary>
	public static bool LeaveRoom()
	{
		if (current == null) { Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room."); return false; }
		LeaveCurrentRoom();
		if (offline) { SendMonoMessage("OnLeftRoom"); return true; }
		localPlayer.ID = -1;
		Later(() => { SendMonoMessage("OnLeftRoom"); ArriveAtMaster(); });
		return true;
	}

	static void LeaveCurrentRoom()
	{
		if (current == null) return;
		current = null;
		foreach (GameObject go in instantiated.ToArray()) if (go != null) UnityEngine.Object.Destroy(go);
		instantiated.Clear();
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties) { localPlayer.SetCustomProperties(customProperties); }

	internal static Hashtable Merge(Hashtable into, Hashtable changes)
	{
		Hashtable changed = new Hashtable();
		foreach (KeyValuePair<object, object> p in changes) {
			if (p.Value == null) into.Remove(p.Key); else into[p.Key] = p.Value;
			changed[p.Key] = p.Value;
		}
		return changed;
	}

	// ---- views and instantiation ----
	internal static PhotonView GetView(int viewID)
	{
		PhotonView v;
		return views.TryGetValue(viewID, out v) && v != null ? v : null;
	}
	internal static void Register(PhotonView view) { if (view.viewID != 0) views[view.viewID] = view; }
	internal static void Unregister(PhotonView view)
	{
		PhotonView v;
		if (views.TryGetValue(view.viewID, out v) && ReferenceEquals(v, view)) views.Remove(view.viewID);
	}

	/// <summary>A free view id of the local player (actor * 1000 + 1..999).</summary>
	public static int AllocateViewID() { return AllocateViewID(localPlayer.ID); }

	internal static int AllocateViewID(int ownerId)
	{
		int last;
		lastViewNumber.TryGetValue(ownerId, out last);
		for (int i = 0; i < 999; i++) {
			last = last % 999 + 1;
			int id = ownerId * 1000 + last;
			if (GetView(id) == null) { lastViewNumber[ownerId] = last; return id; }
		}
		Debug.LogError("AllocateViewID() failed: all 999 view ids of actor " + ownerId + " are in use.");
		return 0;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!offline && current == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
		return Spawn(prefabName, position, rotation, group, data, localPlayer.ID);
	}

	/// <summary>Instantiates an object of the room (owner 0), which the master client controls.</summary>
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!offline && current == null) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room."); return null; }
		if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
		return Spawn(prefabName, position, rotation, group, data, 0);
	}

	/// <summary>Gives each PhotonView of the prefab a new view id, the owner and the data, clones it (so its Awake sees them), then clears the prefab's views again.</summary>
	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data, int ownerId)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
		instantiated.RemoveAll(g => g == null);
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		// PUN refuses a prefab that has no PhotonView, logging an error and returning null; this
		// stub instead adds a PhotonView to the loaded prefab and goes on to instantiate it.
		if (prefabViews.Length == 0) prefabViews = new[] { prefab.AddComponent<PhotonView>() };
		GameObject go;
		try {
			foreach (PhotonView v in prefabViews) {
				v.viewID = AllocateViewID(ownerId);
				v.ownerId = ownerId;
				v.group = group;
				v.instantiationData = data;
			}
			go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		} finally {
			foreach (PhotonView v in prefabViews) { v.viewID = 0; v.ownerId = 0; v.instantiationData = null; }
		}
		instantiated.Add(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(localPlayer, time, go.GetComponent<PhotonView>()), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, because targetPhotonView is null."); return; }
		Destroy(targetView.gameObject);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		PhotonView view = targetGo.GetComponent<PhotonView>();
		if (view != null && !view.isMine) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient: " + view); return; }
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>The master client destroys everything instantiated in the room.</summary>
	public static void DestroyAll()
	{
		if (!isMasterClient) { Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this."); return; }
		foreach (GameObject go in instantiated.ToArray()) if (go != null) UnityEngine.Object.Destroy(go);
		instantiated.Clear();
	}

	// ---- RPCs ----
	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (!CanSend(view, methodName)) return;
		bool viaServer = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
		bool toSelf = viaServer || target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && isMasterClient);
		if (!toSelf) return;
		if (viaServer) Later(() => ExecuteRpc(view, methodName, parameters));
		else ExecuteRpc(view, methodName, parameters);
	}

	internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (!CanSend(view, methodName)) return;
		if (targetPlayer == localPlayer) ExecuteRpc(view, methodName, parameters);
	}

	static bool CanSend(PhotonView view, string methodName)
	{
		if (view == null || view.viewID == 0) { Debug.LogError("Illegal view ID for RPC " + methodName + ": " + view); return false; }
		if (!offline && current == null) { Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName); return false; }
		return true;
	}

	static readonly Dictionary<string, List<MethodInfo>> rpcMethods = new Dictionary<string, List<MethodInfo>>();

	static List<MethodInfo> RpcMethods(Type type, string name)
	{
		string key = type.AssemblyQualifiedName + "/" + name;
		List<MethodInfo> found;
		if (rpcMethods.TryGetValue(key, out found)) return found;
		found = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.IsDefined(typeof(RPC), true)) found.Add(m);
		rpcMethods[key] = found;
		return found;
	}

	/// <summary>Calls the [RPC] method of that name on each component of the view's object whose parameters take the
	/// arguments (a PhotonMessageInfo last when it asks for one; a single array parameter takes all the arguments).</summary>
	static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
	{
		if (view == null) return;
		object[] args = parameters ?? new object[0];
		PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, time, view);
		int called = 0;
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName)) {
				object[] call = Arguments(m, args, info);
				if (call == null) continue;
				called++;
				try { m.Invoke(mb, call); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
				break;
			}
		}
		if (called == 0) {
			string[] types = new string[args.Length];
			for (int i = 0; i < args.Length; i++) types[i] = args[i] == null ? "null" : args[i].GetType().Name;
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes (" + string.Join(", ", types) + ").");
		}
	}

	static object[] Arguments(MethodInfo m, object[] args, PhotonMessageInfo info)
	{
		ParameterInfo[] ps = m.GetParameters();
		int n = ps.Length;
		bool wantsInfo = n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo);
		int k = wantsInfo ? n - 1 : n;
		object[] call = new object[n];
		if (wantsInfo) call[n - 1] = info;
		if (k == args.Length && AllFit(ps, args)) {
			for (int i = 0; i < k; i++) call[i] = args[i];
			return call;
		}
		if (k == 1 && ps[0].ParameterType.IsArray) {
			Type element = ps[0].ParameterType.GetElementType();
			Array array = Array.CreateInstance(element, args.Length);
			for (int i = 0; i < args.Length; i++) {
				if (!Fits(element, args[i])) return null;
				array.SetValue(args[i], i);
			}
			call[0] = array;
			return call;
		}
		return null;
	}

	static bool AllFit(ParameterInfo[] ps, object[] args)
	{
		for (int i = 0; i < args.Length; i++) if (!Fits(ps[i].ParameterType, args[i])) return false;
		return true;
	}

	static bool Fits(Type type, object value)
	{
		if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
		return type.IsInstanceOfType(value);
	}

	// ---- events ----
	/// <summary>Sends an event to the room; the local listeners (OnEventCall) get it next frame when the receivers
	/// include the local player (by default the receivers are the others, of whom there are none).</summary>
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (current == null || eventCode >= 200) {
			// Offline, outside a room, there is nobody to send to; PUN refuses quietly enough for this.
			if (!offline) Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if you are in a Room and the eventCode is less than 200 (0..199).");
			return false;
		}
		if (options == null) options = RaiseEventOptions.Default;
		bool toSelf = options.TargetActors != null
			? Array.IndexOf(options.TargetActors, localPlayer.ID) >= 0
			: options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && isMasterClient);
		if (toSelf) Later(() => { if (OnEventCall != null) OnEventCall(eventCode, eventContent, localPlayer.ID); });
		return true;
	}

	// ---- callbacks ----
	/// <summary>Sends a callback by name to every object that has an active MonoBehaviour, as PUN does.</summary>
	internal static void SendMonoMessage(string methodName, object parameter = null)
	{
		HashSet<GameObject> sent = new HashSet<GameObject>();
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			if (mb != null && sent.Add(mb.gameObject)) mb.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Queues an answer of the "server" for a later frame.</summary>
	internal static void Later(Action action)
	{
		PhotonHandler.Ensure();
		pending.Add(new Pending { frame = Time.frameCount, session = session, action = action });
	}

	internal static void Dispatch()
	{
		if (!isMessageQueueRunning) return;
		foreach (Pending p in pending.ToArray()) {
			if (p.frame >= Time.frameCount || !pending.Contains(p)) continue;
			pending.Remove(p);
			if (p.session == session) p.action();
			if (!isMessageQueueRunning) return;
		}
	}

	internal static void DropPending() { pending.Clear(); }
}
