/*
 * Shows Unity Ads placements by name and converts the SDK's show result into the shared RESULT_ADS
 * values for the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsModule_UnityAds : AdsModule_Base
{

    private bool isAdsTest = false;
    private string unityAdsGameId = "YOUR_UNITY_ADS_GAME_ID";

    public override void Init()
    { 
        // Initialization happens only where the platform reports support, and isAdsTest false
        // requests live ads rather than test ads.
        if (Advertisement.isSupported)
            Advertisement.Initialize (unityAdsGameId, isAdsTest);
    }

    public override bool IsReadyAds(string adName)
    {
        bool isReady = false;

        //광고모듈을 체크 한다.
        isReady = Advertisement.IsReady(adName);

        return isReady;
    }

    public override void ShowAds(Action<AdsSDKManager.RESULT_ADS> showAdsCallback, string adName)
    {
        if (IsReadyAds(adName) == false)
        {
            if(showAdsCallback != null)
            {
                showAdsCallback(AdsSDKManager.RESULT_ADS.NOT_READY);
                showAdsCallback = null;
            }
            return;
        }

        JalroRio.SingletonBase<UIManager>.Instance.ShowIndicator(true);

        // 콜백함수를 저장해두고, 보상형 광고 보여주기
        this.showAdsCallback = showAdsCallback;
        // HandleShowResult receives the outcome once the ad closes or fails.
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show(adName, options);
    }

    void HandleShowResult(ShowResult result)
    {
        // Any unlisted ShowResult value stays FAILED; Skipped is passed on as SKIPPED, which
        // AdsSDKManager treats as final and so does not fall through to another provider.
        AdsSDKManager.RESULT_ADS adSdkResult = AdsSDKManager.RESULT_ADS.FAILED;
        switch (result)
        {
            case ShowResult.Failed: adSdkResult = AdsSDKManager.RESULT_ADS.FAILED; break;
            case ShowResult.Skipped: adSdkResult = AdsSDKManager.RESULT_ADS.SKIPPED; break;
            case ShowResult.Finished: adSdkResult = AdsSDKManager.RESULT_ADS.FINISHED; break;
        }

        if(showAdsCallback != null)
        {
            showAdsCallback(adSdkResult);
            showAdsCallback = null;
        }
    }
}
