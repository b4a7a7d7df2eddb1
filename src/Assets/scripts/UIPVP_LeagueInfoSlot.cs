/*
 * One row of the league info list. It shows a league's icon, name, minimum rank points, gold and
 * lime bonuses, and up to three season rewards from its table row. Init builds three reward slots
 * once by cloning a hidden template. UpdateUI hides all three, then shows only those whose reward
 * type is not NONE. The members button opens the league member screen for this row's league idx.
 */
using UnityEngine;
using System.Collections.Generic;
using Monster;

public class UIPVP_LeagueInfoSlot : UIListSlotBase<TablePVPLeague.Data>
{
	private UISprite                 m_imgIcon              = null;
    private UILabel                  m_lblLeagueName        = null;
    private UICard.UIItemInfo        m_lblRankPoint         = null;
    private UILabel                  m_lblLeagueBonusGold   = null;
    private UILabel                  m_lblLeagueBonusLime   = null;
    private UIGrid                   m_seasonRewardGrid     = null;
    private GameObject               m_seasonRewardSlotBase = null;
    private List<UICard.UIItemInfo>  m_seasonRewardSlots    = null;

    #region virtual function for UIListSlotBase <TablePVPLeague.Data>
    public override void Init()
    {
        if (!IsInit)
        {
            base.Init();
            Transform trans = transform;

            m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(trans, "imgLeague");
            m_lblLeagueName = JalroRio.UITool.FindComponent<UILabel>(trans, "lblLeagueName");
            m_lblRankPoint = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(trans, "RankPoint");
            m_lblLeagueBonusGold = JalroRio.UITool.FindComponent<UILabel>(trans, "LeagueBonus/Gold/lblCount");
            m_lblLeagueBonusLime = JalroRio.UITool.FindComponent<UILabel>(trans, "LeagueBonus/Lime/lblCount");
            m_seasonRewardGrid = JalroRio.UITool.FindComponent<UIGrid>(trans, "SeasonReward/RewardGrid");
            // The template sits inside the grid and stays hidden; only its clones are shown.
            m_seasonRewardSlotBase = m_seasonRewardGrid.transform.FindChild("Slot").gameObject;
            m_seasonRewardSlotBase.gameObject.SetActive(false);

            m_seasonRewardSlots = new List<UICard.UIItemInfo>();
            // Three slots, matching the three reward fields that UpdateUI reads into indexes 0 to
            // 2 directly.
            int count = 3;
            while (m_seasonRewardSlots.Count < count)
            {
                UICard.UIItemInfo slot = NGUITools.AddChild(m_seasonRewardGrid.gameObject, m_seasonRewardSlotBase).GetComponent<UICard.UIItemInfo>();
                slot.name = "SeasonRewardSlot";
                m_seasonRewardSlots.Add(slot);
            }
        }
    }
    protected override void UpdateUI()
    {
        // Init is called here so the row is ready even if UpdateUI runs first; the IsInit guard
        // makes a repeat call do nothing.
        Init();
        m_imgIcon.spriteName = Data.sprite;
        m_lblLeagueName.text = Data.name;
        m_lblRankPoint.SetData_Count(Data.rank_point_min);
        // "#,0" groups thousands with no decimals, so 12345 shows as 12,345.
        m_lblLeagueBonusGold.text = Data.gold.ToString("#,0");
        m_lblLeagueBonusLime.text = Data.lime.ToString("#,0");


        // Every slot is hidden first, so a reward shown for earlier data in this slot does not
        // linger.
        for (int i = 0; i < m_seasonRewardSlots.Count; i++)
            m_seasonRewardSlots[i].gameObject.SetActive(false);

        // Each reward fills its own fixed slot. If reward 1 is NONE and reward 2 exists, slot 0
        // stays hidden and slot 1 is shown.
        if(Data.reward_item_type_1 != Global.EDEF_ITEM_TYPE.NONE)
        {
            m_seasonRewardSlots[0].gameObject.SetActive(true);
            m_seasonRewardSlots[0].SetData_ItemInfo(Data.reward_item_type_1, Data.reward_item_idx_1);
            m_seasonRewardSlots[0].SetData_Count(Data.reward_item_cnt_1);
        }
        if (Data.reward_item_type_2 != Global.EDEF_ITEM_TYPE.NONE)
        {
            m_seasonRewardSlots[1].gameObject.SetActive(true);
            m_seasonRewardSlots[1].SetData_ItemInfo(Data.reward_item_type_2, Data.reward_item_idx_2);
            m_seasonRewardSlots[1].SetData_Count(Data.reward_item_cnt_2);
        }
        if (Data.reward_item_type_3 != Global.EDEF_ITEM_TYPE.NONE)
        {
            m_seasonRewardSlots[2].gameObject.SetActive(true);
            m_seasonRewardSlots[2].SetData_ItemInfo(Data.reward_item_type_3, Data.reward_item_idx_3);
            m_seasonRewardSlots[2].SetData_Count(Data.reward_item_cnt_3);
        }
    }
    #endregion

    #region event
    public void OnClickMembers()
    {
        // The league idx is the only argument; UIPVP_LeagueMember reads it as args[0].
        JalroRio.SingletonBase<UIManager>.Instance.Activate<UIPVP_LeagueMember>(Data.idx);
    }
    #endregion
}
