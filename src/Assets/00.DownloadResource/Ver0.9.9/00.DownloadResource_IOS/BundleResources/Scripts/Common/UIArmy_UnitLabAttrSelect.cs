/*
 * Popup that shows a minion's current lab attribute beside its pending new one and lets the player
 * keep the current one or take the new one. The owner calls SetAction once to hand over its
 * refresh and effect callbacks, then SetData with a unit index before opening; SetData loads the
 * attribute and fills both slots through Refresh. Keep sends a cancel request and New sends an
 * apply request for that unit. Each response updates user data on success, runs the owner's
 * callbacks even on failure, and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using LitJson;

using AppDefine;

public class UIArmy_UnitLabAttrSelect : UIObjectBase
{
    UIBackgroundControl m_background;

    UIArmy_UnitLabAttrSlot m_attrSlot;
    UIArmy_UnitLabAttrSlot m_attrSlotNew;

    UIButton m_btnClose;
    UIButton m_btnKeep;
    UIButton m_btnNew;

    int m_selectUnitIdx;
    /// <summary>
    /// Lab attribute of the selected unit as last loaded by SetData; when null, both slots are
    /// shown empty.
    /// </summary>
    UserDataManager.Users_Minion.LabAttribute m_minion_attr;
    /// <summary>
    /// Set by SetAction; both may be null and are checked before each call.
    /// </summary>
    System.Action onRefresh;
    System.Action onSetEffect;

    protected override void Init()
    {
        // Setup only runs while IsInit is false, so the slot prefab is not instantiated again and
        // the buttons are not rebound on later Init calls.
        if (IsInit.Equals(false))
        {
            base.Init();
            Transform trans = transform;

            // The same slot prefab is instantiated twice, once under the current-attribute anchor
            // and once under the new-attribute anchor, so both sides share one layout.
            GameObject prefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.UI, "AttributeSlot") as GameObject;

            GameObject positionObj = UITool.FindGameObject(trans, "Anim/Content/AttributeSlot");
            GameObject newObj = NGUITools.AddChild(positionObj, prefab);
            m_attrSlot = newObj.GetComponent<UIArmy_UnitLabAttrSlot>();

            positionObj = UITool.FindGameObject(trans, "Anim/Content/AttributeSlotNew");
            newObj = NGUITools.AddChild(positionObj, prefab);
            m_attrSlotNew = newObj.GetComponent<UIArmy_UnitLabAttrSlot>();

            m_btnClose = UITool.FindComponent<UIButton>(trans, "Anim/Buttons/btnClose");
            m_btnKeep = UITool.FindComponent<UIButton>(trans, "Anim/Buttons/btnKeep");
            m_btnNew = UITool.FindComponent<UIButton>(trans, "Anim/Buttons/btnNew");

            EventDelegate.Set(m_btnClose.onClick, new EventDelegate(OnClickBack));
            EventDelegate.Set(m_btnKeep.onClick, new EventDelegate(OnClickKeep));
            EventDelegate.Set(m_btnNew.onClick, new EventDelegate(OnClickNew));

            m_background = UITool.FindComponent<UIBackgroundControl>(trans, "OverPanel/Background");
            m_background.SetBackground(UIBackgroundControl.EBackground_Type.COMMON, false);
        }
    }

    protected override void PostOpen()
    {
        base.PostOpen();
        // Clicking the background does the same as the close button.
        m_background.SetOnClick(OnClickBack);
    }

    public void SetData(int selectUnitIdx)
    {
        m_selectUnitIdx = selectUnitIdx;

        UserDataManager.Users_Minion.LabAttribute labAttr = null;
        TableUnitLabAttr.Data tableData = null;

        // Both values come back through ref; only the lab attribute is kept and the table row is
        // dropped.
        GlobalFunction.GetMinionAttributeData(m_selectUnitIdx, ref labAttr, ref tableData);

        m_minion_attr = labAttr;
        Refresh();
    }

    public void SetAction(System.Action onRefresh, System.Action onSetEffect)
    {
        this.onRefresh = onRefresh;
        this.onSetEffect = onSetEffect;
    }

    public override void Refresh()
    {
        base.Refresh();

        m_attrSlot.SelectAttr(m_minion_attr);
        // The new-attribute slot reads NewAttr off the current attribute, so a null current
        // attribute leaves it empty too.
        if (m_minion_attr != null)
        {
            m_attrSlotNew.SelectAttr(m_minion_attr.NewAttr);
        }
        else
        {
            m_attrSlotNew.SelectAttr(null);
        }
    }

    public override void OnClickBack()
    {
        base.OnClickBack();
        Close(true);
    }

    /// <summary>
    /// Keeping the current attribute is done by cancelling the pending change on the server.
    /// </summary>
    void OnClickKeep()
    {
        RequestAttrCancel();
    }

    void OnClickNew()
    {
        RequestAttrApply();
    }
#region Request
    void RequestAttrCancel()
    {
        Dictionary<string, object> post = GlobalFunction.GetBasePackget();
        post.Add("unit_idx", m_selectUnitIdx);
        SingletonBase<RequestHandler>.Instance.Request("/minion/attr/change/cancel", post, OnResponseAttrCancel);
    }

    void RequestAttrApply()
    {
        Dictionary<string, object> post = GlobalFunction.GetBasePackget();
        post.Add("unit_idx", m_selectUnitIdx);
        SingletonBase<RequestHandler>.Instance.Request("/minion/attr/change/apply", post, OnResponseAttrApply);
    }
#endregion
#region Response
    void OnResponseAttrCancel(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            UIUserResouce_Manager.instance.UpdateMoney();
        }

        // The owner's refresh runs and the popup closes even when the request failed, so the owner
        // redraws from whatever user data now holds.
        if (onRefresh != null) { onRefresh(); }
        OnClickBack();
    }

    void OnResponseAttrApply(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            UIUserResouce_Manager.instance.UpdateMoney();
        }

        // Unlike the cancel path, apply also fires the effect callback, which the owner uses to
        // play the rarity effect on its own slot.
        if (onRefresh != null) { onRefresh(); }
        if (onSetEffect != null) { onSetEffect(); }
        
        OnClickBack();
    }
#endregion
}
