/*
 * Clan war result panel. UpdateUI shows the user's max stage from the clan war data and, on a win,
 * a message with the cleared stage, otherwise a fixed message. SetData stores the stage values
 * passed by the caller, and OnRelease puts them back to -1.
 */
using UnityEngine;
using JalroRio;
using UI_Result;

namespace UI_Result.Result
{
    public class Result_CVC : Result_Base
    {
        #region 컴포넌트 정보
        private UILabel m_lblMaxStage;
        private UILabel m_lblResultMessage;
        #endregion

        /// <summary>
        /// -1 marks that no value was passed through SetData.
        /// </summary>
        private int beforeClearStage = -1;
        private int beforeMaxStage = -1;

        protected override void UpdateUI()
        {
            // Read live from the user's clan war data when UpdateUI runs, not from the SetData
            // arguments.
            int current_maxStage = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.MaxStage;
            this.m_lblMaxStage.text = string.Format("{0} : {1}",
                GlobalFunction.GetString(10050107),
                current_maxStage);

            if (this.IsWin)
            {
                int stage = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.ClearStage;
                this.m_lblResultMessage.text = string.Format(GlobalFunction.GetString(10050185), stage);
            }
            else
            {
                this.m_lblResultMessage.text = GlobalFunction.GetString(10050186);
            }
        }

        protected override void Init()
        {
            base.Init();

            // "infomation" is the child's name as spelled in the hierarchy.
            Transform info = this.transform.FindChild("infomation");
            this.m_lblMaxStage = info.FindChild("lblMaxStage").GetComponent<UILabel>();
            this.m_lblResultMessage = info.FindChild("lblResultMessage").GetComponent<UILabel>();
        }

        protected override void OnRelease()
        {
            this.m_lblMaxStage = this.m_lblResultMessage = null;

            this.beforeClearStage = this.beforeMaxStage = -1;

            base.OnRelease();
        }

        public override void SetData(params object[] args)
        {
            base.SetData(args);

            // args must hold two boxed ints in this order; a missing or non-int entry throws.
            // base.SetData runs first so Init has found the labels.
            this.beforeClearStage = (int)args[0];
            this.beforeMaxStage = (int)args[1];
        }
    }
}
