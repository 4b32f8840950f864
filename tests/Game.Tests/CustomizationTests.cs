/*
 * Exercises the customization building's panels: character and costume buttons, diamond purchases
 * with their confirmation alerts, emoticon packs and the stats panel. Each check covers both the
 * models and what the scene shows. PressIn presses the tk2dButton under a named place and then
 * runs half a second so the panel can react, and In reads a component from the same place.
 * Purchases go through BuyCliffCostume2, which confirms on the newest alert and then waits for the
 * model to unlock the costume. Some tests feed sync data straight into the models to set up owned
 * packs, academy levels and rings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Customization, player stats and the player's icon.</summary>
	public class CustomizationTests
	{
		/// <summary>
		/// Building name given to PressBuildingButton to open the building's panels.
		/// </summary>
		const string Building = "PlayerCustomizationBuilding";
		/// <summary>
		/// Root path of the customization panel; place names are appended to it, e.g. Panel +
		/// "customization2".
		/// </summary>
		const string Panel = "HUD/PlayerCustomizationPanel/";

		static PlayerCustomizationModel Model { get { return PlayerCustomizationModel.instance; } }

		/// <summary>Presses the button in a place of the customization panel (character1..11, customization1..3).</summary>
		static void PressIn(TestGame game, string place)
		{
			// Press returns false when the button does not take the press, and the test then fails
			// with the place's name.
			Assert.True(GameObject.Find(Panel + place).GetComponentInChildren<tk2dButton>().Press(), "could not press " + place);
			// Half a second lets the panel, and any alert it opens, update.
			game.Run(0.5f);
		}

		/// <summary>
		/// Searches the place's children as well, because the button components sit below the named
		/// places.
		/// </summary>
		static T In<T>(string place) where T : Component { return GameObject.Find(Panel + place).GetComponentInChildren<T>(); }

		/// <summary>Yes on the newest confirmation panel.</summary>
		static void Confirm(TestGame game)
		{
			// Several alert panels can exist at once. Last picks the newest one that has a yes
			// button and an active no button, which marks a confirmation rather than a plain
			// alert.
			AlertPanelScript panel = Object.FindObjectsOfType<AlertPanelScript>().Last(p => p.yesButton != null && p.noButton.gameObject.activeSelf);
			Assert.True(panel.yesButton.Press());
			game.Run(0.5f);
		}

		/// <summary>A new player (Cliff) buys Cliff's second costume (30 diamonds) in the open panel.</summary>
		static void BuyCliffCostume2(TestGame game)
		{
			PressIn(game, "customization2");
			// The description names the costume, showing that the confirmation asks about the
			// right item.
			Assert.Equal("Buy Cliff Racing Suit?", Object.FindObjectsOfType<AlertPanelScript>().Last().description.Text);
			Confirm(game);
			// The unlock arrives after the server round trip, so this polls the model.
			Assert.True(game.RunUntil(() => Model.IsCustomizationUnlocked(CharacterCustomization.CliffCostume2)), "the costume was not bought");
		}

		[Fact]
		public void TheCustomizationPanelShowsTheCharactersAndTheStartingCharactersCostumes()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton(Building, "enterButton");
				// Entering the building makes the customization panel the current town panel.
				Assert.Same(PlayerCustomizationPanel.instance, TownPanel.currentPanel);
				Assert.Equal("A fearless racer who never backs down.", PlayerCustomizationPanel.instance.descriptionText.Text);
				CharacterShopButton cliff = In<CharacterShopButton>("character1");
				Assert.Equal(CharacterID.Cliff, cliff.buttonCharacterID);
				Assert.False(cliff.lockIcon.activeSelf);
				// Cliff, the starting character, is unlocked and selected; Jaq in slot 9 is
				// locked.
				Assert.True(cliff.selectionBox.activeSelf);
				Assert.True(In<CharacterShopButton>("character9").lockIcon.activeSelf);
				CustomizationShopButton[] costumes = { In<CustomizationShopButton>("customization1"), In<CustomizationShopButton>("customization2"), In<CustomizationShopButton>("customization3") };
				// The three costume slots show the selected character's costumes in order.
				Assert.Equal(new[] { CharacterCustomization.CliffCostume1, CharacterCustomization.CliffCostume2, CharacterCustomization.CliffCostume3 }, costumes.Select(c => c.buttonCharacterCustomization));
				// Costume 1 is equipped and shows no price; costumes 2 and 3 show 30 and 60
				// diamonds.
				Assert.True(costumes[0].equippedIcon.activeSelf);
				Assert.False(costumes[0].priceBox.activeSelf);
				Assert.Equal("30", costumes[1].priceText.Text);
				Assert.Equal("60", costumes[2].priceText.Text);
			}
		}

		[Fact]
		public void ACostumeIsBoughtWithDiamondsAndRefusedWithoutThem()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton(Building, "enterButton");
				BuyCliffCostume2(game);
				// The 100 starting diamonds minus 30 for the costume leave 70, and the bought
				// costume is equipped at once.
				Assert.Equal(70, PlayerModel.instance.playerCurrency.Diamonds);
				Assert.Equal(CharacterCustomization.CliffCostume2, Model.currentCharacterCustomization);
				Assert.False(In<CustomizationShopButton>("customization2").priceBox.activeSelf);

				// Jaq is locked: only Jaq himself (200 diamonds) is offered, and 70 diamonds are not enough.
				PressIn(game, "character9");
				Assert.Equal(CharacterCustomization.JaqCostume1, In<CustomizationShopButton>("customization1").buttonCharacterCustomization);
				// With a single item offered, the test expects the second slot to sit at local x
				// 100.
				Assert.Equal(100f, GameObject.Find(Panel + "customization2").transform.localPosition.x);
				PressIn(game, "customization1");
				// Accepts the purchase; the refusal alert is read after a further second.
				Confirm(game);
				game.Run(1f);
				Assert.Equal("You do not have enough diamonds.", Object.FindObjectsOfType<AlertPanelScript>().Last().description.Text);
				Assert.False(Model.IsCharacterUnlocked(CharacterID.Jaq));
				// The refused purchase charges nothing, so the diamonds stay at 70.
				Assert.Equal(70, PlayerModel.instance.playerCurrency.Diamonds);
			}
		}

		[Fact]
		public void AnEquippedCostumeIsWhatThePlayerRacesIn()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton(Building, "enterButton");
				BuyCliffCostume2(game);
				// Pressing an owned costume equips it; switching back and forth shows that each
				// press moves both the equipped costume and its icon.
				PressIn(game, "customization1");
				Assert.True(game.RunUntil(() => Model.currentCharacterCustomization == CharacterCustomization.CliffCostume1));
				PressIn(game, "customization2");
				Assert.True(game.RunUntil(() => Model.currentCharacterCustomization == CharacterCustomization.CliffCostume2));
				Assert.True(In<CustomizationShopButton>("customization2").equippedIcon.activeSelf);
				Assert.False(In<CustomizationShopButton>("customization1").equippedIcon.activeSelf);


				// The race: the player's racer wears it.
				Assert.True(PlayerCustomizationPanel.instance.closeButton.Press());
				game.Press("mapButton");
				// PlayFirstLevel returns false when no race starts.
				Assert.True(game.PlayFirstLevel(), "no race");
				// The local racer's director carries the costume that was equipped in town.
				Assert.Equal(CharacterCustomization.CliffCostume2, RaceController.instance.localPlayerDirector.characterCustomization);
			}
		}

		[Fact]
		public void TheEmoticonButtonShowsEachPackOwnedOrLockedAsSynced()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton(Building, "emoticonButton");
				// The emoticon panel opens some time after the button press, so the test waits
				// with a limit of 3.
				Assert.True(game.RunUntil(() => TownPanel.currentPanel is EmoticonCustomizationPanel, 3f));
				Assert.Equal("Emoticons", TownPanel.currentPanel.panelLabel.Text);
				// Pack 1 is owned from the start and pack 2 is locked.
				Assert.Equal("Pack 1: Happy, Laugh, Sad, Angry (Owned)\nPack 2: Cool, Love (Locked)", TownPanel.currentPanel.panelText.Text);
				Assert.True(TownPanel.currentPanel.closeButton.Press());
				game.Run(0.5f);
				Assert.Null(TownPanel.currentPanel);

				// What the sync hands on from a record with the second pack bought; the button opens the panel anew.
				EmoticonModel.instance.SyncUnlockedEmoticonPacks(new List<object> { 1 });
				// The earlier panel was closed, so a new one is created to show the changed state.
				PanelModel.instance.CreateEmoticonCustomizationPanel();
				game.Run(0.5f);
				Assert.Equal("Pack 1: Happy, Laugh, Sad, Angry (Owned)\nPack 2: Cool, Love (Owned)", TownPanel.currentPanel.panelText.Text);
			}
		}

		[Fact]
		public void TheStatsPanelShowsAcademyStatsWithTheirRingBonuses()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// What the sync hands on from a record with star multiplier trained to level 5 and a star collection ring.
				AcademyModel.instance.SyncAcademyStatLevels(new List<object> { new Dictionary<string, object> { { "type", (int)AcademyType.StarMultiplier }, { "level", 5 } } });
				RingShopModel.instance.SyncRings(new List<object> { new Dictionary<string, object> { { "id", "ring1" }, { "gem_key", "red_1" }, { "StarCollection", 5 }, { "glowstone_expires", null } } });
				game.PressBuildingButton(Building, "infoButton");
				Assert.Same(PlayerStatsPanel.instance, TownPanel.currentPanel);
				Assert.Equal("Cliff", PlayerStatsPanel.instance.characterName.Text);
				Assert.Equal("Lv.1", PlayerStatsPanel.instance.characterLevel.Text);
				Assert.NotNull(GameObject.Find("HUD/PlayerStatsPanel/ringSlot1").GetComponentInChildren<RingPanelButton>());
				AcademyStatBox stars = GameObject.Find("HUD/PlayerStatsPanel/academyStarMultiplier").GetComponentInChildren<AcademyStatBox>();
				// Level 5 shows as +10%, and the ring's StarCollection value of 5 shows as a
				// separate +5% ring bonus.
				Assert.Equal("+10%", stars.academyValue.Text);
				Assert.True(stars.RingBonus.gameObject.activeSelf);
				Assert.Equal("+5%", stars.RingBonus.Text);
				// Top speed has no ring bonus, so its bonus text stays hidden.
				Assert.False(GameObject.Find("HUD/PlayerStatsPanel/academyTopSpeed").GetComponentInChildren<AcademyStatBox>().RingBonus.gameObject.activeSelf);
			}
		}

		[Fact]
		public void TheStartingCharacterIsOwnedAndABoughtCostumeIsChargedByTheServer()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton(Building, "enterButton");
				BuyCliffCostume2(game);
				// Second start against the same server. The wait also requires the customization
				// model to have synced and to report the bought costume as current.
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced && Model.Synced && Model.currentCharacterCustomization == CharacterCustomization.CliffCostume2), "the second start did not sync the costume");
				Assert.True(Model.IsCustomizationUnlocked(CharacterCustomization.CliffCostume1));
				Assert.True(Model.IsCustomizationUnlocked(CharacterCustomization.CliffCostume2));
				// Princess was never bought and stays locked.
				Assert.False(Model.IsCharacterUnlocked(CharacterID.Princess));
				// The 30-diamond charge was kept by the server, so 70 remain after the restart.
				Assert.Equal(70, PlayerModel.instance.playerCurrency.Diamonds);
			}
		}

		[Fact]
		public void EachCharacterHasItsOwnCostumesFirstAndAPriceForEach()
		{
			// Every listed character has exactly three costumes, named after the character plus
			// Costume1 to Costume3, in that order.
			foreach (CharacterID character in new[] { CharacterID.Cliff, CharacterID.Princess, CharacterID.Brute, CharacterID.Spenny, CharacterID.Asuka, CharacterID.Vego, CharacterID.Tuck, CharacterID.Olive, CharacterID.Jaq, CharacterID.OldMan }) {
				Assert.Equal(new[] { character + "Costume1", character + "Costume2", character + "Costume3" }, PlayerCustomizationModel.GetCharacterCustomizationList(character).Select(c => c.ToString()));
			}
			// Natasha has a single costume.
			Assert.Equal(new[] { CharacterCustomization.NatashaCostume1 }, PlayerCustomizationModel.GetCharacterCustomizationList(CharacterID.Natasha));
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// Skip(1) leaves out the enum's first value; every other costume must have a
				// diamond price.
				foreach (CharacterCustomization costume in System.Enum.GetValues(typeof(CharacterCustomization)).Cast<CharacterCustomization>().Skip(1)) {
					Assert.True(Model.GetCustomizationCost(costume).Diamonds > 0, "no price for " + costume);
				}
				// Jaq's first costume is the item offered to buy Jaq and costs 200 diamonds.
				Assert.Equal(200, Model.GetCustomizationCost(CharacterCustomization.JaqCostume1).Diamonds);
			}
		}
	}
}
