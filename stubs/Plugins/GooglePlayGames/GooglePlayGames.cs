// Plain stand-in for the Google Play Games plug-in: sign-in fails unless a test has set PlayGamesPlatform.DeviceAccountId.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder RequestEmail()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public string id { get; internal set; } = string.Empty;
		public string userName { get; internal set; } = string.Empty;
		public bool authenticated { get; internal set; }
		public bool underage { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			bool success = !string.IsNullOrEmpty(PlayGamesPlatform.DeviceAccountId);
			authenticated = success;
			id = success ? PlayGamesPlatform.DeviceAccountId : string.Empty;
			userName = id;
			Debug.Log("[PlayGames stand-in] Authenticate: " + (success ? "signed in as " + id : "failed, no account"));
			if (callback != null)
			{
				callback(success);
			}
		}
	}

	// Activate makes it Social.Active, so Social.localUser is its PlayGamesLocalUser.
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_instance;
		private PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

		// The Google account signed in on the device; null (the default) means none, so sign-in fails. Only tests set it.
		public static string DeviceAccountId { get; set; }

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
			s_instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			m_localUser.Authenticate(callback);
		}

		public bool IsAuthenticated()
		{
			return m_localUser.authenticated;
		}

		public void SignOut()
		{
			m_localUser = new PlayGamesLocalUser();
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		/// <summary>
		/// The plug-in sends progress to Play Games; this stub sends nothing and answers false, and
		/// ReportScore does the same.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[PlayGames stand-in] ReportProgress " + achievementID + ": not sent");
			if (callback != null)
			{
				callback(false);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[PlayGames stand-in] ShowAchievementsUI: nothing shown");
		}

		/// <summary>
		/// The plug-in opens the leaderboard screen; this stub does nothing.
		/// </summary>
		public void ShowLeaderboardUI()
		{
		}
	}
}
