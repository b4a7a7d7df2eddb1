/*
 * Drives the minigame popup as a small state machine over its child panels: Select, Explain,
 * InGame and Reward, each a UIMinigameBase found under this object. Init gives every panel
 * delegates for the target building, the shared common layer and step changes, and wires the
 * Select and Explain callbacks back here. A step change stops any pending change. A coroutine then
 * closes the other panels, waits one frame and opens the target, or closes the whole popup when
 * the target is NONE. Start and finish go through MiniGameManager requests, whose responses move
 * the popup to InGame, Reward or NONE.
 */
#region using

using UnityEngine;
using System.Collections;
using System;

using JalroRio;
using Minigame;

#endregion

public class UIMinigameManager : UICommonBase
{
    #region Member Values

    /// <summary>
    /// 현재 Step
    /// </summary>
    Minigame_Step m_currentStep;
    /// <summary>
    /// 미니게임 로직
    /// </summary>
    UIMinigameBase[] m_miniGamePart;
    /// <summary>
    /// 미니게임 종류
    /// </summary>
    UIMinigameBase m_currentList = null;

    /// <summary>
    /// Building the popup targets. It comes from Activate's first argument or the table lookup, is
    /// changed by Select, and panels read it through GetTargetBLDG.
    /// </summary>
    int m_targetBLDG = 0;
    /// <summary>
    /// 스텝 변경 코루틴
    /// </summary>
    IEnumerator m_etorChangeMinigameStep;
    #endregion
    /// <summary>
    /// 테스트 오브젝트
    /// </summary>
    GameObject TestObject
    {
        get
        {
            // Resolved lazily: reuses a child named TestObject under UIManager, or adds a new
            // child and names it so later lookups find it.
            if (m_testObject == null)
            {
                Transform trans = UIManager.Instance.transform.FindChild("TestObject");

                if (trans == null)
                    trans = NGUITools.AddChild(UIManager.Instance.gameObject).transform;

                m_testObject = trans.gameObject;
                m_testObject.name = "TestObject";
            }
            return m_testObject;
        }
    }
    GameObject m_testObject;
    //-------------------------------------------------------------
    /// <summary>
    /// 배경
    /// </summary>
    public UIWidget m_cameraBackground;
    //-------------------------------------------------------------
    protected override void Init()
    {
        // A null panel array marks the first call. Deactivate calls Init again, which then does
        // nothing.
        if(m_miniGamePart == null)
        {
            // Passing true includes inactive children, so panels that start hidden are still
            // collected and wired.
            m_miniGamePart = transform.GetComponentsInChildren<UIMinigameBase>(true);
            for(int i = 0; i < m_miniGamePart.Length; i++)
            {
                m_miniGamePart[i].OnGetTargetBLDG = GetTargetBLDG;
                m_miniGamePart[i].OnGetCommonLayer = GetCommonLayer;
                m_miniGamePart[i].setMinigameStep = SetMinigameStep;
            }
            (this.Get<UIMinigame_Select>() as UIMinigame_Select).OnChangeBLDG = OnDel_SelectBLDG;
            (this.Get<UIMinigame_Select>() as UIMinigame_Select).OnSelectMinigame = OnDel_SelectMinigame;

            (this.Get<UIMinigame_Explain>() as UIMinigame_Explain).OnMinigameStart = OnDel_MinigameStart;
        }
    }
    /// <summary>
    /// 영역 가져오기 델리게이트
    /// </summary>
    /// <returns></returns>
    UICommonLayer GetCommonLayer()
    {
        return CommonLayer;
    }
    internal override void Activate(params object[] args)
    {
        m_targetBLDG = 0;
        base.Activate(args);
        // The first argument must be a boxed int; the unboxing cast throws otherwise.
        if (0 < args.Length)
        {
            m_targetBLDG = (int)args[0];
        }
        else
        {
            // 팝업 호출에 인자가 비어있을 경우에만 우선 순위 체크를 하도록 구성
            TableMiniGame table = TableManager.Instance.Get<TableMiniGame>();
            m_targetBLDG = table.GetBLDG(0);
        }

        CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.COMMON);
        CommonLayer.onClickBack = OnClickBack;

        // The target building is set before this, so the Select panel can read it when it opens.
        SetMinigameStep(Minigame_Step.Select);

        UIObjectCamera.Instance.TargetUI(m_cameraBackground, new Rect(4, 4, 4, 4));
    }
    internal override void Deactivate()
    {
        // A pending step coroutine is stopped first so it cannot open a panel after deactivation.
        if (m_etorChangeMinigameStep != null)
        {
            StopCoroutine(m_etorChangeMinigameStep);
            m_etorChangeMinigameStep = null;
        }

        base.Deactivate();

        Init();

        // NONE without animation resets state at once and closes every panel. If the game was in
        // InGame or Reward, SetMinigameStep also finishes it on MiniGameManager.
        SetMinigameStep(Minigame_Step.NONE, false);
    }
    /// <summary>
    /// 닫기전 처리
    /// </summary>
    protected override void CloseAction()
    {
        CloseAll();
    }
    public override void OnClickBack()
    {
        // Explain goes back to Select, and InGame lets its own panel handle back. Any other step,
        // Select and Reward included, moves to NONE, which closes the popup.
        switch(m_currentStep)
        {
            case Minigame_Step.Explain:
                {
                    SetMinigameStep(Minigame_Step.Select);
                }
                break;
            case Minigame_Step.InGame:
                {
                    UIMinigameBase minigameStep = GetMinigameStep(Minigame_Step.InGame);
                    minigameStep.OnClickBack();
                }
                break;
            default:
                {
                    SetMinigameStep(Minigame_Step.NONE);
                }
                break;
        }
    }
    /// <summary>
    /// 클리어 조건 달성 시 호출
    /// InGame 설정의 Timer에서 호출함
    /// </summary>
    public void ContidionSuccess()
    {
        //성공 횟수 갱신
        (this.Get<UIMinigame_InGame>() as UIMinigame_InGame).UpdateSuccessCount();
    }
    /// <summary>
    /// 기간 내 플레이 완료 시 호출
    /// InGame 설정의 Timer에서 호출함
    /// </summary>
    public void EndPlay()
    {
        // A retired game skips the finish request and goes straight to Reward. Otherwise the
        // finish response chooses Reward or NONE.
        if(MiniGameManager.Instance.IsRetire == true)
            SetMinigameStep(Minigame_Step.Reward);
        else OnRequest_MinigameFinish();
    }
    //---------------------------------------------------------
    #region Scene
    /// <summary>
    /// 전체 닫기
    /// </summary>
    void CloseAll()
    {
        for (int i = 0; i < m_miniGamePart.Length; i++)
            m_miniGamePart[i].Close(true);
    }
    /// <summary>
    /// 미니게임 로직 상태 변경
    /// </summary>
    /// <param name="type"></param>
    /// <param name="viewAnim"></param>
    public void SetMinigameStep(Minigame_Step type, bool viewAnim = true)
    {
        // Only one step change runs at a time: a pending one is dropped before the new one starts.
        if (m_etorChangeMinigameStep != null)
        {
            StopCoroutine(m_etorChangeMinigameStep);
            m_etorChangeMinigameStep = null;
        }
        // Leaving InGame or Reward for NONE ends the game on MiniGameManager, on both the animated
        // and the immediate path.
        if (type == Minigame_Step.NONE)
        {
            if (m_currentStep == Minigame_Step.InGame ||
                m_currentStep == Minigame_Step.Reward)
                MiniGameManager.Instance.FinishGame();
        }
        // NONE with viewAnim false is the immediate path used by Deactivate; every other request
        // goes through the coroutine.
        if (type == Minigame_Step.NONE && viewAnim == false)
        {
            m_currentStep = type;
            m_currentList = null;
            CloseAll();
        }
        else
        {
            m_etorChangeMinigameStep = ChangeMinigameStep(type);
            StartCoroutine(m_etorChangeMinigameStep);
        }

    }
    #region Temp
    /// <summary>
    /// 지연 방식으로 교체
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeMinigameStep(Minigame_Step type)
    {
        // NONE maps to null, which the end of this coroutine treats as a request to close the
        // popup.
        UIMinigameBase changeCategory = GetMinigameStep(type);

        // Asking for the step already shown does nothing, so the current panel is not reopened.
        if (m_currentList != changeCategory)
        {
            // Step and panel are recorded before the one-frame wait, so OnClickBack during that
            // frame already sees the new step.
            m_currentStep = type;
            m_currentList = changeCategory;

            // 이전 리스트 Hide
            float waitTime = 0.0f;
            // Every panel except the target is closed.
            for (int i = 0; i < m_miniGamePart.Length; i++)
            {
                if (m_currentList != m_miniGamePart[i])
                {
                    m_miniGamePart[i].Close(true);
                    if(m_miniGamePart[i].GetAnim() != null)
                        waitTime = Mathf.Max(waitTime, m_miniGamePart[i].GetAnim().MoveOutTime());
                }
            }
            if(m_currentList == null)
                waitTime = Mathf.Max(waitTime - CommonLayer.GetAnimTime(), 0.0f);
            // Opening waits until the end of the frame after the other panels begin closing.
            yield return YieldInsturctionCache.WaitForEndOfFrame;

            // Cleared before opening, so a step change started from Open does not try to stop this
            // coroutine, which is already finishing.
            m_etorChangeMinigameStep = null;

            if (m_currentList != null)
                m_currentList.Open(true);
            else
            {
                this.Close<UIMinigameManager>();
            }
        }
    }
    #endregion

    /// <summary>
    /// 스텝 구하기
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    UIMinigameBase GetMinigameStep(Minigame_Step type)
    {
        UIMinigameBase reval = null;
        // Steps with no panel, NONE included, give null.
        switch (type)
        {
            case Minigame_Step.Select:
                {
                    reval = this.Get<UIMinigame_Select>();
                }
                break;
            case Minigame_Step.Explain:
                {
                    reval = this.Get<UIMinigame_Explain>();
                }
                break;
            case Minigame_Step.InGame:
                {
                    reval = this.Get<UIMinigame_InGame>();
                }
                break;
            case Minigame_Step.Reward:
                {
                    reval = this.Get<UIMinigame_Reward>();
                }
                break;
        }
        return reval;
    }
    /// <summary>
    /// UIMinigameBase 상속 받은 애 구하기 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    UIMinigameBase Get<T>()
    {
        // Matches the exact type only, so a subclass of T is not returned. Returns null when no
        // panel has that type.
        for (int i = 0; i < m_miniGamePart.Length; i++)
            if (m_miniGamePart[i].GetType() == typeof(T))
                return m_miniGamePart[i];
        return null;
    }
    
    #endregion

    int GetTargetBLDG()
    {
        return m_targetBLDG;
    }

    /// <summary>
    /// Select reports a new building, and the Select panel then reloads its data for it.
    /// </summary>
    void OnDel_SelectBLDG(int bldg)
    {
        m_targetBLDG = bldg;
        (this.Get<UIMinigame_Select>() as UIMinigame_Select).SetData();
    }

    void OnDel_SelectMinigame(int game_Idx)
    {
        // The game index is stored on MiniGameManager before Explain opens, because Explain reads
        // its data from there.
        MiniGameManager.Instance.SetGameIdx(game_Idx);
        SetMinigameStep(Minigame_Step.Explain);
    }

    void OnDel_MinigameStart()
    {
        // Does nothing when MiniGameManager has no current game.
        if (MiniGameManager.Instance.GetMiniGame() != null)
        {
            Debug.LogFormat("OnDel_MinigameStart() | {0} | {1}", GetTargetBLDG(), MiniGameManager.Instance.GetMiniGame().idx);
            OnRequest_MinigameStart();
        }
    }

    void OnRequest_MinigameStart()
    {
        MiniGameManager.Instance.OnRequest_MinigameStart(OnResponse_MinigameStart);
    }
    void OnResponse_MinigameStart(LitJson.JsonData jsonData, int errorCode)
    {
        // On success the common layer is closed before the InGame panel opens. On failure the step
        // moves to NONE, which closes the popup.
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            //화면연출
            CommonLayer.Close(true);
            SetMinigameStep(Minigame_Step.InGame);
        }
        else SetMinigameStep(Minigame_Step.NONE);
    }

    void OnRequest_MinigameFinish()
    {
        MiniGameManager.Instance.OnRequest_MinigameFinish(OnResponse_MinigameFinish);
    }
    void OnResponse_MinigameFinish(LitJson.JsonData jsonData, int errorCode)
    {
        // Errors here are shown as a system message; a missing reward key still leads to the
        // Reward step.
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            if (jsonData.Keys.Contains("reward"))
                SetReward(jsonData["reward"]);
            SetMinigameStep(Minigame_Step.Reward, true);
        }
        else SetMinigameStep(Minigame_Step.NONE, true);
    }
    void SetReward(LitJson.JsonData jsonData)
    {
        // Only an array payload is read; any other reward payload fills no slots.
        TableDefineConst tDefine = TableManager.Instance.Get<TableDefineConst>();
        string item_type = string.Empty;
        int item_Idx = 0;
        int item_cnt = 0;

        //보상 연출
        if (jsonData.IsArray)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                // Defaults are reset for every entry, so a missing key yields an empty type, index
                // 0 or count 0, not the previous entry's value.
                item_type = string.Empty;
                item_Idx = 0;
                item_cnt = 0;

                if (jsonData[i].Keys.Contains("item_type"))
                    item_type = ConvertJson.ToString(jsonData[i]["item_type"]);
                if (jsonData[i].Keys.Contains("item_idx"))
                    item_Idx = ConvertJson.ToInt32(jsonData[i]["item_idx"]);
                if (jsonData[i].Keys.Contains("item_cnt"))
                    item_cnt = ConvertJson.ToInt32(jsonData[i]["item_cnt"]);

                UIMinigame_Reward reward = this.Get<UIMinigame_Reward>() as UIMinigame_Reward;
                // The type name is mapped to the item-type enum through TableDefineConst, and
                // entry i fills reward slot i.
                reward.SetReward(i, (Global.EDEF_ITEM_TYPE)tDefine.GetValue(item_type), item_Idx, item_cnt);
            }
        }
    }
}
