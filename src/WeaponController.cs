/*
 * Singleton that tracks live weapons and weapon managers. UseWeapon spawns a networked
 * "<WeaponID>Manager" object, whose instantiation data carries the network time, owner view id and
 * level. Managers and weapons then register themselves here. CleanUp destroys every tracked
 * weapon, then the managers owned by this client, with Weapon.isExiting raised so no destroy
 * effects play, and lowers it a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponController : Photon.MonoBehaviour {

    public static WeaponController instance;

    List<WeaponManager> weaponManagerList;
    List<Weapon> weaponList;

    void Awake()
    {
        // The lists are only created in Start, so a Register call made before this object's Start
        // would hit a null list.
        instance = this;
    }

    // Use this for initialization
    void Start () {
        weaponList = new List<Weapon>();
        weaponManagerList = new List<WeaponManager>();
    }

    public void RegisterWeaponManager(WeaponManager weaponManager)
    {
        weaponManagerList.Add(weaponManager);
    }

    public void RegisterWeapon(Weapon weapon)
    {
        weaponList.Add(weapon);
    }

    public void UnregisterWeaponManager(WeaponManager weaponManager)
    {
        weaponManagerList.Remove(weaponManager);
    }

    public void UnregisterWeapon(Weapon weapon)
    {
        weaponList.Remove(weapon);
    }
    
    public void UseWeapon(WeaponID weaponID, GameObject ownerCharacter)
    {
        if(weaponID == WeaponID.None)
            return;

        WeaponInfo info = WeaponShopModel.instance.GetWeaponInfo(weaponID);
        if (info == null)
        {
            if (GameModel.isTestMode)
                Debug.LogError("cant find weapon id in weapon info:" + weaponID);
            return;
        }

        CharacterDirector cd = ownerCharacter.GetComponent<CharacterDirector>();
        int level = info.Level;
        // Bots controlled by this client use the level from their race info for this weapon type
        // instead of the shop level.
        if (cd.IsMyBot())
        {
            level = cd.characterRaceInfo.GetWeaponLevel(info.weaponType);
        }

        // The send time travels with the spawn so every client's manager activates at the same
        // network moment.
        double time = PhotonNetwork.time;
        int viewID = ownerCharacter.GetPhotonView().viewID;
        PhotonNetwork.Instantiate(weaponID + "Manager", ownerCharacter.transform.position, Quaternion.identity, 0, 
                                  new object[]{ time, viewID, level } );
    }

    public void CleanUp()
    {
        Weapon.isExiting = true;

        // Destroy the weapons first
        for (int i = weaponList.Count - 1; i >= 0; i--)
        {
            if (weaponList[i] != null && weaponList[i].gameObject != null)
                Destroy(weaponList[i].gameObject);
        }
        weaponList.Clear();

        // Destroy the weapon managers next
        for (int i = weaponManagerList.Count - 1; i >= 0; i--)
        {
            // Only managers owned here are network-destroyed; managers owned by other clients are
            // left to their owners.
            if (weaponManagerList[i] != null && weaponManagerList[i].photonView.isMine)
                PhotonNetwork.Destroy(weaponManagerList[i].gameObject);
        }
        weaponManagerList.Clear();

        StartCoroutine(waitABit());
    }

    /// <summary>
    /// Waiting one frame keeps isExiting true while the deferred OnDestroy calls from CleanUp run.
    /// </summary>
    IEnumerator waitABit()
    {
        yield return null;
        Weapon.isExiting = false;
    }
}
