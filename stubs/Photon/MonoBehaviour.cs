// Stand-in for Photon PUN's Photon.MonoBehaviour: a MonoBehaviour whose photonView is the PhotonView on its object.
// It requires one, so the view the editor would have put beside it is there (scene objects get a scene view id).
using UnityEngine;

namespace Photon
{
	[RequireComponent(typeof(PhotonView))]
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
