/// <summary>
/// Lists the main camera's modes, from outside a race through tracking to after it.
/// </summary>
public enum MainCameraState
{
	NotInRace,
	RaceStart,
	TrackingCharacter,
	TrackCharacterAbove,
	TrackCharacterBelow,
	TrackRagdoll,
	TrackRagdollAbove,
	TrackRagdollBelow,
	TrackSoul,
	EndingRace,
	PostRace
}
