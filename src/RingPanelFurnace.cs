using UnityEngine;

/// <summary>
/// Furnace slot for a ring: empty, welding (no ring art) or open (ring ready, art shown).
/// </summary>
public class RingPanelFurnace : MonoBehaviour 
{
	public tk2dSprite ringIcon;
	public tk2dSprite ringIconBottom;
	public tk2dSprite furnaceImage;
	public tk2dButton buttonScript;
	
	/// <summary>
	/// Furnace sprite names are this prefix plus the FurnaceState name, e.g.
	/// "RingPanelFurnaceWelding".
	/// </summary>
	private string furnaceImageTitle = "RingPanelFurnace";
	
	private System.DateTime endWeldTime;
	
	private bool emptyButton = true;
	
	public Ring buttonRing {get; private set;}
	
	private FurnaceState state;
	public enum FurnaceState
	{
		Empty,
		Welding,
		Open
	};
	
	private void Start()
	{
		if(buttonScript != null)
		{
			buttonScript.ButtonPressedEvent += RingShopButtonHandler;
			
			//somehow sometimes it doesn't get set
			if(HUD.instance != null)
			{
				buttonScript.viewCamera = HUD.instance.hudCamera;
			}
		}
	}

	//Initializes this furnace to an empty state with no image
	public void InitializeRingFurnaceEmpty()
	{
		state = FurnaceState.Empty;
		furnaceImage.spriteId = furnaceImage.GetSpriteIdByName(furnaceImageTitle + state.ToString());
		ringIconBottom.gameObject.SetActive(false);
		buttonRing =  null;
	}
	
	//Initializes the RingPanelFurnace with the proper Furnace image in the proper state, if there is a ring in it it will be set up as well.
	public void InitializeRingFurnace(Ring inputRing, bool isWelding)
	{		
		buttonRing = inputRing;
		if(buttonRing != null)
		{
			if(isWelding)
			{
				state = FurnaceState.Welding;
				// A welding ring shows only the furnace image, so the ring base is hidden.
				ringIconBottom.gameObject.SetActive(false);
			}
			else
			{
				state = FurnaceState.Open;
				// The old ring icon sprite is left unchanged when these checks fail.
				if(ringIcon != null && ringIconBottom != null && buttonRing.level > 0)
				{
					ringIconBottom.gameObject.SetActive(true);
					
					int tempSpriteId = ringIcon.GetSpriteIdByName("Ring" + buttonRing.color.ToString() + buttonRing.level.ToString() + "Icon");
					ringIcon.spriteId = tempSpriteId;
					
					ringIcon.gameObject.transform.localPosition = RingShopPanel.ringGemPositions[buttonRing.level - 1] * ringIcon.scale.x;
					
					tempSpriteId = ringIconBottom.GetSpriteIdByName("RingBottom" + buttonRing.level.ToString() + "Icon");
					ringIconBottom.spriteId = tempSpriteId;
				}
			}
		}
		else
		{
			// A null ring resets the slot to empty, so taps are ignored.
			state = FurnaceState.Empty;
		}

		furnaceImage.spriteId = furnaceImage.GetSpriteIdByName(furnaceImageTitle + state.ToString());
	}
	
	//The button has been pressed, select the ring so that it is displayed on the actual ring shop panel
	void RingShopButtonHandler(tk2dButton sender)
	{
		//Ignore attempts to access empty buttons 
		if(state == FurnaceState.Empty)
		{
			return;
		}
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if(RingShopPanel.instance != null) RingShopPanel.instance.SelectRing(buttonRing);
	}

	
}
