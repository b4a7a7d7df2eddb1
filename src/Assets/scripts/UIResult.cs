/*
 * Runs the post-battle result screen as a queue of steps. Activate resets the time scale and the
 * queue, has UIResult_Model fill the display from the battle arguments, and then has
 * first_EventConfirm enqueue the step sequence for the battle mode and result. While no step is
 * running, Update calls Event_Update each frame; it peeks at the head event, starts the matching
 * UIResult_UI coroutine and sets isProcessing. The head stays queued until remove_Event stops the
 * coroutine, dequeues the event and clears isProcessing, so the next frame starts the following
 * step. UIResult_Model reaches the manager through the static instance.
 */
using JalroRio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UIResult_Manager : UIBase
{
    /// <summary>
    /// Set in Awake and OnEnable and cleared in OnDisable, so it is null whenever the screen is
    /// disabled; UIResult_Model reads it without a null check.
    /// </summary>
    public static UIResult_Manager instance;

    /// <summary>
    /// Delay in seconds passed to UIResult_UI.Common_WaitNext for every WAITNEXT step.
    /// </summary>
    public const float kWaitTime = 0.5f;

    public enum BattleMode
    {
        PVP,
        PVE,
        REVENGE,
        RAID_RANKING,
        CVC,
        DAILY,
        REPLAY,
        DEFENCE,
    }

    /// <summary>
    /// first_EventConfirm treats any value other than WIN, including RESULT, as a loss. PlaySound's
    /// default branch plays the win effect for any value other than LOSE.
    /// </summary>
    public enum BattleResult
    {
        WIN,
        LOSE,
        RESULT,
    }

    /// <summary>
    /// Event_Update maps each value to the UIResult_UI coroutine it starts. In most modes the
    /// WIN_SELECT and LOSE_SELECT pair shares one coroutine.
    /// </summary>
    public enum Reward_Event
    {
        PVE_WIN_OPEN,
        PVE_WIN_BOXOPEN,
        PVE_WIN_SELECT,

        PVE_LOSE_OPEN,
        PVE_LOSE_SELECT,

        PVE_WAITNEXT,

        PVP_WIN_OPEN,
        PVP_WIN_BOXOPEN,
        PVP_WIN_SELECT,

        PVP_LOSE_OPEN,
        PVP_LOSE_SELECT,

        PVP_WAITNEXT,


        REVENGE_WIN_OPEN,
        REVENGE_WIN_SELECT,

        REVENGE_LOSE_OPEN,
        REVENGE_LOSE_SELECT,

        RAID_RANKING_OPEN,
        RAID_SELECT,
        CVC_WIN_OPEN,
        CVC_WIN_SELECT,

        CVC_LOSE_OPEN,
        CVC_LOSE_SELECT,

        CVC_WAITNEXT,

        DAILY_WIN_OPEN,
        DAILY_WIN_BOXOPEN,
        DAILY_WIN_SELECT,

        DAILY_LOSE_OPEN,
        DAILY_LOSE_SELECT,

        DAILY_WAITNEXT,

        DEFENCE_WIN_OPEN,
        DEFENCE_WIN_SELECT,

        DEFENCE_LOSE_OPEN,
        DEFENCE_LOSE_SELECT,
    }

    /// <summary>
    /// A queued unit of work. Default struct equality compares eventType, component and args, the
    /// last two by reference, so add_Event treats two events with the same type and null extras as
    /// duplicates.
    /// </summary>
    public struct EVENT_DATA
    {
        public Reward_Event eventType;
        public Component component;
        public object[] args;
        public EVENT_DATA(Reward_Event etype, Component comp = null, object[] args = null)
        {
            this.eventType = etype;
            this.component = comp;
            this.args = args;
        }
    }

    /// <summary>
    /// When nothing is assigned, the getter logs an error and still returns null, so callers must
    /// handle null.
    /// </summary>
    IReward_Mode _currentmode;
    public IReward_Mode CurrentMode
    {
        get
        {
            if (_currentmode == null)
            {
                Debug.LogError("Current is Null");
            }
            return _currentmode;
        }
        private set { _currentmode = value; }
    }

    /// <summary>
    /// Found lazily on the same GameObject and cached after the first lookup.
    /// </summary>
    UIResult_Model _model;
    public UIResult_Model Model
    {
        get
        {
            if (_model == null)
            {
                _model = transform.GetComponent<UIResult_Model>();
            }
            return _model;
        }
        private set { _model = value; }
    }

    /// <summary>
    /// Found lazily on the child named "common UI" and cached; if that child is missing, FindChild
    /// returns null and the GetComponent call throws.
    /// </summary>
    UIResult_UI _ui;
    public UIResult_UI UI
    {
        get
        {
            if (_ui == null)
            {
                _ui = transform.FindChild("common UI").GetComponent<UIResult_UI>();
            }
            return _ui;
        }
        private set { _ui = value; }
    }

    public BattleMode battleMode;
    public BattleResult battleResult;

    Reward_Event thisMode;

    /// <summary>
    /// True while a step owns the screen. Update advances the queue only while this is false, and
    /// only remove_Event or Activate sets it back to false.
    /// </summary>
    public bool isProcessing;

    /// <summary>
    /// Holds pending steps in the order first_EventConfirm added them. The 3 is only the initial
    /// capacity; the queue grows as needed.
    /// </summary>
    Queue<EVENT_DATA> Event_Queue = new Queue<EVENT_DATA>(3);

	private void Awake()
	{
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// The order matters. The queue and flag are reset before Model.Init sets battleMode,
    /// battleResult and the treasure-box contents. first_EventConfirm runs last because it reads
    /// those values to choose the sequence. Time.timeScale is put back to normal before any step
    /// starts.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        Time.timeScale = 1f;
        isProcessing = false;
        Event_Queue.Clear();
        base.Activate(args);
        
        Model.Init(args);
		JalroRio.GlobalBase<BattleManager>.Instance.IsTownHallDestroy = false;
        CommanderManager.instance.RemoveAll();
        GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE_END;
        GlobalBase<DefenceManager>.Instance.Reset();
        first_EventConfirm();
    }

    /// <summary>
    /// The PatchManager dictionaries are released before Resources.UnloadUnusedAssets, because that
    /// call can only free assets that nothing still references. playidx is reset to -1 after the
    /// base teardown.
    /// </summary>
    internal override void Deactivate()
    {
        GlobalBaseDontDestroy<PatchManager>.Instance.OnRelease_BldgDic();
        GlobalBaseDontDestroy<PatchManager>.Instance.OnRelease_UIBullettDic();
        GlobalBaseDontDestroy<PatchManager>.Instance.OnRelease_UnitDic();
        GlobalBaseDontDestroy<PatchManager>.Instance.OnRelease_UIEffectDic();

        Resources.UnloadUnusedAssets();

        base.Deactivate();

		JalroRio.GlobalBase<BattleManager>.Instance.playidx = -1;

    }

    public void set_PreviousScene(bool isPVP)
    {
    }

    Coroutine processing_Step;
    /// <summary>
    /// Polls the queue every frame. While isProcessing is true nothing happens, so two steps never
    /// run at once.
    /// </summary>
    void Update()
    {
        if (!isProcessing)
        {
            Event_Update();
        }
    }

    /// <summary>
    /// Stops whatever is playing and then picks a sound by mode. CVC and DAILY play a BGM track;
    /// every other mode plays a one-shot effect, with any result but LOSE counting as a win.
    /// </summary>
    public void PlaySound()
    {
        SoundManager.Stop();
        switch (battleMode)
        {
            case BattleMode.CVC:
                if (battleResult == BattleResult.LOSE)
                {
                    SoundManager.PlayBGM(Global.SOUND_BGM.BGM_CVC_RESULT_LOSE_PLAYER);
                }
                else
                {
                    SoundManager.PlayBGM(Global.SOUND_BGM.BGM_CVC_RESULT_LOSE_PLAYER);
                }
                break;
            case BattleMode.DAILY:
                if (battleResult == BattleResult.LOSE)
                {
                    SoundManager.PlayBGM(Global.SOUND_BGM.BGM_dungeon_daily_fail);
                }
                else
                {
                    SoundManager.PlayBGM(Global.SOUND_BGM.BGM_dungeon_daily_victory);
                }
                break;
            default:
                switch (battleResult)
                {
                    case BattleResult.LOSE:
                        SoundManager.PlaySFX("FX_Battle_Lose");
                        break;
                    default:
                        SoundManager.PlaySFX("FX_Battle_Win");
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// The flag is set before the queue is checked, so with an empty queue it stays true and
    /// polling pauses until remove_Event or Activate clears it. The head is only peeked at, not
    /// removed. The started coroutine is stored in processing_Step so remove_Event can stop it.
    /// </summary>
    void Event_Update()
    {
        isProcessing = true;
        if (Event_Queue.Count > 0)
        {
            EVENT_DATA eData = Event_Queue.Peek();
            switch (eData.eventType)
            {
                case Reward_Event.PVE_WIN_OPEN:
                    processing_Step = StartCoroutine(UI.PVE_Win_Open());
                    break;

                case Reward_Event.PVE_WIN_BOXOPEN:
                    // A box step with zero boxes is skipped at once: remove_Event dequeues it and
                    // clears isProcessing, and the next frame moves on.
                    if(UI.tresurebox.getAddBox == 0)
                    {
                        remove_Event();
                    }
                    else
                    {
                        processing_Step = StartCoroutine(UI.PVE_Tresure_BoxOpen());
                    }

                break;
                case Reward_Event.PVE_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.PVE_Lose_Open());
                    break;
                case Reward_Event.PVE_WAITNEXT:
                    processing_Step = StartCoroutine(UI.Common_WaitNext(kWaitTime));
                    break;
                case Reward_Event.PVE_WIN_SELECT:
                case Reward_Event.PVE_LOSE_SELECT:
                    processing_Step = StartCoroutine(UI.PVE_Select_Open());
                    break;
                /*---------------------------*/

                case Reward_Event.PVP_WIN_OPEN:
                    processing_Step = StartCoroutine(UI.PVP_WIN_Open());
                    break;
                case Reward_Event.PVP_WIN_BOXOPEN:
                    if (UI.tresurebox.getAddBox == 0)
                    {
                        remove_Event();
                    }
                    else
                    {
                        processing_Step = StartCoroutine(UI.PVP_Tresure_BoxOpen());
                    }
                    break;
                case Reward_Event.PVP_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.PVP_Lose_Open());
                    break;
                case Reward_Event.PVP_WAITNEXT:
                    processing_Step = StartCoroutine(UI.Common_WaitNext(kWaitTime));
                    break;
                case Reward_Event.PVP_WIN_SELECT:
                case Reward_Event.PVP_LOSE_SELECT:
                    processing_Step = StartCoroutine(UI.PVP_Select_Open());
                    break;
                /*---------------------------*/
                case Reward_Event.REVENGE_WIN_OPEN:
                    // The REVENGE open events reuse the PVE win and PVP lose coroutines.
                    processing_Step = StartCoroutine(UI.PVE_Win_Open());
                    break;
                case Reward_Event.REVENGE_WIN_SELECT:
                    break;
                case Reward_Event.REVENGE_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.PVP_Lose_Open());
                    break;
                case Reward_Event.REVENGE_LOSE_SELECT:
                    break;
                /*---------------------------*/
                //====================================
                //CVC
                case Reward_Event.CVC_WIN_OPEN:
                    processing_Step = StartCoroutine(UI.ClanWar_Win_Open());
                    break;
                case Reward_Event.CVC_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.ClanWar_Lose_Open());
                    break;
                case Reward_Event.CVC_WAITNEXT:
                    processing_Step = StartCoroutine(UI.Common_WaitNext(kWaitTime));
                    break;
                case Reward_Event.CVC_WIN_SELECT:
                case Reward_Event.CVC_LOSE_SELECT:
                    processing_Step = StartCoroutine(UI.ClanWar_Select_Open());
                    break;
                //====================================
                //데일리전투
                case Reward_Event.DAILY_WIN_OPEN:
                    processing_Step = StartCoroutine(UI.Daily_Win_Open());
                    break;
                case Reward_Event.DAILY_WIN_BOXOPEN:
                    if (UI.tresurebox.getAddBox == 0)
                    {
                        remove_Event();
                    }
                    else
                    {
                        processing_Step = StartCoroutine(UI.Daily_Tresure_BoxOpen());
                    }
                    break;
                case Reward_Event.DAILY_WAITNEXT:
                    processing_Step = StartCoroutine(UI.Common_WaitNext(kWaitTime));
                    break;
                case Reward_Event.DAILY_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.Daily_Lose_Open());
                    break;
                case Reward_Event.DAILY_WIN_SELECT:
                case Reward_Event.DAILY_LOSE_SELECT:
                    processing_Step = StartCoroutine(UI.Daily_Select_Open());
                    break;
                //====================================
                case Reward_Event.DEFENCE_WIN_OPEN:
                    processing_Step = StartCoroutine(UI.Defence_Win_Open());
                    break;
                case Reward_Event.DEFENCE_LOSE_OPEN:
                    processing_Step = StartCoroutine(UI.Defence_Lose_Open());
                    break;
                case Reward_Event.DEFENCE_WIN_SELECT:
                case Reward_Event.DEFENCE_LOSE_SELECT:
                    processing_Step =  StartCoroutine(UI.Defence_Select_Open());
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the step sequence once per activation from battleMode and battleResult. Example: a
    /// PVP win with getAddBox 2 enqueues PVP_WIN_OPEN, PVP_WIN_BOXOPEN, PVP_WAITNEXT,
    /// PVP_WIN_SELECT; with 0 boxes the BOXOPEN step is left out. A PVE or DAILY loss gets no
    /// WAITNEXT step.
    /// </summary>
    void first_EventConfirm()
    {
        if (battleMode == BattleMode.PVP)
        {
            if (battleResult == BattleResult.WIN)
            {
                add_Event(new EVENT_DATA(Reward_Event.PVP_WIN_OPEN));
                if (UI.tresurebox.getAddBox > 0)
                {
                    add_Event(new EVENT_DATA(Reward_Event.PVP_WIN_BOXOPEN));
                }
                add_Event(new EVENT_DATA(Reward_Event.PVP_WAITNEXT));
                add_Event(new EVENT_DATA(Reward_Event.PVP_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.PVP_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.PVP_WAITNEXT));
                add_Event(new EVENT_DATA(Reward_Event.PVP_LOSE_SELECT));
            }
        }
        else if (battleMode == BattleMode.PVE)
        {
            if (battleResult == BattleResult.WIN)//battle Result is true : client_win
            {
                add_Event(new EVENT_DATA(Reward_Event.PVE_WIN_OPEN));
                if (UI.tresurebox.getAddBox > 0)
                {
                    add_Event(new EVENT_DATA(Reward_Event.PVE_WIN_BOXOPEN));
                }
                add_Event(new EVENT_DATA(Reward_Event.PVE_WAITNEXT));
                add_Event(new EVENT_DATA(Reward_Event.PVE_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.PVE_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.PVE_LOSE_SELECT));
            }
        }
        else if (battleMode == BattleMode.REVENGE)
        {
            // REVENGE enqueues the PVP events, so its steps go through the PVP cases of
            // Event_Update, with no box or wait step.
            if (battleResult == BattleResult.WIN)//battle Result is true : client_win
            {
                add_Event(new EVENT_DATA(Reward_Event.PVP_WIN_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.PVP_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.PVP_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.PVP_LOSE_SELECT));
            }
        }
        else if(battleMode == BattleMode.RAID_RANKING)
        {
            add_Event(new EVENT_DATA(Reward_Event.RAID_RANKING_OPEN));
            add_Event(new EVENT_DATA(Reward_Event.RAID_SELECT));
        }
        else if (battleMode == BattleMode.CVC)
        {
            if (battleResult == BattleResult.WIN)
            {
                add_Event(new EVENT_DATA(Reward_Event.CVC_WIN_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.CVC_WAITNEXT));
                add_Event(new EVENT_DATA(Reward_Event.CVC_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.CVC_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.CVC_LOSE_SELECT));
            }
        }
        else if(battleMode == BattleMode.DAILY)
        {
            if (battleResult == BattleResult.WIN)//battle Result is true : client_win
            {
                add_Event(new EVENT_DATA(Reward_Event.DAILY_WIN_OPEN));
                if (UI.tresurebox.getAddBox > 0)
                {
                    add_Event(new EVENT_DATA(Reward_Event.DAILY_WIN_BOXOPEN));
                }
                add_Event(new EVENT_DATA(Reward_Event.DAILY_WAITNEXT));
                add_Event(new EVENT_DATA(Reward_Event.DAILY_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.DAILY_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.DAILY_LOSE_SELECT));
            }
        }
        else if (battleMode == BattleMode.DEFENCE)
        {
            if (battleResult == BattleResult.WIN)
            {
                add_Event(new EVENT_DATA(Reward_Event.DEFENCE_WIN_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.DEFENCE_WIN_SELECT));
            }
            else
            {
                add_Event(new EVENT_DATA(Reward_Event.DEFENCE_LOSE_OPEN));
                add_Event(new EVENT_DATA(Reward_Event.DEFENCE_LOSE_SELECT));
            }
        }
    }

    /// <summary>
    /// An event equal to one already queued (same type, same component and args references) is
    /// dropped, so repeated calls cannot queue the same step twice.
    /// </summary>
    public void add_Event(EVENT_DATA eventdata)
    {
        if (!Event_Queue.Contains(eventdata))
        {
            Event_Queue.Enqueue(eventdata);
        }
    }
    
    /// <summary>
    /// Ends the current step: stops its coroutine if one is stored, drops the queue head, and
    /// clears isProcessing so Update starts the next step. isProcessing is cleared only when an
    /// event was dequeued, but the back button is re-enabled in either case.
    /// </summary>
    public void remove_Event()
    {
        if(processing_Step != null)
        {
            StopCoroutine(processing_Step);
            processing_Step = null;
        }

        if (Event_Queue.Count > 0)
        {
            EVENT_DATA eData = Event_Queue.Dequeue();
            isProcessing = false;
        }
        isDisableBackButton = false;
    }

    /// <summary>
    /// Back acts only when the next button reports its active state. It then blocks further back
    /// presses and behaves like a press of the next button; remove_Event later re-enables back.
    /// </summary>
    public override void OnClickBack()
    {
        if (UI.Get_NextBtn_State())
        {
            //  In Progress Cut-Scene
            isDisableBackButton = true;
            UI.onClicked_NextBtn();
        }
    }
}
