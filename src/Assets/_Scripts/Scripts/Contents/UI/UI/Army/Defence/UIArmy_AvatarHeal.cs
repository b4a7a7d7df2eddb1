/*
 * Restores the HP of one target avatar, either by paying lime or by spending one of three potion
 * types. Activate takes the target UIAvatarInfo from args[0] and deactivates the popup at once if
 * there is none or the user does not own that avatar; otherwise Refresh fills the view. The lime
 * path runs a resource check that may hide the popup while a purchase prompt is shown, and the
 * delegates handed to that check later call Request_AvatarHPRecovery or OnClick_CancelBuyResource.
 * Both heal paths mark the target as recovering, lock the back button, and end in
 * Receive_AvatarHPRecovery, which updates data, notifies the target and calls Refresh. Refresh
 * closes the popup once the lime cost is no longer positive.
 */
using JalroRio;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAvatarHeal : UIBase
{
    private UIBackgroundControl m_bgControl;
    private UICard.UIAvatarInfo m_avatarInfo;
    private UILabel m_lblMessage;
    private UIGrid m_grid;
    /// <summary>
    /// Index 0 is the template slot found in the grid; GetItemSlot clones it for the higher
    /// indices.
    /// </summary>
    private List<PotionSlot> m_lstItems;
    private UIButton m_btnBuy;
    private UICard.UIItemInfo m_price;
    /// <summary>
    /// Set by Activate and cleared by Deactivate; Refresh, the click handlers and the request and
    /// response methods all dereference it, so they rely on Activate having set it.
    /// </summary>
    private UICard.UIAvatarInfo targetAvatarInfo;

    private void Close()
    {
        // A visible popup uses the normal close path. A hidden one, such as after
        // OnClick_NormalHeal hid it for a purchase prompt, is deactivated directly through the
        // manager.
        if (base.gameObject.activeSelf)
        {
            base.Close<UIAvatarHeal>(null);
        }
        else
        {
            SingletonBase<UIManager>.Instance.Deactivate<UIAvatarHeal>();
        }
    }

    private PotionSlot GetItemSlot(int num)
    {
        // Clones slot 0 under the grid until index num exists; for example, with one slot and num
        // 2, two copies are added. The list must already hold the template.
        while (this.m_lstItems.Count <= num)
        {
            GameObject item = NGUITools.AddChild(this.m_grid.gameObject, this.m_lstItems[0].gameObject);
            this.m_lstItems.Add(item.GetComponent<PotionSlot>());
        }
        return this.m_lstItems[num];
    }

    protected override void Init()
    {
        if (!base.IsInit)
        {
            base.Init();
            this.m_bgControl = UITool.FindComponent<UIBackgroundControl>(this, "Background");
            Transform parent = base.transform.FindChild("Anim/Content");
            this.m_avatarInfo = UITool.FindComponent<UICard.UIAvatarInfo>(parent, "Avatar");
            this.m_lblMessage = UITool.FindComponent<UILabel>(parent, "Avatar/lblMessage");
            this.m_grid = UITool.FindComponent<UIGrid>(parent, "Potion/Grid");
            GameObject obj2 = UITool.FindGameObject(this.m_grid, "Slot");
            if (this.m_lstItems == null)
            {
                this.m_lstItems = new List<PotionSlot>();
            }
            // Cleared so the template found in the grid is always at index 0 before any cloning.
            this.m_lstItems.Clear();
            PotionSlot component = obj2.GetComponent<PotionSlot>();
            if (component == null)
            {
                component = obj2.AddComponent<PotionSlot>();
            }
            this.m_lstItems.Add(component);
            // Creates the three potion slots, cloning the template for indices 1 and 2; every slot
            // reports its potion type to OnClick_PotionHeal.
            this.GetItemSlot(0).Init(Global.EDEF_ITEM_TYPE.POTION_0, 0, new Action<Global.EDEF_ITEM_TYPE>(this.OnClick_PotionHeal));
            this.GetItemSlot(1).Init(Global.EDEF_ITEM_TYPE.POTION_1, 0, new Action<Global.EDEF_ITEM_TYPE>(this.OnClick_PotionHeal));
            this.GetItemSlot(2).Init(Global.EDEF_ITEM_TYPE.POTION_2, 0, new Action<Global.EDEF_ITEM_TYPE>(this.OnClick_PotionHeal));
            this.m_btnBuy = UITool.FindComponent<UIButton>(parent, "btnPrice");
            this.m_price = UITool.FindComponent<UICard.UIItemInfo>(this.m_btnBuy);
            EventDelegate.Set(this.m_btnBuy.onClick, new EventDelegate(new EventDelegate.Callback(this.OnClick_NormalHeal)));
        }
    }

    private void SetActive(bool isActivate)
    {
        base.gameObject.SetActive(isActivate);
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        this.m_bgControl.SetBackground(UIBackgroundControl.EBackground_Type.COMMON, false);
        this.targetAvatarInfo = null;
        // Any args[0] that is not a UIAvatarInfo becomes null and leads to deactivation below.
        if (args.Length > 0)
        {
            this.targetAvatarInfo = args[0] as UICard.UIAvatarInfo;
        }
        if (this.targetAvatarInfo == null)
        {
            SingletonBase<UIManager>.Instance.Deactivate<UIAvatarHeal>();
        }
        else if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(this.targetAvatarInfo.UnitIndex) == false)
        {
            SingletonBase<UIManager>.Instance.Deactivate<UIAvatarHeal>();
        }
        else
        {
            this.Refresh();
            base.PlayAnim(true, true);
        }
    }

    internal override void Deactivate()
    {
        base.Deactivate();
        this.targetAvatarInfo = null;
    }

    private void OnClick_CancelBuyResource()
    {
        PopupManager.instance.Close(false);
        this.Refresh();
    }

    private void OnClick_NormalHeal()
    {
        // The lime cost is computed from user data for this unit and is the same value Refresh
        // shows on the price button.
        int limeRecoveryHP = GlobalBase<UserDataManager>.Instance.GetLimeRecoveryHP(this.targetAvatarInfo.UnitIndex);
        // Request_AvatarHPRecovery is bound by method name, so its name and single int parameter
        // must stay in step with this delegate.
        EventDelegate endDelegate = new EventDelegate(this, "Request_AvatarHPRecovery");
        EventDelegate successDelegate = new EventDelegate(new EventDelegate.Callback(this.OnClick_CancelBuyResource));
        // A result of 0 or less means no ruby is needed, and the request goes out at once with
        // cash_yn "N". A positive result hides the popup and leaves the follow-up to the two
        // delegates handed to the check.
        int needRuby = GlobalFunction.CheckUserResource_GoldLime(0, limeRecoveryHP, true, endDelegate, successDelegate);
        if (needRuby <= 0)
        {
            this.Request_AvatarHPRecovery(needRuby);
        }
        else
        {
            this.SetActive(false);
        }
    }

    private void OnClick_PotionHeal(Global.EDEF_ITEM_TYPE item_type)
    {
        // Clicks on potions the user holds none of are ignored; Refresh also disables those
        // buttons.
        if (GlobalBase<UserDataManager>.Instance.users.GetItemCount(item_type) > 0)
        {
            this.Request_AvatarHPRecoveryPotion(item_type);
        }
    }

    public override void OnClickBack()
    {
        if (!base.isDisableBackButton)
        {
            // Locked before closing so repeated presses cannot close twice.
            base.isDisableBackButton = true;
            base.OnClickBack();
            this.Close();
        }
    }

    private void Receive_AvatarHPRecovery(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
            UIUserResouce_Manager.instance.UpdateMoney();
            TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(this.targetAvatarInfo.UnitIndex);
            if (data != null)
            {
                UISystemMessage.ShowText(string.Format(GlobalFunction.GetString(0x9933AB), data.name), new object[0]);
            }
            SingletonBase<GuideManager>.Instance.EndCheck();
        }
        // Runs on failure as well as success, so the target always leaves its recovery state.
        // Refresh then recomputes the cost and closes the popup if no lime is still needed.
        this.targetAvatarInfo.AvatarHPReceveryEnd(jsonData, errorCode);
        this.Refresh();
    }

    private void Refresh()
    {
        int limeRecoveryHP = GlobalBase<UserDataManager>.Instance.GetLimeRecoveryHP(this.targetAvatarInfo.UnitIndex);
        // A cost of 0 or less is taken as fully healed, so the popup closes instead of redrawing.
        if (limeRecoveryHP <= 0)
        {
            this.Close();
        }
        else
        {
            // The popup is shown again in case the purchase path hid it, and the back button that
            // a request locked is unlocked.
            this.SetActive(true);
            base.isDisableBackButton = false;
            this.m_avatarInfo.SetData(this.targetAvatarInfo.UnitIndex, true, 1);
            this.m_lblMessage.text = string.Format(GlobalFunction.GetString(0x9A926C), this.targetAvatarInfo.UnitData.name);
            for (int i = 0; i < this.m_lstItems.Count; i++)
            {
                this.m_lstItems[i].Refresh();
            }
            // The grid is enabled and repositioned so the refreshed slots are laid out again.
            this.m_grid.enabled = true;
            this.m_grid.Reposition();
            this.m_price.SetData_Price(Global.EDEF_ITEM_TYPE.LIME, limeRecoveryHP, true);
        }
    }

    private void Request_AvatarHPRecovery(int needRuby)
    {
        // Closes any open popup, such as the purchase prompt that led here.
        PopupManager.instance.Close(false);
        // If the avatar is no longer owned, no request is sent, recovery is not started and the
        // back button stays as it was.
        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(this.targetAvatarInfo.UnitIndex))
        {
            Dictionary<string, object> basePackget = GlobalFunction.GetBasePackget();
            basePackget.Add("unit_idx", this.targetAvatarInfo.UnitIndex);
            // For example, needRuby 5 sends cash_yn "Y" with need_ruby 5, while needRuby 0 sends
            // "N" with 0.
            basePackget.Add("cash_yn", (needRuby <= 0) ? "N" : "Y");
            basePackget.Add("need_ruby", needRuby);
            this.targetAvatarInfo.AvatarHPRecoveryStart();
            base.isDisableBackButton = true;
            SingletonBase<RequestHandler>.Instance.Request("/avatar/hp/recovery", basePackget, new RequestHandler.OnResponse(this.Receive_AvatarHPRecovery), true);
        }
    }

    private void Request_AvatarHPRecoveryPotion(Global.EDEF_ITEM_TYPE item_type)
    {
        int num;
        // Maps each potion item type to the server's potion index 0 to 2; any other type returns
        // without sending a request.
        switch (item_type)
        {
            case Global.EDEF_ITEM_TYPE.POTION_0:
                num = 0;
                break;

            case Global.EDEF_ITEM_TYPE.POTION_1:
                num = 1;
                break;

            case Global.EDEF_ITEM_TYPE.POTION_2:
                num = 2;
                break;

            default:
                return;
        }
        Dictionary<string, object> basePackget = GlobalFunction.GetBasePackget();
        basePackget.Add("unit_idx", this.targetAvatarInfo.UnitIndex);
        basePackget.Add("potion_type", num);
        this.targetAvatarInfo.AvatarHPRecoveryStart();
        base.isDisableBackButton = true;
        SingletonBase<RequestHandler>.Instance.Request("/avatar/hp/recovery.potion", basePackget, new RequestHandler.OnResponse(this.Receive_AvatarHPRecovery), true);
    }

    /// <summary>
    /// Shows the held count of one potion type and forwards clicks with that type.
    /// </summary>
    private class PotionSlot : MonoBehaviour
    {
        private UIButton m_btnSlot;
        private UICard.UIItemInfo m_itemInfo;
        private Global.EDEF_ITEM_TYPE m_itemType;
        private int m_itemIdx;
        public Action<Global.EDEF_ITEM_TYPE> onClickSlot;

        /// <summary>
        /// Type, index and callback are overwritten on every call, but the button lookup and click
        /// wiring happen only until a button has been found.
        /// </summary>
        public void Init(Global.EDEF_ITEM_TYPE item_type, int item_idx, Action<Global.EDEF_ITEM_TYPE> onclick)
        {
            this.m_itemInfo = base.transform.GetComponent<UICard.UIItemInfo>();
            this.m_itemType = item_type;
            this.m_itemIdx = item_idx;
            this.m_itemInfo.SetData(this.m_itemType, this.m_itemIdx, GlobalBase<UserDataManager>.Instance.users.GetItemCount(this.m_itemType));
            if (this.m_btnSlot == null)
            {
                this.m_btnSlot = UITool.FindComponent<UIButton>(this);
                if (this.m_btnSlot != null)
                {
                    EventDelegate.Set(this.m_btnSlot.onClick, new EventDelegate(new EventDelegate.Callback(this.OnClickSlot)));
                }
            }
            this.onClickSlot = onclick;
        }

        private void OnClickSlot()
        {
            if (this.onClickSlot != null)
            {
                this.onClickSlot(this.m_itemType);
            }
        }

        public void Refresh()
        {
            int itemCount = GlobalBase<UserDataManager>.Instance.users.GetItemCount(this.m_itemType);
            this.m_itemInfo.SetData(this.m_itemType, this.m_itemIdx, itemCount);
            // The button is enabled only while the user holds at least one of this potion.
            UITool.SetButtonEnable(this.m_btnSlot, itemCount > 0, true);
        }
    }
}
