/*
 * Defence battle result panel. Init finds the state label, state sprite and the Victory and Defeat
 * objects and hides both. UpdateUI writes the title with the defence battle id, then styles the
 * state label, sprite and objects for WIN or LOSE. Because Open calls SetWinLose after UpdateUI,
 * the title text set here keeps the base colour rule.
 */
using JalroRio;
using UnityEngine;
using UI_Result;

namespace UI_Result.Result
{
    public class Result_Defence : Result_Base
    {
        #region 컴포넌트 정보
        private UILabel m_lblStateName;
        private UISprite m_imgState;
        private GameObject m_objVictory;
        private GameObject m_objDefeat;
        #endregion

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation");
            this.m_lblStateName = info.FindChild("lblStateName").GetComponent<UILabel>();
            this.m_imgState = info.FindChild("Result/imgState").GetComponent<UISprite>();

            // Both start hidden so neither shows when the result is neither WIN nor LOSE.
            this.m_objVictory = UITool.FindGameObject(info, "Result/Victory");
            this.m_objDefeat = UITool.FindGameObject(info, "Result/Defeat");
            this.m_objVictory.SetActive(false);
            this.m_objDefeat.SetActive(false);
        }

        protected override void UpdateUI()
        {
            int id = GlobalBase<BattleManager>.Instance.DefenceBattle_id;
            // Overwrites the base title label's text with the battle id put into localized string
            // 10000078.
            this.m_lblTitle.text = string.Format(GlobalFunction.GetString(10000078), id);

            // Switches on UIResult_Manager's battleResult, not the stored Battle_Result; any other
            // value, such as RESULT, leaves the label and sprite as they were and both objects
            // hidden from Init.
            switch (UIResult_Manager.instance.battleResult)
            {
                case UIResult_Manager.BattleResult.WIN:
                    this.m_lblStateName.text = GlobalFunction.GetString(10000090);
                    // Gradient colours are given as hex strings to CColor.GetColor; warm tones for
                    // a win, red tones for a loss below.
                    this.m_lblStateName.gradientTop = CColor.GetColor("FFCC66FF");
                    this.m_lblStateName.gradientBottom = CColor.GetColor("FF9933FF");
                    // The frame sprite is chosen by outcome: _01 for a win, _02 for a loss.
                    this.m_imgState.spriteName = "Frame_Defence_Town_01";
                    this.m_objVictory.SetActive(true);
                    this.m_objDefeat.SetActive(false);
                    break;
                case UIResult_Manager.BattleResult.LOSE:
                    this.m_lblStateName.text = GlobalFunction.GetString(10000091);
                    this.m_lblStateName.gradientTop = CColor.GetColor("FF6666FF");
                    this.m_lblStateName.gradientBottom = CColor.GetColor("CC0000FF");
                    this.m_imgState.spriteName = "Frame_Defence_Town_02";
                    this.m_objVictory.SetActive(false);
                    this.m_objDefeat.SetActive(true);
                    break;
            }
        }

        protected override void OnRelease()
        {
            this.m_lblStateName = null;
            this.m_imgState = null;
            this.m_objVictory = this.m_objDefeat = null;

            base.OnRelease();
        }
    }

}
