/*
 * Runs the avatar creation screen as a singleton that queues UI events on a small stack and
 * dispatches them one at a time. UI click handlers call Event_Push. While IsProcessing is false,
 * Update pops one event per frame, and EventArg_Pop routes it to the model, which forwards work to
 * the UI. When the animation, data fill or popup for an event finishes, that path clears
 * IsProcessing, which unblocks the next pop. beforeArg records the last dispatched event, so
 * repeats are skipped and the Escape key knows what to back out of.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CreateAvatar_Manager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the model, UI and skill popup reach the manager only
    /// through this field.
    /// </summary>
    public static CreateAvatar_Manager instance;

    CreateAvatar_Model model;
    /// <summary>
    /// Looked up from the child named Model on first access and then cached; OnRelease clears the
    /// field.
    /// </summary>
    public CreateAvatar_Model Model
    {
        get
        {
            if (model == null)
                model = transform.FindChild("Model").GetComponent<CreateAvatar_Model>();
            return model;
        }
        set { model = value; }
    }

    CreateAvatar_UI uI;
    public CreateAvatar_UI UI
    {
        get
        {
            if (uI == null) uI = transform.FindChild("UI").GetComponent<CreateAvatar_UI>();
            return uI;
        }
        set { uI = value; }
    }

    /// <summary>
    /// Pending UI events. Event_Push keeps at most two and no duplicates, and the newest is
    /// dispatched first.
    /// </summary>
    Stack<EventArg> StackEvent
    { get; set; }


    public enum AvatarList
    {
        Black,
        Ses,
        Tet,
    }

    /// <summary>
    /// The numeric order matters: SkillPopUp_1 has value 8, so EventArg_Pop subtracts 8 to turn the
    /// four skill events into indices 0 to 3.
    /// </summary>
    public enum EventArg
    {
        None,
        Hide,
        Open,
        Closed,
        BeforeAvatarClicked,
        AvatarClicked,
        Selected,
        Popupcancel,

        SkillPopUp_1,
        SkillPopUp_2,
        SkillPopUp_3,
        SkillPopUp_4,
    }

    private CreateAvatar_ScriptObject _tabledata;
    /// <summary>
    /// Loads the table asset once and keeps an instantiated copy, so runtime changes stay off the
    /// asset; OnRelease destroys this copy.
    /// </summary>
    public CreateAvatar_ScriptObject TableData
    {
        get
        {
            if (_tabledata == null)
            {
                _tabledata = Resources.Load<CreateAvatar_ScriptObject>("Table/createAvatar");
                _tabledata = Instantiate(_tabledata) as CreateAvatar_ScriptObject;
            }
            return _tabledata;
        }
    }

    private CreateAvatarTable _selectedAvatarData;
    /// <summary>
    /// Until something assigns another entry, this falls back to the table entry at index 0
    /// (AvatarList.Black).
    /// </summary>
    public CreateAvatarTable SelectedAvatarData
    {
        get
        {
            if (_selectedAvatarData == null)
                _selectedAvatarData = TableData.GetData((int)AvatarList.Black);
            return _selectedAvatarData;
        }
        set { _selectedAvatarData = value; }
    }

    /// <summary>
    /// True while the work for an event is running; until it is cleared, Update neither pops events
    /// nor handles Escape.
    /// </summary>
    public bool IsProcessing;

    /// <summary>
    /// Last dispatched event. An event equal to it is ignored, and other classes set it to
    /// Popupcancel so the same event can be dispatched again.
    /// </summary>
    public EventArg beforeArg;

    void Awake() { instance = this; StackEvent = new Stack<EventArg>(1); }
    /// <summary>
    /// Opens the UI, then shows the default avatar directly, without going through the stack.
    /// </summary>
    void Start()
    {
        Model.Open();
        EventArg_Pop(EventArg.AvatarClicked);
    }

    public void Event_Push(EventArg arg)
    {
        if (StackEvent == null) StackEvent = new Stack<EventArg>(1);
        // With two events already waiting, further pushes are dropped; for example, rapid clicks
        // on three skill buttons keep only the first two.
        if (StackEvent.Count > 1) return;

        if (!StackEvent.Contains(arg))
            StackEvent.Push(arg);

    }

    public EventArg Event_Pop()
    {
        if (StackEvent.Count > 0) return StackEvent.Pop();
        else return EventArg.None;
    }

    float _timer;
    const float _endTime = 5;
    void Update()
    {
        if (StackEvent == null) return;
        if (IsProcessing) return;

        // In a given frame, Escape takes priority over queued events.
        if (Input.GetKeyUp(KeyCode.Escape)) OnClickBack();
        else if (StackEvent.Count > 0)
            EventArg_Pop(Event_Pop());
    }

    public void EventArg_Pop(EventArg arg)
    {

        // Skipping a repeat leaves IsProcessing unchanged, so nothing waits for a completion
        // callback.
        if (beforeArg == arg) return;
        else IsProcessing = true;

        switch (arg)
        {
            case EventArg.Open: Model.Open(); beforeArg = arg; break;
            case EventArg.Closed: Model.Closed(); beforeArg = arg; break;
            case EventArg.Hide: Model.Hide(); beforeArg = arg; break;
            // beforeArg is set to BeforeAvatarClicked rather than AvatarClicked, so a second
            // AvatarClicked is not filtered out as a repeat.
            case EventArg.AvatarClicked: beforeArg = EventArg.BeforeAvatarClicked; Model.SetData(SelectedAvatarData); break;
            case EventArg.Selected: beforeArg = arg; Model.Selected_Avatar(SelectedAvatarData); break;

            case EventArg.SkillPopUp_1:
            case EventArg.SkillPopUp_2:
            case EventArg.SkillPopUp_3:
            case EventArg.SkillPopUp_4:
                // Converts the event to a popup index; for example, SkillPopUp_3 has value 10, and
                // 10 - 8 = 2.
                beforeArg = arg; Model.SkillPopup(((int)arg) - 8); break;
        }

    }

    public void End_Processing()
    {
        IsProcessing = false;
    }

    /// <summary>
    /// Handles Escape: any open popup is closed first, and otherwise the action depends on the last
    /// dispatched event.
    /// </summary>
    public void OnClickBack()
    {
        if (PopupManager.instance != null && PopupManager.instance.popup != null)
        {
            PopupManager.instance.Close(true);
            return;
        }

        switch (beforeArg)
        {
            // After Selected, Back does nothing beyond the popup close above.
            case EventArg.Selected:
                return;
            case EventArg.SkillPopUp_1:
            case EventArg.SkillPopUp_2:
            case EventArg.SkillPopUp_3:
            case EventArg.SkillPopUp_4:
                Model.CloseSkillPopup(); return;
            default:
                // Any other state leaves the screen: the login scene is requested and Closed is
                // queued, which later reaches Model.Closed and then OnRelease.
                JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOGIN);
                Event_Push(EventArg.Closed);
                break;
        }
    }

    /// <summary>
    /// Tears the screen down: switches off the 3D preview camera, lets the UI drop its cached
    /// widgets, then destroys the table copy and this GameObject, whose OnDestroy clears instance.
    /// </summary>
    public void OnRelease()
    {
        JalroRio.SingletonBase<JalroRio.UI3DCamera>.Instance.SetEnable(false);
        JalroRio.SingletonBase<JalroRio.UI3DCamera>.Instance.Close();

        model = null;
        uI.OnRelease();
        uI = null;

        Destroy(_tabledata);

        Destroy(gameObject);
    }

    void OnDestroy()
    {
        instance = null;
    }

} 
