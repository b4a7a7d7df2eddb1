/*
 * Carries out the events the manager dispatches: it forwards open, hide and avatar display to the
 * UI, and it runs the account creation flow. After the player picks an avatar, an input popup asks
 * for a name. RequestJoin checks the name and sends a join request, and a successful reply
 * triggers login, followed by either the tutorial or the lobby. End_IsProcessing is the shared
 * completion hook that the UI and popups call so the manager can continue.
 */
using UnityEngine;

public class CreateAvatar_Model : MonoBehaviour
{
    CreateAvatar_Manager getManager { get { return CreateAvatar_Manager.instance; } }
    CreateAvatar_UI UI { get { return CreateAvatar_Manager.instance.UI; } }

    int avataridx;

    public void Open()
    {
        UI.UiOpen();
    }

    public void Closed()
    {
        getManager.OnRelease();
    }

    public void Hide()
    {
        UI.UiHide();
    }


    /// <summary>
    /// Clears the busy flag and pops the top queued event; the popped value is discarded, not
    /// dispatched.
    /// </summary>
    public void End_IsProcessing()
    {
        getManager.IsProcessing = false;
        getManager.Event_Pop();
    }

    #region Avatar Data Setting
    public void SetData(int index)
    {
        // Loads the table asset directly rather than using the manager's instantiated copy.
        CreateAvatar_ScriptObject tableData = Resources.Load<CreateAvatar_ScriptObject>("Table/createAvatar");
        UI.SetAvatar(tableData.GetData(index));
    }

    public void SetData(CreateAvatarTable data)
    {
        UI.SetAvatar(data);
    }
    #endregion
    /// <summary>
    /// Stores the avatar's index for the join request, then opens an OK/Cancel name input popup
    /// whose OK button calls RequestJoin by name with the input field.
    /// </summary>
    public void Selected_Avatar(CreateAvatarTable data)
    {
        avataridx = data.Idx;
        var desc = GlobalFunction.GetString(10170005) + "\n\n" + GlobalFunction.GetString(10170025);
        UIPopup.ContentInput.InputSetting setting = new UIPopup.ContentInput.InputSetting();
        setting.validation = UIInput.Validation.None;
        PopupManager.instance.AddInputPopup(GlobalFunction.GetString(10170002)
        , desc
        , setting
        , PopupManager.POPUPTYPE.OK_CANCEL
        , new EventDelegate(this, "RequestJoin")
        , new EventDelegate(Cancel_Popup)
        , false
        , UIBackgroundControl.EBackground_Type.COMMON
        );

        // The manager is freed at once, because the popup waits on the player rather than on an
        // animation.
        End_IsProcessing();
    }

    public void Cancel_Popup()
    {
        // Resetting beforeArg lets a later Selected event pass the manager's repeat check.
        getManager.beforeArg = CreateAvatar_Manager.EventArg.Popupcancel;
        PopupManager.instance.callCancel();
        End_IsProcessing();    
    }

    public void SkillPopup(int selectedIdx)
    {
        UI.OpenSkillPopup(selectedIdx);
    }

    public void CloseSkillPopup()
    {
        UI.CloseSkillPopup();
    }
    

    void RequestJoin(UIInput input)
    {
        var text = input.value.Trim();
        input.value = text;

        // Names must be 2 to 8 characters after trimming; for example, "  ab " becomes "ab" and
        // passes, while "a" fails.
        if (string.IsNullOrEmpty(text) || text.Length < 2 || text.Length > 8)
        {
            UISystemMessage.ShowText(90000205);
            return;
        }

        // Names caught by the word filter get the same message as names of the wrong length.
        if (Filter.StringFilter.Instance.CheckFilterWord(text, true))
        {
            UISystemMessage.ShowText(90000205);
            return;
        }

        PopupManager.instance.BtnEventClear();

        JalroRio.GlobalBase<UserDataManager>.Instance.RequestJoin(text, avataridx, OnResponseJoin);

    }

    void OnResponseJoin(LitJson.JsonData jsonData, int errorCode)
    {
        // The popup closes and beforeArg resets whether or not the join succeeded, so the player
        // can select again after a failure.
        getManager.beforeArg = CreateAvatar_Manager.EventArg.Popupcancel;
        PopupManager.instance.Close(false);

        if (!GlobalFunction.IsSuccess(jsonData, errorCode))
            return;

        RequestLogin();
    }

    void RequestLogin()
    {
        JalroRio.GlobalBase<UserDataManager>.Instance.RequestLogin(OnResponseLogin);
    }

    void OnResponseLogin(LitJson.JsonData jsonData, int errorCode)
    {
        if (!GlobalFunction.IsSuccess(jsonData, errorCode))
            return;
        
        // After a successful login, the tutorial opens if the tutorial manager reports it is
        // needed; otherwise the lobby scene loads.
        if (JalroRio.SingletonBase<UIManager>.Instance.Get<UITutorialManager>().CheckTutorial)
        {
            JalroRio.SingletonBase<UIManager>.Instance.Activate<UITutorialManager>();
        }
        else
        {
            JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
        }
    }
}
