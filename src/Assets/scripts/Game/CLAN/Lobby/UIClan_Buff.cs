/*
 * Builds and runs the clan buff page. On first init it clones the grid's one template slot until
 * there are four, binds each slot to a buff type by its position, and routes each slot's exercise
 * click back here. Opening the page redraws every slot. An exercise click checks the ruby cost and
 * asks ClanManager to enable that buff. On success it shows a message, emits one socket event per
 * buff entry in the response, and redraws the slots.
 */
using UnityEngine;
using Clan;
using JalroRio;
using Global;
using UIClan.MainLobby;
using System.Collections.Generic;

namespace UIClan
{
    public class UIClan_Buff : UIClanBase
    {
        //===================================================================================
        // 멤버변수
        //===================================================================================
        UIGrid m_grid;
        List<UIClan_MainLobby_BuffSlot> m_buffSlot;

        //===================================================================================
        // 기본 동작관련 함수
        //===================================================================================
        protected override void Init()
        {
            // The guard keeps slot creation to the first Init, so the template is not added to the
            // list again and no extra clones are made.
            if (IsInit.Equals(false))
            {
                base.Init();

                m_pageType = ECLAN_PAGE.BUFF;

                var nTran = transform.FindChild("Anim/Content");
                
                if(m_buffSlot == null)
                {
                    m_buffSlot = new List<UIClan_MainLobby_BuffSlot>(4);
                }

                m_grid = UITool.FindComponent<UIGrid>(nTran.FindChild("GridSlot"));

                // The grid's existing "Slot" child becomes slot 0 and also serves as the clone
                // template.
                UIClan_MainLobby_BuffSlot slot = UITool.FindComponent<UIClan_MainLobby_BuffSlot>(m_grid.transform.FindChild("Slot"));

                m_buffSlot.Add(slot);

                // Slot 0 is already in the list, so clones are made only for indices 1 to 3. For
                // example, at i = 1 the Count is 1, so one clone is added and Count becomes 2.
                for(int i = 0; i < 4; ++i)
                {
                    if(m_buffSlot.Count <= i)
                    {
                        GameObject new_slot = NGUITools.AddChild(m_grid.gameObject, slot.gameObject);
                        m_buffSlot.Add(new_slot.GetComponent<UIClan_MainLobby_BuffSlot>());
                    }

                    // Slot i gets the buff type whose enum value is i, so the first four values
                    // map in order to grid positions.
                    m_buffSlot[i].SetData((ECLAN_BUFF_TYPE)i);
                    m_buffSlot[i].OnDelClickExercise = OnClickExercise;
                }


                // Reposition lays out the clones that were just added under the grid.
                m_grid.enabled = true;
                m_grid.Reposition();
            }
        }

        public override void SetData(params object[] args)
        {
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // Slots are redrawn before the page shows so they reflect the current buff state.
            Refresh();
        }

        protected override void PostOpen()
        {
            base.PostOpen();

            EndPageLoad();
        }

        public override void Refresh()
        {
            base.Refresh();

            for (int i = 0; i < m_buffSlot.Count; ++i)
            {
                m_buffSlot[i].UpdateUI();
            }
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            ClosePopup(PageType);
            RefreshPage();
        }

        void OnClickExercise(Global.ECLAN_BUFF_TYPE buff_type)
        {
            // The ruby cost comes from ClanFunction.GetClanBuffBuyRuby. When the check returns
            // false, no enable request is sent.
            if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.RUBY, Clan.ClanFunction.GetClanBuffBuyRuby()).Equals(false))
            {
                return;
            }

            GlobalBase<ClanManager>.Instance.RequestClanBuffEnable((int)buff_type, OnResponseClanBuffEnable);
        }

        void OnResponseClanBuffEnable(LitJson.JsonData jsonData, int errorCode)
        {
            if(GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                UISystemMessage.ShowText(GlobalFunction.GetString(10050177));
                // 활성 요청 패킷
                LitJson.JsonWriter writer = new LitJson.JsonWriter();
                if(jsonData.Keys.Contains("clan"))
                {
                    if(jsonData["clan"].Keys.Contains("buff"))
                    {
                        LitJson.JsonData buff_event_json = jsonData["clan"]["buff"];
                        // Each buff entry is written as its own {"idx":n} object and sent as a
                        // separate event, and Reset empties the writer so the next object starts
                        // fresh. For example, entries with idx 3 and 5 produce two sends:
                        // {"idx":3}, then {"idx":5}.
                        for(int i = 0; i < buff_event_json.Count; ++i)
                        {
                            writer.WriteObjectStart();
                            writer.WritePropertyName("idx");
                            writer.Write((int)buff_event_json[i]["idx"]);
                            writer.WriteObjectEnd();
                            SocketIOManager.Instance.Send(Global.SOCKETIO_EVENT.C2S_CLAN_BUFF_EN, writer.ToString());
                            writer.Reset();
                        }
                    }
                }
            }
            // This runs after failures too, so the slots are redrawn whatever the result.
            Refresh();
        }
    }
}
