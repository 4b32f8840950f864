/*
 * Opening this building syncs achievements before their panel opens.
 */
using UnityEngine;

public class AchievementBuilding : TownBuilding{

    protected override void OpenBuildingPanel(){
        AchievementsModel.instance.SyncThenOpenPanel();
        
    }   
}
