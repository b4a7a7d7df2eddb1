/*
 * Runs a minion training popup where the player picks enchant stones to add experience, then pays
 * lime to level the minion up. Refresh zeroes the pending stone counts and calls UpdateUI.
 * UpdateUI reads the minion's level and experience along with the unit and level tables, then
 * shows one of three views: max level, stone picking, or the level-up button. Each stone click
 * raises a per-slot count in m_gemUseCount and reruns UpdateUI, so AddExp always reflects the
 * pending picks. Level-up sends those counts to the server; on success it plays a coroutine effect
 * and finally calls onRefresh.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using Global;
using JalroRio;
using System;

namespace UIArmy
{
    public class UIArmy_PopupMinionTraining : UIObjectBase
    {
        /// <summary>
        /// Invoked at the end of EffectLevelup, after the overlay is hidden, so the owner reloads
        /// data only once the effect is over.
        /// </summary>
        public Action onRefresh;
        /// <summary>
        /// When unset, every lookup in this class falls back to unit index 0.
        /// </summary>
        public Func<int> onGetUnitIndex;                // Func<UnitIndex>

		/// <summary>
		/// Assigned from outside Init; EffectLevelup fills it to 1 while the effect plays and then
		/// restores the previous value.
		/// </summary>
		public UISlider m_slidExp;
        private UISlider m_slidGuageAddExp;
        private UISprite m_imgGuageMaxExp;
		private UILabel m_lblAddExp;
		private UILabel m_lblNeexExp;
        private UIButton m_btnUseGemReset;

        private GameObject m_haveGem;
        private UICard.UIItemInfo[] m_itemInfo;
        private UIButton[] m_btnGetGem;
        private UIButton[] m_btnGemLock;
        private UISprite[] m_imgGamLock;

        private UIButton m_btnLevelUp;
        private UICard.UIItemInfo m_itemInfoLevelUp;

        public GameObject m_effLevelup;
        private NguiAnimGroup       m_animLevelUp;
        private UILabel[]           m_lblLevelUpAddStatus;
        private bool                m_levelupSkip;

        /// <summary>
        /// Cached by UpdateUI and read by AddUseGem, UpdateUIUseGem and EffectLevelup.
        /// m_selectUnitMaxExp is 0 exactly when the unit is at its level cap.
        /// </summary>
        private int m_selectUnitLevel;
        private float m_selectUnitExp;
        private float m_selectUnitMaxExp;
        /// <summary>
        /// Pending stone picks, one per slot and parallel to m_itemInfo. Refresh resets them to
        /// zero, and OnRequestLevelup sends them as stone_N_cnt.
        /// </summary>
        private int[] m_gemUseCount;

        private TableUnit       m_tableUnit;
        /// <summary>
        /// Fetched from TableManager on first use and cached, as is tableLevel below.
        /// </summary>
        private TableUnit       tableUnit       { get { if(null == m_tableUnit)       { m_tableUnit       = TableManager.Instance.Get<TableUnit>();       } return m_tableUnit;       } }
        private TableLevel      m_tableLevel;
        private TableLevel      tableLevel      { get { if(null == m_tableLevel)        { m_tableLevel      = TableManager.Instance.Get<TableLevel>();      } return m_tableLevel;      } }

        private GameObject m_objEffLevelUp;
        /// <summary>
        /// Built on first access as a child of the 3D UI camera viewer. It holds a background at
        /// the origin and text offset to (0, 3.5, 10), moved onto the 3DUI layer and left inactive
        /// until EffectPart_Levelup shows it.
        /// </summary>
        private GameObject EffLevelUp
        {
            get
            {
                if(m_objEffLevelUp == null)
                {
                    m_objEffLevelUp = NGUITools.AddChild(JalroRio.UI3DCamera.Instance.Viewer.gameObject);
                    m_objEffLevelUp.name = "EffMinionLevelUp";
                    m_objEffLevelUp.transform.localPosition = VVector3.GetVec3(0.0f, 0.0f, 0.0f );


                    GameObject background = ResourceLoader.GetPrefab( ResourceLoader.DATA.EFFECT, "FX_LEVEL_UP_back" ) as GameObject;
                    GameObject newObjBG = (GameObject)UnityEngine.Object.Instantiate(background);
                    newObjBG.transform.parent = m_objEffLevelUp.transform;
                    newObjBG.transform.localPosition = VVector3.GetVec3(0.0f, 0.0f, 0.0f );
                    newObjBG.transform.localScale = VVector3.GetVec3(1f, 1f, 1f );

                    GameObject text = ResourceLoader.GetPrefab( ResourceLoader.DATA.EFFECT, "FX_LEVEL_UP_text" ) as GameObject;
                    GameObject newObjText = (GameObject)UnityEngine.Object.Instantiate(text);
                    newObjText.transform.parent = m_objEffLevelUp.transform;
                    newObjText.transform.localPosition = VVector3.GetVec3(0.0f, 3.5f, 10f );
                    newObjText.transform.localScale = VVector3.GetVec3(1f, 1f, 1f );

                    GlobalFunction.RecursiveSetLayer(m_objEffLevelUp.transform, LayerMask.NameToLayer("3DUI"));
                    m_objEffLevelUp.SetActive(false);
                }

                return m_objEffLevelUp;
            }
        }

        /// <summary>
        /// Guarded by IsInit, so lookups and listener registration run once; the gem buttons use
        /// onClick.Add, which would stack duplicate handlers if this ran again.
        /// </summary>
        protected override void Init()
        {
            if(!IsInit)
            {
                base.Init();

                Transform base_transform = transform;

                this.m_slidGuageAddExp = UITool.FindComponent<UISlider>(base_transform.FindChild("EXP/Foreground_AddExp"));
                this.m_imgGuageMaxExp = UITool.FindComponent<UISprite>(base_transform.FindChild("EXP/Foreground_FillMax"));
                this.m_lblAddExp = UITool.FindComponent<UILabel>(base_transform.FindChild("EXP/lblAddEXP"));
                this.m_lblNeexExp = UITool.FindComponent<UILabel>(base_transform.FindChild("EXP/lblNeedEXP"));

                this.m_haveGem = base_transform.FindChild( "HaveGem" ).gameObject;
                // Passing true also collects inactive children. The slot index i serves as the gem
                // index for GetGemCount and GetGemExp, and as the rarity index for the lock
                // overlays.
                this.m_itemInfo = m_haveGem.GetComponentsInChildren<UICard.UIItemInfo>( true );
                this.m_btnGetGem = new UIButton[this.m_itemInfo.Length];
                this.m_btnGemLock = new UIButton[this.m_itemInfo.Length];
                this.m_imgGamLock = new UISprite[this.m_itemInfo.Length];

                for(int i=0; i<this.m_itemInfo.Length; ++i)
                {
                    this.m_btnGetGem[i] = m_itemInfo[i].GetComponent<UIButton>();

                    UILabel lblExp = UITool.FindComponent<UILabel>(m_itemInfo[i].transform.FindChild("lblAddEXP") );
                    int gemExp = GetGemExp( i );
                    lblExp.text = string.Format( GlobalFunction.GetString( 10040130 ), gemExp );

                    if(m_btnGetGem[i] != null)
                    {
                        // Bound by method name, so OnClickGem must stay public and keep a single
                        // int parameter, which receives the slot index i.
                        EventDelegate eventDelegate = new EventDelegate( this, "OnClickGem" );

                        EventDelegate.Parameter parameter = new EventDelegate.Parameter();
                        parameter.value = i;

                        eventDelegate.parameters[0] = parameter;

                        this.m_btnGetGem[i].onClick.Add( eventDelegate );
                    }

                    m_btnGemLock[i] = UITool.FindComponent<UIButton>(m_btnGetGem[i], "Lock");
                    if(m_btnGemLock[i] != null)
                    {
                        EventDelegate eventDelegate = new EventDelegate( this, "OnClickGemLock" );

                        EventDelegate.Parameter parameter = new EventDelegate.Parameter();
                        parameter.value = i;

                        eventDelegate.parameters[0] = parameter;

                        // Set replaces any existing listeners on the lock button, unlike the Add
                        // used for the gem buttons.
                        EventDelegate.Set(m_btnGemLock[i].onClick, eventDelegate);
                    }

                    m_imgGamLock[i] = UITool.FindComponent<UISprite>(m_btnGemLock[i], "Sprite");
                }

                this.m_btnUseGemReset = UITool.FindComponent<UIButton>(base_transform.FindChild("btnReset") );
                m_btnUseGemReset.onClick.Add(new EventDelegate(OnClickReset) );

                this.m_btnLevelUp = UITool.FindComponent<UIButton>(base_transform.FindChild("btnLevelup") );
                m_btnLevelUp.onClick.Add(new EventDelegate(OnClickLevelUp));

                m_itemInfoLevelUp = UITool.FindComponent<UICard.UIItemInfo>(base_transform.FindChild("btnLevelup/Price") );
                m_itemInfoLevelUp.defaultItemType = Global.EDEF_ITEM_TYPE.LIME;
                m_itemInfoLevelUp.SetDefault();

				// m_effLevelup is dereferenced here, so it must already be assigned when Init
				// runs.
				m_animLevelUp = UITool.FindComponent<NguiAnimGroup>(m_effLevelup.transform.FindChild( "Anim" ));
                m_lblLevelUpAddStatus = m_animLevelUp.transform.FindChild( "AddStatus" ).GetComponentsInChildren<UILabel>(true);

                UIButton btnSkip = UITool.FindComponent<UIButton>(m_effLevelup.transform.FindChild( "Background" ));
                EventDelegate.Set(btnSkip.onClick,OnClickLevelUpSkip);

                m_effLevelup.SetActive(false);

                // Allocated with the same length as m_itemInfo, so every per-slot loop can index
                // both arrays.
                m_gemUseCount = new int[m_itemInfo.Length];
            }
        }

        /// <summary>
        /// Every open starts with no pending stones.
        /// </summary>
        protected override void PrevOpen ()
        {
            base.PrevOpen ();
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh ();

            // While inactive, nothing changes, including the pending counts.
            if(!gameObject.activeInHierarchy)
                return;

            for(int i=0; i<m_gemUseCount.Length; ++i)
            {
                m_gemUseCount[i] = 0;
            }

            UpdateUI();
        }

        private void UpdateUI()
        {
            int unitIndex = 0;
            if (onGetUnitIndex != null)
            {
                unitIndex = onGetUnitIndex();
            }

            UserDataManager.Users_Minion usersMinion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
            TableUnit.Data unitData = this.tableUnit.GetData(unitIndex);

            // A missing minion returns before any cached field changes, so the previous unit's
            // level and experience stay in place.
            if (null == usersMinion)
                return;

            m_selectUnitLevel = usersMinion.Unit_Level;
            m_selectUnitExp = usersMinion.Unit_EXP;
            int levelupCost = 0;

            // At the level cap, every lock button is shown, and the lock sprite is hidden only on
            // the slot whose index equals the unit's rarity. Setting max exp to 0 tells
            // UpdateUIUseGem to disable everything.
            if (usersMinion.Unit_Level >= unitData.unit_level_max)
            {
                for(int i=0; i<m_btnGemLock.Length; ++i)
                {
                	m_btnGemLock[i].gameObject.SetActive(true);
                    m_imgGamLock[i].enabled = !((Global.DEF_UNIT_RARITY_TYPE)unitData.rarity == (Global.DEF_UNIT_RARITY_TYPE)i);
                }

                m_selectUnitMaxExp = 0f;
                SetGemButton(false);
                m_lblNeexExp.text = string.Empty;
                m_btnLevelUp.gameObject.SetActive( false );
            }
            else
            {
                // Below the cap, the lock overlay covers every slot except the one matching the
                // unit's rarity.
                for(int i=0; i<m_btnGemLock.Length; ++i)
                {
                    m_btnGemLock[i].gameObject.SetActive(!((Global.DEF_UNIT_RARITY_TYPE)unitData.rarity == (Global.DEF_UNIT_RARITY_TYPE)i));
                    m_imgGamLock[i].enabled = true;
                }

                TableLevel.Data levelData = this.tableLevel.GetData( usersMinion.Unit_Level );
                // Needed experience comes from the current level's row, indexed by rarity; for
                // example, a rarity-2 unit at level 5 uses minion_need_cnt[2] of row 5.
                m_selectUnitMaxExp = levelData.minion_need_cnt[(int)unitData.rarity];

                SetGemButton(true);

                string needExpMessage = string.Empty;

                // Example: max 100, exp 70, pending 40 gives 110 >= 100, which hides the stones
                // and prices the level-up. With pending 20 instead, the label shows 100 - 90 = 10.
                if(m_selectUnitMaxExp <= (m_selectUnitExp + AddExp()))
                {
                    m_haveGem.SetActive(false);
                    m_btnLevelUp.gameObject.SetActive( true );

                    levelupCost = levelData.minion_need_gold[ (int)unitData.rarity ];
                    m_itemInfoLevelUp.SetData_Price( Global.EDEF_CASH_TYPE.LIME, levelupCost, true );
                    m_lblNeexExp.text = string.Empty;
                }
                else
                {
                    m_haveGem.SetActive(true);
                    m_btnLevelUp.gameObject.SetActive( false );

                    needExpMessage = GlobalFunction.GetString( 10040128 );
                    m_lblNeexExp.text = string.Format( needExpMessage, m_selectUnitMaxExp - (m_selectUnitExp + AddExp()) );
                }
            }

            UpdateUIUseGem();

            // Reset is enabled only while some stone is pending.
            UITool.SetButtonEnable(m_btnUseGemReset, 0 < AddExp(), true);
        }

        /// <summary>
        /// Runs after the view choice in UpdateUI, so its SetGemButton calls override the earlier
        /// one. It shows owned minus pending counts, fills the gauge with current plus pending exp,
        /// and switches the buttons: everything off at the cap, level-up on and gems off once full,
        /// the reverse otherwise.
        /// </summary>
        private void UpdateUIUseGem()
        {
            for (int i = 0; i < m_itemInfo.Length; i++)
            {
                m_itemInfo[i].SetData_Count(GetGemCount(i) - m_gemUseCount[i]);
            }

            int addExp = AddExp();
            if (addExp == 0)
            {
                m_lblAddExp.text = string.Empty;
            }
            else
            {
                // Adds a sign and thousands separators; 1500 becomes "+1,500".
                m_lblAddExp.text = addExp.ToString("+#,0");
            }

            UITool.SetValue(m_slidGuageAddExp, m_selectUnitExp + addExp, m_selectUnitMaxExp);

            if(m_selectUnitMaxExp.Equals(0f))
            {
                m_imgGuageMaxExp.enabled = false;
                UITool.SetButtonEnable(m_btnLevelUp, false, true);
                SetGemButton(false);
            }
            else if (m_selectUnitExp + addExp >= m_selectUnitMaxExp)
            {
                m_imgGuageMaxExp.enabled = true;
                UITool.SetButtonEnable(m_btnLevelUp, true, true);
                SetGemButton(false);
            }
            else
            {
                m_imgGuageMaxExp.enabled = false;
                UITool.SetButtonEnable(m_btnLevelUp, false, true);
                SetGemButton(true);
            }
        }

        /// <summary>
        /// A slot is enabled only when pEnable is true and the player owns at least one of that
        /// stone. Pending picks are not subtracted here; AddUseGem enforces that limit.
        /// </summary>
        private void SetGemButton(bool pEnable)
        {
            for (int i = 0; i < m_btnGetGem.Length; i++)
            {
                int haveGemCount = GetGemCount(i);
                UITool.SetButtonEnable(m_btnGetGem[i], pEnable && haveGemCount > 0, true);
            }
        }

        /// <summary>
        /// A pick is added only while exp is below the requirement and the slot's pending count is
        /// below the owned count. UpdateUI runs even when nothing was added.
        /// </summary>
        private void AddUseGem(int gemIndex)
        {
            if (m_selectUnitExp + AddExp() < m_selectUnitMaxExp)
            {
                if (GetGemCount(gemIndex) > m_gemUseCount[gemIndex])
                {
                    m_gemUseCount[gemIndex]++;
                }
            }

            UpdateUI();
        }

        /// <summary>
        /// Example: gem exps 10 and 50 with pending counts 3 and 1 give 30 + 50 = 80.
        /// </summary>
        private int AddExp()
        {
            int result = 0;
            for (int i = 0; i < m_gemUseCount.Length; i++)
            {
                result += (GetGemExp(i) * m_gemUseCount[i]);
            }
            return result;
        }

        /// <summary>
        /// Slots 0 to 3 map to ENCHANT_STONE_0 through ENCHANT_STONE_3; any other index yields 0.
        /// </summary>
        private int GetGemCount(int gemIndex)
        {
            switch(gemIndex)
            {
            case 0: return GlobalBase<UserDataManager>.Instance.users.GetItemCount( Global.EDEF_ITEM_TYPE.ENCHANT_STONE_0 );
            case 1: return GlobalBase<UserDataManager>.Instance.users.GetItemCount( Global.EDEF_ITEM_TYPE.ENCHANT_STONE_1 );
            case 2: return GlobalBase<UserDataManager>.Instance.users.GetItemCount( Global.EDEF_ITEM_TYPE.ENCHANT_STONE_2 );
            case 3: return GlobalBase<UserDataManager>.Instance.users.GetItemCount( Global.EDEF_ITEM_TYPE.ENCHANT_STONE_3 );
            }

            return 0;
        }

        /// <summary>
        /// Looks up the table constant built from the slot index on every call.
        /// </summary>
        private int GetGemExp(int gemIndex)
        {
            TableDefineConst tableDefine = TableManager.Instance.Get<TableDefineConst>();
            return tableDefine.GetValue( string.Format( "DEF_MINION_EXP_ENCHANT_STONE_{0}", gemIndex ) );
        }

        /// <summary>
        /// Hides the full-gauge sprite and waits a frame before showing the overlay and disabling
        /// the level-up button. The exp slider is held at full during the animation and restored
        /// afterwards.
        /// </summary>
        private IEnumerator EffectLevelup()
        {
            m_imgGuageMaxExp.enabled = false;

            yield return YieldInsturctionCache.WaitForEndOfFrame;


            m_effLevelup.SetActive(true);
            m_animLevelUp.gameObject.SetActive(false);
            m_levelupSkip = false;
            UITool.SetButtonEnable(m_btnLevelUp, false, true);


            int unitIndex = 0;
            if(onGetUnitIndex != null)
            {
                unitIndex = onGetUnitIndex();
            }

            TableUnit.Data unitData = tableUnit.GetData(unitIndex);


            float guageValue = m_slidExp.value;
            // With addLevel at 0, EffectPart_Levelup receives m_selectUnitLevel - 1 and
            // m_selectUnitLevel, a difference of 1, so the labels show a single level's gain.
            int addLevel = 0;

            m_slidExp.value = 1;


            // 스킵은 UI 전체를 감싸는 BG에서 직접 처리했음
            // 외부에서 클릭으로 처리할 경우 BG클릭으로 들어오기 직전 메세지가 버튼 위에 있어
            // 연타시 잘못된 조작이 일어나는 경우가 있음 

            yield return EffectPart_Levelup( unitData, m_selectUnitLevel + (addLevel - 1), m_selectUnitLevel + addLevel );

            m_slidExp.value = guageValue;
            m_effLevelup.SetActive(false);

            if(onRefresh != null)
            {
                onRefresh();
            }



        }

        /// <summary>
        /// Fills the status labels first, waits a frame, then shows the 3D effect and the NGUI
        /// animation, plays the unit's attack clip and a sound, and hides both after 1.5 seconds.
        /// Example: hp_increase 12 with a difference of 1 shows "+12".
        /// </summary>
        private IEnumerator EffectPart_Levelup(TableUnit.Data dataUnit, int level, int nextLevel)
        {
            m_lblLevelUpAddStatus[0].text = string.Format("{0} +{1}", GlobalFunction.GetString( 170044 ), (int)dataUnit.hp_increase         * (nextLevel - level));
            m_lblLevelUpAddStatus[1].text = string.Format("{0} +{1}", GlobalFunction.GetString( 170045 ), (int)dataUnit.ap_increase * (nextLevel - level));

            yield return YieldInsturctionCache.WaitForEndOfFrame;

            EffLevelUp.SetActive(true);
            m_animLevelUp.gameObject.SetActive(true);
            m_animLevelUp.PlayForward();
            JalroRio.UI3DCamera.Instance.SetAnimation(Global.UNIT_ANIMATION_CLIP.Attack, false, true, 0);

            SoundManager.PlaySFX( "Minion_LevelUp" );
            yield return YieldInsturctionCache.WaitForSeconds(1.5f);


            EffLevelUp.SetActive(false);
            m_animLevelUp.gameObject.SetActive(false);
        }



        public void OnClickGem(int index)
        {
            AddUseGem(index);
        }

        /// <summary>
        /// Shows the level-cap message at the cap; otherwise it reads the slot index as a rarity
        /// and shows that rarity's message.
        /// </summary>
        public void OnClickGemLock(int index)
        {
            int unitIndex = 0;
            if(onGetUnitIndex != null)
            {
                unitIndex = onGetUnitIndex();
            }
            UserDataManager.Users_Minion usersMinion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
            TableUnit.Data unitData = tableUnit.GetData(unitIndex);

            int messageCode = 0;
            if(usersMinion.Unit_Level >= unitData.unit_level_max)
            {
                messageCode = 10040149;
            }
            else
            {
                switch((DEF_UNIT_RARITY_TYPE)index)
                {
                case DEF_UNIT_RARITY_TYPE.NORMAL:   messageCode =   170327;    break;
                case DEF_UNIT_RARITY_TYPE.RARE:     messageCode =   170324;      break;
                case DEF_UNIT_RARITY_TYPE.HERO:     messageCode =   170325;      break;
                case DEF_UNIT_RARITY_TYPE.LEGEND:   messageCode =   170326;    break;
                }
            }

            UISystemMessage.ShowText(messageCode);
        }

        /// <summary>
        /// Refresh zeroes the pending counts, which also returns the owned counts on screen.
        /// </summary>
        public void OnClickReset()
        {
            Refresh();
        }

        /// <summary>
        /// Recomputes the lime cost from the current level and rarity; any nonzero result from the
        /// resource check stops the request.
        /// </summary>
        public void OnClickLevelUp()
        {
            int unitIndex = 0;
            if (onGetUnitIndex != null)
            {
                unitIndex = onGetUnitIndex();
            }

            UserDataManager.Users_Minion usersMinion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
            TableUnit.Data unitData = tableUnit.GetData(unitIndex);

            TableLevel.Data levelData = tableLevel.GetData( usersMinion.Unit_Level );
            int needGold = levelData.minion_need_gold[ (int)unitData.rarity ];

            int alert = GlobalFunction.CheckUserResource_GoldLime(0, needGold);


            if (alert == 0)
            {
                OnRequestLevelup();
            }
        }

        private void OnClickLevelUpSkip()
        {
            m_levelupSkip = true;
        }

        /// <summary>
        /// Sends the user id, token, unit index and one stone_N_cnt entry per slot, including zero
        /// counts.
        /// </summary>
        private void OnRequestLevelup()
        {
            int unitIndex = 0;
            if(onGetUnitIndex != null)
            {
			    unitIndex = onGetUnitIndex();
            }
            var body = new Dictionary<string, object>();
            body.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
            body.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
            body.Add("unit_idx", unitIndex);
            for(int i=0; i<m_gemUseCount.Length; ++i)
            {
                body.Add( string.Format("stone_{0}_cnt", i), m_gemUseCount[i] );
            }

            RequestHandler.Instance.Request("/minion/level/up", body, OnResponseLevelup);
        }

        /// <summary>
        /// On success it updates user data and the resource bars, then stops running coroutines so
        /// an earlier effect cannot overlap the new one.
        /// </summary>
        private void OnResponseLevelup(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
                UIUserResouce_Manager.instance.UpdateGold();
                UIUserResouce_Manager.instance.UpdateLime();
                UIUserResouce_Manager.instance.UpdateRuby();

				StopAllCoroutines();
                StartCoroutine(EffectLevelup());
                SingletonBase<GuideManager>.Instance.EndCheck();
            }
        }
    }
}
