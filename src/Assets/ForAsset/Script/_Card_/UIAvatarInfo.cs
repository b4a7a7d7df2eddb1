/*
 * Shows one avatar card on top of UIUnitInfo: the costume's body, face and icon sprites, the
 * costume name, an HP bar and label, and an HP recovery button with its price. The owned-avatar
 * record and the costume table row are fetched lazily and cached, and are looked up again whenever
 * the unit or costume index changes. UpdateData paints the costume first and then works out HP
 * from the unit table, the level and the avatar's recorded HP loss. Level-up is allowed only below
 * the unit's max level and below a cap taken from the army building's level. The request goes to
 * "/avatar/level/up", and the level-up and HP recovery outcomes are reported through delegates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UICard
{
    public class UIAvatarInfo : UIUnitInfo
    {
        #region Delegate

        /// <summary>
        /// Fired by AvatarHPRecoveryStart when a recovery begins; cleared by OnRelease.
        /// </summary>
        public Action delAvatarHPRecoveryStart;
        /// <summary>
        /// Receives the server response and error code once AvatarHPReceveryEnd has repainted the
        /// card.
        /// </summary>
        public Action<JsonData, int> delAvatarHPRecoveryEnd;

        #endregion

        #region Public

        public UISprite m_imgAvatarBody;
        public UISprite m_imgAvaterFace;
        public UISprite m_imgAvatarIcon;
        public UILabel m_lblCostumeName;

        /// <summary>
        /// NONE hides the whole HP object. DOUBLE writes "current/max" and PERCENT writes a
        /// percentage. Any other value leaves the HP label text unchanged.
        /// </summary>
        public EVIEW_TYPE m_viewHP = EVIEW_TYPE.PERCENT;
        public GameObject m_objHP;
        public UISlider m_slidHP;
        public UILabel m_lblHP;
        public UIButton m_btnHPRecovery;
        public UILabel m_lblHPRecoveryNeedPrice;

        #endregion

        #region Private

        /// <summary>
        /// Costume row requested by the caller, and 0 after ResetData. If it names no row of the
        /// current unit, CostumeData falls back to another row.
        /// </summary>
        int m_costumeIndex;
        UserDataManager.Users_Avatar m_usersAvatar;
        TableUnitCostume.Data m_costumeData;

        #endregion

        #region Properties

        /// <summary>
        /// Refreshes the cached record only in user-data mode, and only when nothing is cached or
        /// the cached record belongs to another unit. It becomes null when the user does not own
        /// the unit. Outside user-data mode it returns whatever is already cached.
        /// </summary>
        protected UserDataManager.Users_Avatar UsersAvatar
        {
            get
            {
                if(IsUserData)
                {
                    if(m_usersAvatar == null || m_usersAvatar.Unit_IDX != UnitIndex)
                    {
                        if(UserDataManager.Instance.users_avatars.ContainsKey(UnitIndex) == true)
                        {
                            m_usersAvatar = UserDataManager.Instance.users_avatars[UnitIndex];
                        }
                        else
                        {
                            m_usersAvatar = null;
                        }
                    }
                }

                return m_usersAvatar;
            }
        }

        /// <summary>
        /// Reuses the cached row only while both its idx and its unit_idx match. Otherwise it looks
        /// up m_costumeIndex. If that row is missing or belongs to another unit, it falls back to
        /// the owned avatar's Costume_Idx, or to the unit's default costume. For example, index 0
        /// for an owned avatar wearing costume 5 gives row 5. m_costumeIndex is not changed by the
        /// fallback, so a fallback row fails the idx check and is looked up again on every read.
        /// </summary>
        protected TableUnitCostume.Data CostumeData
        {
            get
            {
                if( m_costumeData == null ||
                    m_costumeData.idx != m_costumeIndex ||
                    m_costumeData.unit_idx != UnitIndex)
                {
                    m_costumeData = TableManager.Instance.Get<TableUnitCostume>().GetData(m_costumeIndex);
                    if( m_costumeData == null ||
                        m_costumeData.unit_idx != UnitIndex)
                    {
                        if(IsUserData)
                        {
                            if(UsersAvatar != null)
                            {
                                m_costumeData = TableManager.Instance.Get<TableUnitCostume>().GetData(UsersAvatar.Costume_Idx);
                            }
                            else
                            {
                                m_costumeData = TableManager.Instance.Get<TableUnitCostume>().GetDataDefaultCostume(UnitIndex);
                            }
                        }
                        else
                        {
                            m_costumeData = TableManager.Instance.Get<TableUnitCostume>().GetDataDefaultCostume(UnitIndex);
                        }
                    }
                }

                return m_costumeData;
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Runs its body once, guarded by IsInit, with base.Init first. Each widget field left
        /// empty in the inspector is found by child name. The HP widgets are searched only under
        /// the "HP" object.
        /// </summary>
        protected override void Init()
        {
            if(IsInit.Equals(false))
            {
                base.Init();

                Transform m_tfComponent = this.transform;
                if (m_imgAvatarBody == null) { m_imgAvatarBody = JalroRio.UITool.FindComponent<UISprite>(m_tfComponent.FindChild("imgAvatarBody")); }
                if(m_imgAvaterFace == null) { m_imgAvaterFace = JalroRio.UITool.FindComponent<UISprite>(m_tfComponent.FindChild("imgAvatarFace")); }
                if(m_imgAvatarIcon == null) { m_imgAvatarIcon = JalroRio.UITool.FindComponent<UISprite>(m_tfComponent.FindChild("imgAvatarIcon")); }
                if(m_lblCostumeName == null) { m_lblCostumeName = JalroRio.UITool.FindComponent<UILabel>(m_tfComponent.FindChild("lblCostumeName")); }

                if(m_objHP == null) { m_objHP = JalroRio.UITool.FindGameObject(m_tfComponent, "HP"); }
                if(m_objHP != null)
                {
                    if(m_slidHP == null) { m_slidHP = JalroRio.UITool.FindComponent<UISlider>(m_objHP); }
                    if(m_lblHP == null) { m_lblHP = JalroRio.UITool.FindComponent<UILabel>(m_objHP, "lblHP"); }
                    if(m_btnHPRecovery == null) { m_btnHPRecovery = JalroRio.UITool.FindComponent<UIButton>(m_objHP, "btnHPRecovery"); }
                    if(m_lblHPRecoveryNeedPrice == null) { m_lblHPRecoveryNeedPrice = JalroRio.UITool.FindComponent<UILabel>(m_objHP, "btnHPRecovery/lblPrice"); }
                }

                if(m_btnHPRecovery != null)
                {
                    // Set replaces the button's click list instead of adding to it, so the handler
                    // is registered only once.
                    EventDelegate.Set(m_btnHPRecovery.onClick, new EventDelegate(this.OnClick_HPRecovery));
                }
            }
        }

        /// <summary>
        /// The costume is painted before HP. The owned branch uses UnitData without a null check,
        /// while the unowned branch checks it.
        /// </summary>
        protected override void UpdateData()
        {
            base.UpdateData();
            UpdateFrameState();

            SetCostumeData();
            if(UsersAvatar != null)
            {
                // For example, hp 100, hp_increase 10 and level 3 give 100 + 2*10 = 120. With
                // HP_Decrease 30 the current HP is 90.
                int maxHP = (int)UnitData.hp + (UnitLevel - 1) * (int)UnitData.hp_increase;
                int currentHP = maxHP - UsersAvatar.HP_Decrease;

                SetHP(currentHP, maxHP);
            }
            else
            {
                // Defaults to 1 so that, without unit data, SetHP gets 1/1 instead of a zero max.
                int hp = 1;
                if(UnitData != null)
                {
                    hp = (int)UnitData.hp;
                }

                SetHP(hp, hp);
            }
        }

        /// <summary>
        /// Drops all three caches so the next reads of UsersAvatar and CostumeData look everything
        /// up again. Base state is left untouched.
        /// </summary>
        public override void ResetData()
        {
            m_costumeIndex = 0;
            m_usersAvatar = null;
            m_costumeData = null;
        }

        /// <summary>
        /// Only AVATAR items are applied, as non-user data at level 1. The stored costume index is
        /// kept, and any other item type is ignored.
        /// </summary>
        public void SetData(ItemData item_data)
        {
            if(item_data.ItemType == Global.EDEF_ITEM_TYPE.AVATAR)
            {
                base.SetData(item_data.ItemIdx, false, 1);
            }
        }

        public void SetData(int unitIdx, int costumeIndex, bool isUserData = false, int unitLevel = 1)
        {
            // Stored before the base call so that CostumeData sees the new index on its next read.
            m_costumeIndex = costumeIndex;

            base.SetData(unitIdx, isUserData, unitLevel);
        }

        public void SetData(TableUnit.Data unitData, TableUnitCostume.Data costumeData, bool isUserData = false, int unitLevel = 1)
        {
            // Caching the row and copying its idx lets the CostumeData getter keep this exact row
            // while its unit_idx matches the unit. A null row resets the index to 0, which
            // triggers the fallback lookup.
            m_costumeData = costumeData;
            if(m_costumeData != null)
            {
                m_costumeIndex = m_costumeData.idx;
            }
            else
            {
                m_costumeIndex = 0;
            }

            base.SetData(unitData, isUserData, unitLevel);
        }

        /// <summary>
        /// Every widget that is present is disabled, or its text cleared, when no costume resolves;
        /// SetIcon then gets an empty string.
        /// </summary>
        void SetCostumeData()
        {
            if(CostumeData != null)
            {
                SetIcon(CostumeData.sprite_name);
            }
            else
            {
                SetIcon(string.Empty);
            }

            if(m_imgAvatarBody != null)
            {
                if(CostumeData == null)
                {
                    m_imgAvatarBody.enabled = false;
                }
                else
                {
                    m_imgAvatarBody.enabled = true;
                    m_imgAvatarBody.spriteName = CostumeData.sprite_name_body;
                }
            }

            if(m_imgAvaterFace != null)
            {
                if(CostumeData == null)
                {
                    m_imgAvaterFace.enabled = false;
                }
                else
                {
                    m_imgAvaterFace.enabled = true;
                    m_imgAvaterFace.spriteName = CostumeData.sprite_name_face;
                }
            }

            if(m_imgAvatarIcon != null)
            {
                if(CostumeData == null)
                {
                    m_imgAvatarIcon.enabled = false;
                }
                else
                {
                    m_imgAvatarIcon.enabled = true;
                    m_imgAvatarIcon.spriteName = CostumeData.sprite_name;
                }
            }

            if(m_lblCostumeName != null)
            {
                if(CostumeData == null)
                {
                    m_lblCostumeName.text = string.Empty;
                }
                else
                {
                    m_lblCostumeName.text = CostumeData.name;
                }
            }
        }

        /// <summary>
        /// Takes floats so the percentage is not cut by integer division. For example, 90 of 120
        /// gives 75. The "#,0" format rounds to a whole number and adds group separators.
        /// </summary>
        void SetHP(float current, float max)
        {
            if(m_objHP != null)
            {
                m_objHP.SetActive(m_viewHP != EVIEW_TYPE.NONE);
            }

            if(m_slidHP != null)
            {
                UITool.SetValue(m_slidHP, current, max);
            }

            if(m_lblHP != null)
            {
                if(m_viewHP == EVIEW_TYPE.DOUBLE)
                {
                    m_lblHP.text = string.Format(GlobalFunction.GetString(10080024), current.ToString("#,0"), max.ToString("#,0"));
                }
                else if(m_viewHP == EVIEW_TYPE.PERCENT)
                {
                    m_lblHP.text = string.Format(GlobalFunction.GetString(10080022), ((current/max)*100).ToString("#,0"));
                }
            }

            if(m_btnHPRecovery != null)
            {
                // Recovery is enabled only for an owned avatar whose current HP is below its max;
                // for units the user does not own it stays disabled.
                if(UserDataManager.Instance.users_avatars.ContainsKey(UnitIndex))
                {
                    JalroRio.UITool.SetButtonEnable(m_btnHPRecovery, current < max, true);
                }
                else
                {
                    JalroRio.UITool.SetButtonEnable(m_btnHPRecovery, false, true);
                }
            }

            if(m_lblHPRecoveryNeedPrice != null)
            {
                if(UserDataManager.Instance.users_avatars.ContainsKey(UnitIndex))
                {
                    // The price comes from GetLimeRecoveryHP for this unit. Unowned units show no
                    // price.
                    m_lblHPRecoveryNeedPrice.text = UserDataManager.Instance.GetLimeRecoveryHP(UnitIndex).ToString("#,0");
                }
                else
                {
                    m_lblHPRecoveryNeedPrice.text = string.Empty;
                }
            }
        }

        public void OnClick_HPRecovery()
        {
            // Opens the UIAvatarHeal window and passes this card to it.
            UIManager.Instance.Activate<UIAvatarHeal>(this);
        }

        /// <summary>
        /// Public entry point for the recovery flow. It only forwards to the listener, if one is
        /// set.
        /// </summary>
        public void AvatarHPRecoveryStart()
        {
            if (delAvatarHPRecoveryStart != null)
            {
                delAvatarHPRecoveryStart.Invoke();
            }
        }

        public void AvatarHPReceveryEnd(JsonData jsonData, int errorCode)
        {
            // Repaints before notifying the listener, so the listener sees the new HP. This runs
            // whatever the error code is.
            UpdateData();
            if(delAvatarHPRecoveryEnd != null)
            {
                delAvatarHPRecoveryEnd.Invoke(jsonData, errorCode);
            }
        }

        /// <summary>
        /// The users_avatars indexer assumes the avatar is owned. At max level a notice is shown,
        /// and delLevelUpEnd is still called with (null, 0) so the caller's flow can finish.
        /// </summary>
        protected override void OnDel_LevelUp_CheckPopup()
        {
            int level = UserDataManager.Instance.users_avatars[UnitIndex].Unit_Level;

            // max 레벨인지 확인.
            if (level >= UnitData.unit_level_max)
            {
                // 최대레벨 안내 팝업
                UISystemMessage.ShowText(10050161);

                if (delLevelUpEnd != null)
                {
                    delLevelUpEnd.Invoke(null, 0);
                }

                return;
            }

            // The army building's level-table rows are indexed by building level, with level 0
            // used when the user has no such building. That row's resource_output is the highest
            // avatar level it allows. For example, an output of 10 blocks an avatar already at
            // level 10.
            var parentBldg = TableManager.Instance.Get<TableBuilding>().GetData(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
            var parentBldgData = TableManager.Instance.Get<TableBuildingLevel>().GetData(parentBldg.idx);
            int currentLv = 0;
            var userBldg = UserDataManager.Instance.GetUserBuildingData(parentBldg.idx);

            if(userBldg != null)
            {
                currentLv = userBldg.Bldg_Level;
            }

            int parentBldgOutput = parentBldgData[currentLv].resource_output;

            // 건물 레벨에 따른 아바타 레벨
            if (level >= parentBldgOutput)
            {
                PopupManager.instance.AddPopup(181001, 10040245, PopupManager.POPUPTYPE.OK, new EventDelegate(OnDelLevelUpFail), null, true, UIBackgroundControl.EBackground_Type.COMMON);
                return;
            }

            base.OnDel_LevelUp_CheckPopup();
        }

        protected override void Request_LevelUp()
        {
            // The base request runs first. The avatar request is sent only for owned units of
            // unit_type 1, and delLevelUpStart fires just before it.
            base.Request_LevelUp();

            if(UserDataManager.Instance.users_avatars.ContainsKey(UnitIndex) == false)
            {
                return;
            }

            if (UnitData.unit_type == 1)
            {
                Dictionary<string, object> package = GlobalFunction.GetBasePackget();
                package.Add("unit_idx", UnitIndex);

                if (delLevelUpStart != null)
                {
                    delLevelUpStart.Invoke();
                }

                RequestHandler.Instance.Request("/avatar/level/up", package, Receive_AvatarLevelUp, true);
            }
        }

        /// <summary>
        /// On success it stores the server data, refreshes money, shows a message with the unit
        /// name, repaints, runs the guide check and reports a first-time event. delLevelUpEnd is
        /// called on success and failure alike.
        /// </summary>
        void Receive_AvatarLevelUp(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
            {
                UserDataManager.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateMoney();

                TableUnit table_unit = TableManager.Instance.Get<TableUnit>();
                TableUnit.Data data = table_unit.GetData(UnitIndex);

                if (data != null)
                {
                    UISystemMessage.ShowText(string.Format(GlobalFunction.GetString(10040236), data.name));
                }
                UpdateData();

                // 가이드 체크.
                GuideManager.Instance.EndCheck();

                ThirdPartySDKManager.Instance.FIrstTime("F_AVA_LVUP");
            }

            if (delLevelUpEnd != null)
            {
                delLevelUpEnd.Invoke(jsonData, errorCode);
            }
        }

        /// <summary>
        /// Both EXP getters return the same constant 1, so any current/max pair built from them is
        /// always equal.
        /// </summary>
        public override int GetCurrentEXP()
        {
            // 아바타는 현재 경험치 표시를 안해도 된다.
            return 1;
        }

        public override int GetMaxEXP()
        {
            // 아바타는 현재 경험치 표시를 안해도 된다.
            return 1;
        }

        protected override Global.EDEF_CASH_TYPE GetLevelUpNeedCashType()
        {
            return Global.EDEF_CASH_TYPE.LIME;
        }

        /// <summary>
        /// The lime cost is read from the level table row for the avatar's current level. It is 0
        /// when the avatar is not owned or the row is missing.
        /// </summary>
        protected override int GetLevelUpNeedPrice()
        {
            int price = 0;
            if(UsersAvatar != null)
            {
                TableLevel.Data level = TableManager.Instance.Get<TableLevel>().GetData(UsersAvatar.Unit_Level);
                if(level != null)
                {
                    price = level.avatar_need_lime;
                }
            }

            return price;
        }

        /// <summary>
        /// Declared with new rather than override, so a call through a UIUnitInfo reference runs
        /// only the base version and leaves these fields set.
        /// </summary>
        public new void OnRelease()
        {
            base.OnRelease();

            delAvatarHPRecoveryStart = null;
            delAvatarHPRecoveryEnd = null;

            m_imgAvatarBody = null;
            m_imgAvaterFace = null;
            m_imgAvatarIcon = null;
            m_lblCostumeName = null;

            m_objHP = null;
            m_slidHP = null;
            m_lblHP = null;
            m_btnHPRecovery = null;
            m_lblHPRecoveryNeedPrice = null;
        }
        #endregion
    }
}
