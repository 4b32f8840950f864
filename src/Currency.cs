using System;

/// <summary>
/// An amount of each of the player's currencies: gold, beans (the green stars), energy and
/// diamonds, in that order in the constructor. Costs, rewards and the player's purse are all
/// Currency. The static Calculate* methods give what a shortfall, an instant upgrade or a speed-up
/// costs in diamonds, from the rates in ServerVarsModel.
/// </summary>
public class Currency
{
	public int Gold;
	public int Beans;
	public int Energy;
	public int Diamonds;

	// Time marks of the diamond rates, in seconds: a second, a minute, an hour, a day and a week.
	private static readonly double[] RATE_SECONDS = { 1, 60, 3600, 86400, 604800 };

	public Currency()
	{
	}

	public Currency(int iGold, int iBeans, int iEnergy, int iDiamonds)
	{
		Gold = iGold;
		Beans = iBeans;
		Energy = iEnergy;
		Diamonds = iDiamonds;
	}

	public static Currency operator +(Currency iLeft, Currency iRight)
	{
		return new Currency(iLeft.Gold + iRight.Gold, iLeft.Beans + iRight.Beans, iLeft.Energy + iRight.Energy, iLeft.Diamonds + iRight.Diamonds);
	}

	public static Currency operator -(Currency iLeft, Currency iRight)
	{
		return new Currency(iLeft.Gold - iRight.Gold, iLeft.Beans - iRight.Beans, iLeft.Energy - iRight.Energy, iLeft.Diamonds - iRight.Diamonds);
	}

	/// <summary>
	/// True when any currency of the left is below the right's, so "purse < cost" means the purse
	/// cannot pay the cost.
	/// </summary>
	public static bool operator <(Currency iLeft, Currency iRight)
	{
		return iLeft.Gold < iRight.Gold || iLeft.Beans < iRight.Beans || iLeft.Energy < iRight.Energy || iLeft.Diamonds < iRight.Diamonds;
	}

	/// <summary>
	/// True when any currency of the left is above the right's (the right is short of the left).
	/// </summary>
	public static bool operator >(Currency iLeft, Currency iRight)
	{
		return iRight < iLeft;
	}

	public override string ToString()
	{
		return "Gold:" + Gold + " Beans:" + Beans + " Energy:" + Energy + " Diamonds:" + Diamonds;
	}

	/// <summary>
	/// Diamonds that make up for what iHave lacks of iNeed in gold and beans. Each is priced
	/// apart: 100 of a resource costs 1 diamond and every tenfold amount costs
	/// diamondCostResourceBase times as many (with base 5: 1000 costs 5, 10000 costs 25); any
	/// shortfall costs at least 1.
	/// </summary>
	public static Currency CalculateDiamondCost(Currency iHave, Currency iNeed)
	{
		int gold = Math.Max(iNeed.Gold - iHave.Gold, 0);
		int beans = Math.Max(iNeed.Beans - iHave.Beans, 0);
		// The gold and beans the diamonds buy ride along with their price.
		return new Currency(gold, beans, 0, DiamondsForResource(gold) + DiamondsForResource(beans));
	}

	/// <summary>
	/// Diamonds to get an upgrade at once: its whole cost in gold and beans plus its whole duration
	/// (in minutes), both priced in diamonds.
	/// </summary>
	public static Currency CalculateInstantUpgradeCost(Currency iCost, float iDurationMinutes)
	{
		int diamonds = CalculateDiamondCost(new Currency(), iCost).Diamonds + DiamondsForSeconds(iDurationMinutes * 60.0);
		return new Currency(0, 0, 0, diamonds);
	}

	/// <summary>
	/// Diamonds to finish at once a job that ends at iEndTime (game time): the time left, priced in
	/// diamonds.
	/// </summary>
	public static Currency CalculateSpeedUpCost(DateTime iEndTime)
	{
		TimeSpan timeLeft = iEndTime - GameModel.instance.GetCurrentTime();
		return new Currency(0, 0, 0, DiamondsForSeconds(timeLeft.TotalSeconds));
	}

	/// <summary>
	/// The rates diamondCostSecond, Minute, Hour, Day and Week are what a second, a minute, an
	/// hour, a day and a week cost; a time between two marks costs the straight line between their
	/// rates (with the defaults 30 minutes cost 8), rounded up. Past a week it goes on at the week
	/// rate. No time left costs nothing; less than a second costs the second rate.
	/// </summary>
	private static int DiamondsForSeconds(double iSeconds)
	{
		if (iSeconds <= 0)
		{
			return 0;
		}
		int[] rates = { ServerVarsModel.diamondCostSecond, ServerVarsModel.diamondCostMinute, ServerVarsModel.diamondCostHour,
			ServerVarsModel.diamondCostDay, ServerVarsModel.diamondCostWeek };
		if (iSeconds <= RATE_SECONDS[0])
		{
			return rates[0];
		}
		for (int i = 1; i < RATE_SECONDS.Length; i++)
		{
			if (iSeconds <= RATE_SECONDS[i])
			{
				double part = (iSeconds - RATE_SECONDS[i - 1]) / (RATE_SECONDS[i] - RATE_SECONDS[i - 1]);
				return RoundUp(rates[i - 1] + (rates[i] - rates[i - 1]) * part);
			}
		}
		int last = RATE_SECONDS.Length - 1;
		return RoundUp(rates[last] * iSeconds / RATE_SECONDS[last]);
	}

	private static int DiamondsForResource(int iShortfall)
	{
		if (iShortfall <= 0)
		{
			return 0;
		}
		return Math.Max(1, RoundUp(Math.Pow(ServerVarsModel.diamondCostResourceBase, Math.Log10(iShortfall) - 2)));
	}

	// Rounds up, ignoring the float noise below 1/10000 so that an exact rate is not raised by one.
	private static int RoundUp(double iValue)
	{
		return (int)Math.Ceiling(Math.Round(iValue, 4));
	}
}
