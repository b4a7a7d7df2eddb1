/*
 * Ends a won battle: it plays victory or defeat poses, runs a closing sequence as a coroutine,
 * then hands off to the battle manager or the lobby. Open picks one of two coroutines by the
 * current scene. The defence-scene path waits briefly and requests a finish. The other path marks
 * every standing targetable building, plays a slow-motion beat, destroys those buildings one at a
 * time, and then ends according to the battle type stored by Initalize. Initalize must therefore
 * run before Open, since the closing switch reads Battletype.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BattleModule_GameOver_WIN : BattleModule_Base, IBattle_Module
{
    public BattleModule_GameOver_WIN()
    {
    }

    /// <summary>
    /// Stores the battle type that the closing switch in AfterDestroyTownhall reads.
    /// </summary>
    public void Initalize(BattleType btype)
    {
        Battletype = btype;
    }

    public void Open()
    {
        // Each coroutine runs synchronously up to its first yield inside StartCoroutine, so its
        // opening steps finish before the RemoveAll call that follows it.
        if (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
        {
            CommanderManager.instance.DefensivePlayer.AvatarMotion(Global.Unit_Animation_State.VICTORY);

            StartCoroutine(DefBattle_Result());
            CommanderManager.instance.RemoveAll();
        }
        else
        {
            CommanderManager.instance.OffensivePlayer.AvatarMotion(Global.Unit_Animation_State.VICTORY);
            CommanderManager.instance.DefensivePlayer.AvatarMotion(Global.Unit_Animation_State.DEFEAT);
            StartCoroutine(AfterDestroyTownhall());
            CommanderManager.instance.RemoveAll();
        }
    }


    IEnumerator DefBattle_Result()
    {
        UIBattleDefence_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
        UIBattleDefence_Manager.instance.eventTouchModule = null;
        JalroRio.GlobalBase<BattleManager>.Instance.remainTime = GetTimer.GetRemainTime;

        // The finish request is held back briefly so the victory motion started in Open can play.
        yield return YieldInsturctionCache.WaitForSeconds(0.4f);
        JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(true);
    }

    IEnumerator AfterDestroyTownhall()
    {      
        JalroRio.GlobalBase<BattleManager>.Instance.remainTime = GetTimer.GetRemainTime;
        
        // Collects indices into listBuilding, not the buildings themselves, so the buildings are
        // re-read from the list when they are destroyed later.
        List<int> listDontDestroyBuilding = new List<int>();
        List<ObjectBuilding> listBuilding = JalroRio.SingletonBase<ObjectManager>.Instance.GetObjectCollection.ListBuilding;
        {
            int buildingCnt = listBuilding.Count;

            for (int a = 0; a < buildingCnt; a++)
            {
                // Only targetable buildings that are not already destroyed are marked, so
                // buildings already in the destroy state are not destroyed a second time.
                if (listBuilding[a].IsTargetable() &&
                    listBuilding[a].State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY)
                {
                    listBuilding[a].SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY_TOWNHALL, false);
                    listDontDestroyBuilding.Add(a);
                }
            }

            yield return YieldInsturctionCache.WaitForEndOfFrame;

            // Slow-motion beat: the time scale grows by 1.8 times each frame, so it goes 0.1,
            // 0.18, 0.324, 0.583, 1.05 and the loop exits after four frames. It is then pinned to
            // exactly 1.
            Time.timeScale = 0.1f;
            yield return YieldInsturctionCache.WaitForSeconds(0.25f);
            while (Time.timeScale <= 1.0f)
            {
                Time.timeScale += Time.timeScale * 0.8f;
                yield return null;
            }
            yield return YieldInsturctionCache.WaitForSeconds(0.3f);
            Time.timeScale = 1f;

            // The delay stays 0.2 s for up to 20 buildings, because ceil(3^((n-20)/20)) is 1
            // there. It then drops in steps: 21 buildings gives ceil(1.056)=2 and 0.1 s, 40 gives
            // 3 and about 0.067 s, and 60 gives 9 and about 0.022 s.
            float delay = 0.2f / Mathf.Ceil(Mathf.Pow(3f, (listDontDestroyBuilding.Count - 20f) / 20f));

            if (listDontDestroyBuilding.Count > 0)
            {
                int[] rnd = JalroRio.SingletonBase<ObjectManager>.Instance.Shuffle(listDontDestroyBuilding.ToArray());

                // Walks the shuffled indices so buildings fall in random order with the delay
                // between each one. An index no longer in range of listBuilding is skipped by the
                // catch, and the wait still happens.
                for (int i = rnd.Length - 1; i >= 0; i--)
                {
                    int id = rnd[i];
                    try
                    {
                        if (listBuilding[id] != null)
                            listBuilding[id].SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY, false);
                    }
                    catch(System.ArgumentOutOfRangeException)
                    {
                    }
                    yield return YieldInsturctionCache.WaitForSeconds(delay);
                }
                listDontDestroyBuilding.Clear();
            }
        }

        // PVE, PVP, CLAN and REVENGE share one ending. Only PVP and REVENGE also log an over
        // record with the elapsed flow time, and CLAN unlocks touch on the clan UI instead of the
        // PVE/PVP UI.
        switch (Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:

                if (Battletype == BattleType.PVP || Battletype == BattleType.REVENGE)
                    CommanderManager.instance.recordManager.Add_Over(new RecordOver(GetTimer.GetFlowTime));
                
                if (Battletype == BattleType.CLAN)
                {
                    UIBattleClan_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
                    UIBattleClan_Manager.instance.eventTouchModule = null;
                }
                else
                {
                    UIBattlePVEP_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
                    UIBattlePVEP_Manager.instance.eventTouchModule = null;
                }
                CommanderManager.instance.RemoveAll();
                JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(true);

                break;
            // A replay does not request a finish. Instead it tears down the minion pool, bullets
            // and defence state, then returns to the lobby.
            case BattleType.RECORD:
                UIBattleRecordPlay2_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
                UIBattleRecordPlay2_Manager.instance.eventTouchModule = null;

                JalroRio.SingletonBase<UnitPool>.Instance.DestroyMinionPool();
                JalroRio.SingletonBase<BulletManager>.Instance.Unload();
                JalroRio.GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE_END;
                JalroRio.GlobalBase<DefenceManager>.Instance.Reset();
                CommanderManager.instance.RemoveAll();

                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                break;

            case BattleType.DAILY:

                UIBattleDaily_Manager.instance.eventTouchModule = null;
                CommanderManager.instance.RemoveAll();
                UIBattleDaily_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
                JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(true);
                break;

            case BattleType.DEFENCE:

                UIBattleDefence_Manager.instance.eventTouchModule = null;
                UIBattleDefence_Manager.instance._playingstate &= ~PlayingStateList.Pause_touchDisabled;
                CommanderManager.instance.RemoveAll();
                // DEFENCE is the only case here that passes false to RequestFinish.
                JalroRio.GlobalBase<BattleManager>.Instance.RequestFinish(false);
                break;
        }
    }

    /// <summary>
    /// The remaining interface members do nothing for this module.
    /// </summary>
    public void Reset()
    {

    }

    public void Closed()
    {

    }

    public void OnUpdate()
    {

    }

    public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {

    }

    public void OnRelease()
    {

    }

}
