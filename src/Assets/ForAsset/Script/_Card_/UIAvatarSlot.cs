/*
 * Hosts an avatar card inside a list slot. The "Card/AvatarInfo_Icon" prefab is created as a child
 * on first use, the slot's display settings are copied onto it, and each setter is then forwarded
 * to it. Init runs inside every setter except the two delegate setters, which need an earlier call
 * to have created the card.
 */
using UnityEngine;
using System;
using LitJson;
using JalroRio;
using UICard;

public class UIAvatarSlot : MonoBehaviour
{
    #region Public

    /// <summary>
    /// UIListCardSlot의 svnID기준. 가능한 수정하지 말것.
    /// FrameState는 사용하지 않으므로 설정하지말것.
    /// 1 : 중.
    /// </summary>
    public int m_frameSize;

    public bool m_viewLevel = true;
    public UIUnitInfo.EVIEW_TYPE m_viewEXP = UIUnitInfo.EVIEW_TYPE.PERCENT;
    public UIUnitInfo.EVIEW_TYPE m_viewHP = UIUnitInfo.EVIEW_TYPE.PERCENT;
    #endregion

    #region Private

    UIAvatarInfo m_slotInfo;

    readonly string prefabName_Icon = @"Card/AvatarInfo_Icon";
    #endregion

    #region Properties

    /// <summary>
    /// Returns 0 until the card has been created.
    /// </summary>
    public int UnitIndex
    {
        get
        {
            if (m_slotInfo == null)
            {
                return 0;
            }

            return m_slotInfo.UnitIndex;
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Creates the card only once. The display fields are copied before SetDefault so the default
    /// view already uses them; later changes to this slot's fields do not reach the card.
    /// </summary>
    public void Init()
    {
        if (m_slotInfo == null)
        {
            string prefabName = prefabName_Icon;
            GameObject obj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, prefabName);
            if (obj != null)
            {
                obj.transform.parent = this.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_slotInfo = obj.GetComponent<UIAvatarInfo>();
                m_slotInfo.m_frameSize = m_frameSize;
                m_slotInfo.m_viewLevel = m_viewLevel;
                m_slotInfo.m_viewEXP = m_viewEXP;
                m_slotInfo.m_viewHP = m_viewHP;
                m_slotInfo.SetDefault();
            }
        }
    }

    public void SetDefault()
    {
        Init();
        m_slotInfo.SetDefault();
    }

    public void SetData(int unitIndex, bool isUserUnit = false, int unitLevel = 1)
    {
        Init();
        // These argument types do not fit the costume overload, so the card keeps whatever costume
        // index it already had.
        m_slotInfo.SetData(unitIndex, isUserUnit, unitLevel);
        
    }
    public void SetData(TableUnit.Data unitData,TableUnitCostume.Data costumeData = null, bool isUserUnit = false, int unitLevel = 1)
    {
        Init();
        m_slotInfo.SetData(unitData, costumeData, isUserUnit, unitLevel);
    }

    public void SetData(UserDataManager.Users_Avatar userAvatarData)
    {
        Init();

        // A null record leaves the card as it was. Otherwise the card shows the equipped costume
        // as user data at level 1.
        if (userAvatarData != null)
        {
            m_slotInfo.SetData(userAvatarData.Unit_IDX, userAvatarData.Costume_Idx, true, 1);
        }
    }

    /// <summary>
    /// TweenWidget에 일괄 값 넣는 함수
    /// </summary>
    public void SetTweenWidgetValue(bool tweenValue)
    {
        Init();
        m_slotInfo.SetTweenWidgetValue(tweenValue);
    }

    /// <summary>
    /// Both delegate setters write straight to the card without calling Init.
    /// </summary>
    public void SetOnAvatarHPRecoveryStart(Action delAvatarHPRecoveryStart)
    {
        m_slotInfo.delAvatarHPRecoveryStart = delAvatarHPRecoveryStart;
    }

    public void SetOnDelAvatarHPRecoveryEnd(Action<JsonData, int> delAvatarHPRecoveryEnd)
    {
        m_slotInfo.delAvatarHPRecoveryEnd = delAvatarHPRecoveryEnd;
    }
    #endregion
}
