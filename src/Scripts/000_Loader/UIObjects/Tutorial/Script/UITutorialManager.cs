/*
 * Controls the tutorial overlay. It lazily creates its model and finds its viewer, starts or
 * closes the tutorial when activated, and drives both through a one-slot event queue that Update
 * processes. Static helpers let game code report scene loads, button clicks, spawns, skills and
 * building events; each one looks up the manager and forwards to the model only while the manager
 * is active. A Close event releases the model and viewer, closes the manager and returns to the
 * lobby from the login, avatar-select and tutorial scenes.
 */
using UnityEngine;
using UnityEngine.Events;
using JalroRio;
using UITutorial;

public class UITutorialManager : UIBase, IController
{
    public enum EVENT_TYPE
    {
        Start,
        Next,
        Close
    }
    private IModel m_model;
    private IViewer m_viewer;
    /// <summary>
    /// Holds the single pending event. AddEvent hands new data to it unless an event is being
    /// processed, and in this class isProcessing is cleared only by RemoveEvent.
    /// </summary>
    private EventData queueEvent = new EventData();

    public UITutorialManager()
    {

    }

    public bool IsTest { get { return false; } }

    public IModel Model()
    {
        if(m_model == null)
        {            
            // The model component is added to this object on first access and linked back to this
            // controller.
            m_model = gameObject.AddComponent<UITutorialModel>();
            m_model.SetController(this);
        }
        return m_model;
    }

    public IViewer Viewer()
    {
        if(m_viewer == null)
        {
            // The viewer is looked up by the name UI on first access and linked back to this
            // controller.
            m_viewer = UITool.FindComponent<UITutorialViewer>(this, "UI");
            m_viewer.SetController(this);
        }
        return m_viewer;
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        Init();

        ((UIObjectBase)Viewer()).Close(false);

        GlobalBase<BattleManager>.Instance.battleMode = UIResult_Manager.BattleMode.PVE;

        // The Start event stores this step in its args, and UpdateEvent casts it back to int.
        var step = ((UITutorialModel)Model()).TutorialStep;

        if (this.CheckTutorial)
        {
            // The guide is stopped while the tutorial runs, and Deactivate refreshes it again.
            SingletonBase<GuideManager>.Instance.Stop();
            AddEvent(new EventData((int)EVENT_TYPE.Start, new object[]
            {
                step,
            }));
        }
        else
        {
            // There is nothing to show, so a Close event is queued to shut the manager down on the
            // next Update.
            AddEvent(new EventData((int)EVENT_TYPE.Close));
        }
    }

	internal override void Deactivate()
	{
		base.Deactivate ();

        // Clearing the processing flag here lets the next activation queue its event.
        RemoveEvent();

        SingletonBase<GuideManager>.Instance.Refresh();

        UILobby uiLobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
        if (uiLobby != null)
        {
            uiLobby.ShowThirdParty();
        }
    }

    public bool CheckTutorial
    {
        get
        {
            UITutorialModel model = (UITutorialModel)Model();
            return model.CheckTutorial(model.TutorialStep);
        }
    }

    public static void EndLoadScene()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).EndLoadScene();
        }
    }

    public static void EndLoadPage()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).EndLoadPage();
        }
    }

    public static void EndExplain()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).EndExplain();
        }
    }

    /// <summary>
    /// The bool helpers return true when no active manager exists, and otherwise whatever the model
    /// returns.
    /// </summary>
    public static bool ClickUIButton()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            return ((UITutorialModel)manager.Model()).ClickUIButton();
        }

        return true;
    }

    public static bool UnitSpwan(Global.DEF_UNIT_TYPE unit_type)
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            return ((UITutorialModel)manager.Model()).UnitSpwan(unit_type);
        }

        return true;
    }

    public static void SummonValue(int summon_value)
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).SummonValue(summon_value);
        }
    }

    public static bool UseSkill()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            return ((UITutorialModel)manager.Model()).UseSkill();
        }

        return true;
    }

    public static void ChangeBLDGState(ObjectBuilding objectBLDG)
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).ChangeBLDGState(objectBLDG);
        }
    }

    public static bool ClickBLDG(ObjectBuilding objectBLDG)
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            return ((UITutorialModel)manager.Model()).ClickBLDG(objectBLDG);
        }

        return true;
    }

    public static void ChangeMinionSlot()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).ChangeMinionSlot();
        }
    }

    public static void GameFinish()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).GameFinish();
        }
    }

    public static void BreakTutorial()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            // RemoveEvent must come first, because AddEvent ignores the Close request while an
            // event is still marked as processing.
            manager.RemoveEvent();
            manager.AddEvent(new EventData((int)EVENT_TYPE.Close));
        }
    }

    public static void AllSkipTutorial()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).RequestTutorialSkip();
        }
    }

    public static void SetDefenceAvatar()
    {
        UITutorialManager manager = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();

        if (manager != null && manager.IsActivate)
        {
            ((UITutorialModel)manager.Model()).SetDefenceAvatar();
        }
    }

    public void AddEvent(EventData eventData)
    {
        // Requests that arrive while an event is marked as processing are dropped, not queued.
        if (queueEvent.isProcessing) return;
        queueEvent.SetData(eventData);
    }

    public void RemoveEvent()
    {
        if (queueEvent.isProcessing)
        {
            // -1 marks the slot empty, so UpdateEvent skips it until new data is set.
            queueEvent.eventType = (int)(-1);
            queueEvent.isProcessing = false;
        }

        isDisableBackButton = false;
    }

    void Update()
    {
        // Checked every frame, and nothing runs while the previous event is still marked as
        // processing.
        if (!queueEvent.isProcessing) UpdateEvent();
    }

    void UpdateEvent()
    {
        if (queueEvent.eventType == -1) return;

        // Set before dispatch, so the same event is not handled again on the next frame.
        queueEvent.isProcessing = true;

        EventData data = queueEvent;

        switch ((EVENT_TYPE)data.eventType)
        {
            case EVENT_TYPE.Start:
                {
                    // args[0] must be a boxed int, since an unboxing cast to int fails for any
                    // other type.
                    int step = (int)data.args[0];
                    ((UITutorialModel)Model()).StartTutorial(step);
                }
                break;
            case EVENT_TYPE.Next:
                {
                    ((UITutorialModel)Model()).SetNextTutorial();
                }
                break;
            case EVENT_TYPE.Close:
                {
                    // The model and viewer are released before the viewer and manager are closed.
                    Model().Release();
                    Viewer().Release();
                    ((UIObjectBase)Viewer()).Close(true);
                    this.PlayAnim(false, false);
                    Close<UITutorialManager>();

					// Only these four scenes are sent on to the lobby; from any other scene the
					// tutorial just closes.
					if(JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.LOGIN ||
					   JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.FIRST_AVATARSELECT ||
					   JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_RECON ||
					   JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_BATTLE )
					{
						JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
					}
                }
                break;
        }
    }
}
