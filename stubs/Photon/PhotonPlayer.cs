// Stand-in for Photon PUN's PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby and FriendInfo. Rooms live in this
// process and hold only the local player; there are no other players to list or find.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public readonly bool isLocal;
	public string name = "";
	readonly Hashtable properties = new Hashtable();

	internal PhotonPlayer(int id, bool isLocal)
	{
		ID = id;
		this.isLocal = isLocal;
	}

	/// <summary>The actor number in the room: -1 outside a room, 1 in a room (the local player always makes it).</summary>
	public int ID { get; internal set; }
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
	public Hashtable customProperties { get { return properties; } }

	/// <summary>Merges the given properties (a null value removes its key); in a room the change is announced.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.Merge(properties, propertiesToSet);
		if (PhotonNetwork.inRoom) PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }));
	}

	public static PhotonPlayer Find(int ID)
	{
		return PhotonNetwork.playerList.Length > 0 && PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
	}

	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomInfo
{
	protected readonly Hashtable properties = new Hashtable();

	internal RoomInfo(string name) { this.name = name; }

	public string name { get; private set; }
	public int maxPlayers { get; set; }
	public bool open { get; set; }
	public bool visible { get; set; }
	public Hashtable customProperties { get { return properties; } }
	public virtual int playerCount { get { return 0; } }

	public override string ToString()
	{
		return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", playerCount, maxPlayers);
	}
}

public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options) : base(name)
	{
		if (options == null) options = new RoomOptions();
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
		if (options.customRoomProperties != null) PhotonNetwork.Merge(properties, options.customRoomProperties);
	}

	public string[] propertiesListedInLobby { get; private set; }
	/// <summary>The local player while it is in this room, nobody else.</summary>
	public override int playerCount { get { return PhotonNetwork.room == this ? 1 : 0; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.Merge(properties, propertiesToSet);
		if (PhotonNetwork.room == this) PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed));
	}

	public void SetPropertiesListedInLobby(string[] propsListedInLobby) { propertiesListedInLobby = propsListedInLobby ?? new string[0]; }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	/// <summary>0 means no limit.</summary>
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
	public string Name = "";
	public static readonly TypedLobby Default = new TypedLobby();
}

public class FriendInfo
{
	public string Name { get; internal set; }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }
	public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }

	public override string ToString() { return string.Format("{0}\t is: {1}", Name, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master"); }
}
