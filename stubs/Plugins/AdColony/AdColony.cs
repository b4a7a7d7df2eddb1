// Plain stand-in for the AdColony SDK: no ad is ever filled, so its events are never raised.
using System;
using UnityEngine;

namespace AdColony
{
	public class InterstitialAd
	{
		public string ZoneId;
	}

	public class AppOptions
	{
		public string UserId;
		// AdOrientationType is declared in the game's own copy of AdColonyEnums.cs, which this assembly cannot see.
		public Enum AdOrientation;
	}

	public static class Ads
	{
		public static event Action<InterstitialAd> OnRequestInterstitial;
		public static event Action<InterstitialAd> OnExpiring;
		public static event Action<string, bool, string, int> OnRewardGranted;

		public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
		{
			Debug.Log("[AdColony stand-in] Configure " + appId);
		}

		public static void RequestInterstitialAd(string zoneId)
		{
			Debug.Log("[AdColony stand-in] RequestInterstitialAd " + zoneId + ": no fill");
		}

		public static void ShowAd(InterstitialAd ad)
		{
			Debug.Log("[AdColony stand-in] ShowAd: no ad");
		}
	}
}
