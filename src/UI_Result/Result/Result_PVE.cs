/*
 * Stage result panel. SetData takes the earned star count, looks up the current stage and its act
 * in the tables, and writes the act number, act name and stage name. UpdateUI shows the stars only
 * on a win and zero stars otherwise. Init finds the labels and the Star Grid's Result_Star, adding
 * that component if it is absent.
 */
using UnityEngine;
using JalroRio;
using UI_Result;

namespace UI_Result.Result
{
    public class Result_PVE : Result_Base
    {
        private UILabel actNumberLabel;
        private UILabel actNameLabel;
        private UILabel stageNameLabel;
        private Result_Star result_star;
        private int result_star_cnt;

        public override void SetData(params object[] args)
        {
            base.SetData(args);

            // args[0] must be the star count as a boxed int.
            this.result_star_cnt = (int)args[0];
            // The stage row comes from BattleManager's stageIdx; its act_idx selects the act row
            // on the next line.
            TableStage.Data stage_table = SingletonBase<TableManager>.Instance.Get<TableStage>().GetData(GlobalBase<BattleManager>.Instance.stageIdx);
            TableStageAct.Data table = SingletonBase<TableManager>.Instance.Get<TableStageAct>().GetData(stage_table.act_idx);
            // The act number shown is the act row's idx put into localized string 10080026.
            this.actNumberLabel.text = string.Format(GlobalFunction.GetString(10080026), table.idx);
            this.actNameLabel.text = table.name;
            if (stage_table != null)
                this.stageNameLabel.text = string.Format(GlobalFunction.GetString(10080027), stage_table.stage_num) + "  " + stage_table.name;
        }

        protected override void UpdateUI()
        {
            // A loss always shows 0 stars whatever count SetData stored.
            result_star.SetStar(this.IsWin ? this.result_star_cnt : 0);
        }

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation");
            this.actNumberLabel = info.FindChild("lblActNumber").GetComponent<UILabel>();
            this.actNameLabel = info.FindChild("lblActName").GetComponent<UILabel>();
            this.stageNameLabel = info.FindChild("lblStageName").GetComponent<UILabel>();

            info = this.transform.FindChild("infomation/Star Grid");
            this.result_star = info.GetComponent<Result_Star>();
            // Adding the component when it is missing keeps result_star non-null for UpdateUI and
            // OnRelease.
            if (this.result_star == null)
                this.result_star = info.gameObject.AddComponent<Result_Star>();
        }

        protected override void OnRelease()
        {
            this.actNumberLabel = this.actNameLabel = this.stageNameLabel = null;

            // The star component releases its own state before the reference is dropped.
            if (this.result_star != null)
                this.result_star.OnRelease();
            this.result_star = null;

            base.OnRelease();
        }
    }
}
