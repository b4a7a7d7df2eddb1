/*
 * Shows the friend requests the player has sent, sorted by name, with a label giving how many
 * entries the list holds. After a friend list response, it takes the list for its category from
 * SocialManager and rebuilds it in name order. It then passes the list to the base list and
 * refreshes. Unlike the received list, the count is read straight from the list's item count, and
 * no shared counter is updated.
 */
namespace Friend
{
using UnityEngine;
using System.Collections.Generic;
using LitJson;



public class UIFriendList_SendRequest : UIFriendList_Base
{



	UILabel m_lblSendRequestCount;


	// 생성자
	public UIFriendList_SendRequest()
	{

	}

	#region override
	protected override void Init()
	{
		base.Init();

		if (m_lblSendRequestCount == null)
		{
			// Looked up only once, because of the null check above.
			m_lblSendRequestCount = JalroRio.UITool.FindComponent< UILabel>(transform.FindChild("Top/SendRequestCount/count") );
		}
	}

	protected override void PrevOpen()
	{
		base.PrevOpen();
	}

	protected override void SetCount()
	{
		// Format string 10100044 takes a single value, the number of sent requests now in the
		// list.
		m_lblSendRequestCount.text = string.Format(GlobalFunction.GetString(10100044), GetItemCount());
	}

	protected override void OnResponse_FriendList(JsonData jsonData, int errorCode)
	{
		List< FriendData> listFriend = JalroRio.GlobalBase< SocialManager>.Instance.GetDataList(CategoryType);

		// 기본 정렬
		List< Sort.SSortValue> sortList = new List<Sort.SSortValue>(2);
		sortList.Add(new Sort.SSortValue((int)Sort.SortFriendData.SortType.NAME, true));

		List< Sort.SortFriendData.SortData> sortListFriend = new List<Sort.SortFriendData.SortData>(2);
		for (int i = 0; i < listFriend.Count; i++)
		{
			sortListFriend.Add(new Sort.SortFriendData.SortData(listFriend[i]));
		}

		// 정렬
		sortListFriend = Sort.SortFriendData.Sort(sortListFriend, sortList);

		listFriend.Clear();
		for (int i = 0; i < sortListFriend.Count; i++)
		{
			listFriend.Add(sortListFriend[i].target_data);
		}

		SetData(listFriend);
		Refresh();
	}
	#endregion
}


} // namespace Friend
