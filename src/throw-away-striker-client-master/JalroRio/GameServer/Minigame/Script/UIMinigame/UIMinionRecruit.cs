/*
 * Reveals a queue of recruited items one card at a time. Activate takes a List<ItemData>, can
 * apply each reward to user data, and starts WaitInit with an optional minimum wait. WaitInit
 * prepares the direction object, waits for it to load and for any remaining wait, then fades in
 * and shows the first card. m_coroutine stays set until then, which blocks OnClickBack. After the
 * intro, each back click on a finished card rotation shows the next card from the front of the
 * list, and closes the panel with a collection refresh once the list is empty.
 */
using JalroRio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMinionRecruit : UIBase
{
    public UIMinionRecruit_Direction m_gachaDirection;
    /// <summary>
    /// The Direction child is found and its card-rotation callback hooked only on first access.
    /// </summary>
    public UIMinionRecruit_Direction gachaDirection
    {
        get
        {
            if (m_gachaDirection == null)
            {
                m_gachaDirection = transform.FindChild("Direction").GetComponent<UIMinionRecruit_Direction>();
                m_gachaDirection.onCardRotFinish = CardRotFinish;
            }
            return m_gachaDirection;
        }
    }
    public bool IsLoading
    {
        get
        {
            bool result = false;
            if (gachaDirection != null)
            {
                result |= gachaDirection.IsLoading;
            }
            return result;
        }
    }

    private List<ItemData> lstItemData;

    private UIButton m_btnBack = null;
    private NguiAnimSystem m_animFade = null;

    private IEnumerator m_coroutine = null;

    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();
            m_btnBack = UITool.FindComponent<UIButton>(this, "Background");
            EventDelegate.Set(m_btnBack.onClick, new EventDelegate(OnClickBack));

            m_animFade = UITool.FindComponent<NguiAnimSystem>(this, "Fade");
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        // The caller's list is used as is; SetCard removes entries from it as cards are shown.
        lstItemData = args[0] as List<ItemData>;
        bool bDataUpdate = false;
        // args[1] and args[2] are optional and are unboxed, so they must be passed as a bool and a
        // float exactly.
        if (args.Length > 1)
        {
            bDataUpdate = (bool)args[1];
        }

        if (bDataUpdate == true)
        {
            for (int i = 0; i < lstItemData.Count; i++)
            {
                GlobalFunction.UpdateUserDataForReward(lstItemData[i], true);
            }
        }

        float waitTime = 0f;
        if(args.Length > 2)
        {
            waitTime = (float)args[2];
        }

        // The reference is kept so OnClickBack can tell the intro is still running.
        m_coroutine = WaitInit(waitTime);
        StartCoroutine(m_coroutine);
    }

    internal override void Deactivate()
    {
        base.Deactivate();
    }

    public override void OnClickBack()
    {
        if (m_coroutine != null)
        {
            return;
        }

        base.OnClickBack();

        // Acts only once the current card has finished rotating: an empty list closes the panel,
        // otherwise the next card is shown.
        if (gachaDirection.IsCardRot == true)
        {
            if (lstItemData.Count == 0)
            {
                Close();
            }
            else
            {
                SetCard();
            }
        }
    }

    IEnumerator WaitInit(float waitTime)
    {
        // The loading indicator is shown only when no minimum wait was requested.
        if (waitTime == 0)
        {
            SingletonBase<UIManager>.Instance.ShowIndicator(true);
        }
        m_animFade.PlayForwardFirstFrame();
        gachaDirection.Init();
        gachaDirection.GachaCamera.enabled = false;
        float initTime = 0.0f;
        while (gachaDirection.IsLoading == true)
        {
            yield return YieldInsturctionCache.WaitForEndOfFrame;
            // Loading time is summed from frame deltas; with waitTime 2 and 0.5 seconds of
            // loading, the next step waits 1.5 more seconds.
            initTime += Time.deltaTime;
        }

        if (initTime < waitTime)
        {
            yield return YieldInsturctionCache.WaitForSeconds(waitTime - initTime);
        }

        // The fade is pushed to its last frame for one frame, then played in reverse while the
        // first card is set.
        m_animFade.PlayForwardLastFrame();
        yield return YieldInsturctionCache.WaitForEndOfFrame;
        m_animFade.PlayReverse();
        gachaDirection.ResetDirection();
        SetCard();

        if (waitTime == 0)
        {
            SingletonBase<UIManager>.Instance.ShowIndicator(false);
        }

        // Clearing the reference lets back clicks through from now on.
        m_coroutine = null;
    }

    void Close()
    {
        GlobalBase<UserDataManager>.Instance.Collection_Refresh(true);
        Close<UIMinionRecruit>();
    }

    void CardRotFinish()
    {
    }

    void SetCard()
    {
        // An empty list leaves the current card as it is; otherwise the front item is shown,
        // skipped to its end state and removed.
        if (lstItemData.Count > 0)
        {
            gachaDirection.Set_Data(lstItemData[0]);
            gachaDirection.OnSkiped();
            lstItemData.RemoveAt(0);
        }
    }
}
