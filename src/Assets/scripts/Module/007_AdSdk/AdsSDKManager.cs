/*
 * Runs a waterfall over ad providers: AdColony first, then Unity Ads, moving to the next provider
 * whenever one is not ready or reports a failure. Init creates the modules as components on this
 * object and must run before LoginAfterInit or ShowAds. The caller's callback is held in
 * m_showAdsCallback and delivered when a module returns SKIPPED or FINISHED, or when the list runs
 * out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;

public class AdsSDKManager : SingletonBase<AdsSDKManager>
{
    public enum RESULT_ADS
    {
        NOT_READY,
        FAILED,
        SKIPPED,
        FINISHED
    }

    private bool IsInit;
    private List<AdsModule_Base> m_adsList;
    private int m_adsIndex;
    private string m_adName;
    private Action<RESULT_ADS> m_showAdsCallback;

    public void Init()
    {
        // The flag keeps repeated Init calls from adding duplicate components.
        if(IsInit == false)
        {
            IsInit = true;
            m_adsIndex = 0;
            m_adsList = new List<AdsModule_Base>();
            m_adsList.Add(gameObject.AddComponent<AdsModule_Adcolony>());
            m_adsList.Add(gameObject.AddComponent<AdsModule_UnityAds>());

            for (int i = 0; i < m_adsList.Count; i++)
            {
                m_adsList[i].Init();
            }
        }
    }

    //회원가입 이후 처리해줘야 할 모듈들이 있으
    public void LoginAfterInit()
    {
        for(int i = 0; i < m_adsList.Count; ++i)
        {
            m_adsList[i].LoginAfterInit();
        }
    }

    //다항 광고의 경우 맨 처음껏 가장 우선순위가 높은 광고임으로 그것만 호출 시킨다.
    //광고 노출후 결과값 좋지 못 한 경우, 그 다음 광고, 그 다음 광고를 호출 시키게 된다.
    public void ShowAds(Action<RESULT_ADS> showAdsCallback, int adsIndex = 0, string adName = "")
    {
        m_adsIndex = adsIndex;
        m_adName = adName;

        // Running past the last module ends the waterfall with FAILED.
        if (m_adsList.Count <= adsIndex)
        {
            if (showAdsCallback != null)
            {
                showAdsCallback(RESULT_ADS.FAILED);
                showAdsCallback = null;
            }
            return;
        }

        if (m_adsList[m_adsIndex].IsReadyAds(adName) == false)
        {
            m_adsIndex++;
            if(m_adsList.Count <= m_adsIndex)
            {
                if( showAdsCallback != null)
                {
                    showAdsCallback(RESULT_ADS.NOT_READY);
                    showAdsCallback = null;
                }
            }
            ShowAds(showAdsCallback, m_adsIndex, m_adName);
            return;
        }

        JalroRio.SingletonBase<UIManager>.Instance.ShowIndicator(true);

        // 콜백함수를 저장해두고, 보상형 광고 보여주기
        m_showAdsCallback = showAdsCallback;
        // Passes ModuleCallback instead of the caller's callback so that a failed module can hand
        // over to the next index.
        m_adsList[adsIndex].ShowAds(ModuleCallback, m_adName);
    }

    private void ModuleCallback(RESULT_ADS result)
    {
        switch (result)
        {
            case RESULT_ADS.SKIPPED:
            case RESULT_ADS.FINISHED:
                if (m_showAdsCallback != null)
                {
                    m_showAdsCallback(result);
                    m_showAdsCallback = null;
                }
                break;

            // With two modules, a failure at index 0 retries at 1, and a failure there reaches
            // index 2, which is past the end and yields FAILED.
            case RESULT_ADS.NOT_READY:
            case RESULT_ADS.FAILED:
                m_adsIndex++;
                ShowAds(m_showAdsCallback, m_adsIndex, m_adName);
                break;
        }
    }
}
