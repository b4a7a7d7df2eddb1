/*
 * Daily dungeon reward panel. Init finds the no-reward label and the box slot; UpdateUI fills the
 * box slot with the box count passed to Open and shows the no-reward label only when that count is
 * zero.
 */
using UnityEngine;
using UI_Result;

namespace UI_Result.Reward
{
    public class Reward_Daily : Reward_Base
    {
        #region 컴포넌트 정보
        private Result_Box m_slotBox;
        private UILabel m_lblNoReward;
        #endregion

        protected override void UpdateUI()
        {
            this.m_slotBox.Create(this.Box_Count);
            // E.g. Box_Count 0 shows the label, while 3 hides it.
            this.m_lblNoReward.gameObject.SetActive(Box_Count == 0);
        }

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation");
            this.m_lblNoReward = info.FindChild("lblNoReward").GetComponent<UILabel>();

            Transform trans = info.transform.FindChild("reward/box");
            this.m_slotBox = new Result_Box(ref trans);
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            // The base release runs first, then the box slot reference is dropped.
            this.m_slotBox = null;
        }

        protected override void OnReset()
        {
            base.OnReset();
        }
    }
}
