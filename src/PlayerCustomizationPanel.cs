/*
 * Builds a town panel where the player browses characters, picks unlocked customizations and is
 * offered a purchase for locked ones. The first LoadPanel creates one character button per
 * character anchor and one customization button per customization anchor and wires their press
 * events. Later loads only re-show the model's current character. ViewCharacter is the central
 * routine: it swaps which character button is enlarged, fills the customization buttons from the
 * model's list, lays them out with SetButtonNumber and updates the description. panelCharacterID
 * is state shared by the button handlers, the model-update callback and UpdateLanguage, and
 * purchaseCustomization carries the chosen item from the button press to the confirmation handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCustomizationPanel : TownPanel{
    /// <summary>
    /// One character button is created under each anchor; anchors beyond the available character
    /// list get a button with CharacterID.None.
    /// </summary>
    public Transform[] characterButtonPositions;
    /// <summary>
    /// SetButtonNumber reads one of five offsets per entry, so this array is expected to hold at
    /// most five anchors.
    /// </summary>
    public Transform[] customizationButtonPositions;
    public GameObject characterButtonPrefab;
    public GameObject customizationButtonPrefab;
    public SpriteText descriptionText;
    
    /// <summary>
    /// Local x spacing between neighbouring customization buttons; with three buttons and 4.5 the
    /// anchors sit at -4.5, 0 and 4.5.
    /// </summary>
    public float customizationButtonXDistance = 4.5f;
    
    /// <summary>
    /// Character currently shown, used as the key into characterButtonDictionary; it is None until
    /// a character is viewed.
    /// </summary>
    private CharacterID panelCharacterID;
    /// <summary>
    /// Only real characters are keys; empty slots are left out.
    /// </summary>
    private Dictionary<CharacterID, CharacterShopButton> characterButtonDictionary;
    /// <summary>
    /// Customization awaiting confirmation, set in CustomizationButtonHandler and read by
    /// PurchasePanelYesButtonHandler.
    /// </summary>
    private CharacterCustomization purchaseCustomization;
    
    /// <summary>
    /// Set in Awake, so the most recently awoken panel is the one reachable here.
    /// </summary>
    public static PlayerCustomizationPanel instance;
    
    void Awake()
    {
        instance = this;
    }
    
    protected override void Start(){
        base.Start();
        
        // Model changes re-run ViewCharacter for the shown character. The new delegate created in
        // OnDestroy still removes this one, because delegate equality compares target and method.
        PlayerCustomizationModel.characterCustomizationUpdateDelegate += new System.Action(PlayerCustomizationUpdateHandler);
        LocalizationModel.languageChangedDelegate += UpdateLanguage;
        // Runs once at start so fonts and texts are set before any language change happens.
        UpdateLanguage();
    }
    
    void OnDestroy()
    {
        PlayerCustomizationModel.characterCustomizationUpdateDelegate -= new System.Action(PlayerCustomizationUpdateHandler);
        LocalizationModel.languageChangedDelegate -= UpdateLanguage;
    }
    
    public override void LoadPanel(){
        // Buttons already exist, so only the view is refreshed to the model's current character.
        if (loaded){
            ViewCharacter(PlayerCustomizationModel.instance.currentCharacter);
        }
        else {
            base.LoadPanel();
            
            // Both loaders must run before ViewCharacter, which indexes characterButtonDictionary
            // and looks for CustomizationShopButton children under the customization anchors.
            LoadCharacters();
            LoadCustomizationButtons();
            
            // Set Current Character
            if(PlayerCustomizationModel.instance.currentCharacter != CharacterID.None){
                ViewCharacter(PlayerCustomizationModel.instance.currentCharacter);
            }
            else {
                // Falls back to Cliff when the model has no current character yet.
                ViewCharacter(CharacterID.Cliff);
            }
        }
    }
    
    public void LoadCharacters(){
        if(characterButtonPositions != null){
            // Create Character Options
            CharacterID[] characterOptions;
            // At 1500 league points or more, Natasha is added as an eleventh option; below that,
            // ten characters are offered.
            if(PlayerModel.instance.leaguePoints >= 1500){
                CharacterID[] fogCharacterOptions = {CharacterID.Cliff, CharacterID.Princess, CharacterID.Brute, CharacterID.Spenny, CharacterID.Asuka, CharacterID.Vego, CharacterID.Tuck, CharacterID.Olive, CharacterID.Jaq, CharacterID.OldMan, CharacterID.Natasha};
                characterOptions = fogCharacterOptions;
            }
            else{
                CharacterID[] bronzeCharacterOptions = {CharacterID.Cliff, CharacterID.Princess, CharacterID.Brute, CharacterID.Spenny, CharacterID.Asuka, CharacterID.Vego, CharacterID.Tuck, CharacterID.Olive, CharacterID.Jaq, CharacterID.OldMan};
                characterOptions = bronzeCharacterOptions;
            }
            
            int numChars = characterOptions.Length;
            
            characterButtonDictionary = new Dictionary<CharacterID, CharacterShopButton>();
            
            int charIndex = 0;
            
            Camera cameraToUse = Camera.main;
            if(HUD.instance != null && HUD.instance.hudCamera != null){
                cameraToUse = HUD.instance.hudCamera;
            }
            
            // Anchor i gets characterOptions[i]; with fewer anchors than options, the remaining
            // characters get no button.
            foreach (Transform buttonTransform in characterButtonPositions){
                CharacterID characterToLoadPotentially = CharacterID.None;
                
                if(charIndex < numChars){
                    characterToLoadPotentially = characterOptions[charIndex];
                    charIndex ++;
                }
                
                // Pre-sets panelCharacterID so the following ViewCharacter does not try to shrink
                // it. If the model's character is None, this matches the empty slots and leaves it
                // None.
                if(characterToLoadPotentially == PlayerCustomizationModel.instance.currentCharacter){
                    panelCharacterID = characterToLoadPotentially;
                }
                
                GameObject characterButtonObject = (GameObject)Instantiate(characterButtonPrefab);
                if(characterButtonObject != null){
                    characterButtonObject.transform.position = buttonTransform.position;
                    // Parenting to the anchor lets anchor moves carry the button along.
                    characterButtonObject.transform.parent = buttonTransform;
                    
                    // Set Character ID on Button
                    CharacterShopButton characterShopButton = characterButtonObject.GetComponent<CharacterShopButton>();
                    if(characterShopButton != null){
                        characterShopButton.SetCharacterID(characterToLoadPotentially);
                    }
                    
                    // Add to Dictionary
                    if(characterToLoadPotentially != CharacterID.None){
                        // Dictionary.Add throws on a duplicate key; each option array lists every
                        // character once.
                        characterButtonDictionary.Add(characterToLoadPotentially, characterShopButton);
                    }
                    
                    tk2dButton button = characterButtonObject.GetComponent<tk2dButton>();
                    if(button != null){
                        button.ButtonPressedEvent += CharacterButtonHandler;
                        // Uses the HUD camera when one exists, otherwise the main camera, for this
                        // button's view camera.
                        button.viewCamera = cameraToUse;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds the panel first so the dictionary exists, then marks the owning character's button
    /// unlocked. A character with no button, such as Natasha below 1500 points, is ignored.
    /// </summary>
    public void UnlockCustomization(CharacterCustomization iCharacterCustomization){
        if(!loaded){
            LoadPanel();
        }
        
        CharacterID whatCharacter = PlayerCustomizationModel.GetCharacterByCustomization(iCharacterCustomization);
        
        if(characterButtonDictionary.ContainsKey(whatCharacter)){
            characterButtonDictionary[whatCharacter].SetCharacterUnlocked();
        }
    }
    
    /// <summary>
    /// Buttons are created without a customization; ViewCharacter assigns one to each.
    /// </summary>
    public void LoadCustomizationButtons(){
        if(customizationButtonPositions != null){
            Camera cameraToUse = Camera.main;
            if(HUD.instance != null && HUD.instance.hudCamera != null){
                cameraToUse = HUD.instance.hudCamera;
            }
            
            foreach (Transform buttonTransform in customizationButtonPositions){
                GameObject customizationButtonObject = (GameObject)Instantiate(customizationButtonPrefab);
                if(customizationButtonObject != null){
                    customizationButtonObject.transform.position = buttonTransform.position;
                    customizationButtonObject.transform.parent = buttonTransform;
                    
                    tk2dButton button = customizationButtonObject.GetComponent<tk2dButton>();
                    if(button != null){
                        button.ButtonPressedEvent += CustomizationButtonHandler;
                        button.viewCamera = cameraToUse;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Presses on empty slots or on the character already shown do nothing beyond the tap sound.
    /// </summary>
    void CharacterButtonHandler(tk2dButton sender){
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        
        CharacterID buttonCharacter = CharacterID.None;
        
        CharacterShopButton characterShopButton = sender.GetComponent<CharacterShopButton>();
        if(characterShopButton != null){
            buttonCharacter = characterShopButton.buttonCharacterID;
        }
        
        if(buttonCharacter != panelCharacterID && buttonCharacter != CharacterID.None){
            ViewCharacter(buttonCharacter);
        }
    }
    
    void ViewCharacter(CharacterID viewCharacter){
        // The previously shown button scales back to 1 over 0.3 seconds before the new one is
        // enlarged.
        if(panelCharacterID != CharacterID.None && panelCharacterID != viewCharacter){
            GHTool.ScaleTo(characterButtonDictionary[panelCharacterID].gameObject, Vector3.one, .3f);
        }
        
        panelCharacterID = viewCharacter;
        
        if(panelCharacterID == CharacterID.None)
            return;
            
        // The shown character's button grows to 1.2 times its size over 0.3 seconds.
        GHTool.ScaleTo(characterButtonDictionary[panelCharacterID].gameObject, Vector3.one * 1.2f, .3f);
        
        List<CharacterCustomization> customizationOptions = PlayerCustomizationModel.GetCharacterCustomizationListForCustomizationPanel(panelCharacterID);
        
        if(customizationOptions != null){
            // Three customizations are shown per character, one for Natasha.
            int numButtonsView = 3;
            
            int customizationIndex = 0;
            
            if(viewCharacter == CharacterID.Natasha){
                numButtonsView = 1;
            }
            
            // The first numButtonsView anchors take customizationOptions[0..] in order and the
            // rest get None, so the list must hold at least that many entries. A null anchor
            // returns at once, skipping layout and description.
            foreach (Transform customizationButtonTransform in customizationButtonPositions){
                if(customizationButtonTransform == null)
                    return;
                CharacterCustomization characterToLoadPotentially = CharacterCustomization.None;
                
                if(customizationIndex < numButtonsView){
                    characterToLoadPotentially = customizationOptions[customizationIndex];
                    customizationIndex++;
                }
                
                CustomizationShopButton shopButton = customizationButtonTransform.GetComponentInChildren<CustomizationShopButton>();
                
                if(shopButton != null){
                    shopButton.SetCharacterCustomization(characterToLoadPotentially);
                }
            }
            
            // A character that is not unlocked shows only the first slot, centred at x 0.
            if(PlayerCustomizationModel.instance.IsCharacterUnlocked(panelCharacterID)){
                SetButtonNumber(numButtonsView);
            }
            else{
                SetButtonNumber(1);
            }
        }
        
        // The key is built from the enum name, for example CHARACTER_NAME_DESC_Cliff.
        descriptionText.Text = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_DESC_" + panelCharacterID);
    }
    
    /// <summary>
    /// An unlocked customization is selected at once; otherwise it is stored and a confirmation
    /// dialog is opened.
    /// </summary>
    void CustomizationButtonHandler(tk2dButton sender){
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        
        CharacterCustomization buttonCharacterCustomization = CharacterCustomization.None;
        
        CustomizationShopButton customizationShopButton = sender.GetComponent<CustomizationShopButton>();
        if(customizationShopButton != null){
            buttonCharacterCustomization = customizationShopButton.buttonCharacterCustomization;
            // Empty slots are ignored. A sender without CustomizationShopButton keeps None and
            // reaches the dialog, whose yes handler then does nothing.
            if(buttonCharacterCustomization == CharacterCustomization.None)
                return;
        }
        
        if(PlayerCustomizationModel.instance.IsCustomizationUnlocked(buttonCharacterCustomization) && buttonCharacterCustomization != CharacterCustomization.None){
            PlayerCustomizationModel.instance.SelectCharacterCustomization(buttonCharacterCustomization);
        }
        else {
            purchaseCustomization = buttonCharacterCustomization;
            // Names containing Costume1 get the character-purchase wording and name the character;
            // all others name the customization.
            if(buttonCharacterCustomization.ToString().Contains("Costume1")){
                string title = LocalizationModel.instance.GetLocalizedString("PURCHASE_CHAR");
                string description = LocalizationModel.instance.GetLocalizedString("PURCHASE_CHAR_DESC");
                // The [XXX] placeholder is replaced with the localized name of the character that
                // owns this customization.
                description = GHTool.ReplaceStringInString(description, "[XXX]", LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_" + PlayerCustomizationModel.GetCharacterByCustomization(buttonCharacterCustomization).ToString()));
                
                AlertPanelScript panel = PanelModel.instance.CreateConfirmationPanel(PurchasePanelYesButtonHandler, null, null, title, description);
                
                panel.SetNoButtonText(LocalizationModel.instance.GetLocalizedString("CANCEL"));
                panel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("PURCHASE_BUTTON_TYPE_Buy"));
            }
            else {
                string title = LocalizationModel.instance.GetLocalizedString("PURCHASE_CUSTOMIZATION");
                string description = LocalizationModel.instance.GetLocalizedString("PURCHASE_CHAR_DESC");
                description = GHTool.ReplaceStringInString(description, "[XXX]", LocalizationModel.instance.GetLocalizedString("CUSTOMIZATION_NAME_" + buttonCharacterCustomization.ToString()));
                
                AlertPanelScript panel = PanelModel.instance.CreateConfirmationPanel(PurchasePanelYesButtonHandler, null, null, title, description);
                
                panel.SetNoButtonText(LocalizationModel.instance.GetLocalizedString("CANCEL"));
                panel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("PURCHASE_BUTTON_TYPE_Buy"));
            }
        }
    }

    /// <summary>
    /// Unlocks the stored customization through the model; None is skipped.
    /// </summary>
    public void PurchasePanelYesButtonHandler(PanelScript sender){      
        if(purchaseCustomization != CharacterCustomization.None){
            PlayerCustomizationModel.instance.UnlockCustomization(purchaseCustomization);
        }
    }
    
    /// <summary>
    /// Moves the selected look from the shown character's button to the given one, each guarded by
    /// key and null checks; panelCharacterID itself is not changed.
    /// </summary>
    public void SelectCharacter(CharacterID viewCharacter){
        if((panelCharacterID != CharacterID.None) && characterButtonDictionary.ContainsKey(panelCharacterID) && (characterButtonDictionary[panelCharacterID] != null)){
            characterButtonDictionary[panelCharacterID].UnselectCharacter();
        }
        
        if((viewCharacter != CharacterID.None) && characterButtonDictionary.ContainsKey(viewCharacter) && (characterButtonDictionary[viewCharacter] != null)){
            characterButtonDictionary[viewCharacter].SelectCharacter();
        }
    }
    
    /// <summary>
    /// Sets each customization anchor's local x from a fixed table. Unused slots go to x 100, and
    /// any count other than 1 to 4, including 0, uses the five-button layout.
    /// </summary>
    public void SetButtonNumber(int numButtonsView){
        int numButtons = customizationButtonPositions.Length;
        // Every branch below replaces this array.
        float[] buttonDisplacement = new float[5];
        
        if(numButtonsView == 1){
            float[] oneButtonArray = {0, 100, 100, 100, 100};
            buttonDisplacement = oneButtonArray;
        }
        else if(numButtonsView == 2){
            // With spacing 4.5, two buttons sit at -2.25 and 2.25.
            float[] twoButtonArray = {-customizationButtonXDistance * .5f, customizationButtonXDistance * .5f, 100, 100, 100};
            buttonDisplacement = twoButtonArray;
        }
        else if (numButtonsView == 3){
            float[] threeButtonArray = {-customizationButtonXDistance, 0, customizationButtonXDistance, 100, 100};
            buttonDisplacement = threeButtonArray;
        }
        else if (numButtonsView == 4){
            float[] fourButtonArray = {-customizationButtonXDistance * 1.5f, -customizationButtonXDistance * .5f, customizationButtonXDistance * .5f, customizationButtonXDistance * 1.5f, 100};
            buttonDisplacement = fourButtonArray;
        }
        else{
            float[] fiveButtonArray = {-customizationButtonXDistance * 2, -customizationButtonXDistance, 0, customizationButtonXDistance, customizationButtonXDistance * 2};
            buttonDisplacement = fiveButtonArray;
        }
        
        // Only x changes; y and z stay as they were.
        for (int i = 0; i < numButtons; i++){
            if(customizationButtonPositions[i] != null){
                Vector3 newCustomButtonPos = customizationButtonPositions[i].localPosition;
                
                newCustomButtonPos.x = buttonDisplacement[i];
                
                customizationButtonPositions[i].localPosition = newCustomButtonPos;
            }
        }
    }
    
    /// <summary>
    /// Redraws the current character's buttons after a model change, such as a selection or unlock.
    /// </summary>
    void PlayerCustomizationUpdateHandler(){
        ViewCharacter(panelCharacterID);
    }
    
    /// <summary>
    /// Reapplies fonts and localized texts. Before any character is viewed the description key ends
    /// in None.
    /// </summary>
    void UpdateLanguage(){
        LocalizationModel locModel = LocalizationModel.instance;
        
        //set fonts
        locModel.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);
        locModel.SetFont(descriptionText, LocalizationModel.GHFont.ConsolasGrey, false);
        
        panelLabel.Text = locModel.GetLocalizedString("BUILDING_TITLE_PlayerCustomization");
        descriptionText.Text = locModel.GetLocalizedString("CHARACTER_NAME_DESC_" + panelCharacterID);
    }
}
