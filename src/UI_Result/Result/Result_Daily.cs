/*
 * Daily dungeon result panel. UpdateUI finds the played dungeon in the daily dungeon table by
 * BattleManager's playidx, shows its localized name, and writes its difficulty text above a win or
 * lose line.
 */
using UnityEngine;
using JalroRio;
using UI_Result;

namespace UI_Result.Result
{
    public class Result_Daily : Result_Base
    {
        #region 컴포넌트 정보
        private UILabel m_lblDungeonName;
        private UILabel m_lblResultMessage;
        #endregion

        protected override void UpdateUI()
        {
            int idx = GlobalBase<BattleManager>.Instance.playidx;
            TableDungeonDaily table_dungeon = SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>();
            // The row is used directly; its name_idx is a string key resolved through GetString.
            TableDungeonDaily.Data data_dungeon = table_dungeon.GetData(idx);
            this.m_lblDungeonName.text = GlobalFunction.GetString(data_dungeon.name_idx); ;
            string difficult = GlobalFunction.GetDifficultString(data_dungeon.difficult);
            // Two lines joined by a newline: the difficulty text, then string 170244 on a win or
            // 10180024 otherwise.
            this.m_lblResultMessage.text = string.Format("{0}\n{1}", difficult, this.IsWin ? GlobalFunction.GetString(170244) : GlobalFunction.GetString(10180024));
        }

        protected override void Init()
        {
            base.Init();

            Transform info = this.transform.FindChild("infomation");
            // These labels sit under infomation beside the base clear-time label.
            this.m_lblDungeonName = info.FindChild("lblDungeonName").GetComponent<UILabel>();
            this.m_lblResultMessage = info.FindChild("lblResultMessage").GetComponent<UILabel>();
        }

        protected override void OnRelease()
        {
            this.m_lblDungeonName = null;
            this.m_lblResultMessage = null;

            base.OnRelease();
        }
    }
}
