using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's race energy: one point comes back every EnergyRechargeInterval seconds up to the
/// academy's max energy; campaign and league races spend it. Energy packs refill it at once, and
/// 100 pack parts earned in races make one pack.
/// </summary>
public class EnergyController : MonoBehaviour
{
	public static EnergyController instance;

	public Action playerEnergyUpdateDelegate;

	public int playerEnergy { get; private set; }
	public int energyPack { get; private set; }
	public int energyPackParts { get; private set; }

	/// <summary>
	/// When the next point comes back; only meaningful while energy is below the maximum.
	/// </summary>
	public DateTime nextEnergyAt { get; private set; }

	private float energyRechargeInterval = 450f;
	/// <summary>
	/// Seconds for one point of energy to come back, shortened by the academy's Energy Recharge percent.
	/// </summary>
	public float EnergyRechargeInterval { get { return energyRechargeInterval * (1f - AcademyModel.instance.GetAcademyStat(AcademyType.EnergyRechargeBonus)); } }

	private bool energySynced;

	public int CurrentEnergy { get { return playerEnergy; } }

	/// <summary>
	/// The maximum grows with the academy's level.
	/// </summary>
	public int MaxEnergy { get { return AcademyModel.instance.CurrentMaxEnergy; } }

	public bool AtMaxEnergy { get { return playerEnergy >= MaxEnergy; } }

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		InvokeRepeating("RegenerateEnergy", 1f, 1f);
	}

	/// <summary>
	/// Only campaign, boss and league races cost energy.
	/// </summary>
	public static int GetEnergyRequired(RaceType iRaceType)
	{
		switch (iRaceType)
		{
		case RaceType.Campaign:
		case RaceType.CampaignBoss:
		case RaceType.League:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Applies the server's energy state: the energy as of energy_updated_at, the packs and the
	/// parts. Points regained since then are added on the next tick.
	/// </summary>
	public void SyncEnergy(Dictionary<string, object> iEnergyInfo)
	{
		playerEnergy = ServerController.GetIntFromResponseData("energy", iEnergyInfo);
		energyPack = ServerController.GetIntFromResponseData("energy_packs", iEnergyInfo);
		energyPackParts = ServerController.GetIntFromResponseData("energy_pack_parts", iEnergyInfo);

		DateTime energyUpdatedAt;
		if (!DateTime.TryParse(iEnergyInfo["energy_updated_at"].ToString(), out energyUpdatedAt))
		{
			energyUpdatedAt = GameModel.instance.GetCurrentTime();
		}
		nextEnergyAt = energyUpdatedAt.AddSeconds(EnergyRechargeInterval);

		energySynced = true;
		RegenerateEnergy();

		if (playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
	}

	private void RegenerateEnergy()
	{
		if (!energySynced || AtMaxEnergy) return;

		DateTime currentTime = GameModel.instance.GetCurrentTime();
		bool changed = false;
		// Several points can come back at once after the game was away.
		while (!AtMaxEnergy && nextEnergyAt <= currentTime)
		{
			playerEnergy++;
			nextEnergyAt = nextEnergyAt.AddSeconds(EnergyRechargeInterval);
			changed = true;
		}

		if (changed && playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
	}

	/// <summary>
	/// Spends the energy a race costs; false, and nothing spent, when there is not enough.
	/// </summary>
	public bool TrySpendEnergy(int iAmount)
	{
		if (playerEnergy < iAmount) return false;

		// Recharging starts from the moment energy drops below the maximum.
		if (AtMaxEnergy)
		{
			nextEnergyAt = GameModel.instance.GetCurrentTime().AddSeconds(EnergyRechargeInterval);
		}
		playerEnergy -= iAmount;

		SaveEnergy();
		if (playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
		return true;
	}

	public void RefillEnergyWithPack()
	{
		energyPack--;
		playerEnergy = MaxEnergy;

		SaveEnergy();
		if (playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
	}

	/// <summary>
	/// Diamonds are charged on the client first; the refill happens when the server accepts the
	/// spend.
	/// </summary>
	public void RefillEnergyWithDiamond()
	{
		int diamondCost = ServerVarsModel.refillEnergyDiamondCost;
		if (PlayerModel.instance.TrySpendDiamond(diamondCost, "RefillEnergy"))
		{
			ServerController.instance.SpendDiamonds(diamondCost, RefillEnergyWithDiamondSuccessful, null);
		}
	}

	private void RefillEnergyWithDiamondSuccessful(Dictionary<string, object> iResult, object iSenderID)
	{
		playerEnergy = MaxEnergy;

		SaveEnergy();
		if (playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
	}

	public void AddEnergyPacks(int iCount)
	{
		energyPack += iCount;

		SaveEnergy();
		if (playerEnergyUpdateDelegate != null) playerEnergyUpdateDelegate();
	}

	/// <summary>
	/// Stores the parts left over after the reward animation; a full 100 has already been turned
	/// into a pack by AddEnergyPacks.
	/// </summary>
	public void UpdateEnergyPackParts(int iParts)
	{
		energyPackParts = iParts;

		SaveEnergy();
	}

	private void SaveEnergy()
	{
		ServerController.instance.UpdateEnergy(playerEnergy, energyPack, energyPackParts, null, null);
	}
}
