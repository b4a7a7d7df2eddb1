/*
 * Shows a loading screen that covers the view with a random loading texture or, failing that, a
 * cloud object, then fades. Activate picks the art and starts DoFadeOut. Unless told to hold,
 * DoFadeOut chains into DoFadeIn, which deactivates the screen through UIManager. When holding,
 * the caller must later call FadeIn to remove it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

public class UILoading : UIBase
{
    #region Variable
    /// <summary>
    /// 로딩 이미지 & 구름 관련 오브젝트
    /// </summary>
    public GameObject m_objLoadingImage;
    public GameObject m_objCloud;

    bool isWaitForFadeIn = false;
    #endregion

    #region Method - Base
    internal override void Activate(params object[] args)
    {
        // args[0] must be a bool; it decides whether DoFadeOut stops once the screen is covered.
        isWaitForFadeIn = (bool)args[0];
        base.Activate(args);
        // Coroutines are started by name, so this stops any fade still running from an earlier
        // activation before the new one begins.
        StopAllCoroutines();
        SetTexture();
        FadeOut();
    }
    #endregion

    #region Method - OverrideFunc
    private void SetTexture()
    {
        bool isSetTexture = false;
        if (GlobalFunction.IsTutorial == false)
        {
            int rand = GlobalFunction.GetRand(0, 10);
            // The number is padded to two digits, so 3 becomes LoadingImage_03.
            string prefabName = string.Format("LoadingImage_{0}", rand.ToString("00"));
            Texture texture = ResourceLoader.GetPrefab(ResourceLoader.DATA.TEXTURE, prefabName) as Texture;

            if (texture != null)
            {
                m_objLoadingImage.SetActive(true);
                m_objCloud.SetActive(false);
                UITexture[] tex = JalroRio.UITool.GetComponentsInChildren<UITexture>(m_objLoadingImage.transform, false);
                for (byte i = 0; i < tex.Length; i++)
                {
                    tex[i].mainTexture = texture;
                    // The ratio follows the loaded texture; for example, 1280 by 720 gives about
                    // 1.78.
                    tex[i].aspectRatio = (float)texture.width / texture.height;
                }

                isSetTexture = true;
            }
        }

        if (isSetTexture == false)
        {
            m_objLoadingImage.SetActive(false);
            m_objCloud.SetActive(true);
        }
    }

    void FadeOut()
    {
        StartCoroutine("DoFadeOut");
    }
    #endregion

    #region Private Functions
    IEnumerator DoFadeOut()
    {
        if (GetAnim() != null)
        {
            GetAnim().PlayForwardFirstFrame();
        }

        System.GC.Collect(0);

        yield return YieldInsturctionCache.WaitForEndOfFrame;

        PlayAnim(true, true);
        yield return YieldInsturctionCache.WaitForSeconds(GetAnimTime(true));

        if (isWaitForFadeIn == false)
        {
            FadeIn();
        }

        // EndLoadPage also runs at the end of DoFadeIn, so without a hold it is called both here
        // and again after the fade-in.
        UITutorialManager.EndLoadPage();
    }

    public void FadeIn()
    {
        StartCoroutine("DoFadeIn");
    }

    IEnumerator DoFadeIn()
    {
        PlayAnim(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(GetAnimTime(false));

        UITutorialManager.EndLoadScene();
        UITutorialManager.EndLoadPage();

        SingletonBase<UIManager>.Instance.Deactivate<UILoading>();
    }
    #endregion
}
