/// <summary>
/// Lists five kinds of purchase, numbered 0 to 4 in this order.
/// </summary>
public enum PurchaseType
{
	Purchase,
	Upgrade,
	InstantUpgrade,
	SpeedUp,
	Evolve
}
