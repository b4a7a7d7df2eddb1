/*
 * Shows a guide popup when a game event matches a table row. Check scans TablePopupGuide for a row
 * with the given type and value whose check conditions pass, and activates this UI with that row.
 * Activate closes the viewer and queues a Start event. Update dispatches the queued event to the
 * lazily created model and viewer, and OnClickBack queues Close, which releases both and closes
 * the UI. Events pass through one EventData slot, which accepts and dispatches nothing new while
 * it is marked processing; RemoveEvent clears it on deactivation.
 */
using JalroRio;
using UnityEngine;
using UIPopupGuide;

public class UIPopupGuideManager : UIBase, IController
{
    public enum EVENT_TYPE
    {
        Start,
        Move,
        Close
    }

    private IModel m_model;
    private IViewer m_viewer;
    private TablePopupGuide m_tablePopupGuide;

    /// <summary>
    /// A single slot, not a queue; an eventType of -1 marks it empty for UpdateEvent.
    /// </summary>
    private EventData queueEvent = new EventData();

    public IModel Model()
    {
        if (m_model == null) {
            m_model = gameObject.AddComponent<UIPopupGuideModel>();
            m_model.SetController(this);
        }
        return m_model;
    }

    public IViewer Viewer()
    {
        if (m_viewer == null) {
            m_viewer = UITool.FindComponent<UIPopupGuideViewer>(this, "UI");
            m_viewer.SetController(this);
        }
        return m_viewer;
    }

    private TablePopupGuide tablePopupGuide
    {
        get
        {
            if (m_tablePopupGuide == null) {
                m_tablePopupGuide = TableManager.Instance.Get<TablePopupGuide>();
            }
            return m_tablePopupGuide;
        }
    }

    /// <summary>
    /// Returns true and activates the guide for the first matching row in dictionary order; a false
    /// result leaves the UI untouched.
    /// </summary>
    public static bool Check(EPopupGuide_Type popupGuideType, int value)
    {
        var data = UIManager.Instance.Get<UIPopupGuideManager>().CheckPopupGuide(popupGuideType, value);
        if (data != null) {
            UIManager.Instance.Activate<UIPopupGuideManager>(data);
            return true;
        }

        return false;
    }

    private TablePopupGuide.Data CheckPopupGuide(EPopupGuide_Type popupGuideType, int value)
    {
        foreach (TablePopupGuide.Data data in tablePopupGuide.dict.Values) {
            if (data.popup_guide_type == popupGuideType && data.popup_guide_value == value && CheckPopupGuideOption(data)) {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Conditions are ORed: the first one that holds returns true, and a row with no conditions
    /// never matches. For StageClear with a value of 5, a Stage_IDX of 3 or 5 passes and 6 does
    /// not.
    /// </summary>
    private bool CheckPopupGuideOption(TablePopupGuide.Data data)
    {
        for (int i = 0; i < data.check_type.Length; ++i) {
            ECheck_Type checkType = data.check_type[i];
            switch (checkType) {
            case ECheck_Type.StageClear:
                if (UserDataManager.Instance.users.Stage_IDX <= data.check_value[i]) {
                    return true;
                }
                break;
            case ECheck_Type.SummonGage:
                if (UserDataManager.Instance.users.Unit_Recall_CNT < data.check_value[i]) {
                    return true;
                }
                break;
            case ECheck_Type.Building:
                if (UserDataManager.Instance.GetUserBuildingData(data.check_value[i]) == null) {
                    return true;
                }
                break;
            case ECheck_Type.Unit:
                if (UserDataManager.Instance.GetMinion(data.check_value[i])== null)
                {
                    return true;
                }
                break;
            case ECheck_Type.TownhallLevel:
                {
                    // A missing townhall fails this check rather than passing it.
                    var obj = UserDataManager.Instance.GetUserBuildingData(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
                    if (obj != null && obj.Bldg_Level < data.check_value[i])
                    {
                        return true;
                    }
                }
                break;
            }
        }

        return false;
    }

    #region UIBase
    /// <summary>
    /// UI 활성화
    /// </summary>
    /// <param name="args">[0] 팝업 가이드 데이터</param>
    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        Init();
        ((UIObjectBase)Viewer()).Close(false);

        AddEvent(new EventData((int)EVENT_TYPE.Start, args));
    }

    internal override void Deactivate()
    {
		// 튜토리얼에서 UI 연출로 멈춰있을 경우가 있어서 임시로 추가
		Time.timeScale = 1.0f;
        base.Deactivate();
        // Clearing the slot here lets the next Activate queue its Start event.
        RemoveEvent();
    }

    public override void OnClickBack()
    {
        AddEvent(new EventData((int)EVENT_TYPE.Close, new object[0]));
    }

    #endregion

    #region IController
    public void AddEvent(EventData eventData)
    {
        // While an event is processing, new events are dropped, not deferred.
        if (queueEvent.isProcessing == true) {
            return;
        }
        queueEvent.SetData(eventData);
    }

    public void RemoveEvent()
    {
        // Only a processing event is discarded; a pending event that was never dispatched stays
        // set.
        if (queueEvent.isProcessing == true) {
            queueEvent.eventType = -1;
            queueEvent.isProcessing = false;
        }
        isDisableBackButton = false;
    }
    #endregion

    /// <summary>
    /// UI가 활성화된 상태에서 유지되므로 UI별 Update 구문 사용 지양
    /// </summary>
    private void Update()
    {
        if (queueEvent.isProcessing == false) {
            UpdateEvent();
        }
    }

    private void UpdateEvent()
    {
        if (queueEvent.eventType == -1) {
            return;
        }

        // Nothing in this class except RemoveEvent clears this flag. Once an event is dispatched,
        // Update stops dispatching and AddEvent drops new events until RemoveEvent runs.
        queueEvent.isProcessing = true;
        EventData eventData = queueEvent;
        switch ((EVENT_TYPE)eventData.eventType) {
        case EVENT_TYPE.Start:
            {
                // Start carries the table row from Check as args[0]; Move carries an int.
                var popupGuideData = (TablePopupGuide.Data)eventData.args[0];
                ((UIPopupGuideModel)Model()).RunPopupGuide(popupGuideData);
            }
            break;
        case EVENT_TYPE.Move:
            {
                ((UIPopupGuideModel)Model()).Move((int)eventData.args[0]);
            }
            break;
        case EVENT_TYPE.Close:
			// The time scale is restored here as well as in Deactivate.
			Time.timeScale = 1.0f;
            Model().Release();
            Viewer().Release();
            ((UIObjectBase)Viewer()).Close(true);
            PlayAnim(false, false);
            Close<UIPopupGuideManager>();
            break;
        }
    }
}
