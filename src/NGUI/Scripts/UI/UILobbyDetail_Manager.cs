/*
 * Shows and animates the lobby detail panel for one of the user's buildings. Activate takes a
 * building key and a view mode from its arguments, closes the lobby's info and resource windows,
 * and restarts the ChangeBuilding coroutine. That coroutine slides the current content out, reads
 * the user building and its table rows, settles the view mode, then fills the content and slides
 * it back in. Closing goes OnBack → CloseAnim, which tells the lobby at once but deactivates this
 * UI only after the slide-out time. LobbyDetail.OpenListData is a read-only holder of an atlas, a
 * sprite name, a new flag and an add count.
 */
using JalroRio;
using Global;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameTable = TableManager;
using UserData = UserDataManager;
using YieldCache = YieldInsturctionCache;

public class UILobbyDetail_Manager : UIBase
{
	/// <summary>
	/// Set in Awake. UILobbyDetail reaches the manager through this field to close the panel.
	/// </summary>
	public static UILobbyDetail_Manager instance = null;

	UILobbyDetail thisDetail = null;
	NguiAnim anim = null;
	/// <summary>
	/// Set to -1 by Deactivate, so after a close any building click passes the same-building check
	/// in onClicked_OtherBuild.
	/// </summary>
	int users_bldg_idx = 0;	// users_bldgs 의 키
	bool viewTypeUpgrade = false;

	TableBuilding m_tableBuilding = null;
	/// <summary>
	/// Fetched from the table manager on first use, then cached for later calls.
	/// </summary>
	TableBuilding tableBuilding
	{
		get
		{
			if (m_tableBuilding == null) m_tableBuilding = SingletonBase<GameTable>.Instance.Get<TableBuilding>();
			return m_tableBuilding;
		}
	}
	TableBuildingLevel m_tableBuildingLevel = null;
	TableBuildingLevel tableBuildingLevel
	{
		get
		{
			if (m_tableBuildingLevel == null) m_tableBuildingLevel = SingletonBase<GameTable>.Instance.Get<TableBuildingLevel>();
			return m_tableBuildingLevel;
		}
	}

	/// <summary>
	/// ChangeBuilding reads this to decide whether the old content must slide out before new data
	/// is shown.
	/// </summary>
	public bool DetailOn { get { return anim.isState; } }
	//-----------------------------------------
	// 초기화 관련 함수
	//-----------------------------------------
	void Awake()
	{
		instance = this;

		Transform tUI = transform;
		anim = tUI.FindChild("Anim").GetComponent<NguiAnim>();
		thisDetail = tUI.FindChild("Anim/Content").GetComponent<UILobbyDetail>();
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);

		// 정보, 자원창 닫기
		UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
		uiLobby.m_infoMsg.FlipClose();
		uiLobby.m_userResource.FlipClose();
		
		// The arguments are indexed by EINFO: an int building key at BLDG_IDX and a bool at TYPE.
		// A wrong type throws on the cast.
		users_bldg_idx = (int)args[(int)EINFO.BLDG_IDX];
		viewTypeUpgrade = (bool)args[(int)EINFO.TYPE];

		// Closes the content without animation and cancels any running ChangeBuilding or
		// CloseAnim, so two transitions never interleave.
		thisDetail.Close(false);
		StopAllCoroutines();

		StartCoroutine(ChangeBuilding());
	}
	internal override void Deactivate()
	{
		CameraFollow.instance.SetTarget(null, false);
		users_bldg_idx = -1;
		base.Deactivate();
	}

	public void onClicked_OtherBuild(int bldg_idx)
	{
		// Re-selecting the shown building is ignored, so its slide animation does not replay.
		if (users_bldg_idx == bldg_idx) return;

		users_bldg_idx = bldg_idx;

		StopAllCoroutines();
		StartCoroutine(ChangeBuilding());
	}

	public void OnChangeViewType(bool viewUpgrade)
	{
		if (viewTypeUpgrade == viewUpgrade) return;

		viewTypeUpgrade = viewUpgrade;
		thisDetail.ChangeViewTypeUpgrade(viewTypeUpgrade);
	}

	IEnumerator ChangeBuilding()
	{
		// 범위보기 끔
		if (SingletonBase<UIManager>.Instance.Get<UILobby>().clickedBuilding != null)
		{
			CameraFollow.instance.SetTarget(SingletonBase<UIManager>.Instance.Get<UILobby>().clickedBuilding.gameObject, true, 0);
		}

		// 정보창 닫힐때까지
		if (DetailOn)
		{
			anim.MoveOut();
			thisDetail.Close(true);
			// Waits out the slide-out before swapping data, so the new values never appear in the
			// panel that is leaving.
			yield return YieldCache.WaitForSeconds(anim.MoveOutTime());
		}

		UserData.Users_Bldg usersBldg = GlobalBase<UserData>.Instance.users_bldgs[users_bldg_idx];
		TableBuilding.Data dataBuilding = tableBuilding.GetData(usersBldg.Bldg_IDX);
		TableBuildingLevel.Data[] dataBuildingLevels = tableBuildingLevel.GetData(usersBldg.Bldg_IDX);
		// A level row with a positive bldg_level_next means an upgrade exists. The level array
		// must have an entry at index Bldg_Level.
		bool isCanUpgrade = dataBuildingLevels[usersBldg.Bldg_Level].bldg_level_next > 0;

		// DEPOSIT buildings always use the info view. Otherwise a requested upgrade view falls
		// back to info at max level, e.g. true with bldg_level_next 0 becomes false.
		if (dataBuilding.category == (byte)Global.EBLDG_CATEGORY.DEPOSIT)
			viewTypeUpgrade = false;
		else if (viewTypeUpgrade)
			viewTypeUpgrade = isCanUpgrade;

		// The view type is applied before UpdateInfo, so the sub-panels are opened or closed
		// before each one's Set fills it.
		thisDetail.Open(true);
		thisDetail.SetViewTypeUpgrade(viewTypeUpgrade);
		thisDetail.UpdateInfo(users_bldg_idx);
		anim.MoveIn();

		yield return YieldCache.WaitForSeconds(anim.MoveInTime());
		// Runs only after the full slide-in time has passed.
		UITutorialManager.EndLoadPage();
	}

	public void Refresh()
	{
		thisDetail.Refresh();
	}
	public void OnBack()
	{
		StopAllCoroutines();
		StartCoroutine(CloseAnim());
	}
	public override void OnClickBack()
	{
		isDisableBackButton = true;
		OnBack();
	}
	public void OnClear()
	{
		OnBack();
	}
	/// <summary>
	/// The lobby is told to close its detail state right away. The content closes and the manager
	/// deactivates only after the slide-out, and deactivation clears the camera target and the key.
	/// </summary>
	IEnumerator CloseAnim()
	{
		anim.MoveOut();

		UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
		uiLobby.CloseLobbyDetail();

		yield return YieldCache.WaitForSeconds(anim.MoveOutTime());
		thisDetail.Close(true);

		SingletonBase<UIManager>.Instance.Deactivate<UILobbyDetail_Manager>();
	}
}

namespace LobbyDetail
{
	/// <summary>
	/// Values are set once in the constructor and exposed only through getters.
	/// </summary>
	public class OpenListData
	{
		public OpenListData(string atlas, string spriteName, bool pIsNew, byte pAddCount)
		{
			m_atlas = atlas;
			m_spriteName = spriteName;
			m_isNew = pIsNew;
			m_addCount = pAddCount;
		}
		private string m_atlas;
		private string m_spriteName;
		private bool m_isNew;
		private byte m_addCount;
		public string Atlas { get { return m_atlas; } }
		public string SpriteName { get { return m_spriteName; } }
		public bool IsNew { get { return m_isNew; } }
		public byte AddCount { get { return m_addCount; } }
	}
}
