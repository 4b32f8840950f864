/*
 * Drives the HUD weapon button. Holding it for TIME_TO_SLOW seconds slows the local character and
 * shakes the button; releasing it fires the held weapon, clears the slow and resets the timer. In
 * test mode the W key stands in for the button. While a weapon is being picked,
 * RandomizeWeaponIcon reschedules itself every 0.1 s through Invoke. It stops when SetWeaponIcon
 * is called with stopRandomization true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponButton : MonoBehaviour 
{
	public tk2dButton weaponButton;
	public tk2dSprite iconSprite;
	
	/// <summary>
	/// Seconds of continuous holding before the character is slowed.
	/// </summary>
	private float TIME_TO_SLOW=0.3f;
	private Vector3 originalPosition=Vector3.zero;
	private float timer=0.0f;
	/// <summary>
	/// Static, so every WeaponButton instance shares one cached character state. It is filled by
	/// the first handler call that finds a local player director.
	/// </summary>
	private static CharacterState localPlayer=null;
	private bool doShakeAnimation=false;
	private List<WeaponID> currentWeaponList=null;
	private WeaponID lastRandomizedWeaponID=WeaponID.None;
	
	void Start()
	{
		weaponButton.viewCamera=HUD.instance.hudCamera;
		weaponButton.ButtonAutoFireEvent+= new tk2dButton.ButtonHandlerDelegate(ButtonHeldHandler);
		weaponButton.ButtonUpEvent+= new tk2dButton.ButtonHandlerDelegate(ButtonUpHandler);

		
		// Rest position the shake animation offsets from. Update resets position relative to it
		// every frame.
		originalPosition=GHTool.GetBakedPosition(gameObject, true);
	}
	
	void Update()
	{
		if(GameModel.isTestMode)
		{
			if(Input.GetKey(KeyCode.W))
			{
				ButtonHeldHandler(null);
			}
			if(Input.GetKeyUp(KeyCode.W))
			{
				ButtonUpHandler(null);
			}
		}
		
		if(doShakeAnimation)
		{
			// Each frame picks a random direction in the screen plane and places the button 0.1
			// units from its rest position along it.
			float randomAngle=Random.Range(0.0f, 360.0f);
			Vector3 randomDir=Quaternion.AngleAxis(randomAngle, Vector3.forward)*Vector3.right;
			transform.position=originalPosition+(randomDir*0.1f);
		}
	}
	
	public void MoveWeaponButtonIn()
	{
		GHTool.StopAnimation(gameObject);
		GHTool.MoveIn(gameObject);
		// The list is reset to empty rather than null, so the next RandomizeWeaponIcon refetches
		// the selected weapons.
		currentWeaponList=new List<WeaponID>();
		lastRandomizedWeaponID=WeaponID.None;
	}
	public void MoveWeaponButtonOut()
	{
		GHTool.StopAnimation(gameObject);
		GHTool.MoveOut(gameObject, true);
	}
	public void ToggleButtonUseState(bool isUseable)
	{
		if(isUseable)
		{
			iconSprite.color=Color.white;
		}
		else
		{
			Color newColor=Color.gray;
			newColor.a=0.5f;
			iconSprite.color=newColor;
		}
	}
	public void SetWeaponIcon(WeaponID weaponID, bool stopRandomization=true)
	{
		string weaponName=weaponID.ToString();
		iconSprite.spriteId=iconSprite.GetSpriteIdByName("WeaponIcon"+weaponName);
		
		// CancelInvoke stops the self-rescheduling RandomizeWeaponIcon chain. The randomizer
		// passes false here so it does not cancel itself.
		if(stopRandomization)CancelInvoke("RandomizeWeaponIcon");
	}
	
	public void RandomizeWeaponIcon()
	{
		if(currentWeaponList.Count==0)currentWeaponList=WeaponShopModel.instance.GetAllSelectedWeapons();
		
		// At least two weapons are needed. With only one, the loop below could never pick an ID
		// different from the last one once that weapon has been shown.
		if(!(currentWeaponList==null || currentWeaponList.Count<2))
		{
			WeaponID selectedWeaponID=lastRandomizedWeaponID;
			while(selectedWeaponID==lastRandomizedWeaponID)
			{
				selectedWeaponID=currentWeaponList[Random.Range(0, currentWeaponList.Count)];
			}
			lastRandomizedWeaponID=selectedWeaponID;
			
			SetWeaponIcon(selectedWeaponID, false);
			// Reschedules itself every 0.1 s, so the icon keeps cycling until SetWeaponIcon is
			// called with stopRandomization left true.
			Invoke("RandomizeWeaponIcon", 0.1f);
		}
	}
	
	public void ButtonHeldHandler(tk2dButton iButton)
	{
		if(RaceController.instance.localPlayerDirector==null)return;
		
		// timer grows by the frame time on every call while the button is held. Example: after 18
		// frames of about 0.0167 s each it passes 0.3, and the slow starts.
		timer+=Time.deltaTime;
		
		if(localPlayer==null)
		{
			localPlayer=RaceController.instance.localPlayerDirector.characterState;
		}
		
		if(localPlayer!=null && timer>=TIME_TO_SLOW)
		{
			localPlayer.SetCharacterSlowedFromButton(true);
			doShakeAnimation=true;
		}
	}
	public void ButtonUpHandler(tk2dButton iButton)
	{
		if(RaceController.instance.localPlayerDirector==null)return;
		
		if(localPlayer==null)
		{
			localPlayer=RaceController.instance.localPlayerDirector.characterState;
		}
		
		if(localPlayer!=null)
		{
			// On stage 0 a release also unblocks jumping and removes the tutorial overlay. It is
			// removed at once if present, otherwise after a one-second delay.
			if(StageController.instance.currentSetStageID==0)
			{
				RaceController.instance.localPlayerDirector.UnBlockJump();
				if(GetComponentInChildren<TutorialScreenScript>())
				{
					Destroy(GetComponentInChildren<TutorialScreenScript>().gameObject);
				}
				else
				{
					StartCoroutine(DestroyOverlaySoon());
				}
			}
			// The weapon fires on every release, however briefly the button was held; the slow is
			// then cleared.
			localPlayer.characterDirector.UseHeldWeapon();
			localPlayer.SetCharacterSlowedFromButton(false);
		}
		// Resetting here makes each press start its own hold count from zero.
		timer=0.0f;
		doShakeAnimation=false;
	}
	
	IEnumerator DestroyOverlaySoon()
	{
		yield return new WaitForSeconds(1.0f);
		
		if(GetComponentInChildren<TutorialScreenScript>())
		{
			Destroy(GetComponentInChildren<TutorialScreenScript>().gameObject);
		}
	}
}
