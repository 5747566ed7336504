/*
 * Adapts Steam user stats, achievements and leaderboards to Unity's ISocialPlatform through one
 * shared instance. Every Steam read first needs a RequestCurrentStats round trip. So each public
 * entry point queues its work or callback, registers a one-shot UserStatsReceived_t handler, and
 * drains the queue when that handler fires and unregisters itself. Achievement and stat reports
 * wait until the achievement cache has been built. Global stats chain a second RequestGlobalStats
 * request before answering. Leaderboards are handed to SteamSocialLeaderboard objects kept one per
 * id in a cache, which those objects refill once they learn their Steam handle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

using Steamworks;
using UnityEngine.Assertions;

namespace Handelabra {

public class SteamSocial : ISocialPlatform
{
	/// <summary>
	/// Single shared instance; SteamSocialAchievement and SteamSocialLeaderboard reach back through
	/// Instance to report progress, cache boards and read the local user id.
	/// </summary>
	static SteamSocial socialInstance = new SteamSocial();
	
	public static SteamSocial Instance { get { return socialInstance; } }
	
	SteamSocialLocalUser _steamLocalUser = new SteamSocialLocalUser();
	Callback<UserStatsReceived_t> _loadAchievementsSteamCallback;
	Action<IAchievement[]> _loadAchievementsCallback;
	
	/// <summary>
	/// Queued achievement change; progress is a percentage where 0 or less clears the achievement
	/// and 100 or more sets it.
	/// </summary>
	struct AchievementReport
	{
		public string achievementID;
		public double progress;
		public Action<bool> callback;
	}
	
	Queue<AchievementReport> _achievementsToReport = new Queue<AchievementReport>();
	Callback<UserStatsReceived_t> _reportProgressSteamCallback;
	
	/// <summary>
	/// Queued change that is added to an integer stat's current value when the queue is drained.
	/// </summary>
	struct StatIncrement
	{
		public string statID;
		public int increment;
	}
	
	Queue<StatIncrement> _statsToIncrement = new Queue<StatIncrement>();
	
	int _globalHistoryDays; // This is only used for making the GlobalStatrequest ("240" {48h})
	
	Queue<Action<bool>> _loadGlobalStatsCallbacks = new Queue<Action<bool>>(); // There's just one RequestGlobalStats, so I'll assume this is also singular
	/// <summary>
	/// Non-null only while a RequestCurrentStats issued by LoadGlobalStats is pending; while it is
	/// set, later calls just queue their callback.
	/// </summary>
	Callback<UserStatsReceived_t> _loadGlobalStatsCurrentStatsSteamCallback;
	CallResult<GlobalStatsReceived_t> _loadGlobalStatsSteamCallResult;
	
	/// <summary>
	/// Set true by any of the three UserStatsReceived_t handlers, after which LoadStats answers at
	/// once without asking Steam.
	/// </summary>
	bool _statsLoaded = false;
	Queue<Action<bool>> _loadStatsCallbacks = new Queue<Action<bool>>();
	Callback<UserStatsReceived_t> _loadStatsSteamCallback;
	
	/// <summary>
	/// Null until the first stats response for reporting or loading achievements;
	/// GetAndReportAchievementsAndStats treats null as stats not yet available and defers the
	/// queued reports.
	/// </summary>
	Dictionary<string, SteamSocialAchievement> _achievementCache;
	
	/// <summary>
	/// One SteamSocialLeaderboard per id, so a board's found Steam handle is reused by later score
	/// loads and uploads.
	/// </summary>
	Dictionary<string, SteamSocialLeaderboard> _leaderboardCache = new Dictionary<string, SteamSocialLeaderboard>();

	public ILocalUser localUser { get { return _steamLocalUser; } }
	public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
		// Not really sure what this should do in Steam.
	}
	
	/// <summary>
	/// Queues the report rather than calling Steam directly, because reports wait for the
	/// achievement cache; the callback fires when the queue is drained.
	/// </summary>
	public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
		AchievementReport report = new AchievementReport();
		report.achievementID = achievementID;
		report.progress = progress;
		report.callback = callback;
		
		_achievementsToReport.Enqueue(report);
		GetAndReportAchievementsAndStats();
	}
	
	/// <summary>
	/// Passes the counts straight to Steam as unsigned values; nothing is queued, cached or stored.
	/// </summary>
	public void IndicateProgress(string achievementID, int currentProgress, int maxProgress) {
		SteamUserStats.IndicateAchievementProgress(achievementID,(uint)currentProgress,(uint)maxProgress);
	}
	
	/// <summary>
	/// Rebuilds the cache from Steam's achievement list. Only achieved entries are stored, so every
	/// cached achievement has percentCompleted 100 and hidden false. Its lastReportedDate is the
	/// unlock time, converted from Unix seconds to local time.
	/// </summary>
	void UpdateAchievementCache() {
		_achievementCache = new Dictionary<string, SteamSocialAchievement>();
		
		uint count = SteamUserStats.GetNumAchievements();
		for(uint n = 0; n < count; ++n) {
			string id = SteamUserStats.GetAchievementName(n);
			bool achieved = false;
			uint unlockTime = 0;
			SteamUserStats.GetAchievementAndUnlockTime(id,out achieved,out unlockTime);
			
			var lastReportedDate = DateTime.Now;
			
			if(achieved) {
				// https://stackoverflow.com/a/15464311 (for converting epoch timestamp to local DateTime)
				lastReportedDate = new System.DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc).AddSeconds(unlockTime).ToLocalTime();
			}
			
			double p = achieved ? 100.0 : 0.0;
				
			bool hidden = !achieved && SteamUserStats.GetAchievementDisplayAttribute(id,"hidden") == "1";

			if(p > 0) {
				SteamSocialAchievement a = new SteamSocialAchievement(id,achieved,hidden,p,lastReportedDate);
				_achievementCache[id] = a;
			}
		}
	}
	
	/// <summary>
	/// Drains every queued report and calls back once per report. Progress strictly between 0 and
	/// 100 matches neither branch, so success stays false: a report of 50 changes nothing and
	/// reaches its callback with false.
	/// </summary>
	void ReportAchievements() {
		while(_achievementsToReport.Count > 0) {
			AchievementReport r = _achievementsToReport.Dequeue();
			bool success = false;
			if(r.progress <= 0) {
				Debug.Log("Clearing achievement: " + r.achievementID);
				success = SteamUserStats.ClearAchievement(r.achievementID);
			}
			else if(r.progress >= 100.0) {
				Debug.Log("Setting achievement: " + r.achievementID);
				success = SteamUserStats.SetAchievement(r.achievementID);
			}

			// StoreStats runs after each successful set or clear, so each report is committed on
			// its own and its callback reflects both steps.
			if(success) {
				Debug.Log("Storing stats");
				success = SteamUserStats.StoreStats();
			}
			
			Debug.Log("ReportAchievements result: " + success);
			
			if(r.callback != null) r.callback(success);
		}
	}
	
	/// <summary>
	/// Applies queued increments as read-add-write on each stat, e.g. a current 7 with increment 3
	/// is set to 10. This method does not call StoreStats; SaveStats does.
	/// </summary>
	void ReportStats() {
		while(_statsToIncrement.Count > 0) {
			StatIncrement i = _statsToIncrement.Dequeue();
			int origValue = 0;
			if( SteamUserStats.GetStat(i.statID,out origValue) ) {
				int newValue = origValue + i.increment;
				if( SteamUserStats.SetStat(i.statID,newValue) ) {
					Debug.LogFormat("ReportStats setting {0} to {1}: success",i.statID,newValue);
				}
				else {
					Debug.LogWarning("SteamUserStats.SetStat returned false for " + i.statID);
				}
			}
			else {
				Debug.LogWarning("SteamUserStats.GetStat returned false for " + i.statID);
			}
		}
	}
	
	public void SaveStats() {
		if( !SteamUserStats.StoreStats() ) {
			Debug.LogWarning("SteamUserStats.StoreStats returned false");
		}
	}

	/// <summary>
	/// Queued like ReportProgress, so increments made before the first stats response are all
	/// applied once it arrives.
	/// </summary>
	public void IncrementStat(string statID, int amount) {
		StatIncrement i = new StatIncrement();
		i.statID = statID;
		i.increment = amount;
		
		_statsToIncrement.Enqueue(i);
		GetAndReportAchievementsAndStats();
	}
	
	/// <summary>
	/// Returns null, with a warning, when Steam cannot supply the stat, so callers can tell a
	/// missing stat from a zero value.
	/// </summary>
	public int? GetStat(string statID) {
		int? stat = null;
		int val = 0;
		if( SteamUserStats.GetStat(statID,out val) ) {
			stat = val;
		}
		else {
			Debug.LogWarning("SteamUserStats.GetStat returned false for " + statID);
		}
		return stat;
	}
	
	/// <summary>
	/// Null, with a warning, when Steam returns false; LoadGlobalStats is the path in this class
	/// that requests global stats.
	/// </summary>
	public long? GetGlobalStat(string statID) {
		long? stat = null;
		long val = 0;
		if( SteamUserStats.GetGlobalStat(statID,out val) ) {
			stat = val;
		}
		else {
			Debug.LogWarning("SteamUserStats.GetGlobalStat returned false for " + statID);
		}
		return stat;
	}

	/// <summary>
	/// Array length follows the historyDays of the most recent LoadGlobalStats call, and is 0
	/// before any call, giving an empty array. The buffer size is passed in bytes: 7 days gives 7 ×
	/// 8 = 56. Steam's return value is compared with the day count only for a warning, and the
	/// array is returned either way.
	/// </summary>
	public long[] GetGlobalStatHistory(string statID) {
		long[] history = new long[_globalHistoryDays];
		int historySize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(long)) * _globalHistoryDays;
		int r = SteamUserStats.GetGlobalStatHistory(statID,history,(uint)historySize);
		
		if(r != _globalHistoryDays) {
			Debug.LogWarningFormat("GetGlobalStatHistory for {2} returned {0} but expected {1}",r,_globalHistoryDays,statID);
		}
		
		return history;
	}
	
	/// <summary>
	/// Queues the callback and starts a chain: current stats, then global stats, then all queued
	/// callbacks. Each call overwrites the day count, so the value present when the first step
	/// completes is the one sent to RequestGlobalStats.
	/// </summary>
	public void LoadGlobalStats(int historyDays, Action<bool> callback)
	{
		_loadGlobalStatsCallbacks.Enqueue(callback);
		
		_globalHistoryDays = historyDays;
		
		if(_loadGlobalStatsCurrentStatsSteamCallback == null) {
			_loadGlobalStatsCurrentStatsSteamCallback = Callback<UserStatsReceived_t>.Create(HandleUserStatsReceivedForLoadGlobalStats);
			if( !SteamUserStats.RequestCurrentStats() ) {
				Debug.LogWarning("SteamUserStats.RequestCurrentStats returned false.");
			}
		}
		else {
			// We could keep track of the user calling this function lots of times and decide to fire a new one later.
			// Just going to say this is an issue until we decide to fix it for real.
			Debug.Log("RequestCurrentStats was already called, request is happening.");
		}
	}
	
	/// <summary>
	/// First step of the chain; unregistering and clearing the field lets a later LoadGlobalStats
	/// start a fresh chain.
	/// </summary>
	void HandleUserStatsReceivedForLoadGlobalStats(UserStatsReceived_t pCallback)
	{
		Debug.Log("HandleUserStatsReceivedForLoadGlobalStats");
		_loadGlobalStatsCurrentStatsSteamCallback.Unregister();
		_loadGlobalStatsCurrentStatsSteamCallback = null;
		
		if(_loadGlobalStatsSteamCallResult == null) {
			// We should only get here once per session.
			_loadGlobalStatsSteamCallResult = CallResult<GlobalStatsReceived_t>.Create(HandleGlobalStatsReceivedForLoadGlobalStats);
			
			SteamAPICall_t handle = SteamUserStats.RequestGlobalStats(_globalHistoryDays);
			_loadGlobalStatsSteamCallResult.Set(handle);	
		}
		else {
			// For now, going to say this is an issue until we decide to fix it for real.
			Debug.Log("RequestGlobalStats was already called, request is happening.");
		}
	}
	
	/// <summary>
	/// Clearing the call result lets a later chain request global stats again. Every queued
	/// callback gets the same flag, which is true only when m_eResult is OK.
	/// </summary>
	void HandleGlobalStatsReceivedForLoadGlobalStats(GlobalStatsReceived_t pCallback, bool bIOFailure)
	{
		Debug.Log("HandleGlobalStatsReceivedForLoadGlobalStats");
		
		_loadGlobalStatsSteamCallResult = null;
		
		if(pCallback.m_eResult != EResult.k_EResultOK) {
			UnityEngine.Debug.LogError("Result: " + pCallback.m_eResult);
		}
		else if(bIOFailure) {
			UnityEngine.Debug.LogError("Result: IO failure");
		}
		
		while(_loadGlobalStatsCallbacks.Count > 0) {
			Action<bool> dequeuedCallback = _loadGlobalStatsCallbacks.Dequeue();
			
			dequeuedCallback(pCallback.m_eResult == EResult.k_EResultOK);
		}
	}
	
	/// <summary>
	/// Callbacks that arrive while a request is pending share that request and are all answered by
	/// HandleUserStatsReceivedForLoadStats.
	/// </summary>
	public void LoadStats(Action<bool> callback)
	{
		if(_statsLoaded) {
			// We're already done, fake it
			callback(true);
		}
		else {
			_loadStatsCallbacks.Enqueue(callback);
			if(_loadStatsSteamCallback == null) {
				_loadStatsSteamCallback = Callback<UserStatsReceived_t>.Create(HandleUserStatsReceivedForLoadStats);
				if( !SteamUserStats.RequestCurrentStats() ) {
					Debug.LogWarning("SteamUserStats.RequestCurrentStats returned false.");
				}
			}
			else {
				// For now, going to say this is an issue until we decide to fix it for real.
				Debug.Log("RequestCurrentStats was already called, request is happening.");
			}
		}
	}
	
	/// <summary>
	/// Marks stats loaded whatever m_eResult is; only the flag passed to the queued callbacks
	/// depends on the result.
	/// </summary>
	void HandleUserStatsReceivedForLoadStats(UserStatsReceived_t pCallback)
	{
		Debug.Log("HandleUserStatsReceivedForLoadStats");
		_statsLoaded = true;
		
		_loadStatsSteamCallback.Unregister();
		_loadStatsSteamCallback = null;
		
		while(_loadStatsCallbacks.Count > 0) {
			Action<bool> dequeuedCallback = _loadStatsCallbacks.Dequeue();
			
			dequeuedCallback(pCallback.m_eResult == EResult.k_EResultOK);
		}
	}
	
	/// <summary>
	/// Central gate for the queues. If the achievement cache exists, the queues are drained now.
	/// Otherwise one RequestCurrentStats is issued, and further calls only add to the queues until
	/// HandleUserStatsReceivedForReportProgress drains them.
	/// </summary>
	void GetAndReportAchievementsAndStats()
	{
		if(_achievementCache == null) {
			if(_reportProgressSteamCallback == null) {
				Debug.Log("ReportAchievementsAndStats requesting current stats..");
				_reportProgressSteamCallback = Callback<UserStatsReceived_t>.Create(HandleUserStatsReceivedForReportProgress);
				if( !SteamUserStats.RequestCurrentStats() ) {
					Debug.LogWarning("SteamUserStats.RequestCurrentStats returned false.");
				}
			}
			else {
				// For now, going to say this is an issue until we decide to fix it for real.
				Debug.Log("ReportAchievementsAndStats was already called, request is happening.");
			}
		}
		else {
			Debug.Log("ReportAchievementsAndStats going ahead with ReportAchievements and ReportStats");
			ReportAchievements();
			ReportStats();
		}
	}
	
	/// <summary>
	/// Builds the achievement cache before draining, so later reports skip the Steam round trip;
	/// achievements are drained before stats.
	/// </summary>
	void HandleUserStatsReceivedForReportProgress(UserStatsReceived_t pCallback)
	{
		Debug.Log("HandleUserStatsReceivedForReportProgress");
		_statsLoaded = true;
		
		_reportProgressSteamCallback.Unregister();
		_reportProgressSteamCallback = null;
		
		UpdateAchievementCache();
		
		ReportAchievements();
		ReportStats();
	}

	/// <summary>
	/// Answers synchronously from Steam's achievement attributes with no stats request. A null
	/// callback makes this a no-op.
	/// </summary>
	public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
		if(callback == null) {
			return;
		}
		
		List<IAchievementDescription> biAchievements = new List<IAchievementDescription>();
		
		uint count = SteamUserStats.GetNumAchievements();
		for(uint n = 0; n < count; ++n) {
			string id = SteamUserStats.GetAchievementName(n);
			string title = SteamUserStats.GetAchievementDisplayAttribute(id,"name");
			string desc = SteamUserStats.GetAchievementDisplayAttribute(id,"desc");
			bool hidden = SteamUserStats.GetAchievementDisplayAttribute(id,"hidden") == "1";
			
			SteamSocialAchievementDescription s = new SteamSocialAchievementDescription(id,title,desc,hidden);
			biAchievements.Add(s);
		}
		
		callback(biAchievements.ToArray());
	}
	
	/// <summary>
	/// Callbacks are combined into one multicast delegate and RequestCurrentStats is sent on every
	/// call; the single handler answers all combined callbacks together and then clears them.
	/// </summary>
	public void LoadAchievements(Action<IAchievement[]> callback) {
		if(callback == null) {
			return;
		}

		if(_loadAchievementsSteamCallback == null) {
			_loadAchievementsSteamCallback = Callback<UserStatsReceived_t>.Create(HandleUserStatsReceivedForLoadAchievements);
		}
		_loadAchievementsCallback += callback;
		if( !SteamUserStats.RequestCurrentStats() ) {
			Debug.LogWarning("SteamUserStats.RequestCurrentStats returned false.");
		}
	}
	
	/// <summary>
	/// The array holds only the achieved entries built by UpdateAchievementCache; building the
	/// cache here also lets later reports go straight to Steam.
	/// </summary>
	void HandleUserStatsReceivedForLoadAchievements(UserStatsReceived_t pCallback)
	{
		Debug.Log("HandleUserStatsReceivedForLoadAchievements");
		_statsLoaded = true;
		
		_loadAchievementsSteamCallback.Unregister();
		_loadAchievementsSteamCallback = null;
		
		UpdateAchievementCache();
		
		if(_loadAchievementsCallback != null) {
			_loadAchievementsCallback(_achievementCache.Values.ToArray());
			_loadAchievementsCallback = null;
		}
	}

	public IAchievement CreateAchievement() {
		return new SteamSocialAchievement();
	}

    /// <summary>
    /// Creates and caches a board on first use of an id, so repeat calls for the same id return the
    /// same object.
    /// </summary>
    SteamSocialLeaderboard GetLeaderboard(string id)
	{
		SteamSocialLeaderboard l = null;
		
		if(_leaderboardCache.ContainsKey(id)) {
			l = _leaderboardCache[id];
		}
		else {
		    l = new SteamSocialLeaderboard(id);
			_leaderboardCache[id] = l;
		}
		
		return l;
	}
	
	/// <summary>
	/// Called by a board once it has found its Steam handle; replaces any cached board with that
	/// id.
	/// </summary>
	public void CacheLeaderboard(SteamSocialLeaderboard board)
	{
		_leaderboardCache[board.id] = board;
	}
	
	public void ReportScore(long score, string leaderboardID, Action<bool> callback)
	{
	    SteamSocialLeaderboard l = GetLeaderboard(leaderboardID);
		l.UploadScore(score,callback);
	}
    /// <summary>
    /// On failure the callback receives null rather than an empty array.
    /// </summary>
    public void LoadScores(string leaderboardID, Action<IScore[]> callback)
    {
	    SteamSocialLeaderboard board = GetLeaderboard(leaderboardID);
		board.LoadScores((success)=> {
		    IScore[] scores = null;
			if(success) {
			    scores = board.scores;
			}
			callback(scores);
		});
    }
    public void LoadScores(ILeaderboard board, Action<bool> callback)
	{
	    board.LoadScores(callback);
    }
	
	public bool GetLoading (ILeaderboard board)
	{
	    return board.loading;
    }
	
	public ILeaderboard CreateLeaderboard ()
	{
		return new SteamSocialLeaderboard();
    }
	
	public void ShowAchievementsUI (){
	    // NYI
    }
	
	public void ShowLeaderboardUI (){
	    // NYI
    }

	/// <summary>
	/// Both overloads hand authentication to the user object.
	/// </summary>
	public void Authenticate (ILocalUser user, Action<bool> callback){
	    user.Authenticate(callback);
    }
	
	public void Authenticate (ILocalUser user, Action<bool, string> callback){
        user.Authenticate(callback);
    }

	public void LoadFriends (ILocalUser user, Action<bool> callback){
        // NYI
    }
}

}
