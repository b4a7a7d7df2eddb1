/*
 * Keeps the lobby's right-hand group in step with user data. It sets the clan button's look, the
 * "new" badges on the event, mail, achievement, SNS and battle-record buttons, and the attendance
 * NR button. Init resolves child widgets by path once, guarded by IsInit. Every public method
 * calls Init first, so any of them may be called first. UpdateUI runs both refreshes, and the
 * badge on the flip button summarises the five table badges.
 */
namespace Lobby
{
	using UnityEngine;
	using JalroRio;

	/// <summary>
	/// 로비 우측 그룹 관리.
	/// </summary>
	public class UILobby_RightGroup : JalroRio.UIObjectBase
	{

        /// <summary>
        /// 클랜.
        /// </summary>
        public UIButton m_btnClan;

        /// <summary>
        /// 클랜 마크.
        /// </summary>
        private UIClanMarkSlot m_clanMarkSlot;

        /// <summary>
        /// 클랜 생성, 클랜 가입 배경.
        /// </summary>
        private UISprite m_imgClanBack;

        /// <summary>
        /// 클랜 생성, 클랜 가입 멘트.
        /// </summary>
        private UILabel m_lblClanInfo;
		
		/// <summary>
		/// 플립 버튼.
		/// </summary>
		public UINguiFlip m_flip;
		
		/// <summary>
		/// 그룹 NEW.
		/// </summary>
		private UISprite spriteGroupNew;

		/// <summary>
		/// 테이블.
		/// </summary>
		public Transform m_transTable;

		/// <summary>
		/// 이벤트 NEW.
		/// </summary>
		private GameObject spriteEventNew;

		/// <summary>
		/// 우편 NEW.
		/// </summary>
		private GameObject spriteMailNew;

		/// <summary>
		/// 업적 NEW.
		/// </summary>
		private GameObject spriteAchievementNew;

		/// <summary>
		/// SNS NEW.
		/// </summary>
		private GameObject spriteSNSNew;

		/// <summary>
		/// 전적기록 NEW.
		/// </summary>
		private GameObject spriteBattleRecordNew;

		/// <summary>
		/// 출첵이벤트 NR.
		/// </summary>
		private UIButton m_btnAttendanceNR;

		/// <summary>
		/// 출첵이벤트 NR New.
		/// </summary>
		private GameObject spriteAttendanceNRNew;

		/// <summary>
		/// 초기화.
		/// </summary>
		protected override void Init()
		{
			// The IsInit guard lets every public method call Init freely while the path lookups
			// run only once.
			if(IsInit.Equals(false))
			{
				base.Init();

                var root = this.transform;
                m_btnClan = UITool.FindComponent<UIButton>(root, "btnClan");
                m_clanMarkSlot = UITool.FindComponent<UIClanMarkSlot>(m_btnClan);
                m_imgClanBack = UITool.FindComponent<UISprite>(m_btnClan, "imgBack");
                m_lblClanInfo = UITool.FindComponent<UILabel>(m_btnClan, "lblInfo");
                // The mark starts in its default state until UpdateClanMark supplies real data.
                m_clanMarkSlot.SetDefault();

                // Inspector-assigned references win; the path lookup is only a fallback when the
                // field is empty.
                if (m_flip == null)
				{
					m_flip = UITool.FindComponent<UINguiFlip> (this, "Group/btnFlip");
				}
				
				spriteGroupNew = UITool.FindComponent<UISprite>(m_flip, "imgNew");
				
				if (m_transTable == null)
				{
					m_transTable = gameObject.transform.FindChild("Group/Table");
				}
				
				spriteEventNew = UITool.FindGameObject (m_transTable, "btnEvent/New");
				spriteMailNew = UITool.FindGameObject (m_transTable, "btnMail/New");
				spriteAchievementNew = UITool.FindGameObject (m_transTable, "btnAchievement/New");
				spriteSNSNew = UITool.FindGameObject (m_transTable, "btnSNS/New");
				spriteBattleRecordNew = UITool.FindGameObject (m_transTable, "btnRecode/New");

				m_btnAttendanceNR = UITool.FindComponent<UIButton> (root, "btnAttendanceNR");
				spriteAttendanceNRNew = UITool.FindGameObject (m_btnAttendanceNR.transform, "New");
			}
		}

		public void UpdateUI()
		{
			Init();

            UpdateClanMark();
            UpdateNewMark();
		}

		/// <summary>
		/// 클랜 마크 갱신.
		/// </summary>
		public void UpdateClanMark()
		{
			Init();

			var usersClan = GlobalBase<UserDataManager>.Instance.UsersClan;
			bool isOpenClan = usersClan.IsOpenClan;
			// Covers three states: clan feature locked, feature open but no clan, and member of a
			// clan. Locked shows the lock background with a formatted message, no clan shows the
			// empty background with a message, and a member shows the clan mark with no text.
			if (isOpenClan.Equals(false))
			{
				m_imgClanBack.spriteName = "Btn_Clan_Lock";
				m_lblClanInfo.text = string.Format(GlobalFunction.GetString(10050081), 8);
				m_clanMarkSlot.SetDefault();
				m_clanMarkSlot.SetTweenWidgetValue(true);
			}
			else if (usersClan.IsGetClan.Equals(false))
			{
				m_imgClanBack.spriteName = "Btn_Clan_Empty";
				m_lblClanInfo.text = GlobalFunction.GetString(10050082);
				m_clanMarkSlot.SetDefault();
				m_clanMarkSlot.SetTweenWidgetValue(true);
			}
			else
			{
				m_imgClanBack.spriteName = "Btn_Clan_Empty";
				m_lblClanInfo.text = string.Empty;
				m_clanMarkSlot.SetData(usersClan.ClanMark);
				m_clanMarkSlot.SetTweenWidgetValue(true);
			}

			// The background sprite name can change above, so the widget is resized to the new
			// sprite's native size.
			m_imgClanBack.MakePixelPerfect();
		}
		
		public void UpdateNewMark()
		{
			Init();
			
			// Counts how many of the five table badges are lit, which decides the flip button's
			// badge at the end.
			int count = 0;
			// 출석 체크 (Check order - attendanceYN -> attendance3YN -> attendance7YN)
			if (!GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceYN 
			    || !GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance3YN 
			    || !GlobalBase<UserDataManager>.Instance.UsersEvent.Attendance7YN) {
				// The event badge stays on while any one of the three attendance flags is still
				// false.
				spriteEventNew.SetActive (true);
				count++;
			} else {
				spriteEventNew.SetActive (false);
			}
			// 우편
			if (GuideManager.CheckType (Guide.ECheck_Type.MAIL_GetReward)) {
				spriteMailNew.SetActive (true);
				count++;
			} else {
				spriteMailNew.SetActive (false);
			}
			// 업적
			if (GuideManager.CheckType (Guide.ECheck_Type.QUEST_GetReward)) {
				spriteAchievementNew.SetActive (true);
				// The achievement badge also replays its animation group on each refresh in which
				// it is shown.
				spriteAchievementNew.GetComponent<NguiAnimGroup> ().PlayForward ();
				count++;
			} else {
				spriteAchievementNew.SetActive (false);
			}
			// 친구 요청
			if (GuideManager.CheckType (Guide.ECheck_Type.FRIEND_Request)) {
				spriteSNSNew.SetActive (true);
				count++;
			} else {
				spriteSNSNew.SetActive (false);
			}
			// 전적 확인
			if (GuideManager.CheckType (Guide.ECheck_Type.BATTLERECORD_NewRecord)) {
				spriteBattleRecordNew.SetActive (true);
				count++;
			} else {
				spriteBattleRecordNew.SetActive (false);
			}
			
			// Toggles the sprite component's enabled flag rather than its GameObject.
			spriteGroupNew.enabled = (count > 0) ? true : false;
			
			// 출황 체크 이벤트 NR
			if (GlobalFunction.Get_TableDefineConst().GetValue("ATTENDANCE_NR") == 1)
			{
				if (GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewLastTime > GlobalBase<TimeManager>.Instance.ServerTime) 
				{
					m_btnAttendanceNR.gameObject.SetActive(true);
					if (GlobalBase<UserDataManager>.Instance.UsersEvent.AttendanceNewYN == false) 
					{
						spriteAttendanceNRNew.SetActive (true);
					} 
					else 
					{
						spriteAttendanceNRNew.SetActive (false);
					}
				}
				else
				{
					m_btnAttendanceNR.gameObject.SetActive(false);
				}
			}
			else
			{
				m_btnAttendanceNR.gameObject.SetActive(false);
			}
		}
    }
}
