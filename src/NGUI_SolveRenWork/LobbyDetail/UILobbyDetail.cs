/*
 * Content root of the lobby building detail panel, with four sub-panels: info and stat for the
 * normal view, upgrade and upgrade-state for the upgrade view. ActiveViewType opens one pair and
 * closes the other. UpdateInfo stores the user building key, writes the header and calls Set on
 * every sub-panel, which read the key back through GetUsersBLDGIndex. The upgrade flow checks
 * builders, then gold and lime (possibly through a ruby popup), then the prerequisite building,
 * and finally posts /bldg/upgrade. The response refreshes user data, money, the building object,
 * the lobby selection and the HUD, then closes the panel through the manager.
 */
using JalroRio;
using Global;
using LitJson;
using LobbyDetail;
using System.Collections;
using System.Collections.Generic;

using UICard;

using UnityEngine;
using UserData = UserDataManager;
using GameTable = TableManager;

public class UILobbyDetail : UIObjectBase
{
	// member
	public UILobbyDetail_Info m_info = null;
	/// <summary>
	/// Init calls Init(this) on all four sub-panels, so each must be assigned before Init runs.
	/// </summary>
	public UILobbyDetail_Stat m_stat = null;
	public UILobbyDetail_Upgrade m_upgrade = null;
	public UILobbyDetail_UpgradeState m_upgradeState = null;

	public UILabel m_lblName;
	public UILabel m_lblLevel;

	private int m_users_bldg_idx = 0;
	private bool m_viewTypeUpgrade = false;

	//-------------------------------------
	// Common
	//-------------------------------------
	public int GetUsersBLDGIndex() { return m_users_bldg_idx; }
	protected override void Init()
	{
		if (IsInit.Equals(false))
		{
			base.Init();

			Transform tUI = transform;
			// Found by child path only when not already assigned.
			if (m_lblName == null) m_lblName = UITool.FindComponent<UILabel>(tUI.FindChild("Top/lblName"));
			if (m_lblLevel == null) m_lblLevel = UITool.FindComponent<UILabel>(tUI.FindChild("Top/lblLevel"));

			m_info.Init(this);
			m_stat.Init(this);
			m_upgrade.Init(this);
			m_upgradeState.Init(this);
		}
	}
	protected override void PostClose()
	{
		base.PostClose();

		// Closing the content closes all four sub-panels without animation.
		m_info.Close(false);
		m_stat.Close(false);
		m_upgrade.Close(false);
		m_upgradeState.Close(false);
	}
	public override void Refresh()
	{
		m_info.Refresh();
		m_stat.Refresh();
		m_upgrade.Refresh();
		m_upgradeState.Refresh();
	}

	public void SetViewTypeUpgrade(bool isUpgrade)
	{
		m_viewTypeUpgrade = isUpgrade;
		// No equality check here, so the view is always re-applied, unlike ChangeViewTypeUpgrade.
		ActiveViewType();
	}
	/// <summary>
	/// 보는 타입 업그레이드로 변경
	/// </summary>
	public void ChangeViewTypeUpgrade(bool isUpgrade)
	{
		if (m_viewTypeUpgrade != isUpgrade)
		{
			m_viewTypeUpgrade = isUpgrade;
			// Stops any pending ChangeInfo before switching at once.
			StopAllCoroutines();
			ActiveViewType();
		}
	}
	private IEnumerator ChangeInfo()
	{
		 // Waits one frame, then closes the other pair only if its animation is active before
		 // opening the chosen pair.
		 yield return YieldInsturctionCache.WaitForEndOfFrame;

		if (m_viewTypeUpgrade)
		{
			if (m_stat.GetAnim().isState)
			{
				m_info.Close(true);
				m_stat.Close(true);
			}
			m_upgrade.Open(true);
			m_upgradeState.Open(true);
		}
		else
		{
			if (m_upgrade.GetAnim().isState)
			{
				m_upgrade.Close(true);
				m_upgradeState.Close(true);
			}
			m_info.Open(true);
			m_stat.Open(true);
		}
	}

	private void ActiveViewType()
	{
		if (m_viewTypeUpgrade)
		{
			m_info.Close(true);
			m_stat.Close(true);
			m_upgrade.Open(true);
			m_upgradeState.Open(true);
		}
		else
		{
			m_info.Open(true);
			m_stat.Open(true);
			m_upgrade.Close(true);
			m_upgradeState.Close(true);
		}
	}
	//-------------------------------------
	// 데이터 업데이트
	//-------------------------------------
	/// <summary>
	/// m_users_bldgs 의 idx로 상세정보 갱신
	/// </summary>
	public void UpdateInfo(int usersBldgIdx)
	{
		m_users_bldg_idx = usersBldgIdx;
		SetInfo();
	}

	/// <summary>
	/// 키값 m_users_bldg_idx로 셋팅
	/// </summary>
	private void SetInfo()
	{
		Init();

		UserData.Users_Bldg usersBldg = GlobalBase<UserData>.Instance.users_bldgs[m_users_bldg_idx];
		TableBuilding tableBldg = SingletonBase<GameTable>.Instance.Get<TableBuilding>();
		TableBuilding.Data dataBuilding = tableBldg.GetData(usersBldg.Bldg_IDX);

		m_lblLevel.text = string.Empty;
		string name = string.Empty;
		//필드건물은 레벨 표시 없음
		if (dataBuilding.category != (byte)Global.EBLDG_CATEGORY.DEPOSIT)
		{
			// The level string is wrapped in an NGUI color tag and followed by the name. DEPOSIT
			// buildings show the name only.
			name = string.Format("[BAFF00FF]{0}[-] {1}", UITool.GetLevelString(usersBldg.Bldg_Level, 1), dataBuilding.name);
		}
		else
		{
			name = dataBuilding.name;
		}
		
		m_lblName.text = name;

		m_info.Set();
		m_stat.Set();
		m_upgrade.Set();
		m_upgradeState.Set();
	}

	private void OnBack()
	{
		UILobbyDetail_Manager.instance.OnBack();
	}
	//------------------------------------------------
	// UPGRADE
	//-------------------------------------------------
	public void OnClickUpgrade()
	{
		// When construction is not allowed, fewer than 3 builders brings up a popup linking to the
		// builder shop through LinkBuilder. Otherwise a system message is shown. Both cases stop
		// here.
		if (GlobalBase<UserData>.Instance.IsEnableConstruct == false)
		{
			if (GlobalBase<UserData>.Instance.users.BuilderCount < 3)
			{
				PopupManager.instance.AddPopup(181001, 10130037, PopupManager.POPUPTYPE.LINK_CANCEL, new EventDelegate(LinkBuilder), null, true, UIBackgroundControl.EBackground_Type.COMMON);
			}
			else
			{
				UISystemMessage ui = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
				if (ui != null) ui.PrintText(GlobalFunction.GetString(170269));
			}

			return;
		}

		// 금액 체크
		UserData.Users_Bldg usersBldg = GlobalBase<UserData>.Instance.users_bldgs[m_users_bldg_idx];
		TableBuilding tableBldg = SingletonBase<GameTable>.Instance.Get<TableBuilding>();
		TableBuildingLevel tableBldgLv = SingletonBase<GameTable>.Instance.Get<TableBuildingLevel>();
		TableBuildingLevel.Data[] dataBuildingLevels = tableBldgLv.GetData(usersBldg.Bldg_IDX);

		int need_gold = dataBuildingLevels[usersBldg.Bldg_Level].need_gold;
		int need_lime = dataBuildingLevels[usersBldg.Bldg_Level].need_lime;

		// A positive ruby need stops here. The popup then calls OnUpgradePopupOKCallback by name
		// through EventDelegate, so renaming that method breaks the link.
		int needRuby = GlobalFunction.CheckUserResource_GoldLime(need_gold, need_lime,
			true, new EventDelegate(this, "OnUpgradePopupOKCallback"));
		if (needRuby > 0)
		{
			return;
		}

		//-----------------------------------
		// 유효성 체크
		//-----------------------------------
		int needBLvLimit = 0;
		// Takes the level of the first user building with the required Bldg_IDX that the
		// dictionary returns.
		foreach (var needBldgLevel in GlobalBase<UserData>.Instance.users_bldgs)
		{
			if (needBldgLevel.Value.Bldg_IDX ==  dataBuildingLevels[usersBldg.Bldg_Level].need_bldg_idx)
			{
				needBLvLimit = needBldgLevel.Value.Bldg_Level;
				break;
			}
		}
		if (dataBuildingLevels[usersBldg.Bldg_Level].need_bldg_level > needBLvLimit)
		{
			UISystemMessage ui = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
			if (ui != null) 
			{
				string buildingname = GlobalFunction.GetString(170268);
				ui.PrintText(buildingname);
			}

			return;
		}
		RequestBldgUpgrade();
	}
	void OnUpgradePopupOKCallback(int needRuby)
	{
		PopupManager.instance.Close(false);

		// Stops when the user lacks the rubies. The helper handles any link to the shop.
		if (!GlobalFunction.CheckUserResourceAndLinkShopPopup(EDEF_ITEM_TYPE.RUBY, needRuby, UIBackgroundControl.EBackground_Type.COMMON))
		{
			return;
		}

		// Passing needRuby makes the request send cash_yn "Y".
		RequestBldgUpgrade(needRuby);
	}


	//-----------------------------------------------------
	// 건물 삭제
	//-----------------------------------------------------
	public void OnClickRemove()
	{
		UISystemMessage ui = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
		if (ui != null)
		{
			// Removing a building only prints a message. Nothing is sent.
			string text = ResourceLoader.GetString("181002");
			ui.PrintText(text);
		}
		return;
	}

	public void LinkBuilder()
	{
		PopupManager.instance.Close(false);
		UIShop_Manager.instance.MoveShop(Global.DEF_SHOP_CATEGORY.BUILDER);
	}
	//-----------------------------------
	// 네트워크 통신 부분
	//-----------------------------------
	/// <summary>
	/// /bldg/upgrade 건물 업그레이드
	/// </summary>
	void RequestBldgUpgrade( int needRuby = 0)
	{
		Dictionary<string, object> sendPacket = GlobalFunction.GetBasePackget();
		sendPacket.Add("users_bldg_idx", m_users_bldg_idx);
		// "Y" marks an upgrade paid with rubies, alongside the ruby amount.
		sendPacket.Add("cash_yn", needRuby > 0 ? "Y" : "N");
		sendPacket.Add("need_ruby", needRuby);
		SingletonBase<RequestHandler>.Instance.Request("/bldg/upgrade", sendPacket, OnResponseBldgUpgrade, true);
	}

	void OnResponseBldgUpgrade(JsonData jsonData, int errorCode)
	{
		// On failure nothing is updated and the panel stays open.
		if (GlobalFunction.IsSuccess(jsonData, errorCode) == false) return;

		// User data is updated first so the money display, building object, lobby and HUD
		// refreshes that follow read the new values.
		GlobalBase<UserData>.Instance.UpdateData(jsonData);
		UIUserResouce_Manager.instance.UpdateMoney();

		SingletonBase<ObjectManager>.Instance.UpdateBuildingData(m_users_bldg_idx);
		ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(m_users_bldg_idx);
		if (objBuilding != null) objBuilding.SetCustomEffect(false);

		UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
		if (uiLobby != null) uiLobby.SetSelectBuilding(m_users_bldg_idx);

		UIHUD uiHUD = SingletonBase<UIManager>.Instance.Get<UIHUD>();
		if (uiHUD != null)
		{
			uiHUD.UpdateLobbyBuilding(m_users_bldg_idx);
			uiHUD.UpdateLobbyBlock();
		}

		// Closes the detail through the manager's animated close.
		OnBack();
	}
}
