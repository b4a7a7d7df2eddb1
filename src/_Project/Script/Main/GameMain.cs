/*
 * Drives the client from launch through patching and login, then between every screen. Start arms
 * cheat detection and loads local strings. It then asks the version server which build, patch and
 * game addresses apply, and the reply is routed through the PATCH scene. PATCH either sends the
 * user to the store, or downloads patches, waits for the maintenance check, loads game resources
 * and moves on to LOGIN. ChangeScene is the single entry for screen changes: it records the
 * previous and current scene and holds isChangeScene until a DoChangeScene case clears it. Each
 * case rebuilds the town, unit pools, bullets and UI it needs, and the class also owns two
 * background music sources and the user state that sets auto-logout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.Linq;
using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;
using System.IO;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using JalroRio;

public class GameMain : JalroRio.GlobalBase<GameMain>
{
	#region Define
	// 체크 버전
	enum CHECK_VER
	{
		/// <summary>
		/// LOW means the running app's version is below the compared version and HIGH that it is
		/// above. ERROR means either string did not split into three integer parts. The values are
		/// produced by CheckBuildVersion.
		/// </summary>
		LOW = 0,
		EQUAL,	
		HIGH,
		ERROR,	
	}
	// 씬
	public enum SCENE
	{
		/// <summary>
		/// NONE is the default value of currentScene, so PreviousScene reads NONE during the first
		/// transition.
		/// </summary>
		NONE,
		PATCH,
		LOGIN,				// 첫 로그인 또는 - 튜토리얼 이후 - 헤이븐, 캐릭터생성, 액트, 추가구매, 조각교환, 건설/강화, 스토리, 미니게임, 드랍스테이지, 피의전쟁유틸리티, 피의전쟁
		TUTORIAL_RECON,
		TUTORIAL_BATTLE,
		LOBBY,				// 헤이븐 - 타운, 리콘, 배틀, 리벤지
		FIRST_AVATARSELECT,
		AVATARMANAGEMENT,
		DECK,
		GACHA_SHOP,
		WORLD_MAP,
		STAGE,
		RECON,
		DUNGEON_DAILY,
		BATTLE_SEARCH,
		BATTLE,
		BATTLE_RESULT,
		BATTLE_SELECT,
		BATTLE_CLAN_RECON,
		BATTLE_CLAN,
		BATTLE_DAILY,
		RECORD_PLAY,
		OTHER_USER,
		BATTLE_REVENGE_RECON,
		BATTLE_REVENGE,
		CLAN,
		BATTLE_DEFENCE,
		DEFENCE_LOBBY,
	}
	public enum USER_STATE
	{
		HOME,
		RECON,
		BATTLE,
		BATTLE_END,
		REVENGE,
		/// <summary>
		/// NORMAL and LOBBY share HOME's value, so a comparison against any of the three is the
		/// same test.
		/// </summary>
		NORMAL = HOME,
		LOBBY = HOME,
	}
	#endregion 

	#region UNITY
	/// <summary>
	/// store is matched against the "store" field of each version server entry in
	/// OnResponseVersion; entries for other stores are skipped.
	/// </summary>
	public AppInitializer.VersionServer versionServer;
	public AppInitializer.Store store;
	[HideInInspector]
	public AppInitializer.ClientData clientData;
	[HideInInspector]
	public bool IsReviewServer;
	
	/// <summary>
	/// Joins the version server enum name with IsReviewServer's text (True or False), so review and
	/// non-review connections to the same server give different strings.
	/// </summary>
	[HideInInspector]
	public string PREFS_STRING { get { return versionServer.ToString() + IsReviewServer.ToString(); } }

	[HideInInspector]
	string urlStore;
	/// <summary>
	/// ChangeScene updates both scene fields before the scene coroutine starts, so DoChangeScene
	/// and the Init methods see previousScene as the scene being left.
	/// </summary>
	SCENE currentScene;
	SCENE previousScene;
	USER_STATE currentUserState;
	USER_STATE previousUserState;

	public Camera mainCamera { get; set; }
	/// <summary>
	/// Set by ChangeScene and cleared by the DoChangeScene case that finishes. While it is set,
	/// further ChangeScene calls are dropped, not queued.
	/// </summary>
	bool isChangeScene;

	public bool IsChangeScene { get { return isChangeScene; } }
	public SCENE CurrentScene { get { return currentScene; } }
	public SCENE PreviousScene { get { return previousScene; } }
	public USER_STATE UserState { get { return currentUserState; } }

	[HideInInspector]
	public Vector2 basisVector2;

	/// <summary>
	/// One-shot flag: when it is set, the end of DoChangeScene leaves the loading screen up and
	/// clears the flag.
	/// </summary>
	[HideInInspector]
	public bool dontDeactiveLoadingScene;
	/// <summary>
	/// Written by OnResponseVersion and passed as the second PATCH argument, where it decides
	/// whether PatchBundle runs.
	/// </summary>
	public bool needPatch;
	#endregion

	/// <summary>
	/// Looked up with previousScene, so it lists the scenes whose exit shows the loading screen.
	/// BATTLE_DEFENCE is only set up at all when it is entered from one of these.
	/// </summary>
	SCENE[] needLoading = new SCENE[] { 	
		SCENE.LOGIN,
		SCENE.TUTORIAL_BATTLE,
		SCENE.LOBBY,
		SCENE.OTHER_USER,
		SCENE.GACHA_SHOP,
		SCENE.WORLD_MAP,
		SCENE.STAGE,
		SCENE.DUNGEON_DAILY,
		SCENE.FIRST_AVATARSELECT,
		SCENE.AVATARMANAGEMENT,
		SCENE.DECK,
		SCENE.RECORD_PLAY,
		SCENE.BATTLE_SEARCH,
		SCENE.BATTLE_RESULT,
		SCENE.RECON,
		SCENE.BATTLE_CLAN_RECON,
		SCENE.BATTLE_REVENGE_RECON,
		SCENE.CLAN,
		SCENE.DEFENCE_LOBBY,
		SCENE.BATTLE_DEFENCE
	};

	//define//
	public bool IsFirstJoin { get; set; }


	/// <summary>
	/// Linear scan of the twenty entries. NONE, PATCH, TUTORIAL_RECON, BATTLE, BATTLE_SELECT,
	/// BATTLE_CLAN, BATTLE_DAILY and BATTLE_REVENGE are absent, so leaving any of them shows no
	/// loading screen.
	/// </summary>
	private bool isNeedLoading(SCENE scene)
	{
		for (int i = 0; i < needLoading.Length; ++i)
		{
			if (scene == needLoading[i])
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The result depends only on the previousScene field; the scene argument is not read. It
	/// returns false right after battle result, battle search, revenge recon, defence battle or
	/// stage recon, and DEFENCE_LOBBY then rebuilds the home town.
	/// </summary>
	private bool isMyHome(SCENE scene)
	{
		if (previousScene == SCENE.BATTLE_RESULT ||
		    previousScene == SCENE.BATTLE_SEARCH ||
		    previousScene == SCENE.BATTLE_REVENGE_RECON ||
		    previousScene == SCENE.BATTLE_DEFENCE ||
		    previousScene == SCENE.RECON
		    )
		{
			return false;
		}
		return true;
	}

	[RangeAttribute(1, 20)]
	public int DefenceTable_No = 1;

	private string escTitle = string.Empty;
	private string escMsg = string.Empty;

	/// <summary>
	/// Caps the frame rate at 40 and caches the camera on the object named "Main Camera";
	/// GetComponent on a missing object throws. It also builds the two looping music sources.
	/// PlayBGM indexes bgmAudios without a null check, so Awake must have run before any PlayBGM
	/// call.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = 40;
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		basisVector2 = VVector2.GetVec2(-50.0f, 50.0f);
		SocketIOManager sio = SocketIOManager.Instance;
		bgmAudios = new AudioSource[2] { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
		bgmAudios[0].playOnAwake = false;
		bgmAudios[0].loop = true;
		bgmAudios[1].playOnAwake = false;
		bgmAudios[1].loop = true;
	}

	private float bgmVolume = 1.0f;
	/// <summary>
	/// Stores the volume before the null check, so sources created later still receive it through
	/// PlayBGM.
	/// </summary>
	public void SetBGMVolume(float volume)
	{
		bgmVolume = volume;
		if (bgmAudios == null)
			return;

		for (int i = 0; i < bgmAudios.Length; ++i)
		{
			bgmAudios[i].volume = bgmVolume;
		}
	}

	public AudioSource[] bgmAudios;
	/// <summary>
	/// Two sources let a new clip start on the idle one while the other stops. Clips are compared
	/// by name: asking for the clip already playing changes nothing, not even its loop flag.
	/// </summary>
	public void PlayBGM(AudioClip clip, bool loop = true)
	{
		// When nothing is playing, source 0 is always used. Stop before Play makes the clip start
		// from its beginning.
		if (bgmAudios[0].isPlaying == false && bgmAudios[1].isPlaying == false)
		{
			bgmAudios[0].clip = null;
			bgmAudios[0].clip = clip;
			bgmAudios[0].loop = loop;
			bgmAudios[0].volume = bgmVolume;
			bgmAudios[0].Stop();
			bgmAudios[0].Play();
		}
		else
		{
			// Example: track A plays on source 0 and B is requested. Source 0 stops and B starts
			// on source 1. A later request for C takes the next branch and lands back on source 0.
			if (bgmAudios[0].isPlaying && bgmAudios[0].clip.name != clip.name)
			{
				bgmAudios[0].Stop();
				bgmAudios[0].clip = null;
				bgmAudios[1].clip = clip;
				bgmAudios[1].loop = loop;
				bgmAudios[1].volume = bgmVolume;
				bgmAudios[1].Play();
			}
			else if (bgmAudios[1].isPlaying && bgmAudios[1].clip.name != clip.name)
			{
				bgmAudios[0].clip = clip;
				bgmAudios[0].loop = loop;
				bgmAudios[0].volume = bgmVolume;
				bgmAudios[0].Play();
				bgmAudios[1].clip = null;
				bgmAudios[1].Stop();
			}
		}
	}

	public void StopBGM()
	{
		if (bgmAudios != null)
		{
			if (bgmAudios[0].isPlaying)
				bgmAudios[0].Stop();
			if (bgmAudios[1].isPlaying)
				bgmAudios[1].Stop();
		}
	}

	private System.DateTime m_pauseTime;

	/// <summary>
	/// Start runs as a coroutine. It routes both the obscured prefs tamper callback and the
	/// obscured value detector to DetectedCheat. It then waits for the local string table before
	/// starting StartGame, which it does not wait on.
	/// </summary>
	IEnumerator Start()
	{
		ObscuredPrefs.onAlterationDetected = DetectedCheat;
		CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.StartDetection(DetectedCheat);
		yield return StartCoroutine(TableManager.Instance.LoadStringLocal());
		StartCoroutine(StartGame());
	}

	/// <summary>
	/// Freezes game time with timeScale 0 and shows a quit popup. Nothing in this class sets
	/// timeScale back.
	/// </summary>
	private void DetectedCheat()
	{
		Time.timeScale = 0;
		PopupManager.instance.AddQuitPopup(181005, 10000097, PopupManager.POPUPTYPE.OK, true);
	}

	/// <summary>
	/// Clears the auto-logout state and waits for the end of a frame before sending the version
	/// request. The reply continues in OnResponseVersion.
	/// </summary>
	public IEnumerator StartGame()
	{
		AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NONE);
		yield return YieldInsturctionCache.WaitForEndOfFrame;

		yield return VersionCheck();
	}

	/// <summary>
	/// Entry point for every scene change. args are forwarded untouched, and each DoChangeScene
	/// case reads and casts its own positions, so a wrong type throws there, not here.
	/// </summary>
	public void ChangeScene(SCENE scene, params object[] args)
	{
		if (isChangeScene == true)
			return;

		isChangeScene = true;

		// UI백업 지워주기 
		if (UIUserResouce_Manager.instance != null)
		{
      		UIUserResouce_Manager.instance.ClearIUHistory();
		}		

		previousScene = currentScene;
		currentScene = scene;

		#region 이전씬에 따른 방어구조물 수정모드 초기화 처리 
		// This switch runs on previousScene, which was already shifted above, so it cleans up the
		// scene being left. Leaving LOBBY in construction mode turns it off in ObjectManager,
		// TouchProcessor and the HUD together, so none of them stays in edit mode.
		switch (previousScene)
		{
			case SCENE.WORLD_MAP:
				break;
			case SCENE.LOBBY:
				ObjectManager defenceManager = ObjectManager.Instance;
				if (defenceManager.IsConstruct)
				{
					defenceManager.SetConstruct(false);
					TouchProcessor.Instance.SetConstruct(false);
					UIHUD lobbyHud = UIManager.Instance.Get<UIHUD>();
					if (lobbyHud != null)
					{
						lobbyHud.SetConstruct(false);
					}
				}
				break;

			case SCENE.RECON:
			case SCENE.BATTLE_SEARCH:
			case SCENE.BATTLE_REVENGE_RECON:
			case SCENE.BATTLE_CLAN_RECON:
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if (hud != null)
				{
					hud.ShowReconBuildingInfo();
				}
				break;
			default:
				break;
		}
		#endregion

		#region 월드맵 일경우 별도 State 처리 
		// A change from WORLD_MAP to WORLD_MAP becomes a state change of the open map UI, not a
		// reload. The flag is cleared here because DoChangeScene, which normally clears it, is not
		// started.
		if (previousScene == scene)
		{
			if (scene == SCENE.WORLD_MAP)
			{
				UIManager.Instance.Get<UIWorldMapManager>().ChangeState(args);
				isChangeScene = false;
				return;
			}
		}
		#endregion

		StartCoroutine(DoChangeScene(scene, args));
	}

	private IEnumerator DoChangeScene(SCENE scene, params object[] args)
	{
		// Forces a full collection and waits for finalizers at the start of every transition,
		// blocking that frame until done.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		switch (scene)
		{
			case SCENE.PATCH:
				PopupManager.instance.Close(false);
				UnloadResourceGame();
				UIManager.Instance.Reset();

				// args[0] true means the app version failed the store check. Game resources are
				// dropped and a link/cancel popup either opens urlStore or quits. isChangeScene is
				// not cleared on this path, so later ChangeScene calls are ignored.
				if (args.Length > 0 && ((bool)args[0] == true))
				{
					yield return StartCoroutine(UIManager.Instance.LoadPatch());
					UIManager.Instance.Activate<UIIntro>();

					PopupManager.instance.AddPopup(181001, 30000306, PopupManager.POPUPTYPE.LINK_CANCEL,
						new EventDelegate(OnOkStore), new EventDelegate(OnCancelStore), true, UIBackgroundControl.EBackground_Type.COMMON);
				}
				else
				{
					// Normal path. args[1] (needPatch) decides whether bundles are downloaded, and
					// the maintenance request must be answered before LoadResourceGame starts.
					yield return StartCoroutine(LoadResourcePatch());

					if (!UIManager.Instance.Get<UIIntro>().IsActivate)
					{
						UIManager.Instance.Activate<UIIntro>();
						yield return YieldInsturctionCache.WaitForSeconds(1.0f);
					}

					UIManager.Instance.Activate<UIPatch>();
					yield return null;
					if (args.Length > 1 && ((bool)args[1] == true))
					{
						yield return StartCoroutine(PatchBundle());
					}

                    //점검사항 체크해야지 아래 진행함.
                    yield return StartCoroutine(CheckMaintenance());

                    yield return StartCoroutine(LoadResourceGame());

					// Cleared before the nested ChangeScene(LOGIN); otherwise the guard in
					// ChangeScene would drop that call. The request delegates are installed only
					// now, so requests made earlier in this case do not drive the network
					// indicator.
					isChangeScene = false;

					RequestHandler.Instance.delegateRequestStart = DelegateRequestStart;
					RequestHandler.Instance.delegateRequestEnd = DelegateRequestEnd;

					ChangeScene(SCENE.LOGIN);
				}
				break;

            case SCENE.LOGIN:
                Camera.main.backgroundColor = new Color32(128, 191, 229, 255); // 128 191 229
				if (!UIManager.Instance.Get<UIIntro>().IsActivate)
				{
					UIManager.Instance.Activate<UIIntro>();
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}	

				UIManager.Instance.Activate<UILogin>();
				UIManager.Instance.Activate<UISystemMessage>();
				yield return null;

				// Patch tables and UI are released once the login UI is up; re-entering PATCH
				// loads them again.
				UnloadResourcePatch();

				yield return null;
				isChangeScene = false;
				break;

			// Instantiates the avatar creation prefab under the UI root on the OverUI layer. Intro
			// and login UI are hidden only when coming from LOGIN. TUTORIAL_RECON and LOBBY close
			// this prefab through CreateAvatar_Manager when entered from here.
			case SCENE.FIRST_AVATARSELECT:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				GameObject prefab = Resources.Load("UI/CreateAvatar") as GameObject;
				prefab = NGUITools.AddChild(UIManager.Instance.gameObject, prefab, LayerMask.NameToLayer("OverUI"));
				prefab.transform.position = Vector3.zero;
				prefab.transform.localScale = Vector3.one;
				if (previousScene == SCENE.LOGIN)
				{
					UIManager.Instance.Deactivate<UIIntro>();
					UIManager.Instance.Deactivate<UILogin>();
				}
				isChangeScene = false;
				break;

            // The loading screen is activated only if it is not already up, so a screen left up by
            // the previous scene is not restarted. AfterLogin loads the user's unit, object and
            // bullet pools before the HUD and camera are prepared.
            case SCENE.TUTORIAL_RECON:
				if (isNeedLoading(previousScene))
				{
					if (UIManager.Instance.Get<UILoading>().IsActivate == false)
					{
						UIManager.Instance.Activate<UILoading>(true);						
						yield return YieldInsturctionCache.WaitForSeconds(1.0f);
					}
				}
				yield return StartCoroutine(AfterLogin());

				UIManager.Instance.UnloadLogin();
				
				if (previousScene == SCENE.FIRST_AVATARSELECT)
				{
					CreateAvatar_Manager.instance.EventArg_Pop(CreateAvatar_Manager.EventArg.Closed);
				}

				ResetResource();

				UIManager.Instance.Activate<UIHUD>();
				CameraMove.Instance.StartDirection(0, 1);
				CameraMove.Instance.Reset(true, UserDataManager.Instance.users.Town_Map_Level);
				UpdateRoamingUnit();

				// UIHUD 텀이 필요해서 코루틴 기다림.
				{
					UIHUD lobbyHud = UIManager.Instance.Get<UIHUD>();
					if (lobbyHud != null)
					{
						lobbyHud.ClearLobby();
					}
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}

				// ResetResource runs a second time after the one-second HUD wait, just before
				// InitTutorialTown spawns the fixed tutorial layout and ChangeUserState switches
				// to RECON.
				ResetResource();
				InitTutorialTown();
				UIManager.Instance.Activate<UITutorialRecon>();
				ChangeUserState(USER_STATE.RECON);
				CameraMove.Instance.Reset(true, 1);
				isChangeScene = false;
				break;

			// Builds a tutorial PVE battle without a loading screen. The enemy list comes from a
			// patched file when PatchManager holds one, else from the built-in resource.
			case SCENE.TUTORIAL_BATTLE:
				UIManager.Instance.ShowIndicator(true);
				JalroRio.GlobalBase<BattleManager>.Instance.Create_OffensiveInfo();

				BattleType bType = BattleType.PVE;

				JalroRio.GlobalBase<BattleManager>.Instance.isPlayingBattle = true;
				CameraMove.Instance.Reset(true, 1, true);

				{
					TextAsset tutorial_npcunit = null;
					if (PatchManager.Instance.isContainKey("tutorial_npcunit"))
					{
						tutorial_npcunit = PatchManager.Instance.Load_File_Sync<TextAsset>("tutorial_npcunit");

					}
					else
					{
						tutorial_npcunit = Resources.Load("tutorial_npcunit") as TextAsset;
					}
					// The file text is a JSON-encoded string. It is unwrapped, decoded with the
					// table manager's key and IV, then parsed into DefenceBattle_Info entries.
					string jsonString2 = JsonConvert.DeserializeObject<string>(tutorial_npcunit.text);
					ObscuredString jsonString = jsonString2;
					jsonString = CryptoHandle.Decode(jsonString, TableManager.Instance.EncodeKey, TableManager.Instance.EncodeIV) as string;
					UnitManager.Instance.listTutorialUnit = JsonConvert.DeserializeObject<List<DefenceBattle_Info>>(jsonString);

					UnitManager.Instance.UnitIdxArray.Clear();
					for (int i = 0; i < UnitManager.Instance.listTutorialUnit.Count; ++i)
					{
						int unitIdx = int.Parse(UnitManager.Instance.listTutorialUnit[i].Idx);
						UnitManager.Instance.UnitIdxArray.Add(unitIdx);
						// Yields after every tenth entry (i = 10, 20, ...) to spread the parsing
						// over frames; entry 0 never yields.
						if (i != 0 && i % 10 == 0)
							yield return YieldInsturctionCache.WaitForEndOfFrame;
					}
				}
				// Only the units named in the tutorial file are pooled on the offence side.
				// Bullets are unloaded and, after an end-of-frame wait, loaded again.
				yield return StartCoroutine(UnitPool.Instance.Load_RecordUnit("Offence", UnitManager.Instance.UnitIdxArray.ToArray()));
				BulletManager.Instance.Unload();
				yield return YieldInsturctionCache.WaitForEndOfFrame;
				yield return StartCoroutine(BulletManager.Instance.Load());

				UIManager.Instance.Activate<UIBattlePVEP_Manager>(bType);

				ChangeUserState(USER_STATE.BATTLE);

				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ShowReconBuildingInfo();
						hud.InitHpBuilding();
						hud.SetActive(false);
					}
				}

				UIManager.Instance.ShowIndicator(false);

				isChangeScene = false;

				break;

			// Clears the lobby HUD and social state, hides the lobby detail UI and opens the
			// avatar screen with args forwarded unchanged. DECK below follows the same steps.
			case SCENE.AVATARMANAGEMENT:

				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				SocialManager.Instance.Reset();
                UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
				UIManager.Instance.Activate<AvatarManagement_Manager>(args);

				isChangeScene = false;
				break;

			case SCENE.DECK:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				SocialManager.Instance.Reset();
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
				UIManager.Instance.Activate<UIDeckManager>(args);

				isChangeScene = false;
				break;

			case SCENE.LOBBY:

				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}

				// HUD.AllClear is called without a null check, unlike the later HUD calls in this
				// case.
				UIHUD HUD = UIManager.Instance.Get<UIHUD>();
				HUD.AllClear();

				// Which pools load depends on the scene left. After login or avatar creation,
				// AfterLogin loads all user pools. After the tutorial battle, a replay, another
				// user's town or a defence battle result, only the deck and avatar pools are
				// loaded again.
				if (previousScene == SCENE.LOGIN)
				{
					yield return StartCoroutine(AfterLogin());
					UIManager.Instance.UnloadLogin();
					UIManager.Instance.UnloadTutorial();
				}
				else if (previousScene == SCENE.FIRST_AVATARSELECT)
				{
					yield return StartCoroutine(AfterLogin());
					UIManager.Instance.UnloadLogin();
					UIManager.Instance.UnloadTutorial();
					CreateAvatar_Manager.instance.EventArg_Pop(CreateAvatar_Manager.EventArg.Closed);
				}
				else if (previousScene == SCENE.TUTORIAL_BATTLE)
				{
					BattleManager.Instance.isPlayingBattle = false;
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
					UIManager.Instance.UnloadTutorial();
				}
				else if (previousScene == SCENE.RECORD_PLAY || previousScene == SCENE.OTHER_USER)
				{
					CommanderManager.instance.RemoveAll();
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
				}
				else if (previousScene == SCENE.BATTLE_RESULT && BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.DEFENCE)
				{
					BattleManager.Instance.isPlayingBattle = false;

					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
				}

				// The home town is always rebuilt from user data here, whatever the scene left.
				ResetResource();

				InitHometown();
				UIManager.Instance.Activate<UILobby>(args);

				ChangeUserState(USER_STATE.HOME);

				// Only the first entry after login activates the HUD and plays the camera's
				// opening direction at the user's town map level.
				if (previousScene == SCENE.LOGIN)
				{
					UIManager.Instance.Activate<UIHUD>();
                    CameraMove.Instance.StartDirection(0, UserDataManager.Instance.users.Town_Map_Level);
				}
				if (HUD != null)
				{
					HUD.InitLobbyBuilding();
					HUD.InitLobbyBlock();
				}

				CameraMove.Instance.Reset(true, UserDataManager.Instance.users.Town_Map_Level);
				UpdateRoamingUnit();
				isChangeScene = false;
				break;

			// args[0] is required and passed to the clan UI. Coming back from another user's town,
			// a clan battle or clan recon reloads the user's deck and avatar pools and rebuilds
			// the home town.
			case SCENE.CLAN:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}

				UIHUD uiHUD = UIManager.Instance.Get<UIHUD>();
				uiHUD.ClearLobby();

				if (previousScene == SCENE.OTHER_USER ||
                    previousScene == SCENE.BATTLE_CLAN ||
                    previousScene == SCENE.BATTLE_CLAN_RECON)
				{
					CommanderManager.instance.RemoveAll();
					yield return StartCoroutine(UnitPool.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(UnitPool.Instance.Load_AvatarUnit(true));
					ResetResource();

					InitHometown();
					if (uiHUD != null)
					{
						uiHUD.ClearHp();
						uiHUD.ClearOtherLobby();
					}
				}

				UIManager.Instance.Activate<UIClanManager>(args[0]);
				SocialManager.Instance.Reset();
				ChangeUserState(USER_STATE.HOME);
				isChangeScene = false;
				break;

			// After activation it waits frame by frame while the shop reports IsLoading, so
			// isChangeScene stays set until the shop has loaded.
			case SCENE.GACHA_SHOP:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				SocialManager.Instance.Reset();
				UIManager.Instance.Activate<UIGachaShop_Manager>();
				yield return YieldInsturctionCache.WaitForEndOfFrame;
				UIGachaShop_Manager gachashop = UIManager.Instance.Get<UIGachaShop_Manager>();
				if (gachashop != null)
				{
					while (gachashop.IsLoading == true)
					{
						yield return YieldInsturctionCache.WaitForEndOfFrame;
					}
				}
				isChangeScene = false;
				break;

			case SCENE.WORLD_MAP:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				// Pools are reloaded after a replay, the tutorial battle or a visit to another
				// user. The home town is rebuilt after battle result, battle search, revenge recon
				// or stage recon, the same set STAGE and DUNGEON_DAILY check.
				if (previousScene == SCENE.RECORD_PLAY || previousScene == SCENE.TUTORIAL_BATTLE || previousScene == SCENE.OTHER_USER)
				{
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
				}
				UIHUD hudWorldMap = UIManager.Instance.Get<UIHUD>();
				if (hudWorldMap != null)
				{
					hudWorldMap.ClearLobby();
				}
				UIManager.Instance.Activate<UIWorldMapManager>(args);
				SocialManager.Instance.Reset();
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();

                if (previousScene == SCENE.BATTLE_RESULT 
                    || previousScene == SCENE.BATTLE_SEARCH
                    || previousScene == SCENE.BATTLE_REVENGE_RECON
                    || previousScene == SCENE.RECON)
				{
					ResetResource();
					InitHometown();
				}

				ChangeUserState(USER_STATE.HOME);
				isChangeScene = false;
				break;

			case SCENE.STAGE:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				// Coming from those four battle-related scenes, the act UI opens without args, so
				// any passed args are dropped; otherwise they are forwarded.
				if (previousScene == SCENE.BATTLE_RESULT || 
					previousScene == SCENE.BATTLE_SEARCH || 
					previousScene == SCENE.BATTLE_REVENGE_RECON ||
					previousScene == SCENE.RECON)
				{
					UIManager.Instance.Activate<UIActManager>();
				}
				else
				{
					UIManager.Instance.Activate<UIActManager>(args);
				}
				
				SocialManager.Instance.Reset();
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
				
				if (previousScene == SCENE.BATTLE_RESULT || 
					previousScene == SCENE.BATTLE_SEARCH || 
					previousScene == SCENE.BATTLE_REVENGE_RECON ||
					previousScene == SCENE.RECON	)
				{
					ResetResource();
					InitHometown();
				}

				ChangeUserState(USER_STATE.HOME);
				isChangeScene = false;

				break;

			case SCENE.RECON:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				// args[0] must be a boxed int stage index. It is stored on BattleManager, and
				// after an extra one-second wait InitPVE builds that stage's map.
				int stageIdx = (int)args[0];
				BattleManager.Instance.stageIdx = stageIdx;
				yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				ResetResource();
				InitPVE(stageIdx);
				CameraMove.Instance.Reset(false, 0);
				UIManager.Instance.Activate<UIStageRecon>(args);
				ChangeUserState(USER_STATE.RECON);
				isChangeScene = false;
				break;

			case SCENE.DUNGEON_DAILY:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				UIManager.Instance.Activate<UIDungeon_DailyManager>(args);
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();

				if (previousScene == SCENE.BATTLE_RESULT || 
					previousScene == SCENE.BATTLE_SEARCH || 
					previousScene == SCENE.BATTLE_REVENGE_RECON ||
					previousScene == SCENE.RECON)
				{
					ResetResource();
					InitHometown();
				}

				ChangeUserState(USER_STATE.HOME);
				isChangeScene = false;

				break;

			// Builds the target town from UserDataManager.target. If the search UI is already
			// active, as when searching again, only its lobby view is reset instead of activating
			// it.
			case SCENE.BATTLE_SEARCH:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				ResetResource();
				InitTargetTown();

				UIBattle_Search uiBattleSearch = UIManager.Instance.Get<UIBattle_Search>();
				if (!uiBattleSearch.IsActivate)
				{
					UIManager.Instance.Activate<UIBattle_Search>();
				}
				else
				{
					uiBattleSearch.SetLobby(true);
				}
				
				ChangeUserState(USER_STATE.RECON);
				CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level);
				isChangeScene = false;
				break;

			// Same pattern as BATTLE_SEARCH, but the lobby HUD is cleared first and the revenge
			// recon UI is used.
			case SCENE.BATTLE_REVENGE_RECON:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				ResetResource();
				InitTargetTown();

				UIBattleRevengeRecon uiRecon = UIManager.Instance.Get<UIBattleRevengeRecon>();
				if (!uiRecon.IsActivate)
				{
					UIManager.Instance.Activate<UIBattleRevengeRecon>();
				}
				else
				{
					uiRecon.SetLobby(true);
				}

				ChangeUserState(USER_STATE.RECON);
				CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level);
				isChangeScene = false;
				break;

			// UserState is read before ChangeUserState overwrites it, so REVENGE here is the state
			// set by the screen left. A revenge battle rebuilds the target town itself.
			case SCENE.BATTLE:
				if (UserState == USER_STATE.REVENGE)
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
					UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
					ResetResource();
					InitTargetTown();
				}
				
				UnitManager.Instance.Reset();
				CommanderManager.instance.Sort_Category();

				BulletManager.Instance.Unload();
				yield return YieldInsturctionCache.WaitForEndOfFrame;
				yield return StartCoroutine(BulletManager.Instance.Load());

				if (UserState == USER_STATE.REVENGE)
				{
					CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level, true);
					BattleType bt = BattleType.REVENGE;
					UIManager.Instance.Activate<UIBattlePVEP_Manager>(bt);
				}
				else
				{
					// A non-revenge battle is PVP only when the scene left is BATTLE_SEARCH, using
					// the target's map level. Otherwise it is PVE with camera level 0, as when
					// coming from RECON.
					bool isPVP = previousScene == SCENE.BATTLE_SEARCH;
					CameraMove.Instance.Reset(isPVP, isPVP ? UserDataManager.Instance.target.Town_Map_Level : 0, true);
					BattleType bt = isPVP ? BattleType.PVP : BattleType.PVE;
					UIManager.Instance.Activate<UIBattlePVEP_Manager>(bt);
				}
				ChangeUserState(USER_STATE.BATTLE);

				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ShowReconBuildingInfo();
						hud.InitHpBuilding();
						hud.SetActive(false);
					}
				}
				isChangeScene = false;
				break;

			// Always shows the loading screen. The defender's town is built at the map level
			// stored in the replay header. The minion pool and both spawn pools are then cleared,
			// so only the units the header names are pooled.
			case SCENE.RECORD_PLAY:
				UIManager.Instance.Activate<UILoading>(true);
				yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				CommanderManager.instance.RemoveAll();
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
				ResetResource();
				int maplevel = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.mapLevel;
				InitRecordDefence(maplevel);
				UnitPool.Instance.DestroyMinionPool();
				UnitManager.Instance.Reset();
				{
					PathologicalGames.SpawnPool sp = UnitPool.Instance.GetSpawnPool("Defensive");
					sp.DespawnAll();
					sp = UnitPool.Instance.GetSpawnPool("Offensive");
					sp.DespawnAll();
					sp = null;

					{
						// Offence list: the avatar is always added, plus each minion whose idx is
						// above 0.
						List<int> units = new List<int>();
						units.Add(CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.idx);
						if (CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions != null)
						{
							for (int i = 0; i < CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions.Length; ++i)
							{
								if (CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions[i].idx > 0)
									units.Add(CommanderManager.instance.recordManager.recordGroup.Header.Offensive.minions[i].idx);
							}
						}

						if (units.Count > 0)
						{
							yield return StartCoroutine(UnitPool.Instance.Load_RecordUnit("Offence", units.ToArray()));
						}
					}

					{
						// Defence list: the avatar only when present, plus minions and barracks
						// units whose index is above 0. An empty list skips the load.
						List<int> units = new List<int>();
						if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar != null)
							units.Add(CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar.idx);

						if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.minions != null)
						{
							for (int i = 0; i < CommanderManager.instance.recordManager.recordGroup.Header.Defensive.minions.Length; ++i)
							{
								if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.minions[i].idx > 0)
									units.Add(CommanderManager.instance.recordManager.recordGroup.Header.Defensive.minions[i].idx);
							}
						}

						if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.barracks != null)
						{
							for (int i = 0; i < CommanderManager.instance.recordManager.recordGroup.Header.Defensive.barracks.Length; ++i)
							{
								if (CommanderManager.instance.recordManager.recordGroup.Header.Defensive.barracks[i].unit_idx > 0)
									units.Add(CommanderManager.instance.recordManager.recordGroup.Header.Defensive.barracks[i].unit_idx);
							}
						}

						if (units.Count > 0)
						{
							yield return StartCoroutine(UnitPool.Instance.Load_RecordUnit("Defence", units.ToArray()));
						}
					}
				}
				CameraMove.Instance.Reset(true, 0);
				BulletManager.Instance.Unload();
				yield return YieldInsturctionCache.WaitForEndOfFrame;
				// Replay bullets are loaded instead of the normal bullet set used by live battles.
				yield return StartCoroutine(BulletManager.Instance.Load_RecordBullet());
				UIManager.Instance.Activate<UIBattleRecordPlay2_Manager>();
				ChangeUserState(USER_STATE.BATTLE);
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ShowReconBuildingInfo();
						hud.InitHpBuilding();
					}
				}
				isChangeScene = false;
				break;

			// No loading screen or town build; the town present is whatever the previous scene
			// left. The user's clan buff list is copied to CommanderManager before the clan battle
			// UI starts.
			case SCENE.BATTLE_CLAN:
				UnitManager.Instance.Reset();
				CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level, true);
				CommanderManager.instance.clanBuffs = UserDataManager.Instance.UsersClan.GetClanBuffList();
				UIManager.Instance.Activate<UIBattleClan_Manager>();
				ChangeUserState(USER_STATE.BATTLE);

				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ShowReconBuildingInfo();
						hud.InitHpBuilding();
						hud.SetActive(false);
					}
				}
				isChangeScene = false;

				break;

			case SCENE.BATTLE_DAILY:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
					}
				}
				// args[0] must be a boxed int daily dungeon index. The camera uses a fixed
				// position, not a map level.
				int dailyIdx = (int)args[0];

				ResetResource();
				InitDaily(dailyIdx);
				UnitManager.Instance.Reset();

                CameraMove.Instance.Reset(true, new Vector3(23.0f, 50.0f, -23.0f), true);

				BulletManager.Instance.Unload();
				yield return YieldInsturctionCache.WaitForEndOfFrame;
				yield return StartCoroutine(BulletManager.Instance.Load());

				UIManager.Instance.Activate<UIBattleDaily_Manager>();
				BattleManager.Instance.playidx = dailyIdx;
				ChangeUserState(USER_STATE.BATTLE);

				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ShowReconBuildingInfo();
						hud.InitHpBuilding();
						hud.SetActive(false);
					}
				}
				isChangeScene = false;
				break;

			case SCENE.DEFENCE_LOBBY:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}

				// Pools are reloaded after a replay, the tutorial battle, another user's town, or
				// a defence battle result. In the last case the battle is also marked as no longer
				// playing.
				if (previousScene == SCENE.RECORD_PLAY 
				    || previousScene == SCENE.TUTORIAL_BATTLE 
				    || previousScene == SCENE.OTHER_USER)
				{
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
				}

				else if (previousScene == SCENE.BATTLE_RESULT && BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.DEFENCE)
				{
					BattleManager.Instance.isPlayingBattle = false;

					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
					yield return StartCoroutine(JalroRio.SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
				}

				UIHUD hudge = UIManager.Instance.Get<UIHUD>();
				if (hudge != null)
				{
					hudge.ClearLobby();
				}
				SocialManager.Instance.Reset();
				UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
				UIManager.Instance.Activate<UIDefenceWar_Manager>(args);

				// The home town is rebuilt only when isMyHome returns false, meaning a battle or
				// recon scene was just left.
				if (isMyHome(previousScene) == false)
				{
					ResetResource();
					InitHometown();
				}

				ChangeUserState(USER_STATE.HOME);
				isChangeScene = false;
				break;

			case SCENE.BATTLE_DEFENCE:
				if (isNeedLoading(previousScene))
				{
					// The whole setup runs only when the scene left is in needLoading. args[0] is
					// the defence table index. An unknown index clears the flag and breaks out of
					// the switch with nothing built.
					int tableindex = (int)args[0];
					TableDefenceBattle.Data dataDefenceBattle = TableManager.Instance.Get<TableDefenceBattle>().GetData(tableindex);
					if( dataDefenceBattle == null )
					{
						isChangeScene = false;
						break;
					}

					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
					{
						UIHUD hud = UIManager.Instance.Get<UIHUD>();
						if (hud != null)
						{
							hud.InitHpBuilding();
							hud.DisableGather();
							hud.ClearLobby();
						}
						CommanderManager.instance.RemoveAll();
						UIManager.Instance.Deactivate<UILobbyDetail_Manager>();
						UnitManager.Instance.Reset();
						BattleManager.Instance.DefenceBattle_id = tableindex;
						UIManager.Instance.Get<UIHUD>().SetActive(true);
						
						UnitManager.Instance.UnitIdxArray.Clear();
						ResetResource();
						InitHometown();

						{
							int cnt = dataDefenceBattle.AvatarList.Count + dataDefenceBattle.MinionList.Count;

							int[] poolingCount = new int[cnt];

							{
								// summonInfo counts how often each unit index appears in the spawn
								// file. Example: notes with Idx "101", "101", "205" give {101: 2,
								// 205: 1}, and Load_DefencePool receives these counts.
								Dictionary<int, int> summonInfo = new Dictionary<int, int>();

                                #region 소환하는 유닛들 Count 세기. 
								{
									// Spawn File Load.
									string filename = dataDefenceBattle.spawnFile;
									TextAsset textAsset = null;


									// The patched spawn file takes precedence over the built-in
									// one. Its text is unwrapped and decoded the same way as the
									// tutorial unit file.
									if (PatchManager.Instance.isContainKey(filename))
									{
										textAsset = PatchManager.Instance.Load_File_Sync<TextAsset>(filename);
									}
									else
									{
										textAsset = ResourceLoader.GetPrefab(ResourceLoader.DATA.DEFENCE_BATTLE, filename) as TextAsset;
									}

									string textData = JsonConvert.DeserializeObject<string>(textAsset.text);
									textData = CryptoHandle.Decode(textData, TableManager.Instance.EncodeKey, TableManager.Instance.EncodeIV) as string;
									
									List<DefenceBattle_Info> listDefenceNote = JsonConvert.DeserializeObject<List<DefenceBattle_Info>>(textData);
									
									// 소환유닛 수 계산
									for (int i = 0; i < listDefenceNote.Count; ++i)
									{
										DefenceBattle_Info note = listDefenceNote[i];
										int unitIdx = int.Parse(note.Idx);
										if (summonInfo.ContainsKey(unitIdx) == false)
										{
											summonInfo.Add(unitIdx, 0);
										}
										summonInfo[unitIdx]++;
									}
								}
							

								// UnitIdxArray receives the table's avatar and minion indices, not
								// the spawn file's. That list later drives the NPC bullet load.
								for (int i = 0; i < dataDefenceBattle.AvatarList.Count; ++i)
								{
									TableDefenceBattle.Data.SpawnUnit avatar = dataDefenceBattle.AvatarList[i];
									int unitIdx = int.Parse(avatar.Idx);
									UnitManager.Instance.UnitIdxArray.Add(unitIdx);
								}

								for (int i = 0; i < dataDefenceBattle.MinionList.Count; ++i)
								{
									int unitIdx = int.Parse(dataDefenceBattle.MinionList[i].Idx);
									UnitManager.Instance.UnitIdxArray.Add(unitIdx);
								}

								yield return StartCoroutine(UnitPool.Instance.Load_DefencePool(summonInfo));
                                #endregion
							}
						}
					}

					BulletManager.Instance.Unload();
					yield return YieldInsturctionCache.WaitForEndOfFrame;
					yield return StartCoroutine(BulletManager.Instance.Load());

					yield return StartCoroutine(BulletManager.Instance.Load_DefenceBattleNPCBullet(UnitManager.Instance.UnitIdxArray));

					// The camera uses the user's own town map level because this battle takes
					// place in the home town built above.
					CameraMove.Instance.Reset(true, UserDataManager.Instance.users.Town_Map_Level, true);
					BattleType defenceType = BattleType.DEFENCE;
					UIManager.Instance.Activate<UIBattleDefence_Manager>(defenceType, tableindex);
					ChangeUserState(USER_STATE.BATTLE);
					isChangeScene = false;
				}
				break;

			// args go to the result UI. Units are stopped and HUD HP bars cleared, but the battle
			// town stays until the next scene resets it.
			case SCENE.BATTLE_RESULT:
				UIManager.Instance.Activate<UIResult_Manager>(args);

				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearHp();
					}
				}

				UnitManager.Instance.StopAll();

				ChangeUserState(USER_STATE.BATTLE_END);
				isChangeScene = false;
				break;

			case SCENE.OTHER_USER:

				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				// The other-user UI is deactivated first so it can be activated again with new
				// args. Half-second waits separate removing commanders and pooled Minion and
				// Avatar units, rebuilding the town, and loading the target's pools.
				UIManager.Instance.Deactivate<UILobbyOtherUser>();
				CommanderManager.instance.RemoveAll();
				yield return YieldInsturctionCache.WaitForSeconds(0.5f);
				var spawnPool = UnitPool.Instance.gameObject.GetComponent<PathologicalGames.SpawnPool>();
				if (spawnPool != null)
				{
					spawnPool.RemoveUnit("Minion");
					spawnPool.RemoveUnit("Avatar");
				}
				ResetResource();
				{
					UIHUD hud = UIManager.Instance.Get<UIHUD>();
					if (hud != null)
					{
						hud.ClearLobby();
						hud.DeactivateOtherLobby();
					}
				}
				yield return YieldInsturctionCache.WaitForSeconds(0.5f);
				InitTargetTown();
				yield return StartCoroutine(UnitPool.Instance.Load_TargetDeckUnit());
				yield return StartCoroutine(UnitPool.Instance.Load_TargetAvatarUnit());

				yield return YieldInsturctionCache.WaitForSeconds(0.5f);
				// currentScene is already OTHER_USER here, so UpdateRoamingTargetUnit passes its
				// guard and spawns the visited user's units.
				UpdateRoamingTargetUnit();
				UIManager.Instance.Activate<UILobbyOtherUser>(args);
				ChangeUserState(USER_STATE.RECON);
				CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level);
				isChangeScene = false;
				break;

			case SCENE.BATTLE_CLAN_RECON:
				if (isNeedLoading(previousScene))
				{
					UIManager.Instance.Activate<UILoading>(true);
					yield return YieldInsturctionCache.WaitForSeconds(1.0f);
				}
				UIHUD claaaaan2 = UIManager.Instance.Get<UIHUD>();
				if (claaaaan2 != null)
				{
					claaaaan2.ClearLobby();
				}
				// 기본 BG 보낸다.
				UIClanWarRecon uiRecon2 = UIManager.Instance.Get<UIClanWarRecon>();
				if (uiRecon2.IsActivate == false)
				{
					UIManager.Instance.Activate<UIClanWarRecon>();
				}
				else
				{
					uiRecon2.SetLobby();
				}
				ResetResource();

				InitTargetTown();

				ChangeUserState(USER_STATE.RECON);
				CameraMove.Instance.Reset(true, UserDataManager.Instance.target.Town_Map_Level);
				isChangeScene = false;
				break;
		}

		// Returning from a replay to the lobby reopens the battle record list.
		if (previousScene == SCENE.RECORD_PLAY && currentScene == SCENE.LOBBY)
		{
			UIManager.Instance.Activate<UIBattleRecord_Manager>();
			yield return null;
		}

		// isLoading stays false when the flag below suppressed the loading screen, so EndLoadScene
		// still runs.
		bool isLoading = false;
		if (!dontDeactiveLoadingScene)
		{
			UILoading uiLoading = UIManager.Instance.Get<UILoading>();
			if (uiLoading != null)
			{
				if (uiLoading.IsActivate == true)
				{
					// Waits until UIManager reports all activations complete, for at most 5
					// seconds of unscaled time so a timeScale of 0 cannot stall it; at 40 fps that
					// is about 200 frames.
					float time = 0.0f;
					while (!UIManager.Instance.IsActivateComplete() && time < 5.0f)
					{
						time += Time.unscaledDeltaTime;
						yield return YieldInsturctionCache.WaitForEndOfFrame;
					}
					
					// 준비가 되었다면 로딩 화면을 없앤다.
					yield return YieldInsturctionCache.WaitForSeconds(0.5f);
				    uiLoading.FadeIn();

					// After the tutorial battle every building plays its build-done particle, and
					// after login the complete effect is shown. The short waits let the fade begin
					// first.
					if (previousScene == SCENE.TUTORIAL_BATTLE && currentScene == SCENE.LOBBY)
					{
						yield return YieldInsturctionCache.WaitForSeconds(0.2f);
						foreach (var info in ObjectManager.Instance.ObjectBuildingArray)
						{
							info.SetParticle_BuildDone();
						}
					}
					else if (previousScene == SCENE.LOGIN && currentScene == SCENE.LOBBY)
					{
						yield return YieldInsturctionCache.WaitForSeconds(0.7f);
						ObjectManager.Instance.ShowCompleteEffect();
					}
				}
				// Read after FadeIn: if the loading UI still reports active, EndLoadScene is not
				// called from here.
				isLoading = uiLoading.IsActivate;
			}
		}
		else
		{
			dontDeactiveLoadingScene = false;
		}
		
		if (!isLoading)
		{
			UITutorialManager.EndLoadScene();
		}
	}

    #region Server Check Maintenance
    /// <summary>
    /// Sends the server-check request and waits frame by frame until its callback runs. The error
    /// code is ignored, so any answer ends the wait.
    /// </summary>
    private IEnumerator CheckMaintenance()
	{
		bool loop = true;

	    RequestHandler.Instance.Request
	    (
	        "/notice/server_check",
	        new Dictionary<string, object>(),
	        (JsonData jsonData, int errorCode)   =>
	        {
				loop = false;
	        },
	        true
	    );

	    while (loop)
		{
			yield return YieldInsturctionCache.WaitForEndOfFrame;
		}
	}
    #endregion

    #region Server Check Version
    /// <summary>
    /// Opens the store address taken from the live version entry, then quits. urlStore is set only
    /// in the non-QA, non-review branch of OnResponseVersion.
    /// </summary>
    private void OnOkStore()
	{
		Application.OpenURL(urlStore);
		GlobalFunction.ApplicationQuit();
	}
	private void OnCancelStore()
	{
		GlobalFunction.ApplicationQuit();
	}

	/// <summary>
	/// ObjectManager is notified on every change. Auto-logout is off during BATTLE and REVENGE and
	/// set to NORMAL for every other state, including RECON and BATTLE_END.
	/// </summary>
	public void ChangeUserState(USER_STATE userState)
	{
		previousUserState = currentUserState;
		currentUserState = userState;
		ObjectManager.Instance.UpdateUserState();

		if (currentUserState == USER_STATE.BATTLE || currentUserState == USER_STATE.REVENGE)
		{
			AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NONE);
		}
		else
		{
			AutoLogout.Instance.SetState(AutoLogout.AUTO_LOGOUT_STATE.NORMAL);
		}
	}

	/// <summary>
	/// Rebuilds the target barrack and avatar data from the user's own buildings, then builds the
	/// home town from map row 1 at the user's town map level.
	/// </summary>
	private void InitHometown()
	{
		UserDataManager.Instance.targetBarracks.Clear();

		var e = UserDataManager.Instance.users_bldgs.GetEnumerator();
		TableBuilding tableBuilding = TableManager.Instance.Get<TableBuilding>();
		
		while (e.MoveNext())
		{
			KeyValuePair<int, UserDataManager.Users_Bldg> keyValuePair = e.Current;
			UserDataManager.Users_Bldg userBldg = keyValuePair.Value;
			TableBuilding.Data dataBuilding = tableBuilding.GetData(userBldg.Bldg_IDX);
			// A barrack's Save_Data is a minion index. It becomes a target barrack at the
			// building's position only if the user owns that minion, using the owned minion's
			// level. An army building's Save_Data is kept as the avatar index only if owned; with
			// several, the last one enumerated wins.
			if (dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK)
			{
				if (UserDataManager.Instance.users_minions.ContainsKey(userBldg.Save_Data))
				{
					UserDataManager.Target_Barrack barrack = new UserDataManager.Target_Barrack();
					barrack.Pos = userBldg.Pos;
					barrack.UnitIndex = userBldg.Save_Data;
					barrack.UnitLevel = UserDataManager.Instance.users_minions[barrack.UnitIndex].Unit_Level;
					UserDataManager.Instance.targetBarracks.Add(barrack.Pos, barrack);
				}
			}
			else if (dataBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY)
			{
				if (UserDataManager.Instance.users_avatars.ContainsKey(userBldg.Save_Data))
				{
					UserDataManager.Instance.targetAvatarIdx = userBldg.Save_Data;
				}
			}
		}
		// init
		TableMap tableMap = TableManager.Instance.Get<TableMap>();
		// The same place JSON feeds cells, blocks, building spawning, ground and path nodes.
		// SetObjectsRegion runs last, after the buildings are spawned.
		TableMap.Data dataMap = tableMap.GetData(1);
		TextAsset textasset = ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, dataMap.place) as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);
		CellManager.Instance.SetBlock(json, UserDataManager.Instance.users.Town_Map_Level);

		Transform map = MapManager.Instance.Spawn(dataMap.prefab);
		ObjectManager.Instance.Spawn_UserData(UserDataManager.Instance.users_bldgs, json, UserDataManager.Instance.users.Town_Map_Level);
		ObjectManager.Instance.ShowGround(json);
		UnitManager.Instance.ResetSpawnLine();
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
		DefenceManager.Instance.state = DEFENCE_STATE.LOBBY_IDLE;
		DefenceManager.Instance.Add_AllDefencePassiveSkill_MainLobby();
        SocialManager.Instance.Reset();
	}

	/// <summary>
	/// Same map row and build order as InitHometown, but it spawns target_bldgs at the target's
	/// town map level and leaves the target barrack and avatar data untouched.
	/// </summary>
	public void InitTargetTown()
	{
		// init
		TableMap tableMap = TableManager.Instance.Get<TableMap>();
		TableMap.Data dataMap = tableMap.GetData(1);
		TextAsset textasset = ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, dataMap.place) as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);
		CellManager.Instance.SetBlock(json, UserDataManager.Instance.target.Town_Map_Level);


		Transform map = MapManager.Instance.Spawn(dataMap.prefab);
		ObjectManager.Instance.Spawn_TargetData(UserDataManager.Instance.target_bldgs, json, UserDataManager.Instance.target.Target_IDX, UserDataManager.Instance.target.Town_Map_Level);
		ObjectManager.Instance.ShowGround(json);
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
	}
	/// <summary>
	/// Target data is cleared first. A stage's place JSON may carry target_avatar and
	/// target_barrack at its top level, which then fill it again.
	/// </summary>
	public void InitPVE(int stageIdx)
	{
		UserDataManager.Instance.ResetTarget();

		// init
		TableStage tableStage = TableManager.Instance.Get<TableStage>();
		TableStage.Data dataStage = tableStage.GetData(stageIdx); ;
		TextAsset textasset = ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, dataStage.place) as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);

		// 최상위가 PVE일경우만 있고 고정.
		if (json.Keys.Contains("target_avatar"))
		{
			UserDataManager.Instance.UpdateTargetAvatar(json["target_avatar"]);
		}
		if (json.Keys.Contains("target_barrack"))
		{
			UserDataManager.Instance.UpdateTargetBarrack(json["target_barrack"]);
		}

		Transform map = MapManager.Instance.Spawn(dataStage.prefab);
		ObjectManager.Instance.Spawn_Building(json);
		ObjectManager.Instance.ShowGround(json);
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
	}
	public void InitRecordDefence(int maplevel)
	{
		// init
		TableMap tableMap = TableManager.Instance.Get<TableMap>();
		TableMap.Data dataMap = tableMap.GetData(1);
		TextAsset textasset =  ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, dataMap.place) as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);
		CellManager.Instance.SetBlock(json, maplevel);

		Transform map = MapManager.Instance.Spawn(dataMap.prefab);
		ObjectManager.Instance.Record_LoadDefenceTown(json, maplevel);
		ObjectManager.Instance.ShowGround(json);
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
	}
	/// <summary>
	/// The avatar index and level come from the daily table after any target_avatar in the JSON, so
	/// the table's values win. Enemy prefab loading is started but not waited on, so the map is
	/// spawned in the same frame.
	/// </summary>
	public void InitDaily(int dailyIdx)
	{
		UserDataManager.Instance.ResetTarget();

		// init
		TableDungeonDaily tableDungeonDaily = TableManager.Instance.Get<TableDungeonDaily>();
		TableDungeonDaily.Data dataDungeonDaily = tableDungeonDaily.GetData(dailyIdx);
		TextAsset textasset = ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, dataDungeonDaily.place) as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);

		if (json.Keys.Contains("target_avatar"))
		{
			UserDataManager.Instance.UpdateTargetAvatar(json["target_avatar"]);
		}
		if (json.Keys.Contains("target_barrack"))
		{
			UserDataManager.Instance.UpdateTargetBarrack(json["target_barrack"]);
		}

		UserDataManager.Instance.targetAvatarIdx = dataDungeonDaily.avatar_idx;
		UserDataManager.Instance.targetAvatarLevel = dataDungeonDaily.avatar_level;

		string[] pakeNames = UserDataManager.Instance.GetLoadEnemyPrefabNames();
		StartCoroutine(UnitPool.Instance.Load_Enemy(pakeNames, () => { }));
		Transform map = MapManager.Instance.Spawn(dataDungeonDaily.prefab);
		ObjectManager.Instance.Spawn_Building(json);
		ObjectManager.Instance.ShowGround(json);
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
	}

	/// <summary>
	/// Uses the fixed place "tutorial_town" with the prefab of map row 1. Blocks and cells are
	/// built at level 1.
	/// </summary>
	private void InitTutorialTown()
	{
		UserDataManager.Instance.ResetTarget();
		ObjectManager.Instance.Reset();
		// init
		TableMap tableMap = TableManager.Instance.Get<TableMap>();
		TableMap.Data dataMap = tableMap.GetData(1);
		TextAsset textasset = ResourceLoader.GetPrefab(ResourceLoader.DATA.PLACE, "tutorial_town") as TextAsset;
		JsonData json = JsonMapper.ToObject(textasset.ToString());
		CellManager.Instance.Generate(json);
		CellManager.Instance.SetBlock(json, 1);
		ObjectManager.Instance.Spawn_Building(json);
		ObjectManager.Instance.Spawn_Block(json, 1);

		Transform map = MapManager.Instance.Spawn(dataMap.prefab);
		UnitManager.Instance.SetSpawnZone(map);
		SocialManager.Instance.SetPortTransform(map);
		PathNodeManager.Instance.Generate(json);
		CellManager.Instance.SetObjectsRegion();
	}

	private IEnumerator VersionCheck()
	{
		// Passes OnResponseVersion as the callback for the version request sent to
		// clientData.versionUrl.
		yield return StartCoroutine(RequestHandler.Instance.RequestVersion(clientData.versionUrl, OnResponseVersion, true));
	}

	private void OnResponseVersion(JsonData jsonData)
	{
		// The Splash_Other scene is unloaded as soon as any version reply arrives.
		if (SceneManager.GetSceneByName("Splash_Other").isLoaded)
		{
			SceneManager.UnloadSceneAsync("Splash_Other");
		}

		bool isCheckComplete = false;
		for (int i = 0; i < jsonData.Count; i++)
		{
			IDictionary dicData = jsonData[i] as IDictionary;

			string jsonStore = dicData["store"].ToString();
			string jsonPackage = dicData["package"].ToString();
			// Every entry's store string must parse into AppInitializer.Store, or Enum.Parse
			// throws before the store comparison.
			AppInitializer.Store findStore = (AppInitializer.Store)Enum.Parse(typeof(AppInitializer.Store), jsonStore);
			if (findStore != store)
				continue;
			string ver = string.Empty;
			string ver_pre = string.Empty;

			string url_patch = string.Empty;
			string url_game = string.Empty;
			string url_socket = string.Empty;
			string ver_review = string.Empty;

			// Only an entry whose store and package match this build is used. The first such entry
			// decides: it either returns with the store popup or breaks out of the loop.
			if (jsonStore.Equals(clientData.store.ToString()) && jsonPackage.Equals(Application.bundleIdentifier))
			{
				// QA 서버체크부터.
				if (!string.IsNullOrEmpty(dicData["ver_qa"].ToString()) 
					&& Application.version.Equals(dicData["ver_qa"].ToString()))
				{
					IsReviewServer = true;
					ver = dicData["ver_qa"].ToString();
					ver_pre = ver;
					url_patch = dicData["url_qa_patch"].ToString();
					url_game = dicData["url_qa_game"].ToString();
					url_socket = dicData["url_qa_socket"].ToString();
					ver_review = dicData["ver_qa_patch"].ToString();
				}
				// 리뷰 서버 체크.
				else if (!string.IsNullOrEmpty(dicData["ver_review"].ToString()) 
					&& Application.version.Equals(dicData["ver_review"].ToString()))
				{
					IsReviewServer = true;
					ver = dicData["ver_review"].ToString();
					ver_pre = ver;
					url_patch = dicData["url_review_patch"].ToString();
					url_game = dicData["url_review_game"].ToString();
					url_socket = dicData["url_review_socket"].ToString();
					ver_review = dicData["ver_review_patch"].ToString();
				}
				else
				{
					IsReviewServer = false;
					ver = dicData["ver"].ToString();
					ver_pre = dicData["ver_pre"].ToString();
					url_patch = dicData["url_patch"].ToString();
					url_game = dicData["url_game"].ToString();
					url_socket = dicData["url_socket"].ToString();
					urlStore = dicData["url_store"].ToString();
					ver_review = dicData["ver_patch"].ToString();
				}

				RequestHandler.Instance.PatchVer = ver_review;
				RequestHandler.Instance.PatchUrl = url_patch;
				// 앱 버전체크
				CHECK_VER ret = CheckBuildVersion(ver);
				CHECK_VER ret_pre = CheckBuildVersion(ver_pre);
				
				if (ret_pre == CHECK_VER.LOW || ret == CHECK_VER.HIGH)
				{
					ChangeScene(SCENE.PATCH, true);
					return;
				}
				else
				{
					RequestHandler.Instance.ServerUrl = url_game;
					SocketIOManager.Instance.SetURL(url_socket.Trim());

					// Without a local patch.txt, needPatch is set to true so PATCH downloads
					// bundles.
					string patchfilename = GlobalFunction.getPathForDocumentsFile("patch.txt");
					// 패치 체크
					if (File.Exists(patchfilename))
					{
					
						PatchManager.Instance.patchload.myPatchTable = PatchManager.Instance.JsonDeserializeObject<MyPatchTable>(patchfilename);
						// 혹시 비정상종료가 되서 딕션어리의 Key, Value 가 값이 틀어질수 있기때문에. Key가 값이 다를시. 새로 딕션어리 만들어서 대체해준다. ( Crash Check )
						if (PatchManager.Instance.patchload.myPatchTable.dicHeader != null && PatchManager.Instance.patchload.myPatchTable.dicHeader.Count > 0)
						{
							// The first header's key is compared with its filename. If they
							// differ, the whole dictionary is rebuilt keyed by filename; the
							// do-while starts with the entry already read.
							var dicHeader = PatchManager.Instance.patchload.myPatchTable.dicHeader;
							var headerEnum = dicHeader.GetEnumerator();
							headerEnum.MoveNext();
							if (headerEnum.Current.Key.Equals(headerEnum.Current.Value.filename) == false)
							{
								Dictionary<string, PatchHeader> newDicHeader = new Dictionary<string, PatchHeader>();
								do
								{
									newDicHeader.Add(headerEnum.Current.Value.filename, headerEnum.Current.Value);
								} while (headerEnum.MoveNext());
								PatchManager.Instance.patchload.myPatchTable.dicHeader = newDicHeader;
							}

						}
						// needPatch comes from comparing the saved table version with the server's
						// patch version set above.
						needPatch = CheckPatchVersion(PatchManager.Instance.patchload.myPatchTable.Version, RequestHandler.Instance.PatchVer);
					}
					else
					{
						needPatch = true;
					}
					isCheckComplete = true;
					break;
				}
			}
		}
		// Reached after the matching entry or when none matched; in the latter case needPatch
		// keeps its earlier value.
		ChangeScene(SCENE.PATCH, false, needPatch);
	}

	/// <summary>
	/// Compares the first three dot-separated parts. It returns true (patch needed) on any
	/// unparsable part, or when a local part is below the server's part at the same position; a
	/// higher local part does not end the scan. Example: local 1.2.0 against server 1.2.5 is true
	/// at the third part, while 1.2.5 against 1.2.5 is false.
	/// </summary>
	private bool CheckPatchVersion(string mytableVer, string servertableVer)
	{
		string[] stServerVer = servertableVer.Split('.');
		string[] stMyVer = mytableVer.Split('.');
		int iServerVer = 0;
		int iMyVer = 0;

		for (int i = 0; i < 3; i++)
		{
			if (int.TryParse(stServerVer[i], out iServerVer) == false ||
			    int.TryParse(stMyVer[i], out iMyVer) == false)
			{
				return true;
			}
			if (iMyVer < iServerVer)
			{
				return true;
			}
		}
		return false;
	}
	

	/// <summary>
	/// Compares the app version with verStr from left to right, and the first differing part
	/// decides. Both must split into exactly three integers, otherwise ERROR. Example: app 1.2.3
	/// against 1.2.10 compares 3 with 10 numerically and gives LOW.
	/// </summary>
	private CHECK_VER CheckBuildVersion(string verStr)
	{
		string[] stMyVer = Application.version.Split('.');
		string[] stVer = verStr.Split('.');
		if (stMyVer == null || stMyVer.Length != 3 || stVer == null || stVer.Length != 3)
		{
			return CHECK_VER.ERROR;
		}
		int iMy = 0;
		int iVer = 0;
		for (int i = 0; i < 3; ++i)
		{
			if (int.TryParse(stMyVer[i], out iMy) == false || int.TryParse(stVer[i], out iVer) == false)
			{
				return CHECK_VER.ERROR;
			}
			if (iVer < iMy)
			{
				return CHECK_VER.HIGH;
			}
			else if (iMy < iVer)
			{
				return CHECK_VER.LOW;
			}
		}
		return CHECK_VER.EQUAL;
	}
	#endregion

	#region Download Resource
	/// <summary>
	/// Reuses a PatchdownLoad on this object or adds one, stores it on PatchManager, runs its CSV
	/// download, then polls IsComplete each frame. The two analytics events mark the start and end
	/// of the download.
	/// </summary>
	public IEnumerator PatchBundle()
	{
		ThirdPartySDKManager.Instance.FIrstTime("F_PATCH_START");
		
		PatchManager.Instance.patchload = gameObject.GetComponent<PatchdownLoad>();
		if (PatchManager.Instance.patchload == null)
		{
			PatchManager.Instance.patchload = gameObject.AddComponent<PatchdownLoad>();
		}
		yield return StartCoroutine(PatchManager.Instance.patchload.downCSV());
		
		while (!PatchManager.Instance.patchload.IsComplete)
		{
			yield return null;
		}
		ThirdPartySDKManager.Instance.FIrstTime("F_PATCH");
		yield return null;
	}

	private IEnumerator PatchLogic()
	{
		yield return null;
	}

    /// <summary>
    /// Tables load before UI.
    /// </summary>
    private IEnumerator LoadResourcePatch()
    {
        // table //
        yield return StartCoroutine(TableManager.Instance.LoadPatch());

        // ui //
        yield return StartCoroutine(UIManager.Instance.LoadPatch());
    }

    /// <summary>
    /// Releases in the opposite order to LoadResourcePatch: UI first, then tables.
    /// </summary>
    private void UnloadResourcePatch()
    {
        // ui //
        UIManager.Instance.UnloadPatch();

        // table //
        TableManager.Instance.UnloadPatch();
    }

    /// <summary>
    /// Runs the loaders one at a time from a queue, each followed by an end-of-frame wait. Gauge
    /// steps 0 to 2 use LoadGageShow and 3 to 5 use LoadGageShowFake, against LoadCount(5). Billing
    /// and auto-logout are initialised only after every loader finished.
    /// </summary>
    private IEnumerator LoadResourceGame()
    {
		UIPatch ui = UIManager.Instance.Get<UIPatch>();
		ui.LoadCount(5);

		Queue<IEnumerator> queue = new Queue<IEnumerator>();

		queue.Enqueue(TableManager.Instance.LoadString());
		queue.Enqueue(ui.LoadGageShow(0));
		queue.Enqueue(TableManager.Instance.LoadGame());

		queue.Enqueue(ui.LoadGageShow(1));
        queue.Enqueue(UIManager.Instance.LoadGame());

        queue.Enqueue(ui.LoadGageShow(2));
        queue.Enqueue(EffectManager.Instance.Load());

        queue.Enqueue(ui.LoadGageShowFake(3));
        queue.Enqueue(MapManager.Instance.Load());

        queue.Enqueue(ui.LoadGageShowFake(4));
        queue.Enqueue(ObjectManager.Instance.Load());

        queue.Enqueue(UnitManager.Instance.Load());

        queue.Enqueue(ui.LoadGageShowFake(5));
		
		while(queue.Count > 0)
        {
            yield return StartCoroutine(queue.Dequeue());
			yield return YieldInsturctionCache.WaitForEndOfFrame;
        }
        
        Billing.BillingManager.Instance.Init();
        AutoLogout.Instance.Init();
    }

    /// <summary>
    /// Full teardown used when PATCH is entered: it unloads game assets and releases user, gift,
    /// quest, mini-game and receive-handler data so LoadResourceGame can start over.
    /// </summary>
    private void UnloadResourceGame()
    {
        BulletManager.Instance.Unload();
        UnitManager.Instance.Unload();
        ObjectManager.Instance.Unload();
        MapManager.Instance.Unload();
        EffectManager.Instance.Unload();
        UIManager.Instance.UnloadGame();
        TableManager.Instance.UnloadGame();
        DefenceManager.Instance.Reset();
        CommanderManager.instance.RemoveAll();
        UserDataManager.Instance.ResetUserData(false);
        GiftManager.Instance.Release();
        QuestManager.Instance.Release();
        MiniGameManager.Instance.Release();
        ReceiveHandler.AllRelease();
        UI3DCamera.Instance.Close();
        AtlasManager.Instance.Unload();
    }

    /// <summary>
    /// Per-scene reset of the bullet, unit, object, map, effect and defence managers without
    /// unloading assets. It is called before each town build in DoChangeScene.
    /// </summary>
    public void ResetResource()
    {
    	BulletManager.Instance.Reset();
        UnitManager.Instance.Reset();
        ObjectManager.Instance.Reset();
        MapManager.Instance.Reset();
        EffectManager.Instance.Reset();
        DefenceManager.Instance.Reset();
    }

    private void LogIn_Success()
    {
        StartCoroutine(Load_AfterLogin());
    }

	/// <summary>
	/// Same pool loading as AfterLogin, plus patch gauge steps 6 and 7, then it enters LOGIN.
	/// </summary>
	IEnumerator Load_AfterLogin()
	{
	    yield return StartCoroutine(UnitPool.Instance.Load_DeckUnit(true));
        yield return StartCoroutine(UnitPool.Instance.Load_AvatarUnit(true));

		UIPatch ui = UIManager.Instance.Get<UIPatch>();
	    yield return StartCoroutine(ui.LoadGageShow(6));
        yield return StartCoroutine(ObjectPool.Instance.Load_Hometown());
        BulletPool.Instance.Initialize();
	    yield return StartCoroutine(ui.LoadGageShow(7));

		ChangeScene(SCENE.LOGIN);
		yield return null;
	}

    #region AfterLogin
    public void Login_IdInput_Success()
	{
	}

	/// <summary>
	/// Loads the deck and avatar unit pools, then the hometown object pool, and finally initialises
	/// the bullet pool.
	/// </summary>
	IEnumerator AfterLogin()
	{
	    yield return StartCoroutine(UnitPool.Instance.Load_DeckUnit(true));
        yield return StartCoroutine(UnitPool.Instance.Load_AvatarUnit(true));
	    yield return StartCoroutine(ObjectPool.Instance.Load_Hometown());
        BulletPool.Instance.Initialize();
	    yield return null;
	}
	#endregion

	/// <summary>
	/// Acts only in LOBBY. It clears units, spawns each minion of the currently selected deck if
	/// that deck exists, then the selected avatar.
	/// </summary>
	public void UpdateRoamingUnit()
	{
		if (currentScene != SCENE.LOBBY)
			return;

		UnitManager.Instance.Reset();

		// Spawn NPC
		if (UserDataManager.Instance.users_minion_decks.ContainsKey(UserDataManager.Instance.users.Unit_Deck_Select_Num))
		{
			TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
			var em = UserDataManager.Instance.users_minion_decks[UserDataManager.Instance.users.Unit_Deck_Select_Num].GetEnumerator();
			while (em.MoveNext())
			{
				UnitManager.Instance.Spawn(em.Current.Value.Unit_IDX);
			}
		}
		int avatarIdx = UserDataManager.Instance.GetSelectedAvatarIDX();
		UnitManager.Instance.Spawn(avatarIdx);
	}

	/// <summary>
	/// Acts only in OTHER_USER. Every deck of the visited user is spawned, not just one, followed
	/// by the friend's avatar; the false argument is passed on every spawn.
	/// </summary>
	public void UpdateRoamingTargetUnit()
	{
		if (currentScene != SCENE.OTHER_USER)
			return;

		UnitManager.Instance.Reset();

		var e_deck = UserDataManager.Instance.target_minion_deck.GetEnumerator();
		while (e_deck.MoveNext())
		{
			TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
			var e = e_deck.Current.Value.GetEnumerator();
			while (e.MoveNext())
			{
				UnitManager.Instance.Spawn(e.Current.Value.Unit_IDX, false);
			}
		}
		int avatarIdx = SocialManager.Instance.TargetFriendInfo.Avatar_IDX;
		UnitManager.Instance.Spawn(avatarIdx, false);
	}

	/// <summary>
	/// Returns null for any scene without a battle UI, including BATTLE_RESULT. TUTORIAL_BATTLE
	/// shares the PVE/PVP manager with BATTLE.
	/// </summary>
	public IBattleController GetBattleController()
	{
		IBattleController battleController = null;

		switch (currentScene)
		{
			case SCENE.TUTORIAL_BATTLE:
			case SCENE.BATTLE:
				battleController = UIManager.Instance.Get<UIBattlePVEP_Manager>();
				break;
			case SCENE.BATTLE_CLAN:
				battleController = UIManager.Instance.Get<UIBattleClan_Manager>();
				break;
			case SCENE.RECORD_PLAY:
				battleController = UIManager.Instance.Get<UIBattleRecordPlay2_Manager>();
				break;
			case SCENE.BATTLE_DAILY:
				battleController = UIManager.Instance.Get<UIBattleDaily_Manager>();
				break;
			case SCENE.BATTLE_DEFENCE:
				battleController = UIManager.Instance.Get<UIBattleDefence_Manager>();
				break;
		}
		return battleController;
	}
	/// <summary>
	/// Installed as RequestHandler's start delegate once resources have loaded. It activates the
	/// network indicator only if it is not already active.
	/// </summary>
	private void DelegateRequestStart()
	{
		var ui = UIManager.Instance.Get<UIWWWIndicator>();
		if (ui == null || ui.IsActivate == false)
		{
			UIManager.Instance.Activate<UIWWWIndicator>();
		}
	}
	/// <summary>
	/// The error message is ignored; the indicator is hidden on every request end.
	/// </summary>
	private void DelegateRequestEnd(string errMsg)
	{
		UIManager.Instance.Deactivate<UIWWWIndicator>();
	}
	#endregion
}
