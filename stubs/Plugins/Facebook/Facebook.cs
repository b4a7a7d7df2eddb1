// Plain stand-in for the Facebook SDK: login fails (cancelled) unless a test has set FB.DeviceAccountId.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result);

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }
	}

	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
		AccessToken AccessToken { get; }
	}

	internal class LoginResult : ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		// The Facebook user signed in on the device; null (the default) means none, so login is cancelled. Only tests set it.
		public static string DeviceAccountId { get; set; }

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// The SDK shows a login dialog and answers later; this stub answers at once, before
		/// returning.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LoginResult result = new LoginResult();
			if (string.IsNullOrEmpty(DeviceAccountId))
			{
				result.Cancelled = true;
				result.Error = "cancelled";
				Debug.Log("[Facebook stand-in] LogInWithReadPermissions: cancelled, no account");
			}
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = DeviceAccountId };
				result.AccessToken = AccessToken.CurrentAccessToken;
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
