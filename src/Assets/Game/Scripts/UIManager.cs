/*
 * Keeps one hidden instance of each UI prefab under this object, keyed by its component type, and
 * turns them on and off on request. Load<T> and DynamicUI<T>.Load bring prefabs in from patch
 * bundles or resources and register them in dict or dynamicDict, and lookups search dict first,
 * then dynamicDict. Activate<T> records the type in listActivated and the back-button stack.
 * PostActivate then loads any dependent dynamic UIs listed in Awake before calling the UI's own
 * Activate. A scene switch moves earlier scenes and popups into listDeactivate, which
 * DelayDeactivate empties a frame later, and Update sends the Escape key to the top of the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using System.Linq;
using UIChatting;

public class UIManager : SingletonBase<UIManager> {
	/// <summary>
	/// Orders panels so that a panel whose GameObject carries a UIBase comes first, and the others
	/// by ascending depth. Panel1 is checked before panel2, so when both carry a UIBase the result
	/// is -1.
	/// </summary>
	public class UIPanelCompare : IComparer<UIPanel>
	{
		public int Compare(UIPanel panel1, UIPanel panel2)
		{
			if(panel1.gameObject.GetComponent<UIBase>() != null)
				return -1;
			if(panel2.gameObject.GetComponent<UIBase>() != null)
				return 1;

			if(panel1.depth < panel2.depth)
				return -1;
			if(panel1.depth > panel2.depth)
				return 1;

			return 0;
		}
	};

	/// <summary>
	/// Sorts UI types by the renderOrder of their loaded instance, then by their TYPE value. A type
	/// with no loaded instance sorts first. Each type is looked up through the singleton, so the
	/// manager must exist before sorting.
	/// </summary>
	public class UIRenderOrderCompare : IComparer<System.Type>
	{
		public int Compare(System.Type type1, System.Type type2)
		{
			UIBase uiBase1 = UIManager.Instance.Get(type1);
			UIBase uiBase2 = UIManager.Instance.Get(type2);

			if(uiBase1 == null)
				return -1;
			if(uiBase2 == null)
				return 1;

			if(uiBase1.renderOrder < uiBase2.renderOrder)
				return -1;
			if(uiBase1.renderOrder > uiBase2.renderOrder)
				return 1;

			if(uiBase1.type < uiBase2.type)
				return -1;
			if(uiBase1.type > uiBase2.type)
				return 1;

			return 0;
		}
	};

	/// <summary>
	/// Non-generic handle that lets dependencyUIDict keep dependents of different types in one
	/// list. uiBase stays null until Load finds the component.
	/// </summary>
	private abstract class DynamicUIBase
	{
		public string prefabName;
		public UIBase uiBase = null;

		public abstract System.Type SystemType{get;}
		public abstract IEnumerator Load();
	}

	private class DynamicUI<T> : DynamicUIBase where T : UIBase
	{
		public DynamicUI(string prefabName)
		{
			this.prefabName = prefabName;
		}
		public override System.Type SystemType {
			get {
				return typeof(T);
			}
		}
		/// <summary>
		/// Loads only from resources, never from patch bundles, and checks the request once a frame
		/// until it is done. The instance is then parented under the manager with an identity local
		/// transform and hidden. It returns at once if the type is already in either dictionary, so
		/// a second handle of the same type keeps uiBase null.
		/// </summary>
		public override IEnumerator Load()
		{
			if(UIManager.Instance.IsLoaded(typeof(T)) == true)
				yield break;
			
			ResourceRequest resourceRequest = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UI, prefabName);
			if(resourceRequest != null)
			{
				while(resourceRequest.isDone == false)
				{
					yield return null;
				}

				GameObject goPrefab = ResourceLoader.GetInstance(resourceRequest.asset);
				if(goPrefab == null)
					yield break;

				if(goPrefab != null) {
					goPrefab.transform.parent = UIManager.Instance.gameObject.transform;
					goPrefab.transform.localPosition = Vector3.zero;
					goPrefab.transform.localRotation = Quaternion.identity;
					goPrefab.transform.localScale = Vector3.one;
					goPrefab.SetActive(false);
					
					uiBase = goPrefab.GetComponent<T>();
					// Registered in dynamicDict rather than dict, so Unload<T> never sees it. It
					// is removed through ClearDynamicDict in DestroyChildDynamicUI.
					UIManager.Instance.dynamicDict.Add(typeof(T), uiBase);
				}
			}
		}
	}

	/// <summary>
	/// Type of the TYPE.Scene UI most recently activated; IsActivateComplete and OnTabScreen act on
	/// it.
	/// </summary>
	private System.Type activatedScene = null;
	/// <summary>
	/// Holds the scene that was current before the last scene switch or DeactivateByType call.
	/// </summary>
	private System.Type previousScene = null;
	private UICamera uicamera = null;
	/// <summary>
	/// UIs loaded by Load&lt;T&gt;, keyed by component type. There is at most one instance per
	/// type, since Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<System.Type, UIBase> dict = new Dictionary<System.Type, UIBase>();
	private Dictionary<System.Type, UIBase> dynamicDict = new Dictionary<System.Type, UIBase>();
	/// <summary>
	/// Maps a UI type to the dynamic UIs that PostActivate loads before that UI activates; filled
	/// once in Awake.
	/// </summary>
	private Dictionary<System.Type, List<DynamicUIBase>> dependencyUIDict = new Dictionary<System.Type, List<DynamicUIBase>>();
	/// <summary>
	/// Types activated through Activate&lt;T&gt;, in activation order. A type appears at most once,
	/// because Activate returns early when it is already here.
	/// </summary>
	private List<System.Type> listActivated = new List<System.Type>();
	/// <summary>
	/// Types taken out of listActivated that still wait for their Deactivate call in
	/// DelayDeactivate or LoadDynamicUI.
	/// </summary>
	private List<System.Type> listDeactivate = new List<System.Type>();
	/// <summary>
	/// Back-button order of opened UIs. Update closes from the end, and Deactivate removes only the
	/// last occurrence of a type.
	/// </summary>
	private List<System.Type> stackUIbase = new List<System.Type>();

	public UICamera uiCamera
	{
		get
		{
			// Finds the UICamera on the child named Camera the first time the property is read,
			// then reuses it; the setter replaces the cached value.
			if(uicamera == null) {
				uicamera = transform.FindChild("Camera").GetComponent<UICamera>();
			}
			return uicamera;
		}
		set
		{
			uicamera = value;
		}
	}

	//-----------------------------------
	private void Awake()
	{
		// Each key is a UI type, and its list names prefabs to load dynamically when that UI
		// activates. Dictionary.Add throws on a repeated key, so each type can be registered only
		// once. Four battle managers share BattleReward through separate handles, and IsLoaded
		// lets only the first load create an instance.
		System.Type type = null;

		// UILobby
		type = typeof(UILobby);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIPackageManager>("Package/Package"));

		// WorldMap
		type = typeof(UIWorldMapManager);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIPVP_Lobby>("PVP_Lobby_New"));
		dependencyUIDict[type].Add(new DynamicUI<UIDungeon_DailyManager>("Dungeon_Daily"));

		// 일퀘 결과 팝업
		type = typeof(UIBattleDaily_Manager);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIResult_Manager>("BattleReward"));

		// 클랜 결과 팝업
		type = typeof(UIBattleClan_Manager);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIResult_Manager>("BattleReward"));

		// 영웅의 전당 결과 팝업
		type = typeof(UIBattlePVEP_Manager);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIResult_Manager>("BattleReward"));

		// 방어스테이지 결과 팝업
		type = typeof(UIBattleDefence_Manager);
		dependencyUIDict.Add(type, new List<DynamicUIBase>());
		dependencyUIDict[type].Add(new DynamicUI<UIResult_Manager>("BattleReward"));
	}

	//-----------------------------------
	public IEnumerator LoadPatch()
	{
		// Starts the intro load without waiting on it and waits only for the patch screen. The
		// caller resumes once UIPatch is registered, whether or not UIIntro is yet.
		StartCoroutine(Load<UIIntro>("Intro/Intro"));
		yield return StartCoroutine(Load<UIPatch>("Intro/Patch"));
	}

	public void Reset()
	{
		// Forgets every loaded and activated UI but destroys no GameObject, and leaves
		// stackUIbase, activatedScene and dependencyUIDict as they are.
		dict.Clear();
		dynamicDict.Clear();
		listActivated.Clear();
		listDeactivate.Clear();
	}

	//-----------------------------------
	public void UnloadPatch()
	{
		Unload<UIPatch>();
	}

	//-----------------------------------
	public void UnloadLogin()
	{
		Unload<UILogin>();
		Unload<UIIntro>();
	}

	//-----------------------------------
	public void UnloadTutorial()
	{
		Unload<UITutorialRecon>();
	}

	//-----------------------------------
	public IEnumerator LoadGame()
	{
		// Queues every game UI load and runs the loads one after another, so each prefab is
		// registered before the next starts.
		Queue<IEnumerator> coroutinequeue = new Queue<IEnumerator>();
		coroutinequeue.Enqueue(Load<UILogin>("Intro/Login"));
		coroutinequeue.Enqueue(Load<UISystemMessage>("SystemMessage"));
		coroutinequeue.Enqueue(Load<UILobby>("Lobby"));
		coroutinequeue.Enqueue(Load<UIAttendance_Controller>("Attendance/Attendance"));
		coroutinequeue.Enqueue(Load<UIAttendance_NR_Controller>("Attendance/Attendance_NR_Controller"));
		coroutinequeue.Enqueue(Load<UIPopupHotTimeEvent>("Popup/GlobalBuffInfo"));
		coroutinequeue.Enqueue(Load<UIDeckManager>("DeckManager"));
		coroutinequeue.Enqueue(Load<UIArmy_Avatar>("SelectAvatar"));
		coroutinequeue.Enqueue(Load<UIArmy_DefenceAvatar>("SelectDefenceAvatar"));
		coroutinequeue.Enqueue(Load<UIArmy_PopupSelectDeck>("SelectDeck"));
		coroutinequeue.Enqueue(Load<UIMailBox>("MailBox"));
		coroutinequeue.Enqueue(Load<UILoading>("Loading"));
		coroutinequeue.Enqueue(Load<UIBattleCutScene>("BattleCutScene"));
		coroutinequeue.Enqueue(Load<UIBattlePVEP_Manager>("BattlePVEP"));
		coroutinequeue.Enqueue(Load<UIBattleClan_Manager>("BattleClan"));
		coroutinequeue.Enqueue(Load<UIBattleDaily_Manager>("BattleDaily"));
		coroutinequeue.Enqueue(Load<UIBattleRecordPlay2_Manager>("BattleRecord_Play"));
		coroutinequeue.Enqueue(Load<UIDefenceWar_Manager>("BattleLobby/DefenceWar"));
		coroutinequeue.Enqueue(Load<UIBattleDefence_Manager>("BattleDefence"));
		coroutinequeue.Enqueue(Load<UIHUD>("HUD"));
		coroutinequeue.Enqueue(Load<UIMinigameManager>("MiniGame_New"));
		coroutinequeue.Enqueue(Load<UIPubShopSelect>("PubShopSelect"));
		coroutinequeue.Enqueue(Load<UIFriendManager>("Friend"));
		coroutinequeue.Enqueue(Load<UILobbyOtherUser>("Lobby_OtherUser"));
		coroutinequeue.Enqueue(Load<UIPVP_LeagueInfo>("PVP/LeagueInfo"));
		coroutinequeue.Enqueue(Load<UIPVP_LeagueMember>("PVP/LeagueMember"));
		coroutinequeue.Enqueue(Load<UIShop_Manager>("Shop"));
		coroutinequeue.Enqueue(Load<UIGachaShop_Manager>("GachaShop"));
		coroutinequeue.Enqueue(Load<UIWorldMapManager>("WorldMap"));
		coroutinequeue.Enqueue(Load<UIStageRecon>("Recon/StageRecon"));
		coroutinequeue.Enqueue(Load<UIBattle_Search>("Recon/BattleSearch"));
		coroutinequeue.Enqueue(Load<UIBattleRevengeRecon>("Recon/BattleRevenge"));
		coroutinequeue.Enqueue(Load<UILobbyDetail_Manager>("LobbyDetail Manager"));
		coroutinequeue.Enqueue(Load<UIOption>("Option"));
		coroutinequeue.Enqueue(Load<UITutorialManager>("Tutorial/TutorialManager"));
		coroutinequeue.Enqueue(Load<UITutorialRecon>("Tutorial/TutorialRecon"));
		coroutinequeue.Enqueue(Load<UIActManager>("PVE_Panel"));
		coroutinequeue.Enqueue(Load<UIBattleRecord_Manager>("BattleRecord"));
		coroutinequeue.Enqueue(Load<UIQuestManager>("Quest"));
		coroutinequeue.Enqueue(Load<UIClanManager>("Clan"));
		coroutinequeue.Enqueue(Load<UIClanWarRecon>("Clan/ClanWar/ClanWarRecon"));
		coroutinequeue.Enqueue(Load<UIIndicator>("Indicator"));
		coroutinequeue.Enqueue(Load<UIWWWIndicator>("WWWIndicator"));
		coroutinequeue.Enqueue(Load<UIRewardManager>("Reward"));
		coroutinequeue.Enqueue(Load<UIToolTip>("ToolTip"));
		coroutinequeue.Enqueue(Load<UISelectPopup>("SelectPopup"));
		coroutinequeue.Enqueue(Load<UIConstruct_Manager>("Construct"));
		coroutinequeue.Enqueue(Load<AvatarManagement_Manager>("AvatarManagement"));
		coroutinequeue.Enqueue(Load<UIChattingManager>("Chat"));
		coroutinequeue.Enqueue(Load<UIPVP_LeagueFinish>("LobbyPopup/PVPLeagueFinish"));
		coroutinequeue.Enqueue(Load<UIBuildingComplete>("LobbyPopup/BuildingComplete"));
		coroutinequeue.Enqueue(Load<UIDefenceFail>("LobbyPopup/DefenceFail"));
		coroutinequeue.Enqueue(Load<UIBuilderManager>("Builder"));
		coroutinequeue.Enqueue(Load<UIBarrack>("Barrack"));
		coroutinequeue.Enqueue(Load<UIAvatarHeal>("Army/AvatarHeal"));
		coroutinequeue.Enqueue(Load<UIMinionRecruit>("Army/MinionRecruit"));
		coroutinequeue.Enqueue(Load<UIUnitCollection>("Army/UnitCollection"));
		coroutinequeue.Enqueue(Load<UIPopupGuideManager>("PopupGuideManager"));

		// Looked up once before the loop. If the patch screen is not loaded, the loads still run
		// but no gauge is updated.
		UIPatch uiPatch = UIManager.Instance.Get<UIPatch>();
		// Held as a float so the step 1.0f/allcount is not integer division. With the 58 queued
		// loads each step adds about 0.0172, reaching 1.0 after the last.
		float allcount = coroutinequeue.Count;

		while(coroutinequeue.Count > 0)
		{
			yield return StartCoroutine(coroutinequeue.Dequeue());
			if (uiPatch != null)
				StartCoroutine(uiPatch.LoadGageShowAddedValue(1.0f/allcount));
			// Waits to the end of the frame between loads, spreading the instantiation over
			// frames.
			yield return YieldInsturctionCache.WaitForEndOfFrame;
		}
	}

	//-----------------------------------
	public void UnloadGame()
	{
		// Types never loaded are skipped, because Unload<T> just returns false for them.
		Unload<UISystemMessage>();
		Unload<UIIntro>();
		Unload<UILogin>();
		Unload<UILobby>();
		Unload<UIAttendance_Controller>();
		Unload<UIAttendance_NR_Controller>();
		Unload<UIPopupHotTimeEvent>();
		Unload<UIDeckManager>();
		Unload<UIArmy_Avatar>();
		Unload<UIArmy_DefenceAvatar>();
		Unload<UIArmy_PopupSelectDeck>();
		Unload<UIMailBox>();
		Unload<UILoading>();
		Unload<UIBattleCutScene>();
		Unload<UIBattlePVEP_Manager>();
		Unload<UIBattleClan_Manager>();
		Unload<UIBattleDaily_Manager>();
		Unload<UIBattleRecordPlay2_Manager>();
		Unload<UIDefenceWar_Manager>();
		Unload<UIBattleDefence_Manager>();
		Unload<UIHUD>();
		Unload<UIMinigameManager>();
		Unload<UIPubShopSelect>();
		Unload<UIFriendManager>();
		Unload<UILobbyOtherUser>();
		Unload<UIShop_Manager>();
		Unload<UIPVP_LeagueInfo>();
		Unload<UIPVP_LeagueMember>();
		Unload<UIGachaShop_Manager>();
		Unload<UIWorldMapManager>();
		Unload<UIStageRecon>();
		Unload<UIBattle_Search>();
		Unload<UIBattleRevengeRecon>();
		Unload<UILobbyDetail_Manager>();
		Unload<UIOption>();
		Unload<UITutorialManager>();
		Unload<UITutorialRecon>();
		Unload<UIActManager>();
		Unload<UIBattleRecord_Manager>();
		Unload<UIQuestManager>();
		Unload<UIClanManager>();
		Unload<UIClanWarRecon>();
		Unload<UIIndicator>();
		Unload<UIWWWIndicator>();
		Unload<UIRewardManager>();
		Unload<UIToolTip>();
		Unload<UISelectPopup>();
		Unload<UIConstruct_Manager>();
		Unload<AvatarManagement_Manager>();
		Unload<UIChattingManager>();
		Unload<UIPVP_LeagueFinish>();
		Unload<UIBuildingComplete>();
		Unload<UIDefenceFail>();
		Unload<UIBuilderManager>();
		Unload<UIBarrack>();
		Unload<UIAvatarHeal>();
		Unload<UIMinionRecruit>();
		Unload<UIUnitCollection>();
		Unload<UIPopupGuideManager>();

		// Passing force true also removes dependents of TYPE.Scene, which the default call leaves
		// in place.
		if(dependencyUIDict != null) {
			List<System.Type> keyList = dependencyUIDict.Keys.ToList();
			
			for(int i=0; i<keyList.Count; i++)
				DestroyChildDynamicUI(keyList[i], true);
		}
	}

	//-----------------------------------
	private IEnumerator Load<T>(string prefabName) where T : UIBase
	{
		// Does nothing if the type is already in either dictionary. Otherwise it uses a patch
		// asset bundle when the patch table lists prefabName, else the resources folder. Either
		// way it waits a frame at a time for the async request, instantiates the asset, hides it
		// under the manager with an identity local transform, and registers its T component in
		// dict.
		if(IsLoaded(typeof(T)) == true)
			yield break;

		if (PatchManager.Instance.patchload.myPatchTable != null && PatchManager.Instance.isContainKey (prefabName)) {
			AssetBundleCreateRequest assetresourceRequest = PatchManager.Instance.Load_Bundle (prefabName);
			if (assetresourceRequest != null) {
				while (!assetresourceRequest.isDone) {
					yield return null;
				}

				GameObject goPrefab = null;
				try {
					// Any exception while instantiating ends the coroutine quietly and leaves the
					// type unregistered, so a later Load<T> call tries again.
					goPrefab = ResourceLoader.GetInstance (assetresourceRequest.assetBundle.mainAsset);
				}
				catch (System.Exception) {
					yield break;
				}

				if (goPrefab == null)
					yield break;

				if (goPrefab != null) {
					goPrefab.transform.parent = transform;
					goPrefab.transform.localPosition = Vector3.zero;
					goPrefab.transform.localRotation = Quaternion.identity;
					goPrefab.transform.localScale = Vector3.one;
					goPrefab.SetActive (false);

					dict.Add (typeof(T), goPrefab.GetComponent<T> ());
				}
			}
		}
		else {
			// The resources path repeats the bundle steps with a ResourceRequest instead.
			ResourceRequest resourceRequest = ResourceLoader.GetPrefabAsync (ResourceLoader.DATA.UI, prefabName);
			if (resourceRequest != null) {
				while (!resourceRequest.isDone) {
					yield return null;
				}

				GameObject goPrefab = null;
				try {
					goPrefab = ResourceLoader.GetInstance (resourceRequest.asset);
				}
				catch (System.Exception) {
					yield break;
				}

				if (goPrefab == null)
					yield break;

				if (goPrefab != null) {
					goPrefab.transform.parent = transform;
					goPrefab.transform.localPosition = Vector3.zero;
					goPrefab.transform.localRotation = Quaternion.identity;
					goPrefab.transform.localScale = Vector3.one;
					goPrefab.SetActive (false);

					dict.Add (typeof(T), goPrefab.GetComponent<T> ());
				}
			}
		}

	}

	//-----------------------------------
	private bool Unload<T>() where T : UIBase
	{
		// Removes the entry before Release and Destroy, so a second call just returns false. It
		// touches only dict, not listActivated or stackUIbase.
		if(dict.ContainsKey(typeof(T)) == false)
			return false;

		UIBase uiBase = dict[typeof(T)];
		dict.Remove(typeof(T));
		uiBase.Release();
		Destroy(uiBase.gameObject);
		return true;
	}

	//-----------------------------------
	public T Get<T>() where T : UIBase
	{
		// dict wins when a type is in both dictionaries; null is returned when neither holds it.
		if(dict.ContainsKey(typeof(T)) == true)
			return (T)dict[typeof(T)];

		if(dynamicDict.ContainsKey(typeof(T)) == true)
			return (T)dynamicDict[typeof(T)];

		return (T)null;
	}
	/// <summary>
	/// Non-generic form, used where only a System.Type is at hand, such as list and stack entries.
	/// </summary>
	public UIBase Get(System.Type type)
	{
		if(dict.ContainsKey(type) == true)
			return dict[type];

		if(dynamicDict.ContainsKey(type) == true)
			return dynamicDict[type];
	
		return null;
	}

	//-----------------------------------
	public bool IsLoaded(System.Type type)
	{
		// A null type, as activatedScene is before any scene activates, counts as not loaded.
		if(type == null)
			return false;

		return dict.ContainsKey(type) || dynamicDict.ContainsKey(type);
	}

	public bool IsActivateComplete()
	{
		// Tells whether PostActivate has finished for the current scene. It is false before any
		// scene activates, or once that scene is no longer in either dictionary.
		if(activatedScene == null)
			return false;

		if(dict.ContainsKey(activatedScene) == true)
			return dict[activatedScene].ActivateComplete;

		if(dynamicDict.ContainsKey(activatedScene) == true)
			return dynamicDict[activatedScene].ActivateComplete;

		return false;
	}

	//-----------------------------------
	public void Activate<T>(params object[] args) where T : UIBase
	{
		// Does nothing for an unloaded UI or one already in listActivated, so activating again
		// needs a Deactivate in between. ActivateComplete is cleared here and set again by
		// PostActivate after the dependents finish loading.
		UIBase uiBase = (UIBase)Get<T>();
		if(uiBase == null)
			return;

		if(listActivated.Contains(typeof(T)) == true)
			return;

		uiBase.ActivateComplete = false;
		if(uiBase.type == UIBase.TYPE.Scene) {
			// A scene switch moves the old scene, every popup and any unloaded entry from
			// listActivated into listDeactivate. Other types, such as HUD, stay active. The walk
			// runs backwards so RemoveAt leaves the remaining indices valid, and the Deactivate
			// calls come a frame later in DelayDeactivate.
			bool isLoadedActivatedScene = IsLoaded(activatedScene);
			if(isLoadedActivatedScene == true) {
				previousScene = activatedScene;

				for(int i=listActivated.Count-1; i>=0; i--) {
					UIBase popup = Get(listActivated[i]);
					if(popup == null || popup.type == UIBase.TYPE.Scene || popup.type == UIBase.TYPE.Popup) {
						listDeactivate.Add(listActivated[i]);
						listActivated.RemoveAt(i);
					}
				}
			}

			activatedScene = typeof(T);
		}

		// The tutorial manager, the common layer and HUD-type UIs never enter the back-button
		// stack, so Escape cannot close them through it.
		if(typeof(T) != typeof(UITutorialManager) && typeof(T) != typeof(UICommonLayer) && uiBase.type != UIBase.TYPE.HUD)
			stackUIbase.Add(typeof(T));
		
		listActivated.Add(typeof(T));
		// The UI's own Activate runs inside this coroutine, possibly several frames later when
		// dependents must load first.
		StartCoroutine(PostActivate(typeof(T), uiBase, args));
	}

	//-----------------------------------
	IEnumerator PostActivate(System.Type type, UIBase uiBase, params object[] args)
	{
		// 활성화하기 전에 연관되어 있는 Dynamic UI 들이 있으면 로딩을 해준다.
		if(dependencyUIDict.ContainsKey(type) == true)
		{
			// The UI's Activate waits until every dependent is loaded. Afterwards DelayDeactivate
			// turns off, a frame later, the UIs that this activation pushed out.
			yield return StartCoroutine(LoadDynamicUI(dependencyUIDict[type]));
		}

		uiBase.Activate(args);
		uiBase.ActivateComplete = true;

		StartCoroutine(DelayDeactivate());
	}

	//-----------------------------------
	IEnumerator LoadDynamicUI(List<DynamicUIBase> uiList)
	{
		// Loads dependents one at a time, in list order. A dependent already queued in
		// listDeactivate is deactivated at once and dropped from the stack and the queue, so
		// DelayDeactivate does not handle it again.
		int idx = 0;
		while(idx < uiList.Count)
		{
			// 로딩하기전에 이미 Deactivate를 시도하고 있으면 해당 UI 를 Deactivate 해준다.
			if(listDeactivate.Contains(uiList[idx].SystemType))
			{
				UIBase pendingBase = Get(uiList[idx].SystemType);
				if(pendingBase != null)
					pendingBase.Deactivate();
				stackUIbase.Remove(uiList[idx].SystemType);
				listDeactivate.Remove(uiList[idx].SystemType);
			}
			
			yield return StartCoroutine(uiList[idx].Load());
			++idx;
		}
	}

	//-----------------------------------
	public void Deactivate<T>() where T : UIBase
	{
		// Ignores UIs that are not loaded or not in listActivated. activatedScene is left
		// unchanged even when T is a scene.
		UIBase uiBase = (UIBase)Get<T>();
		if(uiBase == null)
			return;

		if(listActivated.Contains(typeof(T)) == false)
			return;

		listActivated.Remove(typeof(T));
		uiBase.Deactivate();

		// Only the last stack entry is removed, matching the most recent Activate of T.
		int lastIndex = stackUIbase.LastIndexOf(typeof(T));
		if(lastIndex >= 0)
			stackUIbase.RemoveAt(lastIndex);
	}

	public void DestroyChildDynamicUI(System.Type type, bool force = false)
	{
		// Each dependent registered for type is deactivated, released, dropped from dynamicDict
		// and destroyed. Handles that never loaded have a null uiBase and are skipped, and without
		// force, dependents of TYPE.Scene survive.
		if(dependencyUIDict.ContainsKey(type))
		{
			foreach(DynamicUIBase dynamicUIBase in dependencyUIDict[type])
			{
				if(dynamicUIBase == null || dynamicUIBase.uiBase == null)
					continue;

				if(force == false && dynamicUIBase.uiBase.type == UIBase.TYPE.Scene)
					continue;

				dynamicUIBase.uiBase.Deactivate();
				dynamicUIBase.uiBase.Release();
				SingletonBase<UIManager>.Instance.ClearDynamicDict(dynamicUIBase.uiBase.GetType());
				Destroy(dynamicUIBase.uiBase.gameObject);
			}
		}
	}

	public void DeactivateByType(UIBase.TYPE baseType)
	{
		// Queues each activated UI of baseType, and each activated type that is no longer loaded,
		// for deactivation, and removes its last stack entry now. Nothing happens unless the
		// current scene is still loaded. No DelayDeactivate is started here, so the queued UIs
		// stay visible until a later activation starts one.
		bool isLoadedActivatedScene = IsLoaded(activatedScene);
		if(isLoadedActivatedScene == true) {
			previousScene = activatedScene;

			for(int i=listActivated.Count-1; i>=0; i--) {
				UIBase popup = Get(listActivated[i]);
				if(popup == null || popup.type == baseType) {
					listDeactivate.Add(listActivated[i]);

					int lastIndex = stackUIbase.LastIndexOf(listActivated[i]);
					if(lastIndex >= 0)
						stackUIbase.RemoveAt(lastIndex);

					listActivated.RemoveAt(i);
				}
			}
		}
	}
	
	public void ClearDynamicDict(System.Type type)
	{
		if(dynamicDict.ContainsKey(type))
			dynamicDict.Remove(type);
	}

	//-----------------------------------
	private IEnumerator DelayDeactivate()
	{
		// 한 프레임을 지연 시킨 후 비활성화한다.
		yield return null;
		
		// 활성화와 동시에 비활성화되는 것들을 비활성화한다.
		for(int i=listDeactivate.Count-1; i>=0; i--) {
			// Only entries whose UI is found are removed, so a missing UI stays queued.
			// List.Remove drops only the first stack occurrence of the type.
			UIBase popup = Get(listDeactivate[i]);
			if(popup != null) {
				popup.Deactivate();

				stackUIbase.Remove(listDeactivate[i]);
				listDeactivate.RemoveAt(i);
			}
		}
	}
	
	//-----------------------------------
	private void SetRenderOrder()
	{
		// Gives NGUI panel depths and render queues to every activated and pending UI, in render
		// order. For example, a first UI with two panels of 1 and 3 draw calls gets starting
		// queues 3010 and 3021. startQueue then moves to 3024 and startDepth to 2.
		List<System.Type> listRenderOrder = new List<System.Type>();
		listRenderOrder.AddRange(listActivated.ToArray());
		listRenderOrder.AddRange(listDeactivate.ToArray());
		
		UIRenderOrderCompare cmp = new UIRenderOrderCompare();
		listRenderOrder.Sort(cmp);
		
		int startDepth = 0;
		int startQueue = 3000;		// UI RenderQueue 시작점 3000
		int listCount = listRenderOrder.Count;
		for(int i=0; i<listCount; ++i) {
			UIBase uiBase = Get(listRenderOrder[i]);
			
			UIPanel[] tempPanels = uiBase.GetComponentsInChildren<UIPanel>(true);
			
			List<UIPanel> listPanel = new List<UIPanel>(tempPanels);
			
			UIPanelCompare cmpPanel = new UIPanelCompare();
			listPanel.Sort(cmpPanel);
			
			int panelCount = listPanel.Count;
			for(int j=panelCount-1; j>=0; --j) {
				// Shifts each UI's panels to begin at startDepth while keeping their spacing from
				// the lowest panel. The loop runs from the end because listPanel[0].depth is the
				// reference, and rewriting it first would change the offset for the others.
				listPanel[j].depth = startDepth + (listPanel[j].depth - listPanel[0].depth);
			}
			
			
			int drawCount = 0;
			for(int j=0; j<panelCount; ++j) {
				listPanel[j].renderQueue = UIPanel.RenderQueue.StartAt;
				listPanel[j].startingRenderQueue = startQueue + drawCount + 10;		// 씬 하나당 Depth 10 씩 주어진다.

				// Each panel needs a UIDrawCallCount component, since its drawCallCount is read
				// without a null check.
				UIDrawCallCount DrawCallCount = listPanel[j].GetComponent<UIDrawCallCount>();

				drawCount += DrawCallCount.drawCallCount + 10;			// 씬 하나당 --> 렌더링되면서 그 다음번에 렌더링되는 씬보다 하나 높은 Depth 번째에 그려지기 때문에, Panel 갯수 만큼 startQueue 값을 높여준다.
			}
			
			startQueue += drawCount;
			startDepth += panelCount;
		}
	}
	
	//-----------------------------------
	public bool IsTouchUI(float screenPosX, float screenPosY)
	{
		// Casts NGUI's camera ray at the screen point and returns true when it hits a UI collider.
		return UICamera.Raycast(new Vector3(screenPosX, screenPosY));
	}
	
	//-----------------------------------
	public void OnTabScreen (Transform trSelect, Vector3 worldPosition)
	{
		// Passes a screen tap only to the current scene UI.
		if(activatedScene != null) {
			UIBase uiBase = Get(activatedScene);
			uiBase.OnTabScreen(trSelect, worldPosition);
		}
	}

	//-----------------------------------
	public bool IsActive<T>() where T : UIBase
	{
		T uiBase = Get<T>();
		if(uiBase != null && uiBase.IsActivate) 
			return true;
		return false;
	}
	
	//-----------------------------------
	private void Update()
	{		
		// Escape is ignored with no scene or during the first avatar selection, while a web view
		// sits under the manager, or during a tutorial. An open PopupManager popup is closed
		// first, and otherwise the top UI of the back stack is handled.
		if (Input.GetKeyUp (KeyCode.Escape)) 
		{
			if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.NONE || 
				GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.FIRST_AVATARSELECT)
				return;
			
			WebView	webview = UITool.GetComponentInChildren<WebView>(gameObject, false);
			if(webview != null)
			{
				return;
			}

			if (GlobalFunction.IsTutorial)
				return;

			if (PopupManager.instance != null && PopupManager.instance.popup != null) {
				PopupManager.instance.Close ();
				return;
			}

			try
			{
				// The backward scan skips system message entries to reach the newest other UI. If
				// every entry is the system message, uiName ends as that entry.
				if (stackUIbase != null && stackUIbase.Count > 0) {
					System.Type uiName = null;
					for (int i = stackUIbase.Count - 1; i >= 0; --i) {
						uiName = stackUIbase [i];
						if (uiName == typeof(UISystemMessage))
							continue;
						break;
					}
					UIBase toBeClosed = Get (uiName);

					// A UI that is missing or already inactive is taken off the stack. UIs marked
					// isDisableBackButton or of TYPE.Tack ignore Escape, and any exception in this
					// block is caught and discarded.
					if (toBeClosed == null || !toBeClosed.IsActivate) {
						stackUIbase.Remove (uiName);
						uiName = stackUIbase [stackUIbase.Count - 1];
					}

					if (toBeClosed.isDisableBackButton == false && toBeClosed.type != UIBase.TYPE.Tack) {
						toBeClosed.OnClickBack ();
					}
				}
			}
			catch(System.Exception)
			{
			}

		}
	}

	/// <summary>
	/// autoDeactivate and delay become the indicator's activation arguments.
	/// </summary>
	public void ShowIndicator(bool flag, bool autoDeactivate = false, float delay = 0)
	{
		if (flag)
			Activate<UIIndicator> (autoDeactivate, delay);
		else
			Deactivate<UIIndicator> ();
	}

	public void ShowToolTip(bool flag, UIWidget.Pivot pivot, GameObject targetObj, Vector3 addPos, string title, string message, float closeTime = 2f, UIToolTip.ToolTipType toolTipType = UIToolTip.ToolTipType.NORMAL, int value1 = 0)
    {
        // Uses the target's world position. With no target it still shows or hides the tooltip
        // according to flag, but at the origin with an empty title and message and the default
        // settings.
        if (targetObj != null)
            ShowToolTip(flag, pivot, targetObj.transform.position, addPos, title, message, closeTime, toolTipType, value1);
        else
            ShowToolTip(flag, UIWidget.Pivot.Center, new Vector3(), new Vector3(), string.Empty, string.Empty);
    }

    public void ShowToolTip(bool flag, UIWidget.Pivot pivot = UIWidget.Pivot.Center, Vector3 targetPos = new Vector3(), Vector3 addPos = new Vector3(), string title = "",
        string message = "", float closeTime = 2f, UIToolTip.ToolTipType toolTipType = UIToolTip.ToolTipType.NORMAL, int value1 = 0)
	{
		if(flag) { 
			// An active tooltip is deactivated first, so that Activate, which ignores types
			// already in listActivated, runs again with the new arguments.
			if(Get<UIToolTip> ().IsActivate)
				Deactivate<UIToolTip> ();
			Activate<UIToolTip>(pivot, targetPos, addPos, title, message, closeTime, toolTipType, value1);
		}
		else
			Deactivate<UIToolTip> ();
	}
}
