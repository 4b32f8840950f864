/*
 * Tints a character's sprite, and optionally its mount, with a color that later fades back to
 * white, and resets both to white on death. ChangeColor applies the tint at once, keeping each
 * material's alpha. It enables the component and schedules StartFade after the given duration.
 * Update then raises red, green and blue toward 1 at fadeRate per second and disables the
 * component once everything affected is white. Start caches both materials from the
 * CharacterDirector and disables the component so Update does nothing until a tint is applied.
 */
using UnityEngine;

public class CharacterColor : MonoBehaviour {
	
	protected Material material_character = null;
	protected Material material_mount = null;
	protected bool startFading = false;
	protected bool affectsMount = false;
	protected float fadeRate = 0;
	
	protected void Start()
	{
		// The director's character sprite and mount sprite must already exist here, since their
		// materials are read directly.
		CharacterDirector characterDirector = GetComponent<CharacterDirector>();
		
		if(characterDirector != null)
		{
			material_character = characterDirector.characterAnimation.characterLWFSprite.renderer.material;
			material_mount = characterDirector.mountAnimation.mountSprite.renderer.material;

			characterDirector.characterDeathDelegate += CharacterDeathHandler;
		}
		
		enabled = false;
	}
	
	protected void Update()
	{
		if(startFading == true)
		{
			Color tempColor;
			// E.g. fadeRate 2 at 60 fps adds about 0.033 per frame, so a pure red tint (1,0,0)
			// returns to white about 0.5 seconds after fading starts.
			float currentFadeRate = fadeRate * Time.deltaTime;
			
			
			if(material_character != null)
			{
				tempColor = material_character.color;
				if(tempColor.r < Color.white.r)
				{
					tempColor.r += currentFadeRate;
				}
				
				if(tempColor.b < Color.white.b)
				{
					tempColor.b += currentFadeRate;
				}
				
				if(tempColor.g < Color.white.g)
				{
					tempColor.g += currentFadeRate;
				}
				
				//make sure values aren't beyond their limit
				//this prevents flashing when the material's color hit white.
				if(tempColor.r > Color.white.r)
				{
					tempColor.r = Color.white.r;
				}
				
				if(tempColor.b > Color.white.b)
				{
					tempColor.b = Color.white.b;
				}
				
				if(tempColor.g > Color.white.g)
				{
					tempColor.g = Color.white.g;
				}
				
				material_character.color = tempColor;
			}
			
			if(affectsMount == true && material_mount != null)
			{
				tempColor = material_mount.color;
				if(tempColor.r < Color.white.r)
				{
					tempColor.r += currentFadeRate;
				}
				
				if(tempColor.b < Color.white.b)
				{
					tempColor.b += currentFadeRate;
				}
				
				if(tempColor.g < Color.white.g)
				{
					tempColor.g += currentFadeRate;
				}
				
				//make sure values aren't beyond their limit
				//this prevents flashing when the material's color hit white.
				if(tempColor.r > Color.white.r)
				{
					tempColor.r = Color.white.r;
				}
				
				if(tempColor.b > Color.white.b)
				{
					tempColor.b = Color.white.b;
				}
				
				if(tempColor.g > Color.white.g)
				{
					tempColor.g = Color.white.g;
				}
				
				material_mount.color = tempColor;
			}
			// Disables only once the character is white and, when the mount is affected, the mount
			// too.
			if(material_character.color == Color.white)
			{
				if(!affectsMount || material_mount.color == Color.white)
				{
					enabled = false;
				}
			}
		}
	}

	void OnDestroy()
	{
		CharacterDirector characterDirector = GetComponent<CharacterDirector>();
		
		if(characterDirector != null)
		{
			characterDirector.characterDeathDelegate -= CharacterDeathHandler;
		}
	}
	
	/// <summary>
	/// Clearing startFading and cancelling the pending Invoke makes a new tint hold for its full
	/// duration, even if an earlier tint was still waiting or already fading.
	/// </summary>
	public void ChangeColor(Color color, float duration, float fadeRate, bool affectsMount = true)
	{
		Color tempColor = color;
		
		if(material_character != null)
		{
			tempColor.a = material_character.color.a;
			material_character.color = tempColor;
		}
		
		if(affectsMount == true && material_mount != null)
		{
			tempColor.a = material_mount.color.a;
			material_mount.color = tempColor;
		}

		this.fadeRate = fadeRate;
		startFading = false;
		this.affectsMount = affectsMount;
		enabled = true;
		
		//reset invoke
		CancelInvoke();
		Invoke ("StartFade", duration);
	}
	
	protected void StartFade()
	{
		startFading = true;
	}
	
	/// <summary>
	/// Resets both materials to white; both take the character material's alpha.
	/// </summary>
	protected void CharacterDeathHandler(CharacterDirector cd, ReactionID reaction, float deathTime)
	{
		Color tempColor = Color.white;
		tempColor.a = material_character.color.a;
		material_character.color = tempColor;
		material_mount.color = tempColor;
	}
}
