// Stand-in for Photon PUN's PhotonView (a component naming a networked object by its view id, with its owner and the
// data it was instantiated with; RPC calls the [RPC] methods of the object's components) and PUN's Extensions.
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	int id;
	bool live;
	/// <summary>The actor that made the object (0: a scene object, owned by the master client).</summary>
	public int ownerId;
	public int group;
	public object[] instantiationData;

	public int viewID
	{
		get { return id; }
		set {
			if (live) PhotonNetwork.Unregister(this);
			id = value;
			if (live) PhotonNetwork.Register(this);
		}
	}

	public bool isSceneView { get { return ownerId == 0; } }
	public PhotonPlayer owner { get { return isSceneView ? null : PhotonPlayer.Find(ownerId); } }
	public bool isMine
	{
		get { return (ownerId > 0 && ownerId == PhotonNetwork.player.ID) || (isSceneView && PhotonNetwork.isMasterClient); }
	}

	void Awake()
	{
		live = true;
		// A view in a scene, or one cloned by a plain Instantiate, gets a scene view id of its own.
		PhotonView other = PhotonNetwork.GetView(id);
		if (id == 0 || (other != null && other != this)) {
			ownerId = 0;
			id = PhotonNetwork.AllocateViewID(0);
		}
		PhotonNetwork.Register(this);
	}

	void OnDestroy()
	{
		if (live) PhotonNetwork.Unregister(this);
		live = false;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
	public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }
	public static PhotonView Find(int viewID) { return PhotonNetwork.GetView(viewID); }

	public override string ToString()
	{
		return string.Format("View ({0}) {1} (scene: {2})", id, gameObject != null ? gameObject.name : "GO==null", isSceneView);
	}
}

public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
	public static PhotonView[] GetPhotonViewsInChildren(this GameObject go) { return go.GetComponentsInChildren<PhotonView>(true); }
}
