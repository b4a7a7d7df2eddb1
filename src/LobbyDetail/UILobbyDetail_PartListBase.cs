/*
 * Base for the lobby detail stat list. SetList reads the user's building, its table row and all
 * its level rows, then builds a list of StatSlotData rows for the scroll view according to the
 * building category. It then calls the abstract per-building update for each special type that
 * matches, and shows only the matching panels under "AddContent". Init must run before SetList:
 * the public Init(lobbyDetail) stores the owning view and builds the panel lookup, and both are
 * used by Set. The isUpgrade flag set in SetList feeds the default ShowUpgradeInfo, which decides
 * whether rows show a next-level difference or a live attribute bonus.
 */
using UnityEngine;
using System.Collections.Generic;

using JalroRio;
namespace LobbyDetail {
    public abstract class UILobbyDetail_PartListBase : UIListBase<StatSlotData> {
        
        /// <summary>
        /// Keys for the optional panels under "AddContent"; each maps to one child name in Init and
        /// to one abstract update method.
        /// </summary>
        public enum ESPECIAL_BLDG {
            TOWNHALL,
            DEFENCE,
            MINION_EXTEND,
            ARMY,
            SEVENGATE,
            BARRACK
        }

        /// <summary>
        /// Holds only the panels that were actually found, so a lookup for a missing one yields
        /// null.
        /// </summary>
        protected Dictionary<ESPECIAL_BLDG, Transform> m_trAddObj;

        protected Transform m_trDrag;   // 오른쪽 드래그 영역

        protected UILobbyDetail lobbyDetail;

        /// <summary>
        /// True while the building's status is not idle; the default ShowUpgradeInfo reads it to
        /// suppress next-level rows.
        /// </summary>
        protected bool isUpgrade;

        /// <summary>
        /// Stores the owning detail view before Init, because SetList and the stat rows read the
        /// user building index through it.
        /// </summary>
        public void Init(UILobbyDetail plobbyDetail) {
            lobbyDetail = plobbyDetail;
            Init();
        } // end of Init( plobbyDetail )

        /// <summary>
        /// IsInit makes repeat calls do nothing, so the panel lookup is built once.
        /// </summary>
        protected override void Init() {
            if (IsInit == true) {
                return;
            }

            base.Init();

            m_trDrag = transform.FindChild("Drag");

            Transform _trAddContent = transform.FindChild("AddContent");
            // The dictionary is given a comparer made for enum keys instead of the default one.
            m_trAddObj = new Dictionary<ESPECIAL_BLDG, Transform>(new FastEnumIntEqualityComparer<ESPECIAL_BLDG>());
            AddSpecialBLDG(ESPECIAL_BLDG.TOWNHALL, "Townhall");
            AddSpecialBLDG(ESPECIAL_BLDG.DEFENCE, "Defence");
            AddSpecialBLDG(ESPECIAL_BLDG.MINION_EXTEND, "MinionExtend");
            AddSpecialBLDG(ESPECIAL_BLDG.ARMY, "Army");
            AddSpecialBLDG(ESPECIAL_BLDG.SEVENGATE, "SevenGate");
            AddSpecialBLDG(ESPECIAL_BLDG.BARRACK, "Barrack");
        } // end of Init()

        /// <summary>
        /// A child that is not present is simply not added, which keeps GetSpecialBLDG returning
        /// null for it instead of failing.
        /// </summary>
        private void AddSpecialBLDG(ESPECIAL_BLDG bldgType, string path) {
            Transform _trAddContent = transform.FindChild("AddContent");
            Transform _trChild = _trAddContent.FindChild(path);
            if (_trChild != null) {
                m_trAddObj.Add(bldgType, _trChild);
            }
        }

        /// <summary>
        /// Does nothing when the panel is missing.
        /// </summary>
        protected void SetActiveSpecialBLDG(ESPECIAL_BLDG bldgType, bool isActive) {
            Transform _trChild = GetSpecialBLDG(bldgType);
            if (_trChild != null) {
                _trChild.gameObject.SetActive(isActive);
            }
        }

        protected Transform GetSpecialBLDG(ESPECIAL_BLDG bldgType) {
            if (m_trAddObj.ContainsKey(bldgType) == false) { return null; }
            return m_trAddObj[bldgType];
        }

        /// <summary>
        /// Each call rebuilds the list and then deactivates every ResourceAttacher among the
        /// children.
        /// </summary>
        public virtual void Set() {
            Init();
            SetList();

            foreach (ResourceAttacher _resAtt in UITool.GetComponentsInChildren<ResourceAttacher>(this, false)) {
                _resAtt.SetActive(false);
            }
        }

        /// <summary>
        /// The order matters: Set first deactivates the ResourceAttachers, and then each one is
        /// reactivated after the list has been rebuilt.
        /// </summary>
        public override void Refresh() {
            base.Refresh();
            Set();
            foreach (ResourceAttacher _resAtt in UITool.GetComponentsInChildren<ResourceAttacher>(this, false)) {
                _resAtt.Reactive();
            }
        }

        #region 테이블 스테이터스 보기
        /// <summary>
        /// Requires the detail view to point at a valid user building, and the level array to be
        /// indexed by building level.
        /// </summary>
        protected void SetList() {           

            UserDataManager.Users_Bldg _usersBLDG = GlobalBase<UserDataManager>.Instance.users_bldgs[lobbyDetail.GetUsersBLDGIndex()];

            //apply list info
            TableBuilding.Data _dataBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(_usersBLDG.Bldg_IDX);
            TableBuildingLevel.Data[] _dataBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>().GetData(_dataBuilding.idx);

            // Any status other than idle counts as upgrading.
            isUpgrade = (_usersBLDG.Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE);

            // 업데이트 스크롤뷰
            UpdateScrollView(_dataBuilding, _dataBuildingLevel, _usersBLDG.Bldg_Level);

            // Each flag is tested on its own, so every update whose condition holds runs, and the
            // matching panels are all activated.
            bool _isTownhall = (_dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
            bool _isDefence = (_dataBuilding.category == (int)Global.EBLDG_CLASS.DEFENSE);
            bool _isMinionExtend = ((_dataBuilding.category == (int)Global.EBLDG_CLASS.MINIONBLDG)
                                         && (_dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_MINION_EXTEND));
            bool _isArmy = (_dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
            bool _isSevenGate = (_dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE);
            bool _isBarrack = (_dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK);

            if (_isTownhall) {
                UpdateTownhallInfo(_usersBLDG.Bldg_Level);
            }
            if (_isDefence) {
                // Defence receives only the current level's row rather than the whole array.
                UpdateDefenceInfo(_dataBuilding, _dataBuildingLevel[_usersBLDG.Bldg_Level]);
            }
            if (_isMinionExtend) {
                UpdateMinionExtendInfo(_usersBLDG.Bldg_Level, _dataBuildingLevel);
            }
            if (_isArmy) {
                UpdateArmy(_usersBLDG.Bldg_Level, _dataBuildingLevel);
            }
            if (_isSevenGate) {
                UpdateSeventGate(_usersBLDG.Bldg_Level, _dataBuildingLevel);
            }
            if (_isBarrack) {
                UpdateBarrack(_usersBLDG.Bldg_Level, _dataBuildingLevel);
            }

            // Every panel is set explicitly, so panels left over from a previously shown building
            // are hidden.
            SetActiveSpecialBLDG(ESPECIAL_BLDG.TOWNHALL, _isTownhall);
            SetActiveSpecialBLDG(ESPECIAL_BLDG.DEFENCE, _isDefence);
            SetActiveSpecialBLDG(ESPECIAL_BLDG.MINION_EXTEND, _isMinionExtend);
            SetActiveSpecialBLDG(ESPECIAL_BLDG.ARMY, _isArmy);
            SetActiveSpecialBLDG(ESPECIAL_BLDG.SEVENGATE, _isSevenGate);
            SetActiveSpecialBLDG(ESPECIAL_BLDG.BARRACK, _isBarrack);

            Reset();
        } // end of SetList
        protected abstract void UpdateTownhallInfo(int bldg_level);
        protected abstract void UpdateDefenceInfo(TableBuilding.Data dataBuilding, TableBuildingLevel.Data dataBuildingLevel);
        protected abstract void UpdateMinionExtendInfo(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels);
        protected abstract void UpdateArmy(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels);
        protected abstract void UpdateSeventGate(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels);
        protected abstract void UpdateBarrack(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels);

        /// <summary>
        /// Chooses the current, next and "max" rows used to scale the bars, then builds the rows
        /// for the building's category. The next row stays null unless ShowUpgradeInfo is true.
        /// </summary>
        private void UpdateScrollView(TableBuilding.Data dataBuilding, TableBuildingLevel.Data[] dataBuildingLevels, int bldg_level) {
            TableBuildingLevel.Data _currentLevelData = dataBuildingLevels[bldg_level];
            TableBuildingLevel.Data _nextLevelData = null;
            TableBuildingLevel.Data _maxLevelData = null;

            int bldg_level_max = 0;
            // bldg_level_max is the largest bldg_level_next in the table; e.g. next values
            // 1,2,3,4,0 give 4.
            for (int i = 0, iCnt = dataBuildingLevels.Length; i < iCnt; i++) {
                if (dataBuildingLevels[i].bldg_level_next > bldg_level_max) {
                    bldg_level_max = dataBuildingLevels[i].bldg_level_next;
                }
            }

            // With five rows and a max of 4, level 1 uses row 2 as next and row 3 as max; level 3
            // uses row 4 as next and, since 5 is not below the length, row 4 as max.
            if (ShowUpgradeInfo(bldg_level, dataBuildingLevels) == true) {
                // 현재 레벨이 최고 레벨이 아니기 때문에 다음 레벨의 테이블이 존재함
                _nextLevelData = dataBuildingLevels[bldg_level + 1];
                if (bldg_level_max < dataBuildingLevels.Length) {
                    if (bldg_level + 2 < dataBuildingLevels.Length) {
                        _maxLevelData = dataBuildingLevels[bldg_level + 2];
                    } else {
                        _maxLevelData = dataBuildingLevels[bldg_level_max];
                    }
                } else {
                    // When the largest next level is not a valid index, the last row is used
                    // instead.
                    _maxLevelData = dataBuildingLevels[dataBuildingLevels.Length - 1];
                }
            } else {
                // Without upgrade info, the bar scale always comes from the row at the largest
                // next level.
                _maxLevelData = dataBuildingLevels[bldg_level_max];
            }

            switch (dataBuilding.category) {
                case (int)Global.EBLDG_CLASS.UNDECORATION:
                    // Passes null to SetData, so this category gets no stat rows.
                    SetData(null);
                    break;
                case (int)Global.EBLDG_CLASS.PRODUCER:
                    // Gather buildings show output and temporary keep; every other producer is
                    // treated as storage and shows only keep.
                    Global.EDEF_CASH_TYPE _cashType = GetCashType(dataBuilding.bldg_type);
                    if (dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER ||
                        dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER) {
                        UpdateScrollViewGather(_currentLevelData, _nextLevelData, _maxLevelData, _cashType);
                    } else {
                        UpdateScrollViewStorage(_currentLevelData, _nextLevelData, _maxLevelData, _cashType);
                    }                    
                    break;
                case (int)Global.EBLDG_CLASS.DEFENSE:
                    UpdateScrollViewDefence(_currentLevelData, _nextLevelData, _maxLevelData);
                    break;
                case (int)Global.EBLDG_CLASS.MINIONBLDG:
                    // Only the barrack gets its own rows; other minion buildings fall back to HP
                    // only.
                    if (dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK) {
                        UpdateScrollViewBarrack(_currentLevelData, _nextLevelData, _maxLevelData);
                    } else {
                        UpdateScrollViewDefault(_currentLevelData, _nextLevelData, _maxLevelData);
                    }                    
                    break;
                default:
                    UpdateScrollViewDefault(_currentLevelData, _nextLevelData, _maxLevelData);
                    break;
            }

        } // end of UpdateScrollView()

        private void UpdateScrollViewGather(TableBuildingLevel.Data currentLevelData,
                                             TableBuildingLevel.Data nextLevelData,
                                             TableBuildingLevel.Data maxLevelData,
                                             Global.EDEF_CASH_TYPE cashType) {

            // The order of the Add calls is the order of the rows in the list.
            List<StatSlotData> _dataLst = new List<StatSlotData>();

            AddData_HP(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_ResourceOutput(_dataLst, currentLevelData, nextLevelData, maxLevelData, cashType);
            AddData_ResourceTempKeep(_dataLst, currentLevelData, nextLevelData, maxLevelData, cashType);

            SetData(_dataLst);
        }

        private void UpdateScrollViewStorage(TableBuildingLevel.Data currentLevelData,
                                             TableBuildingLevel.Data nextLevelData,
                                             TableBuildingLevel.Data maxLevelData,
                                             Global.EDEF_CASH_TYPE cashType) {

            List<StatSlotData> _dataLst = new List<StatSlotData>();

            AddData_HP(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_ResourceKeep(_dataLst, currentLevelData, nextLevelData, maxLevelData, cashType);

            SetData(_dataLst);
        }

        private void UpdateScrollViewDefence(TableBuildingLevel.Data currentLevelData,
                                             TableBuildingLevel.Data nextLevelData,
                                             TableBuildingLevel.Data maxLevelData) {

            List<StatSlotData> _dataLst = new List<StatSlotData>();

            AddData_HP(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_Dmg(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_Dps(_dataLst, currentLevelData, nextLevelData, maxLevelData);

            SetData(_dataLst);
        }

        private void UpdateScrollViewBarrack(TableBuildingLevel.Data currentLevelData,
                                             TableBuildingLevel.Data nextLevelData,
                                             TableBuildingLevel.Data maxLevelData) {

            List<StatSlotData> _dataLst = new List<StatSlotData>();

            AddData_HP(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_ResourceOutputBarrack(_dataLst, currentLevelData, nextLevelData, maxLevelData);
            AddData_AttackSpeedBarrack(_dataLst, currentLevelData, nextLevelData, maxLevelData);

            SetData(_dataLst);
        }

        private void UpdateScrollViewDefault(TableBuildingLevel.Data currentLevelData,
                                             TableBuildingLevel.Data nextLevelData,
                                             TableBuildingLevel.Data maxLevelData) {

            List<StatSlotData> _dataLst = new List<StatSlotData>();

            AddData_HP(_dataLst, currentLevelData, nextLevelData, maxLevelData);

            SetData(_dataLst);
        }

        /// <summary>
        /// With a next row, the difference is next HP minus current HP (1000 to 1200 gives 200).
        /// Without one, the before value is the live HP_MAX bonus over its base instead.
        /// </summary>
        private void AddData_HP(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData) {
            int _beforeData = 0;
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.hp - currentLevelData.hp;
            } else {
                ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(lobbyDetail.GetUsersBLDGIndex());
                _beforeData = (int)objBuilding.Attr.HP_MAX.NowValue - (int)objBuilding.Attr.HP_MAX.OrgValue;
            }
            dataLst.Add(new StatSlotData((int)ETEXTID.BUILDING_HP, currentLevelData.hp, _beforeData, _diffData, maxLevelData.hp, "Frame_HPbar"));
        }
        private void AddData_ResourceOutput(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData, Global.EDEF_CASH_TYPE cashType) {
            int _textID = 0;
            string _barKind = string.Empty;
            // Any cash type other than GOLD or LIME leaves text id 0 and an empty bar name;
            // GetCashType only ever returns those two.
            switch (cashType) {
                case Global.EDEF_CASH_TYPE.GOLD:
                    _textID = (int)ETEXTID.GATHER_GOLD;
                    _barKind = "Frame_Deck_EXPbar";
                    break;
                case Global.EDEF_CASH_TYPE.LIME:
                    _textID = (int)ETEXTID.GATHER_LIME;
                    _barKind = "Frame_Deck_EXPbar_MAX";
                    break;
            }
            // Output rows never carry a live bonus, so before stays 0.
            int _beforeData = 0;
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.resource_output - currentLevelData.resource_output;
            }
            dataLst.Add(new StatSlotData(_textID, currentLevelData.resource_output, _beforeData, _diffData, maxLevelData.resource_output, _barKind));
        }
        /// <summary>
        /// Reads the same resource_keep field as AddData_ResourceKeep but uses the STORAGE_* text
        /// ids, for gather buildings.
        /// </summary>
        private void AddData_ResourceTempKeep(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData, Global.EDEF_CASH_TYPE cashType) {
            int _textID = 0;
            string _barKind = string.Empty;
            switch (cashType) {
                case Global.EDEF_CASH_TYPE.GOLD:
                    _textID = (int)ETEXTID.STORAGE_GOLD;
                    _barKind = "Frame_Deck_EXPbar";
                    break;
                case Global.EDEF_CASH_TYPE.LIME:
                    _textID = (int)ETEXTID.STORAGE_LIME;
                    _barKind = "Frame_Deck_EXPbar_MAX";
                    break;
            }
            int _beforeData = 0;
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.resource_keep - currentLevelData.resource_keep;
            }
            dataLst.Add(new StatSlotData(_textID, currentLevelData.resource_keep, _beforeData, _diffData, maxLevelData.resource_keep, _barKind));
        }
        /// <summary>
        /// Storage variant of the keep row, using the *_STORAGE text ids.
        /// </summary>
        private void AddData_ResourceKeep(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData, Global.EDEF_CASH_TYPE cashType) {
            int _textID = 0;
            string _barKind = string.Empty;
            switch (cashType) {
                case Global.EDEF_CASH_TYPE.GOLD:
                    _textID = (int)ETEXTID.GOLD_STORAGE;
                    _barKind = "Frame_Deck_EXPbar";
                    break;
                case Global.EDEF_CASH_TYPE.LIME:
                    _textID = (int)ETEXTID.LIME_STORAGE;
                    _barKind = "Frame_Deck_EXPbar_MAX";
                    break;
            }
            int _beforeData = 0;
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.resource_keep - currentLevelData.resource_keep;
            }
            dataLst.Add(new StatSlotData(_textID, currentLevelData.resource_keep, _beforeData, _diffData, maxLevelData.resource_keep, _barKind));
        }
        private void AddData_Dmg(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData) {
            int _beforeData = 0;
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.damage - currentLevelData.damage;
            } else {
                ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(lobbyDetail.GetUsersBLDGIndex());
                // The bonus here compares the live attack with the table damage, not with its base
                // value; e.g. live 130 against table 100 gives 30.
                _beforeData = (int)objBuilding.Attr.ATT.NowValue - currentLevelData.damage;
            }
            dataLst.Add(new StatSlotData((int)ETEXTID.DAMAGE, currentLevelData.damage, _beforeData, _diffData, maxLevelData.damage, "Frame_EXPbar"));
        }
        private void AddData_Dps(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData) {
            int _beforeData = 0;
            int _diffData = 0;
            // DPS is damage divided by attack_speed, cut to an int; e.g. damage 100 and
            // attack_speed 2 give 50.
            int _intCurDps = (int)(currentLevelData.damage / currentLevelData.attack_speed);
            if (nextLevelData != null) {
                _diffData = (int)(nextLevelData.damage / nextLevelData.attack_speed) - _intCurDps;
            } else {       
                ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(lobbyDetail.GetUsersBLDGIndex());
                // The live DPS divides the live attack by the table speed scaled by the live
                // reverse speed value, then subtracts the table DPS to get the bonus.
                _beforeData = (int)((int)objBuilding.Attr.ATT.NowValue / (currentLevelData.attack_speed * (float)objBuilding.Attr.ATT_SPEED.NowReverseValue)) - _intCurDps;
            }
            // The bar maximum is the DPS of the max row, computed the same way.
            dataLst.Add(new StatSlotData((int)ETEXTID.DPS, _intCurDps, _beforeData, _diffData, (int)(maxLevelData.damage / maxLevelData.attack_speed), "Frame_EXPbar"));
        }

        private void AddData_ResourceOutputBarrack(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData) {
            int _textID = (int)ETEXTID.BARRACK_SUMMON_COUNT;
            string _barKind = "Frame_bar_Green";
            int _diffData = 0;
            if (nextLevelData != null) {
                _diffData = nextLevelData.resource_output - currentLevelData.resource_output;
            }
            // The summon count row never carries a live bonus.
            dataLst.Add(new StatSlotData(_textID, currentLevelData.resource_output, 0, _diffData, maxLevelData.resource_output, _barKind));
        }

        private void AddData_AttackSpeedBarrack(List<StatSlotData> dataLst, TableBuildingLevel.Data currentLevelData, TableBuildingLevel.Data nextLevelData, TableBuildingLevel.Data maxLevelData) {
            int _textID = (int)ETEXTID.BARRACK_SUMMON_TIME;
            string _barKind = "Frame_bar_Green";

            // The full summon time is read from the define-constant table under the key
            // "BARRACK_SUMMON_TIME".
            int _summonFullTime = GlobalFunction.Get_TableDefineConst().GetValue("BARRACK_SUMMON_TIME");

            // Shown time is the full time minus the floored table speed; e.g. 30 and 5.7 give 25.
            int _curSoonTime = _summonFullTime - Mathf.FloorToInt(currentLevelData.attack_speed);

            int _maxSoonTime = _summonFullTime - Mathf.FloorToInt(maxLevelData.attack_speed);

            int _diffData = 0;
            if (nextLevelData != null) {
                int _nextSoonTime = _summonFullTime - Mathf.FloorToInt(nextLevelData.attack_speed);
                // The difference is the next level's time minus the current one.
                _diffData = _nextSoonTime - _curSoonTime;
            }
            dataLst.Add(new StatSlotData(_textID, _curSoonTime, 0, _diffData, _maxSoonTime, _barKind));
        }

        /// <summary>
        /// Gather and storage types map to their currency, and any other type falls back to GOLD.
        /// </summary>
        private Global.EDEF_CASH_TYPE GetCashType(Global.DEF_BLDG_TYPE Type) {
            switch (Type) {
                case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER:
                case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_STORAGE:
                    return Global.EDEF_CASH_TYPE.GOLD;
                case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER:
                case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_STORAGE:
                    return Global.EDEF_CASH_TYPE.LIME;
            }
            return Global.EDEF_CASH_TYPE.GOLD;
        }
        #endregion

        /// <summary>
        /// True only when the current row has a positive next level and the building is idle. In
        /// that case UpdateScrollView reads the row at level + 1, so that row must exist.
        /// </summary>
        protected virtual bool ShowUpgradeInfo(int bldg_level, TableBuildingLevel.Data[] dataBuildingLevels) {
            return (dataBuildingLevels[bldg_level].bldg_level_next > 0) && (isUpgrade == false);
        }

    } // end of class UILobbyDetail_PartListBase
} // end of namespace LobbyDetail
