using UnityEngine;

public class SpearManager : WeaponManager {

	private SpearWeapon theSpear;

	/// <summary>
	/// Keeps the fired spear so the disable RPC can find it on every client.
	/// </summary>
	protected override void ActivateOneWeapon(){
		GameObject weaponToActivate = weaponPool.Dequeue();
		weaponToActivate.GetComponent<Weapon>().Activate(ownerCharacterGO);

		theSpear = weaponToActivate.GetComponent<SpearWeapon>();
		SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
	}

	/// <summary>
	/// The spear argument is ignored; the RPC disables whichever spear this manager last fired.
	/// </summary>
	public void DisableSpear(SpearWeapon spear){
		if(photonView == null)
			return;

		photonView.RPC("DisableSpearEverywhere", PhotonTargets.All);
	}
	// This has to be called from manager, otherwise it won't work properly on others.
	[RPC]
	private void DisableSpearEverywhere(){
		if(theSpear != null)
			theSpear.Disable();
	}
}
