using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Handelabra
{
	/// <summary>
	/// Static helper whose ID mappings come from a subclass instance. SetInstanceIfNull must run
	/// before InitializeStuff; otherwise the mappings are never built, and IDs pass through
	/// unmapped.
	/// </summary>
	public class SocialHelper
	{
		public const string AuthenticatingTitle = "Signing in to Google Play...";
        public const string AuthenticationErrorTitle = "Could not sign in to Google Play";
        public const string AuthenticationErrorMessage = "Google Play login is required for multiplayer. Please try again.";

		// Attempting some extendibility
		protected static Dictionary<string,string> _googlePlayIDMap;
		protected static Dictionary<string,string> _googlePlayIDReverseMap;
		protected static Dictionary<string, int> _steamLeaderboardMap;

        public const string StatPrefKeyPrefix = "Stat_";
        public const string LeaderboardPrefKeyPrefix = "Social_";

		protected static bool _initialized = false;
		protected static bool _authenticating = false;
		protected static Queue<Action<bool, string>> _authCallbacks = new Queue<Action<bool, string>>();

		protected static SocialHelper _instance;
		public static SocialHelper Instance { get { return _instance; } }
		/// <summary>
		/// The first instance wins; later calls are ignored.
		/// </summary>
		public static void SetInstanceIfNull(SocialHelper instance)
		{
			if (_instance == null) {
				_instance = instance;
			}
		}

		/// <summary>
		/// A missing instance is only logged, and initialization still completes. Activation and
		/// mapping setup run once per process.
		/// </summary>
		public static void InitializeStuff()
		{
			if (_instance == null) {
				Debug.LogError("SocialHelper.InitializeStuff called without setting instance!");
			}

			if (!_initialized) {
                // Set up Google Play Games APIs.
                PlayGamesPlatform.Activate();

				SetupIDMappings();

				_initialized = true;
			}
		}

		// ---------- SOCIAL HELPER FUNCTIONS ----------

        public static bool IsAuthenticated()
        {
			if (!_initialized) {
				Debug.LogError("SocialHelper.IsAuthenticated called before initialization!");
				return false;
			}

			bool authenticated = false;

			// Being signed in is not enough: the user id and name must also be non-null and
			// non-empty.
			authenticated = (Social.localUser != null && Social.localUser.authenticated	&& Social.localUser.id != null && Social.localUser.userName != null && Social.localUser.id != "" && Social.localUser.userName != "");

            return authenticated;
        }

        public static void AuthenticateIfNecessary(Action<bool, string> callback = null)
        {
			if (!_initialized) {
				Debug.LogError("SocialHelper.AuthenticateIfNecessary called before initialization!");
				return;
			}

            if (IsAuthenticated()) {
                Debug.Log("SocialHelper.AuthenticateIfNecessary already authenticated, just calling back.");
				if (callback != null) {
                	callback(true, null);
				}
            } else {
                Debug.Log("SocialHelper.AuthenticateIfNecessary not authenticated, running Authenticate.");
				Authenticate(callback);
            }
        }

		/// <summary>
		/// Only one sign-in request runs at a time. Callbacks from calls made meanwhile are queued,
		/// and all of them receive the same result. A null callback still starts sign-in but is
		/// told nothing.
		/// </summary>
		public static void Authenticate(Action<bool, string> callback = null)
        {
			if (!_initialized) {
				Debug.LogError("SocialHelper.Authenticate called before initialization!");
				return;
			}

			if (callback != null) {
				if (Social.localUser == null) {
					Debug.LogError("SocialHelper.Authenticate: Social.localUser is null!");
					callback(false, "Social.localUser is null!");
					return;
				}

				if (_authCallbacks != null) {
            	    Debug.Log("SocialHelper.Authenticate recording callback.");
					_authCallbacks.Enqueue(callback);
				} else {
					Debug.LogError("SocialHelper.Authenticate: _authCallbacks is null!");
				}
			}

			if (!_authenticating) {
				_authenticating = true;
				Debug.Log("SocialHelper.Authenticate initiating authentication.");
				Social.localUser.Authenticate(HandleAuthenticate);
			} else {
				Debug.Log("SocialHelper.Authenticate is already authenticating, doing nothing.");
			}
		}

		private static void HandleAuthenticate(bool success, string error)
		{
			Debug.LogFormat("SocialHelper.HandleAuthenticate: Authenticate result: {0} {1}", success, error);

			Debug.LogFormat("SocialHelper.HandleAuthenticate: Number of callbacks: {0}", _authCallbacks.Count);
			// The queue is copied and cleared, and the flag reset, before any callback runs. A
			// callback that calls Authenticate again then starts a fresh request, and its callback
			// waits for that result instead of running in this loop.
			Action<bool, string>[] callbacks = _authCallbacks.ToArray();
			_authCallbacks.Clear();
			_authenticating = false;
			foreach (Action<bool, string> callback in callbacks) {
				callback(success, error);
			}

			Debug.Log("SocialHelper.HandleAuthenticate: Authentication callbacks finished.");
		}

		// ---------- ACHIEVEMENTS ----------

        /// <summary>
        /// Awards the achievement on Google Play Services and Game Center. On Google Play Services, it also increments any of the achievement's steps.
        /// 
        /// For details about Google Play steps, see:
        /// https://developers.google.com/games/services/achievements#types_of_achievements, and
        /// https://developers.google.com/games/services/console/enabling#standard_or_incremental_achievements
        /// </summary>
        /// <param name="identifier">Identifier.</param>
        public static void AwardAchievement(string identifier)
        {
			// The analytics event is logged before the sign-in check in IncrementAchievement. It
			// is recorded even when the report is then skipped.
			if (!_initialized) {
				Debug.LogWarning("SocialHelper.AwardAchievement called before initialization: " + identifier);
				return;
			}

            AnalyticsHelper.LogAchievementUnlocked(identifier);
            IncrementAchievement(identifier, 100.0);
        }

        public static void IncrementAchievement(string identifier, double percentCompleted)
        {
			if (!_initialized) {
				Debug.LogWarning("SocialHelper.IncrementAchievement called before initialization!");
				return;
			}

            if (!IsAuthenticated()) {
                Debug.LogWarning("SocialHelper.IncrementAchievement: Not authenticated!");
                return;
            }

			ReportProgress(identifier, percentCompleted, (bool result) => {
				Debug.Log("IncrementAchievement ReportProgress for " + identifier + " " + percentCompleted + " result: " + result);
			});
        }

        /// <summary>
        /// Increments the achievement's progress by one step on Google Play Services, if it's a multi-step achievement. On Game Center, it uses
        /// the currentProgress and maxProgress parameters to figure out the percent completion for the achievement. It also indicates progress
        /// (i.e. sends achievement notifications to notification banners) when the currentProgress is a multiple of indicatorThreshold.
        /// 
        /// For details about Google Play steps, see:
        /// https://developers.google.com/games/services/achievements#types_of_achievements, and
        /// https://developers.google.com/games/services/console/enabling#standard_or_incremental_achievements
        /// </summary>
        /// <param name="identifier">The achievement identifier on Google Play, or our ID used for Game Center.</param>
        /// <param name="currentProgress">Current progress, used on Game Center to calculate completion percentage.</param>
        /// <param name="maxProgress">Max progress, used on Game Center to calculate completion percentage.</param>
        /// <param name="indicatorThreshold">interval between achievement progress notifications on Game Center.</param>
        public static void IncrementAchievement(string identifier, int currentProgress, int maxProgress, int indicatorThreshold)
        {
            // Double arithmetic: 3 of 10 gives 30.0. A maxProgress of 0 gives infinity or NaN
            // rather than an exception.
            double percentCompleted = 100.0 * currentProgress / maxProgress;

			Debug.LogFormat("IncrementAchievement {0}: {1}/{2}", identifier, currentProgress, maxProgress);

			// indicate progress often, because there's no achievement number
			if (currentProgress % indicatorThreshold == 0) {
				Debug.LogFormat("Indicating achievement progress for {0}: {1} / {2}", identifier, currentProgress, maxProgress); 
				if (Social.Active is SteamSocial) {
            		SteamSocial ss = Social.Active as SteamSocial;
					ss.IndicateProgress(identifier, currentProgress, maxProgress);
				}
			}
			IncrementAchievement(identifier, percentCompleted);
        }


		// This will map our ID to a GPS ID, if necessary, and report progress
		protected static void ReportProgress(string identifier, double percentCompleted, Action<bool> callback)
		{
			// IDs without a mapping are sent unchanged.
			identifier = GetGooglePlayID(identifier);
			Social.ReportProgress(identifier, percentCompleted, callback);
		}

        


        // ---------- LEADERBOARDS ----------

        #region Leaderboards

        /// <summary>
        /// Records a score increment in PlayerPrefs and sends the total score to Google Play Services. 
        /// BEWARE:
        /// Do not use this selectively; to keep scores in sync, all
        /// score increments need to use this method.
        /// </summary>
        /// <param name="identifier">Leaderboard.</param>
        /// <param name="increment">Score increment.</param>
        public static void IncrementLeaderboard(string identifier, long increment)
        {
			if (!_initialized) {
				Debug.LogError("SocialHelper.IncrementLeaderboard called before initialization!");
				return;
			}

            if (!IsAuthenticated()) {
                Debug.LogWarning("SocialHelper.IncrementLeaderboard: Not authenticated!");
                return;
            }

			// The local key uses our ID, taken before mapping to the Google Play ID.
			string prefsKey = LeaderboardPrefKeyPrefix + identifier;
			identifier = GetGooglePlayID(identifier);

            ILeaderboard leaderboard = Social.CreateLeaderboard();
            leaderboard.id = identifier;
            leaderboard.SetUserFilter(new string[] { Social.localUser.id });
            leaderboard.timeScope = TimeScope.AllTime;

            leaderboard.LoadScores((bool loadSuccess) =>
            {
                // get the current score from playerPrefs so an error in LoadScores doesn't reset the player's score
                int prefsScore = PlayerPrefsX.GetProtectedInt(prefsKey, 0);
                long oldScore;
                if (loadSuccess) {
                    // if there was a reported leaderboard score note which is higher
                    Debug.Log("IncrementLeaderboard: LoadScores success!");
                    var score = leaderboard.localUserScore;
                    oldScore = Math.Max(score.value, prefsScore);
                } else {
                    Debug.LogError("IncrementLeaderboard: LoadScores failed.");
                    oldScore = prefsScore;
                }

                long newScoreValue = oldScore + increment;
                Debug.LogFormat("IncrementLeaderboard: Old score was {0}, new score is {1}", oldScore, newScoreValue);
                // Stored as int, so totals beyond int range are truncated in the local copy.
                PlayerPrefsX.SetProtectedInt(prefsKey, (int)newScoreValue);
                PlayerPrefsX.Save();
                Social.ReportScore(newScoreValue, identifier, reportSuccess => {
                    if (reportSuccess) {
                        Debug.LogFormat("IncrementLeaderboard: ReportScore {0} for {1} success!", newScoreValue, identifier);
                    } else {
                        Debug.LogErrorFormat("IncrementLeaderboard: ReportScore {0} for {1} failed.", newScoreValue, identifier);
                    }
                });
            });
        }

        /// <summary>
        /// Sends a score to Google Play Services as it is, without adding it to a stored total.
        /// </summary>
        /// <param name="identifier">Leaderboard.</param>
        /// <param name="score">Score.</param>
        public static void RecordLeaderboardScore(string identifier, long score)
        {
			if (!_initialized) {
				Debug.LogError("SocialHelper.RecordLeaderboardScore called before initialization!");
				return;
			}

            if (!IsAuthenticated()) {
                Debug.LogWarning("SocialHelper.RecordLeaderboardScore: Not authenticated!");
                return;
            }

			identifier = GetGooglePlayID(identifier);

			Social.ReportScore(score, identifier, reportSuccess => {
				if (reportSuccess) {
					Debug.LogFormat("RecordLeaderboardScore: ReportScore {0} for {1} success!", score, identifier);
				} else {
					Debug.LogErrorFormat("RecordLeaderboardScore: ReportScore {0} for {1} failed.", score, identifier);
				}
			});
        }


        #endregion

        // ---------- PROGRESS HASHSETS ----------

        #region ProgressHashsets

        protected static HashSet<string> UpdateProgressHashset(string key, string newValue)
        {
            var set = GetProgressHashset(key);
            set.Add(newValue);
            SaveProgressHashset(key, set);
            return set;
        }

        /// <summary>
        /// Values are comma-separated, so a value that contains a comma reloads as several entries.
        /// A missing or empty string gives an empty set.
        /// </summary>
        protected static HashSet<string> GetProgressHashset(string key)
        {
            HashSet<string> set;
            string savedStr = PlayerPrefsX.GetString(key);

            if (!string.IsNullOrEmpty(savedStr)) {
                string[] items = savedStr.Split(',');
                set = new HashSet<string>(items);
            } else {
                set = new HashSet<string>();
            }

            return set;
        }

        protected static void SaveProgressHashset(string key, HashSet<string> set)
        {
            PlayerPrefsX.SetString(key, set.ToRecursiveString(","));
        }

        /// <summary>
        /// A new value reports progress as the count of distinct values, e.g. the 4th of 10 gives
        /// 40%. A repeated value re-awards only when the count already reaches maxProgress, and
        /// otherwise does nothing.
        /// </summary>
        protected static void ReportHashsetProgress(string achievementID, string value, int maxProgress, int indicatorThreshold)
        {
            var observedValues = GetProgressHashset(achievementID);

            if (!observedValues.Contains(value)) {
                observedValues.Add(value);
                SaveProgressHashset(achievementID, observedValues);
                IncrementAchievement(achievementID, observedValues.Count, maxProgress, indicatorThreshold);
            } else if (observedValues.Count >= maxProgress) {
                AwardAchievement(achievementID);
            }
        }

        #endregion

        // ---------- STATS ----------

        #region Stats

        /// <summary>
        /// Increments the stat by amount locally. This needs to be paired with a call to SaveStats to
        /// save it.
        /// </summary>
        /// <param name="statID">Stat ID.</param>
        public static void IncrementStat(string statID, int amount = 1)
        {
            if (Social.Active is SteamSocial) {
                SteamSocial ss = Social.Active as SteamSocial;
                ss.IncrementStat(statID, amount);
            } else {

                // Off Steam, stats live in PlayerPrefs under "Stat_" plus the ID.
                string statKey = StatPrefKeyPrefix + statID;
                int value = PlayerPrefsX.GetInt(statKey);

                PlayerPrefsX.SetInt(statKey, value + amount);
            }
        }

        /// <summary>
        /// Returns the value of a locally stored stat.
        /// </summary>
        /// <param name="statID">Stat ID.</param>
        public static int? GetStat(string statID)
        {
			int? result = null;

			if (Social.Active is SteamSocial) {
				SteamSocial ss = Social.Active as SteamSocial;
				return ss.GetStat(statID);
			} else {
           		 string statKey = StatPrefKeyPrefix + statID;
           		 // Off Steam a value is always returned, never null.
           		 result = PlayerPrefsX.GetInt(statKey);
			}

			return result;
        }

		public static long? GetGlobalStat(string statID)
		{
			// Global stats exist only on Steam; every other platform gets null.
			long? result = null;	

			if (Social.Active is SteamSocial) {
				SteamSocial ss = Social.Active as SteamSocial;
				return ss.GetGlobalStat(statID);
			}

			return result;
		}

		// Returns array with global stat history, with most recent at 0 down to oldest at end
		public static long[] GetGlobalStatHistory(string statID)
		{
            long[] result = null;	

			if (Social.Active is SteamSocial) {
				SteamSocial ss = Social.Active as SteamSocial;
				return ss.GetGlobalStatHistory(statID);
			}

			return result;	
		}

        /// <summary>
        /// Saves stats to Steam, or to PlayerPrefs on other platforms.
        /// </summary>
        public static void SaveStats()
        {
			if (Social.Active is SteamSocial) {
				SteamSocial ss = Social.Active as SteamSocial;
				ss.SaveStats();
			} else {
        		PlayerPrefsX.Save();
			}
        }

        #endregion

        // ---------- CUSTOM UI ----------

        #region CustomUI

        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope = TimeScope.AllTime, uint steamAppID = 0)
        {
            // A Steam leaderboard with a mapping opens its community page, through the overlay
            // when available and in a browser otherwise. Anything else shows the platform's own
            // leaderboard UI. steamAppID goes into the page address.
            if (Social.Active is SteamSocial && _steamLeaderboardMap.ContainsKey(leaderboardID)) {
                string url = string.Format("https://steamcommunity.com/stats/{0}/leaderboards/{1}", steamAppID, _steamLeaderboardMap[leaderboardID]);
                if (global::SteamManager.Initialized && Steamworks.SteamUtils.IsOverlayEnabled()) {
                    Steamworks.SteamFriends.ActivateGameOverlayToWebPage(url);
                } else {
                    Application.OpenURL(url);					
                }
                
            } else {
                Social.Active.ShowLeaderboardUI();
            }
        }

        #endregion

        // Simply warns when unimplemented, because none of the platforms we use support this UI
        #region GameCenter

        public static void DebugClearAllAchievements()
        {
            Debug.LogWarning("No function to clear achievements on this platform");
        }

        public static void DebugClearAchievement(string id)
        {
            Debug.LogWarning("No function to clear single achievement on this platform");
        }

        #endregion

        #region SocialExtendibilityMapping
		// Simple hack for extendibility, manages google play and our IDs

		protected static void AddGooglePlayMapping(string googleID, string ourID)
		{
			_googlePlayIDMap[googleID] = ourID;
			_googlePlayIDReverseMap[ourID] = googleID;
		}

		// PRIVATE ----------

		private static string GetGooglePlayID(string ourID)
		{
			string result = ourID;
			if (_googlePlayIDReverseMap != null && _googlePlayIDReverseMap.ContainsKey(ourID)) {
				result = _googlePlayIDReverseMap[ourID];
			}
			return result;
		}

		private static string GetOurID(string googlePlayID)
		{
			string result = googlePlayID;
			if (_googlePlayIDMap != null && _googlePlayIDMap.ContainsKey(googlePlayID)) {
				result = _googlePlayIDMap[googlePlayID];
			}
			return result;
		}

		/// <summary>
		/// Returns a sorted copy of our mapped IDs. It throws if the mappings were never set up.
		/// </summary>
		public static IEnumerable<string> GetOurIDs()
		{
			List<string> keys = _googlePlayIDReverseMap.Keys.ToList();
			keys.Sort();
			return keys;
		}

		// Call this from your app: SocialHelper.SetupIDMappings();
		public static void SetupIDMappings()
		{

			// Runs once, and only after an instance is set. A call made too early does nothing,
			// and a later one can still build all three maps together.
			if (_googlePlayIDMap == null && _googlePlayIDReverseMap == null && _instance != null) {
				_googlePlayIDMap = new Dictionary<string, string>();
				_googlePlayIDReverseMap = new Dictionary<string, string>();
				_steamLeaderboardMap = new Dictionary<string, int>();
                _instance.AddGooglePlayAchievementMappings();
                _instance.AddGooglePlayLeaderboardMappings();
                _instance.AddSteamLeaderboardMappings();
			}
		}

        public virtual void AddGooglePlayAchievementMappings()
        {
            
            // Do nothing; if your game is using Google Play, you should implement this
            // in a subclass; it is called from SetupIDMappings()

        }

        public virtual void AddGooglePlayLeaderboardMappings()
        {

            // Do nothing; if your game is using Google Play, you should implement this
            // in a subclass; it is called from SetupIDMappings()

        }

        public virtual void AddSteamLeaderboardMappings()
        {
            // Do nothing; if your game is using Steam, you should implement this
            // in a subclass; it is called from SetupIDMappings()
        }

		#endregion
	}
}
