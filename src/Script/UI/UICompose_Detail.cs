/*
 * Detail panel for one composition recipe. It shows up to five material unit slots, the lime price
 * and a 3D preview of the resulting unit, and enables the compose button only when every filled
 * slot passes the user's CheckCompose test. SetData stores the recipe and calls Refresh, which
 * restores the slot positions saved in Init and then fills the panel, or clears it when no recipe
 * is set. OnClickCompose passes the recipe's idx to onClickCompose after a resource check.
 * ShowComposeAnim runs one RunSlotEffect coroutine per slot and waits on the shared completeCnt
 * counter before the final shake and the result popup.
 */
using JalroRio;
using System.Collections;
using UIComponent;
using UnityEngine;
using Global;

namespace UIArmy
{
    public class UICompose_Detail : UIArmy_MainBase
    {
        /// <summary>
        /// 조합 시작시 호출
        /// </summary>
        public System.Action<int> onClickCompose;

        public UISprite m_cameraView;

        public UICard.UIItemInfo composePriceInfo;

        public Transform m_trComposeEnd;
        public Transform m_composeSlot;
        UIMinionSlot[] m_slotMinion;
        Vector3[] m_slotOrgPos;


        UIButton m_btnCompose;

        UISprite m_imgRunComposeBG;

        GameObject m_btnMinionInfo;

        Transform m_composeGroup;

        GameObject m_imgLineGroup;
        
        int[] m_minionIndex = new int[5];
        
        /// <summary>
        /// Set for the whole of ShowComposeAnim, and cleared at its end and by Close.
        /// </summary>
        public bool isRunCompose = false;

        /// <summary>
        /// Each RunSlotEffect increments it once its spirit reaches the target; ShowComposeAnim
        /// waits until it equals the slot count.
        /// </summary>
        int completeCnt = 0;

        protected override void Init()
        {
            if( !IsInit )
            {
                base.Init();

                // Includes inactive slots, because the animation hides slots and Refresh shows
                // them again. Refresh and Close address slots 0 to 4 directly, so the compose slot
                // needs at least five UIMinionSlot children.
                m_slotMinion = m_composeSlot.GetComponentsInChildren<UIMinionSlot>( true );
                m_btnCompose = this.transform.FindChild( "HideGroup/ComposeGroup/Buttons/btnCompose" ).GetComponent<UIButton>( );

                m_btnMinionInfo = this.transform.FindChild("HideGroup/ComposeGroup/btnMinionInfo").gameObject;

                m_composeGroup = this.transform.FindChild("HideGroup/ComposeGroup");

                m_imgLineGroup = this.transform.FindChild("HideGroup/imgLineGroup").gameObject;


                m_slotOrgPos = new Vector3[m_slotMinion.Length];
                for( int i = 0; i < m_slotMinion.Length; i++ )
                {
                    m_slotMinion[i].Init();

                    // The animation moves, scales and hides slots; these saved positions let
                    // Refresh put them back.
                    m_slotOrgPos[i] = m_slotMinion[i].transform.localPosition;

                    UIButton btn = m_slotMinion[i].GetComponent<UIButton>();
                    if (btn != null)
                    {
                        // Replaces any existing click handlers with OnClickMaterialMinionInfo,
                        // with this slot's index bound as its parameter.
                        btn.onClick.Clear();
                        EventDelegate d = new EventDelegate(this, "OnClickMaterialMinionInfo");
                        d.parameters[0] = new EventDelegate.Parameter(i);
                        EventDelegate.Add(btn.onClick, d);
                    }
                }
                if( m_btnCompose != null )
                {
                    EventDelegate d = new EventDelegate( this, "OnClickCompose" );
                    EventDelegate.Add( m_btnCompose.onClick, d );
                }

            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            Refresh();
        }

        TableUnitCompose.Data unitComposeData;

        TableUnit m_tableUnit;
        /// <summary>
        /// Fetches the unit table from TableManager on first use and reuses it afterwards.
        /// </summary>
        TableUnit tableUnit
        {
            get
            {
                if( m_tableUnit == null )
                    m_tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
                return m_tableUnit;
            }
        }

        public void SetData( TableUnitCompose.Data unitComposeData )
        {
            this.unitComposeData = unitComposeData;
            Refresh();
        }

        public override void Refresh()
        {
            // Undoes whatever the last animation did to the slots before filling them.
            for( int i = 0; i < m_slotMinion.Length; i++ )
            {
                m_slotMinion[i].transform.localPosition = m_slotOrgPos[i];
                m_slotMinion[i].transform.localScale = Vector3.one;
                m_slotMinion[i].gameObject.SetActive(true);
            }

            // With no recipe, the slots and price are cleared, the compose button is disabled and
            // the info button and line group are hidden.
            if( unitComposeData == null )
            {
                for( int i = 0; i < 5; i++ )
                {
                    m_slotMinion[i].SetDefault( );
                }

                composePriceInfo.SetDefault();

                m_btnCompose.isEnabled = false;

                m_btnMinionInfo.SetActive(false);

                m_imgLineGroup.SetActive(false);

            }
            else
            {
                // Stays true only if every slot with a positive unit index passes CheckCompose;
                // empty slots never block. Example: unit_idx [12, 7, 0, 0, 0] with 12 passing and
                // 7 failing disables the button.
                bool isCompose = true;

                TableUnit.Data unitData = tableUnit.GetData( unitComposeData.compose_unit_idx );

                for( int i = 0; i < 5; i++ )
                {
                    if( unitComposeData.unit_idx[i] <= 0 )
                    {
                        m_slotMinion[i].SetDefault( );
                    }
                    else
                    {
                        m_slotMinion[i].SetDataAndCount( unitComposeData.unit_idx[i], unitComposeData.unit_cnt[i] );
                        bool compose = GlobalBase<UserDataManager>.Instance.CheckCompose( unitComposeData, i );
                        m_slotMinion[i].SetTweenWidgetValue( compose );
                        if( !compose )
                            isCompose = false;
                    }
                }

                composePriceInfo.SetData_Price( EDEF_ITEM_TYPE.LIME, unitComposeData.need_lime, true );

                m_btnCompose.isEnabled = isCompose;

                // Points the 3D camera at m_cameraView and loads the resulting unit's prefab for
                // preview.
                SingletonBase<UI3DCamera>.Instance.TargetUI( m_cameraView, new Rect( 0, 0, 0, 0 ), true );
                SingletonBase<UI3DCamera>.Instance.ViewPrefab( unitComposeData.compose_unit_idx );

                m_btnMinionInfo.SetActive(true);
                
                m_imgLineGroup.SetActive(true);
            }
        }

        /// <summary>
        /// Performs Length swaps, each between two positions drawn independently from 0 to Length -
        /// 1; when both draws match, that step changes nothing. The result is always a permutation
        /// of the input.
        /// </summary>
        public void ShuffleArray<T>( T[] array )
        {
            for( int i = 0; i < array.Length; i++ )
            {
                int rndIndex = Random.Range( 0, array.Length );
                int compareIndex = Random.Range( 0, array.Length );

                T tmp = array[rndIndex];
                array[rndIndex] = array[compareIndex];
                array[compareIndex] = tmp;
            }
        }

        public IEnumerator ShowComposeAnim()
        {
            isRunCompose = true;

            // Hides the resource bar during the animation; BackUI at the end brings it back.
            UIUserResouce_Manager.instance.ChangeUI( UIUserResouce_Manager.AddResourceType.HIDE, false );

            Vector3 targetOrgPos = m_trComposeEnd.localPosition;

            // New int arrays start at zero and are not changed here, so upPos equals each slot's
            // current local position.
            int[] addX = new int[5];
            int[] addY = new int[5];

            // The shuffled value becomes each slot's idx in RunSlotEffect and delays its spirit by
            // 0.3 × idx seconds, so spirits arrive in random order 0.3 s apart. Example: [3, 0, 4,
            // 1, 2] makes slot 0 wait an extra 0.9 s.
            int[] suffle = new int[] { 0, 1, 2, 3, 4 };
            ShuffleArray( suffle );

            completeCnt = 0;

            for( int i = 0; i < m_slotMinion.Length; i++ )
            {
                Vector3 upPos = m_slotMinion[i].transform.localPosition;
                upPos.x = upPos.x + addX[i];
                upPos.y = upPos.y + addY[i];

                // endPos is the target's world position, because RunSlotEffect moves the spirit
                // with LeanTween.move, which works in world space.
                StartCoroutine( RunSlotEffect( suffle[i], m_slotMinion[i], m_slotOrgPos[i], upPos, m_trComposeEnd.position ) );
            }

            // Checks once per frame until every slot coroutine has counted itself.
            while( completeCnt < m_slotMinion.Length )
            {
                yield return YieldInsturctionCache.WaitForEndOfFrame;
            }

            yield return YieldInsturctionCache.WaitForSeconds( 0.1f );

            float shakeAmt = 7f;
            LeanTween.value( m_trComposeEnd.gameObject, (val) =>
            {
                Vector3 rndPos = targetOrgPos + UnityEngine.Random.insideUnitSphere * shakeAmt;
                m_trComposeEnd.localPosition = rndPos;

            }, shakeAmt, 0f, 0.8f ).setEase( LeanTweenType.easeShake );


            yield return YieldInsturctionCache.WaitForSeconds( 0.8f );

            if( unitComposeData != null )
            {
                // Refresh is passed to the result popup as its callback.
                DeckManager.ShowPopupMinion( unitComposeData.compose_unit_idx, Refresh );
                SoundManager.PlaySFX( "UI_Compose_End" );
            }

            m_trComposeEnd.localPosition = targetOrgPos;

            isRunCompose = false;

            UIUserResouce_Manager.instance.BackUI();

            yield return null;
        }

        /// <summary>
        /// Timeline per slot: shake from 0 s, rise and scale to 1.2 at 0.8 s, absorb effect at 1.1
        /// s, slot hidden and spirit spawned at 1.5 s, destroy effect at 1.9 s, absorb removed at
        /// 2.4 s. The spirit then flies after 0.3 × idx seconds and is counted 0.3 s later, so idx
        /// 4 counts at 3.9 s.
        /// </summary>
        IEnumerator RunSlotEffect( int idx, UIMinionSlot slot, Vector3 orgPos, Vector3 upPos, Vector3 endPos )
        {
            float shakeAmt = 6f;

            // Captured before any shake, as the centre for this slot's end shake.
            Vector3 targetEndLocalPos = m_trComposeEnd.localPosition;

            LeanTween.value( slot.gameObject, ( val ) =>
            {
                Vector3 rndPos = orgPos + UnityEngine.Random.insideUnitSphere * shakeAmt;
                slot.transform.localPosition = rndPos;

            }, shakeAmt, 0f, 1f ).setEase( LeanTweenType.easeShake );

            // Waits 0.8 s while the shake tween lasts 1 s, so the rise starts before the shake has
            // fully faded.
            yield return YieldInsturctionCache.WaitForSeconds( 0.8f );


            LeanTween.moveLocal( slot.gameObject, upPos, 0.3f ).setEase( LeanTweenType.easeInQuint );
            LeanTween.scale( slot.gameObject, Vector3.one * 1.2f, 0.3f ).setEase( LeanTweenType.easeInQuint );

            yield return YieldInsturctionCache.WaitForSeconds( 0.3f );

            SoundManager.PlaySFX( "UI_Compose_Start", false, 0f, 0.5f );

            // Read after the rise, so all three effects appear at the raised spot.
            Vector3 slotWorldPos = slot.transform.position;
            
            GameObject effAbsorb = ResourceLoader.GetInstance( ResourceLoader.DATA.EFFECT, "FX_UI_CP_absorb" );
            if( effAbsorb != null )
            {
                // Effects are parented to the compose group but positioned in world space.
                effAbsorb.transform.parent = m_composeGroup;
                effAbsorb.transform.position = slotWorldPos;
            }

            yield return YieldInsturctionCache.WaitForSeconds( 0.4f );

            slot.gameObject.SetActive( false );

            GameObject effSpirit = ResourceLoader.GetInstance( ResourceLoader.DATA.EFFECT, "FX_UI_CP_spirit" );
            if( effSpirit != null )
            {
                effSpirit.transform.parent = m_composeGroup;
                effSpirit.transform.position = slotWorldPos;
            }

            yield return YieldInsturctionCache.WaitForSeconds( 0.4f );

            GameObject effDestroy = ResourceLoader.GetInstance( ResourceLoader.DATA.EFFECT, "FX_UI_CP_destroy" );
            if( effDestroy != null )
            {
                effDestroy.transform.parent = m_composeGroup;
                effDestroy.transform.position = slotWorldPos;
            }

            yield return YieldInsturctionCache.WaitForSeconds( 0.5f );

            Destroy( effAbsorb );


            // Staggers the flights by the shuffled index from ShowComposeAnim.
            yield return YieldInsturctionCache.WaitForSeconds( 0.3f * idx );
            
            LeanTween.move( effSpirit, endPos, 0.3f ).setEase( LeanTweenType.easeInBack );

            yield return YieldInsturctionCache.WaitForSeconds(0.3f);

            SoundManager.PlaySFX( "UI_Compose_Middle" );

            shakeAmt = 12f;
            LeanTween.value( m_trComposeEnd.gameObject, ( val ) =>
            {
                Vector3 rndPos = targetEndLocalPos + UnityEngine.Random.insideUnitSphere * shakeAmt;
                m_trComposeEnd.localPosition = rndPos;

            }, shakeAmt, 0f, 0.2f ).setEase( LeanTweenType.easeShake );


            // Counted right after the end shake starts, before the 0.5 s cleanup, so
            // ShowComposeAnim can carry on while this slot's last effects still exist.
            completeCnt++;

            yield return YieldInsturctionCache.WaitForSeconds( 0.5f );

            Destroy( effDestroy );

            Destroy( effSpirit );

        }


        public void OnClickMinionInfo()
        {
            if( unitComposeData != null )
            {
                DeckManager.ShowPopupMinion( unitComposeData.compose_unit_idx, Refresh );
            }
        }

        /// <summary>
        /// Shows the material unit in the clicked slot; slots with no unit do nothing.
        /// </summary>
        public void OnClickMaterialMinionInfo(int slotIdx)
        {
            if (unitComposeData != null && unitComposeData.unit_idx[slotIdx] > 0)
            {
                DeckManager.ShowPopupMinion(unitComposeData.unit_idx[slotIdx], Refresh);
            }
        }

        public void OnClickCompose()
        {
            if (unitComposeData == null)
            {
                return;
            }

            int composeGold = unitComposeData.need_lime;

            // onClickCompose is called only when the check returns 0.
            int err = GlobalFunction.CheckUserResource_GoldLime(0, composeGold, false);

            if (err == 0)
            {
                if (onClickCompose != null)
                    onClickCompose(unitComposeData.idx);
            }
        }

        /// <summary>
        /// Disables the 3D camera only when this panel has a camera view and is active. Then it
        /// closes, clears the slots, forgets the recipe and resets the animation flag.
        /// </summary>
        public override void Close( bool waitAnim = true )
        {
            if( m_cameraView != null && IsActive )
                SingletonBase<UI3DCamera>.Instance.SetEnable(false);

            base.Close( waitAnim );

            for( int i = 0; i < 5; i++ )
            {
                m_slotMinion[i].SetDefault();
            }

            unitComposeData = null;

            isRunCompose = false;
        }

        public override void OnClickBack()
        {
            base.OnClickBack();
            Close( true );
        }

    }
}
