// Stand-in for Photon PUN's PhotonHandler: the hidden object (kept across scene loads) whose Update hands out, one
// frame after they were asked for, the answers of the rooms this process runs (connect, join, create, leave, events).
using UnityEngine;

internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	static PhotonHandler instance;

	internal static void Ensure()
	{
		if (instance != null) return;
		GameObject go = new GameObject("PhotonMono");
		instance = go.AddComponent<PhotonHandler>();
		DontDestroyOnLoad(go);
	}

	void Update() { PhotonNetwork.Dispatch(); }

	void OnDestroy()
	{
		if (instance != this) return;
		instance = null;
		PhotonNetwork.DropPending();
	}
}
