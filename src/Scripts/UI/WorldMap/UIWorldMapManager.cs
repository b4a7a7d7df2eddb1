/*
 * Runs the world map screen. Init clones a hidden template into one PVE act slot per entry of the
 * actData asset and hooks the air-island slots to the same click handler. Activate opens every
 * slot, enables acts up to the user's current one, scrolls to it, and then starts a view change
 * for the battle type in args. Each view change runs as a coroutine: it blocks the back button,
 * closes sub-screens, pans and zooms the world, waits for the hide animation, and then enters the
 * stage scene, the PVP lobby or the daily dungeon. m_currentType and m_currentAct record only a
 * view that has fully arrived.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Global;
using JalroRio;

/// <summary>
/// world view
/// </summary>
public class UIWorldMapManager : UICommonBase
{
    GameObject m_world = null;
    UIScrollView m_dragContinent = null;
    UIScrollView m_dragAirIsland = null;
    UITexture m_imgWorld = null;

    UIWorldMap.UIWorldMap_ActSlot m_pveSlotBase = null;
    UIWorldMap.UIWorldMap_ActSlot[] m_pveSlots = null;
    UIWorldMap.UIWorldMap_ActSlot[] m_TheAirIslandSlots = null;

    /// <summary>
    /// Zoom and offset for ViewTarget: a continent act zooms ×3 and lands 50 units down; an
    /// air-island target zooms ×1.5 and lands at (80, -130).
    /// </summary>
    float m_viewScaleContinent = 3f;
    float m_viewScaleAirIsland = 1.5f;
    Vector3 m_movementContinent = new Vector3(0, -50, 0);
    Vector3 m_movementAirIsland = new Vector3(80, -130, 0);

    /// <summary>
    /// Set only when the ChangeState coroutine finishes. While it is not NONE, OnClick_ActSlot
    /// refuses every slot click.
    /// </summary>
    Global.EBATTLE_TYPE m_currentType = EBATTLE_TYPE.NONE;
    int m_currentAct;

    /// <summary>
    /// Created on first use as a child of m_world and used as a probe. Placing it at a target's
    /// world position gives that target's position in m_world's local space.
    /// </summary>
    Transform composeTrans
    {
        get
        {
            if (tmpObject == null)
            {
                tmpObject = NGUITools.AddChild(m_world);
                tmpObject.name = "WorldTrans";
            }
            return tmpObject.transform;
        }
    }

    GameObject tmpObject;

    protected override void Init()
    {
        if ( IsInit.Equals ( false ) )
        {
            base.Init ();

            Transform trans = transform;
            m_world = UITool.FindGameObject ( trans, "World" );
            m_dragContinent = UITool.FindComponent<UIScrollView> ( m_world, "Scroll_Continent" );
            m_dragContinent.constrainOnDrag = true;
            m_imgWorld = UITool.FindComponent<UITexture> ( m_dragContinent, "WorldMap" );
            // The PVE slot in the scene is only a template: it is hidden below and cloned once per
            // act.
            m_pveSlotBase = UITool.GetComponentInChildren<UIWorldMap.UIWorldMap_ActSlot> ( m_dragContinent, "PVE", true );

            m_dragAirIsland = UITool.FindComponent<UIScrollView> ( m_world, "Scroll_TheAirIsland" );
            m_dragAirIsland.constrainOnDrag = true;
            m_TheAirIslandSlots = UITool.GetComponentsInChildren<UIWorldMap.UIWorldMap_ActSlot> ( m_dragAirIsland, true );

            m_pveSlotBase.gameObject.SetActive(false);

            for ( int i=0 ; i < m_TheAirIslandSlots.Length ; i++ )
            {
                m_TheAirIslandSlots [ i ].Init ( OnClick_ActSlot );
            }

            var act = Resources.Load<Made_ActTable>("Table/actData");
            // The act count comes from the asset. Slot i gets act number i+1 because GetActData is
            // 1-based.
            m_pveSlots = new UIWorldMap.UIWorldMap_ActSlot[act.act_Data.Count];

            for ( int i=0 ; i < act.act_Data.Count ; i++ )
            {
                int idx = i + 1;
                Act_Set data = act.GetActData ( idx );

                // The array was just allocated, so this is true for every entry here. The "_00"
                // format turns act 3 into the suffix "_03".
                if ( m_pveSlots [ i ] == null )
                {
                    GameObject newObj = GameObject.Instantiate ( m_pveSlotBase.gameObject, m_pveSlotBase.transform.parent ) as GameObject;
                    
                    m_pveSlots [ i ] = newObj.GetComponent<UIWorldMap.UIWorldMap_ActSlot>();
                    m_pveSlots [ i ].gameObject.name += idx.ToString ( "_00" );
                    m_pveSlots [ i ].m_act = idx;
                }

                m_pveSlots [ i ].transform.localPosition = data.actPos;
                m_pveSlots [ i ].Init ( OnClick_ActSlot, data );

                m_pveSlots [ i ].gameObject.SetActive ( true );
            }
        }
    }

    internal override void Activate ( params object [ ] args )
    {
        // Stopping coroutines cancels a pending OnDeactivate, so a close in progress cannot finish
        // after the screen reopens.
        StopAllCoroutines ();
        this.Init ();

        // -1 matches no real act, so the first click on any slot is not treated as a repeat of the
        // current view.
        m_currentAct = -1;

        base.Activate ( args );
        
        CommonLayer.SetBackground ( UIBackgroundControl.EBackground_Type.NONE );
        CommonLayer.onClickBack = OnClickBack;

        // Slots are opened before SetPVE enables them by act and before ChangeState chooses the
        // view.
        for ( int i=0 ; i < m_pveSlots.Length ; i++ )
        {
            m_pveSlots [ i ].Open ( true );
        }

        for ( int i=0 ; i < m_TheAirIslandSlots.Length ; i++ )
        {
            m_TheAirIslandSlots [ i ].Open ( true );
        }
        
        this.SetPVE ();
        this.ChangeState ( args );
    }

    internal override void Deactivate ()
    {
        StopAllCoroutines ();
        // Deactivation waits in a coroutine, so the hide animation plays before the slots close
        // and the world transform resets.
        StartCoroutine ( this.OnDeactivate () );
    }

	public override void OnClickBack ()
	{
        // Back first goes to whichever sub-screen is active. Only when none is active does it
        // leave for the lobby, and the flag then blocks further back presses.
        if ( isDisableBackButton )
            return;

        if ( UIManager.Instance.Get<UIPVP_Lobby> ().IsActivate )
        {
            UIManager.Instance.Get<UIPVP_Lobby>().OnClickBack ();
        }
        else if ( UIManager.Instance.Get<UIDungeon_DailyManager> ().IsActivate )
        {
            UIManager.Instance.Get<UIDungeon_DailyManager>().OnClickBack ();
        }
        else
        {
            this.isDisableBackButton = true;
            GameMain.Instance.ChangeScene ( GameMain.SCENE.LOBBY );
        }
        
	}


    /// <summary>
    /// Returns the longer of this screen's animation and the active sub-screen's. For example, base
    /// 0.3 with a PVP lobby time of 0.5 gives 0.5, so coroutines waiting on it cover both.
    /// </summary>
    public override float GetAnimTime(bool isActive)
    {
        float waitTime = base.GetAnimTime ( isActive );

        switch ( m_currentType )
        {
            default:
                break;
            case EBATTLE_TYPE.PVP:
                waitTime = Mathf.Max ( waitTime, UIManager.Instance.Get<UIPVP_Lobby>().GetAnimTime(isActive) );
                break;

            case EBATTLE_TYPE.DUNGEON_DAILY:
                waitTime = Mathf.Max ( waitTime, UIManager.Instance.Get<UIDungeon_DailyManager>().GetAnimTime(isActive) );
                break;
               
        }

        return waitTime;
    }

    IEnumerator OnDeactivate()
    {
        this.PlayAnim(false, false);
        // Slots close and the world's position and scale reset only after the hide time has
        // passed; base.Deactivate runs last.
        yield return YieldInsturctionCache.WaitForSeconds(GetAnimTime(false));
        for (int i = 0; i < m_pveSlots.Length; i++)
        {
            m_pveSlots[i].Close(true);
        }


        for (int i = 0; i < m_TheAirIslandSlots.Length; i++)
        {
            m_TheAirIslandSlots[i].Close(true);
        }

        m_world.transform.localPosition = Vector3.zero;
        m_world.transform.localScale = Vector3.one;

        base.Deactivate();
    }

    #region WORLD
    void SetPVE()
    {
        // The user's stage index is clamped to the last stage, so a user past the final stage
        // still maps to an existing act. All slots up to and including that act are enabled: a
        // stage in act 3 enables acts 1 to 3.
        TableStage tg = TableManager.Instance.Get<TableStage>();
        int stageIdx = GlobalBase<UserDataManager>.Instance.users.Stage_IDX;
        if( stageIdx > tg.LastStageIdx )
            stageIdx = tg.LastStageIdx;

        int actIdx = tg.GetData(stageIdx).act_idx;
        for (int i = 0; i < m_pveSlots.Length; i++)
        {
            m_pveSlots[i].SetButtonEnable(m_pveSlots[i].m_act <= actIdx);
        }

        SetFocusTarget(actIdx);
    }

    /// <summary>
    /// The click is ignored when it repeats the current view, when a non-NONE view is already
    /// shown, or while a change is running (isDisableBackButton). NONE with act -1 acts as back.
    /// PVP does not change the view here; it only requests league info.
    /// </summary>
    void OnClick_ActSlot ( Global.EBATTLE_TYPE battleType, Transform pTarget, int act )
    {
        if ( m_currentType == battleType && m_currentAct == act )
            return;

        // 이미 다른 뷰에 있는 경우
        if ( m_currentType != EBATTLE_TYPE.NONE ) { return; }
        if ( this.isDisableBackButton ) { return; }

        switch ( battleType )
        {
            case EBATTLE_TYPE.NONE:
                if ( act.Equals ( -1 ) )
                {
                    OnClickBack ();
                }
                else
                {
                    StopAllCoroutines ();
                    StartCoroutine ( ChangeState ( battleType, pTarget, act ) );
                }
                break;
            case EBATTLE_TYPE.PVE:
                StopAllCoroutines ();
                StartCoroutine ( ChangeState ( battleType, pTarget, act ) );
                break;
            case EBATTLE_TYPE.PVP:
                GlobalBase<BattleManager>.Instance.RequestPVPLeagueInfo ();
                break;
            case EBATTLE_TYPE.DUNGEON_DAILY:
                StopAllCoroutines ();
                StartCoroutine ( ChangeState ( battleType, pTarget, act ) );
                break;
        }
    }

    /// <summary>
    /// args[0], when given, is read as the battle type; with no args the view returns to NONE. PVP
    /// without league data stops after the request.
    /// </summary>
    public void ChangeState ( params object[] args )
    {
        EBATTLE_TYPE battleType = EBATTLE_TYPE.NONE;
        Transform targetTrans = null;
        if ( args.Length > 0 )
        {
            battleType = ( EBATTLE_TYPE ) args [ 0 ];
        }

        if ( battleType == EBATTLE_TYPE.PVP )
        {
            if ( GlobalBase<UserDataManager>.Instance.users_league == null )
            {
                // 리그 정보 요청
                GlobalBase<BattleManager>.Instance.RequestPVPLeagueInfo ();
                return;
            }
        }

        switch ( battleType )
        {
            case EBATTLE_TYPE.NONE:
                UIUserResouce_Manager.instance.ChangeUI ( UIUserResouce_Manager.AddResourceType.HIDE, false );
                break;
            case EBATTLE_TYPE.PVE:
                break;
            // Types other than NONE and PVE target the first air-island slot whose m_battleType
            // matches. If none matches, targetTrans stays null and SetDragTarget leaves the view
            // as it is.
            default:
                for ( int i = 0; i < m_TheAirIslandSlots.Length; i++ )
                {
                    if ( m_TheAirIslandSlots [ i ].m_battleType == battleType )
                    {
                        targetTrans = m_TheAirIslandSlots [ i ].transform;
                        break;
                    }
                }
                break;
        }

        StopAllCoroutines ();
        StartCoroutine ( ChangeState ( battleType, targetTrans, 0 ) );
    }

    // 뷰 변경
    IEnumerator ChangeState ( EBATTLE_TYPE battleType, Transform pTarget, int act )
    {
        // The back button stays blocked for the whole change. The view is recorded only after
        // SetState, so clicks during the wait see the old m_currentType.
        this.isDisableBackButton = true;

        yield return YieldInsturctionCache.WaitForEndOfFrame;
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        // 일단 특정 상태가 아니면 모두 닫는다.
        PlayAnim ( false, false );

        // 상단바 UI 닫기.
        CommonLayer.ChangeLayerType ( UICommonLayer.Layer_Type.NONE, 0 );

        SetDragTarget ( battleType, pTarget );

        ClosePopups ();

        yield return YieldInsturctionCache.WaitForEndOfFrame;

        // 대기
        yield return YieldInsturctionCache.WaitForSeconds ( this.GetAnimTime ( false ) );
        

        // 실제 처리
        SetState ( battleType, act );

        m_currentType = battleType;
        m_currentAct = act;

        this.isDisableBackButton = false;
    }



    /// <summary>
    /// NONE turns dragging back on, tweens the world to scale 1 at the origin, sets the map colour
    /// to white with zero duration, and fades every island to alpha 1. PVE zooms to the target,
    /// locks dragging and fades all islands out. Island types fade out every island but the target,
    /// which fades to 1, and switch to the WORLD_MAP background. With a null target, PVE and island
    /// types change nothing.
    /// </summary>
    void SetDragTarget(Global.EBATTLE_TYPE battleType, Transform pTarget)
    {
        switch (battleType)
        {
            case EBATTLE_TYPE.NONE:
                m_dragContinent.enabled = true;
                m_dragAirIsland.enabled = true;
                this.ViewTarget ( null, Vector3.one, Vector3.zero, 0.3f );
                UITween.SetTweenColor ( m_imgWorld.gameObject, ( int ) UITweener.Method.Linear, m_imgWorld.color, Color.white, 0, 0, UITweener.Style.Once, null, null );

                this.CommonLayer.ChangeBackground ( UIBackgroundControl.EBackground_Type.NONE );

                for ( int i=0 ; i < m_TheAirIslandSlots.Length ; i++ )
                {
                    UIWidget panel = UITool.FindComponent<UIWidget> ( m_TheAirIslandSlots [ i ] );
                    UITween.SetTweenAlpha ( m_TheAirIslandSlots [ i ].gameObject, ( int ) UITweener.Method.EaseIn, panel.alpha, 1, 0.3f, 0, UITweener.Style.Once, null, null );
                }
                
                break;
            case EBATTLE_TYPE.PVE:
                if ( pTarget != null )
                {
                    this.ViewTarget ( pTarget, VVector3.GetVec3 ( m_viewScaleContinent, m_viewScaleContinent, m_viewScaleContinent ), m_movementContinent, 0.6f );
                    m_dragContinent.enabled = false;
                    m_dragAirIsland.enabled = false;

                    this.CommonLayer.ChangeBackground ( UIBackgroundControl.EBackground_Type.NONE );
                    
                    for ( int i=0 ; i < m_TheAirIslandSlots.Length ; i++ )
                    {
                        UIWidget panel = UITool.FindComponent<UIWidget> ( m_TheAirIslandSlots [ i ] );
                        UITween.SetTweenAlpha ( m_TheAirIslandSlots [ i ].gameObject, ( int ) UITweener.Method.EaseIn, panel.alpha, 0f, 0.3f, 0, UITweener.Style.Once, null, null );
                    }
                }
                break;

            case EBATTLE_TYPE.PVP:
            case EBATTLE_TYPE.RAID_CLAN:
            case EBATTLE_TYPE.RAID_TREASURE:
            case EBATTLE_TYPE.DUNGEON_DAILY:
                if ( pTarget != null )
                {
                    this.ViewTarget ( pTarget, VVector3.GetVec3 ( m_viewScaleAirIsland, m_viewScaleAirIsland, m_viewScaleAirIsland ), m_movementAirIsland, 0.3f );
                    m_dragContinent.enabled = false;
                    m_dragAirIsland.enabled = false;

                    this.CommonLayer.ChangeBackground ( UIBackgroundControl.EBackground_Type.WORLD_MAP );

                    for ( int i=0 ; i < m_TheAirIslandSlots.Length ; i++ )
                    {
                        if ( m_TheAirIslandSlots [ i ].transform != pTarget )
                        {
                            UIWidget panel = UITool.FindComponent<UIWidget> ( m_TheAirIslandSlots [ i ] );
                            UITween.SetTweenAlpha ( m_TheAirIslandSlots [ i ].gameObject, ( int ) UITweener.Method.EaseIn, panel.alpha, 0f, 0.3f, 0, UITweener.Style.Once, null, null );
                        }
                        else
                        {
                            UIWidget panel = UITool.FindComponent<UIWidget> ( m_TheAirIslandSlots [ i ] );
                            UITween.SetTweenAlpha ( m_TheAirIslandSlots [ i ].gameObject, ( int ) UITweener.Method.EaseIn, panel.alpha, 1f, 0.3f, 0, UITweener.Style.Once, null, null );
                        }
                    }
                }
                break;
        }
    }

    // 팝업이 열려 있는지 확인
    void ClosePopups()
    {
        // Each active sub-screen is closed on its own, so both are closed when both are open.
        if ( UIManager.Instance.Get<UIPVP_Lobby>().IsActivate )
        {
            UIManager.Instance.Get<UIPVP_Lobby>().Close<UIPVP_Lobby>();
        }
        if ( UIManager.Instance.Get<UIDungeon_DailyManager>().IsActivate )
        {
            UIManager.Instance.Get<UIDungeon_DailyManager>().Close<UIDungeon_DailyManager>();
        }
        
        
    }

    // 뷰 형태 변경
    void SetState ( EBATTLE_TYPE battleType, int act )
    {
        // Raid types have no case, so arriving at them only records the state.
        switch ( battleType )
        {
            case EBATTLE_TYPE.NONE:
                SoundManager.PlayBGM(SOUND_BGM.BGM_BATTLE_LOBBY);
                ChangeTitleLabel ( 10080001 );
                break;
            case EBATTLE_TYPE.PVE:
                GlobalBase<GameMain>.Instance.ChangeScene ( GameMain.SCENE.STAGE, act );
                break;
            case EBATTLE_TYPE.PVP:
                ChangeTitleLabel ( 170200 );
                UIManager.Instance.Activate<UIPVP_Lobby> ();
                break;
            case EBATTLE_TYPE.DUNGEON_DAILY:
                ChangeTitleLabel ( 10070003 );
                UIManager.Instance.Activate<UIDungeon_DailyManager>();
                break;
        }
    }

    public void ChangeTitleLabel(int index)
    {
        this.CommonLayer.ChangeLayerType ( UICommonLayer.Layer_Type.POPUP_LAYER, index );
    }
    #endregion

    #region WorldView

    /// <summary>
    /// composeTrans turns the target into a point p in m_world's local space, and the world moves
    /// to -p×scale + addPos. That puts the target at addPos in the parent. For example,
    /// p=(100,40,0), scale 3 and addPos (0,-50,0) give (-300,-170,0). With no target the world
    /// tweens to the origin. Only tweenScale.x scales the offset.
    /// </summary>
    void ViewTarget(Transform target, Vector3 tweenScale, Vector3 addPos, float duration = 0.3f, float delay = 0)
    {
        Vector3 compose = Vector3.zero;

        if (target != null)
        {
            composeTrans.position = target.position;

            compose = composeTrans.localPosition * -1;

            compose *= tweenScale.x;
            compose += addPos;
        }

        UITween.SetTweenPosition ( m_world, ( int ) UITweener.Method.EaseIn, m_world.transform.localPosition, compose, duration, delay, UITweener.Style.Once, null, null );
        UITween.SetTweenScale ( m_world, ( int ) UITweener.Method.EaseIn, m_world.transform.localScale, tweenScale, duration, delay, UITweener.Style.Once, null, null );
    }

    void SetFocusTarget(int actIndex)
    {
        Transform trans = null;
        Vector4 bounds = m_dragContinent.panel.finalClipRegion;
        {
            Bounds b = m_dragContinent.bounds;

            // The first slot with a matching act is used; if none matches, the code falls back to
            // the first slot.
            for (int i = 0; i < m_pveSlots.Length; i++)
            {
                if (m_pveSlots[i].m_act == actIndex)
                {
                    trans = m_pveSlots[i].transform;
                    break;
                }
            }
        }
        if ( trans == null ) { trans = m_pveSlots [ 0 ].transform; }

        // The slot position is measured from bounds.min and turned into 0..1 scroll-bar values.
        // For example, x 600 in a width of 1200 gives 0.5. The vertical value is flipped: y 600 in
        // a height of 800 gives 1 - 0.75 = 0.25. A value is set only if that axis can move and has
        // a bar.
        Vector3 localPosition = trans.localPosition;
        localPosition -= m_dragContinent.bounds.min;
        if (m_dragContinent.canMoveHorizontally)
        {
            float vx = localPosition.x / m_dragContinent.bounds.size.x;
            if (m_dragContinent.horizontalScrollBar != null)
            {
                m_dragContinent.horizontalScrollBar.value = vx;
            }
        }
        if (m_dragContinent.canMoveVertically)
        {
            float vy = 1.0f - localPosition.y / m_dragContinent.bounds.size.y;
            if (m_dragContinent.verticalScrollBar != null)
            {
                m_dragContinent.verticalScrollBar.value = vy;
            }
        }
    }

    #endregion
}
