/*
 * Popup that lists one hot-time event slot per event type except ALL. Activate builds or reuses
 * slots cloned from a hidden template in the grid, assigns each slot a type and turns it on, which
 * lets each slot's own OnEnable check its event. LateUpdate then counts the slots that report a
 * live buff. Only when that count changes does it reposition the grid and show the empty marker
 * when no buff is live.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using HotTimeEvent;

public class UIPopupHotTimeEvent : UIBase
{
    private UIGrid                                  m_grid;
    private GameObject							    m_slotBase;
    private List<UIHotTimeEventInfo>      	  	    m_lstGlobalBuff;
    private GameObject                              m_objEmpty;

    private int                                     m_activeCnt;

    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();

            m_grid = UITool.FindComponent<UIGrid>(this, "Anim/Content/Grid");
            m_slotBase = UITool.FindGameObject(m_grid, "Slot");
            // The template stays hidden and serves only as the source for the clones made in
            // GetSlot.
            m_slotBase.SetActive(false);

            m_objEmpty = UITool.FindGameObject(this, "Anim/Content/Empty");

            m_lstGlobalBuff = new List<UIHotTimeEventInfo>(2);
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        // -1 can never equal a real count, so the first CheckActivateCount after opening always
        // repositions the grid and sets the empty marker, even with zero live buffs.
        m_activeCnt = -1;

        SetSlot();
        PlayAnim(true, true);
    }

    #region Hierarchy

    public override void OnClickBack()
    {
        base.OnClickBack();
        this.Close<UIPopupHotTimeEvent>();
    }

    //=======================================================================

    #region Event

    private void LateUpdate()
    {
        CheckActivateCount();
    }

    #endregion

    #endregion

    #region JobCallback

    #endregion

    //=======================================================================

    #region Set

    private void SetSlot()
    {
        // Slots from an earlier opening are hidden first, and the ones reused below are shown
        // again.
        for (int i = 0; i < m_lstGlobalBuff.Count; ++i)
        {
            m_lstGlobalBuff[i].gameObject.SetActive(false);
        }

        int index = 0;

        Array buffTypes = Enum.GetValues(typeof(EHotTimeEventType));

        foreach (EHotTimeEventType buffType in Enum.GetValues(typeof(EHotTimeEventType)))
        {
            if (EHotTimeEventType.ALL == buffType)
            {
                continue;
            }

            UIHotTimeEventInfo slot = GetSlot(index);

            index++;

            // The type is set before SetActive(true) so that the slot's OnEnable checks the right
            // event.
            slot.m_buffType = buffType;
            slot.m_checkRealTime = true;

            if (null == slot.m_objTarget)
            {
                slot.m_objTarget = UITool.FindGameObject(slot.transform);
            }

            slot.gameObject.SetActive(true);
        }

        CheckActivateCount();
    }

    #endregion

    //=======================================================================

    #region Check

    private void CheckActivateCount()
    {
        int currCount = 0;

        for (int i = 0; i < m_lstGlobalBuff.Count; ++i)
        {
            currCount += (m_lstGlobalBuff[i].IsActivateBuff) ? 1 : 0;
        }

        // Reposition and the empty marker are updated only on a change, so the per-frame poll in
        // LateUpdate is cheap while the count holds steady.
        if (m_activeCnt != currCount)
        {
            m_activeCnt = currCount;

            m_grid.enabled = true;
            m_grid.Reposition();

            if (null != m_objEmpty)
            {
                m_objEmpty.SetActive((0 >= m_activeCnt));
            }
        }
    }

    #endregion

    //=======================================================================

    #region GetData

    private UIHotTimeEventInfo GetSlot(int idx)
    {
        // Clones the template until index idx exists; new clones stay inactive until SetSlot turns
        // them on.
        while (m_lstGlobalBuff.Count <= idx)
        {
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_slotBase);
            go.SetActive(false);
            m_lstGlobalBuff.Add(go.GetComponent<UIHotTimeEventInfo>());
        }

        return m_lstGlobalBuff[idx];
    }

    #endregion
}
