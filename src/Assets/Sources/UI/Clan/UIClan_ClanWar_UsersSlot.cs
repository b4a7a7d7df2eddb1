/*
 * Renders one row of the entrant list. Init finds the four labels under Info only once. UpdateUI
 * calls Init itself, so the labels exist on the first update. It then writes the user name and the
 * max stage, retry and wing counts with thousands grouping, so 12345 shows as 12,345 under a
 * comma-grouping culture.
 */
using JalroRio;
using LitJson;

namespace UIClan
{
    /// <summary>
    /// 클랜전 - 참가자 선택 정보 리스트의 슬롯
    /// </summary>
    public class UIClan_ClanWar_UsersSlot : UIListSlotBase<ClanWarUsersData>
    {
        UILabel m_lblUserName;
        UILabel m_lblMaxStage;
        UILabel m_lblRetryCnt;
        UILabel m_lblUseWing;

        override public void Init()
        {
            if (IsInit != true)
            {
                base.Init();
                UnityEngine.Transform tTrans = this.transform;

                m_lblUserName = UITool.FindComponent<UILabel>(tTrans, "Info/lblUserName");
                m_lblMaxStage = UITool.FindComponent<UILabel>(tTrans, "Info/lblMaxStage");
                m_lblRetryCnt = UITool.FindComponent<UILabel>(tTrans, "Info/lblRetryCnt");
                m_lblUseWing = UITool.FindComponent<UILabel>(tTrans, "Info/lblUseWing");
            }
        }

        override protected void UpdateUI()
        {
            Init();

            m_lblUserName.text = Data.user_name;
            m_lblMaxStage.text = Data.max_stage.ToString("#,0");
            m_lblRetryCnt.text = Data.retry_cnt.ToString("#,0");
            m_lblUseWing.text = Data.use_wing.ToString("#,0");
        }
    }
}
