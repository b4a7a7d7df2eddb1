/*
 * Shows the friend requests the player has received, sorted by name, and keeps a shared
 * received-request count in step with it. After a friend list response, it takes the list for its
 * category from SocialManager, orders it by name, passes it to the base list and refreshes. Each
 * Refresh writes the item count back to SocialManager.Friend_Receive_Cnt and redraws the label
 * from that value. It then tells the friend manager window and the lobby to update their count or
 * new mark, but only when that window is active.
 */
namespace Friend
{
using UnityEngine;
using System.Collections.Generic;
using LitJson;



public class UIFriendList_ReceiveRequest : UIFriendList_Base
{



	UILabel m_lblReceiveRequestCount;


	// 생성자
	public UIFriendList_ReceiveRequest()
	{

	}

	#region override
	protected override void Init()
	{
		base.Init();

		// The label is looked up once, and repeated Init calls reuse it.
		if (m_lblReceiveRequestCount == null)
		{
			m_lblReceiveRequestCount = JalroRio.UITool.FindComponent< UILabel>(transform.FindChild("Top/FriendCount/count"));
		}
	}

	protected override void PrevOpen()
	{
		base.PrevOpen();
	}

	protected override void SetCount()
	{
		// The label reads SocialManager's shared counter rather than GetItemCount, so it is only
		// current after Refresh has written that counter.
		m_lblReceiveRequestCount.text = string.Format(GlobalFunction.GetString(10100044), JalroRio.GlobalBase< SocialManager>.Instance.Friend_Receive_Cnt);
	}

	protected override void OnResponse_FriendList(JsonData jsonData, int errorCode)
	{
		List< FriendData> listFriend = JalroRio.GlobalBase< SocialManager>.Instance.GetDataList(CategoryType);

		// 기본 정렬
		List< Sort.SSortValue> sortList = new List<Sort.SSortValue>(2);
		// Name is the only sort key.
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

	public override void Refresh()
	{
		base.Refresh();

		// The counter must be written before SetCount, or the label would show the previous count.
		JalroRio.GlobalBase< SocialManager>.Instance.Friend_Receive_Cnt = GetItemCount();
		SetCount();

		// Windows that are not active are skipped and get no update.
		if(JalroRio.SingletonBase< UIManager>.Instance.Get<UIFriendManager>().IsActivate)
			JalroRio.SingletonBase< UIManager>.Instance.Get<UIFriendManager>().SetReceiveCount();

		if(JalroRio.SingletonBase< UIManager>.Instance.Get<UILobby>().IsActivate)
			JalroRio.SingletonBase< UIManager>.Instance.Get<UILobby>().UpdateNewMark();
	}
	#endregion
}


} // namespace Friend
