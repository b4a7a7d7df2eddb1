using UnityEngine;
using System.Collections;

/// <summary>
/// Class to handle the Clan war recon scene UI.
/// </summary>
public class UIClanWarRecon : JalroRio.UICommonBase
{
	// ------------------------------------------------------------------------
	// const

	/// <summary>
	/// 대기시간
	/// </summary>
	const float	WaitTime = 30.0f;

	// ------------------------------------------------------------------------
	// UI 

	/// <summary>
	/// 스테이지 번호
	/// </summary>
	private UILabel m_lblStageNum = null;
	/// <summary>
	/// 유저네임
	/// </summary>
	private UILabel m_lblUserName = null;
	/// <summary>
	/// 정복가능스테이지
	/// </summary>
	private UILabel m_lblMaxStage = null;

	/// <summary>
	/// 나의마을로 가기 버튼
	/// </summary>
	private UIButton m_btnMyTown = null;
	/// <summary>
	/// 공격 버튼
	/// </summary>
	private UIButton m_btnAttack = null;
	/// <summary>
	/// 스킵 시간
	/// </summary>
	private UILabel m_lblRemainTime = null;

    private UIDeck m_deckInfo = null;

	// ------------------------------------------------------------------------

	/// <summary>
	/// 대기시간 타이머
	/// </summary>
	private float m_remainTime = 0.0f;
	/// <summary>
	/// 타이머 유지
	/// </summary>
	private bool m_holdRemainTime = false;


	// ------------------------------------------------------------------------
	// Init

	/// <summary>
	/// Activate the scene.
	/// </summary>
	/// <param name="args">Add step data to be resumed at this point even with null.</param>
	internal override void Activate(params object[] args)
	{
		// SetLobby below runs Init, which loads m_deckInfo, so it must run before the deck is
		// opened.
		base.Activate(args);

        // lobby.
        SetLobby();

		// deck.
		m_deckInfo.Open(true);

		// camera.
		Camera cam = GameMain.Instance.mainCamera;
		// The orthographic size is set to the y value of CameraMove.zoomMinMax before
		// StartDirection(0, 0).
		float size = GameMain.Instance.mainCamera.GetComponent<CameraMove>().zoomMinMax.y;
		GameMain.Instance.mainCamera.orthographicSize = size;
		cam.orthographicSize = size;
		GameMain.Instance.mainCamera.GetComponent<CameraMove>().StartDirection(0, 0);

		// ui.
        CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER, 10050007);//클랜전
		CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.NONE);
		// Back input from the common layer goes to this scene's OnClickBack.
		CommonLayer.onClickBack = this.OnClickBack;

		// sound.
		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_CVC_BATTLE);

        // timer.
        StartCoroutine(Coroutine_SkipTimer());
	}

	/// <summary>
	/// Deactivate the scene.
	/// </summary>
	internal override void Deactivate()
	{
		base.Deactivate();

		// References are dropped after base deactivation. Release does nothing when Init never
		// ran.
		Release();
	}

	/// <summary>
	/// Initialize.
	/// </summary>
	protected override void Init()
	{
		if (IsInit.Equals(false))
		{
			base.Init();

			// stage
			Transform anchor = base.transform.FindChild("Anim");
			m_deckInfo = UIDeck.LoadPrefab(anchor);
            m_lblStageNum = JalroRio.UITool.FindComponent<UILabel>(anchor, "Anchor_TopLeft/StageState/lblStageNumber");
            m_lblUserName = JalroRio.UITool.FindComponent<UILabel>(anchor, "Anchor_TopLeft/StageState/lblUserName");
            m_lblMaxStage = JalroRio.UITool.FindComponent<UILabel>(anchor, "Anchor_TopLeft/StageState/lblMaxStage");

			m_btnMyTown = JalroRio.UITool.FindComponent<UIButton>(anchor, "Anchor_BottomRight/Anim/btnMyTown");
			m_btnAttack = JalroRio.UITool.FindComponent<UIButton>(anchor, "Anchor_BottomRight/Anim/btnAttack");
			// The remaining-time label is a child of the attack button.
			m_lblRemainTime = JalroRio.UITool.FindComponent<UILabel>(m_btnAttack, "lblRemainTime");
			// delegate
			EventDelegate.Set(m_btnMyTown.onClick, new EventDelegate(this.OnClick_MyTown));
			// EventDelegate.Set replaces any existing onClick handlers instead of adding to them.
			EventDelegate.Set(m_btnAttack.onClick, new EventDelegate(this.OnClick_Battle));
		}
	}

	/// <summary>
	/// Release.
	/// </summary>
	public override void Release()
	{
        // m_deckInfo exists only after Init, so release runs only when initialized.
        if (IsInit)
		{
			m_deckInfo.Release();
			m_deckInfo = null;

			// object.
			m_lblStageNum = null;
            m_lblUserName = null;
            m_lblMaxStage = null; 

			m_btnMyTown = null;
			m_btnAttack = null;
			m_lblRemainTime = null;
		}

		base.Release();
	}
	
	/// <summary>
	/// Play UI animation.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	/// <param name="force">Force it to be animated.</param>
	public override void PlayAnim(bool isActive, bool force = false)
	{
		base.PlayAnim(isActive, force);
		if (m_deckInfo != null)
		{
			m_deckInfo.PlayAnim(isActive, force);
		}
	}

	/// <summary>
	/// Get UI animation playing time by status.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public override float GetAnimTime(bool isActive)
	{
		float animatedTime = base.GetAnimTime(isActive);
		// Returns the longer of the page's own animation and the deck's animation.
		animatedTime = UnityEngine.Mathf.Max(animatedTime, m_deckInfo.GetAnimTime(IsActivate));
		return animatedTime;
	}

    /// <summary>
    /// 대기시간
    /// </summary>
    IEnumerator Coroutine_SkipTimer()
    {
        // Counts down WaitTime (30) in 0.1 steps, about 300 ticks. While the leave popup holds the
        // timer or a deck popup is open, it waits frame by frame without decrementing.
        m_holdRemainTime = false;

        m_remainTime = WaitTime;
        SetRemainTime();

        float tick = 0.1f;
        while (m_remainTime > 0.0f)
        {
            if (m_holdRemainTime || m_deckInfo.IsOpenPopup())
            {
                yield return YieldInsturctionCache.WaitForEndOfFrame;
            }
            else
            {
                yield return YieldInsturctionCache.WaitForSeconds(tick);

                m_remainTime -= tick;
                SetRemainTime();
            }
        }

        // At zero the attack button receives OnClick as if tapped, which runs OnClick_Battle. That
        // method still returns early if isDisableBackButton is set.
        m_btnAttack.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }


    // ------------------------------------------------------------------------
    // Logic

    /// <summary>
    /// 전투화면 진입
    /// </summary>
    public void SetLobby()
    {
        Init();

        SetStageInfo();

        UIManager.Instance.Get<UIHUD>().SetActive(true);

        PlayAnim(true, true);

        // Re-enables the back, leave and attack handlers after setup.
        isDisableBackButton = false;
    }

    /// <summary>
    /// 정복 중인 스테이지 정보 셋팅
    /// </summary>
    private void SetStageInfo()
    {
        // 스테이지 번호
        m_lblStageNum.text = string.Format(GlobalFunction.GetString(10050135), Clan.ClanFunction.GetWar_ClearStage()+1);
        // 유저네임
        m_lblUserName.text = string.IsNullOrEmpty(UserDataManager.Instance.target.User_Name) ? GlobalFunction.GetString(10050141) : UserDataManager.Instance.target.User_Name;
        // 정복 최대 스테이지
        m_lblMaxStage.text = string.Format(GlobalFunction.GetString(10050135), Clan.ClanFunction.GetWar_MaxStage());
    }

    /// <summary>
    /// 스킵시간 표시
    /// </summary>
    private void SetRemainTime()
    {
        // The remaining time is truncated to whole units, so 29.95 displays as 29.
        m_lblRemainTime.text = JalroRio.UITool.ConvertTimeText((int)m_remainTime, false, 10050142, JalroRio.UITool.ETIME_BASE_PART.SECOND);
    }


	/// <summary>
	/// 나가기 OK
	/// </summary>
    /// <param name="clan_page">나갈 클랜 페이지</param>
	private void CheckOKLeavePage(UIClan.ECLAN_PAGE clan_page)
	{
		PopupManager.instance.Close();

        // EXIT goes to the main lobby. Any other page returns to the clan war page. Coroutines are
        // stopped first, so the countdown cannot auto-attack during the scene change.
        if (clan_page.Equals(UIClan.ECLAN_PAGE.EXIT))
        {
            // 메인로비이동
            StopAllCoroutines();
		    ChangeScene(GameMain.SCENE.LOBBY);
        }
        else
        {
            StopAllCoroutines();
		    ChangeScene(GameMain.SCENE.CLAN, UIClan.ECLAN_PAGE.CLAN_WAR);
        }
	}

	/// <summary>
	/// 나가기 Cancel
	/// </summary>
	private void LeavePageCancel()
	{
		// Cancel re-enables the buttons and resumes the countdown.
		PopupManager.instance.Close();
		isDisableBackButton = false;
        m_holdRemainTime = false;
	}

	// ------------------------------------------------------------------------
    // Event.
    /// <summary>
    /// 나의마을로 가기 버튼 이벤트
    /// </summary>
    public void OnClick_MyTown()
    {
        // Ignored while another action is pending. The flag and the timer hold stay set until OK
        // or Cancel.
        if (isDisableBackButton) return;
        isDisableBackButton = true;
        m_holdRemainTime = true;

        // CheckOKLeavePage is bound by name, so the string must match the method. Its single
        // parameter is the page to leave to.
        EventDelegate okDele = new EventDelegate(this, "CheckOKLeavePage");
        okDele.parameters[0] = new EventDelegate.Parameter(UIClan.ECLAN_PAGE.EXIT);
        EventDelegate cancelDele = new EventDelegate(this.LeavePageCancel);
        PopupManager.instance.AddPopup(10130032, 10050145, PopupManager.POPUPTYPE.OK_CANCEL, okDele, cancelDele, true);
    }

    /// <summary>
    /// 공격 버튼
    /// </summary>
    public void OnClick_Battle()
    {
        // The flag is set so back, my town and a second attack are ignored while enemy prefabs
        // load.
        if (isDisableBackButton) return;
        isDisableBackButton = true;

        BattleManager.Instance.battleMode = UIResult_Manager.BattleMode.CVC;
        BattleManager.Instance.isPlayingBattle = true;

        string[] loadBeeNames = UserDataManager.Instance.GetLoadEnemyPrefabNames();
        // The scene changes only after Load_Enemy invokes the callback.
        StartCoroutine(UnitPool.Instance.Load_Enemy(loadBeeNames, () =>
        {
            ChangeScene(GameMain.SCENE.BATTLE_CLAN);
        }));
    }

    /// <summary>
    /// 빽 버튼
    /// </summary>
	public override void OnClickBack()
	{
		if (isDisableBackButton) return;

        // With a deck popup open, back closes that popup instead of leaving.
        if (m_deckInfo.IsOnPopup())
		{
			m_deckInfo.OnClickBack();
		}
		else
		{
			// RemoveAll runs before the confirmation popup, so it takes effect even if the player
			// cancels.
			CommanderManager.instance.RemoveAll();
			isDisableBackButton = true;
            m_holdRemainTime = true;

            EventDelegate okDele = new EventDelegate(this, "CheckOKLeavePage");
            // Back leaves to the clan war page, while my town passes EXIT and goes to the lobby.
            okDele.parameters[0] = new EventDelegate.Parameter(UIClan.ECLAN_PAGE.CLAN_WAR);
            EventDelegate cancelDele = new EventDelegate(this.LeavePageCancel);
            PopupManager.instance.AddPopup(10130032, 10050145, PopupManager.POPUPTYPE.OK_CANCEL, okDele, cancelDele, true);
        }
    }
}
