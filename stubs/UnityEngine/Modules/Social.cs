// Stand-in for Unity's Social API: the active platform (Game Center by default, which nobody is signed in to) answers every call; sign-in fails.
// A plug-in can take over by setting Social.Active to its own ISocialPlatform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievements(Action<IAchievement[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// No Game Center account on this device: sign-in fails and reports are not sent.
	public class GameCenterPlatform : ISocialPlatform
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return ""; } }
			public string id { get { return "0"; } }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[Social stand-in] Authenticate: failed, no account");
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		readonly ILocalUser m_localUser = new LocalUser();

		public ILocalUser localUser { get { return m_localUser; } }

		/// <summary>
		/// Ignores its argument here. In Unity it decides whether Game Center shows its own banner
		/// when an achievement is completed.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}

		public static void ResetAllAchievements(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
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

		/// <summary>
		/// Empty here. Unity's Game Center platform opens the Game Center achievements view, and
		/// ShowLeaderboardUI below opens its leaderboard view.
		/// </summary>
		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = new SocialPlatforms.GameCenter.GameCenterPlatform();
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}
