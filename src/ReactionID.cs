public enum ReactionID
{
	// First, so a weapon whose reaction is not set gets the plain ragdoll reaction.
	ExplodeAwayFrom,
	NoReaction,
	NoRagdoll,
	RagdollOnly,
	InheritVelocity,
	FlipUpwards,
	LaunchForward,
	LaunchBack,
	DraggedUpAndDown,
	FallHole,
	Burn,
	HomingMissileReaction,
	FakeItemBoxReaction,
	SpearStickToRagdoll
}
