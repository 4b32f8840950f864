public enum CharacterCustomization
{
	// 0: none. Names are <CharacterID>Costume<N>; the numbers are stored by the server and in
	// Documents/CharacterCustomizationInfo.
	None,
	CliffCostume1,
	PrincessCostume1,
	BruteCostume1,
	SpennyCostume1,
	AsukaCostume1,
	VegoCostume1,
	TuckCostume1,
	OliveCostume1,
	JaqCostume1,
	OldManCostume1,
	NatashaCostume1,
	LordRemusCostume1,
	ThiefCostume1
}
