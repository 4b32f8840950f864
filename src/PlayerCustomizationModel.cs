/*
 * Holds the player's character customizations: the diamond cost of each, which ones are unlocked,
 * and which one is equipped. The equipped character is derived from that customization's enum
 * name. Costs are read from a text resource in Start. Unlocked sets are filled from a server list
 * or from successful purchases. Purchases and equips go through ServerController with the
 * customization passed as the sender ID. The result callbacks cast it back, update state and fire
 * the static update delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCustomizationModel : MonoBehaviour
{
	public static PlayerCustomizationModel instance;
	
	/// <summary>
	/// Static delegate, fired after an equip, an unlock or a server selection sync.
	/// </summary>
	public static System.Action characterCustomizationUpdateDelegate;
	
	private bool synced = false;
	
	public CharacterID currentCharacter
	{
		get { return GetCharacterByCustomization(currentCharacterCustomization); }
	}
	
	public CharacterCustomization currentCharacterCustomization {get; private set;}
	
	public bool Synced {get {return synced;}}
	
	private Dictionary<CharacterID, bool> unlockedCharacters = new Dictionary<CharacterID, bool>();
	
	private Dictionary<CharacterCustomization, bool> unlockedCustomizations = new Dictionary<CharacterCustomization, bool>();
	private Dictionary<CharacterCustomization, Currency> customizationCosts = new Dictionary<CharacterCustomization, Currency>();
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{
		InitializeCustomizationInfo();
	}	
	
	/// <summary>
	/// Each non-blank line is parsed as a row with columns ID, enum name and diamond cost, and the
	/// header row whose first column is "ID" is skipped. Non-numeric text, a short row or a
	/// duplicate ID throws, through int.Parse, array indexing or Dictionary.Add.
	/// </summary>
	private void InitializeCustomizationInfo()
	{
		// Turn file into Dictionary key: CharacterCustomization value: Currency
		string finalPath = "Documents/CustomizationInfo";
		string rawText = FileModel.instance.LoadTextResource(finalPath);
				
		if (rawText == null)
		{
			Debug.LogError ("Can't load " + finalPath);
			return;
		}
		
		string[] rawRows = rawText.Split(new char[]{'\n'});
		
		foreach (string rawRow in rawRows)
		{
			if (rawRow.Trim() == string.Empty) continue;
			
			string[] rowData = GHTool.ParseRow(rawRow);
			
			if (rowData[0].Trim() == "ID") continue;
			
			CharacterCustomization customization = (CharacterCustomization)int.Parse(rowData[0].Trim());
			
			// A name mismatch is only logged, and the row is still stored under the numeric ID.
			if (customization.ToString() != rowData[1].Trim())
			{
				Debug.LogError("Customization info is incorrect at " + rowData[1]);
			}
			
			// The cost column goes in as the last Currency constructor argument, with the others
			// zero.
			Currency newCost = new Currency(0, 0, 0, int.Parse(rowData[2].Trim()));
			
			customizationCosts.Add(customization, newCost);
		}
	}
	
	/// <summary>
	/// Only adds entries and never clears them. A null list leaves Synced unchanged, while an empty
	/// list still marks the model as synced. Each entry's string form must parse as the enum's
	/// integer value.
	/// </summary>
	public void SyncUnlockedCustomizations(List<object> purchasedCustomizations)
	{
		if (purchasedCustomizations == null)
		{
			return;
		}
		
		foreach(object customization in purchasedCustomizations)
		{
			CharacterCustomization characterCustom = (CharacterCustomization)int.Parse(customization.ToString());
			
			CharacterID monID = GetCharacterByCustomization(characterCustom);
			
			unlockedCharacters[monID] = true;
			unlockedCustomizations[characterCustom] = true;		
		}
		synced = true;		
	}
	
	public void SyncSelectCustomization(int selected)
	{
		currentCharacterCustomization = (CharacterCustomization)selected;
		if (characterCustomizationUpdateDelegate != null) characterCustomizationUpdateDelegate();
	}
	
	public bool UnlockCharacter(CharacterCustomization newCustomization)
	{
		return UnlockCustomization(newCustomization);
	}	
		
	/// <summary>
	/// Returning true means the purchase request was sent, not that the unlock finished. Currency
	/// is charged only in the success callback. A customization with no cost entry skips the
	/// diamond check.
	/// </summary>
	public bool UnlockCustomization(CharacterCustomization newCustomization)
	{
		if (unlockedCustomizations.ContainsKey(newCustomization) && unlockedCustomizations[newCustomization])
		{
			Debug.Log("Customization is already unlocked.");
			return false;
		}
		
		if (customizationCosts.ContainsKey(newCustomization))
		{
			if (!PlayerModel.instance.CheckIfEnoughDiamond(customizationCosts[newCustomization].Diamonds,"Customization."+newCustomization.ToString()))
			{
				Debug.Log("Not enough currency for this purchase.");
				return false;
			}
		}
			
		ServerController.instance.PurchaseCustomization(newCustomization, UnlockCustomizationSuccessful, null, newCustomization);
			
		return true;
	}
	
	private void UnlockCustomizationSuccessful(Dictionary<string,object> iResult, object iSenderID)
	{
		CharacterCustomization newCustomization = (CharacterCustomization) iSenderID;
		// The cost lookup uses the indexer, so it expects this customization to have a cost entry.
		PlayerModel.instance.ChargeCurrency(customizationCosts[newCustomization]);
		AnalyticsModel.instance.LogItemPurchase(newCustomization.ToString(), customizationCosts[newCustomization]);
		UnlockCustomizationAction(newCustomization);
		this.currentCharacterCustomization = newCustomization;
		
		// Listeners are notified once inside UnlockCustomizationAction and again here, after the
		// purchase also becomes the equipped customization.
		if (characterCustomizationUpdateDelegate != null) characterCustomizationUpdateDelegate();
	}

	public void UnlockCustomizationAction(CharacterCustomization iCharacterCustomization)
	{
		unlockedCharacters[GetCharacterByCustomization(iCharacterCustomization)] = true;
		unlockedCustomizations[iCharacterCustomization] = true;
		
		if (characterCustomizationUpdateDelegate != null) characterCustomizationUpdateDelegate();
	}
	
	public void SelectCharacterCustomization(CharacterCustomization newCustomization)
	{
		ServerController.instance.EquipCustomization(newCustomization, SelectCharacterCustomizationSuccessful, null, newCustomization);
	}
	
	private void SelectCharacterCustomizationSuccessful(Dictionary<string,object> iResult, object iSenderID)
	{
		// The equipped customization changes only after the server confirms, carried back through
		// the sender ID.
		this.currentCharacterCustomization = (CharacterCustomization) iSenderID;		
		if (characterCustomizationUpdateDelegate != null) characterCustomizationUpdateDelegate();
	}
	
	public bool IsCharacterUnlocked(CharacterID characterID)
	{
		if (unlockedCharacters.ContainsKey(characterID))
		{
			return unlockedCharacters[characterID];
		}
		return false;
	}
	
	public bool IsCustomizationUnlocked(CharacterCustomization characterCustomization)
	{
		if (unlockedCustomizations.ContainsKey(characterCustomization))
		{
			return unlockedCustomizations[characterCustomization];
		}
		return false;
	}
	
	public Currency GetCustomizationCost(CharacterCustomization characterCustomization)
	{
		if (customizationCosts.ContainsKey(characterCustomization))
		{
			return customizationCosts[characterCustomization];
		}
		return new Currency();
	}
	
	/// <summary>
	/// Takes the part of the enum name before "Costume" and looks it up in CharacterID. A value
	/// named FooCostume2, for example, gives Foo. A name without "Costume", or one with no matching
	/// character, gives CharacterID.None.
	/// </summary>
	public static CharacterID GetCharacterByCustomization(CharacterCustomization customization)
	{
		string customID = customization.ToString ();
		int index = customID.IndexOf("Costume");
			
		if (index == -1) 
			return CharacterID.None;
				
		string characterString = customID.Remove(index);
			
		object enumResult = GHTool.GetEnum(typeof(CharacterID), characterString);
			
		if (enumResult != null) 
			return (CharacterID)enumResult;
		
		return CharacterID.None;
	}
	
	public static List<CharacterCustomization> GetCharacterCustomizationList(CharacterID characterID)
	{		
		List<CharacterCustomization> characterCustomizationList = new List<CharacterCustomization>();
		
		// Results follow the enum's declaration order.
		foreach (CharacterCustomization cc in System.Enum.GetValues(typeof(CharacterCustomization)))
		{
			if ( GetCharacterByCustomization(cc) == characterID) characterCustomizationList.Add(cc);
		}
		
		return characterCustomizationList;
	}
	
	public static List<CharacterCustomization> GetCharacterCustomizationListForCustomizationPanel(CharacterID characterID)
	{
		List<CharacterCustomization> characterCustomizationList = new List<CharacterCustomization>();
		
		foreach (CharacterCustomization cc in System.Enum.GetValues(typeof(CharacterCustomization)))
		{			
			if (GetCharacterByCustomization(cc) == characterID) characterCustomizationList.Add(cc);
		}
		
		return characterCustomizationList;
	}
	
	public void AssignCharacterFromStartPanel(CharacterID character)
	{
		// Equips the character's first customization in enum order; a character with no
		// customizations makes the [0] index throw.
		currentCharacterCustomization = GetCharacterCustomizationList(character)[0];
	}
}
