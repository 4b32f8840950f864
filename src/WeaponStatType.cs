/// <summary>
/// Kinds of weapon statistic: creation timing, slowing, boosting, kill time, radius and active
/// time.
/// </summary>
public enum WeaponStatType
{
	timeBetweenCreation,
	numberToCreateByLevel,
	weaponInfo,
	isSlowWeapon,
	slowAmount,
	deccelerationRate,
	slowDuration,
	killTime,
	boostAmount,
	boostRate,
	boostDuration,
	attackRadius,
	activeTime
}
