/*
 * Assigns an avatar to the defence building selected in the lobby. Activate reads the lobby's
 * selectedUsersBldgIdx and closes at once when it is -99; otherwise it hands the index to the list
 * and opens it. A slot pick that the tutorial allows sends the building-avatar set request. A
 * successful response sets changedAvatar and closes the screen. Because changedAvatar is set,
 * deactivation then runs the passive-skill effect coroutine before the base deactivation, and
 * CloseAction shows a system message for each non-unit passive condition.
 */
using JalroRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UIArmy;
using UnityEngine;

public class UIArmy_DefenceAvatar : UIBase
{
    private UIArmy.UIArmy_DefenceAvatarList m_avatarList;
    /// <summary>
    /// Set only by a successful set response and reset on each Activate, so effects and messages
    /// reflect only changes made while the screen was open.
    /// </summary>
    private bool changedAvatar;

    protected override void CloseAction()
    {
        base.CloseAction();
        if (this.changedAvatar)
        {
            // Defence passive conditions are gathered from DefenceManager; a null list skips every
            // message.
            List<SkillConditionBase.ConditionData> list = GlobalBase<DefenceManager>.Instance.Add_AllDefencePassiveSkill_MainLobby();
            if (list != null)
            {
                string str2 = string.Empty;
                bool flag = false;
                for (int i = 0; i < list.Count; i++)
                {
                    str2 = string.Empty;
                    // UNIT-targeted conditions are skipped: they show no message and do not count
                    // toward flag.
                    if (list[i].targetType == Global.SKillCondition_TargetType.UNIT)
                    {
                        continue;
                    }
                    // Attack, HP, attack-speed and attack-distance buffs, including their clan
                    // variants, each map to one message string.
                    switch (list[i].conditionType)
                    {
                        case Global.SkillCondition_BuffType.ATTACK:
                        case Global.SkillCondition_BuffType.ATTACK_PCT:
                        case Global.SkillCondition_BuffType.CLAN_ATK:
                            str2 = GlobalFunction.GetString(0x993462);
                            break;

                        case Global.SkillCondition_BuffType.HP:
                        case Global.SkillCondition_BuffType.HP_PCT:
                        case Global.SkillCondition_BuffType.CLAN_HP:
                            str2 = GlobalFunction.GetString(0x993463);
                            break;

                        case Global.SkillCondition_BuffType.ATTACK_SPEED_PCT:
                        case Global.SkillCondition_BuffType.CLAN_AS:
                            str2 = GlobalFunction.GetString(0x993464);
                            break;

                        case Global.SkillCondition_BuffType.ATTACK_DISTANCE_PCT:
                            str2 = GlobalFunction.GetString(0x993465);
                            break;
                    }
                    flag = true;
                    UISystemMessage.ShowText(str2, new object[0]);
                }
                // A fallback message is shown when no non-unit condition was found, including when
                // the list is empty.
                if (!flag)
                {
                    str2 = GlobalFunction.GetString(0x993466);
                    UISystemMessage.ShowText(str2, new object[0]);
                }
            }
        }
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
            // base.Deactivate is passed as the callback, so the final deactivation waits for the
            // effect coroutine to finish.
            base.StartCoroutine(this.RunEffect(new Action(base.Deactivate)));
        }
        else
        {
            base.Deactivate();
        }
    }

    protected override void Init()
    {
        if (!base.IsInit)
        {
            base.Init();
            if (this.m_avatarList == null)
            {
                this.m_avatarList = UITool.FindComponent<UIArmy.UIArmy_DefenceAvatarList>(base.transform.FindChild("Anim/Content"));
            }
            this.m_avatarList.onClickSlot = new Action<int>(this.OnAvatarList_SelectAvatar);
        }
    }

    internal override void Activate(params object[] args)
    {
        UILobby item = SingletonBase<UIManager>.Instance.Get<UILobby>();
        // When the lobby's selected building index is -99, the screen closes without activating
        // the list.
        if (item.selectedUsersBldgIdx.Equals(-99))
        {
            base.Close<UIArmy_DefenceAvatar>(null);
        }
        else
        {
            // Reset before the base activation so an earlier change does not carry into this
            // session.
            this.changedAvatar = false;
            base.Activate(args);
            this.m_avatarList.SetBLDG(item.selectedUsersBldgIdx);
            this.m_avatarList.Open(true);
            base.PlayAnim(true, true);
        }
    }

    private IEnumerator RunEffect(Action callback)
    {
        if (this.changedAvatar)
        {
            List<SkillConditionBase.ConditionData> passiveDatas = GlobalBase<DefenceManager>.Instance.Add_AllDefencePassiveSkill_MainLobby();
            // Yields on the ObjectManager effect coroutine, so the callback runs only after the
            // effect completes.
            yield return base.StartCoroutine(SingletonBase<ObjectManager>.Instance.RunDefeceAvatarEffect(passiveDatas));
        }
        if (callback != null)
        {
            callback();
        }
    }

    private void OnAvatarList_SelectAvatar(int unitIndex)
    {
        // The request is sent only if the tutorial manager allows this button click.
        if (UITutorialManager.ClickUIButton())
        {
            this.Request_BLDGAvatarSet(unitIndex);
        }
    }

    private void OnPopup_AvatarUse(int unitIndex)
    {
        PopupManager.instance.Close(false);
        this.Request_BLDGAvatarSet(unitIndex);
    }

    private void OnResponse_BLDGAvatarSet(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            // Set before OnClickBack so the closing path already sees the change.
            this.changedAvatar = true;
            this.OnClickBack();
            if (GlobalFunction.IsTutorial)
            {
                UITutorialManager.SetDefenceAvatar();
            }
            else
            {
                SingletonBase<GuideManager>.Instance.EndCheck();
            }
        }
    }

    public override void OnClickBack()
    {
        if (!base.isDisableBackButton)
        {
            base.OnClickBack();
            base.isDisableBackButton = true;
            base.Close<UIArmy_DefenceAvatar>(null);
        }
    }

    private void Request_BLDGAvatarSet(int unitIdx)
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        requestData.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        requestData.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        // The building index is the one given to the list in Activate.
        requestData.Add("users_bldg_idx", this.m_avatarList.GetBLDG());
        requestData.Add("avatar_idx", unitIdx);
        SingletonBase<RequestHandler>.Instance.Request("/bldg/avatar/set", requestData, new RequestHandler.OnResponse(this.OnResponse_BLDGAvatarSet), true);
    }

    /// <summary>
    /// Returns the slot object at index, or null if the list has not been found yet.
    /// </summary>
    public GameObject GetSlot(int index)
    {
        if (this.m_avatarList != null)
        {
            return this.m_avatarList.GetSlotObject(index);
        }
        return null;
    }
}
