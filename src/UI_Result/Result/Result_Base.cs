/*
 * Base for the battle result panels. Open stores the mode and result, shows the object, then runs
 * Init to look up child widgets, the subclass's UpdateUI to write mode-specific text, OnReset to
 * write the clear time and the selected avatar, and SetWinLose to recolour the title. Closed hides
 * the object and calls OnRelease, which drops every cached reference, so a later Open must run
 * Init again before anything is written. Subclasses extend Init and OnRelease and call the base.
 * SetData also runs Init, so its widgets can be filled before Open.
 */
using System;
using System.Linq;
using UnityEngine;
using UICard;
using UI_Result;

namespace UI_Result.Result
{
    /// <summary>
    /// 승리 연출용 컨트롤러입니다.
    /// </summary>
    public abstract class Result_Base : MonoBehaviour
    {
        #region 컴포넌트 정보
        protected UILabel m_lblTitle;
        private GameObject m_objWin;
        private UILabel playTimeNameLabel;
        private UILabel playTimeLabel;
        private UIAvatarInfo avatarInfo;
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
        /// RESULT counts as a win here, the same as WIN.
        /// </summary>
        protected bool IsWin { get { return Battle_Result.Equals(UIResult_Manager.BattleResult.WIN) || Battle_Result.Equals(UIResult_Manager.BattleResult.RESULT); } }
        #endregion

        #region Public Method
        /// <summary>
        /// Here SetData only runs Init; overrides call it first so the child references exist
        /// before they write to them, which also lets SetData run before Open.
        /// </summary>
        public virtual void SetData(params object[] args)
        {
            this.Init();
        }

        /// <summary>
        /// 해당 항목 열기
        /// </summary>
        /// <param name="_mode">전투 타입 (전투 설정)</param>
        /// <param name="_result">승리 타입</param>
        public void Open(UIResult_Manager.BattleMode _mode, UIResult_Manager.BattleResult _result)
        {
            // Stored before Init and UpdateUI because subclasses read Battle_Mode and IsWin during
            // those calls.
            this.mode = _mode;
            this.result = _result;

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
            // After this call every reference is null, so nothing may touch the widgets until Init
            // runs again through Open or SetData.
            this.SetActive(false);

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
            // Expects BG/lblPushTitle, BG/Win and infomation/lblClearTime/Label under this object;
            // if one is missing, FindChild returns null and the chained GetComponent throws.
            Transform bg = this.transform.FindChild("BG");
            // Title
            this.m_lblTitle = bg.FindChild("lblPushTitle").GetComponent<UILabel>();
            this.m_objWin = bg.FindChild("Win").gameObject;

            //// Info
            Transform info = this.transform.FindChild("infomation");

            this.playTimeNameLabel = info.FindChild("lblClearTime").GetComponent<UILabel>();
            // The time value is a child label of the name label. In DEFENCE, judged by
            // BattleManager's battleMode rather than the stored mode, avatarInfo is not looked up
            // and stays null, which OnReset and OnRelease check for.
            this.playTimeLabel = this.playTimeNameLabel.transform.FindChild("Label").GetComponent<UILabel>();
            // 아바타 정보 UI
            if (JalroRio.GlobalBase<BattleManager>.Instance.battleMode != UIResult_Manager.BattleMode.DEFENCE)
                this.avatarInfo = info.FindChild("HPSlider").GetComponent<UIAvatarInfo>();
        }

        /// <summary>
        /// Object Releasing
        /// </summary>
        protected virtual void OnRelease()
        {
            // Chained assignment clears all three labels at once.
            m_lblTitle = playTimeNameLabel = playTimeLabel = null;
            m_objWin = null;
            // avatarInfo is only present outside DEFENCE, so its own release runs only when it was
            // found.
            if (this.avatarInfo != null)
                avatarInfo.OnRelease();
            this.avatarInfo = null;
        }

        /// <summary>
        /// 데이터 초기화
        /// </summary>
        protected virtual void OnReset()
        {
            //// 클리어 타임
            float clearTime = JalroRio.GlobalBase<BattleManager>.Instance.playLimitTime - JalroRio.GlobalBase<BattleManager>.Instance.remainTime;
            // Clear time is playLimitTime minus remainTime, rounded up to whole seconds and shown
            // as minutes and seconds with hours dropped; e.g. 125.3 gives 126 and "02 : 06", and
            // 3725 gives 3725 % 3600 = 125 and "02 : 05".
            this.playTimeLabel.text = string.Format("{0:D2} : {1:D2}",
                (Mathf.CeilToInt(clearTime) % 3600) / 60,
                (Mathf.CeilToInt(clearTime) % 3600) % 60);

            // 대표 유닛
            var select_avatar = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.GetEnumerator();
            // Only the first avatar found with Select set is shown, and the loop stops there even
            // when avatarInfo is null; if none is selected, avatarInfo keeps whatever data it had.
            while (select_avatar.MoveNext())
            {
                if (select_avatar.Current.Value.Select)
                {
                    if (this.avatarInfo != null)
                        this.avatarInfo.SetData(select_avatar.Current.Value.Unit_IDX, select_avatar.Current.Value.Costume_Idx);
                    break;
                }
            }
        }

        /// <summary>
        /// 승패 UI 변경
        /// </summary>
        protected virtual void SetWinLose()
        {
            // Title turns gold on a win and white otherwise; the Win object is shown only on a
            // win.
            if (this.m_lblTitle != null)
                this.m_lblTitle.color = this.IsWin ? CColor.gold : Color.white;
            if (this.m_objWin != null)
                this.m_objWin.SetActive(this.IsWin);
        }
        #endregion
    }
    
}
