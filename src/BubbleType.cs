/// <summary>
/// Seven bubble kinds, each naming a ready state such as CanUpgrade.
/// </summary>
public enum BubbleType
{
	CanUpgrade,
	HasResource,
	CanBuyWeapon,
	CanHatch,
	CanEvolve,
	CanWeld,
	RingReady
}
