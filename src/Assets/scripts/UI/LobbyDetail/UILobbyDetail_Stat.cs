/*
 * Fills the building-specific panels of the lobby detail stat list. The base class's SetList
 * builds the stat rows first, then calls whichever of these overrides match the building, and then
 * shows only the matching panels. Each override finds its panel through GetSpecialBLDG and looks
 * up labels by child path. It writes text from the building-level table row indexed by the
 * building's current level, sometimes adding bonuses read from the live ObjectBuilding attributes.
 * ShowUpgradeInfo is overridden to return false, so the base never reads a next-level row for this
 * list, and the HP row shows the live bonus instead of an upgrade difference.
 */
using UnityEngine;
using System.Collections.Generic;

using JalroRio;

namespace LobbyDetail {

    public class UILobbyDetail_Stat : UILobbyDetail_PartListBase {

        protected override void UpdateTownhallInfo(int bldg_level) {
        } // end of UpdateTownhallInfo()

        protected override void UpdateDefenceInfo(TableBuilding.Data dataBuilding, TableBuildingLevel.Data dataBuildingLevel
                                                  ) {
            // 수비시설 정보 업데이트
            Transform _trDefence = GetSpecialBLDG(UILobbyDetail_PartListBase.ESPECIAL_BLDG.DEFENCE);
            UILabel _lblRangeValue = UITool.FindComponent<UILabel>(_trDefence, "RangeLabel/lblLabel");	// 사거리 라벨
            UILabel _lblSpeedValue = UITool.FindComponent<UILabel>(_trDefence, "SpeedLabel/lblLabel");	// 속도 라벨
            UILabel _lblDesc = UITool.FindComponent<UILabel>(_trDefence, "TypeLabel/lblLabel");			// 타입 라벨

            float _beforeRange = 0f;
            float _beforeSpeed = 0f;

            ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(lobbyDetail.GetUsersBLDGIndex());
            // The range bonus is how far the live attack distance exceeds its base value; e.g.
            // NowValue 7 and OrgValue 5 pass a bonus of 2 alongside the table distance.
            _beforeRange = (float)objBuilding.Attr.ATT_DISTANCE.NowValue - (float)objBuilding.Attr.ATT_DISTANCE.OrgValue;
            // The speed difference compares the reverse current value with the base value and is
            // scaled by the table attack speed below, so attack_speed 2.0 with a difference of 0.1
            // passes an extra 0.2.
            _beforeSpeed = (float)objBuilding.Attr.ATT_SPEED.NowReverseValue - (float)objBuilding.Attr.ATT_SPEED.OrgValue;

            _lblRangeValue.text = UITool.GetAttackRangeString(dataBuildingLevel.attack_distance, _beforeRange);	// 사거리
            _lblSpeedValue.text = UITool.GetAttackSpeedString(dataBuildingLevel.attack_speed, (dataBuildingLevel.attack_speed * _beforeSpeed));	// 공격 속도

            string _attackType = UITool.GetAttackTypeString(dataBuilding.attack_type);
            string _attackTargetType = UITool.GetTargetTypeString(dataBuilding.attack_target_type);
            // The localized format takes two arguments, attack type first and target type second.
            _lblDesc.text = string.Format(GlobalFunction.GetString((int)ETEXTID.BUILDING_SPECIAL_DEFAULT), _attackType, _attackTargetType);	// "공격 목표: 원거리 - 거리 타입"
        } // end of UpdateDefenceInfo

        protected override void UpdateMinionExtendInfo(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            // 미니언 생산 확장 정보 업데이트
            Transform _trMinionExtend = GetSpecialBLDG(UILobbyDetail_PartListBase.ESPECIAL_BLDG.MINION_EXTEND);
            UILabel _summonLbl = UITool.FindComponent<UILabel>(_trMinionExtend, "SummonLabel");
            // Reads resource_keep from the row at the building's level, so the array index must
            // equal the level; 12345 is shown as "12,345".
            _summonLbl.text = dataBuildingLevels[bldg_level].resource_keep.ToString("#,0");
        } // end of UpdateMinionExtendInfo

        protected override void UpdateArmy(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            // 영성의 제단 정보 업데이트
            Transform _trArmy = GetSpecialBLDG(UILobbyDetail_PartListBase.ESPECIAL_BLDG.ARMY);
            UILabel _lblDeckCount = UITool.FindComponent<UILabel>(_trArmy, "DeckCount/lblCount");
            UILabel _lblDeckUpdateOpen = UITool.FindComponent<UILabel>(_trArmy, "UpdateOpen/lblOpenInfo");

            UILabel _lblArmyPush = UITool.FindComponent<UILabel>(_trArmy, "Range/lblPush");
            UILabel _lblArmyRange = UITool.FindComponent<UILabel>(_trArmy, "Range/lblRange");

            // 덱 개수
            int _deckCount = dataBuildingLevels[bldg_level].resource_keep;

            // 다음 덱 개수 획득해야하는 전투력
            int _deckNextCount = 0;
            // Scans from the current level upward for the first row whose resource_keep exceeds
            // the current one; e.g. keeps [1,1,2,2,3] at level 1 stop at index 2. The value kept
            // is that row index, not a deck count, and it stays 0 when no higher row exists.
            for (int indexDeck = (int)bldg_level; indexDeck < dataBuildingLevels.Length; ++indexDeck) {
                if (_deckCount < dataBuildingLevels[indexDeck].resource_keep) {
                    _deckNextCount = indexDeck;
                    break;
                }
            }

            _lblDeckCount.text = _deckCount.ToString("#,0");
            // The unlock hint is cleared when the found index equals Global.EDECK_COUNT.NONE;
            // otherwise the index is formatted into the unlock text.
            _lblDeckUpdateOpen.text = (_deckNextCount != (int)Global.EDECK_COUNT.NONE) ? string.Format(GlobalFunction.GetString((int)ETEXTID.LABEL_UNLOCK_ATPOWER), _deckNextCount.ToString("#,0")) : string.Empty;

            _lblArmyPush.text = GlobalFunction.GetString((int)ETEXTID.LABEL_ARMY_PUSH);
            // The range text uses the current row's resource_output with a zero bonus.
            _lblArmyRange.text = UITool.GetAvatarMaxLevelString(dataBuildingLevels[bldg_level].resource_output, 0f);
        } // end of UpdateArmy()

        protected override void UpdateSeventGate(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            Transform _seventGate = GetSpecialBLDG(UILobbyDetail_PartListBase.ESPECIAL_BLDG.SEVENGATE);
            UILabel _lbl_difficulty = UITool.FindComponent<UILabel>(_seventGate, "lblDifficulty");
            UILabel _lbl_nextInfo = UITool.FindComponent<UILabel>(_seventGate, "lblOpenInfo");
            
            Global.EDIFFICULT difficult = Global.EDIFFICULT.NONE;
            List<TableDungeonDaily.Data> dataLst = SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>().GetDataFromToday();
            // Picks the highest difficulty among today's entries whose required building level is
            // met; e.g. entries needing levels 1, 5 and 10 with rising difficulties give the
            // second difficulty at level 6.
            for(int ix = 0; ix < dataLst.Count; ++ix) {
                if((bldg_level >= dataLst[ix].need_bldg_level) && (difficult < dataLst[ix].difficult)) {
                    difficult = dataLst[ix].difficult;
                }
            }
            byte nextLv = byte.MaxValue;
            // Finds the lowest required level among entries harder than the one reached, which is
            // 10 in the example above; it stays byte.MaxValue when none is harder.
            for(byte ix = 0; ix < dataLst.Count; ++ix) {
                if(difficult < dataLst[ix].difficult) {
                    nextLv = (byte)Mathf.Min(nextLv, dataLst[ix].need_bldg_level);
                }
            }

            _lbl_difficulty.text = GlobalFunction.GetDifficultString(difficult);
            // The next-unlock text appears only when the difficulty is strictly between NONE and
            // CHAOS, and it names the next enum value after the current difficulty.
            if((difficult > Global.EDIFFICULT.NONE) && (difficult < Global.EDIFFICULT.CHAOS)) {
                _lbl_nextInfo.text = string.Format(GlobalFunction.GetString((int)ETEXTID.SEVENGATE_UNLOCK_INFO), UITool.GetLevelString(nextLv, (int)Global.EVALUE_LABEL.DIGIT_TYPE_MINION_CARD_BUTTON), GlobalFunction.GetDifficultString((Global.EDIFFICULT)((int)difficult + 1)));
            } else {
                _lbl_nextInfo.text = string.Empty;
            }
        }

        protected override void UpdateBarrack(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            // 미니언 작업실 정보 업데이트
            Transform _barrack = GetSpecialBLDG(UILobbyDetail_PartListBase.ESPECIAL_BLDG.BARRACK);

            UILabel _lblRangeValue = UITool.FindComponent<UILabel>(_barrack, "RangeLabel/lblLabel");	// 스폰 범위 라벨
            UILabel _lblRecallWaitTime = UITool.FindComponent<UILabel>(_barrack, "RecallTimeLabel/lblLabel");	// 회수 시간 라벨

            UICard.UIMinionInfo _uiMinion = UITool.FindComponent<UICard.UIMinionInfo>(_barrack, "Minion/MinionInfo_Slot");

            int usersBldgIndex = lobbyDetail.GetUsersBLDGIndex();
            float _beforeRange = 0f;

            ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(usersBldgIndex);

            // The same live-versus-base range bonus as the defence panel, read from the user's
            // building at the same index.
            _beforeRange = (float)objBuilding.Attr.ATT_DISTANCE.NowValue - (float)objBuilding.Attr.ATT_DISTANCE.OrgValue;

            _lblRangeValue.text = UITool.GetAttackRangeString(dataBuildingLevels[bldg_level].attack_distance, _beforeRange);	// 사거리
            UserDataManager.Users_Bldg userBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[usersBldgIndex];
            // The minion comes from the user building's Save_Data, looked up in the unit table.
            TableUnit.Data dataMinion = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(userBldg.Save_Data);

            if (dataMinion != null) {
                // Recall wait is the table attack speed plus half the recall cost, rounded up;
                // e.g. 3.5 plus a half-cost of 2 gives 5.5, shown as 6 seconds.
                int _recallWaitSecond = Mathf.CeilToInt((dataBuildingLevels[bldg_level].attack_speed + dataMinion.recall_cost / 2));
                _lblRecallWaitTime.text = UITool.ConvertTimeText(_recallWaitSecond, false);	// 회수 대기 시간

                _uiMinion.SetData(dataMinion, true, 1);
            } else {
                // With no unit data, the time shows "-" and the minion slot is reset to its
                // default.
                _lblRecallWaitTime.text = "-";
                _uiMinion.SetDefault();
            }
        } // end of UpdateBarrack

        /// <summary>
        /// Returning false makes the base skip the next-level row, so every stat row here carries
        /// no upgrade difference.
        /// </summary>
        protected override bool ShowUpgradeInfo(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            return false;
        }
    }
}
