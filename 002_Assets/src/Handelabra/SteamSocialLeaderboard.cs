/*
 * Wraps one Steam leaderboard, named by id, for Unity's ILeaderboard. Loading and uploading both
 * need a Steam handle: the first such call runs FindLeaderboard, stores the handle, registers this
 * object in SteamSocial's cache, and then continues to the download or upload. Each step is an
 * asynchronous CallResult whose handler clears its field and moves on. Each chain ends in
 * FinishDownloading or FinishUploading, which fires the caller's callback once. Downloaded entries
 * fill scores and, when one belongs to the local user, localUserScore.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Steamworks;
using Range = UnityEngine.SocialPlatforms.Range;

namespace Handelabra {

public class SteamSocialLeaderboard : ILeaderboard
{
    public string id { get; set; }
	public bool loading { get; private set; }
	/// <summary>
	/// Until a download or successful upload has seen the local user, returns a new score with rank
	/// 0 and value 0 for the local user.
	/// </summary>
	public IScore localUserScore {
		get {
			if(_localUserScore != null) {
			    return _localUserScore;
			}
			else {
				return new SteamSocialScore(this.id, SteamSocial.Instance.localUser.id, 0, 0);
			}
		}
	}
	public uint maxRange { get; private set; }
	public Range range { get; set; }
	public IScore[] scores { get; private set; }
	public TimeScope timeScope { get; set; }
	/// <summary>
	/// Null until FindLeaderboard has supplied a handle.
	/// </summary>
	public string title {
		get {
			return !_handle.HasValue ? null : SteamUserStats.GetLeaderboardName(_handle.Value);
		}
	}
	public UserScope userScope { get; set; }

	public SteamSocialLeaderboard() {}
	public SteamSocialLeaderboard(string id)
	{
		this.id = id;
	}
    
	/// <summary>
	/// Null until a FindLeaderboard lookup succeeds; once set, loads and uploads skip the lookup.
	/// </summary>
	SteamLeaderboard_t? _handle;
	/// <summary>
	/// When non-null, DownloadScores fetches only these users and ignores userScope and range.
	/// </summary>
	string[] _userFilter;
	
	CallResult<LeaderboardFindResult_t> _findLeaderboardForDownloadSteamCallResult;
	CallResult<LeaderboardScoresDownloaded_t> _scoresDownloadedSteamCallResult;
	/// <summary>
	/// Only one pending download callback is kept; a second LoadScores before completion replaces
	/// it, and the first caller is never called back.
	/// </summary>
	Action<bool> _downloadScoresCallback;
	
	CallResult<LeaderboardFindResult_t> _findLeaderboardForUploadSteamCallResult;
	CallResult<LeaderboardScoreUploaded_t> _scoreUploadedSteamCallResult;
	Action<bool> _uploadScoreCallback;
	
	/// <summary>
	/// Score waiting for upload, kept across the FindLeaderboard round trip.
	/// </summary>
	long _uploadScoreValue;
	
	SteamSocialScore _localUserScore;
	
	/// <summary>
	/// loading stays true until FinishDownloading runs, whether or not the board is found.
	/// </summary>
	public void LoadScores (Action<bool> callback){
		_downloadScoresCallback = callback;
		loading = true;
		if(_handle != null) {
			Debug.Log("SteamSocialLeaderboard.LoadScores has a handle, downloading scores..");
		    DownloadScores();
		}
		else {
			Debug.Log("SteamSocialLeaderboard.LoadScores needs to get the leaderboard handle for " + id);
			_findLeaderboardForDownloadSteamCallResult = CallResult<LeaderboardFindResult_t>.Create(HandleFindLeaderboardForDownload);
			SteamAPICall_t handle = SteamUserStats.FindLeaderboard(id);
			_findLeaderboardForDownloadSteamCallResult.Set(handle);
		}
	}
	
	/// <summary>
	/// A found handle is kept here and this object is cached in SteamSocial, so later
	/// GetLeaderboard calls return it. If the board is not found, the load ends with false and
	/// scores keep their earlier contents.
	/// </summary>
	void HandleFindLeaderboardForDownload(LeaderboardFindResult_t callback, bool bIOFailure)
	{
		Debug.Log("SteamSocialLeaderboard.HandleFindLeaderboardForDownload");
		_findLeaderboardForDownloadSteamCallResult = null;
		
		if(callback.m_bLeaderboardFound != 0) {
		    Debug.Log("SteamSocialLeaderboard.HandleFindLeaderboard found it, downloading scores..");
		    _handle = callback.m_hSteamLeaderboard;
			SteamSocial.Instance.CacheLeaderboard(this);
		    DownloadScores();
		}
		else {
		    Debug.LogError("Could not find leaderboard: " + id);
		    FinishDownloading(false);
		}
	}
	
	/// <summary>
	/// Filter strings are parsed as decimal account IDs, the form HandleScoresDownloaded produces,
	/// and wrapped as individual accounts in the public universe; a non-numeric string makes
	/// uint.Parse throw.
	/// </summary>
	void DownloadScores()
	{
		_scoresDownloadedSteamCallResult = CallResult<LeaderboardScoresDownloaded_t>.Create(HandleScoresDownloaded);
		if(_userFilter != null) {
		    // Friends or filtered by user ids
			// User IDs in IUserProfile are SteamN which needs to be changed to native AccountID.m_AccountID
			// https://partner.steamgames.com/doc/features/leaderboards > DownloadLeaderboardEntriesForUsers
			
			CSteamID[] userIDArray = new CSteamID[_userFilter.Length];
			for(int i=0; i<_userFilter.Length; ++i) {
				AccountID_t accountID = new AccountID_t(uint.Parse(_userFilter[i]));
				userIDArray[i] = new CSteamID(accountID,EUniverse.k_EUniversePublic,EAccountType.k_EAccountTypeIndividual);
			}
			
			SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntriesForUsers(_handle.Value,userIDArray,userIDArray.Length);
			_scoresDownloadedSteamCallResult.Set(handle);
		}
		else {
		    // All users within range
			ELeaderboardDataRequest globalStatsRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal; // i.e. Global, other options are GlobalAroundUser and Friends
			// FriendsOnly requests friends' entries; every other scope requests global entries.
			if(userScope == UserScope.FriendsOnly) {
				globalStatsRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
			}
			
			// The end index is from plus count: a range from 1 with count 10 sends 1 and 11.
			int rangeFrom = range.from;
			int rangeTo = range.from+range.count;
			
			SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntries(_handle.Value,globalStatsRequest,rangeFrom,rangeTo);
			_scoresDownloadedSteamCallResult.Set(handle);
		}
	}
	
	/// <summary>
	/// Replaces scores with an array sized to the entry count. No detail values are requested, so
	/// an entry that carries details or has an invalid user id fails the check and leaves a null
	/// slot. The load ends with true whatever the entries held.
	/// </summary>
	void HandleScoresDownloaded(LeaderboardScoresDownloaded_t callback, bool bIOFailure)
	{
		_scoresDownloadedSteamCallResult = null;
		
		scores = new IScore[callback.m_cEntryCount];
		
		Debug.LogFormat("HandleScoresDownloaded got {0} scores",callback.m_cEntryCount);
				
		for(int i=0; i<callback.m_cEntryCount; ++i) {
		    LeaderboardEntry_t entry;
		    int svdLength = 0;
		    int[] svd = new int[svdLength];
		    SteamUserStats.GetDownloadedLeaderboardEntry(callback.m_hSteamLeaderboardEntries,i,out entry,svd,svdLength);
			if(entry.m_cDetails == svdLength && entry.m_steamIDUser.IsValid()) {
			    string userID = entry.m_steamIDUser.GetAccountID().m_AccountID.ToString();
				SteamSocialScore s = new SteamSocialScore(this.id,userID,entry.m_nGlobalRank,entry.m_nScore);
				scores[i] = s;
				Debug.Log("Created score: " + s);
				// Matches only when localUser.id holds the account ID in the same decimal form.
				if(userID == SteamSocial.Instance.localUser.id) {
				    Debug.Log("Found local user score: " + s);
					_localUserScore = s;
				}
			}
			else {
				Debug.LogWarning("Entry was not valid");
			}
		}
		
		FinishDownloading(true);
	}
	
	void FinishDownloading(bool success)
	{
		loading = false;
		
		if(_downloadScoresCallback != null) {
		    _downloadScoresCallback(success);
			_downloadScoresCallback = null;
		}
	}
	
	/// <summary>
	/// Takes effect on the next download; passing null goes back to scope-and-range requests.
	/// </summary>
	public void SetUserFilter (string[] userIDs){
	    _userFilter = userIDs;
    }

	/// <summary>
	/// Like LoadScores, this keeps a single callback and value, and a second call before completion
	/// overwrites both. Uploads set no loading flag.
	/// </summary>
	public void UploadScore (long score, Action<bool> callback){
		_uploadScoreCallback = callback;
		_uploadScoreValue = score;
	    if(_handle != null) {
			Debug.Log("SteamSocialLeaderboard.UploadScore has a handle, uploading score..");
		    UploadScore();
		}
		else {
			Debug.Log("SteamSocialLeaderboard.UploadScore needs to get the leaderboard handle for " + id);
			_findLeaderboardForUploadSteamCallResult = CallResult<LeaderboardFindResult_t>.Create(HandleFindLeaderboardForUpload);
			SteamAPICall_t handle = SteamUserStats.FindLeaderboard(id);
			_findLeaderboardForUploadSteamCallResult.Set(handle);
		}
    }
	
	/// <summary>
	/// Mirrors the download lookup; a board that is not found reports false through
	/// FinishUploading.
	/// </summary>
	void HandleFindLeaderboardForUpload(LeaderboardFindResult_t callback, bool bIOFailure)
	{
		Debug.Log("SteamSocialLeaderboard.HandleFindLeaderboardForUpload");
		_findLeaderboardForUploadSteamCallResult = null;
		
		if(callback.m_bLeaderboardFound != 0) {
		    Debug.Log("SteamSocialLeaderboard.HandleFindLeaderboardForUpload found it, uploading score..");
		    _handle = callback.m_hSteamLeaderboard;
			SteamSocial.Instance.CacheLeaderboard(this);
		    UploadScore();
		}
		else {
		    Debug.LogError("Could not find leaderboard: " + id);
		    FinishUploading(false);
		}
	}
	
	/// <summary>
	/// Uploads with no detail values, using KeepBest so Steam keeps the better of this score and
	/// the stored one. The long value is cast to int for the call, so only values within int range
	/// arrive unchanged.
	/// </summary>
	void UploadScore()
	{
	    Debug.Log("SteamSocialLeaderboard.UploadScore: " + _uploadScoreValue);
		
		// callback has coarse grained info
		int[] details = null;
		int detailsLength = 0;
		details = new int[detailsLength];

		_scoreUploadedSteamCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(HandleScoreUploaded);
		SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(_handle.Value,ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,(int)_uploadScoreValue,details,detailsLength);
		_scoreUploadedSteamCallResult.Set(handle);
	}
	
	/// <summary>
	/// Success needs m_bSuccess to equal 1. On success localUserScore is rebuilt from the rank and
	/// score in the response, so it is current without a download.
	/// </summary>
	void HandleScoreUploaded(LeaderboardScoreUploaded_t callback, bool bIOFailure)
	{
		Debug.Log("SteamSocialLeaderboard.HandleScoreUploaded: " + callback.m_nScore);
		bool success = (callback.m_bSuccess == 1);
		if(success) {
		    _localUserScore = new SteamSocialScore(this.id,SteamSocial.Instance.localUser.id,callback.m_nGlobalRankNew,callback.m_nScore);
		}
		FinishUploading(success);		
	}
	
	/// <summary>
	/// Clearing the callback after firing stops an upload from answering twice.
	/// </summary>
	void FinishUploading(bool success)
	{
		if(_uploadScoreCallback != null) {
		    _uploadScoreCallback(success);
			_uploadScoreCallback = null;
		}
	}

}

}
