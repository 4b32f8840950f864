using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold vault: an upgradable building that fills with gold over time, up to the capacity of
/// its level, until the player collects it. Its capacity is also the cap on the player's gold.
/// </summary>
public class GoldVaultModel : UpgradableBuildings
{
	public static GoldVaultModel instance;

	public Action vaultGoldUpdateDelegate;

	public int vaultGold { get; private set; }

	private DateTime lastCollected;

	/// <summary>
	/// True once the vault has reached capacity and the server was told; it stops the same report
	/// from being sent on every tick until production starts again.
	/// </summary>
	private bool atFullCapacity = true;

	public int[] goldCapacities { get; private set; }
	public int CurrentGoldCapacity
	{
		get
		{
			// Level 0 means the vault is not built and holds nothing. Level n reads
			// goldCapacities[n - 1].
			return Level == 0 ? 0 : goldCapacities[Level - 1];
		}
	}

	protected override ServerController.ServerCallDelegate SpeedUpServerEndpoint
	{
		get
		{
			return ServerController.instance.SpeedUpGoldVault;
		}
	}

	protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint
	{
		get
		{
			return ServerController.instance.UpgradeGoldVaultInstant;
		}
	}

	void Awake()
	{
		instance = this;
		buildingID = BuildingID.GoldVault;
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine(UpdateVaultGoldSoon());
	}

	private IEnumerator UpdateVaultGoldSoon()
	{
		// Production depends on the player's league points, so it waits for both the vault state
		// and the player to be synced.
		while (!buildingSynced || PlayerModel.instance == null || !PlayerModel.instance.playerSynced) yield return new WaitForSeconds(1);

		UpdateVaultGold();
	}

	protected override string[] InitializeBuilding()
	{
		string[] tokens = base.InitializeBuilding();

		int levelCount = maxLevel;
		int[] goldCapacities = new int[levelCount];
		// Gold capacities come after the six per-level blocks the base class reads and the ring
		// shop's slot block: 1 + 7 * maxLevel, so columns 141 to 160 when maxLevel is 20.
		int goldCapacitiesOffset = 1 + levelCount * 7;
		for (int i = 0; i < levelCount; i++)
		{
			if (!int.TryParse(tokens[i + goldCapacitiesOffset], out goldCapacities[i]))
			{
				Debug.LogError(buildingID.ToString() + " parsing failed at GoldCapacities" + i);
			}
		}
		this.goldCapacities = goldCapacities;

		return null;
	}

	public void LoadBuildingState(int level, DateTime busyUntil, DateTime lastCollected, int collectedAmount)
	{
		this.lastCollected = lastCollected;
		this.vaultGold = collectedAmount;

		LoadBuildingState(level, busyUntil);

		if (vaultGoldUpdateDelegate != null) vaultGoldUpdateDelegate();
	}

	#region Upgrade
	/// <summary>
	/// Every building except the academy is unlocked by the academy's level.
	/// </summary>
	public override int LevelToCheckForUnlock
	{
		get
		{
			return AcademyModel.instance.Level;
		}
	}

	public override bool UpgradeBuilding()
	{
		if (CheckCanUpgrade(true) == 0)
		{
			ServerController.instance.UpgradeGoldVault(UpgradeBuildingSuccessful, null, null);
			return true;
		}
		else
		{
			return false;
		}
	}

	protected override void UpgradeBuildingComplete()
	{
		base.UpgradeBuildingComplete();
		ServerController.instance.UpgradeGoldVaultComplete(UpgradeBuildingFinished, null, null);
	}
	#endregion

	#region Gold production
	/// <summary>
	/// Below the early league point the vault makes a flat amount a minute; from there on it makes
	/// a share of the league points a minute. With the defaults, 7 a minute early on, and 1600
	/// points give 1600 * 0.005 = 8 a minute.
	/// </summary>
	public float GetGoldPerHour()
	{
		float goldPerMinute;
		if (PlayerModel.instance.leaguePoints < ServerVarsModel.goldGenerationEarlyLeaguePoint)
		{
			goldPerMinute = ServerVarsModel.goldGenerationEarlyPerStage;
		}
		else
		{
			goldPerMinute = PlayerModel.instance.leaguePoints * ServerVarsModel.goldGenerationLPMultiplier;
		}
		return goldPerMinute * 60f;
	}

	public void UpdateVaultGold()
	{
		DateTime currentTime = GameModel.instance.GetCurrentTime();
		TimeSpan timeSinceLastCheck = currentTime - lastCollected;
		float hoursSinceLastCheck = (float)timeSinceLastCheck.TotalHours;

		float goldPerHour = GetGoldPerHour();
		if (Level == 0 || goldPerHour == 0)
		{
			lastCollected = currentTime;
		}
		else
		{
			// The floor drops fractional gold; lastCollected only moves once at least one whole
			// coin has built up, so the fraction keeps growing across ticks.
			int goldToAdd = Mathf.FloorToInt(goldPerHour * hoursSinceLastCheck);
			if (goldToAdd > 0)
			{
				lastCollected = currentTime;
				// The capacity limits the player's gold plus the gold waiting in the vault. With
				// capacity 5000, 4900 held, 50 waiting and 100 new, goldToAdd is cut to 50.
				int finalGold = PlayerModel.instance.playerCurrency.Gold + vaultGold + goldToAdd;
				if (finalGold > CurrentGoldCapacity)
				{
					goldToAdd -= (finalGold - CurrentGoldCapacity);
				}

				// Zero or less means the cap is reached: the server is told once, on the first
				// tick at capacity.
				if (goldToAdd <= 0)
				{
					if (!atFullCapacity)
					{
						atFullCapacity = true;
						vaultGold += goldToAdd;
						UpdateGoldIfNecessary(vaultGold, false, UpdateGoldSuccessful);
					}
				}
				else
				{
					atFullCapacity = false;
					vaultGold += goldToAdd;

					if (vaultGoldUpdateDelegate != null) vaultGoldUpdateDelegate();
				}
			}
		}

		// Reschedules itself every 3 seconds once started.
		Invoke("UpdateVaultGold", 3.0f);
	}

	/// <summary>
	/// Claims the vault's gold: the server is asked to move the current amount into the player's
	/// gold, and its reply sets both amounts.
	/// </summary>
	public void EmptyVault()
	{
		if (vaultGold > 0)
		{
			UpdateGoldIfNecessary(vaultGold, true, UpdateGoldSuccessful);
			vaultGold = 0;
		}
	}

	private void UpdateGoldSuccessful(Dictionary<string, object> iResult, object iSenderID)
	{
		// The server's player_gold is authoritative; only the difference is added, so the local
		// total ends up equal to it.
		int playerGold = ServerController.GetIntFromResponseData("player_gold", iResult);
		int goldDifference = playerGold - PlayerModel.instance.playerCurrency.Gold;
		PlayerModel.instance.AddCurrency(new Currency(goldDifference, 0, 0, 0), true, true);

		vaultGold = ServerController.GetIntFromResponseData("vault_gold", iResult);
		DateTime lastCollectedSavedInServer;
		if (DateTime.TryParse(iResult["last_collected"].ToString(), out lastCollectedSavedInServer))
		{
			lastCollected = lastCollectedSavedInServer;
		}
		else
		{
			lastCollected = GameModel.instance.GetCurrentTime();
		}

		if (vaultGoldUpdateDelegate != null) vaultGoldUpdateDelegate();
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			UpdateGoldIfNecessary(vaultGold, false, null);
		}
	}

	void OnApplicationQuit()
	{
		UpdateGoldIfNecessary(vaultGold, false, null);
	}

	private void UpdateGoldIfNecessary(int iCollectedAmount, bool iClaimCollected, ServerController.ConnectionSuccessfulDelegate iConnectionSuccessfulHandler)
	{
		// Nothing is sent until the player and the vault have both synced.
		if (PlayerModel.instance != null && PlayerModel.instance.playerSynced && buildingSynced)
		{
			if (vaultGold < 0)
			{
				vaultGold = 0;
			}
			ServerController.instance.UpdateGold(iCollectedAmount, iClaimCollected, iConnectionSuccessfulHandler, null, null);
		}
	}
	#endregion
}
