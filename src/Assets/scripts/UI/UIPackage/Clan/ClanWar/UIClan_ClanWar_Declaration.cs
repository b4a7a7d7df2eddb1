/*
 * Runs the clan war opponent search page. Opening it shows the player's own clan beside an empty
 * second slot. A coroutine then fills a gauge and shows random marks for about five seconds (50
 * steps of 0.1 s), and only after that does it ask the clan manager for a match target. The
 * response callback stops the coroutine, stores the opponent's index, name, level, mark and start
 * time in fields, and calls Refresh. Refresh uses the empty or filled opponent name to switch
 * between the searching layout and the found layout with the confirm button.
 */
namespace UIClan.ClanWar
{
	using JalroRio;
	using UIComponent;
	using LitJson;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// CVC대전 선전포고 페이지
	/// </summary>
	public class UIClan_ClanWar_Declaration : UIClanBase
	{
		private UIClanMarkSlot 	m_markTeam01;
		private UIClanMarkSlot 	m_markTeam02;
		private UILabel 		m_lblLevelName01;
		private UILabel			m_lblLevelName02;
		private UILabel			m_lblDesc;
		private UISlider		m_sliderProgress;
		private UIButton		m_btnConfirm;

		/// <summary>
		/// These fields are written only by the match response. An empty m_targetClanName is the
		/// signal Refresh and the wait loop use for "no opponent yet".
		/// </summary>
		private int 	m_targetClanIdx;
		private string	m_targetClanName;
		private int		m_targetClanLevel;
		private int		m_targetClanMark;
		private double	m_targetStartTime;

		private bool	m_waitNetwork;
		private const float kWaitNetworkTime = 5f;

		public UIClan_ClanWar_Declaration() : base() { }

		protected override void Init()
		{
			// IsInit makes this body run once per page instance. Later opens skip the widget
			// lookups.
			if (IsInit.Equals(false))
			{
				base.Init();

				this.m_pageType = ECLAN_PAGE.CLAN_WAR_DECLARATION;
				this.m_titleIdx = 10050116;
				this.m_sound = "BGM_CVC_LOBBY";

				var trContent = this.transform.FindChild("Anim/Content");

				this.m_markTeam01 = UITool.FindComponent<UIClanMarkSlot>(trContent, "Team01");
				this.m_markTeam02 = UITool.FindComponent<UIClanMarkSlot>(trContent, "Team02");

				this.m_lblLevelName01 = UITool.FindComponent<UILabel>(trContent, "Team01/lblLevelName");
				this.m_lblLevelName02 = UITool.FindComponent<UILabel>(trContent, "Team02/lblLevelName");
				this.m_lblDesc = UITool.FindComponent<UILabel>(trContent, "lblSearchDesc");

				this.m_sliderProgress = UITool.FindComponent<UISlider>(trContent, "Progress");

				this.m_btnConfirm = UITool.FindComponent<UIButton>(trContent, "btnConfirm");
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			// Clearing the name forces Refresh into the searching layout. Level, mark and start
			// time are not reset, so they keep earlier values until a response overwrites them.
			this.m_targetClanIdx = 0;
			this.m_targetClanName = string.Empty;

			this.Refresh();
		}

		protected override void PostOpen()
		{
			base.PostOpen();

			// 빙글빙글 애니메이션
			this.StartCoroutine(this.Progress_WaitGage());

			// Page loading ends at once while the search keeps animating in the background.
			this.EndPageLoad();
		}

		/// <summary>
		/// Arguments are ignored; the opponent comes only from the server response.
		/// </summary>
		public override void SetData(params object[] args)
		{
		}

		public override void Refresh()
		{
			base.Refresh();

			// The left side always shows the player's own clan, taken from the cached user data.
			var usersClanInfo = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo;

			this.m_markTeam01.SetData(usersClanInfo.ClanMark);
			this.m_lblLevelName01.text = string.Format("{0} {1}", UITool.GetLevelString(usersClanInfo.ClanLevel, 0), usersClanInfo.ClanName);

			// Searching layout: a default mark, a visible gauge reset to 0, a hidden confirm
			// button and a blank description.
			if (string.IsNullOrEmpty(this.m_targetClanName))
			{
				this.m_markTeam02.SetDefault();
				this.m_lblLevelName02.text = string.Empty;
				this.m_sliderProgress.gameObject.SetActive(true);
				this.m_sliderProgress.value = 0f;
				this.m_btnConfirm.gameObject.SetActive(false);
				this.m_lblDesc.text = string.Empty;
			}
			else
			{
				// 타겟이 정해졌어~
				this.m_markTeam02.SetData(this.m_targetClanMark);
				this.m_lblLevelName02.text = string.Format("{0} {1}", UITool.GetLevelString(this.m_targetClanLevel, 0), this.m_targetClanName);

				this.m_sliderProgress.gameObject.SetActive(false);
				this.m_btnConfirm.gameObject.SetActive(true);

				// The target start time is converted from server time to local time, then
				// formatted with the given format index.
				var lastTime = UITool.ConvertDateTimeText(GlobalBase<TimeManager>.Instance.GetLocalDateTime(this.m_targetStartTime), 10000043);
				// The format string receives {0} the opponent level text, {1} the opponent name
				// and {2} the formatted start time.
				this.m_lblDesc.text = string.Format(GlobalFunction.GetString(10050119), UITool.GetLevelString(this.m_targetClanLevel, 0), this.m_targetClanName, lastTime);
			}
		}

		public override void OnClickBack()
		{
			base.OnClickBack();

			// Stops the search coroutine, so it cannot reach the match request after the page is
			// left.
			this.StopAllCoroutines();

			this.ChangePage(ECLAN_PAGE.CLAN_WAR);
		}

		private IEnumerator Progress_WaitGage()
		{
			this.m_sliderProgress.value = 0f;
			// The description is set here because Refresh cleared it just before the coroutine
			// started.
			this.m_lblDesc.text = GlobalFunction.GetString(10050118);
			yield return YieldInsturctionCache.WaitForEndOfFrame;

			int waitCount = 0;
			int totalCount = 50;
			while (waitCount < totalCount)
			{
				waitCount++;
				// The gauge tops out at 0.95 instead of 1. For example, waitCount 10 gives
				// 10*0.95/50 = 0.19, and waitCount 50 gives 0.95.
				this.m_sliderProgress.value = ((float)waitCount * 0.95f) / (float)totalCount;

				var addComma = string.Empty;
				// Writes waitCount % 5 + 1 dots. For example, waitCount 7 gives 3 dots, so the
				// text cycles from 1 to 5 dots.
				for (int i = 0; i <= (waitCount % 5); ++i)
					addComma += ".";
				this.m_lblLevelName02.text = addComma;
				this.m_markTeam02.SetRandom();

				yield return YieldInsturctionCache.WaitForSeconds(0.1f);
			}

			// Sent once, after the timed phase. The following loop only animates the name and mark
			// while it waits.
			this.RequestClanWarTargetMatch();

			// The slider is left unchanged here. The loop ends when a response fills the name, or
			// when the callback's StopAllCoroutines halts it.
			while (string.IsNullOrEmpty(this.m_targetClanName))
			{
				waitCount++;
				var addComma = string.Empty;
				for (int i = 0; i <= (waitCount % 5); ++i)
					addComma += ".";
				this.m_lblLevelName02.text = addComma;
				this.m_markTeam02.SetRandom();

				yield return YieldInsturctionCache.WaitForSeconds(0.1f);
			}
		}

		private void RequestClanWarTargetMatch()
		{
			this.m_waitNetwork = true;
			GlobalBase<ClanManager>.Instance.RequestClanWarTargetMatch(this.OnResponseClanWarTargetMatch);
		}

		private void OnResponseClanWarTargetMatch(JsonData jsonData, int errorCode)
		{
			this.m_waitNetwork = false;

			// 네트워크 처리를 했으므로
			this.StopAllCoroutines();

			if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
			{
				// User 업데이트
				UserDataManager.Instance.UpdateData(jsonData);
				UIUserResouce_Manager.instance.UpdateMoney();

				// 데이터 업데이트
				if (jsonData.Keys.Contains("target") == true)
				{
					ConvertJson.ToInt32(jsonData["target"], "clan_idx", ref this.m_targetClanIdx);
					ConvertJson.ToString(jsonData["target"], "clan_name", ref this.m_targetClanName);
					ConvertJson.ToInt32(jsonData["target"], "clan_level", ref this.m_targetClanLevel);
					ConvertJson.ToInt32(jsonData["target"], "clan_mark", ref this.m_targetClanMark);

					if (jsonData["target"].Keys.Contains("start_time") == true)
					{
						// start_time is read as an int and widened to double, the type
						// TimeManager.GetLocalDateTime receives here.
						int temp = 0;
						ConvertJson.ToInt32(jsonData["target"], "start_time", ref temp);
						this.m_targetStartTime = (double)temp;
					}
				}

				this.Refresh();
			}
			else
			{
				// One specific error code gets its own localized message. Every other failure goes
				// through the generic error display as a system message.
				if (errorCode.Equals(90002019))
				{
					UISystemMessage.ShowText(GlobalFunction.GetString(10050162));
				}
				else 
				{
					GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE);
				}

				// Any failure leaves the page and returns to the clan war page.
				this.OnClickBack();
			}
		}
	}
}
