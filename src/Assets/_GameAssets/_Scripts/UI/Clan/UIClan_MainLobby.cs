/*
 * Clan main lobby page. On first Init it sets the page's type, layer, title string, background and
 * BGM, and builds two sub-panels: one for clan members and one for players without a clan. Each
 * time the page opens, it either redraws from local data, when returning from the clan war result
 * page, or fetches /clan/lobby and redraws from the reply. Refresh sends the user to the war
 * result page while a war reward status is set; otherwise it opens the sub-panel that matches clan
 * membership and ends the page load.
 */
using JalroRio;
using LitJson;
using UIClan.MainLobby;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIClan
{
	public class UIClan_MainLobby : UIClanBase
	{
		UIClanMarkSlot						m_clanMark						= null;
		UIClan_MainLobby_Subject			m_mainLobby_Subject				= null;
		UIClan_MainLobby_Independent		m_mainLobby_Independent			= null;

		UIClan_MainLobby_Tip				m_mainLobby_Tip					= null;

		public UIClan_MainLobby()
			: base()
		{ }

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_pageType				= ECLAN_PAGE.MAIN_LOBBY;

				m_layerType				= UICommonLayer.Layer_Type.POPUP_LAYER;

				m_titleIdx				= 10050001;

				m_backType				= UIBackgroundControl.EBackground_Type.CLAN;

				m_sound					= "BGM_CLAN_LOBBY";

				Transform tfAnim		= transform.FindChild("Anim");

				m_mainLobby_Subject		= AddClanComponent<UIClan_MainLobby_Subject>(tfAnim, "MainLobby_Subject");
				m_mainLobby_Independent	= AddClanComponent<UIClan_MainLobby_Independent>(tfAnim, "MainLobby_Independent");

				// Both sub-panels switch pages through this page's ChangePage.
				m_mainLobby_Subject.onChangePage = ChangePage;
				m_mainLobby_Independent.onChangePage = ChangePage;

				m_mainLobby_Tip			= UITool.FindComponent<UIClan_MainLobby_Tip>(tfAnim, "Content/Tip");
				m_mainLobby_Tip.Open(true);

				m_clanMark				= tfAnim.FindChild("Content/Mark").GetComponent<UIClanMarkSlot>();
				m_clanMark.SetDefault();
			}
		}

		/// <summary>
		/// The arguments are ignored; this only makes sure Init has run.
		/// </summary>
		public override void SetData(params object[] args)
		{
			Init();
		}


		protected override void PrevOpen()
		{
			base.PrevOpen();

			m_mainLobby_Tip.Open(true);

			UserDataManager.Users_Clan usersClan = GlobalBase<UserDataManager>.Instance.UsersClan;


			// Returning from the war result page redraws from data already held, with no server
			// round trip.
			if (PrevPageType == ECLAN_PAGE.CLAN_WAR_RESULT)
			{
				Refresh();
			}
			else
			{
				RequestClanLobby();
			}
		}

		protected override void PrevClose()
		{
			base.PrevClose();

			m_mainLobby_Subject.Close(true);
			m_mainLobby_Independent.Close(true);
		}

		public override void Refresh()
		{
			UserDataManager.Users_Clan usersClan = GlobalBase<UserDataManager>.Instance.UsersClan;

			if (usersClan.ClanWarReward.status != Global.USER_REWARD_STATUS.NONE)
			{
				// The page load is ended before moving to the result page, as in the normal branch
				// below.
				EndPageLoad();

				ChangePage(ECLAN_PAGE.CLAN_WAR_RESULT);
			}
			else
			{

				if (usersClan.IsGetClan)
				{
					m_mainLobby_Subject.Open(true);
					m_mainLobby_Independent.Close(true);

					m_clanMark.SetData(usersClan.ClanMark);
				}
				else
				{
					m_mainLobby_Independent.Open(true);
					m_mainLobby_Subject.Close(true);

					m_clanMark.SetDefault();
				}

				EndPageLoad();
			}
		}

		public override void OnClickBack()
		{
			base.OnClickBack();

			// Back first closes an open tip; only a later press with the tip closed changes to the
			// EXIT page.
			if (m_mainLobby_Tip.IsOpen)
			{
				// tip을 닫고
				m_mainLobby_Tip.OnClickBack();
			}
			else
			{
				// 이전 페이지로
				ChangePage(ECLAN_PAGE.EXIT);
			}
		}

		private void RequestClanLobby()
		{
			UserDataManager.Users_Clan usersClan = GlobalBase<UserDataManager>.Instance.UsersClan;

			Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

			SingletonBase<RequestHandler>.Instance.Request("/clan/lobby", packet, OnResponseClanLobby, true);
		}

		private void OnResponseClanLobby(JsonData jsonData, int errorCode)
		{
			// On failure, nothing in this method redraws the page or ends its load.
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true)
			{
				UserDataManager userDataManager = GlobalBase<UserDataManager>.Instance;
				userDataManager.UpdateData(jsonData);

				// The war reward status that Refresh tests is updated from the same reply before
				// Refresh runs.
				userDataManager.UsersClan.ClanWarReward.UpdateData(jsonData);

				UIUserResouce_Manager.instance.UpdateMoney();

				Refresh();
			}
		}

	}
}
