/*
 * Runs the battle retreat button, which slides horizontally. The isPressed flag pairs clicks: the
 * first click opens an OK/Cancel retreat popup, or in a replay leaves straight for the lobby. A
 * second click, Cancel, or Closed closes the popup and clears the flag. Confirming sets the battle
 * UI to GAME_OVER_LOSE.
 */
using UnityEngine;
using JalroRio;

public class BattleModule_BackButton : BattleModule_Base, IBattle_Module
{
    //돌아갈 위치.
    public float movement;

    private UIButton backBtn;
    /// <summary>
    /// Becomes true after onClicked_Retreat runs. Initalize, Open, Cancel, a second click and
    /// Closed (while set) make it false.
    /// </summary>
    private bool isPressed;

    /// <summary>
    /// Uses the same find-or-instantiate pattern, with the "Battle/BattleBackButton" prefab.
    /// </summary>
    public static BattleModule_BackButton LoadPrefab(Transform parent)
    {
        if (parent == null) { return null; }

        BattleModule_BackButton _bat = null;
        for (int _index = 0; _index < parent.childCount; _index++)
        {
            Transform _tr = parent.GetChild(_index);
            _bat = _tr.GetComponent<BattleModule_BackButton>();
            if (_bat != null) { return _bat; }
        }
        if (_bat != null) { return _bat; }

        GameObject _go = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Battle/BattleBackButton");
        _go.transform.parent = parent;
        _go.transform.localPosition = Vector3.zero;
        _go.transform.localRotation = Quaternion.identity;
        _go.transform.localScale = Vector3.one;

        _bat = _go.GetComponent<BattleModule_BackButton>();
        return _bat;
    }

    private void OnEnable()
    {
        SetPosX(movement);
    }

    //오프젝트 초기화
    public void Initalize(BattleType btype)
    {
        Battletype = btype;
        isPressed = false;

        // The click handler is registered only while no button is cached; OnRelease clears both
        // the handler and the cache.
        if (backBtn == null)
        {
            backBtn = Trans.Find("BtnRetreat").GetComponent<UIButton>();
            backBtn.onClick.Clear();
            backBtn.onClick.Add(new EventDelegate(OnClickBack));
        }
    }
        
    public void Open()
    {
        isPressed = false;
        // Resetting the flag here makes the next click open the popup again.
        LeanTweenX(0, 0.5f, LeanTweenType.animationCurve);
    }

    public void Reset()
    {
    }

    public void Closed()
    {
        LeanTweenX(movement, 0.5f, LeanTweenType.animationCurve);

        // Closing the module while the retreat popup is open also closes the popup.
        if (isPressed)
        {
            PopupManager.instance.Close(false);
            isPressed = false;
        }
    }

    public void OnUpdate()
    {
    }

    /// <summary>
    /// 화면을 터치하여 스킬이펙트를 사용했을때 호출됩니다.
    /// </summary>
    /// <param name="trSelect">스킬아이콘 트랜스폼 입니다.</param>
    /// <param name="worldPosition">유닛 위치입니다.</param>
    public void OnTabScreen(Transform trSelect, Vector3 worldPosition) { }

    public void OnRelease()
    {
        // The handler is removed before the reference is dropped, so the button no longer calls
        // OnClickBack.
        if (backBtn != null)
        {
            backBtn.onClick.Clear();
            backBtn = null;
        }
        backBtn = null;
        LeanTweenX(movement, 0, LeanTweenType.animationCurve);
    }
    void Next()
    {
        CommanderManager.instance.OffensivePlayer.AvatarMotion(Global.Unit_Animation_State.DEFEAT);
        CommanderManager.instance.DefensivePlayer.AvatarMotion(Global.Unit_Animation_State.VICTORY);
        
        CommanderManager.instance.RemoveAll();
    }

    public void OnClickBack()
    {
        // A click while the popup is open acts as a dismiss instead of opening a second popup.
        if (isPressed)
        {
            PopupManager.instance.Close(false);
            isPressed = false;
        }
        else
        {
            onClicked_Retreat();
        }
    }

    void onClicked_Retreat()
    {
        switch(Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.REVENGE:
            case BattleType.DAILY:
                if(!isPressed)
                {
                    // Live battles and DEFENCE open the same OK/Cancel popup with different
                    // message ids. OK goes to OnClickRetreatConfirm and Cancel goes to
                    // OnClickRetreatCancel.
                    PopupManager.instance.AddPopup(10130032, 10050145, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnClickRetreatConfirm), new EventDelegate(OnClickRetreatCancel), true, UIBackgroundControl.EBackground_Type.COMMON);
                }
                break;
            case BattleType.DEFENCE:
                if (!isPressed)
                {
                    PopupManager.instance.AddPopup(10130032, 10000092, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnClickRetreatConfirm), new EventDelegate(OnClickRetreatCancel), true, UIBackgroundControl.EBackground_Type.COMMON);
                }
                break;
            case BattleType.RECORD:
                if (!isPressed)
                {
                    // A replay shows no popup. It stops playback, clears the minion pool and
                    // bullets, ends and resets the defence state, removes all commanders and loads
                    // the lobby scene.
                    CommanderManager.instance.recordManager.IsPlay = false;
                    SingletonBase<UnitPool>.Instance.DestroyMinionPool();
                    SingletonBase<BulletManager>.Instance.Unload();
                    GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE_END;

                    GlobalBase<DefenceManager>.Instance.Reset();
                    CommanderManager.instance.RemoveAll();
                    GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                }
                break;
        }
        // Set after every case, so the next click closes the popup instead of reopening it.
        isPressed = true;
    }

    void OnClickRetreatConfirm()
    {
        // The popup is closed first. Then the RESULT bit is cleared on the _playingstate field
        // before GAME_OVER_LOSE is assigned through PlayingState. RECORD has no case.
        PopupManager.instance.Close(false);
        switch(Battletype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.REVENGE:
                UIBattlePVEP_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
                break;
            case BattleType.CLAN:
                UIBattleClan_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
                break;
            case BattleType.DAILY:
                UIBattleDaily_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
                break;
            case BattleType.DEFENCE:
                UIBattleDefence_Manager.instance._playingstate &= ~PlayingStateList.RESULT;
                UIBattleDefence_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
                break;
        }
    }

    void OnClickRetreatCancel()
    {
        // Cancel closes the popup and clears the flag, so the next click asks again.
        PopupManager.instance.Close(false);
        isPressed = false;
    }
}
