/// <summary>
/// The bits of UpgradableBuildings.CheckCanUpgrade. Callers compare them with its int result, so the codes
/// convert to and from int.
/// </summary>
public struct eErrorCodes
{
	public static readonly eErrorCodes NoError = 0;
	public static readonly eErrorCodes Busy = 1;
	public static readonly eErrorCodes MaxLevel = 4;
	public static readonly eErrorCodes LevelLocked = 8;
	public static readonly eErrorCodes NotEnoughCurrency = 16;
	public static readonly eErrorCodes NotSynced = 32;

	private int value;

	public static implicit operator int(eErrorCodes iCode) { return iCode.value; }
	public static implicit operator eErrorCodes(int iValue) { eErrorCodes code; code.value = iValue; return code; }
}
