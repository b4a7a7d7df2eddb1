/*
 * Owns the world-anchored HUD widgets: battle HP bars, faint cooldown gauges and barrack summon
 * widgets keyed by target Transform, plus own lobby building labels, other-user building labels
 * and expansion block labels keyed by integer index. Each Set or Init method lazily instantiates a
 * prefab under its group, wires a UIFollowTarget with the cameras captured in Init, caches the
 * component in a dictionary, then activates and refreshes it on every call. The battle methods
 * return early unless GameMain reports the BATTLE user state. Del, Clear and Deactivate methods
 * destroy or hide entries and keep the dictionaries in step, and several of them also reset the
 * edit arrow group.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using JalroRio;
using System;

public class UIHUD : UIBase
{
	public GameObject hpPrefabBuilding;
	public GameObject hpPrefabUnit;
	public GameObject hpPrefabAvatar;
	public Transform hpGroup;
	
	public GameObject lobbyPrefab;
	public Transform lobbyGroup;
	
	public GameObject constructGroup;
	public GameObject reconGroup;
	
	public GameObject otherPrefab;
	public Transform otherGroup;
	
	public UIHUDLobbyEditArrow arrowGroup;
	
	public GameObject lobbyBlockPrefab;
	public Transform lobbyBlockGroup;

	public GameObject faintCooldownPrefabBuilding;
	public GameObject barrackPrefabBarrack;

	public Transform gaugeGroup;

	/// <summary>
	/// Captured once in Init; every follower created afterwards copies these references, so widgets
	/// built before Init runs get null cameras.
	/// </summary>
	Camera mainCamera = null;
	Camera uiCamera = null;
    /// <summary>
    /// Shared by building, unit and avatar HP bars, keyed by the world object's Transform, so one
    /// Transform holds at most one bar of any kind.
    /// </summary>
    Dictionary<Transform, UIHUDHp> dictHp = new Dictionary<Transform, UIHUDHp>();
	/// <summary>
	/// Entries leave this map only through Release, which destroys the widget's GameObject,
	/// followed by Remove.
	/// </summary>
	Dictionary<Transform, UIHUDBarrack> dictBarrack = new Dictionary<Transform, UIHUDBarrack>();

    /// <summary>
    /// Keyed by users_bldg_idx; AddLobbyGatherFp also stores one entry here under the fixed key
    /// -999.
    /// </summary>
    Dictionary<int, UIHUDLobby> dictLobby = new Dictionary<int, UIHUDLobby>();
    Dictionary<int, UIHUDOtherLobby> dictOtherLobby = new Dictionary<int, UIHUDOtherLobby>();

	/// <summary>
	/// Faint cooldown gauges, filled by SetFaintCooldownBuilding and destroyed only in ClearHp.
	/// </summary>
	Dictionary<Transform, UIHUDGauge> dictGauge = new Dictionary<Transform, UIHUDGauge>();

    // 블럭
    Dictionary<int, UIHUDLobbyBlock> dictLobbyBlock = new Dictionary<int, UIHUDLobbyBlock>();

	protected override void Init()
	{
        // mainCamera doubles as the done flag: once it is set, repeated Init calls skip both
        // base.Init and the camera capture, and the UI camera kept is whichever was current on
        // that first call.
        if (this.mainCamera == null)
        {
            base.Init();

            this.mainCamera = Camera.main;
            this.uiCamera = UICamera.currentCamera;
        }
    }

    internal override void Activate(params object[] args)
    {
        // Construct and recon panels and the arrow target are reset before the base activation, so
        // each activation starts with them hidden.
        this.constructGroup.SetActive(false);
        this.reconGroup.SetActive(false);

        this.arrowGroup.SetArrowGroup(null);

        base.Activate(args);
	}

	internal override void Deactivate()
    {
		base.Deactivate();
	}

	public void SetActive(bool activate)
    {
		this.gameObject.SetActive(activate);
	}

	public void InitHpBuilding()
	{
		// Only targetable barrack buildings get a widget here, showing the unit from their
		// targetUnitIdx; HP bars for buildings appear later on their first SetHpBuilding call.
		ObjectBuilding[] objectBuildingArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
		for (int i = 0; i < objectBuildingArray.Length; i++)
		{
			if (objectBuildingArray[i].IsTargetable() && objectBuildingArray[i].BldgType == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK)
            {
				InitBarrackBuilding(objectBuildingArray[i].transform, objectBuildingArray[i].Attr.targetUnitIdx);
			}
		}
	}

    // 건물 체력 표시
    public void SetHpBuilding(Transform trTarget, int curHp, int maxHp, bool playAnim = true)
    {
		// Outside BATTLE the call is dropped, not queued, so nothing is created or updated while
		// in the lobby.
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;

        if (false == this.dictHp.ContainsKey(trTarget))
        {
            // The first call for a target builds the bar, and the follower anchors to a descendant
            // named "UI" found by RecursiveFindChildTransform.
            GameObject newHp = GameObject.Instantiate(this.hpPrefabBuilding) as GameObject;
            newHp.transform.parent = this.hpGroup;
            newHp.transform.localScale = Vector3.one;

            var track = newHp.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;

            track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");

            var hud = newHp.GetComponent<UIHUDHp>();
            hud.hpType = UIHUDHp.HPTYPE.BUILD;
            this.dictHp.Add(trTarget, hud);
        }

        // Reactivated on every call, so any update makes the bar visible again even if it was
        // hidden.
        this.dictHp[trTarget].gameObject.SetActive(true);
        this.dictHp[trTarget].UpdateHp(curHp, maxHp, playAnim);

		// At zero or below the building's barrack widget is destroyed and dropped, while the HP
		// bar itself stays in dictHp.
		if (curHp <= 0)
        {
			if (dictBarrack.ContainsKey(trTarget) == true)
            {
				this.dictBarrack[trTarget].Release();
				this.dictBarrack.Remove(trTarget);
			}
		}
        
    }

	public void SetFaintCooldownBuilding(Transform trTarget, int curvalue, int maxValue)
	{
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;

		// Same lazy pattern as the building HP bar, using the cooldown prefab, still parented to
		// hpGroup and stored in dictGauge; UIHUDGauge then hides itself unless the value lies
		// strictly between 0 and max.
		if (false == this.dictGauge.ContainsKey(trTarget))
		{
			GameObject newHp = GameObject.Instantiate(this.faintCooldownPrefabBuilding) as GameObject;
			newHp.transform.parent = this.hpGroup;
			newHp.transform.localScale = Vector3.one;
			
			var track = newHp.GetComponent<UIFollowTarget>();
			track.gameCamera = this.mainCamera;
			track.uiCamera = this.uiCamera;
			
			track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");
			
			var hud = newHp.GetComponent<UIHUDGauge>();
			
			this.dictGauge.Add(trTarget, hud);
		}
		
		this.dictGauge[trTarget].gameObject.SetActive(true);
		this.dictGauge[trTarget].UpdateGauge(curvalue, maxValue);
	}

	public void InitBarrackBuilding(Transform trTarget, int unitIdx)
	{
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;
		
		TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIdx);
		// An index missing from the unit table hides an existing widget instead of destroying it,
		// and creates none.
		if (unitData == null)
		{
			if (this.dictBarrack.ContainsKey(trTarget))
			{
				this.dictBarrack[trTarget].gameObject.SetActive(false);
			}
			return;
		}
		
		if (false == this.dictBarrack.ContainsKey(trTarget))
		{
			GameObject newHp = GameObject.Instantiate(this.barrackPrefabBarrack) as GameObject;
			newHp.transform.parent = this.hpGroup;
			newHp.transform.localScale = Vector3.one;
			
			var track = newHp.GetComponent<UIFollowTarget>();
			track.gameCamera = this.mainCamera;
			track.uiCamera = this.uiCamera;
			
			// Barrack widgets anchor to a child named "body", not "UI" like the other battle
			// widgets.
			track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "body");
			
			var hud = newHp.GetComponent<UIHUDBarrack>();
			
			this.dictBarrack.Add(trTarget, hud);
		}
		
		this.dictBarrack[trTarget].gameObject.SetActive(true);
		// The gauge starts hidden on each init and appears when SetBarrackBuilding calls Summon.
		this.dictBarrack[trTarget].SetGuageEnable(false);
		this.dictBarrack[trTarget].SetMinion(unitIdx);
	}

	public void SetBarrackBuilding(Transform trTarget, float cooltime)
	{
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;
		
		// Only existing widgets are driven; cooltime becomes the seconds the fill takes to go from
		// 0 to 1.
		if (this.dictBarrack.ContainsKey(trTarget))
		{
			dictBarrack[trTarget].Summon(cooltime);
		}
	}

	public void SetBarrackGaugeEnable(Transform trTarget, bool activate)
	{
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;
		
		if (this.dictBarrack.ContainsKey(trTarget))
		{
			dictBarrack[trTarget].SetGuageEnable(activate);
		}
	}


	// 유닛 체력 표시
	public void SetHpUnit(Transform trTarget, int curHp, int maxHp, UIHUDHp.HPTYPE type, bool playAnim = true)
	{
		if (GlobalBase<GameMain>.Instance.UserState != GameMain.USER_STATE.BATTLE)
			return;

		if (false == this.dictHp.ContainsKey(trTarget))
		{
			GameObject newHp = null;
				
			// The prefab depends on type, but dictHp is shared with building bars, so a Transform
			// that already holds a bar keeps its first prefab whatever type is passed later.
			if (type == UIHUDHp.HPTYPE.UNIT)
				newHp = GameObject.Instantiate(this.hpPrefabUnit) as GameObject;
			else if (type == UIHUDHp.HPTYPE.AVATAR)
				newHp = GameObject.Instantiate(this.hpPrefabAvatar) as GameObject;

			newHp.transform.parent = this.hpGroup;
			newHp.transform.localScale = Vector3.one;

			var track = newHp.GetComponent<UIFollowTarget>();
			track.gameCamera = this.mainCamera;
			track.uiCamera = this.uiCamera;
			track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");

			var hud = newHp.GetComponent<UIHUDHp>();
			hud.hpType = type;
			this.dictHp.Add(trTarget, hud);
		}

		this.dictHp[trTarget].gameObject.SetActive(true);
		this.dictHp[trTarget].UpdateHp(curHp, maxHp, playAnim);
	}

	public void DelHpUnit(Transform trTarget)
	{
		// Works in any user state; each part is optional and a missing key is simply skipped.
		if (this.dictHp.ContainsKey(trTarget))
		{
			Destroy(this.dictHp[trTarget].gameObject);
			this.dictHp.Remove(trTarget);
		}	
		
		if (this.dictBarrack.ContainsKey(trTarget) == true)
		{
			this.dictBarrack[trTarget].Release();
			this.dictBarrack.Remove(trTarget);
		}
	}
    
    public void AllClear()
    {
        // Lobby blocks are cleared inside ClearLobby, and the arrow group is reset by both lobby
        // clears.
        ClearHp();
        ClearLobby();
        ClearOtherLobby();
    }

	public void ClearHp()
	{
        foreach (KeyValuePair<Transform, UIHUDHp> item in this.dictHp)
        {
            // Unity's overloaded null check also skips components whose objects were already
            // destroyed elsewhere.
            if (item.Value != null)
                Destroy(this.dictHp[item.Key].gameObject);
        }
		
		dictHp.Clear();
		
		foreach (var barrackIter in this.dictBarrack)
		{
			if (barrackIter.Value != null)
			{
				barrackIter.Value.Release();
			}
		}
		
		this.dictBarrack.Clear();

		foreach (var gaugeIter in this.dictGauge)
		{
			if (gaugeIter.Value != null)
				Destroy(gaugeIter.Value.gameObject);
		}

		this.dictGauge.Clear();
	}

	// 자원획득진영 전진배치중
	public void DisableGather()
    {
        // Only flips showGather on each own lobby HUD; nothing is destroyed or hidden here.
        var dictLobbyIt = dictLobby.GetEnumerator();

        while (dictLobbyIt.MoveNext())
        {
            dictLobbyIt.Current.Value.showGather = false;
        }
		
	}

	public void InitLobbyBuilding()
	{
		// Every building is passed through; the overload does the CanSelect filtering.
		ObjectBuilding[] objectBuildingArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
		for (int i = 0; i < objectBuildingArray.Length; i++)
		{
			InitLobbyBuilding(objectBuildingArray[i]);
		}
	}

	public void InitLobbyBuilding(ObjectBuilding objectBuilding)
	{
		// 로비 건물 이름 초기화
		if (objectBuilding.CanSelect)
		{
			var users_bldg_idx = objectBuilding.UsersBldgIdx;
			var trTarget = objectBuilding.transform;

			// Entries are reused, so a second call for the same building re-targets and
			// re-initializes the existing HUD rather than creating another.
			if (false == this.dictLobby.ContainsKey(users_bldg_idx))
			{
				GameObject newHud = GameObject.Instantiate(this.lobbyPrefab) as GameObject;
				newHud.transform.parent = this.lobbyGroup;
				newHud.transform.localScale = Vector3.one;

				var track = newHud.GetComponent<UIFollowTarget>();
				track.gameCamera = this.mainCamera;
				track.uiCamera = this.uiCamera;

				// 새로 생성된 HUD 추가.
				this.dictLobby.Add(users_bldg_idx, newHud.GetComponent<UIHUDLobby>());
			}
            
            // The name records both indices, for example users_bldg_idx 12 of building 1000 gives
            // HUD_12_1000.
            dictLobby[users_bldg_idx].gameObject.name = string.Format("HUD_{0}_{1}", users_bldg_idx, objectBuilding.Bldgidx);


            
			// HUD 위치 설정.
			this.dictLobby[users_bldg_idx].Set_Target(trTarget);
			// 타겟 건물 인덱스 전달.
			this.dictLobby[users_bldg_idx].InitBuilding(users_bldg_idx);
			this.dictLobby[users_bldg_idx].gameObject.SetActive(true);
		}
	}

    public void InitLobbyBlock()
    {
        // 가상 건물 활성화와 함께 확장가능 텍스트 이미지로 활성화
        var objBlockDict = SingletonBase<ObjectManager>.Instance.GetObjectBlockDict();
        // A null block dictionary leaves the HUD untouched.
        if (objBlockDict == null)
            return;

        var it = objBlockDict.GetEnumerator();
        while (it.MoveNext())
        {
            int idx = it.Current.Value.blockIdx;

            // A new instance is created before the key check; when idx already has an entry, the
            // new one is not stored and the existing entry is the one updated below.
            var newHud = GameObject.Instantiate(this.lobbyBlockPrefab) as GameObject;
            newHud.transform.parent = this.lobbyBlockGroup;
            newHud.transform.localScale = Vector3.one;

            var track = newHud.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;

            if (!dictLobbyBlock.ContainsKey(idx))
            {
                dictLobbyBlock.Add(idx, newHud.GetComponent<UIHUDLobbyBlock>());
            }

            dictLobbyBlock[idx].gameObject.name = string.Format("HUD_BLOCK_{0}", idx);

            dictLobbyBlock[idx].Set_Target(it.Current.Value.transform);
            // 타겟 블럭 인덱스 전달.
            dictLobbyBlock[idx].InitBlock(idx);

            dictLobbyBlock[idx].gameObject.SetActive(true);
        }
    }

    public void UpdateLobbyBlock()
    {
        // Asks each block HUD to refresh its own data; nothing is added or removed.
        var it = dictLobbyBlock.GetEnumerator();

        while (it.MoveNext())
        {
            it.Current.Value.UpdateData();
        }
    }

    public void InitOtherUserBuilding()
    {
        ObjectBuilding[] objectBuildingArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
        for (int i = 0; i < objectBuildingArray.Length; i++)
        {
            InitOtherUserBuilding(objectBuildingArray[i]);
        }
    }

    public void InitOtherUserBuilding(ObjectBuilding objectBuilding)
    {
        // No CanSelect filter here: every building gets an entry keyed by users_bldg_idx, and
        // InitBuilding receives the whole ObjectBuilding.
        var users_bldg_idx = objectBuilding.UsersBldgIdx;
        var trTarget = objectBuilding.transform;

        if (false == this.dictOtherLobby.ContainsKey(users_bldg_idx))
        {
            GameObject newHud = GameObject.Instantiate(this.otherPrefab) as GameObject;
            newHud.transform.parent = this.otherGroup;
            newHud.transform.localScale = Vector3.one;

            var track = newHud.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;
            
            // 새로 생성된 HUD 추가.
            this.dictOtherLobby.Add(users_bldg_idx, newHud.GetComponent<UIHUDOtherLobby>());
        }

        // HUD 위치 설정.
        this.dictOtherLobby[users_bldg_idx].Set_Target(trTarget);
        this.dictOtherLobby[users_bldg_idx].InitBuilding(objectBuilding);
        this.dictOtherLobby[users_bldg_idx].gameObject.SetActive(true);
    }

    public bool SetMinigame(int users_bldg_idx, int target_bldg_idx, int minigame_idx)
    {
        // Returns false when no other-user HUD exists; the first argument says whether the target
        // is this same building, e.g. 5 and 5 pass true, 5 and 7 pass false.
        if (dictOtherLobby.ContainsKey(users_bldg_idx))
        {
            dictOtherLobby[users_bldg_idx].SetMinigame(target_bldg_idx == users_bldg_idx, minigame_idx);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null rather than throwing when the index has no HUD.
    /// </summary>
    public UIHUDOtherLobby GetOtherLobby(int users_bldg_idx)
    {
        if (dictOtherLobby.ContainsKey(users_bldg_idx))
        {
            return dictOtherLobby[users_bldg_idx];
        }

        return null;
    }

  
    public void HideGatherSprite()
    {
        var iter = dictOtherLobby.GetEnumerator();

        while (iter.MoveNext())
        {
            iter.Current.Value.HideGatherSprite();
        }
    }

    public void AddLobbyGatherFp(Transform trTarget)
    {
        // The fixed key makes repeated calls reuse one entry; the follow target is set only on
        // creation, while the position given to InitGatherFp is refreshed on every call.
        int users_bldg_idx = -999;

        if (false == this.dictLobby.ContainsKey(users_bldg_idx))
        {
            GameObject newHud = GameObject.Instantiate(this.lobbyPrefab) as GameObject;
            newHud.transform.parent = this.lobbyGroup;
            newHud.transform.localScale = Vector3.one;

            var track = newHud.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;
            track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");

            // 새로 생성된 HUD 추가.
            this.dictLobby.Add(users_bldg_idx, newHud.GetComponent<UIHUDLobby>());
        }

        // HUD 위치 설정.
        this.dictLobby[users_bldg_idx].InitGatherFp(users_bldg_idx, trTarget.localPosition);
    }

    public void UpdateLobbyBuilding(int users_bldg_idx)
    {
        // Acts only in the LOBBY scene and only for HUDs that exist; if user data no longer holds
        // the building, its HUD is destroyed instead of refreshed.
        if (GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.LOBBY)
            return;
        
        if (!dictLobby.ContainsKey(users_bldg_idx))
            return;

        if (!GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx))
        {
            DelLobby(users_bldg_idx);
            return;
        }

            dictLobby[users_bldg_idx].InitBuilding(users_bldg_idx);
    }

    /// <summary>
    /// Returns null for an unknown index.
    /// </summary>
    public UIHUDLobby GetLobby(int users_bldg_idx)
    {
        if (!dictLobby.ContainsKey(users_bldg_idx))
            return null;

        return dictLobby[users_bldg_idx];
    }

    public void DelLobby(int users_bldg_idx)
    {
        if (dictLobby.ContainsKey(users_bldg_idx))
        {
            // The entry is removed after the try/catch, so it leaves dictLobby even if Destroy
            // throws; the catch logs the HUD's indices with the table name and level read through
            // users_bldgs.
            try
            {
                Destroy(dictLobby[users_bldg_idx].gameObject);
            }
            catch (Exception e)
            {
                var t = GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx];
                var bldg_table_data = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(t.Bldg_IDX);
                Debug.LogErrorFormat("{0}_{1} || {2} {3}\n{4}", dictLobby[users_bldg_idx].users_bldg_idx, dictLobby[users_bldg_idx].bldg_idx, bldg_table_data.name, t.Bldg_Level, e.ToString());
            }
            dictLobby.Remove(users_bldg_idx);
        }
    }

    public void DelLobbyBlock(int blockIdx)
    {
        if (dictLobbyBlock.ContainsKey(blockIdx))
        {
            // Any exception from Destroy is discarded and the entry is still removed.
            try
            {
                Destroy(dictLobbyBlock[blockIdx].gameObject);
            }
            catch (Exception)
            {
            }
            dictLobbyBlock.Remove(blockIdx);
        }
    }

    public void GatherDisable()
    {
        var keys = this.dictLobby.Keys;
        // Hides the resource direction object on every own lobby HUD, leaving the HUDs themselves
        // active.
        foreach (var item in dictLobby)
        {
            item.Value.resDirection.gameObject.SetActive(false);
        }
    }

    public void ClearLobby()
    {
        var keys = this.dictLobby.Keys;

        // Keys are copied first because DelLobby removes from dictLobby, and removing while
        // enumerating the live key collection throws InvalidOperationException.
        var deleteMotherFucker = new List<int>(keys);

        for (int i = 0; i < deleteMotherFucker.Count; i++)
        {
            DelLobby(deleteMotherFucker[i]);
        }

        dictLobby.Clear();

        // Blocks are destroyed directly rather than through DelLobbyBlock; Destroy does not touch
        // the dictionary, so enumeration is safe and the map is emptied afterwards.
        var dictLobbyBlockIt = dictLobbyBlock.GetEnumerator();
        while (dictLobbyBlockIt.MoveNext())
        {
            Destroy(dictLobbyBlockIt.Current.Value.gameObject);
        }
        dictLobbyBlock.Clear();

        this.arrowGroup.SetArrowGroup(null);
    }


    public void DeactivateLobby()
    {
        // Hides without destroying, so a later InitLobbyBuilding reuses these entries and
        // reactivates them.
        var it = dictLobby.GetEnumerator();

        while (it.MoveNext())
        {
            it.Current.Value.gameObject.SetActive(false);
        }

        this.arrowGroup.SetArrowGroup(null);
    }


    public void ClearOtherLobby()
    {
        // Destroy leaves the dictionary untouched, so it is emptied only after enumeration
        // finishes.
        var it = dictOtherLobby.GetEnumerator();
        while (it.MoveNext())
        {
            Destroy(it.Current.Value.gameObject);
        }

        dictOtherLobby.Clear();

        this.arrowGroup.SetArrowGroup(null);
    }

    public void DeactivateOtherLobby()
    {
        // Hides every other-user HUD but keeps the entries for InitOtherUserBuilding to reuse.
        var it = dictOtherLobby.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Value.gameObject.SetActive(false);

        }

        this.arrowGroup.SetArrowGroup(null);
    }

    public void ShowLobbyBuildingName(int users_bldg_idx, bool isShow, bool isAlpha)
    {
        if (dictLobby.ContainsKey(users_bldg_idx))
        {
            dictLobby[users_bldg_idx].ShowBuildingName(isShow, isAlpha);
        }
    }
    
    public void IsBuildingNameShow(bool isShow)
    {
        // Only HUDs whose building still exists in user data and whose bldg_idx is 1000 or 1005
        // are changed; the selected building gets isAlpha false and the others true.
        var users_bldg_idx = SingletonBase<UIManager>.Instance.Get<UILobby>().selectedUsersBldgIdx;

        var dictLobbyIt = dictLobby.GetEnumerator();

        while (dictLobbyIt.MoveNext())
        {
            if (GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(dictLobbyIt.Current.Value.users_bldg_idx))
            {
                var bldg_idx = dictLobbyIt.Current.Value.bldg_idx;

                if (bldg_idx == 1000 || bldg_idx == 1005)
                {
                    if (users_bldg_idx == dictLobbyIt.Current.Value.users_bldg_idx)
                        dictLobby[dictLobbyIt.Current.Value.users_bldg_idx].ShowBuildingName(isShow, false);
                    else
                        dictLobby[dictLobbyIt.Current.Value.users_bldg_idx].ShowBuildingName(isShow, true);
                }
                
            }
        }

        // Blocks follow the same rule, gated by IsEnableExpand and compared with the selected
        // block index.
        var blockIdx = SingletonBase<UIManager>.Instance.Get<UILobby>().selectedBlockIdx;

        var dictLobbyBlockIt = dictLobbyBlock.GetEnumerator();

        while (dictLobbyBlockIt.MoveNext())
        {
            if (SingletonBase<ObjectManager>.Instance.IsEnableExpand(dictLobbyBlockIt.Current.Value.blockIdx))
            {
                if (blockIdx == dictLobbyBlockIt.Current.Value.blockIdx)
                    dictLobbyBlockIt.Current.Value.ShowBlockName(isShow, false);
                else
                    dictLobbyBlockIt.Current.Value.ShowBlockName(isShow, true);
            }

        }
    }

    public void ShowLobbyBlockName(int blockIdx, bool isShow, bool isAlpha)
    {
        if (dictLobbyBlock.ContainsKey(blockIdx))
        {
            dictLobbyBlock[blockIdx].ShowBlockName(isShow, isAlpha);
        }
    }

    public void IsSelectBuilding(int users_bldg_idx, bool isAlpha)
    {
        if (dictLobby.ContainsKey(users_bldg_idx))
        {
            dictLobby[users_bldg_idx].IsSelectBuilding(isAlpha);
        }
    }


    public void ShowReconBuildingInfo(Transform trTarget = null, int bldg_idx = 0, int level = 0, bool show = false)
    {
        // Looks up children named BG, NameLabel, LevelLabel, HpLabel and DamageLabel under
        // reconGroup; a missing one throws on GetComponent.
        UISprite sprBg = reconGroup.transform.FindChild("BG").GetComponent<UISprite>();
        UILabel labelBdlgName = reconGroup.transform.FindChild("NameLabel").GetComponent<UILabel>();
        UILabel labelLevel = reconGroup.transform.FindChild("LevelLabel").GetComponent<UILabel>();
        UILabel labelBdlgHp = reconGroup.transform.FindChild("HpLabel").GetComponent<UILabel>();
        UILabel labelBdlgDmg = reconGroup.transform.FindChild("DamageLabel").GetComponent<UILabel>();
        
        var tableBLDG = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
        var bldgData = tableBLDG.GetData(bldg_idx);
        if (bldgData != null)
        {
            TableBuildingLevel tableBldgLv = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
            TableBuildingLevel.Data[] bldgLvData = tableBldgLv.GetData(bldg_idx);

            var track = reconGroup.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;
            track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");
            
			// level indexes the level rows directly: with 10 rows, levels 0 to 9 fill the labels
			// and 10 leaves the previous text in place.
			if (level < bldgLvData.Length)
            {
                labelBdlgName.text = bldgData.name;
                labelLevel.text = JalroRio.UITool.GetLevelString(level, 1);
                labelBdlgHp.text = string.Format("{0} {1}", GlobalFunction.GetString(170280), bldgLvData[level].hp.ToString("#,0"));
                // A damage of zero or less blanks the damage label instead of printing 0.
                if (bldgLvData[level].damage > 0)
                {
                    labelBdlgDmg.text = string.Format("{0} {1}", GlobalFunction.GetString(170281), bldgLvData[level].damage.ToString("#,0"));
                }
                else
                {
                    labelBdlgDmg.text = string.Empty;
                }
            }
        }

        // Any pending reveal is cancelled and every part hidden, so the panel shows only after
        // 0.05 s and only the latest call's reveal fires; Invoke finds the method by its exact
        // name.
        CancelInvoke("DelayShowReconBuildingInfo");

        sprBg.enabled = false;
        labelBdlgName.enabled = false;
        labelLevel.enabled = false;
        labelBdlgHp.enabled = false;
        labelBdlgDmg.enabled = false;
        reconGroup.SetActive(show);

        if (show)
            Invoke("DelayShowReconBuildingInfo", 0.05f);
    }

    void DelayShowReconBuildingInfo()
    {
        // Re-finds the same five named children and enables them; it changes no text.
        UISprite sprBg = reconGroup.transform.FindChild("BG").GetComponent<UISprite>();
        UILabel labelBdlgName = reconGroup.transform.FindChild("NameLabel").GetComponent<UILabel>();
        UILabel labelLevel = reconGroup.transform.FindChild("LevelLabel").GetComponent<UILabel>();
        UILabel labelBdlgHp = reconGroup.transform.FindChild("HpLabel").GetComponent<UILabel>();
        UILabel labelBdlgDmg = reconGroup.transform.FindChild("DamageLabel").GetComponent<UILabel>();
        sprBg.enabled = true;
        labelBdlgName.enabled = true;
        labelLevel.enabled = true;
        labelBdlgHp.enabled = true;
        labelBdlgDmg.enabled = true;
    }

    public void SetConstruct(bool value, Transform trTarget = null)
    {
        // Lobby labels are hidden while construction is shown and shown again when it ends.
        this.lobbyGroup.gameObject.SetActive(!value);

        // The follow target is rewired only when showing, so trTarget may stay null when hiding.
        if (value)
        {
            var track = this.constructGroup.GetComponent<UIFollowTarget>();
            track.gameCamera = this.mainCamera;
            track.uiCamera = this.uiCamera;
            track.target = GlobalFunction.RecursiveFindChildTransform(trTarget, "UI");
        }

        this.constructGroup.SetActive(value);
    }

    public void OnClickConstructOk()
    {
        // The panel closes only when ObjectManager reports the construct request succeeded.
        if (SingletonBase<ObjectManager>.Instance.RequestBldgConstruct())
        {
            constructGroup.SetActive(false);
        }
    }

    public void OnClickConstructCancel()
    {
        // 튜토리얼 동안은 불가능
        if (GlobalFunction.IsTutorial == true)
            return;

        // Clears construction state in ObjectManager, then TouchProcessor, then this HUD, and only
        // while a construction is in progress.
        if (SingletonBase<ObjectManager>.Instance.IsConstruct == true)
        {
            SingletonBase<ObjectManager>.Instance.SetConstruct(false, 0, -1);
            SingletonBase<TouchProcessor>.Instance.SetConstruct(false, null);
            SetConstruct(false);
        }
    }

    /// <summary>
    /// Passes the arrow target through; null hides the arrows, as the clear methods use it.
    /// </summary>
    public void SetArrowGroup(Transform tr)
    {
        this.arrowGroup.SetArrowGroup(tr);
    }

    public void SetArrowGroupAnim(bool flag)
    {
        this.arrowGroup.SetArrowGroupAnim(flag);
    }
}
