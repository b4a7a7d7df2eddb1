/*
 * Drives the battle result screen. It loads the result, reward and check panels for the battle
 * mode, spawns the player's avatar, shows a victory or defeat title, and steps through timed
 * reveal stages. The panels are held in one UIResultReward, which AddUI fills before any SetData
 * or open routine runs. Each public coroutine (win/lose open, treasure box open, select open)
 * shows one stage and switches the skip and next buttons on a fixed timeline. It then hands
 * control back through UIResult_Manager.remove_Event, either directly or through
 * onClicked_NextBtn. The avatar, the buttons and the treasure box are shared by all stages, and
 * Reset hides them again between results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JalroRio;

using Network;

public class UIResult_UI : MonoBehaviour
{
    /// <summary>
    /// Found under "UnitPanel/Avatar" in Awake; avatarOnOff shows and hides this avatar's parent
    /// object, not the avatar itself.
    /// </summary>
    UIUnit uiUnitAvatar;                    // portrait avatar
    GameObject effect_Win;                  // victory effect
    UIButton nextButton;                    // result next button
    UIButton skipButton;                    // result skip button
    public Select_Menu selectmenu;
    public TresureBox tresurebox;
    /// <summary>
    /// Handle of the win-effect coroutine that the win stages start, kept so onClicked_NextBtn can
    /// stop it when the player advances early.
    /// </summary>
    Coroutine coroutineWinEffect = null;
    GameObject effTop = null;

    /// <summary>
    /// Instance of the "UI3DLightGroup" resource, created in Awake and parented under this object.
    /// </summary>
    GameObject UI3DLightGroup;

    ResourceAttacher titleEffectVictory;
    ResourceAttacher titleEffectDefeat;


    /// <summary>
    /// Groups one result, one reward and one check panel. Every method null-checks its panel, so a
    /// mode that loads no check panel (Daily, Defence) quietly skips the check calls.
    /// </summary>
    [System.Serializable]
    public class UIResultReward
    {
        public UI_Result.Result.Result_Base result;
        public UI_Result.Reward.Reward_Base reward;
        public UI_Result.Check.Check_Base check;

        public UIResultReward()
        {

        }

        /// <summary>
        /// Opens the result and reward panels; only the reward panel receives the treasure box
        /// count.
        /// </summary>
        public void Open(UIResult_Manager.BattleMode _mode, UIResult_Manager.BattleResult _result, byte _box_cnt)
        {
            if(result != null)
            {
                result.Open(_mode, _result);
            }
            if (reward != null)
            {
                reward.Open(_mode, _result, _box_cnt);
            }
        }

        /// <summary>
        /// Closes only result and reward; the check panel has its own CheckClosed.
        /// </summary>
        public void Closed()
        {
            if (result != null)
            {
                result.Closed();
            }
            if (reward != null)
            {
                reward.Closed();
            }
        }

        public void CheckOpen()
        {
            if (check != null)
            {
                check.Open();
            }
        }

        public void CheckClosed()
        {
            if (check != null)
            {
                check.Closed();
            }
        }

        /// <summary>
        /// Closes result and reward first, then the check panel, covering all three.
        /// </summary>
        public void AllClosed()
        {
            Closed();
            CheckClosed();
        }

        /// <summary>
        /// The SetData_ methods pass the argument array unchanged to the matching panel; a panel
        /// that was never loaded ignores it.
        /// </summary>
        public void SetData_Result(params object[] args)
        {
            if(result != null)
            {
                result.SetData(args);
            }
        }

        public void SetData_Reward(params object[] args)
        {
            if (reward != null)
            {
                reward.SetData(args);
            }
        }

        public void SetData_Check(params object[] args)
        {
            if (check != null)
            {
                check.SetData(args);
            }
        }

        /// <summary>
        /// Returns false when no check panel was loaded, so the select routines skip their 3-second
        /// check display for Daily and Defence.
        /// </summary>
        public bool CheckOK()
        {
            if (check != null)
            {
                return check.CheckOK();
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the loaded panels; it stays null until the first AddUI call.
    /// </summary>
    UIResultReward current_mode;
    /// <summary>
    /// Stamina view. The open and box-open routines call it without a null check, so it must be
    /// assigned before they run; Reset tolerates null.
    /// </summary>
    public UI_Result.Result.Result_Stemina m_viewStemina = null;

    UIResult_Manager manager
    {
        get
        {
            return UIResult_Manager.instance;
        }
    }

    UIResult_Model Model
    {
        get
        {
            return UIResult_Manager.instance.Model;
        }
    }

    /// <summary>
    /// Does nothing before AddUI has created current_mode.
    /// </summary>
    public void AllClose()
    {
        if (current_mode != null)
            current_mode.AllClosed();
    }

    /// <summary>
    /// Forwards to current_mode without a null check, so AddUI must have run first.
    /// </summary>
    public void SetData_Result(params object[] args)
    {
        current_mode.SetData_Result(args);
    }

    public void SetData_Reward(params object[] args)
    {
        current_mode.SetData_Reward(args);
    }

    public void SetData_Check(params object[] args)
    {
        current_mode.SetData_Check(args);
    }

    // Use this for initialization
    void Awake()
    {
        // Children are resolved by exact name. If a child is renamed in the prefab, FindChild
        // returns null and the following GetComponent call throws.
        uiUnitAvatar = transform.FindChild("UnitPanel/Avatar").GetComponent<UIUnit>();
        effect_Win = transform.FindChild("Effect").gameObject;
        nextButton = transform.FindChild("next Btn").GetComponent<UIButton>();

        // Clearing first leaves exactly one click handler, even if the prefab already held
        // listeners.
        nextButton.onClick.Clear();
        nextButton.onClick.Add(new EventDelegate(onClicked_NextBtn));

        skipButton = transform.FindChild("skip Btn").GetComponent<UIButton>();
        skipButton.onClick.Clear();
        skipButton.onClick.Add(new EventDelegate(onClicked_SkipBtn));

        // The light group is loaded through ResourceLoader, attached under this transform, and
        // placed at the world origin with identity rotation.
        UI3DLightGroup = JalroRio.ResourceLoader.GetInstance( ResourceLoader.DATA.UI, "UI3DLightGroup");
        UI3DLightGroup.transform.parent = transform;
        UI3DLightGroup.transform.position = Vector3.zero;
        UI3DLightGroup.transform.rotation = Quaternion.identity;

        // 승리 이펙트
        titleEffectVictory = JalroRio.UITool.FindComponent<ResourceAttacher>(transform, "TitleEffectVictory");
        titleEffectVictory.targetActivate = false;

        titleEffectDefeat = JalroRio.UITool.FindComponent<ResourceAttacher>(transform, "TitleEffectDefeat");
        titleEffectDefeat.targetActivate = false;
    }

    /// <summary>
    /// Creates current_mode on first use, loads the panels for the battle mode, then lets the
    /// select menu add its own UI for that mode.
    /// </summary>
    public void AddUI(UIResult_Manager.BattleMode battle_mode)
    {
        if (current_mode == null)
        {
            current_mode = new UIResultReward();
        }

        // PVP and REVENGE share the same panels; any unlisted mode falls back to the PVE panels.
        switch (battle_mode)
        {
            case UIResult_Manager.BattleMode.PVE:
                AddUI_PVE();
                break;
            case UIResult_Manager.BattleMode.PVP:
            case UIResult_Manager.BattleMode.REVENGE:
                AddUI_PVP();
                break;
            case UIResult_Manager.BattleMode.CVC:
                AddUI_CVC();
                break;
            case UIResult_Manager.BattleMode.DAILY:
                AddUI_Daily();
                break;
            case UIResult_Manager.BattleMode.DEFENCE:
                AddUI_Defence();
                break;
            default:
                AddUI_PVE();
                break;
        }

        selectmenu.AddUI(battle_mode);
    }

    /// <summary>
    /// Each AddUI_ helper fills only slots that are still null. If AddUI runs for PVE and later for
    /// PVP, the PVE panels stay in place.
    /// </summary>
    void AddUI_PVE()
    {
        if (current_mode.result == null)
        {
            current_mode.result = LoadResult("Result/PVE/result_pve", "result_pve");
        }

        if (current_mode.reward == null)
        {
            current_mode.reward = LoadReward("Result/PVE/reward_pve", "reward_pve");
        }

        if (current_mode.check == null)
        {
            current_mode.check = LoadCheck("Result/PVE/check_pve", "check_pve");
        }
    }

    void AddUI_PVP()
    {
        if (current_mode.result == null)
        {
            current_mode.result = LoadResult("Result/PVP/result_pvp", "result_pvp");
        }

        if (current_mode.reward == null)
        {

            current_mode.reward = LoadReward("Result/PVP/reward_pvp", "reward_pvp");
        }

        if (current_mode.check == null)
        {
            current_mode.check = LoadCheck("Result/PVP/check_pvp", "check_pvp");
        }
    }

    /// <summary>
    /// Daily loads no check panel, so CheckOK returns false for it.
    /// </summary>
    void AddUI_Daily()
    {
        if (current_mode.result == null)
        {
            current_mode.result = LoadResult("Result/Daily/result_daily", "result_daily");
        }

        if (current_mode.reward == null)
        {
            current_mode.reward = LoadReward("Result/Daily/reward_daily", "reward_daily");
        }
    }

    void AddUI_CVC()
    {
        if (current_mode.result == null)
        {
            current_mode.result = LoadResult("Result/CVC/result_cvc", "result_cvc");
        }

        if (current_mode.reward == null)
        {
            current_mode.reward = LoadReward("Result/CVC/reward_cvc", "reward_cvc");
        }

        if (current_mode.check == null)
        {
            current_mode.check = LoadCheck("Result/CVC/check_cvc", "check_cvc");
        }
    }

    /// <summary>
    /// Defence, like Daily, loads no check panel.
    /// </summary>
    void AddUI_Defence()
    {
        if (current_mode.result == null)
        {
            current_mode.result = LoadResult("Result/Defence/result_defence", "result_defence");
        }

        if (current_mode.reward == null)
        {
            current_mode.reward = LoadReward("Result/Defence/reward_defence", "reward_defence");
        }
    }

    /// <summary>
    /// Result panels go under the manager's "result/LeftGroup", rewards under "result/RightGroup"
    /// and checks under "check".
    /// </summary>
    UI_Result.Result.Result_Base LoadResult(string path, string name)
    {
        return LoadPrefab<UI_Result.Result.Result_Base>(UIResult_Manager.instance.transform.FindChild("result/LeftGroup").transform, path, name);
    }

    UI_Result.Reward.Reward_Base LoadReward(string path, string name)
    {
        return LoadPrefab<UI_Result.Reward.Reward_Base>(UIResult_Manager.instance.transform.FindChild("result/RightGroup").transform, path, name);
    }

    UI_Result.Check.Check_Base LoadCheck(string path, string name)
    {
        return LoadPrefab<UI_Result.Check.Check_Base>(UIResult_Manager.instance.transform.FindChild("check").transform, path, name);
    }

    /// <summary>
    /// Instantiates the prefab at path and parents it, then zeroes its local position and sets unit
    /// local scale so it sits at the parent's origin. It renames the instance to prefabname,
    /// replacing the "(Clone)" suffix Unity adds. It returns the instance's component T, which is
    /// null if the prefab has none.
    /// </summary>
    T LoadPrefab<T>(Transform parent, string path, string prefabname) where T : MonoBehaviour
    {
        var obj = JalroRio.ResourceLoader.GetPrefab( ResourceLoader.DATA.UI, path) as GameObject;
        obj = GameObject.Instantiate(obj) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.name = prefabname;

        return obj.GetComponent<T>();
    }

    /// <summary>
    /// Hides the avatar, win effect, both buttons and both titles. It then closes every panel and,
    /// if present, the stamina view, so the screen can show the next result.
    /// </summary>
    public void Reset()
    {
        this.uiUnitAvatar.gameObject.SetActive(false);
        this.effect_Win.gameObject.SetActive(false);
        this.nextButton.gameObject.SetActive(false);
        this.skipButton.gameObject.SetActive(false);

        this.titleEffectVictory.SetActive(false);
        this.titleEffectDefeat.SetActive(false);

        if (current_mode != null)
        {
            current_mode.AllClosed();
        }

        if (null != m_viewStemina)
            m_viewStemina.Close(true);

        Destroy(this.effTop);
    }

    /// <summary>
    /// Spawns the avatar and shows its muzzle effect only when the UnitEffectShow flag for this
    /// result is set. For example, a WIN with showWin false hides the effect. Avatars without
    /// UnitEffectShow skip this step.
    /// </summary>
    public void AvatarSpawn( string prefabname, UIResult_Manager.BattleResult battle_result)
    {
        uiUnitAvatar.Spawn(prefabname, -1);
        if (uiUnitAvatar.getAvatar != null && uiUnitAvatar.getAvatar.GetComponent<UnitEffectShow>() != null)
        {
            UnitEffectShow effshow = uiUnitAvatar.getAvatar.GetComponent<UnitEffectShow>();
            if ((battle_result == UIResult_Manager.BattleResult.WIN && effshow.showWin) ||
                (battle_result == UIResult_Manager.BattleResult.LOSE && effshow.showLose) ||
                (battle_result == UIResult_Manager.BattleResult.RESULT && effshow.showResult))
            {
                effshow.ShowEffect(true, "FX_Muzzle");
            }
            else
            {
                effshow.ShowEffect(false, "FX_Muzzle");
            }
        }

        uiUnitAvatar.gameObject.SetActive(true);
    }

    /// <summary>
    /// WIN and RESULT both show the victory title, LOSE shows the defeat title, and any other value
    /// shows neither.
    /// </summary>
    public void Set_Title(UIResult_Manager.BattleResult result)
    {
        if (result == UIResult_Manager.BattleResult.WIN)       // victory
        {
            titleEffectVictory.SetActive(true);
            // Invoke looks the method up by its name string, so renaming PauseVictoryEffect
            // silently stops the 5-second freeze.
            Invoke("PauseVictoryEffect", 5f);
        }
        else if (result == UIResult_Manager.BattleResult.LOSE) // lose
        {
            titleEffectDefeat.SetActive(true);
        }
        else if (result == UIResult_Manager.BattleResult.RESULT)
        {
            titleEffectVictory.SetActive(true);
            Invoke("PauseVictoryEffect", 5f);
        }
    }


    /// <summary>
    /// 타이틀 이펙트 작동 중지.
    /// </summary>
    void PauseVictoryEffect()
    {
        // Pauses rather than stops each particle system under the victory title's target, so the
        // particles stay frozen on screen.
        foreach (ParticleSystem ps in titleEffectVictory.Target.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Pause();
        }
    }

    /// <summary>
    /// Sets skip first, then next. Box stages use (true,false), stages offering next use
    /// (false,true), and hidden phases use (false,false).
    /// </summary>
    void SetBtnState(bool skip_state, bool next_state)
    {
        SkipBtn_State(skip_state);
        NextBtn_State(next_state);
    }

    #region Button onClicked

    public void NextBtn_State(bool isState)
    {
        nextButton.gameObject.SetActive(isState);
    }

    /// <summary>
    /// activeInHierarchy is false whenever a parent is inactive, even if the button's own active
    /// flag is true.
    /// </summary>
    public bool Get_NextBtn_State()
    {
        return nextButton.gameObject.activeInHierarchy;
    }

    public void SkipBtn_State(bool isState)
    {
        skipButton.gameObject.SetActive(isState);
    }

    public bool Get_SkipBtn_State()
    {
        return skipButton.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Stops the pending win effect, destroys effTop, hides both buttons and asks the manager to
    /// advance. The timed stages call this at their end as well.
    /// </summary>
    public void onClicked_NextBtn()
    {
        if(coroutineWinEffect != null)
            StopCoroutine(coroutineWinEffect);

        Destroy(effTop);
        SetBtnState(false, false);
        manager.remove_Event();
    }

    /// <summary>
    /// Stops every coroutine running on the manager, fast-forwards the treasure slots, then
    /// advances. Coroutines started on this component, such as the win effect, are not stopped
    /// here.
    /// </summary>
    public void onClicked_SkipBtn()
    {
        manager.StopAllCoroutines();
        tresurebox.SlotSkip();
        manager.remove_Event();
    }
    #endregion

    /// <summary>
    /// Turning on plays the victory or defeat animation based on manager.battleResult; RESULT plays
    /// neither. Turning off sets the muzzle effect back to shown and then despawns the avatar.
    /// </summary>
    public void avatarOnOff(bool state)
    {
        uiUnitAvatar.transform.parent.gameObject.SetActive(state);

        if (state)
        {
            if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                uiUnitAvatar.PlayVictory();
            else if (manager.battleResult == UIResult_Manager.BattleResult.LOSE)
                uiUnitAvatar.PlayDefeat();
        }
        else
        {
            if (uiUnitAvatar.getAvatar != null && uiUnitAvatar.getAvatar.GetComponent<UnitEffectShow>() != null)
            {
                UnitEffectShow effshow = uiUnitAvatar.getAvatar.GetComponent<UnitEffectShow>();
                effshow.ShowEffect(true, "FX_Muzzle");
            }
            uiUnitAvatar.Despawn();
        }
    }

    /// <summary>
    /// Same as Set_Title, plus the manager's result sound.
    /// </summary>
    public void set_Title(UIResult_Manager.BattleResult result)
    {
        Set_Title(result);
        manager.PlaySound();
    }

    #region boxOpen
    /// <summary>
    /// Box stage: closes the result and reward panels and the stamina view, removes the avatar, and
    /// opens the treasure box. Timeline: skip visible for 3 s, both buttons hidden for 0.5 s, then
    /// auto-advance, 3.5 s in all.
    /// </summary>
    public IEnumerator Common_Tresure_BoxOpen()
    {
        current_mode.Closed();
        m_viewStemina.Close(true);

        avatarOnOff(false);
        tresurebox.gameObject.SetActive(true);
        tresurebox.Open();

        // 다음 버튼이 가운데 위치하게 되면 슬롯에 물량이 있을 시에 
        // next BTN이 인식 오류
        SetBtnState(true, false);
        yield return YieldInsturctionCache.WaitForSeconds(3f);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);

        onClicked_NextBtn();
    }

    /// <summary>
    /// Shows only the next button and auto-advances after wait_time seconds.
    /// </summary>
    public IEnumerator Common_WaitNext(float wait_time)
    {
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(wait_time);
        onClicked_NextBtn();
    }
    #endregion

    #region Open
    /// <summary>
    /// Opens the select menu with both buttons hidden, waits 0.5 s, then shows the check panel for
    /// 3 s when CheckOK is true. It calls remove_Event directly instead of onClicked_NextBtn, so
    /// the win effect and effTop are left untouched.
    /// </summary>
    public IEnumerator Common_Select_Open()
    {
        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }


    /// <summary>
    /// Win stage: opens result and reward with the box count, shows the stamina view and avatar,
    /// and starts the win effect. Buttons stay hidden for 1 s, then next shows for 3 s, and the
    /// stage auto-advances after 4 s in all.
    /// </summary>
    public IEnumerator PVP_WIN_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        coroutineWinEffect = StartCoroutine(ShowWinEffect());
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    /// <summary>
    /// Same 1 s hidden, 3 s next timeline as the win stage, without the win effect.
    /// </summary>
    public IEnumerator PVP_Lose_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    /// <summary>
    /// Unlike the other box-open routines, this one keeps the next button visible during the last
    /// 0.5 s before auto-advancing.
    /// </summary>
    public IEnumerator PVP_Tresure_BoxOpen()
    {
        current_mode.Closed();
        m_viewStemina.Close(true);
        avatarOnOff(false);
        tresurebox.gameObject.SetActive(true);
        tresurebox.Open();

        // 다음 버튼이 가운데 위치하게 되면 슬롯에 물량이 있을 시에 
        // next BTN이 인식 오류
        SetBtnState(true, false);

        yield return YieldInsturctionCache.WaitForSeconds(3f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);

        onClicked_NextBtn();
    }

    /// <summary>
    /// Same flow as Common_Select_Open.
    /// </summary>
    public IEnumerator PVP_Select_Open()
    {
        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }



    // PVE
    public IEnumerator PVE_Win_Open()
    {
        // PVE stages repeat the PVP timelines: 4 s for win and lose, 3.5 s for the box stage.
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        coroutineWinEffect = StartCoroutine(ShowWinEffect());
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);        

        onClicked_NextBtn();
    }

    public IEnumerator PVE_Lose_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    public IEnumerator PVE_Tresure_BoxOpen()
    {
        current_mode.Closed();
        m_viewStemina.Close(true);
        avatarOnOff(false);
        tresurebox.gameObject.SetActive(true);
        tresurebox.Open();

        // 다음 버튼이 가운데 위치하게 되면 슬롯에 물량이 있을 시에 
        // next BTN이 인식 오류
        SetBtnState(true, false);

        yield return YieldInsturctionCache.WaitForSeconds(3f);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);

        onClicked_NextBtn();
    }

    public IEnumerator PVE_Select_Open()
    {
        // Activates the tutorial manager only when no tutorial is running and its CheckTutorial
        // flag is true.
        if (false == GlobalFunction.IsTutorial && SingletonBase<UIManager>.Instance.Get<UITutorialManager>().CheckTutorial)
        {
            SingletonBase<UIManager>.Instance.Activate<UITutorialManager>();
        }

        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }

    // Daily
    public IEnumerator Daily_Win_Open()
    {
        // Daily stages follow the same timelines. Daily has no check panel, so Daily_Select_Open
        // only waits 0.5 s before remove_Event.
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        coroutineWinEffect = StartCoroutine(ShowWinEffect());
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    public IEnumerator Daily_Lose_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    public IEnumerator Daily_Tresure_BoxOpen()
    {
        current_mode.Closed();
        m_viewStemina.Close(true);

        avatarOnOff(false);
        tresurebox.gameObject.SetActive(true);
        tresurebox.Open();

        // 다음 버튼이 가운데 위치하게 되면 슬롯에 물량이 있을 시에 
        // next BTN이 인식 오류
        SetBtnState(true, false);

        yield return YieldInsturctionCache.WaitForSeconds(3f);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);

        onClicked_NextBtn();
    }

    public IEnumerator Daily_Select_Open()
    {
        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }

    // Clan
    public IEnumerator ClanWar_Win_Open()
    {
        // Same 1 s hidden, 3 s next timeline as the other win stages, with the win effect started.
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        coroutineWinEffect = StartCoroutine(ShowWinEffect());
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    public IEnumerator ClanWar_Lose_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(true);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);
        onClicked_NextBtn();
    }

    public IEnumerator ClanWar_Select_Open()
    {
        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }

    // Defence
    public IEnumerator Defence_Win_Open()
    {
        // Defence stages pass false to avatarOnOff, so the avatar panel is hidden and any avatar
        // despawned while the result shows; the win effect still starts.
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(false);
        coroutineWinEffect = StartCoroutine(ShowWinEffect());
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);
        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    public IEnumerator Defence_Lose_Open()
    {
        current_mode.Open(manager.battleMode, manager.battleResult, tresurebox.getAddBox);
        m_viewStemina.Open(manager.battleMode, manager.battleResult);

        avatarOnOff(false);
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(1f);

        SetBtnState(false, true);
        yield return YieldInsturctionCache.WaitForSeconds(3f);

        onClicked_NextBtn();
    }

    /// <summary>
    /// Defence has no check panel, so this reduces to opening the select menu, a 0.5 s wait and
    /// remove_Event.
    /// </summary>
    public IEnumerator Defence_Select_Open()
    {
        selectmenu.Open();
        SetBtnState(false, false);
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        if (current_mode.CheckOK())
        {
            current_mode.CheckOpen();
            yield return YieldInsturctionCache.WaitForSeconds(3f);
            current_mode.CheckClosed();
        }
        UIResult_Manager.instance.remove_Event();
    }

    #endregion

    #region Wait
    /// <summary>
    /// Named durations matching the waits used above: 1 s before next appears, and 3 s each for the
    /// win, lose, box and check views.
    /// </summary>
    public const float kOpenWaitTime = 1f;
    public const float kWinWaitTime = 3f;
    public const float kLoseWaitTime = 3f;
    public const float kBoxOpenTime = 3f;
    public const float kCheckViewTime = 3f;
    #endregion
    // 승리시 이펙트 
    IEnumerator ShowWinEffect()
    {
        yield break;
    }
}
