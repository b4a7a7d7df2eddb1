/*
 * Lists attack avatars, asks the user to confirm a pick, and sends the change to the server. Init
 * wires the list's slot click to a confirmation popup, and the popup's OK runs OnPopup_AvatarUse,
 * which posts the change request. A successful response updates user data, refreshes the lobby's
 * avatar info and fires onAvatarChange. HP-recovery notices from the list are relayed through
 * onAvatarHPRecovery. Deactivate closes and releases the list. If the screen was active, it also
 * plays the closing animation and waits for the list to stop reloading before finishing the base
 * deactivation.
 */
using JalroRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UIArmy;
using UnityEngine;

public class UIArmy_Avatar : UIBase
{
    private UIArmy.UIArmy_AttackAvatarList m_avatarList;
    /// <summary>
    /// Fired only after a successful change response, once user data and the lobby avatar info have
    /// been updated.
    /// </summary>
    public Action onAvatarChange;
    /// <summary>
    /// Raised through AvatarHPRecovery, which Init sets as the list's own onAvatarHPRecovery
    /// callback.
    /// </summary>
    public Action onAvatarHPRecovery;

    public void AvatarHPRecovery()
    {
        if (this.onAvatarHPRecovery != null)
        {
            this.onAvatarHPRecovery();
        }
    }

    protected override void CloseAction()
    {
        this.m_avatarList.Close(true);
    }

    internal override void Deactivate()
    {
        if (this.m_avatarList != null)
        {
            this.m_avatarList.Close(true);
            this.m_avatarList.Release();
        }
        if (base.IsActivate)
        {
            base.PlayAnim(false, false);
            // The base deactivation runs from the coroutine's callback, so it happens only after
            // the list reports it is no longer reloading; the bool passed in is ignored.
            base.StartCoroutine(this.Check_UnitPooling(delegate (bool isResult) {
                base.Deactivate();
            }));
        }
        else
        {
            base.Deactivate();
        }
    }

    /// <summary>
    /// Polls every half second while the list is reloading, then hands the callback the Reloading
    /// value read after the loop.
    /// </summary>
    private IEnumerator Check_UnitPooling(Action<bool> isReload)
    {
        while (this.m_avatarList.Reloading)
        {
            yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        }
        if (isReload != null)
        {
            isReload(this.m_avatarList.Reloading);
        }
    }

    protected override void Init()
    {
        // The IsInit guard makes the lookup under Anim/Content and the callback wiring run once
        // per instance.
        if (!base.IsInit)
        {
            base.Init();
            if (this.m_avatarList == null)
            {
                this.m_avatarList = UITool.FindComponent<UIArmy.UIArmy_AttackAvatarList>(base.transform.FindChild("Anim/Content"));
            }
            this.m_avatarList.onClickSlot = new Action<int>(this.OnAvatarList_SelectAvatar);
            this.m_avatarList.onAvatarHPRecovery = new Action(this.AvatarHPRecovery);
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        this.m_avatarList.Open(true);
        base.PlayAnim(true, true);
    }

    private void OnAvatarList_SelectAvatar(int unitIndex)
    {
        // The popup calls OnPopup_AvatarUse by method name, so that name and its single int
        // parameter must match this delegate; parameter 0 carries the chosen unit index.
        EventDelegate content = new EventDelegate(this, "OnPopup_AvatarUse");
        content.parameters[0] = new EventDelegate.Parameter(unitIndex);
        TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIndex);
        // The unit's table name is formatted into the confirmation text, and the unit index is
        // passed so the popup can show that avatar.
        PopupManager.instance.AddAvatarPopup(GlobalFunction.GetString(0x989683), string.Format(GlobalFunction.GetString(0x9933A9), data.name), unitIndex, PopupManager.POPUPTYPE.OK_CANCEL, content, null, true, UIBackgroundControl.EBackground_Type.COMMON);
    }

    private void OnPopup_AvatarUse(int unitIndex)
    {
        // The confirmation popup is closed before the request goes out.
        PopupManager.instance.Close(false);
        this.RequestAvatarChange(unitIndex);
    }

    private void OnResponseAvatarChange(LitJson.JsonData jsonData, int errorCode)
    {
        // On failure nothing here changes: no data update, no lobby refresh and no onAvatarChange.
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            UILobby item = SingletonBase<UIManager>.Instance.Get<UILobby>();
            if (item != null)
            {
                item.UpdateAvatarInfo();
            }
            if (this.onAvatarChange != null)
            {
                this.onAvatarChange();
            }
        }
    }

    public override void OnClickBack()
    {
        if (!base.isDisableBackButton)
        {
            base.OnClickBack();
            // Locked after the first press so later back presses do nothing while the screen
            // closes.
            base.isDisableBackButton = true;
            base.Close<UIArmy_Avatar>(null);
        }
    }

    private void RequestAvatarChange(int unitIdx)
    {
        // The request carries the user index, session token and chosen unit;
        // OnResponseAvatarChange handles the reply.
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        requestData.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        requestData.Add("unit_idx", unitIdx);
        SingletonBase<RequestHandler>.Instance.Request("/avatar/change", requestData, new RequestHandler.OnResponse(this.OnResponseAvatarChange), true);
    }
}
