using UnityEngine;

public class MountTigerFirePatch : MonoBehaviour {
	public AutoDestroyObject destroyScript;
	public ParticleSystem[] firePS;

	protected MountTiger mountScript;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		// The auto-destroy stays off until DelayDestroy, so the patch cannot be removed before its
		// lifetime ends.
		destroyScript.enabled = false;
	}

	/// <summary>
	/// Pass trigger to mount! 
	/// </summary>
	private void OnTriggerEnter(Collider collider) {
		if(mountScript != null) {
			mountScript.OnPatchTriggerEnter(collider);
		}
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	/// <param name="mountScript">Mount script reference.</param>
	/// <param name="patchTime">Patch lifetime.</param>
	public void Initialize(MountTiger mountScript, float patchTime) {
		this.mountScript = mountScript;
		Invoke ("DelayDestroy", patchTime);
	}

	/// <summary>
	/// Delayeds the destroy.
	/// </summary>
	void DelayDestroy() {
		// turn of particles
		for(int i = 0; i < firePS.Length; ++i) {
			// Emission stops before destruction is enabled so the existing particles can fade out.
			firePS[i].enableEmission = false;
		}
		destroyScript.enabled = true;
	}
}
