/*
 * Wraps Steamworks user and friend queries behind Unity's social platform interfaces. A
 * SteamSocialUser holds one Steam ID and answers each property by querying Steam when it is read,
 * so nothing is cached. SteamSocialLocalUser overrides those properties to query the signed-in
 * account instead, and LoadFriends builds wrappers for the immediate friends list, which the
 * friends property then copies out. SteamSocialScore carries leaderboard values and hands
 * reporting to SteamSocial.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine.SocialPlatforms;
using UnityEngine;

namespace Handelabra
{
	public class SteamSocialUser : IUserProfile
	{
		#region Fields

		/// <summary>
		/// This is the only state; every property reads Steam live through this ID, so two reads
		/// can return different values.
		/// </summary>
		CSteamID player;

		#endregion

		/// <summary>
		/// Leaves player at its default; the local-user subclass uses it and overrides all five
		/// properties that would read it.
		/// </summary>
		protected SteamSocialUser() {}
		public SteamSocialUser(CSteamID user)
		{
			player = user;
		}

		#region Properties

		public virtual string userName 
		{
			get 
			{
				return SteamFriends.GetFriendPersonaName(player);
			}
		}
		public virtual string id
		{
			get
			{
				// The id is the 32-bit account part of the 64-bit Steam ID, written as a decimal
				// string.
				return player.GetAccountID().m_AccountID.ToString();
			}
		}
		public virtual bool isFriend
		{
			get 
			{
				return SteamFriends.GetFriendRelationship(player) == EFriendRelationship.k_EFriendRelationshipFriend;
			}
		}
		public virtual UserState state
		{
			get 
			{
				EPersonaState friendPersonaState = SteamFriends.GetFriendPersonaState(player);
				
				return PersonaStateToUserState(friendPersonaState);
			}
		}
		public virtual Texture2D image
		{
			get 
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Folds Steam's persona states into Unity's smaller set: away and snooze become
		/// OnlineAndAway, and looking-to-trade and looking-to-play become plain Online. Any state
		/// not listed falls through to Offline.
		/// </summary>
		protected UserState PersonaStateToUserState(EPersonaState steamState)
		{
			switch (steamState)
			{
				case EPersonaState.k_EPersonaStateAway:
				case EPersonaState.k_EPersonaStateSnooze:
					return UserState.OnlineAndAway;
				case EPersonaState.k_EPersonaStateBusy:
					return UserState.OnlineAndBusy;
				case EPersonaState.k_EPersonaStateLookingToTrade:
				case EPersonaState.k_EPersonaStateLookingToPlay:
					return UserState.Online;
				case EPersonaState.k_EPersonaStateOffline:
					return UserState.Offline;
				case EPersonaState.k_EPersonaStateOnline:
					return UserState.Online;
				default:
					return UserState.Offline;
			}
		}

		public override string ToString ()
		{
			return string.Format("[SteamSocialUser: userName={0}, id={1}, isFriend={2}, state={3}]",userName,id,isFriend,state);
		}
	}

	public class SteamSocialLocalUser : SteamSocialUser, ILocalUser
	{
		#region Fields

		/// <summary>
		/// Only LoadFriends fills this list, and it clears it first, so a repeated load replaces
		/// the list instead of appending to it.
		/// </summary>
		List<SteamSocialUser> _friends = new List<SteamSocialUser>();

		#endregion
		public SteamSocialLocalUser()
		{
			
		}
		public void Authenticate(Action<bool> callback)
		{
		}
		public void Authenticate(Action<bool, string> callback)
		{
		}
		/// <summary>
		/// Runs synchronously: it reads the immediate-friends count, wraps each friend by index,
		/// then invokes the callback with true. No path passes false.
		/// </summary>
		public void LoadFriends(Action<bool> callback)
		{
			_friends.Clear();
			
			EFriendFlags flags = EFriendFlags.k_EFriendFlagImmediate;
			int friendCount = SteamFriends.GetFriendCount(flags);
			for (int i = 0; i < friendCount; i++)
			{
				var friend = SteamFriends.GetFriendByIndex (i, flags);
				SteamSocialUser friendUser = new SteamSocialUser (friend);

				_friends.Add (friendUser);
			}

			if(callback != null) callback(true);
		}
		public IUserProfile[] friends
		{
			get
			{
				// Returns a new array on each read, so callers can't change the internal list.
				return _friends.ToArray();
			}
		}

		public bool authenticated 
		{
			get
			{
				return false;
			}
		}
		public bool underage
		{
			get
			{
				return false;
			}
		}

		#region Overrides

		public override string userName 
		{
			get 
			{
				return SteamFriends.GetPersonaName();
			}
		}
		public override string id
		{
			get
			{
				// Reads the account from SteamUser instead of the stored player, which the
				// parameterless constructor left unset; the id format matches the base class.
				var steamID = SteamUser.GetSteamID();
				return steamID.GetAccountID().m_AccountID.ToString();
			}
		}
		public override bool isFriend
		{
			get 
			{
				return true;
			}
		}
		public override UserState state
		{
			get 
			{
				EPersonaState state = SteamFriends.GetPersonaState();
				
				return PersonaStateToUserState(state);
			}
		}
		public override Texture2D image
		{
			get 
			{
				return null;
			}
		}

		#endregion
	}

	public class SteamSocialScore : IScore
	{
		public SteamSocialScore() {}
		public SteamSocialScore(string leaderboardID, string userID, int rank, long value)
		{
			this.leaderboardID = leaderboardID;
			this.userID = userID;
			this.rank = rank;
			this.value = value;
		}

		#region IScoure

		/// <summary>
		/// The date is computed on each read as the current time, not stored with the score.
		/// </summary>
		public DateTime date 			{ get { return DateTime.Now; } }
		public string formattedValue 	{ get { return value.ToString(); } }
		public string leaderboardID 	{ get; set; }
		public int rank 				{ get; private set; }
		public string userID 			{ get; private set; }
		public long value 				{ get; set; }
		public void ReportScore(Action<bool> callback)
		{
			// Delegates to the SteamSocial singleton, which must exist before this is called.
			SteamSocial.Instance.ReportScore(value, leaderboardID, callback);
		}

		#endregion

		public override string ToString() 
		{
			return string.Format("[SteamSocialScore: leaderboardID={0}, rank={1}, userID={2}, value={3}]",leaderboardID,rank,userID,value);
		}
	}
}
