/*
 * Logs the player out after too long without input, or after too long in the background. Init
 * reads the limits and per-context switches from TableDefineConst once. SetState picks the current
 * context and restarts the idle count. Update adds unscaled time while no touch is active, and
 * OnApplicationPause measures wall-clock time spent away. When either passes its limit,
 * ShowTimeoutPopup freezes time, closes the socket and shows an OK popup whose callback restarts
 * the game.
 */
using UnityEngine;
using JalroRio;

public class AutoLogout : SingletonBase<AutoLogout>
{
    /// <summary>
    /// NONE turns off both timers; PAYMENT and AD count only when their table switch is on.
    /// </summary>
    public enum AUTO_LOGOUT_STATE
    {
        NONE,
        NORMAL,
        PAYMENT,
        AD,
    }

    bool isInit = false;
    bool isPaymentLogoutEnable = false;
    bool isAdLogoutEnable = false;

    AUTO_LOGOUT_STATE state = AUTO_LOGOUT_STATE.NONE;
    /// <summary>
    /// Defaults in seconds (300 idle, 180 asleep), kept if Init never runs or the table gives zero
    /// or less.
    /// </summary>
    float AUTO_LOGOUT = 5 * 60;
    float SLEEP_LOGOUT = 3 * 60;

    float logoutTimer = 0f;
    System.DateTime sleepTime;


    /// <summary>
    /// Runs once; table values replace the defaults only when positive, and each logout switch is
    /// on only when its value is exactly 1.
    /// </summary>
    public void Init()
    {
        if (isInit == false)
        {
            isInit = true;
            logoutTimer = 0f;

            TableDefineConst tblDefine = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

            int noActionTime = tblDefine.GetValue("NOACTION_LOGOUT_TIME");
            if (noActionTime > 0)
            {
                AUTO_LOGOUT = noActionTime;
            }

            int sleepTime = tblDefine.GetValue("SLEEP_LOGOUT_TIME");
            if (sleepTime > 0)
            {
                SLEEP_LOGOUT = sleepTime;
            }

            isPaymentLogoutEnable = tblDefine.GetValue("PAYMENT_LOGOUT") == 1;
            isAdLogoutEnable = tblDefine.GetValue("AD_LOGOUT") == 1;
        }
    }

    void Update()
    {
        UpdateAutoTimer();
    }

    private void OnApplicationPause(bool pause)
    {
        Debug.Log("AutoLogout Pause : " + pause);
        UpdateSleepTimer(pause);
    }

    /// <summary>
    /// Resetting the timer means a new context starts counting from zero rather than inheriting
    /// idle time.
    /// </summary>
    public void SetState(AUTO_LOGOUT_STATE newState)
    {
        state = newState;
        logoutTimer = 0;

        Debug.Log("AutoLogout : " + state);
    }

    // 자동로그아웃 시간 Update
    public void UpdateAutoTimer()
    {
        // Same gating as UpdateSleepTimer: NONE, or a disabled PAYMENT/AD context, counts nothing.
        switch (state)
        {
            case AUTO_LOGOUT_STATE.NONE:
                return;

            case AUTO_LOGOUT_STATE.NORMAL:
                break;

            case AUTO_LOGOUT_STATE.PAYMENT:
                if (isPaymentLogoutEnable == false)
                {
                    return;
                }
                break;

            case AUTO_LOGOUT_STATE.AD:
                if (isAdLogoutEnable == false)
                {
                    return;
                }
                break;
        }


        // Unscaled time keeps counting even when Time.timeScale is 0.
        logoutTimer += Time.unscaledDeltaTime;

        // 터치중일때는 초기화
        if (TouchScript.TouchManagerInstance.Instance.ActiveTouches.Count > 0)
        {
            logoutTimer = 0f;
        }

        // With AUTO_LOGOUT at 300, the popup appears once more than 300 s pass without a touch,
        // and the count restarts.
        if (logoutTimer > AUTO_LOGOUT)
        {
            logoutTimer = 0f;
            ShowTimeoutPopup();
        }
    }

    private void UpdateSleepTimer(bool pause)
    {
        switch (state)
        {
            case AUTO_LOGOUT_STATE.NONE:
                return;

            case AUTO_LOGOUT_STATE.NORMAL:
                break;

            case AUTO_LOGOUT_STATE.PAYMENT:
                if (isPaymentLogoutEnable == false)
                {
                    return;
                }
                break;

            case AUTO_LOGOUT_STATE.AD:
                if (isAdLogoutEnable == false)
                {
                    return;
                }
                break;
        }

        // On pause, the time is recorded and the idle count cleared. On resume, a gap longer than
        // SLEEP_LOGOUT (for example 200 s against 180) shows the popup.
        if (pause == true)
        {
            sleepTime = System.DateTime.Now;
            logoutTimer = 0f;
        }
        else
        {
            if ((System.DateTime.Now - sleepTime).TotalSeconds > SLEEP_LOGOUT)
            {
                ShowTimeoutPopup();
            }
        }

        Debug.Log("AutoLogout UpdateSleepTimer : " + pause.ToString());
    }

    public void ShowTimeoutPopup()
    {
        // Timeouts are ignored during the tutorial.
        if (GlobalFunction.IsTutorial == true)
        {
            return;
        }

        // Freezes scaled game time and drops the socket connection before asking the player to
        // confirm.
        Time.timeScale = 0;

        SingletonBase<SocketIOManager>.Instance.Close();

        PopupManager.instance.AddPopup(
            181001,
            10170049,
            PopupManager.POPUPTYPE.OK,
            new EventDelegate(new EventDelegate.Callback(ShowTimeoutPopupCallback)), null,
            true, UIBackgroundControl.EBackground_Type.COMMON);
    }

    private void ShowTimeoutPopupCallback()
    {
        // Restores normal time before starting GameMain.StartGame as a coroutine on this
        // singleton.
        Time.timeScale = 1;
        StartCoroutine(GlobalBase<GameMain>.Instance.StartGame());
    }
}
