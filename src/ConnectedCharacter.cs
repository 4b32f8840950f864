/// <summary>
/// Holds the details of one connected player, such as view ID, name, level, avatar, customization,
/// mount and bot flag. The constructor copies every argument into a property whose setter is
/// private, so outside code can read the values but cannot change them.
/// </summary>
public class ConnectedCharacter
{
	/// <summary>
	/// No argument is checked, so null names or IDs are stored exactly as passed.
	/// </summary>
	public ConnectedCharacter(int ownerViewID, string playerName, int playerLevel, int avatarID, CharacterCustomization characterID, MonsterID mountID, int mountEvolve, bool isBot, string facebookID) {
		this.ownerViewID = ownerViewID;
		this.playerName = playerName;
		this.playerLevel = playerLevel;
		this.avatarID = avatarID;
		this.characterID = characterID;
		this.mountID = mountID;
		this.mountEvolve = mountEvolve;
		this.isBot = isBot;
		this.facebookID = facebookID;
	}
	
	public int ownerViewID { get; private set; }
	public string playerName { get; private set; }
	public int playerLevel { get; private set; }
	public int avatarID { get; private set; }
	public CharacterCustomization characterID { get; private set; }
	public MonsterID mountID { get; private set; }
	public int mountEvolve { get; private set; }
	public bool isBot { get; private set; }
	public string facebookID { get; private set; }
}
