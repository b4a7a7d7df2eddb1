using UnityEngine;
using JalroRio;

namespace UI_Lobby.LobbyInfo
{
    /// <summary>
    /// 퀘스트 정보.
    /// </summary>
    public class UILobby_QuestInfo : UILobby_InfoBase
    {
        /// <summary>
        /// 최대 레벨 신속보기 표시.
        /// </summary>
        private UILabel m_lblTipExplain;

        /// <summary>
        /// 퀘스트 정보.
        /// </summary>
        private UIQuest.UIQuestInfo m_questInfo;

        /// <summary>
        /// 완료 문구.
        /// </summary>
        private GameObject m_objComplete;

        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                var root = this.transform;
                m_questInfo = root.GetComponentInChildren<UIQuest.UIQuestInfo>();
                m_objComplete = UITool.FindGameObject(m_questInfo, "Complete");
                m_lblTipExplain = root.FindChild("lblPushTipExplain").GetComponent<UILabel>();
            }
        }

        /// <summary>
        /// 데이터 설정.
        /// </summary>
        protected override void SetData()
        {
            // Called here as well, so SetData works even before anything else has initialised this
            // entry.
            Init();

            // 미션이 비어 있다면 최대 레벨 신속보기 표시.
            if (SingletonBase<QuestManager>.Instance.MainQuestIDX.Equals(0))
            {
                m_lblTipExplain.enabled = true;
                m_questInfo.gameObject.SetActive(false);
            }
            else
            {
                m_lblTipExplain.enabled = false;
                m_questInfo.gameObject.SetActive(true);

                // 완료 활성화.
                bool isComplete = IsViewNew();
                if (m_objComplete != null)
                {
                    m_objComplete.SetActive(isComplete);
                }
            }
        }

        /// <summary>
        /// 정보 클릭시.
        /// </summary>
        protected override void OnClickInfo()
        {
            SingletonBase<UIManager>.Instance.Get<UILobby>().OnClickAchievement();
        }

        /// <summary>
        /// 새로운 정보 인지. (미션 달성)
        /// </summary>
        /// <returns></returns>
        public override bool IsViewNew()
        {   
            // Each call refreshes the quest widget as a side effect, not just a read.
            return m_questInfo.UpdateQuestData(SingletonBase<QuestManager>.Instance.MainQuestIDX, SingletonBase<QuestManager>.Instance.MainQuestCnt);
        }
    }
}
