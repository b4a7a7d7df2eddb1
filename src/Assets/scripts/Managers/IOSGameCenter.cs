/*
 * Exposes Game Center achievements and leaderboards to the game through static methods built on
 * Unity's Social API. Most calls first pass a boolean callback to CheckAuthenticate, which runs it
 * once the local user's sign-in state is known and can prompt for sign-in first. Callbacks for
 * loading achievements and opening the built-in screens are created on first use, kept in static
 * fields and reused on later calls. Results are written to the Unity log or shown through
 * PopupManager.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Text;

using GameCenterManager = UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform;
using LeaderShipManager = UnityEngine.Social;

public class IOSGameCenter {
	private static bool m_isinit = false;
    public static void Init()
    {
        // Nothing in this class assigns m_isinit, so the banner setting is applied on every call
        // that reaches this check.
        if (m_isinit.Equals(false))
        {
            GameCenterManager.ShowDefaultAchievementCompletionBanner(true);
        }
    }

	public static void SignIn()
	{
		CheckAuthenticate();

	}

	public static void SignOut()
	{


	}

    /// <summary>
    /// Has three outcomes: an already signed-in user gives action(true) at once, and a signed-out
    /// user gets the sign-in prompt when login is true or action(false) when it is false; action
    /// may be null.
    /// </summary>
    static void CheckAuthenticate(System.Action<bool> action = null, bool login = true)
    {
        Init();
        if (!LeaderShipManager.localUser.authenticated)
        {
            if (login)
            {
                // The result arrives later through this lambda, and the user details are logged
                // whatever the outcome.
                LeaderShipManager.localUser.Authenticate(success =>
                {
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("User Name : {0}\nUser ID : {1}\nIsUnderage : {2}",
						LeaderShipManager.localUser.userName,
						LeaderShipManager.localUser.id,
						LeaderShipManager.localUser.underage);
					Debug.Log(sb.ToString());
					if (action != null)
						action(success);
                });
            }
            else
            {
                if (action != null)
                    action(false);
            }
        }
        else
        {
            if (action != null)
                action(true);
        }
    }
    /// <summary>
    /// Logs the message and shows it in a popup under the given title.
    /// </summary>
    static void ErrorMessage(string title, string message)
    {
        Debug.Log(message);
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(message);
		sb.AppendFormat("User Name : {0}\nUser ID : {1}\nIsUnderage : {2}",
			LeaderShipManager.localUser.userName,
			LeaderShipManager.localUser.id,
			LeaderShipManager.localUser.underage);
		

		PopupManager.instance.AddPopup (title, message);
    }

    static System.Action<IAchievement[]> s_CallBack = null;
    static System.Action<bool> s_CallBack_LoadAchievements = null;
    /// <summary>
    /// Once the user is signed in, the achievements are loaded and passed to
    /// CallBack_LoadAchievements. If sign-in fails, a popup is shown instead.
    /// </summary>
    static void LoadAchievements()
    {
        if (s_CallBack_LoadAchievements == null)
        {
            s_CallBack_LoadAchievements = new System.Action<bool>(success =>
            {
                if (success)
                {
                    if (s_CallBack == null)
                        s_CallBack = new System.Action<IAchievement[]>(CallBack_LoadAchievements);

                    LeaderShipManager.LoadAchievements(s_CallBack);
                }
                else
                {
					ErrorMessage("LoadAchievements", "Don't Find ID");
                }
            });
        }
        CheckAuthenticate(s_CallBack_LoadAchievements);
    
    }

    static void CallBack_LoadAchievements(IAchievement[] achievements)
    {
        string log;
        // An empty array is reported as an error. Three achievements give "Got 3 achievements.",
        // and either text goes to the popup.
        if (achievements.Length == 0)
        {
            
            log = "Error: no achievements found";
        }
        else
        {
            log = string.Format("Got {0} achievements.",achievements.Length);
            
        }
		ErrorMessage("CallBack_LoadAchievements", log);
    }

    public static void ReportProgress(string achievementID, int score)
    {
		// login is false, so this never prompts for sign-in and quietly does nothing for a
		// signed-out user.
		CheckAuthenticate(success => {
			// Progress is reported only as complete: a score of 150 sends 100.0, while a score of
			// 80 sends nothing.
			if (success && score >= 100)
			{
				LeaderShipManager.ReportProgress(achievementID, 100.0f, null);
			}
		}, false);

    }

    static System.Action<bool> s_CallBack_ShowAchievementUI = null;
    public static void ShowAchievementUI()
    {
        if (s_CallBack_ShowAchievementUI == null)
        {
            s_CallBack_ShowAchievementUI = new System.Action<bool>(success =>
            {
                if (success)
                {
                    LeaderShipManager.ShowAchievementsUI();
                }
            });
        }
        // Opens the achievements screen only after sign-in succeeds, and prompts for sign-in first
        // if needed.
        CheckAuthenticate(s_CallBack_ShowAchievementUI);
    }

    static System.Action<bool> s_CallBack_ResetAllAchievements = null;
    public static void ResetAllAchievements()
    {
        if (s_CallBack_ResetAllAchievements == null)
        {
            s_CallBack_ResetAllAchievements = new System.Action<bool>(success =>
            {
            });
        }

		// Calls Game Center directly without an authentication check, and the callback ignores the
		// result.
		GameCenterManager.ResetAllAchievements(s_CallBack_ResetAllAchievements);
    }

    public static void ReportScore(string leaderboard_ID, int score)
    {   
        // login is true, so a signed-out user is asked to sign in before the score is sent. The
        // report's own result is ignored.
        CheckAuthenticate(success =>
        {
            if (success)
            {
                LeaderShipManager.ReportScore(score, leaderboard_ID, (success2) =>
                {
                });
            }
        },true);

    }
    static System.Action<bool> s_CallBack_ShowLeaderboardUI = null;
    public static void ShowLeaderboardUI()
    {
        if (s_CallBack_ShowLeaderboardUI == null)
        {
            s_CallBack_ShowLeaderboardUI = new System.Action<bool>(success =>
            {
                if (success)
                {

                    LeaderShipManager.ShowLeaderboardUI();
                }
            });
        }
        // Opens the leaderboard screen only once the user is signed in.
        CheckAuthenticate(s_CallBack_ShowLeaderboardUI);
        
    }
}
