// Stand-in for the game's server: the accounts and player records it keeps in memory, and the answer to each call.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public class Account
	{
		public string loginName;
		public string displayName;
		public string password = "";
		public string email = "";
		public string token;
		public string deviceID;
		public int avatarID;
		public bool showFlag = true;
		public bool displayRealName;
		public int usernameChangeCount;
		public Player player = new Player();
		// The login names of the players this account added as friends.
		public List<string> friends = new List<string>();
		// Status updates (with the chat message they carry) waiting for this account's next GetFriendUpdates.
		public List<object> friendUpdates = new List<object>();
	}

	/// <summary>
	/// A bought weapon or monster, or an academy stat. upgrading is true between the upgrade call
	/// and its completion; upgradedAt is when the upgrade ends and upgradeXP what its completion gives.
	/// </summary>
	public class Item
	{
		public string id;
		public int type;
		public int level;
		public bool upgrading;
		public DateTime upgradedAt;
		public int upgradeXP;
	}

	public class Shop
	{
		public int level = 1;
		public bool upgrading;
		public DateTime upgradedAt;
		public int upgradeXP;
		public DateTime lastCollected = DateTime.UtcNow;
		public int collectedAmount;
		public bool hatchedMonsterThisLevel;
		// Ring shop: the ring welding or waiting in the shop slot, whether it is still welding, and until when.
		public string weldingRing;
		public bool welding;
		public DateTime weldedAt;
	}

	public class Ring
	{
		public string id;
		public string gemKey;
		public string stat;
		public int value;
		public DateTime glowstoneExpires = DateTime.MinValue;
	}

	public class Player
	{
		public int gold = 1000;
		public int beans = 1000;
		public int diamonds = 100;
		public int xp;
		public int level = 1;
		public int leaguePoints;
		public int energy = 5;
		public int energyPacks;
		public int energyPackParts;
		// The stars collected toward the star chest.
		public int chestStars;
		public DateTime energyUpdatedAt = DateTime.UtcNow;
		public int glowstones;
		public Dictionary<string, Shop> shops = new Dictionary<string, Shop>();
		public List<Item> weapons = new List<Item>();
		public List<Item> monsters = new List<Item>();
		public List<Item> stats = new List<Item>();
		public List<Ring> rings = new List<Ring>();
		public Dictionary<string, int> gems = new Dictionary<string, int>();
		public Dictionary<string, object> currentCustomizations = new Dictionary<string, object>();
		public List<int> purchasedCustomizations = new List<int>();
		public List<int> purchasedEmoticonPacks = new List<int>();
		public List<Dictionary<string, object>> thieves = new List<Dictionary<string, object>>();

		public Player()
		{
			foreach (string shop in new string[] { "weapon_shop", "monster_shop", "academy", "gold_vault", "ring_shop" })
			{
				shops[shop] = new Shop();
			}
			foreach (string color in Server.GEM_COLORS)
			{
				for (int level = 1; level <= Server.MAX_GEM_LEVEL; level++)
				{
					gems[color + "_" + level] = 0;
				}
			}
			// The stand-in's setting GAME_SERVER_START_GEMS (for example "red_1=21,glowstones=1,chest_stars=2490"): the
			// gems and glowstones a new player's record starts with, as the real server gives them from star chests, and
			// the stars toward the next chest.
			string start = Environment.GetEnvironmentVariable("GAME_SERVER_START_GEMS") ?? "";
			foreach (string entry in start.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=');
				if (pair[0] == "glowstones") glowstones = int.Parse(pair[1]);
				else if (pair[0] == "chest_stars") chestStars = int.Parse(pair[1]);
				else gems[pair[0]] = int.Parse(pair[1]);
			}
			// The stand-in's setting GAME_SERVER_THIEVES (for example "1:500:200"): a thief on each named stage, with its
			// gold and beans, that a new player's record starts with, as the real server places them; each leaves in a day.
			string thiefSetting = Environment.GetEnvironmentVariable("GAME_SERVER_THIEVES") ?? "";
			foreach (string entry in thiefSetting.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				Dictionary<string, object> thief = new Dictionary<string, object>();
				thief["thief_id"] = "thief-" + Guid.NewGuid().ToString("N");
				thief["stage_id"] = int.Parse(parts[0]);
				thief["gold_reward"] = int.Parse(parts[1]);
				thief["bean_reward"] = int.Parse(parts[2]);
				thief["expires_at"] = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
				thieves.Add(thief);
			}
			// A new player rides a first monster (MonsterID.BigFoot), selected: a race needs the player's mount.
			monsters.Add(new Item { id = "monster-first", type = 1, level = 1 });
			currentCustomizations["Mount"] = "monster-first";
		}
	}

	public class Server
	{
		// The gem colours (GemColor, lower case) and levels the client keys its gem counts by.
		public static readonly string[] GEM_COLORS = { "red", "green", "blue", "purple" };
		public const int MAX_GEM_LEVEL = 3;
		// The ring stat names (RingStatType) a welded ring can carry.
		static readonly string[] RING_STATS = { "TopSpeed", "Acceleration", "Defence", "StarCollection", "WeakProjectileDamage", "StrongProjectileDamage", "MeleeBoostDamage", "TrapDamage", "SpecialDamage", "MonsterDamage" };
		const int GEMS_PER_RING = 7;
		const string INVALID_TOKEN = "INVALID_TOKEN";

		readonly List<Account> accounts = new List<Account>();
		readonly Random random = new Random();
		int nextTempName = 1;

		public Dictionary<string, object> Handle(string call, Dictionary<string, object> request)
		{
			switch (call)
			{
			// Calls that need no token
			case "GetServerTime": return Reply("server_time", Time(DateTime.UtcNow));
			case "CheckIfPlayerExists": return CheckIfPlayerExists(request);
			case "RegisterUserAccount": return RegisterUserAccount(request);
			case "LoginUserAccount": return LoginUserAccount(request);
			case "CheckUserNameTaken": return CheckUserNameTaken(request);
			case "GetLegendaryLeaderboard": return GetLegendaryLeaderboard(request);
			case "ReportCrash":
				Console.WriteLine("Crash report " + Str(request, "time") + ": " + Str(request, "message"));
				return new Dictionary<string, object>();
			}

			Account account = FindByToken(Str(request, "auth_token"));
			if (account == null)
			{
				throw new ServerError(401, INVALID_TOKEN);
			}
			Player player = account.player;

			switch (call)
			{
			// Account
			case "ChangeLoginName": return ChangeLoginName(account, request);
			case "UpdateUserEmail":
				account.email = Str(request, "email");
				return Reply("email", account.email);
			case "UpdateUserPassword":
				if (account.password.Length > 0 && account.password != Str(request, "old_password"))
				{
					throw new ServerError(401, "WRONG_PASSWORD");
				}
				account.password = Str(request, "new_password");
				return new Dictionary<string, object>();
			case "UpdateAvatar":
				account.avatarID = Int(request, "avatar_id");
				return Reply("avatar_id", account.avatarID);
			case "UpdateGeolocation":
				account.showFlag = Bool(request, "show_flag");
				return Reply("show_flag", account.showFlag);
			case "FacebookDisplayRealName":
				account.displayRealName = Bool(request, "display_real_name");
				return new Dictionary<string, object>();

			// Player
			case "SyncPlayerModels": return SyncPlayerModels(account, request);
			case "SpendDiamonds":
				player.gold += Int(request, "gold_bought");
				player.beans += Int(request, "beans_bought");
				return ChargeDiamonds(player, request);
			case "PurchaseCustomization":
				if (!player.purchasedCustomizations.Contains(Int(request, "customization")))
				{
					player.purchasedCustomizations.Add(Int(request, "customization"));
				}
				player.currentCustomizations["CharacterCustomization"] = Int(request, "customization");
				return ChargeDiamonds(player, request);
			case "EquipCustomization":
				// A new player's first costume is the starting character it picked, which it owns.
				if (player.purchasedCustomizations.Count == 0)
				{
					player.purchasedCustomizations.Add(Int(request, "customization"));
				}
				player.currentCustomizations["CharacterCustomization"] = Int(request, "customization");
				return new Dictionary<string, object>();
			case "WinThiefRace":
				foreach (Dictionary<string, object> won in player.thieves.FindAll(t => Convert.ToString(t["thief_id"]) == Str(request, "thief_id")))
				{
					player.gold += Int(won, "gold_reward");
					player.beans += Int(won, "bean_reward");
				}
				goto case "LoseThiefRace";
			case "LoseThiefRace":
				player.thieves.RemoveAll(t => Convert.ToString(t["thief_id"]) == Str(request, "thief_id"));
				return new Dictionary<string, object>();
			case "ReportRaceResult": return ReportRaceResult(player, request);

			// Buildings
			case "UpgradeWeaponShop": return Charge(player, request, UpgradeShop(player, "weapon_shop", request));
			case "UpgradeMonsterShop": return Charge(player, request, UpgradeShop(player, "monster_shop", request));
			case "UpgradeRingShop": return Charge(player, request, UpgradeShop(player, "ring_shop", request));
			case "UpgradeAcademy": return Charge(player, request, UpgradeShop(player, "academy", request));
			case "UpgradeGoldVault": return Charge(player, request, UpgradeShop(player, "gold_vault", request));
			case "UpgradeWeaponShopComplete": return UpgradeShopComplete(player, "weapon_shop");
			case "UpgradeMonsterShopComplete": return UpgradeShopComplete(player, "monster_shop");
			case "UpgradeRingShopComplete": return UpgradeShopComplete(player, "ring_shop");
			case "UpgradeAcademyComplete": return UpgradeShopComplete(player, "academy");
			case "UpgradeGoldVaultComplete": return UpgradeShopComplete(player, "gold_vault");
			case "UpgradeWeaponShopInstant": return UpgradeShopInstant(player, "weapon_shop", request);
			case "UpgradeMonsterShopInstant": return UpgradeShopInstant(player, "monster_shop", request);
			case "UpgradeRingShopInstant": return UpgradeShopInstant(player, "ring_shop", request);
			case "UpgradeAcademyInstant": return UpgradeShopInstant(player, "academy", request);
			case "UpgradeGoldVaultInstant": return UpgradeShopInstant(player, "gold_vault", request);
			case "SpeedUpWeaponShop":
			case "SpeedUpMonsterShop":
			case "SpeedUpRingShop":
			case "SpeedUpAcademy":
			case "SpeedUpGoldVault":
				return ChargeDiamonds(player, request);

			// Weapons
			case "BuyWeapon": return Charge(player, request, BuyItem(player.weapons, Int(request, "weapon_type"), "weapon_id"));
			case "UpgradeWeapon": return Charge(player, request, UpgradeItem(FindItem(player.weapons, Str(request, "weapon_id")), request));
			case "UpgradeWeaponComplete": return UpgradeItemComplete(player, FindItem(player.weapons, Str(request, "weapon_id")));
			case "UpgradeWeaponInstant": return UpgradeWeaponInstant(player, request);
			case "EquipWeapon":
				FindItem(player.weapons, Str(request, "weapon_id"));
				player.currentCustomizations[Str(request, "weapon_slot")] = Str(request, "weapon_id");
				return new Dictionary<string, object>();
			case "EquipWeapons":
				foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)request["weapons"])
				{
					FindItem(player.weapons, Convert.ToString(kv.Value));
					player.currentCustomizations[kv.Key] = Convert.ToString(kv.Value);
				}
				return new Dictionary<string, object>();

			// Monsters
			case "BuyMonster": return Charge(player, request, BuyItem(player.monsters, Int(request, "monster_type"), "monster_id"));
			case "HatchMonster":
				player.shops["monster_shop"].hatchedMonsterThisLevel = true;
				return Charge(player, request, BuyItem(player.monsters, Int(request, "monster_type"), "monster_id"));
			case "UpgradeMonster": return Charge(player, request, UpgradeItem(FindItem(player.monsters, Str(request, "monster_id")), request));
			case "UpgradeMonsterComplete": return UpgradeItemComplete(player, FindItem(player.monsters, Str(request, "monster_id")));
			case "UpgradeMonsterInstant":
				Item instant = FindItem(player.monsters, Str(request, "monster_id"));
				instant.upgrading = true;
				instant.upgradeXP = Int(request, "xp");
				UpgradeItemComplete(player, instant);
				Dictionary<string, object> instantReply = ChargeDiamonds(player, request);
				instantReply["level"] = instant.level;
				return instantReply;
			case "EvolveMonster":
				Item monster = FindItem(player.monsters, Str(request, "monster_id"));
				monster.level++;
				foreach (KeyValuePair<string, object> gem in (Dictionary<string, object>)request["gem_cost"])
				{
					player.gems[gem.Key] = Math.Max(player.gems[gem.Key] - Convert.ToInt32(gem.Value), 0);
				}
				AddXP(player, Int(request, "xp"));
				return Reply("level", monster.level);
			case "SelectMonster":
				FindItem(player.monsters, Str(request, "monster_id"));
				player.currentCustomizations["Mount"] = Str(request, "monster_id");
				return new Dictionary<string, object>();
			case "UpdateBeans": return UpdateBeans(player, request);
			case "UpdateGold": return UpdateGold(player, request);
			case "UpdateEnergy":
				player.energy = Int(request, "energy");
				player.energyPacks = Int(request, "energy_packs");
				player.energyPackParts = Int(request, "energy_pack_parts");
				player.energyUpdatedAt = DateTime.UtcNow;
				return new Dictionary<string, object>();

			// Academy stats
			case "UpgradeStat": return Charge(player, request, UpgradeItem(FindStat(player, Int(request, "stat_type")), request));
			case "UpgradeStatComplete": return UpgradeItemComplete(player, FindStat(player, Int(request, "stat_type")));
			case "UpgradeStatInstant": return UpgradeStatInstant(player, request);

			// Rings
			case "WeldRing": return WeldRing(player, request);
			case "CollectRing":
				player.shops["ring_shop"].welding = false;
				return new Dictionary<string, object>();
			case "EquipRing":
				player.shops["ring_shop"].weldingRing = null;
				player.shops["ring_shop"].welding = false;
				return new Dictionary<string, object>();
			case "SalvageRing": return SalvageRing(player, request);
			case "AttachGlowstoneToRing": return AttachGlowstone(player, request);

			// Friends and chat
			case "GetPlayerInfo": return PlayerInfo(account, FindPlayer(request));
			case "AddFriend":
				Account friend = FindPlayer(request);
				if (!account.friends.Contains(friend.loginName))
				{
					account.friends.Add(friend.loginName);
				}
				return PlayerInfo(account, friend);
			case "GetFriendUpdates":
				List<object> updates = account.friendUpdates;
				account.friendUpdates = new List<object>();
				return Reply("updates", updates);
			case "SendChatMessage": return SendChatMessage(account, FindPlayer(request), Str(request, "text"));
			}
			throw new ServerError(404, "UNKNOWN_CALL");
		}

		/////////////////////////////////////////////////////////////////////////
		// Accounts
		/////////////////////////////////////////////////////////////////////////
		Account FindByToken(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return null;
			}
			return accounts.Find(a => a.token == token);
		}

		Account FindByLoginName(string loginName)
		{
			string lower = (loginName ?? "").ToLowerInvariant();
			return accounts.Find(a => a.loginName == lower);
		}

		static string NewID()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// The device's latest account. Its token is handed out only when it has no password.
		/// </summary>
		Dictionary<string, object> CheckIfPlayerExists(Dictionary<string, object> request)
		{
			string deviceID = Str(request, "device_id");
			Account account = string.IsNullOrEmpty(deviceID) ? null : accounts.FindLast(a => a.deviceID == deviceID);
			if (account == null)
			{
				throw new ServerError(404, "NO_ACCOUNT");
			}
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["login_name"] = account.displayName;
			reply["has_password"] = account.password.Length > 0;
			reply["facebook_account"] = false;
			if (account.password.Length == 0)
			{
				reply["auth_token"] = account.token;
			}
			return reply;
		}

		/// <summary>
		/// Registers the account of the token when it has no password yet, else makes a new one.
		/// Without a name the account gets a made-up one (a temporary account).
		/// </summary>
		Dictionary<string, object> RegisterUserAccount(Dictionary<string, object> request)
		{
			string loginName = Str(request, "login_name") ?? "";
			Account account = FindByToken(Str(request, "auth_token"));
			if (account == null || account.password.Length > 0)
			{
				account = new Account();
				account.token = NewID();
				account.loginName = "player" + nextTempName;
				account.displayName = account.loginName;
				nextTempName++;
				accounts.Add(account);
			}
			if (loginName.Length > 0)
			{
				Account owner = FindByLoginName(loginName);
				if (owner != null && owner != account)
				{
					throw new ServerError(409, "NAME_TAKEN");
				}
				account.loginName = loginName.ToLowerInvariant();
				account.displayName = loginName;
			}
			account.password = Str(request, "password") ?? "";
			account.email = Str(request, "email") ?? "";
			account.avatarID = Int(request, "avatar_id");
			account.deviceID = Str(request, "device_id");
			return AccountReply(account);
		}

		/// <summary>
		/// A login gives a new token, so the one another device held stops working.
		/// </summary>
		Dictionary<string, object> LoginUserAccount(Dictionary<string, object> request)
		{
			Account account = FindByLoginName(Str(request, "login_name"));
			if (account == null || account.password.Length == 0 || account.password != Str(request, "password"))
			{
				throw new ServerError(401, "WRONG_PASSWORD");
			}
			account.token = NewID();
			account.deviceID = Str(request, "device_id");
			return AccountReply(account);
		}

		Dictionary<string, object> AccountReply(Account account)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["auth_token"] = account.token;
			reply["login_name"] = account.loginName;
			reply["display_name"] = account.displayName;
			reply["email"] = account.email;
			reply["avatar_id"] = account.avatarID;
			reply["has_password"] = account.password.Length > 0;
			return reply;
		}

		Dictionary<string, object> CheckUserNameTaken(Dictionary<string, object> request)
		{
			if (FindByLoginName(Str(request, "login_name")) != null)
			{
				throw new ServerError(409, "NAME_TAKEN");
			}
			return new Dictionary<string, object>();
		}

		Dictionary<string, object> ChangeLoginName(Account account, Dictionary<string, object> request)
		{
			string loginName = Str(request, "login_name") ?? "";
			Account owner = FindByLoginName(loginName);
			if (loginName.Length == 0 || (owner != null && owner != account))
			{
				throw new ServerError(409, "NAME_TAKEN");
			}
			// The first rename is free; each later one costs the diamonds the request names.
			int cost = account.usernameChangeCount > 0 ? Int(request, "diamond_cost") : 0;
			if (account.player.diamonds < cost)
			{
				throw new ServerError(403, "NOT_ENOUGH_DIAMOND");
			}
			account.player.diamonds -= cost;
			account.loginName = loginName.ToLowerInvariant();
			account.displayName = loginName;
			account.usernameChangeCount++;
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["login_name"] = account.loginName;
			reply["display_name"] = account.displayName;
			reply["username_change_count"] = account.usernameChangeCount;
			reply["diamonds"] = account.player.diamonds;
			return reply;
		}

		/////////////////////////////////////////////////////////////////////////
		// Friends and chat
		/////////////////////////////////////////////////////////////////////////
		Account FindPlayer(Dictionary<string, object> request)
		{
			Account account = FindByLoginName(Str(request, "login_name"));
			if (account == null)
			{
				throw new ServerError(404, "PLAYER_NOT_FOUND");
			}
			return account;
		}

		/// <summary>
		/// A player as the client's chat save holds one (FriendsInfo.LoadInfo); playerLevel is the league points the
		/// map places the friend's marker by.
		/// </summary>
		static Dictionary<string, object> PlayerInfo(Account viewer, Account other)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			info["playerID"] = other.loginName;
			info["playerName"] = other.displayName;
			info["avatarID"] = other.avatarID;
			info["isFriend"] = viewer.friends.Contains(other.loginName);
			object customization;
			info["characterCustomization"] = other.player.currentCustomizations.TryGetValue("CharacterCustomization", out customization) ? customization : 0;
			info["playerLevel"] = other.player.leaguePoints;
			return info;
		}

		/// <summary>
		/// A message for another player, handed to them with the sender's status (2, online) on their next
		/// GetFriendUpdates.
		/// </summary>
		Dictionary<string, object> SendChatMessage(Account sender, Account recipient, string text)
		{
			Dictionary<string, object> message = new Dictionary<string, object>();
			message["sender"] = sender.loginName;
			message["text"] = text ?? "";
			message["time"] = Time(DateTime.UtcNow);
			Dictionary<string, object> update = new Dictionary<string, object>();
			update["user"] = sender.loginName;
			update["status"] = 2;
			update["message"] = message;
			recipient.friendUpdates.Add(update);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Players by league points, best first; start is the first rank wanted (1 is the top).
		/// </summary>
		Dictionary<string, object> GetLegendaryLeaderboard(Dictionary<string, object> request)
		{
			List<Account> sorted = new List<Account>(accounts);
			sorted.Sort((a, b) => b.player.leaguePoints.CompareTo(a.player.leaguePoints));
			int start = Math.Max(Int(request, "start"), 1);
			List<object> leaderboard = new List<object>();
			for (int i = start - 1; i < sorted.Count && leaderboard.Count < Int(request, "count"); i++)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["rank"] = i + 1;
				entry["login_name"] = sorted[i].loginName;
				entry["display_name"] = sorted[i].displayName;
				entry["avatar_id"] = sorted[i].avatarID;
				entry["points"] = sorted[i].player.leaguePoints;
				leaderboard.Add(entry);
			}
			return Reply("leaderboard", leaderboard);
		}

		/////////////////////////////////////////////////////////////////////////
		// Player
		/////////////////////////////////////////////////////////////////////////
		Dictionary<string, object> SyncPlayerModels(Account account, Dictionary<string, object> request)
		{
			Player player = account.player;
			Dictionary<string, object> reply = new Dictionary<string, object>();
			foreach (object model in (List<object>)request["models"])
			{
				switch (Convert.ToString(model))
				{
				case "shops":
					Dictionary<string, object> shops = new Dictionary<string, object>();
					foreach (KeyValuePair<string, Shop> kv in player.shops)
					{
						shops[kv.Key] = ShopState(kv.Key, kv.Value);
					}
					reply["shops"] = shops;
					break;
				case "weapons": reply["weapons"] = ItemStates(player.weapons); break;
				case "monsters": reply["monsters"] = ItemStates(player.monsters); break;
				case "stats": reply["stats"] = ItemStates(player.stats); break;
				case "rings":
					List<object> rings = new List<object>();
					foreach (Ring ring in player.rings)
					{
						rings.Add(RingState(ring));
					}
					reply["rings"] = rings;
					break;
				case "player": reply["player"] = PlayerState(account); break;
				case "achievements": reply["achievements"] = Achievements(player); break;
				case "thieves": reply["thieves"] = new List<object>(player.thieves); break;
				}
			}
			return reply;
		}

		/// <summary>
		/// The player's progress toward the goals the record can count, in this order: own 5 weapons, own 3 monsters,
		/// own 3 rings, train 10 academy levels, raise the buildings 10 levels.
		/// </summary>
		static List<object> Achievements(Player player)
		{
			int trained = 0, raised = 0;
			foreach (Item stat in player.stats) trained += stat.level;
			foreach (Shop shop in player.shops.Values) raised += shop.level - 1;
			int[,] goals = { { player.weapons.Count, 5 }, { player.monsters.Count, 3 }, { player.rings.Count, 3 }, { trained, 10 }, { raised, 10 } };
			List<object> achievements = new List<object>();
			for (int i = 0; i < goals.GetLength(0); i++)
			{
				achievements.Add(new Dictionary<string, object> { { "progress", goals[i, 0] }, { "goal", goals[i, 1] } });
			}
			return achievements;
		}

		Dictionary<string, object> PlayerState(Account account)
		{
			Player player = account.player;
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["login_name"] = account.loginName;
			state["display_name"] = account.displayName;
			state["email"] = account.email;
			state["avatar_id"] = account.avatarID;
			state["show_flag"] = account.showFlag;
			state["has_password"] = account.password.Length > 0;
			// An account without a password is still the temporary one made for the device.
			state["temp_account"] = account.password.Length == 0;
			state["username_change_count"] = account.usernameChangeCount;
			state["gold"] = player.gold;
			state["beans"] = player.beans;
			state["diamonds"] = player.diamonds;
			state["xp"] = player.xp;
			state["level"] = player.level;
			state["league_points"] = player.leaguePoints;
			// The player's place on the leaderboard (GetLegendaryLeaderboard's order): 1 and the players with more points.
			state["rank"] = 1 + accounts.FindAll(a => a.player.leaguePoints > player.leaguePoints).Count;
			state["current_customizations"] = new Dictionary<string, object>(player.currentCustomizations);
			state["purchased_customizations"] = new List<int>(player.purchasedCustomizations);
			state["purchased_emoticon_packs"] = new List<int>(player.purchasedEmoticonPacks);
			state["gems"] = new Dictionary<string, int>(player.gems);
			state["glowstones"] = player.glowstones;
			Dictionary<string, object> energy = new Dictionary<string, object>();
			energy["energy"] = player.energy;
			energy["energy_packs"] = player.energyPacks;
			energy["energy_pack_parts"] = player.energyPackParts;
			energy["energy_updated_at"] = Time(player.energyUpdatedAt);
			state["energy_info"] = energy;
			return state;
		}

		/// <summary>
		/// upgraded_at is the end of the running upgrade, else null.
		/// </summary>
		Dictionary<string, object> ShopState(string name, Shop shop)
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["level"] = shop.level;
			state["upgraded_at"] = shop.upgrading ? Time(shop.upgradedAt) : null;
			if (name == "monster_shop" || name == "gold_vault")
			{
				state["last_collected"] = Time(shop.lastCollected);
				state["collected_amount"] = shop.collectedAmount;
			}
			if (name == "monster_shop")
			{
				state["hatched_monster_this_level"] = shop.hatchedMonsterThisLevel;
			}
			if (name == "ring_shop")
			{
				state["welding_ring"] = shop.weldingRing;
				state["welded_at"] = shop.welding ? Time(shop.weldedAt) : null;
			}
			return state;
		}

		static List<object> ItemStates(List<Item> items)
		{
			List<object> states = new List<object>();
			foreach (Item item in items)
			{
				Dictionary<string, object> state = new Dictionary<string, object>();
				state["id"] = item.id;
				state["type"] = item.type;
				state["level"] = item.level;
				state["upgraded_at"] = item.upgrading ? Time(item.upgradedAt) : null;
				states.Add(state);
			}
			return states;
		}

		static Dictionary<string, object> RingState(Ring ring)
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["id"] = ring.id;
			state["gem_key"] = ring.gemKey;
			state[ring.stat] = ring.value;
			state["glowstone_expires"] = ring.glowstoneExpires == DateTime.MinValue ? null : Time(ring.glowstoneExpires);
			return state;
		}

		/// <summary>
		/// Takes the diamond cost the request names (never below zero diamonds) and echoes it.
		/// </summary>
		static Dictionary<string, object> ChargeDiamonds(Player player, Dictionary<string, object> request)
		{
			int cost = Int(request, "diamond_cost");
			player.diamonds = Math.Max(player.diamonds - cost, 0);
			Dictionary<string, object> reply = Reply("diamond_cost", cost);
			reply["diamonds"] = player.diamonds;
			return reply;
		}

		/// <summary>
		/// Once the call's answer is made (a refused call charges nothing), takes the gold and beans the request names: the
		/// cost the client charges by its own tables. Neither stops at zero, as a purchase may come in before the diamond
		/// purchase (SpendDiamonds) that buys its gold. A purchase gives its XP at once; an upgrade on the timer (its
		/// answer has upgraded_at) keeps it for its completion.
		/// </summary>
		static Dictionary<string, object> Charge(Player player, Dictionary<string, object> request, Dictionary<string, object> reply)
		{
			player.gold -= Int(request, "gold_cost");
			player.beans -= Int(request, "bean_cost");
			AddXP(player, reply.ContainsKey("upgraded_at") ? 0 : Int(request, "xp"));
			return reply;
		}

		/// <summary>
		/// A race's result, with what the client's tables make of it: the place's league points (the record's never go
		/// below zero), the prize and the XP. The stand-in's own rules: the stars go toward the chest of chest_stars stars,
		/// and a chest that fills holds one level 1 gem of the place's colour (1st red, 2nd green, 3rd blue, 4th purple);
		/// a race gives 60 - 10 x place energy pack parts (1st 50, 4th 20), and 100 parts make a pack.
		/// </summary>
		static Dictionary<string, object> ReportRaceResult(Player player, Dictionary<string, object> request)
		{
			int place = Math.Clamp(Int(request, "place"), 1, GEM_COLORS.Length);
			int pointsBefore = player.leaguePoints;
			player.leaguePoints = Math.Max(player.leaguePoints + Int(request, "points"), 0);
			Dictionary<string, object> reply = Reply("points", player.leaguePoints - pointsBefore);
			reply["league_points"] = player.leaguePoints;
			player.gold += Int(request, "gold");
			player.beans += Int(request, "beans");
			AddXP(player, Int(request, "xp"));

			List<object> chestGems = new List<object>();
			reply["stars_before"] = player.chestStars;
			player.chestStars += Int(request, "stars");
			if (Int(request, "chest_stars") > 0 && player.chestStars >= Int(request, "chest_stars"))
			{
				player.chestStars -= Int(request, "chest_stars");
				string gem = GEM_COLORS[place - 1] + "_1";
				player.gems[gem]++;
				chestGems.Add(gem);
			}
			reply["stars_after"] = player.chestStars;
			reply["chest_gems"] = chestGems;
			reply["gems"] = new Dictionary<string, int>(player.gems);

			reply["parts"] = 60 - 10 * place;
			reply["parts_before"] = player.energyPackParts;
			player.energyPackParts += 60 - 10 * place;
			if (player.energyPackParts >= 100)
			{
				player.energyPackParts -= 100;
				player.energyPacks++;
			}
			reply["parts_after"] = player.energyPackParts;
			return reply;
		}

		/// <summary>
		/// The client's levels: 50 x level x (level + 1) XP go from a level to the next (PlayerModel.AddXP).
		/// </summary>
		static void AddXP(Player player, int xp)
		{
			player.xp += xp;
			while (player.xp >= 50 * player.level * (player.level + 1))
			{
				player.xp -= 50 * player.level * (player.level + 1);
				player.level++;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		// Buildings and items
		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The upgrade ends after the minutes the request names (the client's tables time it) and keeps its XP.
		/// </summary>
		static Dictionary<string, object> UpgradeShop(Player player, string name, Dictionary<string, object> request)
		{
			Shop shop = player.shops[name];
			shop.upgrading = true;
			shop.upgradedAt = EndTime(request);
			shop.upgradeXP = Int(request, "xp");
			Dictionary<string, object> reply = Reply("upgraded_at", Time(shop.upgradedAt));
			reply["level"] = shop.level;
			return reply;
		}

		/// <summary>
		/// Raises the level once per upgrade; a repeated completion gives the same level.
		/// </summary>
		static Dictionary<string, object> UpgradeShopComplete(Player player, string name)
		{
			Shop shop = player.shops[name];
			if (shop.upgrading)
			{
				AddXP(player, shop.upgradeXP);
				LevelUp(shop);
			}
			return Reply("level", shop.level);
		}

		static Dictionary<string, object> UpgradeShopInstant(Player player, string name, Dictionary<string, object> request)
		{
			Shop shop = player.shops[name];
			LevelUp(shop);
			AddXP(player, Int(request, "xp"));
			Dictionary<string, object> reply = ChargeDiamonds(player, request);
			reply["level"] = shop.level;
			return reply;
		}

		static void LevelUp(Shop shop)
		{
			shop.level++;
			shop.upgrading = false;
			// A new monster shop level allows one more hatch.
			shop.hatchedMonsterThisLevel = false;
		}

		static Dictionary<string, object> BuyItem(List<Item> items, int type, string idKey)
		{
			Item item = new Item();
			item.id = NewID();
			item.type = type;
			item.level = 1;
			items.Add(item);
			Dictionary<string, object> reply = Reply(idKey, item.id);
			reply["level"] = item.level;
			return reply;
		}

		static Item FindItem(List<Item> items, string id)
		{
			Item item = items.Find(i => i.id == id);
			if (item == null)
			{
				throw new ServerError(404, "UNKNOWN_ITEM");
			}
			return item;
		}

		/// <summary>
		/// An academy stat the player has never trained starts at level 0.
		/// </summary>
		static Item FindStat(Player player, int type)
		{
			Item stat = player.stats.Find(i => i.type == type);
			if (stat == null)
			{
				stat = new Item();
				stat.id = NewID();
				stat.type = type;
				player.stats.Add(stat);
			}
			return stat;
		}

		/// <summary>
		/// The upgrade ends after the minutes the request names (the client's tables time it) and keeps its XP.
		/// </summary>
		static Dictionary<string, object> UpgradeItem(Item item, Dictionary<string, object> request)
		{
			item.upgrading = true;
			item.upgradedAt = EndTime(request);
			item.upgradeXP = Int(request, "xp");
			Dictionary<string, object> reply = Reply("upgraded_at", Time(item.upgradedAt));
			reply["level"] = item.level;
			return reply;
		}

		static Dictionary<string, object> UpgradeItemComplete(Player player, Item item)
		{
			if (item.upgrading)
			{
				item.level++;
				item.upgrading = false;
				AddXP(player, item.upgradeXP);
			}
			return Reply("level", item.level);
		}

		/// <summary>
		/// Raises the weapon named by weapon_id a level at once, finishing its upgrade if it was upgrading; with no
		/// weapon_id, buys the weapon of weapon_type and answers its new weapon_id.
		/// </summary>
		static Dictionary<string, object> UpgradeWeaponInstant(Player player, Dictionary<string, object> request)
		{
			Item weapon;
			string boughtID = null;
			if (Str(request, "weapon_id") != null)
			{
				weapon = FindItem(player.weapons, Str(request, "weapon_id"));
				weapon.upgrading = true;
				weapon.upgradeXP = Int(request, "xp");
				UpgradeItemComplete(player, weapon);
			}
			else
			{
				boughtID = (string)BuyItem(player.weapons, Int(request, "weapon_type"), "weapon_id")["weapon_id"];
				weapon = FindItem(player.weapons, boughtID);
				AddXP(player, Int(request, "xp"));
			}
			Dictionary<string, object> reply = ChargeDiamonds(player, request);
			reply["level"] = weapon.level;
			reply["weapon_id"] = boughtID;
			return reply;
		}

		/// <summary>
		/// Trains the stat one level at once.
		/// </summary>
		static Dictionary<string, object> UpgradeStatInstant(Player player, Dictionary<string, object> request)
		{
			Item stat = FindStat(player, Int(request, "stat_type"));
			stat.level++;
			AddXP(player, Int(request, "xp"));
			Dictionary<string, object> reply = ChargeDiamonds(player, request);
			reply["level"] = stat.level;
			return reply;
		}

		/// <summary>
		/// Stores the beans waiting in the monster shop; a claim moves them to the player.
		/// </summary>
		static Dictionary<string, object> UpdateBeans(Player player, Dictionary<string, object> request)
		{
			Shop shop = Collect(player.shops["monster_shop"], request, ref player.beans);
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["player_beans"] = player.beans;
			reply["shop_beans"] = shop.collectedAmount;
			reply["last_collected"] = Time(shop.lastCollected);
			return reply;
		}

		/// <summary>
		/// Stores the gold waiting in the vault; a claim moves it to the player.
		/// </summary>
		static Dictionary<string, object> UpdateGold(Player player, Dictionary<string, object> request)
		{
			Shop shop = Collect(player.shops["gold_vault"], request, ref player.gold);
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["player_gold"] = player.gold;
			reply["vault_gold"] = shop.collectedAmount;
			reply["last_collected"] = Time(shop.lastCollected);
			return reply;
		}

		/// <summary>
		/// The amount the shop has collected is stored, or, on a claim, added to the player's currency.
		/// </summary>
		static Shop Collect(Shop shop, Dictionary<string, object> request, ref int currency)
		{
			int amount = Math.Max(Int(request, "collected_amount"), 0);
			if (Bool(request, "claim_collected"))
			{
				currency += amount;
				shop.collectedAmount = 0;
			}
			else
			{
				shop.collectedAmount = amount;
			}
			shop.lastCollected = DateTime.UtcNow;
			return shop;
		}

		/////////////////////////////////////////////////////////////////////////
		// Rings
		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Uses seven gems of the key and makes a ring with one stat; the weld ends after the minutes the request names.
		/// </summary>
		Dictionary<string, object> WeldRing(Player player, Dictionary<string, object> request)
		{
			string gemKey = Str(request, "gem_key");
			if (gemKey == null || !player.gems.ContainsKey(gemKey))
			{
				throw new ServerError(400, "UNKNOWN_GEM");
			}
			player.gems[gemKey] = Math.Max(player.gems[gemKey] - GEMS_PER_RING, 0);

			Ring ring = new Ring();
			ring.id = NewID();
			ring.gemKey = gemKey;
			ring.stat = RING_STATS[random.Next(RING_STATS.Length)];
			ring.value = int.Parse(gemKey.Substring(gemKey.IndexOf('_') + 1)) * 5;
			player.rings.Add(ring);

			Shop shop = player.shops["ring_shop"];
			shop.weldingRing = ring.id;
			shop.welding = true;
			shop.weldedAt = EndTime(request);

			Dictionary<string, object> reply = Reply("ring", RingState(ring));
			reply["welded_at"] = Time(shop.weldedAt);
			return reply;
		}

		/// <summary>
		/// The ring goes and one gem of its colour a level up comes back (the salvage button shows it); a level 3
		/// ring gives a glowstone.
		/// </summary>
		static Dictionary<string, object> SalvageRing(Player player, Dictionary<string, object> request)
		{
			Ring ring = FindRing(player, Str(request, "ring_id"));
			player.rings.Remove(ring);
			Shop shop = player.shops["ring_shop"];
			if (shop.weldingRing == ring.id)
			{
				shop.weldingRing = null;
				shop.welding = false;
			}
			int level = int.Parse(ring.gemKey.Substring(ring.gemKey.IndexOf('_') + 1));
			if (level < MAX_GEM_LEVEL)
			{
				player.gems[ring.gemKey.Substring(0, ring.gemKey.IndexOf('_') + 1) + (level + 1)]++;
			}
			else
			{
				player.glowstones++;
			}
			Dictionary<string, object> reply = Reply("gems", new Dictionary<string, int>(player.gems));
			reply["glowstones"] = player.glowstones;
			return reply;
		}

		/// <summary>
		/// A glowstone lasts three hours.
		/// </summary>
		static Dictionary<string, object> AttachGlowstone(Player player, Dictionary<string, object> request)
		{
			Ring ring = FindRing(player, Str(request, "ring_id"));
			player.glowstones = Math.Max(player.glowstones - 1, 0);
			ring.glowstoneExpires = DateTime.UtcNow.AddHours(3);
			Dictionary<string, object> reply = Reply("glowstone_expires", Time(ring.glowstoneExpires));
			reply["glowstones"] = player.glowstones;
			return reply;
		}

		static Ring FindRing(Player player, string id)
		{
			Ring ring = player.rings.Find(r => r.id == id);
			if (ring == null)
			{
				throw new ServerError(404, "UNKNOWN_RING");
			}
			return ring;
		}

		/////////////////////////////////////////////////////////////////////////
		// Request and reply helpers
		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Times are UTC without a zone mark, as the client compares them with its UTC clock.
		/// </summary>
		static string Time(DateTime time)
		{
			return time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The end of an upgrade or weld that runs the minutes the request names.
		/// </summary>
		static DateTime EndTime(Dictionary<string, object> request)
		{
			return DateTime.UtcNow.AddMinutes(request.ContainsKey("minutes") ? Convert.ToDouble(request["minutes"], CultureInfo.InvariantCulture) : 0);
		}

		static Dictionary<string, object> Reply(string key, object value)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply[key] = value;
			return reply;
		}

		static string Str(Dictionary<string, object> request, string key)
		{
			return request.ContainsKey(key) && request[key] != null ? Convert.ToString(request[key], CultureInfo.InvariantCulture) : null;
		}

		static int Int(Dictionary<string, object> request, string key)
		{
			return request.ContainsKey(key) && request[key] != null ? Convert.ToInt32(request[key], CultureInfo.InvariantCulture) : 0;
		}

		static bool Bool(Dictionary<string, object> request, string key)
		{
			return request.ContainsKey(key) && request[key] is bool && (bool)request[key];
		}
	}
}
