/*
 * Shows a minion's remaining stamina refill time and the ruby price to reset it. Open loads the
 * minion and shows its card and timer only when stamina viewing is enabled and the minion exists.
 * While a refill runs, Update redraws the countdown and price every frame. The reset button checks
 * rubies (with a link to the shop), locks the back button and sends the reset request. The
 * response updates data and money on success, then fires onRefresh and closes whether or not it
 * succeeded.
 */
namespace UIArmy
{
    using JalroRio;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIArmy_PopupMinionStemina : UIObjectBase
    {
        private UIMinionSlot m_slotMinion;
        private UILabel m_lblRestTime;
        private UICard.UIItemInfo m_infoPrice;
        private UserDataManager.Users_Minion users_minion;
        /// <summary>
        /// Caches whether a refill is running; Update redraws only while it is true.
        /// </summary>
        private bool m_refill;
        /// <summary>
        /// Invoked after every reset response, successful or not.
        /// </summary>
        public Action onRefresh;

        /// <summary>
        /// Costs one ruby per started minute: the remaining whole minutes plus one. For example,
        /// 125 s left gives 2 minutes and a price of 3. The price is 0 when no refill runs. This
        /// also rewrites the countdown label.
        /// </summary>
        private int NeedRuby()
        {
            int num = 0;
            if (this.users_minion.IsStemina_Refill)
            {
                // Remaining seconds until Stemina_End_Time on the server clock, truncated to int.
                TimeSpan span = new TimeSpan(0, 0, (int) (this.users_minion.Stemina_End_Time - GlobalBase<TimeManager>.Instance.ServerTime));
                int num2 = Mathf.FloorToInt((float) span.TotalMinutes);
                this.m_lblRestTime.text = string.Format(GlobalFunction.GetString(0x2994D), num2, span.Seconds);
                num = num2 + 1;
            }
            return num;
        }

        public void OnClickReset()
        {
            // Requires Open to have loaded the minion; the back-button lock also blocks a second
            // reset while one is pending.
            if (!this.isDisableBackButton && (this.users_minion != null))
            {
                int num = this.NeedRuby();
                if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, num, UIBackgroundControl.EBackground_Type.COMMON))
                {
                    this.isDisableBackButton = true;
                    this.Request_SteminaReset(this.users_minion.Unit_IDX);
                }
            }
        }

        public override void OnClickBack()
        {
            if (!this.isDisableBackButton)
            {
                this.isDisableBackButton = true;
                base.OnClickBack();
                base.Close(true);
            }
        }

        public void Open(int unit_idx)
        {
            if (GlobalFunction.IsViewStemina())
            {
                this.users_minion = GlobalBase<UserDataManager>.Instance.GetMinion(unit_idx);
                if (this.users_minion != null)
                {
                    base.Open(true);
                    this.m_slotMinion.SetData(unit_idx, true, this.users_minion.Unit_Level, 0);
                    this.SetRemainTime();
                    // Unlocked here because an earlier back press or reset leaves it locked.
                    this.isDisableBackButton = false;
                }
            }
        }

        private void OnResponse_SteminaReset(LitJson.JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
            {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();
                UISystemMessage.ShowText(GlobalFunction.GetString(0x2994E), new object[] { this.m_slotMinion.UnitData.name });
            }
            if (this.onRefresh != null)
            {
                this.onRefresh();
            }
            base.Close(true);
        }

        /// <summary>
        /// Reuses a popup already among the parent's direct children. Otherwise it instantiates
        /// "Army/Popup_MinionStemina" under the parent with an identity local transform. A null
        /// parent returns null.
        /// </summary>
        public static UIArmy_PopupMinionStemina LoadPrefab(Transform parent)
        {
            if (parent == null)
            {
                return null;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.GetComponent<UIArmy_PopupMinionStemina>() != null)
                {
                    return child.GetComponent<UIArmy_PopupMinionStemina>();
                }
            }
            UIArmy_PopupMinionStemina component = null;
            if (component != null)
            {
                return component;
            }
            GameObject objectA = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Army/Popup_MinionStemina");
            objectA.transform.parent = parent;
            objectA.transform.localPosition = Vector3.zero;
            objectA.transform.localRotation = Quaternion.identity;
            objectA.transform.localScale = Vector3.one;
            return objectA.GetComponent<UIArmy_PopupMinionStemina>();
        }

        protected override void Init()
        {
            if (!base.IsInit)
            {
                base.Init();
                this.m_slotMinion = UITool.FindComponent<UIMinionSlot>(this, "Anim/Content/Card");
                this.m_lblRestTime = UITool.FindComponent<UILabel>(this, "Anim/Content/lblRestTime");
                this.m_infoPrice = UITool.FindComponent<UICard.UIItemInfo>(this, "Anim/Buttons/btnPrice/Price");
                this.m_slotMinion.Init();
            }
        }

        public void Update()
        {
            if (this.m_refill)
            {
                this.SetRemainTime();
            }
        }

        private void SetRemainTime()
        {
            // Re-read on every call, so Update stops redrawing once the minion reports no refill.
            this.m_refill = this.users_minion.IsStemina_Refill;
            if (this.m_refill)
            {
                TimeSpan span = new TimeSpan(0, 0, (int) (this.users_minion.Stemina_End_Time - GlobalBase<TimeManager>.Instance.ServerTime));
                int num = Mathf.FloorToInt((float) span.TotalMinutes);
                this.m_lblRestTime.text = string.Format(GlobalFunction.GetString(0x2994D), num, span.Seconds);
                this.m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, this.NeedRuby(), true);
            }
            else
            {
                // With no refill, the label shows the name-formatted message and the price is 0
                // with the false flag.
                this.m_lblRestTime.text = string.Format(GlobalFunction.GetString(0x2994E), this.m_slotMinion.UnitData.name);
                this.m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.RUBY, 0, false);
            }
        }

        private void Request_SteminaReset(int unit_idx)
        {
            Dictionary<string, object> basePackget = GlobalFunction.GetBasePackget();
            basePackget.Add("unit_idx", unit_idx);
            SingletonBase<RequestHandler>.Instance.Request("/minion/stamina/reset", basePackget, new RequestHandler.OnResponse(this.OnResponse_SteminaReset), true);
        }
    }
}
