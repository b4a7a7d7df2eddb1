using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Clan lab settings, one row per lab level, keyed by LabLv.
/// </summary>
public class TableClanLab : JalroRio.TableBase
{
    public Dictionary<int, Data> dict = new Dictionary<int, Data>();

    public class Data
    {
        int lab_lv;
        int gold_bonus_per;
        int gold_bonus_need_cap;
        int lime_bonus_per;
        int lime_bonus_need_cap;
        int ruby_bonus;
        int ruby_bonus_need_cap;

        int clan_cnt;
        int clan_cnt_need_cap;

        int shop_reset_time;
        int shop_slot_cnt;
        int shop_reward_idx;
        int shop_need_cap;

        public int LabLv { get { return lab_lv; } }
        public int GoldBonusPer { get { return gold_bonus_per; } }
        public int GoldBonusNeedCap { get { return gold_bonus_need_cap; } }
        public int LimeBonusPer{ get { return lime_bonus_per; } }
        public int LimeBonusNeedCap { get { return lime_bonus_need_cap; } }
        public int RubyBonus { get { return ruby_bonus; } }
        public int RubyBonusNeedCap { get { return ruby_bonus_need_cap; } }

        public int ClanCnt { get { return clan_cnt; } }
        public int ClanCntNeedCap { get { return clan_cnt_need_cap; } }

        public int ShopResetTime { get { return shop_reset_time; } }
        public int ShopSlotCnt { get { return shop_slot_cnt; } }
        public int SHopRewardIdx { get { return shop_reward_idx; } }
        public int ShopNeedCap { get { return shop_need_cap; } }

        /// <summary>
        /// Columns are consumed strictly in the order of these calls via index++, so inserting or
        /// moving a line shifts every later field onto the wrong column. 0 is passed as each read's
        /// default value.
        /// </summary>
        public void UpdateData(JalroRio.CSVLoader csvLoader, int row)
        {
            int index = 0;
            csvLoader.ReadValue<int>(index++, row, 0, out lab_lv);

            csvLoader.ReadValue<int>(index++, row, 0, out gold_bonus_per);
            csvLoader.ReadValue<int>(index++, row, 0, out gold_bonus_need_cap);
            csvLoader.ReadValue<int>(index++, row, 0, out lime_bonus_per);
            csvLoader.ReadValue<int>(index++, row, 0, out lime_bonus_need_cap);
            csvLoader.ReadValue<int>(index++, row, 0, out ruby_bonus);
            csvLoader.ReadValue<int>(index++, row, 0, out ruby_bonus_need_cap);

            csvLoader.ReadValue<int>(index++, row, 0, out clan_cnt);
            csvLoader.ReadValue<int>(index++, row, 0, out clan_cnt_need_cap);

            csvLoader.ReadValue<int>(index++, row, 0, out shop_reset_time);
            csvLoader.ReadValue<int>(index++, row, 0, out shop_slot_cnt);
            csvLoader.ReadValue<int>(index++, row, 0, out shop_reward_idx);
            csvLoader.ReadValue<int>(index++, row, 0, out shop_need_cap);
        }
    }

    public TableClanLab()
    {
    }

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        // Clearing first lets a re-read replace the table; otherwise Add would throw on the levels
        // already loaded.
        dict.Clear();

        for (int row = 0; row < csvLoader.Rows; row++)
        {
            Data data = new Data();
            data.UpdateData(csvLoader, row);
            // Dictionary.Add throws on a repeated LabLv, so each row must have a distinct level.
            dict.Add(data.LabLv, data);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public Data GetData(int idx)
    {
        // An unknown level yields null, and callers must check for it.
        if (!IsContainsKey(idx))
        {
            return null;
        }
        return dict[idx];
    }

    /// <summary>
    /// A new list is built on each call, so callers may change it freely. Its order is whatever the
    /// dictionary enumerates, not sorted by level.
    /// </summary>
    public List<Data> GetDataList()
    {
        List<Data> list = new List<Data>();
        Dictionary<int, Data>.Enumerator enu = dict.GetEnumerator();
        while (enu.MoveNext())
        {
            list.Add(enu.Current.Value);
        }
        return list;
    }


}
