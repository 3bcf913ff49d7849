/*
 * Tracks one achievement's progress and saves it either through Steam user stats or through
 * PlayerPrefs, chosen by whether Config.OS is "steam". isCompleted compares the in-memory state
 * with completedState, while isStorageCompleted reads the saved value instead. On the non-Steam
 * path complete() also adds the achievement's xp to a running PlayerPrefs total, grants at most
 * one coin tier, calls AchievementsManager.tryGiveCoins and adds the achievement to
 * MonopolyScene.achievementsToShow.
 */
using UnityEngine;
using System;
namespace Oblalin{
    namespace Server
    {
        public class Achievement
        {
            public string id;
            /// <summary>
            /// Only complete() writes coinsGive, and it holds the coins of the last tier granted;
            /// defaultState keeps the state passed to the constructor.
            /// </summary>
            public int xp,defaultState,state, completedState, coinsGive;

            /// <summary>
            /// completedState defaults to 1, so a plain achievement counts as done once state
            /// reaches 1; a larger value makes it a counter.
            /// </summary>
            public Achievement(string id, int xp, int completedState = 1, int state = 0) {
                this.state = state;
                defaultState = state;
                this.completedState = completedState;
                this.id = id;
                this.xp = xp;
            }
            public bool isCompleted() {
                return state >= completedState;
            }

            public bool isStorageCompleted() {

                // On Steam the result is false while Steam is not initialized or stats have not
                // loaded, so a caller can see false before loading finishes.
                if(Config.OS == "steam") {
                    bool isAchieved;
                    if (!SteamManager.Initialized || !AchievementsManager.getInstance().steamStatsLoaded)
                        return false;
                    
                    bool ret = Steamworks.SteamUserStats.GetAchievement(id, out isAchieved);
                    if (!ret)
                    {
                        Utils.trace("Achievement get data error. ID: " + id);
                        return false;
                    }
                    return isAchieved;
                }
                else{
                    // This local state hides the field and is 0 when nothing is saved under the
                    // id.
                    int state = PlayerPrefs.GetInt(id, 0);
                    return state>= completedState;
                }
            }
            public void flush()
            {
                // If Config.OS is steam but SteamManager is not initialized, the state is written
                // to PlayerPrefs instead.
                if (Config.OS == "steam" && SteamManager.Initialized)
                    Steamworks.SteamUserStats.StoreStats();
                else
                    PlayerPrefs.SetInt (id, state);
            }
            public void complete() {
                if (Config.OS == "steam") {
                    var ignore = new string[]{
                        "win_10_solo_vs_3_hard_robots", "win_30_solo_games", "win_3_online_inarow", "win_10_online_inarow", "win_3_solo_inarow", "win_10_solo_inarow", "win_20_online_games", "win_50_online_games", "win_100_online_games"
                    };

                    // For ids in this list, complete() returns here without setting anything on
                    // Steam.
                    if (Array.IndexOf<string>(ignore, id) != -1)
                        return;
                        
                    if (!SteamManager.Initialized || !AchievementsManager.getInstance().steamStatsLoaded)
                            return;
                    
                    var ret= Steamworks.SteamUserStats.SetAchievement(id);
                    if(!ret)
                        Utils.trace("Error. Achievement "+id+" not set. Please report this");
                    Steamworks.SteamUserStats.StoreStats();
                }
                else
                {
                    // This saves completedState, not the field, so isStorageCompleted then reports
                    // true; this.state itself stays unchanged.
                    PlayerPrefs.SetInt(id, completedState);
                    PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp", 0) + xp);
                    int totalXp = PlayerPrefs.GetInt("xp", 0);
                    
                    // The else-if chain grants at most one tier per call: the highest reached tier
                    // whose flag is still 0. For example, totalXp 21000 with no flags set grants
                    // 100 coins and leaves the 50, 20 and 5 tiers for later calls.
                    if(totalXp >= 30000 && PlayerPrefs.GetInt("given_coins_200", 0) == 0){	
                        // The bonus is added to the pending coins_to_give total rather than to a
                        // balance.
                        PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give", 0) + 200);
                        PlayerPrefs.SetInt("given_coins_200", 1);
                        coinsGive = 200;
                    }
                    else
                    if(totalXp >= 20000 && PlayerPrefs.GetInt("given_coins_100", 0) == 0){	
                        PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give", 0) + 100);
                        PlayerPrefs.SetInt("given_coins_100", 1);
                        coinsGive = 100;
                    }
                    else
                        if(totalXp >= 10000 && PlayerPrefs.GetInt("given_coins_50", 0) == 0){
                            PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give", 0) + 50);
                            PlayerPrefs.SetInt("given_coins_50", 1);
                            coinsGive = 50;
                        }
                    else
                        if(totalXp >= 5000 && PlayerPrefs.GetInt("given_coins_20", 0) == 0){
                            PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give", 0) + 20);
                            PlayerPrefs.SetInt("given_coins_20", 1);
                            coinsGive = 20;
                        }
                    else
                        if(totalXp >= 1000 && PlayerPrefs.GetInt("given_coins_5", 0) == 0){	
                        PlayerPrefs.SetInt("coins_to_give", PlayerPrefs.GetInt("coins_to_give", 0) + 5);
                        PlayerPrefs.SetInt("given_coins_5", 1);
                        coinsGive = 5;
                    }
                
                    // This runs after every non-Steam completion, whether or not this call granted
                    // a tier.
                    AchievementsManager.getInstance().tryGiveCoins();
                    MonopolyScene.achievementsToShow.Add(this);
                }
                
                
            }
        }
    }
}
