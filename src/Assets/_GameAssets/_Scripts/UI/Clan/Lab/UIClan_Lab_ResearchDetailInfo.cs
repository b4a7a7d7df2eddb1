/*
 * Detail panel for one clan research, showing its name, explanation, current and next level
 * effects, and an upgrade button with a CAP price. SetData stores the research type and calls
 * Refresh, which redraws everything from ClanFunction lookups. Clicking upgrade repeats the type,
 * grade, level and price checks on data read at click time. It then sends the upgrade request
 * straight through ClanManager, with no confirm popup. The response shows a success message and
 * calls OnDelRefresh so the owner can reload and redraw.
 */
using JalroRio;
using LitJson;
using System;
using UnityEngine;

namespace UIClan.Lab
{
	public class UIClan_Lab_ResearchDetailInfo : UIObjectBase
	{
		public	Action			OnDelRefresh		= null;
		
		UILabel					m_lblResearchLevel	= null;
		UILabel					m_lblResearchName	= null;

		UILabel					m_lblExplain		= null;

		UILabel					m_lblNowLevel		= null;
		UILabel					m_lblNowStatus		= null;
		UILabel					m_lblNextLevel		= null;
		UILabel					m_lblNextStatus		= null;

		UIButton				m_btnUpgrade		= null;
		UICard.UIItemInfo		m_infoUpgradePrice	= null;


		/// <summary>
		/// Starts at NUM, which Refresh treats as no selection: a blank panel with the button
		/// hidden.
		/// </summary>
		Clan.EResearch_Type		m_currentResearch_type	= Clan.EResearch_Type.NUM;

		public UIClan_Lab_ResearchDetailInfo()
			: base()
		{ 
		}


		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();



				Transform tfRoot	= transform;

				m_lblResearchLevel	= UITool.FindComponent<UILabel>(tfRoot.FindChild("Top/lblResearchLevel"));
				m_lblResearchName	= UITool.FindComponent<UILabel>(tfRoot.FindChild("Top/lblResearchName"));

				m_lblExplain		= UITool.FindComponent<UILabel>(tfRoot.FindChild("lblExplain"));

				m_lblNowLevel		= UITool.FindComponent<UILabel>(tfRoot.FindChild("Status/Now/lblLevel"));
				m_lblNowStatus		= UITool.FindComponent<UILabel>(tfRoot.FindChild("Status/Now/lblStatus"));

				m_lblNextLevel		= UITool.FindComponent<UILabel>(tfRoot.FindChild("Status/Next/lblLevel"));
				m_lblNextStatus		= UITool.FindComponent<UILabel>(tfRoot.FindChild("Status/Next/lblStatus"));

				m_btnUpgrade		= UITool.FindComponent<UIButton>(tfRoot.FindChild("btnUpgrade"));
				// The price widget is a child of the upgrade button, so hiding the button also
				// hides the price.
				m_infoUpgradePrice	= UITool.FindComponent<UICard.UIItemInfo>(m_btnUpgrade.transform.FindChild("Price"));

				EventDelegate.Add(m_btnUpgrade.onClick, new EventDelegate(OnClickUpgrade));
			}
		}


		public void SetData(Clan.EResearch_Type research_type)
		{
			m_currentResearch_type = research_type;

			Refresh();
		}
		public override void Refresh()
		{
			base.Refresh();

			// NONE and any value at or past NUM clear every label.
			if (m_currentResearch_type.Equals(Clan.EResearch_Type.NONE) ||
				(int)m_currentResearch_type >= (int)Clan.EResearch_Type.NUM)
			{
				m_lblResearchLevel.text			= string.Empty;
				m_lblResearchName.text			= string.Empty;

				m_lblExplain.text				= string.Empty;

				m_lblNowLevel.text				= string.Empty;
				m_lblNowStatus.text				= string.Empty;

				m_lblNextLevel.text				= string.Empty;
				m_lblNextStatus.text			= string.Empty;

				m_btnUpgrade.gameObject.SetActive(false);
			}
			else
			{
				int	currentLevel		= Clan.ClanFunction.GetResearch_Level(m_currentResearch_type);
				// nextLevel holds the maximum level from GetResearch_LevelMax; the next level
				// shown is currentLevel + 1.
				int nextLevel			= Clan.ClanFunction.GetResearch_LevelMax(m_currentResearch_type);

				m_lblResearchLevel.text	= UITool.GetLevelString(currentLevel);
				m_lblResearchName.text	= Clan.ClanFunction.GetResearch_Name(m_currentResearch_type);
				m_lblExplain.text		= Clan.ClanFunction.GetResearch_Explain(m_currentResearch_type);

				m_lblNowLevel.text		= UITool.GetLevelString(currentLevel);
				m_lblNowStatus.text		= Clan.ClanFunction.GetResearch_LevelComent(m_currentResearch_type, currentLevel);

				// For example, level 3 of max 5 shows level 4 and its effect, while level 5 of max
				// 5 goes to the else branch: string 10000039, a blank status and no button.
				if (currentLevel < nextLevel)
				{
					m_lblNextLevel.text		= UITool.GetLevelString(currentLevel + 1);
					m_lblNextStatus.text	= Clan.ClanFunction.GetResearch_LevelComent(m_currentResearch_type, currentLevel + 1);


					Global.USER_CLAN_GRADE clanGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
					// The button appears only for masters and submasters below the maximum level;
					// other grades see the next level without it.
					if (clanGrade == Global.USER_CLAN_GRADE.SUBMASTER ||
						clanGrade == Global.USER_CLAN_GRADE.MASTER)
					{
						int amount = Clan.ClanFunction.GetResearch_NeedPrice(m_currentResearch_type);
						m_btnUpgrade.gameObject.SetActive(true);
						m_infoUpgradePrice.SetData_Price(Global.EDEF_ITEM_TYPE.CAP, amount);
					}
					else
					{
						m_btnUpgrade.gameObject.SetActive(false);
					}
				}
				else
				{
					m_lblNextLevel.text		= GlobalFunction.GetString(10000039);
					m_lblNextStatus.text	= string.Empty;
					m_btnUpgrade.gameObject.SetActive(false);
				}
			}
		}


		private void OnClickUpgrade()
		{
			

			if (m_currentResearch_type.Equals(Clan.EResearch_Type.NONE) ||
				(int)m_currentResearch_type >= (int)Clan.EResearch_Type.NUM)
				return;



			//------------------------------------------------------------------
			// 클랜 등급 체크
			Global.USER_CLAN_GRADE clanGrade = GlobalBase<UserDataManager>.Instance.UsersClan.ClanGrade;
			// Grade is read again at click time; if it no longer allows upgrading, the button is
			// hidden and nothing is sent.
			if (clanGrade != Global.USER_CLAN_GRADE.SUBMASTER &&
				clanGrade != Global.USER_CLAN_GRADE.MASTER)
			{
				m_btnUpgrade.gameObject.SetActive(false);
				return;
			}
			//------------------------------------------------------------------



			int level		= Clan.ClanFunction.GetResearch_Level(m_currentResearch_type);
			// Level, maximum and price are read fresh here, so a click after the research reached
			// its maximum returns without a request.
			int maxLevel	= Clan.ClanFunction.GetResearch_LevelMax(m_currentResearch_type);
			int amount		= Clan.ClanFunction.GetResearch_NeedPrice(m_currentResearch_type);



			//------------------------------------------------------------------
			// 레벨 체크
			if (level >= maxLevel)
				return;
			//------------------------------------------------------------------

			//------------------------------------------------------------------
			// 돈계산 체크
			if (amount > GlobalBase<UserDataManager>.Instance.UsersClan.CAP)
			{
				// A price above the clan's CAP shows a not-enough message and stops before any
				// request.
				UISystemMessage.ShowText(
					GlobalFunction.GetNotEnoughString(Global.EDEF_ITEM_TYPE.CAP));

				return;
			}
			//------------------------------------------------------------------

			RequestClanLabUpgrade();


		}


		private void RequestClanLabUpgrade()
		{
			GlobalBase<ClanManager>.Instance.RequestClanLabUpgrade((int)m_currentResearch_type, OnResponceClanLabUpgrade);
		}

		private void OnResponceClanLabUpgrade(JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, false) == true)
			{
				UISystemMessage.ShowText(
					string.Format(GlobalFunction.GetString(10050080),
					Clan.ClanFunction.GetResearch_Name(m_currentResearch_type)));
			}

			// Called whether or not the request succeeded.
			if (OnDelRefresh != null)
				OnDelRefresh();
		}
	}
}
