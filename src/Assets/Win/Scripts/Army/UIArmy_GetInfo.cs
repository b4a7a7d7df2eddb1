/*
 * Shows where a unit can be obtained, as a list whose slots each take an int collect index and
 * look it up in the unit-collect table. Each UIArmy_GetInfoSlot picks an icon, background, title
 * and coloured subtitle from the row's get type. UpdateUI calls Init first, so the component
 * lookups and the button hookup happen once before the first draw. The looked-up row is kept in
 * collectData for the click handler, and only stage entries react to a click, changing scene when
 * the user has reached that stage.
 */
using System;

using UnityEngine;
using JalroRio;

public class UIArmy_GetInfo : UIListBase<int>
{
	public static UIArmy_GetInfo LoadPrefab(Transform parent)
	{
		// Loads the list from the Army/GetInfo prefab under the given parent; UIArmy_PopupMinion
		// does this once in its Init and keeps the result hidden.
		return UITool.LoadPrefab<UIArmy_GetInfo>(parent, "Army/GetInfo");
	}

	public override void OnClickBack()
	{
		base.OnClickBack();

		// Back runs the base handling and then closes the list, so the owning popup can pass its
		// back key here while the list is visible.
		Close();
	}
}

public class UIArmy_GetInfoSlot : UIListSlotBase<int>
{
	UISprite m_imgIcon = null;
	UISprite m_imgBG = null;
	UISprite m_imgActivated = null;
	UILabel m_lblTitle = null;
	UILabel m_lblSubTitle;

	/// <summary>
	/// Row for the current Data, read later by OnClickGetInfo; it is null when the index has no
	/// table row, and then clicks do nothing.
	/// </summary>
	TableUnitCollect.Data collectData = null;

	public override void Init()
	{
		if (IsInit.Equals(false))
		{
			base.Init();
			Transform trans = transform;

			m_imgIcon = UITool.FindComponent<UISprite>(trans, "imgIcon");
			m_imgBG = UITool.FindComponent<UISprite>(trans, "imgBG");
			m_imgActivated = UITool.FindComponent<UISprite>(trans, "imgActivated");
			m_lblTitle = UITool.FindComponent<UILabel>(trans, "lblTitle");
			// The subtitle label is searched under the title label, not under the slot root.
			m_lblSubTitle = UITool.FindComponent<UILabel>(m_lblTitle.transform, "lblSubTitle");
			UIButton btn = UITool.FindComponent<UIButton>(trans);

			// Added inside the IsInit guard so the click callback is registered once, not on every
			// redraw.
			EventDelegate.Add ( btn.onClick, new EventDelegate.Callback ( OnClickGetInfo ) );
		}
	}

	protected override void UpdateUI()
	{
		Init();

		// Slots are reused for different Data, so the activated marker and a red title left by a
		// locked stage are reset before each draw.
		m_imgActivated.gameObject.SetActive(false);
		m_lblTitle.color = Color.white;

		collectData = SingletonBase<TableManager>.Instance.Get<TableUnitCollect>().GetData(Data);
		// With no table row the method returns here, so sprites and texts are not updated for this
		// Data.
		if (collectData == null)
			return;


		string iconSprite = string.Empty;
		string bgSprite = string.Empty;
		string title = string.Empty;
		string subTitle = string.Empty;
		Color color = Color.white;

		// A get type with no case leaves every string empty and the subtitle white.
		switch (collectData.get_type)
		{
		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_SUMMON:		// 소환사 주회 (Main_DeckManage)
			iconSprite = "Btn_Main_DeckManage";
			bgSprite = "Minion_Getinfo_Btn_Back_Summon";
			title = GlobalFunction.GetString(10040120);
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_COMPOSE:		// 연구소 (Main_Minion)
			iconSprite = "Btn_Main_Minion";
			bgSprite = "Minion_Getinfo_Btn_Back_Compose";
			title = GlobalFunction.GetString(10040121);
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_PLUNDER:		// 이벤트 헌터 약탈 (Main_Event)
			iconSprite = "Btn_Main_Expedition";
			bgSprite = "Minion_Getinfo_Btn_Back_Plunder";
			title = GlobalFunction.GetString(170103);
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_PUB:			// 선술집 (Bul_ChangeSkin)
			iconSprite = "Btn_Bul_ChangeSkin";
			bgSprite = "Minion_Getinfo_Btn_Back_Pub";
			title = GlobalFunction.GetString(10070035);
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_CLAN_SHOP:	// 클랜상점
			iconSprite = "Btn_Clan_Empty";
			bgSprite = "Minion_Getinfo_Btn_Back_ClanShop";
			title = GlobalFunction.GetString(10050071);
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_DAILY: // 일일던전 (Main_Event)
			iconSprite = "Btn_Main_Expedition";
			bgSprite = "Minion_Getinfo_Btn_Back_Daily";
			// category and sub_category are added to base string ids; e.g. category 2 reads string
			// 10180007 and sub_category 1 reads 10180002.
			title = GlobalFunction.GetString(10180005 + collectData.category);
			subTitle = GlobalFunction.GetString(10180001 + collectData.sub_category);
			color = Color.red;
			break;

		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_STAGE: // 스테이지 (Main_Stage)
			iconSprite = "Btn_Main_Expedition";
			bgSprite = "Minion_Getinfo_Btn_Back_Stage";
			// For stages, category and sub_category are formatted into the title and subtitle
			// templates and are also the key into the stage table.
			title = string.Format(GlobalFunction.GetString(10080026), collectData.category);
			subTitle = string.Format(GlobalFunction.GetString(10080027), collectData.sub_category);

			var var_StageData = SingletonBase<TableManager>.Instance.Get<TableStage>().GetData(collectData.category,collectData.sub_category);
			// A stage counts as reached when the user's Stage_IDX is at least the row's idx: with
			// Stage_IDX 120, idx 115 turns green and shows the marker, while idx 130, or a missing
			// stage row, turns the title and subtitle red.
			if (var_StageData != null && GlobalBase<UserDataManager>.Instance.users.Stage_IDX >= var_StageData.idx )
			{
				color = Color.green;
				m_imgActivated.gameObject.SetActive(true);
			}
			else
			{
				m_lblTitle.color = Color.red;
				color = Color.red;
			}
			break;

			case Global.DEF_UNIT_GET_TYPE.GET_TYPE_RANDOM_COMPOSE:	// 랜덤합성
				iconSprite = "Btn_Main_Minion";
				bgSprite = "Minion_Getinfo_Btn_Back_Compose";
				title = GlobalFunction.GetString(10040145);
				break;
			case Global.DEF_UNIT_GET_TYPE.GET_TYPE_DEFENCEWAR:	// 수성전
				iconSprite = "Btn_Main_Expedition";
				bgSprite = "Minion_Getinfo_Btn_Back_Plunder";
				title = string.Format(GlobalFunction.GetString(10000069));
				subTitle = string.Format(GlobalFunction.GetString(10000070), collectData.sub_category);
				break;
			case Global.DEF_UNIT_GET_TYPE.GET_TYPE_ADVANCE_RESERVATION: // 연구소 (Main_Minion) - 예비군 보상
				iconSprite = "Btn_Main_Minion";
				bgSprite = "Minion_Getinfo_Btn_Back_Compose";
				title = GlobalFunction.GetString(110028);
				break;
		}

		m_imgIcon.spriteName = iconSprite;
		m_imgBG.spriteName = bgSprite;
		m_lblTitle.text = title;
		m_lblSubTitle.text = subTitle;
		m_lblSubTitle.color = color;
	}

	public void OnClickGetInfo()
	{
		// No table row was found for this slot, so there is nothing to act on.
		if (collectData == null)
			return;

		switch (collectData.get_type)
		{
		case Global.DEF_UNIT_GET_TYPE.GET_TYPE_STAGE: // 스테이지 (Main_Stage)

				var stageDat = SingletonBase<TableManager>.Instance.Get<TableStage>().GetData(collectData.category,collectData.sub_category);
				if (stageDat == null)
					return;

				// Uses the same reach test as UpdateUI, so a click on an unreached stage returns
				// without changing scene.
				if ( GlobalBase<UserDataManager>.Instance.users.Stage_IDX < stageDat.idx)
					return;

				// 해당 스테이지로 바로 이동합니다.
				GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.STAGE, stageDat.act_idx, stageDat.idx);
			break;
		}
	}
}
