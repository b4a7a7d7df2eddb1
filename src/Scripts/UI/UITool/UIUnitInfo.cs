/*
 * Base NGUI panel that shows one unit's card: icon, name, description, level, an EXP bar with a
 * level-up button, and combat stats. A caller passes a unit index or a table row to SetData.
 * SetData runs Init to find child widgets, resets the state, stores the inputs and calls
 * UpdateData. UpdateData resolves the row from the unit table through UnitData and reads the owned
 * level from the user data manager when the user-data flag is set. It then pushes the values into
 * SetExp, SetLevel and SetStatus. Subclasses supply EXP and the level-up price through abstract
 * members, and Request_LevelUp is the virtual step run after the resource check passes.
 */
using LitJson;
using System;
using UnityEngine;

namespace UICard
{
    /// <summary>
    /// Abstract card panel for a unit. Subclasses decide where EXP and the level-up cost come from.
    /// </summary>
    public abstract class UIUnitInfo : UICardInfo
    {
        /// <summary>
        /// Chooses how SetExp writes the EXP label. NONE also hides the whole EXP object, PERCENT
        /// writes current/max as a whole percentage, and DOUBLE writes both numbers.
        /// </summary>
        public enum EVIEW_TYPE
        {
            NONE = 0,
            PERCENT,
            DOUBLE,
        }

        /// <summary>
        /// UpdateData feeds these values to SetExp. A GetMaxEXP result of 0 or less on a unit below
        /// max level hides the EXP block.
        /// </summary>
        abstract public int GetCurrentEXP();
        abstract public int GetMaxEXP();
        /// <summary>
        /// Cash type and amount that the level-up costs. OnDel_LevelUp_CheckPopup acts only on GOLD
        /// or LIME with a positive price, so any other type makes the button do nothing.
        /// </summary>
        abstract protected Global.EDEF_CASH_TYPE GetLevelUpNeedCashType();
        abstract protected int GetLevelUpNeedPrice();

        /// <summary>
        /// Level-up listeners. In the code here both fire only from OnDelLevelUpFail, start first
        /// and then end with a null result and 0, so a listener can pair them. OnRelease clears
        /// both.
        /// </summary>
        public System.Action delLevelUpStart;
        public System.Action<JsonData, int> delLevelUpEnd;

        public bool m_viewLevel = true;         //레벨 보여줄 것인가
        public bool useLevelText = true;        //Lv 텍스트 사용할 것인가
        public EVIEW_TYPE m_viewEXP = EVIEW_TYPE.PERCENT;           //EXP 보기는 방식
                                                // (NONE) 보여주지 않는다
                                                // (PERCENT) 백분률로 보여준다
                                                // (DOUBLE) Current Max 으로 보여준다
        public GameObject m_objLevel;
        public UILabel m_lblLevel;

        public GameObject m_objEXP;
        public UISlider m_sliEXP;
        public UISprite m_imgEXP;
        public UILabel m_lblEXP;        // (NONE) 보여주지 않는다
                                        // (PERCENT) 백분률로 보여준다
                                        // (DOUBLE) Current Max 으로 보여준다

        public GameObject m_objLvUp;
        public UIButton m_btnLvUp;
        /// <summary>
        /// Price display for the level-up button. SetExp refreshes it on every call, even while the
        /// level-up object is hidden.
        /// </summary>
        public UIItemInfo m_priLvUp;

        public GameObject m_objStatus;

        /// <summary>
        /// Two AI-target title labels. SetAITarget shows one and hides the other depending on
        /// whether the single-line status label exists. Being private, they are only filled by
        /// Init.
        /// </summary>
        UILabel m_lblStatusAITargetFirst;
        UILabel m_lblStatusAITargetAttSequence;
        public UIGrid m_gridStatusAITarget;
        public UILabel m_lblStatusAITarget;
        /// <summary>
        /// Per-row AI target labels. If none are set, Init fills them from the grid's children, and
        /// their count decides how many target strings SetAITarget asks for.
        /// </summary>
        public UILabel[] m_lblStatusAITargetArr;

        public UILabel m_lblStatusAITargetAddTitle;
        public UILabel m_lblStatusAITargetAdd;

        public UILabel m_lblStatusHP;
        public UILabel m_lblStatusDamage;
        public UILabel m_lblStatusAttackType;
        public UILabel m_lblStatusAttackRange;
        public UILabel m_lblStatusAttackSpeed;
        public UILabel m_lblStatusMoveSpeed;
        public UILabel m_lblStatusSkilltargetsubType;

        /// <summary>
        /// Optional bonus labels. When one exists, the matching Set method shows the bonus there
        /// and the base stat label shows the value without it.
        /// </summary>
        public UILabel m_lblAddStatusHP;
        public UILabel m_lblAddStatusDamage;
        public UILabel m_lblAddStatusAttackRange;
        public UILabel m_lblAddStatusAttackSpeed;
        public UILabel m_lblAddStatusMoveSpeed;

        /// <summary>
        /// Cached table row. UnitData refetches it whenever its idx no longer matches m_unitIndex.
        /// </summary>
        TableUnit.Data  m_unitData;            //데이터
        /// <summary>
        /// Unit table key set by SetData. It is 0 after a reset or when SetData gets a null row.
        /// </summary>
        int m_unitIndex;
        /// <summary>
        /// Cleared by IsUserData and UpdateData whenever no table row resolves, so it cannot stay
        /// true without a row.
        /// </summary>
        bool m_isUserData = false;              //유저 데이터인가
        /// <summary>
        /// Level given to SetData. UnitLevel overwrites it with the owned unit's level when user
        /// data applies, and otherwise returns it unchanged.
        /// </summary>
        int m_unitLevel = 0;                    //레벨

        protected UIUnitInfo() { }

        #region ##### Property ##### 

        /// <summary>
        /// Resolves the row lazily from the unit table by UnitIndex and caches it. A row passed to
        /// SetData is reused because its idx matches. The rest of the class treats a null result as
        /// no unit.
        /// </summary>
        public TableUnit.Data UnitData
        {
            get
            {
                if (m_unitData != null)
                {
                    if (m_unitData.idx != UnitIndex)
                    {
                        // A changed index invalidates the cache, so the stale row is never shown
                        // for a new index.
                        m_unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(UnitIndex);
                    }
                }
                else
                {
                    m_unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(UnitIndex);
                }

                return m_unitData;
            }
        }

        public int UnitIndex
        {
            get
            {
                return m_unitIndex;
            }
        }

        /// <summary>
        /// True only when SetData asked for user data and a table row resolves. A missing row also
        /// clears the stored flag, so it stays false from then on.
        /// </summary>
        protected bool IsUserData
        {
            get
            {
                if (UnitData == null)
                {
                    m_isUserData = false;
                }

                return m_isUserData;
            }
        }

        /// <summary>
        /// Checks whether the user owns this unit. Only the avatar and minion types are checked,
        /// each against its own user collection keyed by unit index. Other types and non-user data
        /// give false.
        /// </summary>
        protected bool IsUsersAvatar
        {
            get
            {
                if (IsUserData)
                {
                    // 유저 데이터가 있어서 레벨이 있는 경우라면
                    switch ((Global.DEF_UNIT_TYPE)UnitData.unit_type)
                    {
                        case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR:
                            return JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(UnitIndex);
                        case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION:
                            return JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(UnitIndex);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// For user data, looks up the owned level by unit type and index and writes it back to
        /// m_unitLevel. If the unit is not owned or is of another type, the level passed to SetData
        /// is returned. For example, SetData(5, true) for an unowned minion yields the default 1.
        /// </summary>
        public int UnitLevel
        {
            get
            {
                if (IsUserData)
                {
                    // 유저 데이터가 있어서 레벨이 있는 경우라면
                    switch ((Global.DEF_UNIT_TYPE)UnitData.unit_type)
                    {
                        case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR:
                            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(UnitIndex))
                            {
                                UserDataManager.Users_Avatar userAvatar = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[UnitIndex];
                                m_unitLevel = userAvatar.Unit_Level;
                            }

                            break;
                        case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION:
                            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(UnitIndex))
                            {
                                UserDataManager.Users_Minion userMinion = JalroRio.GlobalBase<UserDataManager>.Instance.users_minions[UnitIndex];
                                m_unitLevel = userMinion.Unit_Level;
                            }
                            break;
                    }
                }

                return m_unitLevel;
            }
        }

        #endregion

        /// <summary>
        /// Runs only while IsInit is false. Each widget reference is searched only when left empty,
        /// so inspector assignments are kept. Order matters: the level label is searched under
        /// m_objLevel, the slider, bar sprite and EXP label under m_objEXP, and the level-up parts
        /// under the LevelUp object inside EXP, so each parent must be resolved first.
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                Transform trans = transform;

                if(m_objLevel == null)
                {
                    m_objLevel = JalroRio.UITool.FindGameObject(trans, "Level");
                }
                if(m_lblLevel == null)
                {
                    m_lblLevel = JalroRio.UITool.FindComponent<UILabel>(m_objLevel, "lblLevel");
                }

                if (m_objEXP == null)
                {
                    m_objEXP = JalroRio.UITool.FindGameObject(trans, "EXP");
                }
                if (m_sliEXP == null)
                {
                    m_sliEXP = JalroRio.UITool.FindComponent<UISlider>(m_objEXP);
                }
                if(m_imgEXP == null)
                {
                    m_imgEXP = JalroRio.UITool.FindComponent<UISprite>(m_objEXP, "Foreground");
                }
                // Falls back to the slider's foreground widget when no Foreground child holds a
                // sprite. The cast leaves it null if that widget is not a UISprite.
                if(m_imgEXP == null && m_sliEXP != null)
                {
                    m_imgEXP = m_sliEXP.foregroundWidget as UISprite;
                }
                if(m_lblEXP == null)
                {
                    m_lblEXP = JalroRio.UITool.FindComponent<UILabel>(m_objEXP, "lblEXP");
                }

                if(m_objLvUp == null)
                {
                    m_objLvUp = JalroRio.UITool.FindGameObject(m_objEXP, "LevelUp");
                }
                if(m_btnLvUp == null)
                {
                    m_btnLvUp = JalroRio.UITool.FindComponent<UIButton>(m_objLvUp, "btnLevelUp");
                }                
                if(m_priLvUp == null)
                {
                    m_priLvUp = JalroRio.UITool.FindComponent<UIItemInfo>(m_objLvUp, "btnLevelUp/Price");
                }
                if(m_btnLvUp != null)
                {
                    // EventDelegate.Set replaces the button's click list instead of adding to it,
                    // so OnClick_LevelUp becomes its only handler.
                    EventDelegate.Set(m_btnLvUp.onClick, new EventDelegate(OnClick_LevelUp));
                }

                
                if (m_objStatus == null)
                {
                    m_objStatus = JalroRio.UITool.FindGameObject(trans, "Status");
                }                
                if (m_lblStatusAITargetFirst == null)
                {
                    m_lblStatusAITargetFirst = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AITarget/lblTitleFirst");
                }
                if (m_lblStatusAITargetAttSequence == null)
                {
                    m_lblStatusAITargetAttSequence = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AITarget/lblTitleAttSequence");
                }
                if (m_lblStatusAITarget == null)
                {
                    m_lblStatusAITarget = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AITarget/lblStatus");
                }
                if (m_gridStatusAITarget == null)
                {
                    m_gridStatusAITarget = JalroRio.UITool.FindComponent<UIGrid>(m_objStatus, "AITarget/Grid");
                }
                // An empty inspector array is treated like a missing one and rebuilt from the
                // labels under the grid.
                if (m_lblStatusAITargetArr == null || m_lblStatusAITargetArr.Length == 0)
                {
                    m_lblStatusAITargetArr = JalroRio.UITool.GetComponentsInChildren<UILabel>(m_gridStatusAITarget, true);

                }
                if (m_lblStatusAITargetAddTitle == null)
                {
                    m_lblStatusAITargetAddTitle = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AITargetAdd/lblTitle");
                }
                if (m_lblStatusAITargetAdd == null)
                {
                    m_lblStatusAITargetAdd = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AITargetAdd/lblStatus");
                }
                if (m_lblStatusHP == null)
                {
                    m_lblStatusHP = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "HP/lblStatus");
                }
                if (m_lblStatusDamage == null)
                {
                    m_lblStatusDamage = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "Damage/lblStatus");
                }
                if (m_lblStatusAttackType == null)
                {
                    m_lblStatusAttackType = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AttackType/lblStatus");
                }
                if (m_lblStatusAttackRange == null)
                {
                    m_lblStatusAttackRange = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AttackRange/lblStatus");
                }
                if (m_lblStatusAttackSpeed == null)
                {
                    m_lblStatusAttackSpeed = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AttackSpeed/lblStatus");
                }
                if (m_lblStatusMoveSpeed == null)
                {
                    m_lblStatusMoveSpeed = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "MoveSpeed/lblStatus");
                }
                if (m_lblStatusSkilltargetsubType== null)
                {
                    m_lblStatusSkilltargetsubType = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "SkilltargetsubType/lblStatus");
                }
                if (m_lblAddStatusHP == null)
                {
                    m_lblAddStatusHP = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "HP/lblAddStatus");
                }
                if (m_lblAddStatusDamage == null)
                {
                    m_lblAddStatusDamage = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "Damage/lblAddStatus");
                }
                if (m_lblAddStatusAttackRange == null)
                {
                    m_lblAddStatusAttackRange = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AttackRange/lblAddStatus");
                }
                if (m_lblAddStatusAttackSpeed == null)
                {
                    m_lblAddStatusAttackSpeed = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "AttackSpeed/lblAddStatus");
                }
                if (m_lblAddStatusMoveSpeed == null)
                {
                    m_lblAddStatusMoveSpeed = JalroRio.UITool.FindComponent<UILabel>(m_objStatus, "MoveSpeed/lblAddStatus");
                }

            }
        }

        /// <summary>
        /// Init comes first so the widget references exist before any setter runs. The unit counts
        /// as max level when UnitLevel reaches unit_level_max. For example, level 30 with a max of
        /// 30 passes true, which shows the max-level text and an empty bar.
        /// </summary>
        protected override void UpdateData()
        {
            Init();

            UpdateFrameState();

            if (UnitData != null)
            {
                SetIcon(UnitData.atlas, UnitData.sprite_name);
                SetIconEnable(true);
                SetName(UnitData.name);
                SetExplain(UnitData.desc);

                SetExp(GetCurrentEXP(), GetMaxEXP(), GetLevelUpNeedCashType(), GetLevelUpNeedPrice(),
                    (UnitLevel >= UnitData.unit_level_max));

                SetLevel(UnitLevel);
            }
            else
            {
                // With no row, the user-data flag is dropped. SetExp with max 0 below max level
                // hides the EXP block and returns early, so its unit-type checks, which need a
                // row, are not reached.
                m_isUserData = false;

                SetIconEnable(false);
                SetName(string.Empty);
                SetExplain(string.Empty);

                SetExp(0f, 0f, GetLevelUpNeedCashType(), 0, false);

                SetLevel(0);
            }

            // Runs in both branches. With a null row it passes null and level 0 to each stat
            // setter.
            SetStatus(UnitData, UnitLevel);
        }

        /// <summary>
        /// Clears only the unit identity and level. The widgets keep their current state until the
        /// next UpdateData.
        /// </summary>
        public override void ResetData()
        {
            m_unitData = null;
            m_unitIndex = 0;
            m_isUserData = false;
            
            m_unitLevel = 0;
        }

        /// <summary>
        /// Index-based entry point. ResetData must run before the fields are assigned because it
        /// zeroes them. The row itself is looked up later through UnitData.
        /// </summary>
        public virtual void SetData(int unitIdx, bool isUserData = false,
            int unitLevel = 1)
        {
            Init();

            ResetData();

            m_unitIndex = unitIdx;
            m_isUserData = isUserData;
            m_unitLevel = unitLevel;

            UpdateData();
        }

        /// <summary>
        /// Row-based entry point. The row is cached directly and its idx becomes the index, so
        /// UnitData does not refetch it. A null row gives index 0.
        /// </summary>
        public virtual void SetData(TableUnit.Data unitData, bool isUserData = false,
            int unitLevel = 1)
        {
            Init();

            ResetData();

            m_unitData = unitData;
            m_unitIndex = unitData == null ? 0 : unitData.idx;
            m_isUserData = isUserData;
            m_unitLevel = unitLevel;

            UpdateData();
        }

        /// <summary>
        /// Stats come from the unit row plus the first entry of skill_idx, looked up in the skill
        /// table. With a null row no skill lookup happens.
        /// </summary>
        protected void SetStatus(TableUnit.Data unitData, int level)
        {
            if (unitData != null)
            {
                TableUnitSkill.Data unitSkillData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(unitData.skill_idx[0]);

                SetAITarget(UnitData);
                SetSkilltargetsubType(unitSkillData);
                SetAttackType(unitSkillData);
                SetHP(unitData, level);
                SetDamage(unitData, level);
                SetAttackRange(unitData, unitSkillData);
                SetAttackSpeed(unitData, unitSkillData);
                SetMoveSpeed(unitData);
            }
            else
            {
                SetAITarget(unitData);
                SetAttackType(null);
                SetSkilltargetsubType(null);
                SetHP(unitData, 0);
                SetDamage(unitData, 0);
                SetAttackRange(unitData, null);
                SetAttackSpeed(unitData, null);
                SetMoveSpeed(unitData);
            }
        }

        /// <summary>
        /// Drives the EXP bar, its text, its sprite and the level-up button. The text case is
        /// picked in this order: max level, then a max of 0, then current at or above max (full
        /// bar, level-up offered), then a partly filled bar.
        /// </summary>
        protected virtual void SetExp(float current, float max, Global.EDEF_CASH_TYPE lvUpNeedPriceType, int needPrice, bool isMaxLevel)
        {
            if (m_objEXP != null)
            {
                // A max of 0 or less below max level hides the block and returns. The label,
                // sprite and level-up button keep whatever they showed before.
                if (max <= 0f && isMaxLevel.Equals(false))
                {
                    m_objEXP.SetActive(false);
                    return;
                }
                else
                {
                    m_objEXP.SetActive(m_viewEXP == EVIEW_TYPE.NONE ? false : true);

                    // At max level the slider gets 0 of max, so the bar is drawn empty while the
                    // text shows the max-level string.
                    if (isMaxLevel == true)
                    {
                        JalroRio.UITool.SetValue(m_sliEXP, 0f, max);
                    }
                    else
                    {
                        JalroRio.UITool.SetValue(m_sliEXP, current, max);
                    }
                }
            }

            bool isViewLvUp = false;

            if (isMaxLevel == true)
            {
                SetStringEXP(string.Format(GlobalFunction.GetString(10040238)));
                SetEXPSpriteName(string.Empty);
            }
            else if (max == 0f)
            {
                // Reached with max 0 only when m_objEXP is missing, because otherwise the early
                // exit above has already handled that case.
                SetStringEXP(string.Empty);
                SetEXPSpriteName(string.Empty);
            }
            else if (current >= max)
            {
                // Full bar. For example, current 200 and max 200 turns on the level-up button.
                // PERCENT gives 200/200*100 = 100, and DOUBLE writes each number with group
                // separators, such as 1,500 and 2,000. With NONE the label text is left unchanged.
                isViewLvUp = true;
                if (m_viewEXP == EVIEW_TYPE.DOUBLE)
                {
                    SetStringEXP(string.Format(GlobalFunction.GetString(10080024), current.ToString("#,0"), max.ToString("#,0")));
                }
                else if (m_viewEXP == EVIEW_TYPE.PERCENT)
                {
                    SetStringEXP(string.Format(GlobalFunction.GetString(10080022), (current / max * 100f).ToString("#,0")));
                }

                
                // Only unit types 1 and 2 choose a sprite. Any other type leaves the previous
                // sprite name in place.
                if (UnitData.unit_type == 1)
                {
                    SetEXPSpriteName("Frame_EXPbar_MAX"); // 아바타
                }
                else if (UnitData.unit_type == 2)
                {
                    SetEXPSpriteName("Frame_Deck_EXPbar_MAX"); // 미니언
                }
            }
            else
            {
                // Partly filled bar. For example, current 150 and max 200 gives 75 under PERCENT,
                // while DOUBLE passes 150 and 200 to format string 10080024.
                if (m_viewEXP == EVIEW_TYPE.DOUBLE)
                {
                    SetStringEXP(string.Format(GlobalFunction.GetString(10080024), current.ToString("#,0"), max.ToString("#,0")));
                }
                else if (m_viewEXP == EVIEW_TYPE.PERCENT)
                {
                    SetStringEXP(string.Format(GlobalFunction.GetString(10080022), (current / max * 100f).ToString("#,0")));
                }
                
                if (UnitData.unit_type == 1)
                {
                    SetEXPSpriteName("Frame_EXPbar"); // 아바타
                }
                else if (UnitData.unit_type == 2)
                {
                    SetEXPSpriteName("Frame_Deck_EXPbar"); // 미니언
                }
            }

            // The level-up object is shown only in the full-bar case.
            if (m_objLvUp != null)
            {
                m_objLvUp.SetActive(isViewLvUp);
            }
            if (m_priLvUp != null)
            {
                // The price is refreshed on every call, even while the level-up object is hidden.
                m_priLvUp.SetData_Price(lvUpNeedPriceType, needPrice, true);
            }
        }

        /// <summary>
        /// When m_viewLevel is false, the label component is disabled rather than its object. With
        /// useLevelText off, the bare number is written with group separators, so 1200 becomes
        /// 1,200.
        /// </summary>
        protected void SetLevel(int level)
        {
            if (m_lblLevel != null)
            {
                m_lblLevel.enabled = m_viewLevel;
                m_lblLevel.text = useLevelText == false ? level.ToString("#,0") : JalroRio.UITool.GetLevelString(level, 1);
            }
        }

        protected void SetStringEXP(string strEXP)
        {
            if (m_lblEXP != null)
            {
                m_lblEXP.text = strEXP;
            }
        }

        protected void SetEXPSpriteName(string spriteName)
        {
            if (m_imgEXP != null)
            {
                m_imgEXP.spriteName = spriteName;
            }
        }

        
        //공격방식
        protected void SetAITarget(TableUnit.Data dataUnit)
        {
            // One target string slot is made per row label, or a single slot when there are none.
            // GetAITargetString fills the slots, plus the optional extra title and text, through
            // ref.
            string[] targetString = null;

            if (m_lblStatusAITargetArr != null && m_lblStatusAITargetArr.Length > 0)
            {
                targetString = new string[m_lblStatusAITargetArr.Length];
            }
            else
            {
                targetString = new string[1];
            }

            string addTitle = string.Empty;
            string addString = string.Empty;

            JalroRio.UITool.GetAITargetString(dataUnit, ref targetString, ref addTitle, ref addString);

            bool isUseArr = false;

            // Row mode is the default. It is turned off when the single-line status label exists,
            // which then takes the first string. The two title labels follow this mode: the First
            // title for single-line mode and the AttSequence title for row mode.
            isUseArr = true;
            if (m_lblStatusAITarget != null && targetString != null)
            {
                m_lblStatusAITarget.text = targetString[0];
                isUseArr = false;
            }
            if (m_lblStatusAITargetFirst != null)
            {
                m_lblStatusAITargetFirst.gameObject.SetActive(!isUseArr);
            }
            if (m_lblStatusAITargetAttSequence != null)
            {
                m_lblStatusAITargetAttSequence.gameObject.SetActive(isUseArr);
            }
            if (m_lblStatusAITargetArr != null)
            {
                // In row mode each label is shown and wrapped in a numbered format string at
                // 10040247 plus its position, so row 0 uses 10040247 and row 1 uses 10040248. In
                // single-line mode only row 0 stays visible, holding the raw first string.
                for (byte i = 0; i < m_lblStatusAITargetArr.Length; i++)
                {
                    if (isUseArr == true)
                    {
                        m_lblStatusAITargetArr[i].gameObject.SetActive(true);
                        m_lblStatusAITargetArr[i].text = string.Format(GlobalFunction.GetString((int)(10040247 + i)), targetString[i]);
                    }
                    else
                    {
                        m_lblStatusAITargetArr[i].gameObject.SetActive(i == 0 ? true : false);
                        m_lblStatusAITargetArr[i].text = targetString[i];
                    }
                }
            }
            if (m_gridStatusAITarget != null)
            {
                // Repositions the grid so its rows are laid out again after the visibility changes
                // above.
                m_gridStatusAITarget.Reposition();
            }

            if (m_lblStatusAITargetAddTitle != null)
            {
                addTitle = string.Empty; // 09.27 공격성격 추가 항목 사용하지 않게됨
                if (string.IsNullOrEmpty(addTitle))
                {
                    m_lblStatusAITargetAddTitle.gameObject.SetActive(false);
                    m_lblStatusAITargetAdd.gameObject.SetActive(false);
                }
                else
                {
                    m_lblStatusAITargetAddTitle.text = addTitle;
                    m_lblStatusAITargetAdd.text = addString;

                    m_lblStatusAITargetAddTitle.gameObject.SetActive(true);
                    m_lblStatusAITargetAdd.gameObject.SetActive(true);
                }
            }
        }
        
        //HP
        protected void SetHP(TableUnit.Data dataUnit, int level)
        {
            // Bonus split. With a bonus label present, a nonzero bonus is shown there and addValue
            // is zeroed, so the base label shows only the level value. Without one, the bonus is
            // folded into the base label. A bonus of 0 leaves the bonus label empty.
            int addValue = JalroRio.UITool.UnitAddStatus_HP(dataUnit, level);

            if (m_lblAddStatusHP != null)
            {
                m_lblAddStatusHP.text = addValue != 0 ? JalroRio.UITool.GetHPString(addValue, true) : string.Empty;
                addValue = 0;
            }

            if (m_lblStatusHP != null)
            {
                m_lblStatusHP.text = JalroRio.UITool.GetHPString(dataUnit, level, addValue);
            }
        }

        //공격력
        protected void SetDamage(TableUnit.Data dataUnit, int level)
        {
            // Same bonus split as SetHP, for damage at the given level.
            int addValue = JalroRio.UITool.UnitAddStatus_Damage(dataUnit, level);

            if (m_lblAddStatusDamage != null)
            {
                m_lblAddStatusDamage.text = addValue != 0 ? JalroRio.UITool.GetDamageString(addValue, true) : string.Empty;
                addValue = 0;
            }

            if (m_lblStatusDamage != null)
            {
                m_lblStatusDamage.text = JalroRio.UITool.GetDamageString(dataUnit, level, addValue);
            }
        }

        //공격속도
        protected void SetAttackSpeed(TableUnit.Data unitData, TableUnitSkill.Data unitSkillData)
        {
            // Same split for attack speed. The bonus depends on both the unit row and the skill,
            // while the base text comes from the skill row plus any unsplit bonus.
            float addValue = JalroRio.UITool.UnitAddStatus_AttackSpeed(unitData, unitSkillData);

            if (m_lblAddStatusAttackSpeed != null)
            {
                m_lblAddStatusAttackSpeed.text = addValue != 0f ? JalroRio.UITool.GetAttackSpeedString(addValue, true) : string.Empty;
                addValue = 0f;
            }

            if (m_lblStatusAttackSpeed != null)
            {
                m_lblStatusAttackSpeed.text = JalroRio.UITool.GetAttackSpeedString(unitSkillData, addValue);
            }
        }

        //사정거리
        protected void SetAttackRange(TableUnit.Data unitData, TableUnitSkill.Data unitSkillData)
        {
            // Same split for attack range. The base text is built from the skill row plus any
            // unsplit bonus.
            float addValue = JalroRio.UITool.UnitAddStatus_AtkRange(unitData, unitSkillData);

            if (m_lblAddStatusAttackRange != null)
            {
                m_lblAddStatusAttackRange.text = addValue != 0f ? JalroRio.UITool.GetAttackRangeString(addValue, true) : string.Empty;
                addValue = 0f;
            }
            
            if (m_lblStatusAttackRange != null)
            {
                m_lblStatusAttackRange.text = JalroRio.UITool.GetAttackRangeString(unitSkillData, addValue);
            }
        }

        //이동속도
        protected void SetMoveSpeed(TableUnit.Data unitData)
        {
            // Same split for move speed, which depends only on the unit row.
            float addValue = JalroRio.UITool.UnitAddStatus_MoveSpeed(unitData);

            if (m_lblAddStatusMoveSpeed != null)
            {
                m_lblAddStatusMoveSpeed.text = addValue != 0f ? JalroRio.UITool.GetMoveSpeedString(addValue, true) : string.Empty;
                addValue = 0f;
            }

            if (m_lblStatusMoveSpeed != null)
            {
                m_lblStatusMoveSpeed.text = JalroRio.UITool.GetMoveSpeedString(unitData, addValue);
            }
        }
        
        //공격 분류
        protected void SetAttackType(TableUnitSkill.Data unitSkillData)
        { 
            if (m_lblStatusAttackType != null)
            {
                // Text comes from the first skill's row. With no unit set, SetStatus passes null
                // here.
                m_lblStatusAttackType.text = JalroRio.UITool.GetAttackTypeString(unitSkillData);
            }
        }

        protected void SetSkilltargetsubType(TableUnitSkill.Data unitSkillData)
        {
            if (m_lblStatusSkilltargetsubType != null)
            {
                // Also depends only on the first skill's row, and also receives null when no unit
                // is set.
                m_lblStatusSkilltargetsubType.text = JalroRio.UITool.GetSkillTargetSubTypeString(unitSkillData);
            }
        }

        /// <summary>
        /// Button handler wired up by Init. It routes the click into the overridable price check.
        /// </summary>
        public void OnClick_LevelUp()
        {
            OnDel_LevelUp_CheckPopup();
        }

        protected virtual void OnDel_LevelUp_CheckPopup()
        {
            // Only the price of the matching currency is filled in. A non-positive price, or a
            // cash type other than GOLD and LIME, leaves both at 0 and the click is ignored. For
            // example, GOLD with price 300 passes gold 300 and lime 0.
            int gold = 0;
            int lime = 0;

            switch (GetLevelUpNeedCashType())
            {
                case Global.EDEF_CASH_TYPE.GOLD:
                    gold = GetLevelUpNeedPrice();
                    break;
                case Global.EDEF_CASH_TYPE.LIME:
                    lime = GetLevelUpNeedPrice();
                    break;
            }

            // 필요한 골드, 라임이 있는지 체크합니다.
            if (gold <= 0 && lime <= 0)
            {
                return;
            }

            OnDel_LevelUp_NeedPrice_CheckPopup(gold, lime);
        }

        void OnDel_LevelUp_NeedPrice_CheckPopup(int needGold, int needLime)
        {
            EventDelegate onClose = new EventDelegate(this, "Request_LevelUp");

            // The resource check gets OnDelLevelUpFail as its failure callback. A result of 0 or
            // less sends the level-up request right away; otherwise nothing more happens here.
            int errorCode = GlobalFunction.CheckUserResource_GoldLime(needGold, needLime, false, new EventDelegate(OnDelLevelUpFail), null);
            if (errorCode <= 0)
            {
                Request_LevelUp();
            }
        }

        /// <summary>
        /// Failure path. It closes the popup, then fires start and end with a null result and 0, so
        /// listeners see a matching pair with no result data.
        /// </summary>
        protected void OnDelLevelUpFail()
        {
            PopupManager.instance.Close(false);

            if (delLevelUpStart != null)
            {
                delLevelUpStart();
            }
            if (delLevelUpEnd != null)
            {
                delLevelUpEnd(null, 0);
            }
        }

        /// <summary>
        /// Overrides supply the actual request. The base version only closes the popup.
        /// </summary>
        protected virtual void Request_LevelUp()
        {
            PopupManager.instance.Close(false);
        }


        /// <summary>
        /// Drops the level-up listeners, the widget references listed here and the unit row, index
        /// and user flag.
        /// </summary>
        public override void OnRelease()
        {
            base.OnRelease();

            delLevelUpStart = null;
            delLevelUpEnd = null;
            
            m_objLevel = null;
            m_lblLevel = null;
            
            m_objEXP = null;
            m_sliEXP = null;
            m_imgEXP = null;
            m_lblEXP = null;

            m_objLvUp = null;
            m_btnLvUp = null;
            m_priLvUp = null;

            m_objStatus = null;
            m_lblStatusAITargetArr = null;
            m_lblStatusAITargetAddTitle = null;
            m_lblStatusAITargetAdd = null;
            m_lblStatusHP = null;
            m_lblStatusDamage = null;
            m_lblStatusAttackType = null;
            m_lblStatusAttackRange = null;
            m_lblStatusAttackSpeed = null;
            m_lblStatusMoveSpeed = null;
            m_lblStatusSkilltargetsubType = null;

            // 기본데이터
            m_unitData = null;
            m_unitIndex = 0;
            m_isUserData = false;
        }

    }
}
