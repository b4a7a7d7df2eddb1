/*
 * Random-fusion panel: the player registers minion entries up to the number of victim slots, and
 * once two or more are registered their summed slot points pick a fusion table row that sets the
 * gold price and the per-rarity result percentages. Registration is driven from outside through
 * AddRegist, RemoveRegist and GetRegistCount; these raise onChangeData rather than redrawing.
 * Compose sends the registered list to the server and plays a timed reward effect, while the
 * mileage markers let the player spend accumulated RC points on bonus rewards.
 * GlobalFunction.RegComposeRandom holds the rarity of the last added minion, or -1 when the list
 * is cleared.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using JalroRio;

using UIArmy.RandomFusion;
using LitJson;
using AppDefine;

namespace UIArmy
{
    public class UIArmy_UnitComposeRandom : UIArmy_MainBase
    {
        /// <summary>
        /// Raised after registration changes from AddRegist, RemoveRegist and the reset paths; this
        /// class does not call Refresh on those changes itself.
        /// </summary>
        public Action onChangeData;
        private UISlider m_slProgress;
        private UILabel m_lblSlotPoint;
        /// <summary>
        /// Mileage markers on the RC point gauge; element i shows fail-table row i + 1.
        /// </summary>
        private UISlider[] m_slSlots;
        /// <summary>
        /// Indexed by rarity: element i shows the percentage for the rarity enum value cast from i.
        /// </summary>
        private UIArmy_UnitComposeRandom_ResultPercent[] m_resultSlot;

        private UIMinionSlot[] m_victimSlot;
        private UIButton m_btnCompose;
        private UICard.UIItemInfo m_infoPrice;
        private UIButton m_btnReset;
        private ResourceAttacher m_effect;
        private GameObject m_objBlock;

        /// <summary>
        /// Unit indices in victim-slot order. Entries may repeat, and AddRegist keeps the count at
        /// or below the victim slot count.
        /// </summary>
        private List<int> m_lstRegist;
        
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                if(m_lstRegist == null)
                {
                    m_lstRegist = new List<int>(3);
                }
                m_lstRegist.Clear();

                // -1 marks that no minion is registered.
                GlobalFunction.RegComposeRandom = -1;

                m_slProgress = UITool.FindComponent<UISlider>(m_hideGroup, "Content/Guage/Current");
                m_lblSlotPoint = UITool.FindComponent<UILabel>(m_hideGroup, "Content/Guage/Current/lblValue");
                m_slSlots = UITool.GetComponentsInChildren<UISlider>(m_hideGroup.transform, "Content/Guage/Values", false);
                if (m_slSlots != null)
                {
                    for (int i = 0; i < m_slSlots.Length; i++)
                    {
                        UIButton btn = UITool.FindComponent<UIButton>(m_slSlots[i]);

                        // The marker index is bound as the delegate parameter so one handler
                        // serves every marker.
                        EventDelegate evt = new EventDelegate(this, "OnClickSlotPoint");
                        evt.parameters[0] = new EventDelegate.Parameter(i);
                        EventDelegate.Set(btn.onClick, evt);
                    }
                }

                m_resultSlot = UITool.GetComponentsInChildren<UIArmy_UnitComposeRandom_ResultPercent>(m_hideGroup.transform, "Content/ResultPercent", false);

                // Victim buttons unregister by slot position, not by unit index.
                m_victimSlot = UITool.GetComponentsInChildren<UIMinionSlot>(m_hideGroup.transform.FindChild("Content/Victim"), false);
                if(m_victimSlot != null)
                {
                    for(int i = 0; i < m_victimSlot.Length; i++)
                    {
                        UIButton btn = UITool.FindComponent<UIButton>(m_victimSlot[i]);

                        EventDelegate evt = new EventDelegate(this, "OnClickUnRegist");
                        evt.parameters[0] = new EventDelegate.Parameter(i);
                        EventDelegate.Set(btn.onClick, evt);
                    }
                }

                m_btnCompose = UITool.FindComponent<UIButton>(m_hideGroup, "Content/Buttons/btnCompose");
                m_infoPrice = UITool.FindComponent<UICard.UIItemInfo>(m_btnCompose, "Price");

                m_btnReset = UITool.FindComponent<UIButton>(m_hideGroup, "Content/Buttons/btnReset");

                m_effect = UITool.FindComponent<ResourceAttacher>(m_hideGroup, "Effect");
                m_effect.targetActivate = false;

                m_objBlock = UITool.FindGameObject(m_hideGroup, "Block");


                EventDelegate.Set(m_btnCompose.onClick, new EventDelegate(OnClickCompose));
                EventDelegate.Set(m_btnReset.onClick, new EventDelegate(OnClickReset));
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            // Result badges are reset to hidden before Reset redraws, so their show animations
            // start from the hidden state.
            for(int i = 0; i < m_resultSlot.Length; i++) { m_resultSlot[i].Open(); }
            Reset();
            m_effect.SetActive(false);
            m_objBlock.SetActive(false);
        }
#region Function public
        public void Reset()
        {
            m_lstRegist.Clear();
            Refresh();
            GlobalFunction.RegComposeRandom = -1;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Current RC points against the table's maximum drive both the gauge fill and the
            // state of every marker.
            int current = GlobalBase<UserDataManager>.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.RC_POINT);
            int max = SingletonBase<TableManager>.Instance.Get<TableUnitComposeRandomFail>().GetMaxSlotPoint();

            UITool.SetValue(m_slProgress, current, max);
            m_lblSlotPoint.text = string.Format(GlobalFunction.GetString(10080024), current, max);


            for (int i = 0; i < m_slSlots.Length; i++)
            {
                TableUnitComposeRandomFail.Data data = SingletonBase<TableManager>.Instance.Get<TableUnitComposeRandomFail>().GetData(i + 1);

                UILabel lblValue = UITool.FindComponent<UILabel>(m_slSlots[i], "lblValue");
                GameObject objActivate = UITool.FindGameObject(m_slSlots[i], "Activate");
                GameObject objDeactivate = UITool.FindGameObject(m_slSlots[i], "Deactivate");

                // For example, with 1,200 points a marker needing 1,000 is enabled and shows
                // Activate, while one needing 1,500 stays disabled and shows Deactivate.
                bool canExec = current >= data.NeedSlotPoint;
                UITool.SetButtonEnable(m_slSlots[i].GetComponent<UIButton>(), canExec, true);
                if(objActivate != null) { objActivate.SetActive(canExec); }
                if(objDeactivate != null) { objDeactivate.SetActive(!canExec); }
                

                UITool.SetValue(m_slSlots[i], data.NeedSlotPoint, max);
                lblValue.text = data.NeedSlotPoint.ToString("#,0");
            }


            for(int i = 0; i < m_victimSlot.Length; i++)
            {
                TableUnit.Data data = null;
                // Slots past the registered count, or whose unit has no table row, show the
                // default empty look.
                if(i < m_lstRegist.Count)
                {
                    data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(m_lstRegist[i]);
                }

                if(data != null)
                {
                    m_victimSlot[i].SetData(data, true, 1);
                }
                else
                {
                    m_victimSlot[i].SetDefault();
                }

            }


            TableUnitComposeRandom.Data resultData = GetCurrentData();

            // Fewer than two registered minions, or a point total with no table row, leaves
            // compose disabled, every percentage at zero (which hides the badges) and the price at
            // zero gold.
            if(resultData == null)
            {
                UITool.SetButtonEnable(m_btnCompose, false, true);
                for(int i = 0; i < m_resultSlot.Length; i++)
                {
                    m_resultSlot[i].SetValue(0);
                }
                m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, 0, false);
            }
            else
            {
                UITool.SetButtonEnable(m_btnCompose, true, true);

                for (int i = 0; i < m_resultSlot.Length; i++)
                {
                    // The loop index is cast to the rarity enum, so the badge order has to match
                    // that enum's order.
                    m_resultSlot[i].SetValue(resultData.GetRewardPercent((Global.DEF_UNIT_RARITY_TYPE)i));
                }
                m_infoPrice.SetData_Price(Global.EDEF_ITEM_TYPE.GOLD, resultData.NeedGold, true);
            }
        }
#endregion
#region Function Regist
        private TableUnitComposeRandom.Data GetCurrentData()
        {
            TableUnitComposeRandom.Data resultData = null;

            // Units without a table row add nothing to the sum.
            int slotPoint = 0;
            for(int i = 0; i < m_lstRegist.Count; i++)
            {
                TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(m_lstRegist[i]);
                if (data != null)
                {
                    slotPoint += data.slot_point;
                }

            }
            // Two is the minimum for a fusion. The row is looked up by the summed slot points,
            // e.g. minions worth 3 and 5 look up 8.
            if(m_lstRegist.Count >= 2)
            {
                resultData = SingletonBase<TableManager>.Instance.Get<TableUnitComposeRandom>().GetData(slotPoint);
            }
            return resultData;
        }

        public void AddRegist(int unitIdx)
        {
            // Ignored once every victim slot is filled. The unit index needs a row in the unit
            // table, since its rarity is read without a null check.
            if(m_lstRegist.Count < m_victimSlot.Length)
            {
                // Overwritten on each add, so it holds the rarity of the most recently added
                // minion.
                GlobalFunction.RegComposeRandom = (sbyte)SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIdx).rarity;
                m_lstRegist.Add(unitIdx);
                OnChangeData();
            }
        }

        public void RemoveRegist(int slotNum)
        {
            // Later entries shift down one slot, e.g. removing slot 0 from [7, 9, 4] leaves [9,
            // 4].
            if(m_lstRegist.Count > slotNum)
            {
                m_lstRegist.RemoveAt(slotNum);
                OnChangeData();
            }

            // Emptying the list also resets the stored rarity to -1.
            if (m_lstRegist.Count == 0)
            {
                GlobalFunction.RegComposeRandom = -1;
                OnChangeData();
            }
        }

        /// <summary>
        /// Counts repeats, e.g. 2 for unit 7 in [7, 9, 7].
        /// </summary>
        public int GetRegistCount(int unitIdx)
        {
            int count = 0;
            for(int i = 0; i < m_lstRegist.Count; i++)
            {
                if(m_lstRegist[i] == unitIdx)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
#region On click
        void OnClickUnRegist(int slotNum)
        {
            RemoveRegist(slotNum);
        }

        void OnClickCompose()
        {
            // The row is recomputed here rather than taken from the button state; if none exists,
            // the button is disabled again.
            TableUnitComposeRandom.Data data = GetCurrentData();
            if (data != null)
            {
                // Only a zero result from the gold check lets the request go out.
                int check = GlobalFunction.CheckUserResource_GoldLime(data.NeedGold, 0);
                if (check == 0)
                {
                    RequestMinionComposeRandom();
                }
            }
            else
            {
                UITool.SetButtonEnable(m_btnCompose, false, true);
            }
        }

        void OnClickReset()
        {
            GlobalFunction.RegComposeRandom = -1;
            m_lstRegist.Clear();
            OnChangeData();
        }

        void OnClickSlotPoint(int slotNum)
        {
            int currSlotPoint = GlobalBase<UserDataManager>.Instance.users.GetItemCount(Global.EDEF_ITEM_TYPE.RC_POINT);

            TableUnitComposeRandomFail.Data data = SingletonBase<TableManager>.Instance.Get<TableUnitComposeRandomFail>().GetData(slotNum + 1);
            // Clicks on a marker the player cannot afford do nothing. Otherwise a confirm popup
            // names the cost and the reward text keyed by the padded Idx (Idx 3 gives
            // RF_MILEAGE_03), and OK sends the bonus request with that Idx.
            if(currSlotPoint >= data.NeedSlotPoint)
            {
                EventDelegate evt = new EventDelegate(this, "OnRequestMinionComposeRandomBonus");
                evt.parameters[0] = new EventDelegate.Parameter(data.Idx);
                PopupManager.instance.AddPopup(GlobalFunction.GetString(10040148),
                    string.Format(GlobalFunction.GetString(10040147),
                    data.NeedSlotPoint.ToString("#,0"), GlobalFunction.GetConstDesc(string.Format("RF_MILEAGE_{0}", data.Idx.ToString("00")))),
                    PopupManager.POPUPTYPE.OK_CANCEL,
                    evt,
                    null);
            }
        }

#endregion
#region Send & Receive Request
        void RequestMinionComposeRandom()
        {
            // The whole list, repeats included, is sent in slot order.
            int[] arrayRefistUnitIdx = m_lstRegist.ToArray();
            Dictionary<string, object> dicPost = GlobalFunction.GetBasePackget();
            dicPost.Add("minions", arrayRefistUnitIdx);
            SingletonBase<RequestHandler>.Instance.Request("/minion/compose/random", dicPost, OnResponseMinionComposeRandom);
        }

        void OnResponseMinionComposeRandom(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();

                List<ItemData> boxData = new List<ItemData>();

                // The reward is read from the response's reward field into a single item.
                boxData.Add(new ItemData(jsonData, "reward"));

                StartCoroutine(Coroutine_Effect(boxData));
                
            }
            else
            {
                // On failure the registration is cleared straight away; on success that happens
                // when the effect coroutine ends.
                OnClickReset();
            }

            // Reset on both paths, ahead of the coroutine's own reset.
            GlobalFunction.RegComposeRandom = -1;
        }

        /// <summary>
        /// The effect and block objects stay on for 2.8 seconds, the same duration passed to the
        /// recruit screen. Afterwards they are hidden and the registration is cleared.
        /// </summary>
        IEnumerator Coroutine_Effect(List<ItemData> boxData)
        {
            m_effect.SetActive(true);
            m_objBlock.SetActive(true);

            if (boxData.Count > 0)
            {
                SingletonBase<UIManager>.Instance.Activate<UIMinionRecruit>(new object[] { boxData, false, 2.8f });
            }

            yield return YieldInsturctionCache.WaitForSeconds(2.8f);

            m_effect.SetActive(false);
            m_objBlock.SetActive(false);
            OnClickReset();
        }

        void OnRequestMinionComposeRandomBonus(int bonus_idx)
        {
            // Closes the confirm popup before sending.
            PopupManager.instance.Close(false);

            Dictionary<string, object> post = GlobalFunction.GetBasePackget();
            post.Add("bonus_idx", bonus_idx);
            SingletonBase<RequestHandler>.Instance.Request("/minion/compose/random_bonus", post, ResponseMinionComposeRandomBonus);
        }

        void ResponseMinionComposeRandomBonus(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                int unit_idx = 0;
                // Holds the minion's EXP before the update and then the gain after it, e.g. 120
                // before and 150 after gives 30.
                int before_exp = 0;

                // Without users_minion in the response nothing is applied to user data here, and
                // only the reset below runs.
                if (jsonData.Keys.Contains("users_minion"))
                {
                    ConvertJson.To(jsonData["users_minion"], "unit_idx", ref unit_idx);
                    UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(unit_idx);
                    if(minion != null) { before_exp = minion.Unit_EXP; }

                    GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                    UIUserResouce_Manager.instance.UpdateMoney();


                    minion = GlobalBase<UserDataManager>.Instance.GetMinion(unit_idx);
                    if (minion != null) { before_exp = minion.Unit_EXP - before_exp; }

                    // Only a positive gain opens the recruit screen, showing the minion with the
                    // gained EXP as its amount.
                    if (before_exp > 0)
                    {
                        List<ItemData> boxData = new List<ItemData>();

                        boxData.Add(new ItemData(Global.EDEF_ITEM_TYPE.MINION, unit_idx, before_exp));
                        if (boxData.Count > 0) { SingletonBase<UIManager>.Instance.Activate<UIMinionRecruit>(new object[] { boxData, false }); }
                    }
                }
            }

            // Registration is cleared whether or not the bonus request succeeded.
            OnClickReset();
        }
        #endregion
#region Callback
        void OnChangeData()
        {
            if(onChangeData != null) { onChangeData(); }
        }
        #endregion
    }
}
