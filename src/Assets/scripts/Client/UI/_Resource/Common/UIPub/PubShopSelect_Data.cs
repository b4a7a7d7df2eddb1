/*
 * Parses a pub shop response array into a list of exactly fMaxSlotCount entries: one
 * PubShopSelect_Data for each open slot and null for each slot past slot_cnt. The outer object
 * built by the JSON constructor only carries listData; the item fields live in the entries inside
 * it.
 */
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace PubShop
{
	/// <summary>
	/// 상품 데이터
	/// </summary>
	public class PubShopSelect_Data {
		/// <summary>
		/// Every parse produces this many entries, and the slot list preallocates to this size.
		/// </summary>
		public static int						fMaxSlotCount = 6;

		private Global.EDEF_ITEM_TYPE			item_type;
		private int								item_idx;
		private int								item_cnt;
		private bool							is_buy;

		public List<PubShopSelect_Data>			listData;

		public PubShopSelect_Data() {
		}

		public PubShopSelect_Data(JsonData jsonData, int slot_cnt) {
			UpdateData(jsonData, slot_cnt);
		}

		public Global.EDEF_ITEM_TYPE	ItemType	{ get { return item_type; } }
		public int						Itemidx		{ get { return item_idx; } }
		public int						ItemCnt		{ get { return item_cnt; } }
		public bool						IsBuy		{ get { return is_buy; } set { is_buy = value; } }

		/// <summary>
		/// Example: with slot_cnt 4, entries 0 to 3 are parsed from jsonData[0..3], and entries 4
		/// and 5 are null, which the slot view shows as locked.
		/// </summary>
		public void UpdateData(JsonData jsonData, int slot_cnt) {
			TableDefineConst tdConst			= SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
			listData							= new List<PubShopSelect_Data>();
			for (int i = 0; i < fMaxSlotCount; ++i) {
				if (i < slot_cnt) {
					PubShopSelect_Data data		= new PubShopSelect_Data();
					string value				= string.Empty;
					// item_type arrives as a string and is mapped to the enum through
					// TableDefineConst.
					ConvertJson.ToString(jsonData[i], "item_type", ref value);
					data.item_type				= (Global.EDEF_ITEM_TYPE)tdConst.GetValue(value);
					ConvertJson.ToInt32(jsonData[i], "item_idx", ref data.item_idx);
					ConvertJson.ToInt32(jsonData[i], "item_cnt", ref data.item_cnt);
					value						= string.Empty;
					ConvertJson.ToString(jsonData[i], "buy_yn", ref value);
					// Only the exact string "Y" sets is_buy; any other value, or a missing key,
					// leaves it false.
					data.is_buy					= value == "Y";
					listData.Add(data);
				} else {
					listData.Add(null);
				}
			}
		}
	}
}
