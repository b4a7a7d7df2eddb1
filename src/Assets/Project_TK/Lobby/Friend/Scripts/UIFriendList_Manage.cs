// 친구관리
namespace Friend
{
using UnityEngine;
using System.Collections.Generic;
using LitJson;



public class UIFriendList_Manage : UIFriendList_Base
{



	/// <summary>
	/// Shows the current friend count against SocialManager.FriendMaxCount.
	/// </summary>
	UILabel m_lblFriendCount;			// 친구 수
	/// <summary>
	/// Shows the delete count from user data against SocialManager.FriendDailyDelCount.
	/// </summary>
	UILabel m_lblDeleteCount;		// 삭제 수


	// 생성자
	public UIFriendList_Manage()
	{

	}

	#region override
	protected override void Init()
	{
		base.Init();

		// Only the friend count label is tested, but both labels are found together, so later Init
		// calls skip both child searches.
		if (m_lblFriendCount == null)
		{
			m_lblFriendCount = JalroRio.UITool.FindComponent< UILabel>(transform.FindChild("Top/FriendCount/count"));
			m_lblDeleteCount = JalroRio.UITool.FindComponent< UILabel>(transform.FindChild("Top/DeleteCount/count") );
		}
	}

	protected override void PrevOpen()
	{
		base.PrevOpen();
	}

	protected override void SetCount()
	{
		// Both labels use format string 10040110 with the current value first and the limit
		// second; for example, 12 friends with a limit of 50 fill it with 12 and 50.
		m_lblFriendCount.text = string.Format(GlobalFunction.GetString(10040110), GetItemCount(), SocialManager.FriendMaxCount);
		m_lblDeleteCount.text = string.Format(GlobalFunction.GetString(10040110), JalroRio.GlobalBase< UserDataManager>.Instance.users.FP_Del_Cnt, SocialManager.FriendDailyDelCount);
	}

	/// <summary>
	/// jsonData and errorCode are not read; the list is taken from SocialManager for this list's
	/// CategoryType.
	/// </summary>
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

		// listFriend is emptied and refilled from each SortData's target_data, so it holds the
		// same friends in name order before SetData and Refresh.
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
