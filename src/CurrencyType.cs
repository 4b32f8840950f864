public enum CurrencyType
{
	// Gold first: StatDetailBubbleScript treats Gold as the default.
	Gold,
	Beans,
	Diamond,
	Energy,
	GreenGem,
	CP,
	XP
}
