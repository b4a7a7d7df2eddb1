/*
 * Fills the building-specific section of the lobby detail's upgrade view. It overrides the
 * UILobbyDetail_PartListBase hooks for townhall, defence, minion extend, army, seven-gate and
 * barrack buildings. Each hook finds its section through GetSpecialBLDG and writes labels from the
 * building level table rows at the current level. Where an upgrade exists, some hooks also show
 * the gain at the next level.
 */
using JalroRio;
using System.Collections.Generic;
using UnityEngine;
using GameTable = TableManager;
using UserData = UserDataManager;
namespace LobbyDetail
{
    public class UILobbyDetail_Upgrade : UILobbyDetail_PartListBase
    {
        //---- Member
        private UILobbyDetail_OpenList m_townhallList = null;

        //---- Private Function
        protected override void UpdateTownhallInfo(int bldg_level)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.TOWNHALL);
            GameObject objBackground = UITool.FindGameObject(t, "lblPushUpgradeEmpty");
            if (m_townhallList == null) m_townhallList = UITool.FindComponent<UILobbyDetail_OpenList>(t);

            m_townhallList.DataUpdate(lobbyDetail.GetUsersBLDGIndex(), bldg_level);
            m_townhallList.Open(true);
            // The empty-message object is shown only when the open list has no items for this
            // level.
            objBackground.SetActive(m_townhallList.GetItemCount() == 0);
        }
        protected override void UpdateDefenceInfo(TableBuilding.Data dataBuilding, TableBuildingLevel.Data dataBuildingLevel)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.DEFENCE);
            UILabel lblChase = UITool.FindComponent<UILabel>(t, "RangeLabel/lblLabel");
            UILabel lblSpeed = UITool.FindComponent<UILabel>(t, "SpeedLabel/lblLabel");
            UILabel lblType = UITool.FindComponent<UILabel>(t, "TypeLabel/lblLabel");

            // Range and speed both come from the current level row.
            lblChase.text = JalroRio.UITool.GetAttackRangeString(dataBuildingLevel.attack_distance, false);
            lblSpeed.text = JalroRio.UITool.GetAttackSpeedString(dataBuildingLevel.attack_speed, false);

            string strAttackType = JalroRio.UITool.GetAttackTypeString(dataBuilding.attack_type);
            string strTargetType = JalroRio.UITool.GetTargetTypeString(dataBuilding.attack_target_type);
            // One label holds both attack type and target type, put together by a localized format
            // string.
            lblType.text = string.Format(GlobalFunction.GetString(10080024), strAttackType, strTargetType);
        }
        protected override void UpdateMinionExtendInfo(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.MINION_EXTEND);
            UILabel lblSummon = UITool.FindComponent<UILabel>(t, "SummonLabel");
            // "#,0" adds thousands separators, e.g. 1500 → "1,500".
            lblSummon.text = dataBuildingLevels[bldg_level].resource_keep.ToString("#,0");

            //업그레이드 가능할 경우만
            if (dataBuildingLevels[bldg_level].bldg_level_next > 0)
            {
                // The gain is the next row's resource_keep minus the current one, e.g. 10 then 15
                // → "+5". Nothing is written to the label at max level.
                int add_count = dataBuildingLevels[bldg_level + 1].resource_keep - dataBuildingLevels[bldg_level].resource_keep;
                UILabel lblAddCount = UITool.FindComponent<UILabel>(t, "lblAddCount");
                lblAddCount.text = add_count.ToString("+#,0");
            }
        }
        protected override void UpdateArmy(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.ARMY);
            UILabel lblCount = UITool.FindComponent<UILabel>(t, "DeckCount/lblCount");
            UILabel lblOpenInfo = UITool.FindComponent<UILabel>(t, "UpdateOpen/lblOpenInfo");
            UILabel lblPush = UITool.FindComponent<UILabel>(t, "Range/lblPush");
            UILabel lblRange = UITool.FindComponent<UILabel>(t, "Range/lblRange");
            UILabel lblAddRange = UITool.FindComponent<UILabel>(t, "Range/lblAddRange");

            int resource_keep = dataBuildingLevels[bldg_level].resource_keep;
            int next_open_count = 0;
            // Scans from the current level for the first row whose resource_keep is higher than
            // now. The current row never qualifies, so a hit is always above zero and 0 means
            // none. E.g. values [2,2,3] at level 0 → 2.
            for (int i = bldg_level; i < dataBuildingLevels.Length; ++i)
            {
                if (resource_keep < (int)dataBuildingLevels[i].resource_keep)
                {
                    next_open_count = i;
                    break;
                }
            }

            lblCount.text = resource_keep.ToString("#,0");
            // The open hint is blank when no later level raises the count.
            lblOpenInfo.text = next_open_count != 0 ? string.Format(GlobalFunction.GetString(10070042), next_open_count.ToString("#,0")) : string.Empty;
            lblAddRange.text = string.Empty;
            lblPush.text = GlobalFunction.GetString(10070044);
            lblRange.text = UITool.GetAvatarMaxLevelString(dataBuildingLevels[bldg_level].resource_output, 0f);
            if (dataBuildingLevels[bldg_level].bldg_level_next > 0)
            {
                int next_bldg_level = dataBuildingLevels[bldg_level].bldg_level_next;
                // The gain uses the row at bldg_level_next, not bldg_level+1, e.g. outputs 25 then
                // 30 → "+5".
                lblAddRange.text = string.Format("+{0}", (dataBuildingLevels[next_bldg_level].resource_output - dataBuildingLevels[bldg_level].resource_output).ToString("#,0"));
            }
        }
        protected override void UpdateSeventGate(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.SEVENGATE);
            UILabel lblDifficulty = UITool.FindComponent<UILabel>(t, "lblDifficulty");
            UILabel lblOpenInfo = UITool.FindComponent<UILabel>(t, "lblOpenInfo");

            Global.EDIFFICULT nowLevel = Global.EDIFFICULT.NONE;

            List<TableDungeonDaily.Data> listDaily = SingletonBase<GameTable>.Instance.Get<TableDungeonDaily>().GetDataFromToday();
            // nowLevel becomes the highest difficulty among today's entries whose need_bldg_level
            // is at most this building's level. It stays NONE if none qualify.
            for (byte i = 0; i < listDaily.Count; ++i)
            {
                if (listDaily[i].need_bldg_level <= bldg_level)
                {
                    if ((byte)nowLevel < (byte)listDaily[i].difficult)
                        nowLevel = listDaily[i].difficult;
                }
            }

            // 0xff is the starting point for a minimum. The loop keeps the smallest
            // need_bldg_level among entries harder than nowLevel.
            byte open_building_level = 0xff;
            for (byte i = 0; i < listDaily.Count; ++i)
            {
                if ((byte)nowLevel < (byte)listDaily[i].difficult)
                    open_building_level = (byte)UnityEngine.Mathf.Min(open_building_level, listDaily[i].need_bldg_level);
            }

            lblDifficulty.text = GlobalFunction.GetDifficultString(nowLevel);
            // The next-difficulty hint appears only when nowLevel casts to 0, 1 or 2. E.g.
            // nowLevel 1 with harder entries needing levels 5 and 8 names level 5 and difficulty
            // 2.
            if ((int)nowLevel > -1 && (int)nowLevel < 3)
            {
                lblOpenInfo.text = string.Format(GlobalFunction.GetString(10180017), UITool.GetLevelString(open_building_level, 1), GlobalFunction.GetDifficultString((Global.EDIFFICULT)(nowLevel + 1)));
            }
            else lblOpenInfo.text = string.Empty;
        }
        protected override void UpdateBarrack(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels)
        {
            Transform t = GetSpecialBLDG(ESPECIAL_BLDG.BARRACK);
            UILabel lblChase = UITool.FindComponent<UILabel>(t, "RangeLabel/lblLabel");

            // Barracks show only the attack range of the current level row.
            lblChase.text = JalroRio.UITool.GetAttackRangeString(dataBuildingLevels[bldg_level].attack_distance, false);
        }
    }
}
