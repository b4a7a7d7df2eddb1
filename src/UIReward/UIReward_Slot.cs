/*
 * Wraps the first UIItemInfo under this slot and fills it either with defaults or with an item
 * type, index and count read from a JSON reward entry.
 */
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;

namespace UIReward
{
	public class UIReward_Slot : MonoBehaviour 
	{
		private UICard.UIItemInfo	m_itemInfo;

		private void Init()
		{
			if(m_itemInfo == null)
			{
				m_itemInfo = this.transform.GetComponentInChildren<UICard.UIItemInfo>();
			}
		}

		public void SetData()
		{
			Init();
			m_itemInfo.SetDefault();
		}

		public void SetData(JsonData jsonData)
		{
			// JsonData 로 넘어온 패킷에서 아이템에 대한 정보를 알아서 가져와서 넘겨준다. 
			string		strItemType = string.Empty;
			// Missing keys leave an empty type and zero index and count.
			int  		iItemIdx	= 0;
			int 		iItemCnt	= 0;

			if(jsonData.Keys.Contains("item_type"))
			{
				strItemType = ConvertJson.ToString(jsonData["item_type"]);
			}

			if(jsonData.Keys.Contains("item_idx"))
			{
				iItemIdx = ConvertJson.ToInt32(jsonData["item_idx"]);
			}

			if(jsonData.Keys.Contains("item_cnt"))
			{
				iItemCnt = ConvertJson.ToInt32(jsonData["item_cnt"]);
			}

			var tableDefine = TableManager.Instance.Get<TableDefineConst>();
			// The type string is resolved to a numeric value through the TableDefineConst table
			// and cast to the item type enum.
			SetData((Global.EDEF_ITEM_TYPE)tableDefine.GetValue(strItemType), iItemIdx, iItemCnt);
		}

		public void SetData(Global.EDEF_ITEM_TYPE item_type, int item_idx, int item_cnt)
		{
			Init();
			m_itemInfo.SetData(item_type, item_idx, item_cnt);
		}
	}
}
