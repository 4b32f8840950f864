// Stand-in for Photon PUN's PhotonStream and PhotonMessageInfo: the values an observed component writes or reads,
// and who sent an RPC, when (PhotonNetwork.time), through which view.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int next;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }
	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write) { Debug.LogError("Error: you cannot write/send to a stream that is in 'reading' mode!"); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		// Reading past the last value gives null here; PUN's ReceiveNext indexes its list without
		// a bounds check, so it throws there.
		return next < data.Count ? data[next++] : null;
	}

	public object[] ToArray() { return data.ToArray(); }
}

public class PhotonMessageInfo
{
	readonly PhotonPlayer player;
	readonly double time;
	readonly PhotonView view;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		this.player = player;
		time = timestamp;
		this.view = view;
	}

	public PhotonPlayer sender { get { return player; } }
	public double timestamp { get { return time; } }
	public PhotonView photonView { get { return view; } }

	public override string ToString() { return string.Format("[PhotonMessageInfo: player='{0}' timestamp={1}]", player, time); }
}
