using UnityEngine;

namespace UI_Result.Reward
{
    /// <summary>
    /// 승리 연출용 컨트롤러입니다.
    /// </summary>
    public abstract class Reward_Base : MonoBehaviour
    {
        #region 컴포넌트 정보
        private UILabel m_lblTitle;
        private GameObject m_objWin;
        #endregion

        #region 전투 정보
        /// <summary>
        /// 전투 타입 (전투 설정)
        /// </summary>
        private UIResult_Manager.BattleMode mode;
        /// <summary>
        /// 전투 타입 (전투 설정)
        /// </summary>
        protected UIResult_Manager.BattleMode Battle_Mode { get { return this.mode; } }
        /// <summary>
        /// 승리 타입
        /// </summary>
        private UIResult_Manager.BattleResult result;
        protected UIResult_Manager.BattleResult Battle_Result { get { return this.result; } }
        /// <summary>
        /// 보물 상자 개수
        /// </summary>
        private byte box_cnt;
        /// <summary>
        /// Stored as a byte, so box counts range from 0 to 255.
        /// </summary>
        protected int Box_Count { get { return this.box_cnt; } }
        /// <summary>
        /// RESULT counts as a win as well as WIN.
        /// </summary>
        protected bool IsWin { get { return this.result.Equals(UIResult_Manager.BattleResult.WIN) || this.result.Equals(UIResult_Manager.BattleResult.RESULT); } }
        #endregion

        #region Public Method
        public virtual void SetData(params object[] args)
        {
            this.Init();
        }

        /// <summary>
        /// 해당 항목 열기
        /// </summary>
        /// <param name="_mode">전투 타입 (전투 설정)</param>
        /// <param name="_result">승리 타입</param>
        /// <param name="_box_cnt">보물 상자 개수</param>
        public void Open(UIResult_Manager.BattleMode _mode, UIResult_Manager.BattleResult _result, byte _box_cnt)
        {
            this.mode = _mode;
            this.result = _result;
            this.box_cnt = _box_cnt;

            // Activated before Init finds children. UpdateUI reads Box_Count, so mode, result and
            // count are stored first, and SetWinLose runs last.
            this.SetActive(true);

            // 오브젝트 초기화
            this.Init();
            // 승패에 따른 UI 갱신 
            this.UpdateUI();
            // 데이터 초기화
            this.OnReset();

            // Win UI Setting
            this.SetWinLose();
        }

        /// <summary>
        /// 해당 창 닫힘
        /// </summary>
        public virtual void Closed()
        {
            this.SetActive(false);

            // References are nulled after hiding, so the next Open re-runs Init.
            OnRelease();
        }
        #endregion

        #region Protected Method
        protected void SetActive(bool activate)
        {
            this.gameObject.SetActive(activate);
        }

        protected abstract void UpdateUI();

        /// <summary>
        /// 오브젝트 초기화
        /// </summary>
        protected virtual void Init()
        {
            Transform bg = this.transform.FindChild("BG");
            // Title
            this.m_lblTitle = bg.FindChild("lblPushTitle").GetComponent<UILabel>();
            this.m_objWin = bg.FindChild("Win").gameObject;
        }

        /// <summary>
        /// Object Releasing
        /// </summary>
        protected virtual void OnRelease()
        {
            // Only drops references; nothing in the hierarchy is changed.
            this.m_lblTitle=null;
            this.m_objWin = null;
        }

        /// <summary>
        /// 데이터 초기화
        /// </summary>
        protected virtual void OnReset()
        {
            
        }

        /// <summary>
        /// 승패 UI 변경
        /// </summary>
        protected void SetWinLose()
        {
            // Not virtual, so every reward panel gets the same gold title and Win toggle.
            if (this.m_lblTitle != null)
                this.m_lblTitle.color = this.IsWin ? CColor.gold : Color.white;
            if (this.m_objWin != null)
                this.m_objWin.SetActive(this.IsWin);
        }
        #endregion
    }

}
