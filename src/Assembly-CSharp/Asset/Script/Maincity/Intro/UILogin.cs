/*
 * Runs the login flow as a state machine in SetState. login_step records the current step so the
 * touch-to-start, policy and response handlers know what to do. A saved user index goes straight
 * to CAN_START. Otherwise the player picks a platform and the platform ID is fetched. Guests
 * confirm a popup and reach CREATE_ID, while other platforms ask the server through a join check
 * whether to create an account or start. CREATE_ID shows the policy, then touch-to-start opens
 * avatar selection. In CAN_START, touch-to-start requests login, then the policy if it is not yet
 * accepted, then the tutorial or the lobby.
 */
using System;
using JalroRio;
using LitJson;
using UI_Intro;
using UnityEngine;

public class UILogin : UIBase
{
	private enum ELogin_Step
	{
		CHECK_SAVED_ID,
		PLATFORM_SELECT,
		JOIN_CHECK,
		CREATE_ID,
		CAN_START,
		PATCH
	}

	public Transform transTopLeft;

	private UIPlatformSelect m_platformSelect;

	private GameObject changeScene;

	private GameObject objDevelopStep;

	private UIPolicy m_policy;

	/// <summary>
	/// Set first in SetState, so when a case calls SetState again, the later step is the one that
	/// remains.
	/// </summary>
	private ELogin_Step login_step;

	/// <summary>
	/// Candidate ID and platform, written to UserDataManager only when touch-to-start is pressed.
	/// </summary>
	private string tryLoginID;

	private Global.LOGIN_PLATFORM tryLoginPlatform;

	protected UIPolicy Policy
	{
		get
		{
			// The policy panel is created on first access from the Intro/Policy prefab. It is
			// parented here with its local position, rotation and scale reset, and its confirm and
			// cancel callbacks are wired.
			if (m_policy == null)
			{
				GameObject gameObject = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Intro/Policy");
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localRotation = Quaternion.identity;
				gameObject.transform.localScale = Vector3.one;
				m_policy = gameObject.GetComponent<UIPolicy>();
				m_policy.onDelConfirm = OnDelPolicyOK;
				m_policy.onDelCancel = OnDelPolicyCancel;
				if (m_policy == null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
			return m_policy;
		}
	}

	protected override void Init()
	{
		if (!IsInit.Equals(false))
		{
			return;
		}
		base.Init();
		// Init runs once. The platform picker and the touch-to-start button start hidden, and all
		// sprites under the top-left anchor are hidden.
		m_platformSelect = UITool.FindComponent<UIPlatformSelect>(this, "PlatformSelect");
		m_platformSelect.onPlatformSelect = OnClickPlatformSelect;
		m_platformSelect.Close(true);
		changeScene = UITool.FindGameObject(this, "TouchToStart");
		changeScene.SetActive(false);
		UIButton uIButton = UITool.FindComponent<UIButton>(changeScene, "btnTouchToStart");
		EventDelegate.Set(uIButton.onClick, new EventDelegate(OnClickChangeScene));
		UISprite[] componentsInChildren = transTopLeft.GetComponentsInChildren<UISprite>();
		foreach (UISprite uISprite in componentsInChildren)
		{
			uISprite.gameObject.SetActive(false);
		}
	}

	internal override void Activate(params object[] args)
	{
		base.Activate(args);
		SetState(ELogin_Step.CHECK_SAVED_ID);
	}

	private void UpdateSavedData()
	{
	}

	private void UpdateInputData()
	{
	}

	private void SetState(ELogin_Step set_state)
	{
		login_step = set_state;
		switch (set_state)
		{
		case ELogin_Step.CHECK_SAVED_ID:
		{
			SetUIChangeScene(false);
			SetUISelectPlatform(false);
			UpdateSavedData();
			string user_IDX = GlobalBase<UserDataManager>.Instance.User_IDX;
			// A saved user index means an earlier login, so the saved ID and platform are reused
			// and the flow skips to CAN_START.
			if (!string.IsNullOrEmpty(user_IDX))
			{
				tryLoginID = GlobalBase<UserDataManager>.Instance.User_ID;
				tryLoginPlatform = GlobalBase<UserDataManager>.Instance.Platform;
				UpdateInputData();
				SetState(ELogin_Step.CAN_START);
			}
			else
			{
				SetState(ELogin_Step.PLATFORM_SELECT);
			}
			break;
		}
		case ELogin_Step.PLATFORM_SELECT:
			// Choosing a platform again clears saved user data and resets the candidate to an
			// empty ID on the Guest platform.
			GlobalBase<UserDataManager>.Instance.ResetUserSaveData();
			tryLoginID = string.Empty;
			tryLoginPlatform = Global.LOGIN_PLATFORM.Guest;
			UpdateSavedData();
			UpdateInputData();
			SetUIChangeScene(false);
			SetUISelectPlatform(true);
			break;
		case ELogin_Step.JOIN_CHECK:
			// Guests never ask the server and always go to account creation.
			if (tryLoginPlatform == Global.LOGIN_PLATFORM.Guest)
			{
				SetState(ELogin_Step.CREATE_ID);
			}
			else
			{
				GlobalBase<UserDataManager>.Instance.RequestJoinCheck(tryLoginID, tryLoginPlatform, OnResponseJoinCheck);
			}
			break;
		case ELogin_Step.CREATE_ID:
			SetUIChangeScene(false);
			SetUISelectPlatform(false);
			// Accepting the policy opened here calls OnDelPolicyOK, which in this step shows
			// touch-to-start.
			Policy.Open(true);
			break;
		case ELogin_Step.CAN_START:
			SetUIChangeScene(true);
			SetUISelectPlatform(false);
			break;
		}
	}

	private void OnDestroy()
	{
		if (m_platformSelect != null)
		{
			m_platformSelect.Release();
		}
		m_platformSelect = null;
		changeScene = null;
	}

	private void SetUIChangeScene(bool isActive)
	{
		changeScene.SetActive(isActive);
	}

	private void SetUISelectPlatform(bool isActive)
	{
		// Skips when the picker is already in the requested state, so Open or Close is not
		// replayed.
		if (isActive == m_platformSelect.IsActive)
		{
			return;
		}
		if (isActive)
		{
			m_platformSelect.Open(true);
		}
		else
		{
			m_platformSelect.Close(true);
		}
	}

	private void OnClickPlatformSelect(Global.LOGIN_PLATFORM platform)
	{
		tryLoginPlatform = platform;
		UpdateInputData();
		GlobalBase<UserDataManager>.Instance.GetPlatformID(tryLoginPlatform, ResponseGetID);
	}

	private void ResponseGetID(bool isSuccess, string pUserID)
	{
		// A failed lookup or an empty ID sends the player back to platform selection.
		if (!isSuccess || string.IsNullOrEmpty(pUserID))
		{
			SetState(ELogin_Step.PLATFORM_SELECT);
			return;
		}
		tryLoginID = pUserID;
		UpdateInputData();
		switch (tryLoginPlatform)
		{
		// Unknown starts without a join check, Guest first asks for confirmation in a popup, and
		// every other platform goes through JOIN_CHECK.
		case Global.LOGIN_PLATFORM.Unknown:
			SetState(ELogin_Step.CAN_START);
			break;
		case Global.LOGIN_PLATFORM.Guest:
			PopupManager.instance.AddPopup(181001, 10170033, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(OnDelGuestPlay), new EventDelegate(OnDelGuestPlayCancel), true, UIBackgroundControl.EBackground_Type.COMMON);
			break;
		default:
			SetState(ELogin_Step.JOIN_CHECK);
			break;
		}
	}

	private void OnDelGuestPlay()
	{
		PopupManager.instance.Close(false);
		SetState(ELogin_Step.JOIN_CHECK);
	}

	private void OnDelGuestPlayCancel()
	{
		PopupManager.instance.Close(false);
		SetState(ELogin_Step.PLATFORM_SELECT);
	}

	private void OnClickChangeScene()
	{
		SetUIChangeScene(false);
		// Both steps store the candidate ID and platform. CREATE_ID then opens first avatar
		// selection, and CAN_START sends the login request. Other steps only hide the button.
		switch (login_step)
		{
		case ELogin_Step.CREATE_ID:
			GlobalBase<UserDataManager>.Instance.User_ID = tryLoginID;
			GlobalBase<UserDataManager>.Instance.Platform = tryLoginPlatform;
			UpdateSavedData();
			GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.FIRST_AVATARSELECT);
			break;
		case ELogin_Step.CAN_START:
			GlobalBase<UserDataManager>.Instance.User_ID = tryLoginID;
			GlobalBase<UserDataManager>.Instance.Platform = tryLoginPlatform;
			UpdateSavedData();
			GlobalBase<UserDataManager>.Instance.RequestLogin(OnResponseLogin);
			break;
		}
	}

	private void OnDelPolicyOK()
	{
		// In CREATE_ID, accepting only reveals touch-to-start. In CAN_START, reached after a login
		// without policy acceptance, it sends the policy request.
		switch (login_step)
		{
		case ELogin_Step.CREATE_ID:
			SetUIChangeScene(true);
			break;
		case ELogin_Step.CAN_START:
			GlobalBase<UserDataManager>.Instance.RequestPolicy(OnResponsePolicyYes);
			break;
		}
	}

	private void OnDelPolicyCancel()
	{
		SetState(ELogin_Step.PLATFORM_SELECT);
	}

	public override void OnClickBack()
	{
		base.OnClickBack();
		// Reading Policy creates the panel if it does not exist yet.
		if (Policy.IsActive)
		{
			Policy.OnClickBack();
		}
	}

	private void OnResponseJoinCheck(JsonData jsonData, int errorCode)
	{
		// On failure the step stays JOIN_CHECK and nothing else changes.
		if (!GlobalFunction.IsSuccess(jsonData, errorCode, false))
		{
			return;
		}
		if (jsonData.Keys.Contains("u_idx"))
		{
			GlobalBase<UserDataManager>.Instance.User_IDX = jsonData["u_idx"].ToString();
		}
		UpdateSavedData();
		// An empty user index after the check means no account exists yet, so one is created.
		// Otherwise the player can start.
		if (string.IsNullOrEmpty(GlobalBase<UserDataManager>.Instance.User_IDX))
		{
			SetState(ELogin_Step.CREATE_ID);
		}
		else
		{
			SetState(ELogin_Step.CAN_START);
		}
	}

	private void OnResponseLogin(JsonData jsonData, int errorCode)
	{
		// A successful login starts the game if the policy is already accepted, and otherwise
		// opens it. Error 90000201 returns to platform selection, and any other failure goes back
		// to CAN_START.
		if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
		{
			UpdateSavedData();
			if (GlobalBase<UserDataManager>.Instance.users.IsPolicy)
			{
				StartGame();
			}
			else
			{
				Policy.Open(true);
			}
		}
		else if (errorCode == 90000201)
		{
			SetState(ELogin_Step.PLATFORM_SELECT);
		}
		else
		{
			SetState(ELogin_Step.CAN_START);
		}
	}

	private void OnResponsePolicyYes(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
		{
			UpdateSavedData();
			StartGame();
		}
		else
		{
			SetState(ELogin_Step.PLATFORM_SELECT);
		}
	}

	private void StartGame()
	{
		// Forces a garbage collection before leaving the login screen. It then starts the tutorial
		// when the tutorial manager reports one is due, or else loads the lobby.
		GC.Collect();
		if (SingletonBase<UIManager>.Instance.Get<UITutorialManager>().CheckTutorial)
		{
			SingletonBase<UIManager>.Instance.Activate<UITutorialManager>();
		}
		else
		{
			GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
		}
	}
}
