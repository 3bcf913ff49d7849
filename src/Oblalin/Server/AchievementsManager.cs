/*
 * Tracks one player's achievements, keeping progress in Steam user stats when Config.OS is "steam"
 * and in PlayerPrefs otherwise. A lazily created singleton holds a fixed list of Achievement
 * objects. requestAchievements loads their state from the backing store and hands the list to a
 * callback, either at once for local storage or later through the Steam UserStatsReceived_t
 * callback. gameStarted records the mode, player count, start time and whether every robot is
 * level 2, and the game event handlers (gameOver, gotoJail, rentReceived and the check methods)
 * base their updates on that recorded state. Counter achievements are driven by Steam stats on
 * Steam and by incrementing Achievement.state locally elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
	namespace Oblalin.Server {

		public class AchievementsManager {

			/// <summary>
			/// Created on first getInstance call and reused afterwards.
			/// </summary>
			private static AchievementsManager instance;
			/// <summary>
			/// Starts empty, so every handler that requires SINGLE_PLAYER or MULTIPLAYER does
			/// nothing until gameStarted sets a real mode.
			/// </summary>
			private string mode;
			/// <summary>
			/// Compared against 4 for the four-player achievements; it keeps its old value when
			/// gameStarted returns early for pass-to-player or Bluetooth games.
			/// </summary>
			private int numPlayers;
			private DateTime timeStarted;

			/// <summary>
			/// Kept in a field so requestAchievements registers the Steam callback only once and
			/// the registration stays referenced.
			/// </summary>
			private Callback<UserStatsReceived_t> onLoadedStatsCallback;
			/// <summary>
			/// Each requestAchievements call on Steam overwrites this, so only the most recent
			/// caller is notified when stats arrive.
			/// </summary>
			private System.Action<List<Achievement>> steamDataReceived;


			/// <summary>
			/// True only when every entry of SinglePlayerServer.robotLevels was 2 at the last
			/// gameStarted; solo-mode handlers skip their checks when it is false.
			/// </summary>
			private bool isHardRobots;

			/// <summary>
			/// Set only on a successful Steam stats load; Steam reads and writes in this class are
			/// skipped while it is false.
			/// </summary>
			public bool steamStatsLoaded;

			public int numCompletedAchievements;
			public int numTotalAchievements;
			/// <summary>
			/// Sum of xp over achievements whose isStorageCompleted is true, recomputed on each
			/// Steam load or local reload.
			/// </summary>
			public int totalXP;

			/// <summary>
			/// The same Achievement objects are mutated in place and handed to callers, so a
			/// returned list reflects later state changes.
			/// </summary>
			private List<Achievement> allAchievements;

			public AchievementsManager() {
				this.mode=string.Empty;
				this.numPlayers=2;
				isHardRobots=true;
				List<Achievement> all=new List<Achievement>();
				// Each id is used directly as the PlayerPrefs key and as the Steam achievement
				// name, so renaming one breaks stored progress.
				all.Add(new Achievement("win_online_game",100,1,0));
				all.Add(new Achievement("rent_500",100,1,0));
				all.Add(new Achievement("rent_1400",200,1,0));
				all.Add(new Achievement("win_4people_online_game",200,1,0));
				all.Add(new Achievement("get_all_stations_online",300,1,0));
				all.Add(new Achievement("gotojail_5_times_in_game",300,1,0));
				all.Add(new Achievement("save_80_percent_in_auction",250,1,0));
				all.Add(new Achievement("win_1_solo_vs_3_hard_robots",200,1,0));
				all.Add(new Achievement("win_10_solo_vs_3_hard_robots",400,10,0));
				all.Add(new Achievement("win_30_solo_games",500,30,0));
				all.Add(new Achievement("win_3_online_inarow",500,3,0));
				all.Add(new Achievement("win_10_online_inarow",3500,10,0));
				all.Add(new Achievement("win_3_solo_inarow",300,3,0));
				all.Add(new Achievement("win_10_solo_inarow",1000,10,0));
				all.Add(new Achievement("win_20_online_games",500,20,0));
				all.Add(new Achievement("win_50_online_games",1400,50,0));
				all.Add(new Achievement("win_100_online_games",3500,100,0));
				all.Add(new Achievement("monopoly_2_colors",250,1,0));
				all.Add(new Achievement("monopoly_3_colors",300,1,0));
				all.Add(new Achievement("monopoly_4_colors",500,1,0));
				all.Add(new Achievement("monopoly_5_colors",900,1,0));
				all.Add(new Achievement("monopoly_6_colors",1500,1,0));
				all.Add(new Achievement("monopoly_7_colors",2500,1,0));
				all.Add(new Achievement("monopoly_8_colors",3500,1,0));
				all.Add(new Achievement("build_20_houses",250,1,0));
				all.Add(new Achievement("build_25_houses",500,1,0));
				all.Add(new Achievement("build_5_hotels",250,1,0));
				all.Add(new Achievement("build_7_hotels",1000,1,0));
				all.Add(new Achievement("win_4players_solo_in_20_min",400,1,0));
				all.Add(new Achievement("win_4players_online_in_20_min",700,1,0));
				all.Add(new Achievement("win_4players_online_in_10_min",3000,1,0));
				all.Add(new Achievement("win_online_over_10000_dollar",1200,1,0));
				allAchievements=all;
			}

			/// <summary>
			/// Lazily builds the singleton and runs init exactly once, so numTotalAchievements is
			/// set before the instance is returned.
			/// </summary>
			public static AchievementsManager getInstance() {
				if (instance==null) {
					instance=new AchievementsManager();
					instance.init();
				}
				return instance;
			}

			/// <summary>
			/// On success, reads four Steam int stats and derives each counter achievement's state
			/// from them, capped at its target. Every other achievement gets 0 or 1 from its Steam
			/// unlock flag. Completed count and XP are then recomputed. On failure it traces and
			/// returns before steamDataReceived, so the requester's callback never fires.
			/// </summary>
			private void onSteamLoadedStats(UserStatsReceived_t stats) {
				if (stats.m_eResult==EResult.k_EResultOK) {
					steamStatsLoaded=true;
					int hardRobowins;
					bool retrieve=SteamUserStats.GetStat("solo_wins_vs_hard_robots",out hardRobowins);
					int onlinewins;
					bool retrieve2=SteamUserStats.GetStat("online_wins",out onlinewins);
					int solosinarow;
					SteamUserStats.GetStat("solo_wins_inarow",out solosinarow);
					int onlineinarow;
					SteamUserStats.GetStat("online_wins_inarow",out onlineinarow);
					foreach (Achievement a in allAchievements) {
						if (a.id=="win_online_game") {
							// Binary: 1 as soon as at least one online win is recorded.
							a.state=onlinewins<1?0:1;
						} else if (a.id=="win_10_solo_vs_3_hard_robots") {
							// Capped count, e.g. 14 hard-robot wins gives state 10 here.
							a.state=hardRobowins<10?hardRobowins:10;
						} else if (a.id=="win_30_solo_games") {
							a.state=hardRobowins<30?hardRobowins:30;
						} else if (a.id=="win_3_online_inarow") {
							a.state=onlineinarow<3?onlineinarow:3;
						} else if (a.id=="win_10_online_inarow") {
							a.state=onlineinarow<10?onlineinarow:10;
						} else if (a.id=="win_3_solo_inarow") {
							a.state=solosinarow<3?solosinarow:3;
						} else if (a.id=="win_10_solo_inarow") {
							a.state=solosinarow<10?solosinarow:10;
						} else if (a.id=="win_20_online_games") {
							// The three online-win counters share one stat: with 37 wins, win_20
							// gets 20 while win_50 and win_100 both get 37.
							a.state=onlinewins<20?onlinewins:20;
						} else if (a.id=="win_50_online_games") {
							a.state=onlinewins<50?onlinewins:50;
						} else if (a.id=="win_100_online_games") {
							a.state=onlinewins<100?onlinewins:100;
						} else {
							bool flag;
							SteamUserStats.GetAchievement(a.id,out flag);
							a.state=flag?1:0;
						}
					}
					// Runs after every state is set; completion uses isCompleted while XP uses
					// isStorageCompleted.
					int completed=0;
					int xp=0;
					foreach (Achievement a in allAchievements) {
						if (a.isCompleted()) ++completed;
						if (a.isStorageCompleted()) xp+=a.xp;
					}
					this.numCompletedAchievements=completed;
					this.totalXP=xp;
				} else {
					Utils.trace("Error loading Steam achievements. Error code: "+stats.m_eResult);
					return;
				}
				// Reached only on the success path.
				if (steamDataReceived!=null) steamDataReceived(this.allAchievements);
			}

			private void init() {
				// The catalogue never changes after construction, so this count stays valid.
				numTotalAchievements=allAchievements.Count;
			}

			/// <summary>
			/// Reloads every state from PlayerPrefs, using defaultState when a key is absent,
			/// recomputes totalXP and returns the shared list.
			/// </summary>
			private List<Achievement> getLocalAchievements() {
				int xp=0;
				foreach (Achievement a in allAchievements) {
					a.state=PlayerPrefs.GetInt(a.id,a.defaultState);
					if (a.isStorageCompleted()) xp+=a.xp;
				}
				totalXP=xp;
				return allAchievements;
			}

			/// <summary>
			/// On Steam this writes an int stat named id and is silently skipped until Steam is
			/// initialized and stats are loaded. Elsewhere it writes the PlayerPrefs key. Callers
			/// therefore pass Steam stat names on Steam and achievement ids locally.
			/// </summary>
			private void setAchievement(string id, int state) {
				if (Config.OS=="steam") {
					if (SteamManager.Initialized && steamStatsLoaded) {
						SteamUserStats.SetStat(id,state);
					}
				} else {
					PlayerPrefs.SetInt(id,state);
				}
			}

			/// <summary>
			/// Read-modify-write of a Steam int stat, e.g. 4 becomes 5; if GetStat fails the stat
			/// is left unchanged and the failure traced.
			/// </summary>
			private void incrementGlobalSteamStats(string id) {
				if (!steamStatsLoaded || !SteamManager.Initialized) {
					Utils.trace("Error: Achievements data not loaded. Unable to update stats. Please report this error");
					return;
				}
				int count=0;
				bool retrieve=SteamUserStats.GetStat(id,out count);
				if (retrieve) {
					SteamUserStats.SetStat(id,count+1);
				} else {
					Utils.trace("Error incrementing Steam Stat: "+id+". Please report this error");
				}
			}

			/// <summary>
			/// Off Steam the result is delivered synchronously after a local reload. On Steam the
			/// callback is stored before the initialization check, and the result arrives through
			/// onSteamLoadedStats whenever Steam dispatches it.
			/// </summary>
			public void requestAchievements(System.Action<List<Achievement>> onComplete) {
				if (Config.OS!="steam") {
					List<Achievement> all=getLocalAchievements();
					refreshNumCompletedAchievements();
					onComplete(all);
				} else {
					steamDataReceived=onComplete;
					if (!SteamManager.Initialized) {
						Utils.trace("Unable to initialize Steam. Please try again");
						return;
					}
					if (onLoadedStatsCallback==null)
						onLoadedStatsCallback=Callback<UserStatsReceived_t>.Create(onSteamLoadedStats);
					// Returns false when no Steam user is logged in, in which case no stats
					// callback is expected.
					bool wasLogged=SteamUserStats.RequestCurrentStats();
					if (!wasLogged) {
						Utils.trace("No logged in Steam user. Please login first");
					} else {
						// Pumps pending Steam callbacks; the stats response may still arrive on a
						// later pump.
						SteamAPI.RunCallbacks();
					}
				}
			}

			/// <summary>
			/// Always reads from PlayerPrefs whatever Config.OS is, and through
			/// getLocalAchievements also resets every state and totalXP from local storage.
			/// </summary>
			public void refreshNumCompletedAchievements() {
				// refrescar inmediatamente el numero de trofeos conseguidos
				List<Achievement> all=getLocalAchievements();
				int newNumCompleted=0;
				foreach (Achievement a in all) {
					if (a.isCompleted()) ++newNumCompleted;
				}
				numCompletedAchievements=newNumCompleted;
			}

			public void gameStarted(string mode, int numPlayers) {
				this.mode=mode;
				// The mode is stored before this return, so the later handlers also see
				// pass-to-player or Bluetooth and skip.
				if (mode==ModelLocator.PASS_TO_PLAYER || mode==ModelLocator.BLUETOOTH) return;
				this.numPlayers=numPlayers;
				timeStarted=DateTime.Now;
				isHardRobots=true;
				// Any level other than 2 clears the flag; an empty level list leaves it true.
				foreach (int level in Oblalin.Server.SinglePlayerServer.robotLevels) {
					if (level!=2) isHardRobots=false;
				}
				// The jail count is per game, so it is reset to its default without reading
				// storage.
				Achievement gotojail5Inarow=getAchievementByID("gotojail_5_times_in_game",false);
				gotojail5Inarow.state=gotojail5Inarow.defaultState;
				// These flags are set at every start and cleared only on a win in gameOver, so a
				// previous game that was lost or abandoned still reads 1 and the win streak is
				// reset here.
				if (PlayerPrefs.GetInt("IncompleteSoloGame",0)==1 && mode==ModelLocator.SINGLE_PLAYER) {
					// he jugado una partida a medias y he iniciado una nueva: reset inarow
					if (Config.OS=="steam") {
						// Steam keeps one streak stat, while locally each streak achievement
						// stores its own count under its id.
						setAchievement("solo_wins_inarow",0);
					} else {
						setAchievement("win_3_solo_inarow",0);
						setAchievement("win_10_solo_inarow",0);
					}
				} else if (PlayerPrefs.GetInt("IncompleteOnlineGame",0)==1 && mode==ModelLocator.MULTIPLAYER) {
					if (Config.OS=="steam") {
						setAchievement("online_wins_inarow",0);
					} else {
						setAchievement("win_3_online_inarow",0);
						setAchievement("win_10_online_inarow",0);
					}
				}
				// Set after the check above, so this game counts as unfinished until gameOver
				// records a win.
				if (mode==ModelLocator.SINGLE_PLAYER) PlayerPrefs.SetInt("IncompleteSoloGame",1);
				else if (mode==ModelLocator.MULTIPLAYER) PlayerPrefs.SetInt("IncompleteOnlineGame",1);
				
			}

			public void gameOver(bool iWinner, int winnerMoney) {
				try {
				if (mode==ModelLocator.PASS_TO_PLAYER || mode==ModelLocator.BLUETOOTH) return;
				// The first matching branch wins, e.g. a four-player online win in 9.5 minutes
				// yields only the 10-minute achievement, not the 20-minute one.
				TimeSpan duration=DateTime.Now-timeStarted;
				Achievement achTime=null;
				if (iWinner && duration.TotalMinutes<=10 && numPlayers==4 && mode==ModelLocator.MULTIPLAYER) {
					achTime=getAchievementByID("win_4players_online_in_10_min");
				} else if (iWinner && duration.TotalMinutes<=20 && numPlayers==4 && mode==ModelLocator.MULTIPLAYER) {
					achTime=getAchievementByID("win_4players_online_in_20_min");
				} else if (iWinner && duration.TotalMinutes<=20 && numPlayers==4 && mode==ModelLocator.SINGLE_PLAYER) {
					achTime=getAchievementByID("win_4players_solo_in_20_min");
				}
				// achTime stays null when no time condition matched.
				if (achTime!=null && !achTime.isStorageCompleted()) achTime.complete();

				if (mode==ModelLocator.MULTIPLAYER && iWinner==true) {
					// solo ganar online
					if (Config.OS=="steam") {
						// On Steam only the stat moves; the win-count achievements are derived
						// from it at the next onSteamLoadedStats.
						incrementGlobalSteamStats("online_wins");
					} else {
						Achievement a=getAchievementByID("win_online_game");
						if (!a.isStorageCompleted()) a.complete();


						// Locally all three counters advance together and each completes once
						// isCompleted reports its target reached.
						Achievement a1=getAchievementByID("win_20_online_games");
						a1.state+=1;
						Achievement a2=getAchievementByID("win_50_online_games");
						a2.state+=1;
						Achievement a3=getAchievementByID("win_100_online_games");
						a3.state+=1;
						if (!a1.isStorageCompleted() && a1.isCompleted()) a1.complete();
						if (!a2.isStorageCompleted() && a2.isCompleted()) a2.complete();
						if (!a3.isStorageCompleted() && a3.isCompleted()) a3.complete();
						a1.flush();
						a2.flush();
						a3.flush();
					}

					Achievement win4People=getAchievementByID("win_4people_online_game");
					if (!win4People.isStorageCompleted() && numPlayers==4) win4People.complete();

					if (winnerMoney>=10000) {
						Achievement rich=getAchievementByID("win_online_over_10000_dollar");
						if (!rich.isStorageCompleted())
							rich.complete();
					}

					// Clearing the flag keeps gameStarted from resetting the online streak next
					// time.
					PlayerPrefs.SetInt("IncompleteOnlineGame",0);

					if (Config.OS=="steam") {
						incrementGlobalSteamStats("online_wins_inarow");
					} else {
						Achievement inarowAch=getAchievementByID("win_3_online_inarow");
						inarowAch.state+=1;
						if (!inarowAch.isStorageCompleted() && inarowAch.isCompleted()) inarowAch.complete();
						inarowAch.flush();

						Achievement inarowAch2=getAchievementByID("win_10_online_inarow");
						inarowAch2.state+=1;
						if (!inarowAch2.isStorageCompleted() && inarowAch2.isCompleted()) inarowAch2.complete();
						inarowAch2.flush();
					}
				} else if (mode==ModelLocator.SINGLE_PLAYER) {
					// Solo progress counts only wins where every robot was hard;
					// win_1_solo_vs_3_hard_robots additionally needs four players, the local
					// player plus three robots.
					if (iWinner && isHardRobots) {
						if (numPlayers==4) {
							Achievement wona=getAchievementByID("win_1_solo_vs_3_hard_robots");
							if (!wona.isStorageCompleted()) wona.complete();
						}
						if (Config.OS=="steam") {
							incrementGlobalSteamStats("solo_wins_vs_hard_robots");
						} else {
							Achievement win10=getAchievementByID("win_10_solo_vs_3_hard_robots");
							win10.state+=1;
							if (!win10.isStorageCompleted() && win10.isCompleted()) win10.complete();
							win10.flush();

							Achievement win30=getAchievementByID("win_30_solo_games");
							win30.state+=1;
							if (!win30.isStorageCompleted() && win30.isCompleted()) win30.complete();
							win30.flush();
						}

						// Cleared only inside this branch, so a solo win against non-hard robots
						// leaves the flag at 1 and the streak is reset at the next solo start.
						PlayerPrefs.SetInt("IncompleteSoloGame",0);

						
						if (Config.OS=="steam") {
							incrementGlobalSteamStats("solo_wins_inarow");
						} else {
							Achievement winWInarowAch=getAchievementByID("win_3_solo_inarow");
							winWInarowAch.state+=1;
							if (!winWInarowAch.isStorageCompleted() && winWInarowAch.isCompleted()) winWInarowAch.complete();
							winWInarowAch.flush();

							Achievement winWInarowAch2=getAchievementByID("win_10_solo_inarow");
							winWInarowAch2.state+=1;
							if (!winWInarowAch2.isStorageCompleted() && winWInarowAch2.isCompleted()) winWInarowAch2.complete();
							winWInarowAch2.flush();
						}
					}
				}
			} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #3: "+e.Message);}
			}
			/// <summary>
			/// Linear search by id. With loadStateFromStorage, state is refreshed first: on Steam
			/// from the unlock flag, which overwrites any counter value with 0 or 1, and elsewhere
			/// from PlayerPrefs. Returns null for an unknown id, and callers dereference the result
			/// directly inside their try blocks.
			/// </summary>
			public Achievement getAchievementByID(string id, bool loadStateFromStorage=true) {
				foreach (Achievement a in allAchievements) {
					if (a.id==id) {
						if (loadStateFromStorage) {
							if (Config.OS=="steam") {
								if (!steamStatsLoaded || !SteamManager.Initialized) {
									Utils.trace("Error: Achievements data not loaded. Unable to get achievement. Please report this error");
									// Without loaded Steam stats the cached in-memory state is
									// returned after the trace.
									return a;
								}
								bool flag;
								SteamUserStats.GetAchievement(id,out flag);
								a.state=flag?1:0;
							} else {
								a.state=PlayerPrefs.GetInt(a.id,a.defaultState);
							}
						}
						return a;
					}
				}
				return null;
			}

			public void gotoJail() {
				try {
				if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
				if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
				// Loaded without storage so the in-memory count gathered during this game is kept.
				Achievement a=getAchievementByID("gotojail_5_times_in_game",false);
				
				a.state+=1;
				// Completes on the fifth jail visit of the game.
				if (a.state>=5 && !a.isStorageCompleted()) a.complete();
			} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #3: "+e.Message);}
			}

			/// <summary>
			/// Judges a single rent payment. Both achievements complete only through separate
			/// calls: with neither stored, rent 1500 completes only rent_1400; once rent_1400 is
			/// stored, another payment of 1500 completes rent_500.
			/// </summary>
			public void rentReceived(int rent) {
				try {
					if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
					if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
					Achievement win500=getAchievementByID("rent_500");
					Achievement win1400=getAchievementByID("rent_1400");
					if (rent>=1400 && !win1400.isStorageCompleted()) win1400.complete();
					else if (rent>=500 && !win500.isStorageCompleted()) win500.complete();
				} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception: "+e.Message);}
			}

			/// <summary>
			/// Completes only if no station card has an ownerID different from the local player's
			/// id; null cards are ignored.
			/// </summary>
			public void checkStations(List<Oblalin.Model.CardVO> allCards) {
				try {
					if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
					if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
					Achievement a=getAchievementByID("get_all_stations_online");
					if (a.isStorageCompleted()) return;
					bool foundEnemyStation=false;
					foreach (Oblalin.Model.CardVO card in allCards) {
						if (card!=null && card.type=="station" && card.ownerID!=ModelLocator.getInstance().selfPlayerInfo.id) foundEnemyStation=true;
					}
					if (!foundEnemyStation) a.complete();
				} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #2: "+e.Message);}
			}
			/// <summary>
			/// Matches the exact monopoly count and completes at most one achievement per call,
			/// e.g. 5 monopolies completes only monopoly_5_colors and never the lower ones.
			/// </summary>
			public void checkColorMonopoly(List<Oblalin.Model.CardVO> allCards) {
				try {
					if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
					if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
					int numMonopoly=getNumNeighbourhoods(allCards.ToArray());
					Achievement a=getAchievementByID("monopoly_8_colors");
					Achievement a7=getAchievementByID("monopoly_7_colors");
					Achievement a6=getAchievementByID("monopoly_6_colors");
					Achievement a5=getAchievementByID("monopoly_5_colors");
					Achievement a4=getAchievementByID("monopoly_4_colors");
					Achievement a3=getAchievementByID("monopoly_3_colors");
					Achievement a2=getAchievementByID("monopoly_2_colors");
					if (!a.isStorageCompleted() && numMonopoly==8) a.complete();
					else if (!a7.isStorageCompleted() && numMonopoly==7) a7.complete();
					else if (!a6.isStorageCompleted() && numMonopoly==6) a6.complete();
					else if (!a5.isStorageCompleted() && numMonopoly==5) a5.complete();
					else if (!a4.isStorageCompleted() && numMonopoly==4) a4.complete();
					else if (!a3.isStorageCompleted() && numMonopoly==3) a3.complete();
					else if (!a2.isStorageCompleted() && numMonopoly==2) a2.complete();
				} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #3: "+e.Message);}
			}

			/// <summary>
			/// Counts houses and hotels on land cards owned by the local player, casting each such
			/// card to LandVO.
			/// </summary>
			public void checkHousesHotels(List<Oblalin.Model.CardVO> allCards) {
				try {
				if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
				if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
				int numHouses=0;
				int numHotels=0;
				foreach (Oblalin.Model.CardVO card in allCards) {
					if (card!=null && card.type=="land" && card.ownerID==ModelLocator.getInstance().selfPlayerInfo.id) {
						Oblalin.Model.LandVO land=(Oblalin.Model.LandVO)card;
						if (land.numHouses>0) numHouses+=land.numHouses;
						if (land.hasHotel) numHotels++;
					}
				}
				Achievement a=getAchievementByID("build_20_houses");
				Achievement a2=getAchievementByID("build_25_houses");
				Achievement a3=getAchievementByID("build_5_hotels");
				Achievement a4=getAchievementByID("build_7_hotels");
				// Only one achievement per call, hotels first, e.g. 7 hotels and 25 houses
				// completes only build_7_hotels unless it is already stored.
				if (numHotels>=7 && !a4.isStorageCompleted()) a4.complete();
				else if (numHotels>=5 && !a3.isStorageCompleted()) a3.complete();
				else if (numHouses>=25 && !a2.isStorageCompleted()) a2.complete();
				else if (numHouses>=20 && !a.isStorageCompleted()) a.complete();
			} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #3: "+e.Message);}
			}

			public void checkCheapAuctionLand(Oblalin.Model.CardVO card, int purchasedPrice) {
				try {
					if (mode!=ModelLocator.SINGLE_PLAYER && mode!=ModelLocator.MULTIPLAYER) return;
					if (mode==ModelLocator.SINGLE_PLAYER && !isHardRobots) return;
					Achievement a=getAchievementByID("save_80_percent_in_auction");
					if (a.isStorageCompleted()) return;
					// Threshold is 20% of twice the mortgage value, e.g. mortage 100 allows a
					// price up to 40; a price of 0 never qualifies.
					if (card!=null && purchasedPrice<=card.mortage*2*0.2 && purchasedPrice>0) a.complete();
				} catch (Exception e) {Utils.trace("[ERROR] Achievements Exception #3: "+e.Message);}
			}

			/// <summary>
			/// Sends pending coins stored in PlayerPrefs to RELOAD_COINS_URL when both the coin
			/// count and the online player id are positive. On success it clears the pending
			/// amount, takes the new balance from the response text and flags the lobby for an
			/// update.
			/// </summary>
			public void tryGiveCoins() {
				int earnedCoins=PlayerPrefs.GetInt("coins_to_give",0);
				int playerID=PlayerPrefs.GetInt("online_player_id",0);
				if (earnedCoins>0 && playerID>0) {
					WWWClient client=new WWWClient(ModelLocator.getInstance().currentMonoScene,Config.RELOAD_COINS_URL);
					client.AddData("userID",playerID+string.Empty);
					client.AddData("reload",earnedCoins+string.Empty);
					client.OnDone=delegate (UnityEngine.WWW www) {
						Utils.trace("Achievement Coins Reloaded "+www.text);
						PlayerPrefs.SetInt("coins_to_give",0);
						ModelLocator.getInstance().numCoins=Utils.parseInt(www.text);
						LoggedLobbyScene.pendingCoinsUpdate=true;
					};
					client.Request();
					client.OnFail=delegate (UnityEngine.WWW www) {
						Utils.trace("Ach Coins Reload fail "+www.text);
					};
					client.Timeout=15;
				}
			}

			/// <summary>
			/// Counts owned land cards per colour for the eight listed colours, ignoring any other
			/// colorID. A colour is a monopoly at exactly 3 owned, or 2 for darkblue and red. For
			/// example, 2 darkblue, 3 orange and 2 green gives 2.
			/// </summary>
			private int getNumNeighbourhoods(Oblalin.Model.CardVO[] props) {
				Dictionary<string,int> dataMap=new Dictionary<string,int> {{"blue",0},{"brown",0},{"darkblue",0},{"orange",0},{"red",0},{"green",0},{"yellow",0},{"pink",0}};
				int totalMonopolies=0;
				for (int i=0; i<props.Length; i++) {
					// The LandVO cast runs only after the type check succeeds, because &&
					// short-circuits.
					if (props[i].ownerID==ModelLocator.getInstance().selfPlayerInfo.id && props[i].type=="land" && dataMap.ContainsKey((props[i] as Oblalin.Model.LandVO).colorID)) {
						dataMap[(props[i] as Oblalin.Model.LandVO).colorID]+=1;
			}
				} // each key has the color and each int value the current amount of props I own in each color
				foreach (KeyValuePair<string, int> item in dataMap) { 
					if (item.Value==3 || (item.Value==2 && (item.Key=="darkblue" || item.Key=="red"))) totalMonopolies++;
				}
				return totalMonopolies;
			}


		} // end class

	} // end Server
