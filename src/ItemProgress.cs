/// <summary>
/// Bits of Upgradables.CheckCanUpgrade (4 max level, 8 player level too low, 16 short of currency; 2 is the bit
/// CheckCanUpgrade leaves free). Callers mask its int result with them, so they convert to and from int.
/// </summary>
public struct ItemProgress
{
	public static readonly ItemProgress NotEnoughGems = 2;
	public static readonly ItemProgress WeaponMaxed = 4;
	public static readonly ItemProgress TooLowPlayerLevel = 8;
	public static readonly ItemProgress NotEnoughGold = 16;

	private int value;

	public static implicit operator int(ItemProgress iProgress) { return iProgress.value; }
	public static implicit operator ItemProgress(int iValue) { ItemProgress progress; progress.value = iValue; return progress; }
}
