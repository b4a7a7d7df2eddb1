// Plain stand-in for Unity Ads: no ad is ever ready, and showing one fails.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			Debug.Log("[Unity Ads stand-in] Initialize " + gameId);
		}

		public static bool IsReady(string placementId)
		{
			// Always false here, while Unity Ads gives true once the placement's ad has loaded.
			return false;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("[Unity Ads stand-in] Show " + placementId + ": failed, no ad");
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}
