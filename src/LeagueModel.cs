/*
 * Turns a player's league points into a league rank and holds each league's rewards and
 * thresholds. Awake publishes the singleton, then Start runs Initialize, which reads a text table
 * into allLeagueInfo keyed by rank; any lookup before that finds allLeagueInfo null.
 * GetLeagueFromPoints compares points against thresholds stored as offsets from 1500, and steps to
 * the next lower rank through the enum's integer values. Server leaderboard callbacks and
 * UpdatePointsToEnterLeague overwrite the Master or Legendary threshold at run time.
 */
using System.Collections.Generic;
using MiniJSON2;
using UnityEngine;

public class LeagueModel : MonoBehaviour
{
    public static LeagueModel instance;

    public Dictionary<LeagueRank, LeagueInfo> allLeagueInfo { get; private set; }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Finds the rank whose band holds the points: they must be below this rank's threshold (stored
    /// value + 1500) and at least the threshold of the rank below. Example: a stored 300 here and
    /// 100 below gives the band 1600 to 1799, so 1650 returns this rank. Every rank below a loaded
    /// rank must also be loaded, or the dictionary lookup for the rank below throws.
    /// </summary>
    public LeagueRank GetLeagueFromPoints(int points)
    {
        if (points < 1500)
        {
            return LeagueRank.None;
        }

        foreach (KeyValuePair<LeagueRank, LeagueInfo> infoPair in allLeagueInfo)
        {
            LeagueInfo leagueInfo = infoPair.Value;

            if (leagueInfo.pointsToAdvance + 1500 > points)
            {
                LeagueRank rankBelow = GetLeagueBelow(infoPair.Key);

                // A rank with nothing below it covers everything from 1500 up to its threshold,
                // and that case is reported as Bronze1.
                if (rankBelow == LeagueRank.None)
                {
                    return LeagueRank.Bronze1;
                }
                else
                {
                    if ( allLeagueInfo[rankBelow].pointsToAdvance + 1500 <= points)
                    {
                        return infoPair.Key;
                    }
                }

            }
        }

        // This is reached only when no band matched, and it compares against Master's stored value
        // without adding the 1500 offset.
        if (points > allLeagueInfo[LeagueRank.Master].pointsToAdvance)
        {
            return LeagueRank.Legendary;
        }

        return LeagueRank.None;
    }

    /// <summary>
    /// Steps one enum value down by integer arithmetic, so the result may not be a defined
    /// LeagueRank and may have no table entry.
    /// </summary>
    public LeagueRank GetLeagueBelow(LeagueRank leagueAbove)
    {
        int leagueValue = (int) leagueAbove;
        leagueValue--;
        return (LeagueRank) leagueValue;        
    }

    public string GetFancyStringFromLeagueRank(LeagueRank leagueRank)
    {
        if (leagueRank == LeagueRank.None)
            return "League";

        // The key is built from the enum's integer value, so renumbering LeagueRank changes which
        // names are shown.
        return LocalizationModel.instance.GetLocalizedString("LEAGUE_NAME_" + (int)leagueRank);
    }

    public void Initialize()
    {
        // The dictionary is replaced before loading, so a missing file leaves it empty rather than
        // null.
        allLeagueInfo = new Dictionary<LeagueRank, LeagueInfo>();
        string fileString = FileModel.instance.LoadTextResource("Documents/LeagueRewards");

        if (fileString == null)
        {
            Debug.LogError("Can't load LeagueRewards.txt");
            return;
        }

        string[] fileStringArray = fileString.Split(new char[] { '\n' });

        // Row 0 is skipped outright; later title rows and rows with an empty first cell are
        // dropped by the check below.
        for (int fileRow = 1; fileRow < fileStringArray.Length; fileRow++)
        {
            string stringRow = fileStringArray[fileRow];

            if (stringRow.Trim() == string.Empty)
                continue;

            string[] rowArray = GHTool.ParseRow(stringRow);

            // skip title row
            if (rowArray[0].Trim() == "League ID" || rowArray[0].Trim() == string.Empty)
                continue;

            string type = rowArray[0].Trim();


            // A row is dropped when GetEnum yields null for its first cell.
            object enumType = GHTool.GetEnum(typeof(LeagueRank), type);
            if (enumType == null)
                continue;

            LeagueRank leagueRank = (LeagueRank)(int)enumType;

            string displayName = rowArray[1];
            // Column 11 holds the full threshold, and subtracting 1500 matches the offset
            // GetLeagueFromPoints adds back, so a cell of 1800 is stored as 300. Column 2 is never
            // read. Any cell Convert.ToInt32 cannot parse throws and ends the load.
            int rankToPoints = System.Convert.ToInt32(rowArray[11]) - 1500;    // value is desired rank points - 1500
            int diamondReward = System.Convert.ToInt32(rowArray[3]);
            int goldReward = System.Convert.ToInt32(rowArray[4]);
            int beanReward = System.Convert.ToInt32(rowArray[5]);
            int xpReward = System.Convert.ToInt32(rowArray[6]);
            int pointsPlace4 = System.Convert.ToInt32(rowArray[7]);
            int pointsPlace3 = System.Convert.ToInt32(rowArray[8]);
            int pointsPlace2 = System.Convert.ToInt32(rowArray[9]);
            int pointsPlace1 = System.Convert.ToInt32(rowArray[10]);

            // If a rank appears twice, the first row wins.
            if (!allLeagueInfo.ContainsKey(leagueRank))
            {
                LeagueInfo leagueInfo = new LeagueInfo(
                        leagueRank,
                        displayName,
                        rankToPoints,
                        diamondReward,
                        goldReward,
                        beanReward,
                        xpReward,
                        pointsPlace4,
                        pointsPlace3,
                        pointsPlace2,
                        pointsPlace1
                    );

                allLeagueInfo.Add(leagueRank, leagueInfo);
            }
        }
    }

    /// <summary>
    /// This can only raise Master's stored threshold; equal or smaller values are ignored.
    /// </summary>
    public void UpdatePointsToEnterLeague(int iLegendaryLeguePoints)
    {
        if (iLegendaryLeguePoints > allLeagueInfo[LeagueRank.Master].pointsToAdvance)
        {
            Debug.LogError("iLegendaryLeguePoints:" + iLegendaryLeguePoints);
            allLeagueInfo[LeagueRank.Master].SetPointsToAdvance(iLegendaryLeguePoints);   
        }
    }

    public void GetLeaderboard()
    {
        ServerController.instance.GetLegendaryLeaderboard(
            1,
            4,
            GetLeaderboardSuccessfulHandler,
            GetLeaderboardFailedHandler
            );
    }

    public void GetLeaderboardSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID)
    {
        Debug.LogError("GetLeaderboardSuccessfulHandler:" + Json.Serialize(iResult));
    }

    public void GetLeaderboardFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
    {
        Debug.LogError("GetLeaderboardFailedHandler:" + iErrorCode + ", " + iErrorMessage);
    }

    public void SetLegendaryTopPlayerPoint()
    {
        // If the local player holds first place in Legendary and is not ignored, their own points
        // become the Legendary threshold without a server call; otherwise the top leaderboard
        // entry is fetched.
        if (PlayerModel.instance.leagueRank == LeagueRank.Legendary && PlayerModel.instance.rank == 1 && !PlayerModel.instance.isPlayerIgnored)
        {
            allLeagueInfo[LeagueRank.Legendary].SetPointsToAdvance(PlayerModel.instance.leaguePoints);        
        }
        else
        {
            ServerController.instance.GetLegendaryLeaderboard(
                1, 
                1, 
                SetTopPlayerPointSuccessfulHandler,
                SetTopPlayerPointFailedHandler
            );
        }
    }

    public void SetTopPlayerPointSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID)
    {
        List<object> leaderboard = null;
        
        if (iResult == null)
            return;

        // A null result, a missing key or a value that is not a list all leave the threshold
        // unchanged.
        if (iResult.ContainsKey("leaderboard"))
        {
            leaderboard = iResult["leaderboard"] as List<object>;

            if (leaderboard == null)
                return;
        }
        else
        {
            return;
        }

        if (leaderboard != null && leaderboard.Count > 0)
        {
            Dictionary<string, object> topPlayer = leaderboard[0] as Dictionary<string, object>;
            // The current Legendary threshold is passed as GetIntFromDict's fallback argument.
            int points = GHTool.GetIntFromDict("points", topPlayer, allLeagueInfo[LeagueRank.Legendary].pointsToAdvance);
            allLeagueInfo[LeagueRank.Legendary].SetPointsToAdvance(points);
        }
    }

    public void SetTopPlayerPointFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
    {
        Debug.LogError("SetTopPlayerPointFailedHandler:" + iErrorCode + ", " + iErrorMessage);
    }

}

/// <summary>
/// Holds one row of the league table; every value is fixed at construction except pointsToAdvance,
/// which the model changes through SetPointsToAdvance.
/// </summary>
public class LeagueInfo
{
    public LeagueInfo(LeagueRank leagueID, string displayName, int pointsToAdvance, 
                      int diamondReward, int goldReward, int beansReward, int xpReward, 
                      int pointsPlace4, int pointsPlace3, int pointsPlace2, int pointsPlace1)
    {
        this.leagueID = leagueID;
        this.displayName = displayName;
        this.pointsToAdvance = pointsToAdvance;
        this.diamondReward = diamondReward;
        this.goldReward = goldReward;
        this.beansReward = beansReward;
        this.xpReward = xpReward;
        this.pointsPlace4 = pointsPlace4;
        this.pointsPlace3 = pointsPlace3;
        this.pointsPlace2 = pointsPlace2;
        this.pointsPlace1 = pointsPlace1;
    }

    public LeagueRank leagueID { get; private set; }
    public string displayName { get; private set; }
    /// <summary>
    /// Holds the threshold minus 1500 when loaded from the table; the server updates for Master and
    /// Legendary write raw point values here.
    /// </summary>
    public int pointsToAdvance { get; private set; }
    public int diamondReward { get; private set; }
    public int goldReward { get; private set; }
    public int beansReward { get; private set; }
    public int xpReward { get; private set; }
    public int pointsPlace4 { get; private set; }
    public int pointsPlace3 { get; private set; }
    public int pointsPlace2 { get; private set; }
    public int pointsPlace1 { get; private set; }

    public void SetPointsToAdvance(int iPointsToAdvance)
    {
        pointsToAdvance = iPointsToAdvance;
    }
}
