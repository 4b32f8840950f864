public enum CharacterCustomization
{
	// 0: none. Names are <CharacterID>Costume<N>, each character's costumes together and in order:
	// Costume1 is the character itself (bought with it, the one a starting character gets; the
	// first in enum order is what GetCharacterCustomizationList(...)[0] gives), Costume2 and 3 its
	// costumes; the customization panel shows three for each character, one for Natasha. The
	// numbers are stored by the server and in Documents/CustomizationInfo.
	None,
	CliffCostume1,
	CliffCostume2,
	CliffCostume3,
	PrincessCostume1,
	PrincessCostume2,
	PrincessCostume3,
	BruteCostume1,
	BruteCostume2,
	BruteCostume3,
	SpennyCostume1,
	SpennyCostume2,
	SpennyCostume3,
	AsukaCostume1,
	AsukaCostume2,
	AsukaCostume3,
	VegoCostume1,
	VegoCostume2,
	VegoCostume3,
	TuckCostume1,
	TuckCostume2,
	TuckCostume3,
	OliveCostume1,
	OliveCostume2,
	OliveCostume3,
	JaqCostume1,
	JaqCostume2,
	JaqCostume3,
	OldManCostume1,
	OldManCostume2,
	OldManCostume3,
	NatashaCostume1,
	LordRemusCostume1,
	ThiefCostume1
}
