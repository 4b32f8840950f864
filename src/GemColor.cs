public enum GemColor
{
	// RingShopModel rebuilds colours from 0, 1, 2, ..., so the values run from 0 with no gaps.
	Red,
	Green,
	Blue,
	Purple
}
