/*
 * Attaches a detail bubble to the stats-bar element that matches BubbleType, and destroys it when
 * the first touch ends or the left mouse button is released.
 */
using UnityEngine;

public class StatDetailBubbleScript : MonoBehaviour {

	public CurrencyType BubbleType;
	public Vector3 LocalPosDisplacement;

	// Use this for initialization
	protected virtual void Awake () {
		// Currency types not listed in the switch keep the gold bar; the bubble is parented to the
		// chosen bar and offset by LocalPosDisplacement in its local space.
		CurrencyBar statsBar = StatsBar.instance.playerGoldBar;
		switch(BubbleType)
		{
		case CurrencyType.Gold:
			statsBar = StatsBar.instance.playerGoldBar;
			break;
		case CurrencyType.Beans:
			statsBar = StatsBar.instance.playerBeansBar;
			break;
		case CurrencyType.Energy:
			statsBar = StatsBar.instance.playerEnergyBar;
			break;
		case CurrencyType.CP:
			statsBar = StatsBar.instance.playerCPBar;
			break;
		case CurrencyType.XP:
			statsBar = StatsBar.instance.playerEXPBar;
			break;
		}

		transform.parent = statsBar.transform;
		transform.localPosition = LocalPosDisplacement;
	}

	protected virtual void Update()
	{
		bool destroy = false;
		int tc = Input.touchCount;
		if(tc >= 1)
		{
			Touch theTouch = Input.GetTouch(0);
			if(theTouch.phase == TouchPhase.Ended)
			{
				destroy = true;
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			destroy = true;
		}
		
		if(destroy)
		{
			// DestroyThis is virtual, so subclasses can replace how the bubble is removed.
			DestroyThis();
			destroy = false;
		}
	}

	protected virtual void DestroyThis()
	{
		Destroy(gameObject);
	}
}
