/*
 * Wraps the Photon Unity Networking connection in one scene component that registers itself as the
 * static instance. Callers set the two delegate fields, then call Connect. Photon later calls the
 * private On... methods by name, and those methods forward success or failure to the delegates. A
 * connection lost mid-race is logged to analytics as a dropped race and shown as an alert. A plain
 * disconnect stops any screen recording.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class PhotonController : MonoBehaviour
{
	
	public delegate void OnConnectToPhotonFailed(int errorCode, string errorMessage);
	public delegate void OnConnectToPhotonSuccessful();

	/// <summary>
	/// Set in Awake, so it is null until this component has awoken, and it holds the latest one if
	/// several exist.
	/// </summary>
	public static PhotonController instance { get; private set; }
	
    public OnConnectToPhotonSuccessful onConnectToPhotonSuccessful;
	public OnConnectToPhotonFailed onConnectToPhotonFailed;
	
	private void Awake()
	{
		instance = this;
	}
	
	// Photon Connect Events
	private void OnConnectedToMaster()
	{
        // The delegate is null when nobody has subscribed, and the check keeps the call from
        // throwing.
        if(onConnectToPhotonSuccessful != null)
		{
			this.onConnectToPhotonSuccessful();
		}
	}
	
	private void OnConnectedToPhoton()
	{
	}
	
	private void OnConnectionFail(DisconnectCause cause)
	{
	    AnalyticsModel.instance.LogRaceDropped(GameController.currentRaceSettings, cause.ToString());

        if (GameModel.isTestMode)
        {
            LocalizationModel.instance.GetLocalizedString("below");
            PanelModel.instance.CreateAlertPanel (null, null, "Photon Disconnect (test mode)","case:"+cause+". time out:"+PhotonNetwork.networkingPeer.DisconnectTimeout);
        }
        else
        {
            LocalizationModel.instance.GetLocalizedString("below");
            PanelModel.instance.CreateAlertPanel (null, null, LocalizationModel.instance.GetLocalizedString("DISCONNECT").ToUpper(), LocalizationModel.instance.GetLocalizedString("RACE_DISCONNECT"));
        }
	}
	
	private void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
        if(onConnectToPhotonFailed != null)
		{
			// Photon supplies only a cause here, so the error code passed on is always 0 and the
			// cause's name becomes the message.
			this.onConnectToPhotonFailed(0, cause.ToString());
		}
	}
	
	private void OnPhotonMaxCccuReached()
	{
	}
	
	private void OnUpdatedFriendsList()
	{
	}
	
	private void OnCustomAuthenticationFailed(string debugMessage)
	{
	}
	
	private void OnDisconnectedFromPhoton()
	{
		Debug.Log ("Disconnected from Photon");
		
		if(EveryplayController.IsRecording)
		{
			EveryplayController.StopRecording();
		}
	}
	
	
	/*
	 *
	 * Public Methods
	 * 
	 * 
	 */
	
	
	public void Connect()
	{
		// Set the player name.
		PhotonNetwork.playerName = PlayerModel.instance.loginName;
		
		PhotonNetwork.autoJoinLobby = false;
		
		PhotonNetwork.CrcCheckEnabled = true;
		
        // In production the port follows the protocol already set on the peer: 5055 for UDP and
        // 4530 for TCP. Any other protocol makes no connect call. Otherwise a fixed server is used
        // on UDP port 5055.
        if(GameModel.useProductionServers)
		{
			if (PhotonNetwork.networkingPeer.UsedProtocol == ConnectionProtocol.Udp) {
				PhotonNetwork.ConnectToMaster ("photon-us.example", 5055, "YOUR_PHOTON_APP_ID", GameModel.GetAppVersionShort ());
			} else if (PhotonNetwork.networkingPeer.UsedProtocol == ConnectionProtocol.Tcp) {
				PhotonNetwork.ConnectToMaster ("photon-us.example", 4530, "YOUR_PHOTON_APP_ID", GameModel.GetAppVersionShort ());
			}
		}
		else
		{
			PhotonNetwork.ConnectToMaster ("10.0.1.16", 5055, "YOUR_PHOTON_APP_ID", GameModel.GetAppVersionShort ());
		}
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect ();
	}
	
	public List<FriendInfo> GetFriendsList()
	{
        return null;
	}
	
	public void SwitchRegion(CloudRegionCode newRegion)
	{
		PhotonNetwork.OverrideBestCloudServer (newRegion);
	}
}
