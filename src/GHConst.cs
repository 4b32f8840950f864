using UnityEngine;

/// <summary>
/// Constants shared across the game.
/// </summary>
public static class GHConst
{
	/// <summary>
	/// Number of AcademyType values, None included; loops over the academy types run 0 to 5.
	/// </summary>
	public const int ACADEMY_TYPE_COUNT = 6;

	/// <summary>
	/// Number of RingStatType values; loops over the ring stats run 0 to 9.
	/// </summary>
	public const int RING_STATS_COUNT = 10;

	/// <summary>
	/// Costumes a bot picks from at random: the first costume of each character a player can
	/// race with (LordRemus and Thief are bots of their own).
	/// </summary>
	public static readonly CharacterCustomization[] botCostumes = {
		CharacterCustomization.CliffCostume1,
		CharacterCustomization.PrincessCostume1,
		CharacterCustomization.BruteCostume1,
		CharacterCustomization.SpennyCostume1,
		CharacterCustomization.AsukaCostume1,
		CharacterCustomization.VegoCostume1,
		CharacterCustomization.TuckCostume1,
		CharacterCustomization.OliveCostume1,
		CharacterCustomization.JaqCostume1,
		CharacterCustomization.OldManCostume1,
		CharacterCustomization.NatashaCostume1
	};

	/// <summary>
	/// Field of the server's time reply that holds the server time as a string.
	/// </summary>
	public const string field_server_time = "server_time";

	/// <summary>
	/// Where an object is parked while it is not shown: far from every camera.
	/// </summary>
	public static readonly Vector3 POSITION_OFF_SCREEN = new Vector3(-10000f, -10000f, 0f);

	/// <summary>
	/// Depth (z) of weapons and effects, indexed by WeaponZOrder: behind the stage, on the stage,
	/// in front of everything; then the ground patches mounts leave, just behind the runners
	/// (which race at z 0). Larger z is further from the camera. All stay within half a unit of
	/// the runners, so a weapon's collider still meets theirs.
	/// </summary>
	public static readonly float[] WEAPON_ZEDS = { 0.4f, 0.2f, -0.4f, 0.1f };
}
