/*
 * Base for ad provider components: setup, readiness by ad name, showing with a result callback,
 * and optional post-login setup.
 */
using UnityEngine;
using System;

public abstract class AdsModule_Base : MonoBehaviour
{
    protected Action<AdsSDKManager.RESULT_ADS> showAdsCallback;

    public abstract void Init();
    public abstract bool IsReadyAds(string adName);
    public abstract void ShowAds(Action<AdsSDKManager.RESULT_ADS> showAdsCallback, string adName);

    public virtual void LoginAfterInit()
    {

    }
}
