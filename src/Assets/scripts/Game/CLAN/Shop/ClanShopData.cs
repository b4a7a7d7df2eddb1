/*
 * Holds clan shop item data parsed from server JSON. One constructor parses a single item. The
 * other fills m_listData with exactly fMaxSlotCount entries: parsed items for indices below
 * slot_cnt and null for the rest, which the slot UI draws as locked.
 */
using JalroRio;
using Spine;
using System.Collections.Generic;
using System.Linq;
using UIClan.MainLobby;

namespace UIClan
{
    /// <summary>
    /// 클랜 상점 데이터
    /// </summary>
    public class ClanShopData
    {
        /// <summary>
        /// Sets the list length and the starting capacity of the UI slot list.
        /// </summary>
        public static int fMaxSlotCount = 6;

        public Global.EDEF_ITEM_TYPE item_type;
        public int item_idx;
        public int item_cnt;
        public bool buy_yn;

        public List<ClanShopData> m_listData;

        public ClanShopData(LitJson.JsonData jsonData)
        {
            UpdateData(jsonData);
        }

        public ClanShopData(LitJson.JsonData jsonData, int slot_cnt)
        {
            UpdateDataList(jsonData, slot_cnt);
        }

        public List<ClanShopData> UpdateDataList(LitJson.JsonData jsonData, int slot_cnt)
        {
            m_listData = new List<ClanShopData>();

            // Without a "clan_shop" key, the list stays empty, so no slots are drawn.
            if (jsonData.Keys.Contains("clan_shop"))
            {
                LitJson.JsonData shopJson = jsonData["clan_shop"];

                for (int i = 0; i < fMaxSlotCount; i++)
                {
                    // With slot_cnt 4, indices 0 to 3 become items and indices 4 and 5 become
                    // null.
                    if (i < slot_cnt)
                    {
                        m_listData.Add(new ClanShopData(shopJson[i]));
                    }
                    else
                    {
                        m_listData.Add(null);
                    }
                }
            }

            return m_listData;
        }

        public void UpdateData(LitJson.JsonData jsonData)
        {
            if (jsonData == null)
                return;

            var table = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

            string itemString = string.Empty;
            ConvertJson.ToString(jsonData, "item_type", ref itemString);
            // The item_type string is turned into the enum through the TableDefineConst lookup.
            item_type = (Global.EDEF_ITEM_TYPE)table.GetValue(itemString);
            ConvertJson.ToInt32(jsonData, "item_idx", ref item_idx);
            ConvertJson.ToInt32(jsonData, "item_cnt", ref item_cnt);
            // The buffer is reset so that a missing buy_yn key compares the empty string rather
            // than the item_type text.
            itemString = string.Empty;
            ConvertJson.ToString(jsonData, "buy_yn", ref itemString);
            // Only the exact string "Y" counts as true; any other value is false.
            buy_yn = itemString == "Y" ? true : false;
        }
    }
}
