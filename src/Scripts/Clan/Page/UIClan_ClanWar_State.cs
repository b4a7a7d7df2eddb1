/*
 * Switches the clan war status panel between an empty view and a scheduled view, and within the
 * scheduled view between a countdown to the start and a countdown to the end. UpdateRemainTime
 * reads the schedule flag and the start and end times from the shared clan war data, sets
 * m_isGetSchedule and m_isDuring, and writes the countdown label that applies. Refresh then
 * toggles the child objects and fills the team panels. FixedUpdate keeps the countdown moving
 * while a schedule exists, and redraws when the war passes its start time. Close uses objects that
 * are found only when Init runs through Open or Refresh.
 */
using UnityEngine;

namespace UIClan.ClanWar
{
    public class UIClan_ClanWar_State : MonoBehaviour
    {
        // ------------------------------------------------------------------------

        /// <summary>
        /// 일정 없음
        /// </summary>
        private GameObject m_objScheduleEmpty = null;

        /// <summary>
        /// 일정 등록
        /// </summary>
        private GameObject m_objGetSchedule = null;

        /// <summary>
        /// 전쟁 중
        /// </summary>
        private GameObject m_objScheduleDuring = null;

        /// <summary>
        /// 지정된 일정
        /// </summary>
        private GameObject m_objScheduleAppointed = null;

        /// <summary>
        /// 공통 > 적 클랜 정보
        /// </summary>
        private UIClan_ClanWar_TeamInfo m_common_TeamInfoTeam01 = null;
        /// <summary>
        /// 공통 > 내 클랜 정보
        /// </summary>
        private UIClan_ClanWar_TeamInfo m_common_TeamInfoTeam02 = null;
        /// <summary>
        /// 진행중 > 적 클랜 정보
        /// </summary>
        private UIClan_ClanWar_TeamInfo m_during_TeamInfoTeam01 = null;
        /// <summary>
        /// 진행중 > 내 클랜 정보
        /// </summary>
        private UIClan_ClanWar_TeamInfo m_during_TeamInfoTeam02 = null;

        /// <summary>
        /// 진행중 - 남은 시간(텍스트 - 시:분:초)
        /// </summary>
        private UILabel m_lblDuringTime = null;
        /// <summary>
        /// 지정 - 남은 시간 (텍스트 - !day+! 시간 ! 분 전투 시작)
        /// </summary>
        private UILabel m_lblAppointedTime = null;

        // ------------------------------------------------------------------------

        private bool m_isInit = false;
        /// <summary>
        /// Set by UpdateRemainTime from the clan war data; FixedUpdate does nothing while it is
        /// false.
        /// </summary>
        private bool m_isGetSchedule = false;
        /// <summary>
        /// True once server time is past StartTime; it is reset to false whenever there is no
        /// schedule.
        /// </summary>
        private bool m_isDuring = false;

        private void Init()
        {
            // The flag is set before the lookups, so later calls from Refresh skip them.
            if (m_isInit.Equals(false))
            {
                m_isInit = true;

                Transform cacheTransform = this.transform;

                m_objScheduleEmpty = JalroRio.UITool.FindGameObject(cacheTransform, "Empty");
                m_objGetSchedule = JalroRio.UITool.FindGameObject(cacheTransform, "GetSchedule");
                // During and Appointed are found under GetSchedule, so they can show only while
                // that parent is active.
                m_objScheduleDuring = JalroRio.UITool.FindGameObject(m_objGetSchedule, "During");
                m_objScheduleAppointed = JalroRio.UITool.FindGameObject(m_objGetSchedule, "Appointed");

                m_common_TeamInfoTeam01 = JalroRio.UITool.FindComponent<UIClan_ClanWar_TeamInfo>(m_objGetSchedule, "Common/TeamInfo01");
                m_common_TeamInfoTeam02 = JalroRio.UITool.FindComponent<UIClan_ClanWar_TeamInfo>(m_objGetSchedule, "Common/TeamInfo02");
                m_during_TeamInfoTeam01 = JalroRio.UITool.FindComponent<UIClan_ClanWar_TeamInfo>(m_objGetSchedule, "During/TeamInfo01");
                m_during_TeamInfoTeam02 = JalroRio.UITool.FindComponent<UIClan_ClanWar_TeamInfo>(m_objGetSchedule, "During/TeamInfo02");

                m_lblDuringTime = JalroRio.UITool.FindComponent<UILabel>(m_objGetSchedule, "During/lblRemainTime");
                m_lblAppointedTime = JalroRio.UITool.FindComponent<UILabel>(m_objGetSchedule, "Appointed/lblAppointedTimeDesc");

                // Both views start hidden until the first Refresh decides which one to show.
                m_objScheduleEmpty.SetActive(false);
                m_objGetSchedule.SetActive(false);
            }
        }

        public void Open()
        {
            Refresh();
        }

        public void Close()
        {
            m_objScheduleEmpty.SetActive(false);
            m_objGetSchedule.SetActive(false);
        }

        private void FixedUpdate()
        {
            if (m_isGetSchedule)
            {
                // The state is saved before updating so a change can be detected. For example,
                // with StartTime 100, the step where server time goes past 100 flips m_isDuring to
                // true, and Refresh swaps Appointed for During.
                bool wasDuring = m_isDuring;
                UpdateRemainTime();
                if (wasDuring != m_isDuring)
                {
                    Refresh();
                }
            }
        }

        public void Refresh()
        {
            Init();
            UpdateRemainTime();

            // Exactly one of the empty view and the scheduled view is active after these two
            // calls.
            m_objScheduleEmpty.SetActive(m_isGetSchedule.Equals(false));
            m_objGetSchedule.SetActive(m_isGetSchedule);

            if (m_isGetSchedule)
            {
                m_objScheduleDuring.SetActive(m_isDuring);
                m_objScheduleAppointed.SetActive(m_isDuring.Equals(false));

                // SetData(true) makes TeamInfo01 show the user's own clan, and SetData(false)
                // makes TeamInfo02 show the target clan.
                m_common_TeamInfoTeam01.SetData(true);
                m_common_TeamInfoTeam02.SetData(false);
                if (m_isDuring)
                {
                    // The in-progress team panels are filled only while the war is running, when
                    // their parent is visible.
                    m_during_TeamInfoTeam01.SetData(true);
                    m_during_TeamInfoTeam02.SetData(false);
                }
            }
        }

        private void UpdateRemainTime()
        {
            m_isGetSchedule = UserDataManager.Instance.UsersClan.ClanData.ClanWar.IsClanWarSchedule;
            if (m_isGetSchedule)
            {
                // The comparison is strict, so at exactly StartTime the panel still counts down to
                // the start.
                m_isDuring = UserDataManager.Instance.UsersClan.ClanData.ClanWar.StartTime < TimeManager.Instance.ServerTime;
                if (m_isDuring)
                {
                    // The time left until EndTime is passed to ConvertTimeText. For example, an
                    // end 3600 ahead of server time passes 3600, with HOUR as the base part.
                    m_lblDuringTime.text = JalroRio.UITool.ConvertTimeText((int)(UserDataManager.Instance.UsersClan.ClanData.ClanWar.EndTime - TimeManager.Instance.ServerTime), true, 0, JalroRio.UITool.ETIME_BASE_PART.HOUR);
                }
                else
                {
                    m_lblAppointedTime.text = JalroRio.UITool.ConvertTimeText((int)(UserDataManager.Instance.UsersClan.ClanData.ClanWar.StartTime - TimeManager.Instance.ServerTime), false, 10050172, JalroRio.UITool.ETIME_BASE_PART.HOUR);
                }
            }
            else
            {
                // Reset so that Refresh shows the empty view and no stale in-progress state
                // remains.
                m_isDuring = false;
            }
        }
    }
}
