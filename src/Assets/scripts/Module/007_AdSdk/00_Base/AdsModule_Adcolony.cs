/*
 * Shows AdColony rewarded interstitials for named rewards, mapping each name to a zone and holding
 * one loaded ad per zone. Init hooks the SDK events that fill, drop and refill the zone-to-ad
 * dictionary. LoginAfterInit configures the SDK with the signed-in user name and requests an ad
 * for every zone. ShowAds checks readiness, stores the caller's callback in the inherited field
 * and plays the ad; OnRewardGranted later turns the SDK reward event into a result and fires that
 * callback once. Init must run before any readiness check, since the dictionary is created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AdColony;

public class AdsModule_Adcolony : AdsModule_Base
{
    private const string APP_ID = "YOUR_ADCOLONY_APP_ID";

    /// <summary>
    /// Position matters: GetZoneID picks zones by index, and the whole array is passed to Configure
    /// and requested at login.
    /// </summary>
    string[] zoneIds = {    "YOUR_ADCOLONY_ZONE_ID_01",     //shield
                            "YOUR_ADCOLONY_ZONE_ID_02",     //wing
                            "YOUR_ADCOLONY_ZONE_ID_03",     //wings30
                            "YOUR_ADCOLONY_ZONE_ID_04",     //builder24
                            "YOUR_ADCOLONY_ZONE_ID_05",     //gold10000
                            "YOUR_ADCOLONY_ZONE_ID_06",     //ether10000
                            "YOUR_ADCOLONY_ZONE_ID_07",     //aa001
                            "YOUR_ADCOLONY_ZONE_ID_08",     //aa002
                            "YOUR_ADCOLONY_ZONE_ID_09",     //aa003
                            "YOUR_ADCOLONY_ZONE_ID_10",     //aa004
                            "YOUR_ADCOLONY_ZONE_ID_11",     //aa005
                            "YOUR_ADCOLONY_ZONE_ID_12",     //aa006
                            "YOUR_ADCOLONY_ZONE_ID_13",     //aa007
                            "YOUR_ADCOLONY_ZONE_ID_14",     //aa008
                            "YOUR_ADCOLONY_ZONE_ID_15",     //aa009
                            "YOUR_ADCOLONY_ZONE_ID_16" };    //aa010

    //보상형 광고는 Show Ads 하기 전에 IsReady가 필수로 체크되어야 함.

    Dictionary<string, AdColony.InterstitialAd> _ad;

    public override void Init()
    {
        _ad = new Dictionary<string, AdColony.InterstitialAd>();

        // A newer ad for a zone replaces the stored one, so each zone holds at most one ad.
        AdColony.Ads.OnRequestInterstitial += (ad) =>
        {
            if (ad == null)
                return;

            if (_ad.ContainsKey(ad.ZoneId))
                _ad[ad.ZoneId] = ad;
            else
                _ad.Add(ad.ZoneId, ad);
        };

        // Dropping the expired ad makes IsReadyAds report false for that zone until the fresh
        // request fills it again.
        AdColony.Ads.OnExpiring += (ad) =>
        {
            if (_ad.ContainsKey(ad.ZoneId))
            {
                _ad.Remove(ad.ZoneId);
            }

            //광고는 뭔지 파악만 하고 다시 요청 넣어주자.
            AdColony.Ads.RequestInterstitialAd(ad.ZoneId);
        };

        AdColony.Ads.OnRewardGranted += OnRewardGranted;
    }

    /// <summary>
    /// Unknown or null names yield string.Empty rather than null, so dictionary lookups with the
    /// result return false instead of throwing.
    /// </summary>
    private string GetZoneID(string adName)
    {
        string zoneId = string.Empty;
        if (adName != null)
        {
            switch (adName)
            {
                case "shield": zoneId = zoneIds[0]; break;
                case "wing": zoneId = zoneIds[1]; break;
                case "wings30": zoneId = zoneIds[2]; break;
                case "builder24": zoneId = zoneIds[3]; break;
                case "gold10000": zoneId = zoneIds[4]; break;
                case "ether10000": zoneId = zoneIds[5]; break;
                case "aa001": zoneId = zoneIds[6]; break;
                case "aa002": zoneId = zoneIds[7]; break;
                case "aa003": zoneId = zoneIds[8]; break;
                case "aa004": zoneId = zoneIds[9]; break;
                case "aa005": zoneId = zoneIds[10]; break;
                case "aa006": zoneId = zoneIds[11]; break;
                case "aa007": zoneId = zoneIds[12]; break;
                case "aa008": zoneId = zoneIds[13]; break;
                case "aa009": zoneId = zoneIds[14]; break;
                case "aa010": zoneId = zoneIds[15]; break;
            }
        }
        return zoneId;
    }

    public override bool IsReadyAds(string adName)
    {
        string adKey = GetZoneID(adName);
        // Ready means the name resolved to a zone and an ad for that zone has arrived and not
        // expired; an unmapped name never matches a key.
        if (_ad.ContainsKey(adKey) == false || _ad[adKey] == null)
        {
            return false;
        }

        //해당 지역 AD가 Ready 상태일떄만 통과
        return true;
    }

    public override void ShowAds(Action<AdsSDKManager.RESULT_ADS> showAdsCallback, string adName)
    {
        if (IsReadyAds(adName) == false)
        {
            if (showAdsCallback != null)
            {
                showAdsCallback(AdsSDKManager.RESULT_ADS.NOT_READY);
                showAdsCallback = null;
            }
            return;
        }

        string adKey = GetZoneID(adName);
        if (string.IsNullOrEmpty(adKey))
        {
            if (showAdsCallback != null)
            {
                showAdsCallback(AdsSDKManager.RESULT_ADS.FAILED);
                showAdsCallback = null;
            }
            return;
        }

        JalroRio.SingletonBase<UIManager>.Instance.ShowIndicator(true);
        
        // 콜백함수를 저장해두고, 보상형 광고 보여주기
        this.showAdsCallback = showAdsCallback;
        // The callback is stored before ShowAd so OnRewardGranted can find it; a second ShowAds
        // before the reward arrives overwrites the earlier callback, which is then never called.
        AdColony.Ads.ShowAd(_ad[adKey]);
    }

    //로그인 이후 호출
    public override void LoginAfterInit()
    {
        //최초 Login하고 UserName 가져와서 처리한다.
        AppOptions appOptions = new AppOptions();
        // Reads the user name from UserDataManager, so this must run after user data has loaded.
        appOptions.UserId = JalroRio.GlobalBase<UserDataManager>.Instance.users.User_Name;
        appOptions.AdOrientation = AdOrientationType.AdColonyOrientationAll;
        AdColony.Ads.Configure(APP_ID, appOptions, zoneIds);

        //AD colony를 로그인 하자마자 불러옴
        for (int i = 0; i < zoneIds.Length; i++)
        {
            // Requests every zone up front; the loaded ads arrive through the
            // OnRequestInterstitial handler set in Init.
            AdColony.Ads.RequestInterstitialAd(zoneIds[i]);
        }
    }

    private void OnRewardGranted(string zoneId, bool success, string name, int amount)
    {
        // A failed grant maps to FAILED and a successful one to FINISHED; the zone, name and
        // amount are not used.
        AdsSDKManager.RESULT_ADS result = AdsSDKManager.RESULT_ADS.FAILED;
        if (success == true)
            result = AdsSDKManager.RESULT_ADS.FINISHED;

        if (showAdsCallback != null)
        {
            showAdsCallback(result);
            // Clearing the field makes the callback fire at most once per shown ad.
            showAdsCallback = null;
        }
    }
}
