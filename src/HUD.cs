using UnityEngine;

public class HUD : MonoBehaviour {
	
	// singleton
	public static HUD instance = null;
	
	public Camera hudCamera;
	public Collider blockingCollider;

	private void Awake() {
		HUD.instance = this;
		this.hudCamera = gameObject.GetComponent<Camera>();
		//if we are on an iPad we need to zoom the HUD camera out more
		if (GameModel.IsIPad())
		{
			// Overrides the camera's inspector size; only the iPad path changes it, so other
			// devices keep the scene value.
			this.hudCamera.orthographicSize = 13.333334f;
			//also zoom out the game camera a little bit
			if (Camera.allCameras[0] != null)
			{
				Camera.allCameras[0].orthographicSize = 10f;
			}
		}
	}
		
	public void SetTouchable(bool enableTouch) {
		if(blockingCollider == null) {
			return;
		}
		if(enableTouch) {
			// The collider swallows touches, so disabling it lets touches through; with no
			// collider assigned this method does nothing.
			this.blockingCollider.enabled = false;
		}
		else if(!enableTouch) {
			this.blockingCollider.enabled = true;
		}
	}
}
