using System;
using UnityEngine;

/// <summary>
/// The bubble that bobs over a town building to say something is waiting there: an upgrade, gold
/// to collect, a weapon to buy... Each BubbleType is switched on or off on its own; the bubble
/// shows the first one on, in BubbleType order, and hides when none is.
/// </summary>
public class FloatingBubbleScript : MonoBehaviour
{
	public GameObject bubble;
	public tk2dSprite icon;
	/// <summary>
	/// The lower half of a ring icon; hidden for any other icon.
	/// </summary>
	public tk2dSprite iconBottom;

	public float floatHeight = 0.2f;
	public float floatSpeed = 3f;

	private bool[] shownTypes = new bool[Enum.GetValues(typeof(BubbleType)).Length];
	private string[] spriteNames = new string[Enum.GetValues(typeof(BubbleType)).Length];
	private string[] bottomSpriteNames = new string[Enum.GetValues(typeof(BubbleType)).Length];
	private float baseY;

	void Awake()
	{
		baseY = transform.localPosition.y;
		UpdateBubble();
	}

	void Update()
	{
		Vector3 pos = transform.localPosition;
		pos.y = baseY + Mathf.Sin(Time.time * floatSpeed) * floatHeight;
		transform.localPosition = pos;
	}

	/// <summary>
	/// Sets the height the bubble bobs around, which depends on the building's graphic.
	/// </summary>
	public void setY(float iY)
	{
		baseY = iY;
	}

	public void SetBubble(BubbleType iType, bool iShow)
	{
		SetBubbleWithSprite(iType, iShow, "Bubble" + iType.ToString());
	}

	public void SetBubbleWithSprite(BubbleType iType, bool iShow, string iSpriteName)
	{
		shownTypes[(int)iType] = iShow;
		spriteNames[(int)iType] = iSpriteName;
		bottomSpriteNames[(int)iType] = null;
		UpdateBubble();
	}

	/// <summary>
	/// A ring is drawn in two halves, named after its colour and level like the ring shop's icons.
	/// </summary>
	public void SetRingBubbleWithSprites(BubbleType iType, bool iShow, Ring iRing)
	{
		shownTypes[(int)iType] = iShow;
		spriteNames[(int)iType] = "Ring" + iRing.color.ToString() + iRing.level.ToString() + "Icon";
		bottomSpriteNames[(int)iType] = "RingBottom" + iRing.level.ToString() + "Icon";
		UpdateBubble();
	}

	private void UpdateBubble()
	{
		int shownType = Array.IndexOf(shownTypes, true);
		bubble.SetActive(shownType >= 0);
		if (shownType < 0) return;

		icon.SetSprite(spriteNames[shownType]);
		iconBottom.gameObject.SetActive(bottomSpriteNames[shownType] != null);
		if (bottomSpriteNames[shownType] != null)
		{
			iconBottom.SetSprite(bottomSpriteNames[shownType]);
		}
	}
}
