/*
 * Keeps the scene's buildings, obstacles and map blocks for a town, and can spawn them from user,
 * target, replay or JSON place data. Every spawn path looks up TableBuilding and
 * TableBuildingLevel rows, so Load must finish before any spawn. Unload or Reset empties both the
 * pool and the nested ObjectCollection that all queries read. A placement preview is held in
 * constructBuilding while the player places it. After the server confirms, the real building is
 * spawned from refreshed user data, and the build, complete, cancel, remove and speed-up responses
 * all re-spawn or despawn objects the same way. Building timers are polled in LateUpdate and
 * request completion on their own, and losing the townhall turns targeting off and starts a staged
 * destruction that ends the battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using LitJson;

public class ObjectManager : SingletonBase<ObjectManager> {

	/// <summary>
	/// Own transform, cached in Start; pooled buildings and obstacles are spawned under it.
	/// </summary>
	private Transform tr;
	
	private ObjectCollection objectCollection = new ObjectCollection();

	/// <summary>
	/// Set by SetDestroyTownhall and cleared by each town-load method; while true,
	/// GetNearestObjectBuilding gives units no target.
	/// </summary>
	private bool destroyTownhall = false;

	/// <summary>
	/// Placement preview. When SetConstruct creates it, the building is spawned in Construct mode
	/// and never enters objectCollection, which is why Despawn skips the collection removal for
	/// this transform.
	/// </summary>
	private Transform constructBuilding;
	private bool isConstruct;
	private bool isRockSelectBuilding;
	private TableBuilding tableBuilding;
	private TableBuildingLevel tableBuildingLevel;

	/// <summary>
	/// Per-building countdowns keyed by users_bldg_idx. UpdateBuildingTimer fills them and
	/// LateUpdate polls them; cancel and remove drop single entries and Unload empties the whole
	/// map.
	/// </summary>
	private Dictionary<int, BuildingTimer> dictBuildingTimer = new Dictionary<int, BuildingTimer>();
	
	/// <summary>
	/// User building indices read from the "bldg_complete_idx" array; ShowCompleteEffect plays a
	/// finish particle for each one and then empties the list.
	/// </summary>
	public List<int> CompleteList = new List<int>();

	#region properties

	public ObjectCollection GetObjectCollection { get { return objectCollection; } }

	public Transform ConstructBuilding { get { return constructBuilding; } }

	public bool IsConstruct { get { return isConstruct; } }
	
	public bool IsRockSelectBuilding {
		get{ return isRockSelectBuilding; }
		set{ isRockSelectBuilding = value; }
	}

	/// <summary>
	/// Builds a new array on every read, buildings first and then obstacles; blocks are not
	/// included.
	/// </summary>
	public ObjectBase[] ObjectBaseArray {
		get{
			return objectCollection.GetAllObjectBase().ToArray();
		}
	}

	public ObjectBuilding[] ObjectBuildingArray {
		get{
			return objectCollection.ListBuilding.ToArray();
		}
	}

	#endregion

	private void Start() 
	{
		tr = this.transform;
	}

	/// <summary>
	/// Spawn adds the new object to the collection, Update reuses the object already stored under
	/// the user index, and Construct spawns without adding it anywhere.
	/// </summary>
	enum SpawnMode {
		Spawn,
		Update,
		Construct,
	}

	/// <summary>
	/// Caches the two table references that every Spawn overload reads, then waits for the object
	/// pool to load.
	/// </summary>
	public IEnumerator Load()
	{
		tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
		tableBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
		yield return StartCoroutine(ObjectPool.Instance.Load());
	} 

	/// <summary>
	/// Reset hands the preview and collection objects back before the pool itself is unloaded;
	/// timers are dropped last.
	/// </summary>
	public void Unload()
	{
		Reset();
		ObjectPool.Instance.Unload();
		dictBuildingTimer.Clear();
	}

	private System.Random _random = new System.Random();
	/// <summary>
	/// Shuffles in place and returns the same array, drawing from the _random field rather than
	/// UnityEngine.Random. Next's upper bound is exclusive, so position i swaps with an index from
	/// 0 to i-1 and never with itself. For three items, i = 2 swaps with 0 or 1, then i = 1 swaps
	/// with 0.
	/// </summary>
	public int[] Shuffle(int[] array)
	{
		int n = array.Length;
		for (int i = n - 1; 0 < i; i--)
		{
			int nextInt = _random.Next(0, i);
			int swap = array[nextInt];
			array[nextInt] = array[i];
			array[i] = swap;
		}
		return array;
	}

	#region Create

	/// <summary>
	/// Rebuilds the defending town from the replay header's Defensive block. Each recorded building
	/// becomes a Target_Bldg and is spawned with a running index 0, 1, 2 and so on as its user
	/// building index. It is then registered with CommanderManager under the recorded uidx.
	/// </summary>
	public void Record_LoadDefenceTown( JsonData jsonPlace, int mapLevel )
	{
		objectCollection.Clear();
		string uidx = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.uidx;
		// A fresh PlayerGroup replaces any previous defender before buildings are registered into
		// it.
		CommanderManager.instance.DefensivePlayer = new PlayerGroup();
		var  layer= "Defensive";
		var bldg_idx =0;

		if( CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs != null)
		{
			for (int i = 0; i < CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs.Length; ++i)
			{
				var targetBldg = new UserDataManager.Target_Bldg(
					CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs[i].bldg_idx ,
					CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs[i].bldg_level,
					CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs[i].status,
					CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs[i].pos,
					(float)CommanderManager.instance.recordManager.recordGroup.Header.Defensive.Bldgs[i].scale
					);
				ObjectBuilding buildingInstance = Spawn(targetBldg, layer, bldg_idx++, SpawnMode.Spawn);

				// RenderInit already runs inside Spawn; here it runs again only when the instance
				// has a material renderer.
				if (buildingInstance != null && buildingInstance.matRenderer != null)
				{
					buildingInstance.RenderInit();
				}
				buildingInstance.uIdx = uidx;
				CommanderManager.instance.Add_Building(uidx, buildingInstance);	
			}	
		}
	

		// Runs after every building is in the collection, so UpdateUserState reaches all of them;
		// the obstacles and blocks added afterwards are not touched by it.
		destroyTownhall = false;
		
		UpdateUserState();
		Spawn_Obstacle( jsonPlace );
		Spawn_Block( jsonPlace, mapLevel );
	}

	/// <summary>
	/// Spawns the player's own buildings with their real Users_Bldg_IDX keys, so the timer and
	/// response handlers can find each one later through GetObjectBuilding.
	/// </summary>
	public void Spawn_UserData(Dictionary<int, UserDataManager.Users_Bldg> dictUserBldg, JsonData jsonPlace, int mapLevel = 0)
	{		
		objectCollection.Clear();
		
		foreach(KeyValuePair<int, UserDataManager.Users_Bldg> userBldg in dictUserBldg)
		{
			// The dictionary key is ignored; the index is taken from the Users_Bldg value, which
			// is cast to the Target_Bldg the spawner takes.
			ObjectBuilding buildingInstance = Spawn((UserDataManager.Target_Bldg)userBldg.Value, "Defensive", userBldg.Value.Users_Bldg_IDX, SpawnMode.Spawn);

			CommanderManager.instance.Add_Building(JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX, buildingInstance);

			//2017.04.11 로비에서 막사가 보상 대기 여부에 따라 ) on off 되는 이벤트....
			if(buildingInstance.BldgType == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK)
			{
				// Barracks with Save_Data above zero get the custom effect turned off and all
				// other barracks get it on; OnResponseBldgComplete applies the same rule after a
				// build finishes.
				if(userBldg.Value.Save_Data > 0)
					buildingInstance.SetCustomEffect(false);
				else
					buildingInstance.SetCustomEffect(true);
			}
		}	
		
		destroyTownhall = false;
		
		UpdateUserState();
		Spawn_Obstacle( jsonPlace );
		Spawn_Block( jsonPlace, mapLevel );
	}

	/// <summary>
	/// Loads a target town for an attack. Buildings get running indices from 0 rather than server
	/// keys, and each is registered with CommanderManager under the given uidx.
	/// </summary>
	public void Spawn_TargetData(List<UserDataManager.Target_Bldg> dictTargetBldg, JsonData jsonPlace, string uidx, int mapLevel = 0)
	{
		objectCollection.Clear();

		if( CommanderManager.instance.DefensivePlayer == null)
		{
			CommanderManager.instance.DefensivePlayer = new PlayerGroup();
		}

		if( CommanderManager.instance.DefensivePlayer.DicSearchInfomations == null)
		{
			CommanderManager.instance.DefensivePlayer.DicSearchInfomations = new Dictionary<Global.BldgType, List<IUnitTargetInfomation>>();
		}

		// The search table is created if missing and then always emptied, so search entries from a
		// previous target do not carry over into this one.
		CommanderManager.instance.DefensivePlayer.DicSearchInfomations.Clear();
		
		var layer = "Defensive";
		var bldg_idx = 0;

		foreach(UserDataManager.Target_Bldg targetBldg in dictTargetBldg)
		{
			ObjectBuilding buildingInstance = Spawn(targetBldg, layer, bldg_idx++, SpawnMode.Spawn);
			CommanderManager.instance.Add_Building(uidx, buildingInstance);	
			

			if (buildingInstance != null && buildingInstance.matRenderer != null)
			{
				buildingInstance.RenderInit();
			}
		}
		
		destroyTownhall = false;
		
		UpdateUserState();		
		Spawn_Obstacle( jsonPlace );		
		Spawn_Block( jsonPlace, mapLevel );
	}
	
	/// <summary>
	/// Builds an NPC town straight from the place JSON. Level and scale default to 1 when absent,
	/// every building is spawned with user index 0 and registered under the key "npc", and no
	/// blocks are spawned here.
	/// </summary>
	public void Spawn_Building(JsonData jsonPlace)
	{
		objectCollection.Clear();

		JsonData jsonBldg = jsonPlace["building"];

		if( CommanderManager.instance.DefensivePlayer == null)
		{
			CommanderManager.instance.DefensivePlayer = new PlayerGroup();
		}

		if( CommanderManager.instance.DefensivePlayer.DicSearchInfomations != null)
		{
			CommanderManager.instance.DefensivePlayer.DicSearchInfomations.Clear();
		}
		
		int cnt = jsonBldg.Count;
		for (int i = 0; i < cnt; ++i)
		{
			int bldg_idx = (int)jsonBldg[i]["idx"];
			int bldg_level = 1;
			if(jsonBldg[i].Keys.Contains("level"))
				bldg_level = (int)jsonBldg[i]["level"];

			// The numeric state is cast through byte into the status enum.
			Global.DEF_BLDG_STATUS def_bldg_status = (Global.DEF_BLDG_STATUS)(byte)(int)jsonBldg[i]["state"];			

			// Grid coordinates become one row-major cell index: with CellSizeX 40, pos_x 3 and
			// pos_z 5, the index is 5 * 40 + 3 = 203.
			int bldg_pos = (int)jsonBldg[i]["pos_z"] * CellManager.Instance.CellSizeX + (int)jsonBldg[i]["pos_x"];
			float scale = 1;
			if(jsonBldg[i].Keys.Contains("scale"))
				scale = (float)(double)jsonBldg[i]["scale"];

			var targetBldg = new UserDataManager.Target_Bldg(bldg_idx, bldg_level, def_bldg_status, bldg_pos, scale);		
			var layer = "Defensive";
			var bldgIdx = 0;
			
			ObjectBuilding buildingInstance = Spawn(targetBldg, layer, bldgIdx, SpawnMode.Spawn);	
		

			if (buildingInstance != null && buildingInstance.matRenderer != null)
			{
				buildingInstance.RenderInit();
			}
			buildingInstance.keyIdx = "npc";
			CommanderManager.instance.Add_Building(buildingInstance.keyIdx, buildingInstance);
			
		}

		destroyTownhall = false;
		
		UpdateUserState();
		
		Spawn_Obstacle( jsonPlace );		
	}

	/// <summary>
	/// Obstacles are optional, so a null place or one without "obstacle" spawns nothing.
	/// </summary>
	private void Spawn_Obstacle( JsonData jsonPlace )
	{
		if( jsonPlace == null )		return;
		if( jsonPlace.Keys.Contains("obstacle") == false )	return;
			
		JsonData jsonObstacle = jsonPlace["obstacle"];
		int layer = LayerMask.NameToLayer("Object");
		var cnt = jsonObstacle.Count;

		for (int i = 0; i < cnt; ++i)
		{
			// Each entry is serialised back to JSON text so JsonMapper can map it into the
			// ObstacleData fields.
			ObstacleData obstacleData = JsonMapper.ToObject<ObstacleData>(JsonMapper.ToJson(jsonObstacle[i]));
			Spawn(obstacleData, layer);
		}
	}	
	
	/// <summary>
	/// Spawns the block prefabs for levels mapLevel up to 4, and a mapLevel of 0 or less spawns
	/// none. It also returns early when the place has no "obstacle" key.
	/// </summary>
	public void Spawn_Block( JsonData jsonPlace, int mapLevel )
	{
		if( jsonPlace == null )		return;
		if( jsonPlace.Keys.Contains("obstacle") == false )	return;
		
		if( mapLevel > 0 )
		{
			for(int i=mapLevel; i<=4; i++)
			{
				// For mapLevel 2, the keys cell_block2, cell_block3 and cell_block4 are tried;
				// each is used only if it is present and has a "prefab" field.
				string key = string.Format("cell_block{0}", i );

				if(jsonPlace.Keys.Contains(key) == true)
				{
					JsonData jsonCellBlock = jsonPlace[key];
					if(jsonCellBlock.Keys.Contains("prefab") == true)
					{
						string prefab = (string)jsonCellBlock["prefab"];
						SpawnBlockPrefab(i, prefab);
					}
				}
			}
		}
	}	
	
	/// <summary>
	/// Blocks are instantiated from Resources rather than taken from the object pool, which is why
	/// Despawn and Reset destroy them instead of returning them. An instance without an ObjectBlock
	/// component is destroyed at once and never stored.
	/// </summary>
	public void SpawnBlockPrefab(int blockIdx, string prefab)
	{
		if( string.IsNullOrEmpty(prefab) == true )
			return ;
			
		GameObject prefabObj = Resources.Load("Map/Block/"+prefab) as GameObject;
		if( prefabObj == null )
			return ;
		
		prefabObj = Instantiate( prefabObj );
		if( prefabObj == null )
			return ;
		
		ObjectBlock objectBlock = prefabObj.GetComponent<ObjectBlock>();
		if( objectBlock != null )
		{
			objectBlock.blockIdx = blockIdx;
			objectCollection.AddObject(objectBlock);
		}
		else
			Destroy(prefabObj);
	}	

	//건축물 스폰.
	private ObjectBuilding Spawn(UserDataManager.Target_Bldg targetBldg, string layer = "", int user_bldg_idx = 0 , SpawnMode spawnMode = SpawnMode.Spawn)
	{
		// Returns null when the building index has no table row or its level array is too short.
		// The level is used directly as an array index, so level 3 needs at least four rows.
		TableBuilding.Data tableBuildingData = tableBuilding.GetData(targetBldg.Bldg_IDX);
		if(tableBuildingData != null)
		{
			bool needUpdateClient = false;
			bool isSelected = false;
			
			TableBuildingLevel.Data[] tableBuildingLevelDatas = tableBuildingLevel.GetData(tableBuildingData.idx);
			if( tableBuildingLevelDatas.Length > targetBldg.Bldg_Level )
			{
				TableBuildingLevel.Data tableBuildingLevelData = tableBuildingLevelDatas[targetBldg.Bldg_Level];
				
				ObjectBuilding buildingObject = null;
				// Update mode reuses the stored object unless the new level uses a different
				// prefab. In that case the old object is despawned, any selection is remembered,
				// and the path falls through to a fresh spawn.
				if(spawnMode == SpawnMode.Update)
				{
					buildingObject = objectCollection.GetObjectBuildingFromUserBldgIdx(user_bldg_idx);
					if( buildingObject != null )
					{
						// 레벨업 하여 모델링이 바뀔 경우.
						if( tableBuildingLevelDatas[buildingObject.Level].prefab != tableBuildingLevelData.prefab )
						{
							needUpdateClient = true;
							// 현재 선택중인 건축물 인지 검사.
							if( buildingObject.trs == TouchProcessor.Instance.selectTarget )
							{
								buildingObject.OnSelect(false);
								isSelected = true;
							}
		
							Despawn(user_bldg_idx);
							buildingObject = null;
							
							// Switching to Spawn mode makes the new instance get added to
							// objectCollection below, taking the place of the entry Despawn just
							// removed.
							spawnMode = SpawnMode.Spawn;
						}
					}
				}

				// 새로 생성할 경우.
				if(buildingObject == null)
				{
					Transform newObject = ObjectPool.Instance.RequestSpawn(tableBuildingLevelData.prefab, tr);
					
					// 에디터에서 그림자가 보이지 않는 버그가 있어서 강제로 ReApply()...
					if(Application.platform == RuntimePlatform.WindowsEditor)
					{
						if( newObject.GetComponent<ReApplyShaders>() == null )
							newObject.gameObject.AddComponent<ReApplyShaders>();
					}
					
					buildingObject = newObject.GetComponent<ObjectBuilding>();
				}

				// Init runs on both reused and new instances, so Update mode reapplies the table,
				// level and user data in place.
				buildingObject.Init(ref tableBuildingData, ref tableBuildingLevelData, user_bldg_idx, ref targetBldg);
				buildingObject.RenderInit();

				//2017.01.05 변경된 작업목록도 다시 계산이 요구되니.
				if( spawnMode == SpawnMode.Spawn )
					objectCollection.AddObject(buildingObject);

				// Only after a prefab swap: the new object gets its state refreshed and its lobby
				// HUD pointed at the new transform, and the selection moves to it if the old one
				// was selected.
				if(needUpdateClient == true)
				{
					buildingObject.UpdateUserState();

					if( GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY )
					{
						var hud = UIManager.Instance.Get<UIHUD>();
						if( hud != null )
						{
							var lobbyHud = hud.GetLobby(user_bldg_idx);
							if( lobbyHud != null)
								lobbyHud.Set_Target(buildingObject.trs);
						}
						
						if(isSelected == true)
						{
							TouchProcessor.Instance.selectTarget = buildingObject.trs;
							buildingObject.OnSelect(true);
						}
					}
				}

				buildingObject.SetLayer(layer);
				return buildingObject;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Obstacles always use the first level row. The table size is divided by 100 for the
	/// footprint, so a size of 300 gives a 3 by 3 obstacle, and the table index and placed scale go
	/// in as extra init data.
	/// </summary>
	private void Spawn(ObstacleData obstacleData, int layer)
	{
		TableBuilding.Data data = tableBuilding.GetData(obstacleData.idx);
		if(data != null)
		{
			TableBuildingLevel.Data[] arrayData = tableBuildingLevel.GetData(data.idx);
			if(arrayData.Length > 0)
			{
				TableBuildingLevel.Data levelData = arrayData[0];
				Transform newObject = ObjectPool.Instance.RequestSpawn(levelData.prefab, tr);
				ObjectObstacle obstacleObject = newObject.GetComponent<ObjectObstacle>();
				obstacleObject.Init(data.size / 100, data.size / 100, obstacleData.pos_x, obstacleData.pos_z, data.walkable_yn, new object[]{data.idx, obstacleData.scale});
                obstacleObject.gameObject.layer = layer;
				objectCollection.AddObject(obstacleObject);
				
				// 에디터에서 그림자가 보이지 않는 버그가 있어서 강제로 ReApply()...
				if(Application.platform == RuntimePlatform.WindowsEditor)
				{
					if( newObject.GetComponent<ReApplyShaders>() == null )
						newObject.gameObject.AddComponent<ReApplyShaders>();

					// Obstacles call ReApply straight away, while building spawns only add the
					// component.
					newObject.GetComponent<ReApplyShaders>().ReApply();
                }
			}
		}
	}
	#endregion
	
	#region Spawn/Despawn
	/// <summary>
	/// Does nothing when no stored building has this user index.
	/// </summary>
	private void Despawn(int users_bldg_idx)
	{
		ObjectBuilding buildingObject = objectCollection.GetObjectBuildingFromUserBldgIdx(users_bldg_idx);
		if( buildingObject != null )
			Despawn(buildingObject.transform);
	}

	/// <summary>
	/// Clears the object's render-queue state and removes it from the collection unless it is the
	/// preview. Blocks are then destroyed and everything else is returned to the pool. The
	/// transform must carry an ObjectBase component.
	/// </summary>
	public void Despawn(Transform spawned)
	{
		ObjectBase objectBase = spawned.GetComponent<ObjectBase>();
		objectBase.ComputeRenderQ(false);
		
		if( spawned != constructBuilding )
			objectCollection.Remove(objectBase);
		
		if( objectBase is ObjectBlock )
			Destroy( objectBase.gameObject );
		else
			ObjectPool.Instance.ReturnSpawned(spawned);
	}

	//부속품 제거 연출
	public void RemoveBlockWithEffect(int blockIdx)
	{
		this.StartCoroutine(RunRemoveBlockEffect(blockIdx));
	}

	/// <summary>
	/// Fades the block from alpha 1 to 0 over 1.5 seconds, so it is at 0.5 at 0.75 seconds. An
	/// effect named with the block index plays at its root, and the block is despawned when the
	/// fade ends. An unknown block index ends the coroutine at once.
	/// </summary>
	private IEnumerator RunRemoveBlockEffect(int blockIdx)
	{
		float playTime = 1.5f;
		float time = 0;
		ObjectBlock objectBlock = GetObjectBlock(blockIdx);

		if(objectBlock != null)
		{
			GameObject effect = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, "FX_DUST_TOWN_OBJECT_DELETE"+blockIdx);
			if(effect != null)
				effect.transform.position = objectBlock.rootObj.transform.position;
			

			while(time < playTime)
			{
				time += Time.deltaTime;
				objectBlock.ChangeAlpha(1 - (time / playTime));

				yield return YieldInsturctionCache.WaitForEndOfFrame;
			}

			Despawn(objectBlock.transform);
		}
		yield return null;
	}
	#endregion

	/// <summary>
	/// Entering: every building is put into the construct status, the camera resets, and a level 1
	/// preview is spawned at pos, or at the cell under the screen centre when pos is negative.
	/// Leaving: statuses are restored from user data, the preview's region is released and it is
	/// despawned, and lobby selection and arrows are cleared.
	/// </summary>
	public void SetConstruct(bool value, int bldg_idx = 0, int pos = -1)
	{
		isConstruct = value;

		if(value == true)
		{
			// Runs before the preview spawns, so the preview itself does not get the construct
			// status from this call.
			SetAllUserState( Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_BUILD_CONSTRUCT );
			
			CameraMove.Instance.Reset(true, GlobalBase<UserDataManager>.Instance.users.Town_Map_Level, false);
			
			// 중앙 기준으로 건축 시작.
			if( pos < 0 )
			{
				Vector3 pos3D = TouchProcessor.Instance.ScreenToWorldPosition(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
				int[] arrayPos = CellManager.Instance.GetCellPosXZ(pos3D);
				pos = CellManager.Instance.GetConvertPos(arrayPos[0], arrayPos[1]);
			}

			UserDataManager.Target_Bldg userBldg = new UserDataManager.Target_Bldg(bldg_idx, 1 , Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE, pos, 1f);			
			var layer = "Defensive";
			var bldgIdx = 0;

			// Construct mode keeps the preview out of objectCollection; Despawn recognises it
			// later through constructBuilding.
			ObjectBuilding buildingInstance = Spawn(userBldg, layer, bldgIdx , SpawnMode.Construct);
			if(buildingInstance != null)
			{
				buildingInstance.UpdateUserState();
				
				// GUI 연출을 위해 선택 상태로 처리.
				buildingInstance.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
				CellManager.Instance.StartConstructRegion(buildingInstance.CellPosX, buildingInstance.CellPosZ, buildingInstance.CellSizeX, buildingInstance.CellSizeZ);
				constructBuilding = buildingInstance.transform;
				buildingInstance.ComputeRenderQ(true);

				// 건축 중엔 이동이 가능하다.
				buildingInstance.SetDragAnim(true);
			}
		}
		else
		{
			RecoveryAllUserState();
			
			if(constructBuilding != null)
			{
				ObjectBuilding objectBuilding = constructBuilding.GetComponent<ObjectBuilding>();
				CellManager.Instance.EndConstructRegion(objectBuilding.CellPosX, objectBuilding.CellPosZ, objectBuilding.CellSizeX, objectBuilding.CellSizeZ);
				
				// Begin 상태이기 때문에 매니저의 Despawn()을 사용.
				Despawn(constructBuilding);
			}
			
			// 건설 포기시 lobbt Select도 초기화 시킨다.
			if( GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY )
			{
				// if select buildings and select from ui building list => Clear buildings' instances
				UILobby lobby = UIManager.Instance.Get<UILobby>();
				if( lobby != null )
				{
					lobby.SetSelectBuilding(-99, null);	//#2775 건설건축물 선택해제 방지
				}

				// Clearing arrows
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if( hud != null )
				{
					hud.SetArrowGroup(null);
				}
			}
			
			constructBuilding = null;
		}
	}

	/// <summary>
	/// Returns the preview and resets the pool, then destroys block instances, since those are not
	/// pooled. Release is called on each building before all collection views are emptied.
	/// </summary>
	public void Reset()
	{
		if(constructBuilding != null)
			Despawn(constructBuilding);

		constructBuilding = null;
		
		ObjectPool.Instance.Reset();

		var enu = objectCollection.DictBlock.GetEnumerator();
		while(enu.MoveNext())
			UnityEngine.Object.Destroy(enu.Current.Value.gameObject);
		
		if(objectCollection.ListBuilding != null && objectCollection.ListBuilding.Count > 0)
		{
			for(int i=0, cnt = objectCollection.ListBuilding.Count; i<cnt; i++)
			{
				objectCollection.ListBuilding[i].Release();
			}
		}
		
		objectCollection.Clear();
	}
	
	/// <summary>
	/// The flag is set before the coroutine starts and stays set even if starting it throws,
	/// because any exception is discarded.
	/// </summary>
	public void SetDestroyTownhall()
	{
		destroyTownhall = true;

		try{
			StartCoroutine(AfterDestroyTownhall());
		}catch(Exception){
			;
        }
	}
	
	private IEnumerator AfterDestroyTownhall()
	{
		// A positive game token seeds UnityEngine.Random, so any draws from it during this
		// sequence follow that token.
		if(GlobalBase<UserDataManager>.Instance.users.Game_Token > 0) 
        {
			UnityEngine.Random.InitState(GlobalBase<UserDataManager>.Instance.users.Game_Token);
		}

		// 건물들을 재 파괴.
		List<int> listDontDestroyBuilding = new List<int>();
		List<ObjectBuilding> listBuilding = objectCollection.ListBuilding;
		int buildingCnt = listBuilding.Count;
		for(int i=0; i<buildingCnt; i++)
		{	
			if( listBuilding[i].IsTargetable() == true && listBuilding[i].State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY )
			{
				listBuilding[i].SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY_TOWNHALL, false);
				listDontDestroyBuilding.Add(i);
			}
		}
		
		yield return YieldInsturctionCache.WaitForEndOfFrame;
		
		// 영웅이 등장하는 연출.
		Time.timeScale = 0.1f;
		// Slow-motion ramp from 0.1 back to normal speed. Time.deltaTime is already scaled by
		// timeScale, so each step is small at first and the climb speeds up as timeScale rises.
		while(Time.timeScale <= 1)
		{
			Time.timeScale += (Time.deltaTime * 0.8f);
			yield return null;
		}
		
		Time.timeScale = 1;
		
		yield return YieldInsturctionCache.WaitForSeconds(0.3f);
		
		// 지연처리.
		float delay = 0.2f / Mathf.Ceil(Mathf.Pow(3, (listDontDestroyBuilding.Count-20f)/20f));
		
		// 리스트에 담겨있는 건물을 하나씩 중복 확인 파괴시킨다.
		if(listDontDestroyBuilding.Count > 0)
		{
			// The saved indices are shuffled and walked from the end, with a wait after every
			// entry, even one that could not be destroyed.
			int[] rnd = SingletonBase<ObjectManager>.Instance.Shuffle(listDontDestroyBuilding.ToArray());
			for(int i=rnd.Length-1; i>=0; i--)
			{
				int id = rnd[i];
				int index = 0;
				
				// If listBuilding shrank during the waits, an index can lie past its end; the
				// out-of-range exception is swallowed and that step only waits.
				try
				{
					index = id;
					if( listBuilding[index] != null )
						listBuilding[index].SetState(Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY, false);
						
				}catch(ArgumentOutOfRangeException)
				{
					
				}
				yield return YieldInsturctionCache.WaitForSeconds(delay);
			}
			
			listDontDestroyBuilding.Clear();
		}			
		
		// The battle is finished only after every saved building has had its turn.
		BattleManager.Instance.RequestFinish(true);
	}

	/// <summary>
	/// Picks the closest live, targetable building by squared distance and raises the winner's
	/// attacker count by one. A building already chosen by 20 or more units is passed over unless
	/// it is a wall, so crowds spread to the next nearest. Returns null once the townhall is
	/// destroyed or when no building qualifies.
	/// </summary>
	public ObjectBuilding GetNearestObjectBuilding(Transform trUnit)
	{
		Vector3 pos = trUnit.position;
		
		float nearestDistance = float.MaxValue;
		ObjectBuilding ob = null;

		if( destroyTownhall == false )
		{
			foreach(ObjectBuilding objectBuilding in objectCollection.ListBuilding)
			{
				if(objectBuilding == null || objectBuilding.Attr.HP.NowValue <= 0 || objectBuilding.IsTargetable() == false )
					continue;

				float distance = (pos - objectBuilding.GetPosition()).sqrMagnitude;
				// The crowd test runs only for a closer candidate, so a saturated building never
				// stops a farther one from being picked.
				if(nearestDistance > distance)
				{
					//벽쪽이 아니면서 20명 이상 타겟하면서 있으면 다른 놈이 적다면.
					if(objectBuilding.attakerCount < 20 || objectBuilding.BldgType == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_WALL)	
					{
						nearestDistance = distance;
						ob = objectBuilding;
					}
				}
			}
		}
		
		if(ob != null)
			ob.attakerCount ++;
		return ob;
	}
	
	/// <summary>
	/// 모든 건축물 상태 변경
	/// </summary>
	public void SetAllUserState(Global.DEF_BLDG_STATUS changeState)
	{
		foreach(ObjectBuilding objectBuilding in objectCollection.ListBuilding)
			objectBuilding.SetState(changeState, false);
	}
	
	/// <summary>
	/// 모든 건축물을 원래 상태로 복구
	/// </summary>
	public void RecoveryAllUserState()
	{
		foreach(ObjectBuilding objectBuilding in objectCollection.ListBuilding)
		{
			if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(objectBuilding.UsersBldgIdx) == true )
				objectBuilding.SetState(GlobalBase<UserDataManager>.Instance.users_bldgs[objectBuilding.UsersBldgIdx].Status, false);
		}
	}
	
	public void UpdateUserState()
	{
		foreach(ObjectBuilding objectBuilding in objectCollection.ListBuilding)
			objectBuilding.UpdateUserState();
	}
	
	/// <summary>
	/// Falls back to the raid main building type when no townhall is spawned.
	/// </summary>
	public ObjectBuilding Get_TownHall()
	{
		ObjectBuilding townhall = objectCollection.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
		if( townhall == null )
			townhall = objectCollection.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_RAID_MAIN);
			
		return townhall;
	}
	
	/// <summary>
	/// The townhall's index must be in users_bldgs, or the dictionary indexer throws.
	/// </summary>
	public void UpdateTownhallState()
	{
		ObjectBuilding townhall = objectCollection.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
		if( townhall != null )
			townhall.SetState( GlobalBase<UserDataManager>.Instance.users_bldgs[townhall.UsersBldgIdx].Status, false);
	}

	/// <summary>
	/// Re-spawns the building in Update mode from the cached user data. An index missing from
	/// users_bldgs is ignored, and the cancel and remove handlers rely on that before despawning.
	/// </summary>
	public void UpdateBuildingData(int users_bldg_idx)
	{
		// 서버로 부터 받은 유저 데이타를 갱신. ( 사실 로그인 때 마다 UsersDataManager.users_bldgs 를 갱신하는데, 여기에 get_time 정보는 없다.
		// 이를 위해 부하가 걸리지 않는 직전 정보를 불러오는 걸로 일단 해결.'
		if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx) == true )
		{
			UserDataManager.Users_Bldg userBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx];
		
			// 불필요한 오브젝트 갱신을 막기 위해 숫자를 체크해서 예측하는 로직을 삽제.
			Spawn((UserDataManager.Target_Bldg)userBldg, "Defensive", users_bldg_idx, SpawnMode.Update);
		}
	}
	
	/// <summary>
	/// 건축물 타이머 갱신
	/// </summary>
	/// <param name="update_get_time">true면 get_time 갱신, status_end_time은 서버와의 동기화가 깨지지 않도록 갱신하지 않음.</param>
	/// <param name="update_status_end_time">true면 status_end_time 갱신, get_time은 서버와의 동기화가 깨지지 않도록 갱신하지 않음. 둘다 true면 서버와의 동기화가 어긋나므로 주의</param>
	public void UpdateBuildingTimer(int users_bldg_idx, bool update_get_time, bool update_status_end_time)
	{
		UserDataManager.Users_Bldg userBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx];
		if( dictBuildingTimer.ContainsKey(users_bldg_idx) == false )
			dictBuildingTimer.Add(users_bldg_idx, new BuildingTimer());
					
		BuildingTimer buildingTimer = dictBuildingTimer[users_bldg_idx];
		if( update_get_time )
			buildingTimer.get_time = userBldg.Get_Time;
		if( update_status_end_time )
			buildingTimer.status_end_time = userBldg.Status_End_Time;
	}
	
	public BuildingTimer GetBuildingTimer(int users_bldg_idx)
	{
		if(dictBuildingTimer.ContainsKey(users_bldg_idx) == false)
			return null;
		else
			return dictBuildingTimer[users_bldg_idx];
	}

	/// <summary>
	/// Fires completion once a running timer is at least 1.5 seconds past its end by server time,
	/// so an end of 1000 fires at 1001.5. Setting the end to 0 first stops the same timer from
	/// firing again on later frames while the request is in flight.
	/// </summary>
	private void LateUpdate()
	{
		foreach(int users_bldg_index in dictBuildingTimer.Keys)
		{
			BuildingTimer buildingTimer = dictBuildingTimer[users_bldg_index];
			// status_end_time이 0보다 커야하는 이유는 status_end_time가 0인 경우 진행중인 작업이 없기 때문이다.
			if(buildingTimer.status_end_time > 0 && buildingTimer.status_end_time <= GlobalBase<TimeManager>.Instance.ServerTime-1.5f)
			{
				buildingTimer.status_end_time = 0;
				RequestComplete(users_bldg_index, false);
			}
		}
	}

	/// <summary>
	/// Instantiates the build-done particle as a child at the building's origin and plays it; the
	/// coroutine ends after one frame.
	/// </summary>
	IEnumerator Particle_BuildDone(Transform trs)
	{
		ParticleSystem particle = Resources.Load <ParticleSystem>("Effect/FX_BuildDone");
		ParticleSystem prefab  = GameObject.Instantiate(particle, Vector3.zero, particle.transform.rotation) ;
		prefab.transform.parent = trs;
		prefab.transform.localPosition = Vector3.zero;

		prefab.Play();

		yield return null;
	}
	
	/// <summary>
	/// 건축물 레벨업 가능형태 표시 
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void ShowUpgradeFlag(bool flag)
	{
		if( flag == true ) 
		{
			if( GameMain.Instance.CurrentScene != GameMain.SCENE.LOBBY )	return;
			if( GlobalBase<UserDataManager>.Instance.IsEnableConstruct == false )	flag = false;
		}

		var arrayBuildingObject = objectCollection.ListBuilding;
		for(int i=0; i<arrayBuildingObject.Count; i++)
			arrayBuildingObject[i].SetUpgradeFlag(flag, ref tableBuildingLevel);
	}
	
	/// <summary>
	///  건축 완료 요청.
	/// </summary>
	/// <param name="users_bldg_idx"></param>
	public void RequestComplete(int users_bldg_idx, bool cash_yn)
	{
		Dictionary<string, object> requestParam = new Dictionary<string, object>();
		requestParam.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		requestParam.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		requestParam.Add("users_bldg_idx", users_bldg_idx);
		requestParam.Add("cash_yn", cash_yn == true ? "Y" : "N");

		SingletonBase<RequestHandler>.Instance.Request("/bldg/complete", requestParam, OnResponseBldgComplete, true);
	}
	
	// 건축 완료 요청 응답.
	private void OnResponseBldgComplete(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			//개편작업으로 인한 재화 UI 수정
			UIUserResouce_Manager.instance.UpdateMoney();
				
			JsonData jsonUserBldg = jsonData["users_bldg"];
			int users_bldg_idx = (int)jsonUserBldg["users_bldg_idx"];
			
			ObjectBuilding temObjectBuilding = GetObjectBuilding(users_bldg_idx);

			if(temObjectBuilding != null)
			{
				UpdateBuildingData(users_bldg_idx);
			}

			UserDataManager.Users_Bldg targetBldg = null;
			if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx) )
			{
				targetBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx];
			}
			

			TableBuilding.Data data;
			if(targetBldg != null)
			{
				data=SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(targetBldg.Bldg_IDX);
				if(data.category == 0) {
					SingletonBase<UI_Lobby.LobbyPopup.UILobbyPopupManager>.Instance.AddCompleteList(users_bldg_idx);
					if( GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY )
						SingletonBase<UI_Lobby.LobbyPopup.UILobbyPopupManager>.Instance.CheckStart();

					//2016.11.22 마을회관 레벨평가 달성 갱신체크
					AchievementManager.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.TOWN_HALL_UPGRADE, targetBldg.Bldg_Level);
				}
			}

			if( GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY )
			{
				ObjectBuilding objectBuilding = objectCollection.GetObjectBuildingFromUserBldgIdx(users_bldg_idx);

				if( objectBuilding != null )
				{
					StartCoroutine(Particle_BuildDone(objectBuilding.transform));
				}
				
				
				UILobby lobby = UIManager.Instance.Get<UILobby>();
				if(lobby != null)
				{
					if( lobby.SelectionActivate == true && lobby.selectedUsersBldgIdx == users_bldg_idx )
					{
						lobby.SetSelectBuilding(users_bldg_idx, null);
						
						// NOTE : in this case, when compare with confirms, controls are no more sync'ed. so close "detail" manually
						if( UILobbyDetail_Manager.instance.DetailOn )
						{
							UILobbyDetail_Manager.instance.OnClear();
						}
					}
					
					lobby.UpdateBuildComplete();
					lobby.Set_BuildName(lobby.isBuildName);
                }

				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if(hud != null)
				{
					hud.UpdateLobbyBuilding(users_bldg_idx);
					hud.UpdateLobbyBlock();
				}
				
				if(objectBuilding != null && objectBuilding.BldgType == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK)
				{
					if(targetBldg != null  && targetBldg.Save_Data > 0)
						objectBuilding.SetCustomEffect(false);
					else
						objectBuilding.SetCustomEffect(true);
				}

				GlobalBase<DefenceManager>.Instance.Add_AllDefencePassiveSkill_MainLobby();
				SingletonBase<QuestManager>.Instance.Request_QuestCompleteCheck(null);
			}

			UIBuilderManager builder = UIManager.Instance.Get<UIBuilderManager>();
			if(builder != null && builder.IsActivate)
				builder.UpdateData();
		}
				
		// These two calls run whether or not the request succeeded.
		ShowUpgradeFlag(true);
		GlobalBase<UserDataManager>.Instance.UpdateShopBldgCount();
	}

	/// <summary>
	/// 건축 요청 처리
	/// </summary>
	public bool RequestBldgConstruct()
	{
		if(constructBuilding == null)
			return false;

		ObjectBuilding objectBuilding = constructBuilding.GetComponent<ObjectBuilding>();

		if(CellManager.Instance.CanConstruct(objectBuilding.CellPosX, objectBuilding.CellPosZ, objectBuilding.CellSizeX, objectBuilding.CellSizeZ) == false)
		{
			UISystemMessage message = UIManager.Instance.Get<UISystemMessage>();
			message.PrintText(GlobalFunction.GetString(170263));
			return false;
		}
		
		int shop_idx = 0;
		int need_ruby = 0;
		int pos = 0;

		shop_idx = UIConstruct_Manager.instance.Model.shop_idx;
		need_ruby = UIConstruct_Manager.instance.Model.need_ruby;

		if(constructBuilding != null)
		{
			pos = objectBuilding.CellPosZ * CellManager.Instance.CellSizeX + objectBuilding.CellPosX;
		}

		Dictionary<string, object> requestParam = new Dictionary<string, object>();
		requestParam.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		requestParam.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		requestParam.Add("shop_idx", shop_idx);
		requestParam.Add("pos", pos);
		// Any positive ruby cost marks the request as paid with cash.
		requestParam.Add("cash_yn", (need_ruby <= 0) ? "N" : "Y");
		requestParam.Add("need_ruby", need_ruby);

		SingletonBase<RequestHandler>.Instance.Request("/bldg/construct", requestParam, OnResponseBldgConstruct, true);		
		return true;
	}

	// 건축 요청 응답.
	private void OnResponseBldgConstruct(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);	
			UIUserResouce_Manager.instance.UpdateMoney();	
				
			// 건축물 건설 취소.					
			ObjectManager.Instance.SetConstruct(false);					
			// 일단 건축 완료를 위해 종료 시킴.
			TouchProcessor.Instance.SetConstruct(false, null);

			UIHUD hud = UIManager.Instance.Get<UIHUD>();
			if(hud != null)
				hud.SetConstruct(false, null);
				
			JsonData jsonUserBldg = jsonData["users_bldg"];
			int users_bldg_idx = (int)jsonUserBldg["users_bldg_idx"];
			UserDataManager.Users_Bldg targetBldg = null;
			if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx) )
			{
				targetBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[users_bldg_idx];
					
				Spawn((UserDataManager.Target_Bldg)targetBldg, "Defensive", users_bldg_idx , SpawnMode.Spawn);
			}

			// 충돌 상태를 다시 한 번 체크.
			CellManager.Instance.SetObjectsRegion();
			// Pathfinder.
			PathNodeManager.Instance.UpdateWalkableArea();

			ObjectBuilding temObjectBuilding = objectCollection.GetObjectBuildingFromUserBldgIdx(users_bldg_idx);
			if(temObjectBuilding != null)
			{
				temObjectBuilding.UpdateUserState();
				if(hud != null)
					hud.InitLobbyBuilding(temObjectBuilding);

				GlobalBase<DefenceManager>.Instance.Add_AllDefencePassiveSkill_MainLobby();
			}
				
			SingletonBase<QuestManager>.Instance.Request_QuestCompleteCheck(null);
		}
		else
		{
			if(isConstruct == true)
			{
				// 건축물 건설 취소.					
				ObjectManager.Instance.SetConstruct(false);					
				// 일단 건축 완료를 위해 종료 시킴.
				TouchProcessor.Instance.SetConstruct(false, null);
						
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if(hud != null)
					hud.SetConstruct(false, null);
			}
		}

		GlobalBase<UserDataManager>.Instance.UpdateShopBldgCount();
	}

	/// <summary>
	/// 건축 취소.
	/// </summary>
	/// <param name="users_bldg_idx"></param>
	public void RequestBuildCancel(int users_bldg_idx)
	{
		Dictionary<string, object> requestParam = new Dictionary<string, object>();
		requestParam.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		requestParam.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		requestParam.Add("users_bldg_idx", users_bldg_idx);

		SingletonBase<RequestHandler>.Instance.Request("/bldg/cancel", requestParam, OnResponseBldgCancel, true);
	}
	
	// 건축 완료 요청 응답.
	private void OnResponseBldgCancel(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{	
			JsonData jsonUserBldg = jsonData["users_bldg"];
			int users_bldg_idx = (int)jsonUserBldg["users_bldg_idx"];
			
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			
			// 서버로 부터 받은 유저 데이타를 갱신 후 한번 더 체크해서 없을 경우 건설 취소 될 수 있도록 처리
			UpdateBuildingData(users_bldg_idx);
			if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx) == false )
			{
				ObjectBuilding buildingObject = objectCollection.GetObjectBuildingFromUserBldgIdx(users_bldg_idx);
				if(buildingObject != null)
					CellManager.Instance.RestoreObjectRegion(buildingObject.CellPosX, buildingObject.CellPosZ, buildingObject.CellSizeX, buildingObject.CellSizeZ);
				Despawn(users_bldg_idx);
					
				// Pathfinder.
				PathNodeManager.Instance.UpdateWalkableArea();
				
				if(dictBuildingTimer.ContainsKey(users_bldg_idx) == true)
					dictBuildingTimer.Remove(users_bldg_idx);
			}
			
			if(GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
			{	
				// if select buildings and select from ui building list
				UILobby lobby = UIManager.Instance.Get<UILobby>();
				if(lobby != null)
				{
					if( lobby.SelectionActivate == true && lobby.selectedUsersBldgIdx == users_bldg_idx )
					{
						lobby.SetSelectBuilding(users_bldg_idx, null);
						
						// NOTE : in this case, when compare with confirms, controls are no more sync'ed. so close "detail" manually
						if( UILobbyDetail_Manager.instance.DetailOn )
						{
							UILobbyDetail_Manager.instance.OnClear();
						}
					}
					
					lobby.UpdateUserInfo();
				}
				
				UILobbyDetail_Manager detail = UIManager.Instance.Get<UILobbyDetail_Manager>();
				// The detail panel is closed whenever it is open, whatever the selection state.
				if(detail.DetailOn == true)
					detail.OnClear();
				
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if(hud != null)
				{
					hud.UpdateLobbyBuilding(users_bldg_idx);
					hud.SetArrowGroup(null);
				}
			}
		}
		
		GlobalBase<UserDataManager>.Instance.UpdateShopBldgCount();
	}
	
	/// <summary>
	/// 건축물 제거.
	/// </summary>
	/// <param name="users_bldg_idx"></param>
	public void RequestBuildRemove(int users_bldg_idx)
	{
		Dictionary<string, object> requestParam = new Dictionary<string, object>();
		requestParam.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		requestParam.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		requestParam.Add("users_bldg_idx", users_bldg_idx);
		SingletonBase<RequestHandler>.Instance.Request("/bldg/remove", requestParam, OnResponseBldgRemove, true);
	}
	
	// 건축물 제거 요청 응답.
	private void OnResponseBldgRemove(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{	
			JsonData jsonUserBldg = jsonData["users_bldg"];
			int users_bldg_idx = (int)jsonUserBldg["users_bldg_idx"];
			
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			
			// 서버로 부터 받은 유저 데이타를 갱신 후 한번 더 체크해서 없을 경우 건설 취소 될 수 있도록 처리
			UpdateBuildingData(users_bldg_idx);
			if( GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(users_bldg_idx) == false )
			{
				ObjectBuilding buildingObject = objectCollection.GetObjectBuildingFromUserBldgIdx(users_bldg_idx);
				if(buildingObject != null)
					CellManager.Instance.RestoreObjectRegion(buildingObject.CellPosX, buildingObject.CellPosZ, buildingObject.CellSizeX, buildingObject.CellSizeZ);
				Despawn(users_bldg_idx);
					
				// Pathfinder.
				PathNodeManager.Instance.UpdateWalkableArea();
				
				if(dictBuildingTimer.ContainsKey(users_bldg_idx) == true)
					dictBuildingTimer.Remove(users_bldg_idx);
			}
			
			if(GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
			{	
				UILobby lobby = UIManager.Instance.Get<UILobby>();
				if(lobby != null)
				{
					if( lobby.SelectionActivate == true && lobby.selectedUsersBldgIdx == users_bldg_idx )
					{
						lobby.SetSelectBuilding(users_bldg_idx, null);
						
						// NOTE : in this case, when compare with confirms, controls are no more sync'ed. so close "detail" manually
						if( UILobbyDetail_Manager.instance.DetailOn )
						{
							UILobbyDetail_Manager.instance.OnClear();
						}
					}
				}
				
				UILobbyDetail_Manager detail = UIManager.Instance.Get<UILobbyDetail_Manager>();
				if(detail.DetailOn == true)
					detail.OnClear();
				
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if(hud != null)
				{
					hud.UpdateLobbyBuilding(users_bldg_idx);
					hud.SetArrowGroup(null);
				}
			}
		}
		
		GlobalBase<UserDataManager>.Instance.UpdateShopBldgCount();
	}
	
	public void RequestBldgSpeedUp(int users_bldg_idx)
	{
		Dictionary<string, object> requestParam = new Dictionary<string, object>();
		requestParam.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		requestParam.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		requestParam.Add("users_bldg_idx", users_bldg_idx);
		SingletonBase<RequestHandler>.Instance.Request("/bldg/speed_up", requestParam, OnResponseBldgSpeedUp, true);
	}

	/// <summary>
	/// Re-spawns the building from the updated data so a finished or shortened job shows at once,
	/// then refreshes money, lobby selection and HUD.
	/// </summary>
	private void OnResponseBldgSpeedUp(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			JsonData jsonUserBldg = jsonData["users_bldg"];
			int users_bldg_idx = (int)jsonUserBldg["users_bldg_idx"];
			
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			UpdateBuildingData(users_bldg_idx);

			//개편작업으로 인한 재화 UI 수정
			UIUserResouce_Manager.instance.UpdateMoney();
				
			if(GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
			{	
				UILobby lobby = UIManager.Instance.Get<UILobby>();
				if(lobby != null)
				{
					if( lobby.SelectionActivate == true && lobby.selectedUsersBldgIdx == users_bldg_idx )
					{
						lobby.SetSelectBuilding(users_bldg_idx, null);
						
						// NOTE : in this case, when compare with confirms, controls are no more sync'ed. so close "detail" manually
						if( UILobbyDetail_Manager.instance.DetailOn )
						{
							UILobbyDetail_Manager.instance.OnClear();
						}
					}
				}
				
				UIHUD hud = UIManager.Instance.Get<UIHUD>();
				if(hud != null)
				{
					hud.UpdateLobbyBuilding(users_bldg_idx);
					hud.UpdateLobbyBlock();
				}
			}
		}
		
		GlobalBase<UserDataManager>.Instance.UpdateShopBldgCount();
	}

	/// <summary>
	/// Table indices of every building and then every obstacle; blocks are left out, and several
	/// objects of one type give repeated values.
	/// </summary>
	public List<int> GetSpawnedBuildingIndexList()
	{
		List<int> retList = new List<int>();

		int cnt = objectCollection.ListBuilding.Count;
		for(int i=0; i<cnt; i++)
		{
			retList.Add(objectCollection.ListBuilding[i].Bldgidx);
		}

		cnt = objectCollection.ListObstacle.Count;
		for(int i=0; i<cnt; i++)
		{
			retList.Add(objectCollection .ListObstacle[i].Bldgidx);
		}

		return retList; 
	}

	public ObjectBuilding GetBuildingObjectFromTransform(Transform tr)
	{
		return objectCollection.GetObjectBuildingFromTransform(tr);
	}
		
	/// <summary>
	/// 블럭
	/// </summary>
	public ObjectBlock GetObjectBlock(int blockIdx)
	{
		if(objectCollection.DictBlock.ContainsKey(blockIdx) == true)
			return objectCollection.DictBlock[blockIdx];
		
		return null;
	}
	
	/// <summary>
	/// 블럭들(Dictionary로 반환)
	/// </summary>
	public Dictionary<int, ObjectBlock> GetObjectBlockDict()
	{
		return objectCollection.DictBlock;
	}
	
	/// <summary>
	/// Keeps three views of buildings: a list, a map by transform, and a map by positive user
	/// index. Obstacles are kept in a list and blocks in a map by block index. AddObject, Remove
	/// and Clear keep the building views in step, while code that edits ListBuilding directly
	/// changes only the list.
	/// </summary>
	public class ObjectCollection
	{
		private List<ObjectBuilding> listBuilding = new List<ObjectBuilding>();
		private List<ObjectObstacle> listObstacle = new List<ObjectObstacle>();
		private Dictionary<int, ObjectBlock> listBlock = new Dictionary<int, ObjectBlock>();

		public Dictionary<Transform, ObjectBuilding> dicBuilding = new Dictionary<Transform, ObjectBuilding>();
		/// <summary>
		/// Buildings with an index of 0 or less never enter this map, so lookups by user index
		/// cannot find them.
		/// </summary>
		public Dictionary<int, ObjectBuilding> dicIndexedBuilding = new Dictionary<int, ObjectBuilding>();

		public List<ObjectBuilding> ListBuilding { get { return listBuilding; } }
		public List<ObjectObstacle> ListObstacle { get { return listObstacle; } }
		public Dictionary<int, ObjectBlock> DictBlock { get { return listBlock; } }

		public void AddObject(ObjectBase ob)
		{
			if(ob is ObjectBuilding)
			{
				ObjectBuilding objectBuilding = (ObjectBuilding)ob;
				listBuilding.Add(objectBuilding);
				// Dictionary.Add throws if this transform is already stored, and the line below
				// does the same for a repeated positive index.
				dicBuilding.Add(objectBuilding.transform, objectBuilding);
				if(objectBuilding.UsersBldgIdx > 0)
					dicIndexedBuilding.Add(objectBuilding.UsersBldgIdx, objectBuilding);
			}
			else if(ob is ObjectObstacle)
			{
				listObstacle.Add((ObjectObstacle)ob);
			}
			else if(ob is ObjectBlock)
			{
				ObjectBlock objectBlock = (ObjectBlock)ob;
				// A second block with the same blockIdx makes Add throw.
				listBlock.Add(objectBlock.blockIdx, objectBlock);
			}
		}
		
		public void Remove(ObjectBase ob)
		{
			if(ob is ObjectBuilding)
			{
				ObjectBuilding objectBuilding = (ObjectBuilding)ob;
				listBuilding.Remove(objectBuilding);
				dicBuilding.Remove(objectBuilding.transform);
				// Removing a key that is not present, such as 0, does nothing.
				dicIndexedBuilding.Remove(objectBuilding.UsersBldgIdx);
			}
			else if(ob is ObjectObstacle)
			{
				listObstacle.Remove((ObjectObstacle)ob);
			}
			else if(ob is ObjectBlock)
			{
				ObjectBlock objectBlock = (ObjectBlock)ob;
				listBlock.Remove(objectBlock.blockIdx);
			}
		}
		
		public void Remove(Transform tr)
		{
			// A transform without ObjectBase passes null, which matches no branch, so nothing is
			// removed.
			ObjectBase ob = tr.GetComponent<ObjectBase>();
			Remove(ob);
		}
		
		public void Clear()
		{
			listBuilding.Clear();
			listObstacle.Clear();
			listBlock.Clear();

			dicBuilding.Clear();
			dicIndexedBuilding.Clear();
		}

		public ObjectBuilding GetObjectBuildingFromTransform(Transform tr)
		{
			if( tr != null && dicBuilding.ContainsKey(tr) == true )
				return dicBuilding[tr];
			
			return null;
		}
		
		public ObjectBuilding GetObjectBuildingFromUserBldgIdx(int user_bldg_idx)
		{
			if( dicIndexedBuilding.ContainsKey(user_bldg_idx) == true )
				return dicIndexedBuilding[user_bldg_idx];

			return null;
		}
		
		/// <summary>
		/// Returns the first match in spawn order, or null.
		/// </summary>
		public ObjectBuilding GetObjectBuilding(Global.DEF_BLDG_TYPE bldgType)
		{
			for(int i=0; i<listBuilding.Count; i++)
			{
				if(listBuilding[i].BldgType == bldgType)
					return listBuilding[i];
			}
			
			return null;
		}

		public List<ObjectBuilding> GetObjectBuildings(Global.DEF_BLDG_TYPE bldgType)
		{
			List<ObjectBuilding>ret = new List<ObjectBuilding>();
			for(int i=0; i<listBuilding.Count; i++)
			{
				if(listBuilding[i].BldgType == bldgType)
					ret.Add(listBuilding [i] );
			}
			
			return ret;
		}

		/// <summary>
		/// Matches buildings and obstacles by table index; blocks are never counted.
		/// </summary>
		public List<ObjectBase> GetObjectBases(int bldg_idx)
		{
			List<ObjectBase> ret = new List<ObjectBase>();

			for(int i=0; i<listBuilding.Count; i++)
			{
				if(listBuilding[i].Bldgidx == bldg_idx)
					ret.Add( listBuilding[i] );
			}

			for(int i=0; i<listObstacle.Count; i++)
			{
				if(listObstacle[i].Bldgidx == bldg_idx)
					ret.Add( listObstacle[i] );
			}
			
			return ret;
		}

		public List<ObjectBase> GetAllObjectBase()
		{
			List<ObjectBase> ret = new List<ObjectBase>();

			for(int i=0; i<listBuilding.Count; i++)
			{
				ret.Add(listBuilding[i]);
			}

			for(int i=0; i<listObstacle.Count; i++)
			{
				ret.Add(listObstacle[i]);
			}
			
			return ret;
		}
	}
	
	// NOTE : temporarily changed to public. for choosing spawning building by ui
	public bool Spawn(int buildingIdx)
	{		
		//2016.12.12 맵에디터 task
		//로비에서 풀이 다 찬 경우 체크
		if(CellManager.Instance.CellSizeX <= 0)
			return false;

		if(CellManager.Instance.CellSizeZ <= 0)
		{
			return false;
		}
		// Set before the table lookup, so it stays true even when nothing is spawned.
		isConstruct = true;
		
		TableBuilding.Data tableBuildingData = tableBuilding.GetData(buildingIdx);
		if(tableBuildingData != null)
		{
			TableBuildingLevel.Data[] tableBuildingLevelDatas = tableBuildingLevel.GetData(tableBuildingData.idx);
			if(tableBuildingLevelDatas.Length <= 0) {return false;}
			
			if(tableBuildingData.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_OBSTACLE)
			{
				Transform newObject = ObjectPool.Instance.RequestSpawn(tableBuildingLevelDatas[0].prefab, tr);
				ObjectObstacle obstacleObject = newObject.GetComponent<ObjectObstacle>();
	
				// Centre cell by integer halves: a 40 by 30 grid gives 20 and 15, and a table size
				// of 200 gives a 2 by 2 footprint.
				obstacleObject.Init(tableBuildingData.size/100, tableBuildingData.size/100, CellManager.Instance.CellSizeX/2, CellManager.Instance.CellSizeZ/2, tableBuildingData.walkable_yn, new object[]{tableBuildingData.idx});
				objectCollection.AddObject(obstacleObject);
				obstacleObject.UpdateUserState();
				
				// GUI 연출을 위해 선택 상태로 처리.
				obstacleObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
				CellManager.Instance.StartConstructRegion(obstacleObject.CellPosX, obstacleObject.CellPosZ, obstacleObject.CellSizeX, obstacleObject.CellSizeZ);
				constructBuilding = newObject;
				obstacleObject.ComputeRenderQ(true);
				
				// 건축 중엔 이동이 가능하다.
				obstacleObject.SetDragAnim(true);
			}
			else
			{
				// Row-major centre index: a 40 by 30 grid gives 15 * 40 + 20 = 620.
				int pos = Mathf.FloorToInt(CellManager.Instance.CellSizeZ/2) * CellManager.Instance.CellSizeX + CellManager.Instance.CellSizeX/2;

				UserDataManager.Target_Bldg userBldg = new UserDataManager.Target_Bldg
                (
                    buildingIdx, 
                    1, 
                    Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE, 
                    pos, 
                    1f
                );	
                
				var layer = "Defensive";
				var bldg_idx = 0;
				ObjectBuilding buildingInstance = Spawn(userBldg, layer, bldg_idx, SpawnMode.Spawn);
				if(buildingInstance != null)
				{
					buildingInstance.UpdateUserState();
					
					// GUI 연출을 위해 선택 상태로 처리.
					buildingInstance.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
					CellManager.Instance.StartConstructRegion(buildingInstance.CellPosX, buildingInstance.CellPosZ, buildingInstance.CellSizeX, buildingInstance.CellSizeZ);
					constructBuilding = buildingInstance.transform;
					buildingInstance.ComputeRenderQ(true);
					
					// 건축 중엔 이동이 가능하다.
					buildingInstance.SetDragAnim(true);
				}
			}
		}

		return true;
	}
	
	//충돌 가능성 검사.
	public bool CheckConstructMapEditor()
	{
		ObjectBase objectbase = constructBuilding.GetComponent<ObjectBase>();
		if(CellManager.Instance.CanConstruct(objectbase.CellPosX, objectbase.CellPosZ, objectbase.CellSizeX, objectbase.CellSizeZ) == false )
		{
			return false;
		}
		else
			return true;
	}

	//배치 독점 해제.
	public void ClearConstructMapEditor()
	{
		ObjectBase objectbase = constructBuilding.GetComponent<ObjectBase>();
		objectbase.OnSelect(false);
		objectbase.ComputeRenderQ(false);
		
		CellManager.Instance.EndConstructRegion(objectbase.CellPosX, objectbase.CellPosZ, objectbase.CellSizeX, objectbase.CellSizeZ);
		isConstruct = false;
		constructBuilding = null;
	}
		
	//확인시 처리 맵에디터.
	public void RemoveConstructMapEditor()
	{
		if(constructBuilding != null)
		{
			ObjectBase objectbase = constructBuilding.GetComponent<ObjectBase>();
			CellManager.Instance.EndConstructRegion(objectbase.CellPosX, objectbase.CellPosZ, objectbase.CellSizeX, objectbase.CellSizeZ);
			
			// Begin 상태이기 때문에 매니저의 Despawn()을 사용.
			DespawnMapEditor(constructBuilding);
		}
		isConstruct = false;
		constructBuilding = null;
	}
	
	/// <summary>
	/// Returns every building to the pool and empties only ListBuilding; the transform and index
	/// maps keep their entries until Clear.
	/// </summary>
	public void ResetBuilding()
	{
		for(int i=0, cnt = objectCollection.ListBuilding.Count; i<cnt; i++)
		{
			ObjectPool.Instance.ReturnSpawned(objectCollection.ListBuilding[i].gameObject.transform);
		}
		objectCollection.ListBuilding.Clear();
	}

	public void ResetObstacle()
	{
		for(int i=0, cnt = objectCollection.ListObstacle.Count; i<cnt; i++)
		{
			ObjectPool.Instance.ReturnSpawned(objectCollection.ListObstacle[i].gameObject.transform);
		}
		objectCollection.ListObstacle.Clear();
	}

	/// <summary>
	/// The object is returned to the pool first, and its ObjectBase is then used to remove it from
	/// the collection.
	/// </summary>
	public void DespawnMapEditor(Transform spawned)
	{
		ObjectPool.Instance.ReturnSpawned(spawned);
		objectCollection.Remove(spawned);
	}

	#region Editor
		
	/// <summary>
	/// Sets the tint alpha of every tk2d sprite under buildings and obstacles, and passes the same
	/// alpha to each block's ChangeAlpha.
	/// </summary>
	public void SetAllAlpha(float alpha)
	{
		Color col = Color.white;
		col.a = alpha;
		
		List<ObjectBase> list = objectCollection.GetAllObjectBase();
		for(int i=0; i<list.Count; i++)
		{
			tk2dSprite[] sprites = list[i].GetComponentsInChildren<tk2dSprite>();
			if(sprites == null) { continue; }
			for(int j=0; j<sprites.Length; j++)
			{
				sprites[j].color = col;
			}
		}
		
		var enu = objectCollection.DictBlock.GetEnumerator();
		while(enu.MoveNext())
			enu.Current.Value.ChangeAlpha(alpha);
	}

	public void SetSelectAndDrag(bool flag)
	{
		List<ObjectBase> list = objectCollection.GetAllObjectBase();
		for(int i=0; i<list.Count; i++)
		{
		}
		
		var enu = objectCollection.DictBlock.GetEnumerator();
		while(enu.MoveNext())
		{
		}
	}
	#endregion

	/// <summary>
	/// Builds a new list on each call and skips null slots.
	/// </summary>
	public List<IUnitTargetInfomation> GetUnitTargetInfomation()
	{
		var retList = new List<IUnitTargetInfomation>();
		int cnt = objectCollection.ListBuilding.Count;

		for(int i=0; i<cnt; i++)
		{
			if(objectCollection.ListBuilding[i] == null)
				continue;
			retList.Add(objectCollection.ListBuilding[i]);
		}

		return retList;
	}
	
	public ObjectBuilding GetObjectBuilding(int user_bldg_idx)
	{
		return objectCollection.GetObjectBuildingFromUserBldgIdx(user_bldg_idx);
	}
	
	public ObjectBuilding GetObjectBuilding(Global.DEF_BLDG_TYPE bldgType)
	{
		return objectCollection.GetObjectBuilding(bldgType);
	}

	public List<ObjectBuilding> GetObjectBuildings(Global.DEF_BLDG_TYPE bldgType)
	{
		return objectCollection.GetObjectBuildings(bldgType);
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so the caller's changes affect the collection.
	/// </summary>
	public List<ObjectBuilding> GetObjectBuildings()
	{
		return objectCollection.ListBuilding;
	}

	public List<ObjectObstacle> GetObjectObstacle()
	{
		return objectCollection.ListObstacle;
	}
	
	/// <summary>
	/// True when the townhall is above the block's required level, or at it and idle. With a
	/// requirement of 3, level 4 passes, level 3 idle passes, and level 3 in any other status
	/// fails. No townhall, or no user data for it, gives false.
	/// </summary>
	public bool IsEnableExpand(int blockIdx)
	{
		TableBuildingBlock tableObject = SingletonBase<TableManager>.Instance.Get<TableBuildingBlock>();
		TableBuildingBlock.Data data = tableObject.GetData(blockIdx);
		
		ObjectBuilding townhall = Get_TownHall();
		if(townhall != null && GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(townhall.UsersBldgIdx) == true)
		{
			UserDataManager.Users_Bldg tmpBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[townhall.UsersBldgIdx];
			if( tmpBldg.Bldg_Level > data.need_bldg_level || ( tmpBldg.Bldg_Level == data.need_bldg_level && tmpBldg.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE ) )
				return true;
			else
				return false;
		}
		
		return false;
	}

	#region 지면 보이기/숨기기
	/// <summary>
	/// Missing data or a missing key defaults to showing the ground.
	/// </summary>
	public void ShowGround(JsonData jsonData)
	{
		if(jsonData != null && jsonData.Keys.Contains("show_ground"))
		{
			ShowGround((bool)jsonData["show_ground"]);
		}
		else
			ShowGround(true);
	}
	
	public void ShowGround(bool flag)
	{
		List<ObjectBase> list = objectCollection.GetAllObjectBase();
		for(int i=0, cnt=list.Count; i<cnt; i++)
		{
			list[i].ShowGround(flag);
		}
	}
	#endregion

	/// <summary>
	/// Plays one coloured effect on the army building for each passive entry not aimed at units.
	/// Attack types use blue, HP red, attack speed green, range purple, and anything else red. Ends
	/// at once when there is no data or no army building.
	/// </summary>
	public IEnumerator RunDefeceAvatarEffect(List<SkillConditionBase.ConditionData> passiveDatas)
	{
		if(passiveDatas == null || passiveDatas.Count <= 0)
			yield break;

		var armyBldg = GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
		if(armyBldg == null)
			yield break;

		var cnt = passiveDatas.Count;
		for(int i = 0; i < cnt; ++i )
		{
			if(passiveDatas[i].targetType == Global.SKillCondition_TargetType.UNIT)
				continue;
				
			string effectName = string.Empty;
			switch(passiveDatas[i].conditionType)
			{
				case Global.SkillCondition_BuffType.ATTACK:
				case Global.SkillCondition_BuffType.ATTACK_PCT:
				case Global.SkillCondition_BuffType.CLAN_ATK:
				effectName = "FX_unitoffice_blue";
				break;
				case Global.SkillCondition_BuffType.HP: 
				case Global.SkillCondition_BuffType.HP_PCT: 
				case Global.SkillCondition_BuffType.CLAN_HP:
				effectName = "FX_unitoffice_red";
				break;
				case Global.SkillCondition_BuffType.ATTACK_SPEED_PCT:
				case Global.SkillCondition_BuffType.CLAN_AS:
				effectName = "FX_unitoffice_green";
				break;
				case Global.SkillCondition_BuffType.ATTACK_DISTANCE_PCT:
				effectName = "FX_unitoffice_purple";
				break;
				default:
				effectName = "FX_unitoffice_red";
				break;
			}

			var delay = new WaitForSeconds(0.3f);
			
			// The effect comes from the patch bundle when it holds that name, and otherwise from
			// ResourceLoader; each spawned effect is followed by a 0.3 second wait.
			if(GlobalBaseDontDestroy<PatchManager>.Instance.isContainKey(effectName))
			{
				var effectObj = GlobalBaseDontDestroy<PatchManager>.Instance.Load_File_Sync_Inst<GameObject>(effectName);
				if(effectObj != null)
				{
					if(Application.platform == RuntimePlatform.WindowsEditor)
					{
						if( effectObj.GetComponent<ReApplyShaders>() == null )
							effectObj.AddComponent<ReApplyShaders>();
					}
					effectObj.transform.parent = armyBldg.trs;
					effectObj.transform.localPosition = Vector3.zero;
					yield return delay;
				}
			}
			else
			{
				var effectObj = ResourceLoader.GetInstance(ResourceLoader.DATA.EFFECT, effectName);
				if(effectObj != null)
				{
					effectObj.transform.parent = armyBldg.trs;
					effectObj.transform.localPosition = Vector3.zero;
					yield return delay;
				}
			}
		}
	}

	/// <summary>
	/// Replaces the whole list, and a missing key leaves it empty.
	/// </summary>
	public void UpdateCompleteList(JsonData jsonData)
	{
		CompleteList.Clear();
		if(jsonData.Keys.Contains("bldg_complete_idx"))
		{
			JsonData jsonList = jsonData["bldg_complete_idx"];
			for (int i = 0; i < jsonList.Count; ++i)
                 CompleteList.Add((int)jsonList[i]);
		}
	}

	/// <summary>
	/// Entries whose building is not spawned are skipped, and the list is emptied afterwards, so
	/// each effect plays once per update.
	/// </summary>
	public void ShowCompleteEffect()
	{
		for (int i = 0; i < CompleteList.Count; i++)
		{
			ObjectBuilding temp = GetObjectBuilding(CompleteList[i]);
			if(temp != null)
				temp.SetParticle_BuildDone();
		}
		CompleteList.Clear();
	}
		
	/// <summary>
	/// Counts buildings and obstacles with this table index; blocks are not counted.
	/// </summary>
	public int GetObjectCount(int bldgIdx)
	{
		List<ObjectBase> list = objectCollection.GetObjectBases(bldgIdx);
		return list.Count;
	}
}
