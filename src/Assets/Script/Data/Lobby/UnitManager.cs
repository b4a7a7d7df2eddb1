/*
 * Spawns, places and tracks battle and town units for both sides, and routes player orders and
 * avatar skill requests to them. Every spawn path follows the same pattern: read the unit table
 * row, pick a prefab and level, take an instance from UnitPool under this object's transform, snap
 * its position onto the first A* graph, initialise its UnitAttribute, hand it to CommanderManager
 * for AI, and register an HP bar with UIHUD. Load must finish before any spawn, because it fills
 * tableUnit, and Start must have run, because tr is the parent for every pooled unit. SetSpawnZone
 * sets the spawn box and the circle around the avatar. The offensive avatar's transform, once
 * spawned, is shared state: Spawn checks placement against it, the skill methods read it, and
 * OnAvatarDie and Reset clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using JalroRio;

public class UnitManager : SingletonBase<UnitManager>
{
    /// <summary>
    /// Public and never read by the methods here; kept as a shared instance for other code.
    /// </summary>
    public Memo rMemo = new Memo();
    private Transform tr;

    private TableUnit tableUnit;

    private Transform avatarTransform;
    public bool avatarSpawned = false;

    /// <summary>
    /// Radius, in world units, of the circle around the offensive avatar where units may also be
    /// placed; Spawn compares squared distances against it, so 5 becomes a limit of 25.
    /// </summary>
    private float spawnRadius = 5.0f;

    /// <summary>
    /// Offsets for units spawned as a group, indexed by [recall_cnt - 1, i], where i is the unit's
    /// number within the group. For example, a recall_cnt of 2 gives offsets (-0.3,0,0) and
    /// (0.3,0,0). Rows exist only for recall_cnt values from 1 to 6, and any other count fails the
    /// array lookup.
    /// </summary>
    private Vector3[,] spawnFormation = new Vector3[6, 6] {
		{ new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f) },
		{ new Vector3(-0.3f, 0f, 0.0f), new Vector3(0.3f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f) },
		{ new Vector3(0.0f, 0f, 0.3f), new Vector3(-0.3f, 0f, -0.3f), new Vector3(0.3f, 0f, -0.3f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f) },
		{ new Vector3(-0.3f, 0f, 0.3f), new Vector3(0.3f, 0f, 0.3f), new Vector3(-0.3f, 0f, -0.3f), new Vector3(3.0f, 0f, -0.3f), new Vector3(0.0f, 0f, 0.0f), new Vector3(0.0f, 0f, 0.0f) },
		{ new Vector3(-0.4f, 0f, 0.4f), new Vector3(0.4f, 0f, 0.4f), new Vector3(0.0f, 0f, 0.0f), new Vector3(-0.4f, 0f, -0.4f), new Vector3(0.4f, 0f, -0.4f), new Vector3(0.0f, 0f, 0.0f) },
		{ new Vector3(-0.5f, 0f, 0.25f), new Vector3(0.0f, 0f, 0.25f), new Vector3(0.5f, 0f, 0.25f), new Vector3(-0.5f, 0f, -0.25f), new Vector3(0.0f, 0f, -0.25f), new Vector3(5.0f, 0f, -0.25f) }
    };

    /// <summary>
    /// A 4x4 grid of target offsets with 0.5 spacing, centred on the origin. GetOrder cycles
    /// through it so that units sent to one point spread out instead of stacking.
    /// </summary>
    private Vector3[] moveFormation = new Vector3[16] { new Vector3(-0.75f, 0f, -0.75f), new Vector3(-0.25f, 0f, -0.75f), new Vector3(0.25f, 0f, -0.75f), new Vector3(0.75f, 0f, -0.75f),
													    new Vector3(-0.75f, 0f, -0.25f), new Vector3(-0.25f, 0f, -0.25f), new Vector3(0.25f, 0f, -0.25f), new Vector3(0.75f, 0f, -0.25f),
														new Vector3(-0.75f, 0f, 0.25f), new Vector3(-0.25f, 0f, 0.25f), new Vector3(0.25f, 0f, 0.25f), new Vector3(0.75f, 0f, 0.25f),
														new Vector3(-0.75f, 0f, 0.75f), new Vector3(-0.25f, 0f, 0.75f), new Vector3(0.25f, 0f, 0.75f), new Vector3(0.75f, 0f, 0.75f)
    };
	
	/// <summary>
	/// Guide effect prefabs, indexed by the GuidEffect constants below; MoveAll(Vector3) always
	/// plays index 1.
	/// </summary>
	public GameObject[] guideEffect;

	// guideEffect 의 번호 : 지점 이동 0, 목표 이동 1 (BattleModule_MoveUnit 와 같다)
	public static class GuidEffect
	{
		public const int MOVE_TEAM = 0;
		public const int MOVE_TEAM_TARGET = 1;
	}
    /// <summary>
    /// Seconds that a MoveAll(Vector3) order lasts before CancelMove ends it.
    /// </summary>
    public float guideDurationTime = 10.0f;
    /// <summary>
    /// The one guide effect instance currently shown; any method that plays a new one destroys the
    /// old one first.
    /// </summary>
    private GameObject guideEffectObject;
    /// <summary>
    /// When true, GetOrder sends units to targetTransform or targetPosition instead of letting them
    /// search; CancelMove resets it together with targetTransform and formationIndex.
    /// </summary>
    private bool isGuided = false;
    private Transform targetTransform;
    private Vector3 targetPosition;
    /// <summary>
    /// Running counter into moveFormation; only its value modulo 16 is used, and CancelMove resets
    /// it to 0.
    /// </summary>
    private int formationIndex = 0;
    private Transform invasionTransform;

	private List<int> unitidxarray = null;
	/// <summary>
	/// Created on first read, so callers never get null unless they assign null; the next read then
	/// creates a new empty list.
	/// </summary>
	public List<int> UnitIdxArray { get { if(this.unitidxarray == null) this.unitidxarray = new List<int>(); return unitidxarray; } set { this.unitidxarray = value; } }
    /// <summary>
    /// Not created here; Reset only clears it when something else has assigned it.
    /// </summary>
    public Dictionary<int, int> DicBattleDeckSlotSummonCnt;

	private List<DefenceBattle_Info> listtutorialunit = null;
	/// <summary>
	/// Created on first read, in the same way as UnitIdxArray.
	/// </summary>
	public List<DefenceBattle_Info> listTutorialUnit { get { if(this.listtutorialunit == null) this.listtutorialunit = new List<DefenceBattle_Info>(); return listtutorialunit; } set { this.listtutorialunit = value; } }

    /// <summary>
    /// World-space box copied from the map's SpawnArea collider in SetSpawnZone. Until that call it
    /// is a zero-size box at the origin, so Spawn then accepts a point only if it lies near the
    /// avatar.
    /// </summary>
    private Bounds spawnAreaBounds;
    public GameObject spawnAreaEffect;
    /// <summary>
    /// Circle mesh drawn around the offensive avatar. SetSpawnZone creates it, except in the
    /// defence scene, where it stays null.
    /// </summary>
    private AvatarSpawnCircle spawnAreaLine_AroundAvatar = null;

    public Bounds GetSpawnAreaBounds { get { return spawnAreaBounds; } }
    public AvatarSpawnCircle SpawnAreaAroundAvatar { get { return spawnAreaLine_AroundAvatar; } }
	public Transform AvatarTransform { get { return avatarTransform; } }

    public Transform InvasionTransform { get { return invasionTransform; } }

    /// <summary>
    /// Battle controller cached by Despawn on first use and cleared by Reset, so each battle
    /// fetches its own controller.
    /// </summary>
    private IBattleController bc;

    /// <summary>
    /// Last unit spawned by Recall, Record_NPCUnit or Defence_NPCUnit; for a group spawn only the
    /// final member remains here.
    /// </summary>
    public Transform spawnedUnitTransform;

	// Use this for initialization
	void Start()
    {
		// Cached because every spawn uses it as the pool parent, and StillAlive, SearchTarget and
		// StopAll iterate over its children.
		this.tr = this.transform;
	}

	/// <summary>
	/// Coroutine; the caller must yield it to the end before spawning, since every spawn method
	/// reads tableUnit and draws from the pool loaded here.
	/// </summary>
	public IEnumerator Load()
	{
        tableUnit = TableManager.Instance.Get<TableUnit>();

		yield return StartCoroutine(UnitPool.Instance.Load());
	}

	public void Unload()
	{
		UnitPool.Instance.Unload();
	}

    /// <summary>
    /// Reads the spawn layout from a freshly spawned map by finding child transforms by name.
    /// InvasionPosition, SpawnArea (which must carry a BoxCollider) and SpawnAreaEffect must all
    /// exist, or the lookups fail.
    /// </summary>
    public void SetSpawnZone(Transform spawnedMapTransform)
    {
        invasionTransform = GlobalFunction.RecursiveFindChildTransform(spawnedMapTransform, "InvasionPosition");
        Transform spawnAreaTrs = GlobalFunction.RecursiveFindChildTransform(spawnedMapTransform, "SpawnArea");

        BoxCollider spawnAreaBC = spawnAreaTrs.GetComponent<BoxCollider>();
        // Collider bounds are in world space, so later Contains checks use world positions
        // directly.
        spawnAreaBounds = spawnAreaBC.bounds;

        spawnAreaEffect = GlobalFunction.RecursiveFindChildTransform(spawnedMapTransform, "SpawnAreaEffect").gameObject;
        // Hidden until ShowSpawnArea turns it on.
        spawnAreaEffect.SetActive(false);
        // The defence scene gets no avatar circle, which is why later code null-checks
        // spawnAreaLine_AroundAvatar there.
        if(GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.BATTLE_DEFENCE)
        {
            // Destroying the previous circle before building a new one keeps repeated map loads
            // from leaving extra circles in the scene.
            if (spawnAreaLine_AroundAvatar != null)
            {
                Destroy(spawnAreaLine_AroundAvatar.gameObject);
            }

            spawnAreaLine_AroundAvatar = new GameObject("AvatarSpawnCircle").AddComponent<AvatarSpawnCircle>();
            // The circle radius is spawnRadius, so the drawn ring matches the distance limit that
            // Spawn enforces.
            spawnAreaLine_AroundAvatar.Create_CircleMesh(360f, 5, spawnRadius, false, AvatarSpawnCircle.Circle_Material.AvatarSpawn);
        }
	}

    /// <summary>
    /// Hides the spawn box effect and destroys the avatar circle. Nothing sets the field back to
    /// null here, so SetSpawnZone must run before the circle is needed again.
    /// </summary>
    public void ResetSpawnLine()
    {
        if(spawnAreaEffect != null)
        {
            spawnAreaEffect.SetActive(false);
        }

        if (spawnAreaLine_AroundAvatar != null)
        {
            Destroy(spawnAreaLine_AroundAvatar.gameObject);
        }
    }
    
	#region Recall(Record Play)
    /// <summary>
    /// Rebuilds one minion during replay, using the level, search types and lab attributes stored
    /// in the record header for the side that the layer names. Only offensive minions get lab
    /// attributes and collection data, and only one unit is spawned per call, after the loop.
    /// </summary>
    public void Record_SpawnMinion(string trsname, string useridx, int unitIndex, int layer, Vector3 spawnPosition, int decreasehp, bool showspawnEff = false)
    {
        TableUnit.Data data = tableUnit.GetData(unitIndex);
        int level = 0;
        string resourceName = string.Empty;
        List<UserDataManager.Users_Minion.LabAttribute> lstlabattr = null;
        Global.SearchType[] search = null;

        for(int i = 0; i < data.recall_cnt; i++)
        {
            // Layer ids are compared with LayerMask.NameToLayer results; any layer other than
            // Offensive or Defensive leaves level 0, search null and no prefab name.
            if(LayerMask.NameToLayer("Offensive") == layer)
            {
                level = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.GetMinionLv(unitIndex);
                search = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.GetMinionSearchType(unitIndex);
                resourceName = data.prefab;

                RecordHeader.UnitBuilding.MinionInfo minionInfo = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.GetMinion(unitIndex);
                if(minionInfo != null && minionInfo.expertdata != null)
                {
                    lstlabattr = new List<UserDataManager.Users_Minion.LabAttribute>();

                    for(int k = 0; k < minionInfo.expertdata.Count; k++)
                    {
                        UserDataManager.Users_Minion.LabAttribute labAttr = new UserDataManager.Users_Minion.LabAttribute();
                        // Each expert entry becomes a LabAttribute built from a three-element
                        // array in the order idx, value1, value2.
                        labAttr.SetData(new int[] { minionInfo.expertdata[k].idx, minionInfo.expertdata[k].value1, minionInfo.expertdata[k].value2 });
                        lstlabattr.Add(labAttr);
                    }
                }
            }
            else if(LayerMask.NameToLayer("Defensive") == layer)
            {
                level = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.GetMinionLv(unitIndex);
                search = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.GetMinionSearchType(unitIndex);
                resourceName = data.prefab;
            }
        }

        // Record_Recall only places the instance; attributes, AI and HUD are set up below.
        Transform spawnedMinion = Record_Recall(unitIndex, level, layer, decreasehp, resourceName, spawnPosition);

        if (spawnedMinion != null)
        {
            // Renaming to the recorded name lets later replay events refer to this instance by
            // name.
            spawnedMinion.name = trsname;
            UnitAttribute attr = spawnedMinion.GetComponent<UnitAttribute>();

            // Minions start at full HP here, because 0 is passed as the HP decrease instead of
            // decreasehp.
            attr.Init(unitIndex, level, 0, layer);

            if (layer == LayerMask.NameToLayer("Offensive"))
			{
                attr.Init_RecordCollection(CommanderManager.instance.recordManager.recordGroup.Header.Offensive.dicMinionCollectionData, false);
			}

            // 전문가 효과
            if(lstlabattr != null)
            {
                attr.Set_LabAttribue(lstlabattr);
            }

            // The recorded user id goes to the AI, so replay actions can be tied to the side that
            // issued them.
            CommanderManager.instance.Set_RecordBattleUnitAI(unitIndex, spawnedMinion, attr, data.ai_idx, search, layer, useridx);

			UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
			hud.SetHpUnit (spawnedMinion, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT, true);
        }
    }

    /// <summary>
    /// Rebuilds an avatar during replay. The prefab comes from the costume table, looked up
    /// directly by unitIndex, and the level and search list come from the record header. Unlike
    /// minions, the avatar starts with decreasehp applied.
    /// </summary>
    public void Record_SpawnAvatar(string trsname, string useridx, int unitIndex, int layer, Vector3 spawnPosition, int decreasehp, bool showspawnEff = false)
    {
        TableUnit.Data data = tableUnit.GetData(unitIndex);
        TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();
        
        int level = 0;
        string resourceName = string.Empty;
        Global.SearchType[] search = null;

        if(LayerMask.NameToLayer("Offensive") == layer)
        {
            level = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.level;
            search = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.searchList;

            TableUnitCostume.Data costume = costumeTable.GetData(unitIndex);
            resourceName = costume.prefab;
        }
        else if(LayerMask.NameToLayer("Defensive") == layer)
        {
            level = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar.level;
            search = CommanderManager.instance.recordManager.recordGroup.Header.Defensive.avatar.searchList;

            TableUnitCostume.Data costume = costumeTable.GetData(unitIndex);
            resourceName = costume.prefab;
        }

        Transform recallTransform = Record_Recall(unitIndex, level, layer, decreasehp, resourceName, spawnPosition);
        if (recallTransform != null)
        {
            recallTransform.name = trsname;
            UnitAttribute attr = recallTransform.GetComponent<UnitAttribute>();

            attr.Init(unitIndex, level, decreasehp, layer);
            // Set for both sides, whereas avatarTransform below is taken only for the offensive
            // avatar.
            avatarSpawned = true;

            if (layer == LayerMask.NameToLayer("Offensive"))
            {
                avatarTransform = recallTransform;
                // Parents the spawn circle to the avatar so that it follows the avatar; this
                // assumes SetSpawnZone has created the circle.
                spawnAreaLine_AroundAvatar.SetParent(recallTransform);
            
                SkinnedMeshRenderer renderer = recallTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
                // Material slot 1 is reset to white only when the model has a second material.
                if (renderer != null && renderer.materials.Length > 1)
                    renderer.materials[1].SetColor("_MainTex", Color.white);

					attr.Init_RecordCollection(CommanderManager.instance.recordManager.recordGroup.Header.Offensive.dicAvatarCollectionData, true);
                // Only the offensive avatar is given collection data, AI, an HP bar and passive
                // skills in this method.
                CommanderManager.instance.Set_RecordBattleUnitAI(unitIndex, recallTransform, attr, data.ai_idx, search, layer, useridx);

				UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
				if (hud != null) {
					hud.SetHpUnit (recallTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR, false);

                    // Passive skills are added only when a HUD exists.
                    CommanderManager.instance.Add_AllPassiveSkill(layer, useridx);
				}

            }
        }
    }

    /// <summary>
    /// Takes an instance from the pool under the layer's name and sets its position and rotation
    /// exactly, without the navigation-graph snap used by the live spawn paths.
    /// </summary>
    private Transform Record_Recall(int unitIndex, int unitLevel, int layer, int decreasehp, string prefabName, Vector3 spawnPosition)
    {
        Transform retTrans = null;

        if (layer == LayerMask.NameToLayer("Defensive"))
        {
            retTrans = UnitPool.Instance.RequestSpawn(prefabName, this.tr, "Defensive");
        }

        if (layer == LayerMask.NameToLayer("Offensive"))
        {
			retTrans = UnitPool.Instance.RequestSpawn(prefabName, this.tr, "Offensive");
        }

        retTrans.transform.position = spawnPosition;
        retTrans.transform.rotation = Quaternion.identity;

        return retTrans;
    }
	#endregion
	#region NPC(Invasion & Defence)
	/// <summary>
	/// Spawns recall_cnt copies of a unit, given as a table index with an explicit level, for the
	/// invasion and defence modes. Avatars use the default costume in the tutorial and the user's
	/// own costume otherwise.
	/// </summary>
	public void Record_NPCUnit(int unitIndex, int level, int layer, Vector3 spawnPosition, Global.SearchType[] searchList)
	{
		// Seeding Unity's random generator with the game token makes the insideUnitSphere
		// positions below repeat exactly for the same token; a token of 0 or less leaves the
		// generator unseeded.
		if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
			UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }

		TableUnit.Data data = tableUnit.GetData(unitIndex);
		TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();

		spawnedUnitTransform = null;
        int decHp = 0;
        int unitLevel = level;
        for(int i = 0; i < data.recall_cnt; i++)
		{
			string prefab = string.Empty;

			if(data.unit_type == Global.UNIT_TYPE.AVATAR)
			{
				if(GlobalFunction.IsTutorial)
				{
					TableUnitCostume.Data avatarStat = costumeTable.GetDataDefaultCostume(unitIndex);
					if(avatarStat == null)
					{
						JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", unitIndex);
						// A missing avatar row stops the whole call, including any later copies in
						// the group.
						return;
					}
					prefab = avatarStat.prefab;
				}
				else
				{
					UserDataManager.Users_Avatar avatar = JalroRio.GlobalBase<UserDataManager>.Instance.GetAvatar(unitIndex);
					if(avatar == null)
					{
						JalroRio.Debugger.LogError("Failed to find avatar data Unit_IDX : {0}", unitIndex);
						return;
					}

					TableUnitCostume.Data avarstats = costumeTable.GetData(avatar.Costume_Idx);
					if(avarstats == null)
					{
						JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", avatar.Costume_Idx);
						return;
					}
					prefab = avarstats.prefab;
				}
			}
			else
			{
				prefab = data.prefab;
			}

			if(layer == LayerMask.NameToLayer("Defensive"))
			{
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Defensive");
			} 

			if (layer == LayerMask.NameToLayer("Offensive"))
			{
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Offensive");
			}

			Vector3 nonFixedPosition = default(Vector3);
			if (layer == LayerMask.NameToLayer("Defensive"))
			{
                // Defensive units are scattered randomly within 15 units of the cell grid offset,
                // and spawnPosition is ignored. The y component is flattened next, so the scatter
                // acts on the ground plane.
                nonFixedPosition = CellManager.Instance.Offset + (UnityEngine.Random.insideUnitSphere * 15f);
			}
            else
			{
				// Offensive units are placed in formation around the requested point.
				nonFixedPosition = spawnPosition + spawnFormation[data.recall_cnt - 1, i];
			}
			nonFixedPosition.y = 0f;
			// Moves the point to the nearest valid position on the first pathfinding graph, so a
			// formation offset or random scatter cannot leave a unit off the walkable area.
			var nn = AstarPath.active.graphs[0].GetNearestForce (nonFixedPosition, NNConstraint.Default);
			nonFixedPosition = nn.clampedPosition;

			spawnedUnitTransform.transform.position = nonFixedPosition;
			spawnedUnitTransform.transform.rotation = Quaternion.identity;
			UnitAttribute attr = spawnedUnitTransform.GetComponent<UnitAttribute>();
			if (attr != null)
			{
				attr.Init(unitIndex, unitLevel, decHp, layer);
				if(data.unit_type == Global.UNIT_TYPE.AVATAR)
				{
					avatarSpawned = true;

					if (layer == LayerMask.NameToLayer("Offensive")) 
                    {
						avatarTransform = spawnedUnitTransform;
                        spawnAreaLine_AroundAvatar.SetParent(spawnedUnitTransform);
			
						SkinnedMeshRenderer renderer = spawnedUnitTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
						if (renderer != null && renderer.materials.Length > 1)
                        renderer.materials[1].SetColor("_MainTex", Color.white);
					}
				}
			}

			// The AI is registered even when the instance has no UnitAttribute, with attr passed
			// as null.
			CommanderManager.instance.Set_BattleUnitAI(unitIndex, spawnedUnitTransform, attr, data.ai_idx, layer, searchList);

			UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
			if (hud != null) {
				// Avatar and minion HP bars are chosen by the prefab name containing "avatar", not
				// by unit_type.
				if(prefab.Contains("avatar")) {
					hud.SetHpUnit (spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR);

                    // Passive skills are credited to the local user's id rather than a recorded
                    // one.
                    CommanderManager.instance.Add_AllPassiveSkill(layer, GlobalBase<UserDataManager>.Instance.User_IDX);

				}else {
					hud.SetHpUnit (spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT);
				}
			}
		}
	}

	/// <summary>
	/// Same flow as Record_NPCUnit, with two differences: outside the tutorial, the avatar prefab
	/// is read from the costume table directly by unitIndex instead of through the user's avatar
	/// data, and the avatar circle is optional.
	/// </summary>
	public void Defence_NPCUnit(int unitIndex, int level, int layer, Vector3 spawnPosition, Global.SearchType[] searchList = null)
	{
		if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
			// Same seeding as Record_NPCUnit, so defensive scatter positions repeat for the same
			// game token.
			UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }

		TableUnit.Data data = tableUnit.GetData(unitIndex);
		TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();

		spawnedUnitTransform = null;
		int decHp = 0;
		int unitLevel = level;
		for(int i = 0; i < data.recall_cnt; i++)
		{
			string prefab = string.Empty;

			if(data.unit_type == Global.UNIT_TYPE.AVATAR)
			{
                if (GlobalFunction.IsTutorial)
                {
                    TableUnitCostume.Data avatarStat = costumeTable.GetDataDefaultCostume(unitIndex);
                    if (avatarStat == null)
                    {
                        JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", unitIndex);
                        return;
                    }
                    prefab = avatarStat.prefab;
                }  
                else
                {
					TableUnitCostume.Data avarstats = costumeTable.GetData(unitIndex);
					if(avarstats == null)
					{
						JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", unitIndex);
						return;
					}
					prefab = avarstats.prefab;
                }  
			}
			else
			{
				prefab = data.prefab;
			}

			if(layer == LayerMask.NameToLayer("Defensive"))
			{
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Defensive");
			} 

			if (layer == LayerMask.NameToLayer("Offensive"))
			{
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Offensive");
			}

			Vector3 nonFixedPosition = default(Vector3);
			if (layer == LayerMask.NameToLayer("Defensive"))
			{
                nonFixedPosition = CellManager.Instance.Offset + (UnityEngine.Random.insideUnitSphere * 15f);
			}
            else
			{
				nonFixedPosition = spawnPosition + spawnFormation[data.recall_cnt - 1, i];
			}
			nonFixedPosition.y = 0f;
			var nn = AstarPath.active.graphs[0].GetNearestForce (nonFixedPosition, NNConstraint.Default);
			nonFixedPosition = nn.clampedPosition;

			spawnedUnitTransform.transform.position = nonFixedPosition;
			spawnedUnitTransform.transform.rotation = Quaternion.identity;
			UnitAttribute attr = spawnedUnitTransform.GetComponent<UnitAttribute>();
			if (attr != null)
			{
				attr.Init(unitIndex, unitLevel, decHp, layer);
				if(data.unit_type == Global.UNIT_TYPE.AVATAR)
				{
					avatarSpawned = true;

					if (layer == LayerMask.NameToLayer("Offensive")) 
                    {
						avatarTransform = spawnedUnitTransform;
                        
                        // 디펜스의 경우 아바타가 없기 때문에 예외처리
                        if(spawnAreaLine_AroundAvatar != null)
                        {
                            spawnAreaLine_AroundAvatar.SetParent(spawnedUnitTransform);
                        }

						SkinnedMeshRenderer renderer = spawnedUnitTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
						if (renderer != null && renderer.materials.Length > 1)
							renderer.materials[1].SetColor("_MainTex", Color.white);
					}
				}
			}

			CommanderManager.instance.Set_BattleUnitAI(unitIndex, spawnedUnitTransform, attr, data.ai_idx, layer, searchList);

			UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
			if (hud != null) {
				if(prefab.Contains("avatar")) {
					hud.SetHpUnit (spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR);

                    CommanderManager.instance.Add_AllPassiveSkill(layer, GlobalBase<UserDataManager>.Instance.User_IDX);

				}else {
					hud.SetHpUnit (spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT);
				}
			}
		}
	}


    /// <summary>
    /// Spawns one defence unit for replay from the pool's "Defence" group, with an explicit level
    /// and optional lab attribute values. Avatars and minions both use the table prefab here.
    /// </summary>
    public void Record_SpawnDefMinion(string objname, int unitIndex, int layer, Vector3 spawnPosition, int level, bool showSpawnEffect = true, int[] attrarray = null, string uidx = "")
    {
        TableUnit.Data data = tableUnit.GetData(unitIndex);

        if (data == null)
        {
            return;
        }

        int unitLevel = 0;
        string resourceName = string.Empty;

        // Both branches assign the same values, so the unit type does not affect the level or the
        // prefab.
        if (data.unit_type == Global.UNIT_TYPE.AVATAR)
        {
            unitLevel = level;
            resourceName = data.prefab;

        } else {
            unitLevel = level;
            resourceName = data.prefab;
        }

        // A null result from the pool means nothing is spawned and nothing else happens.
        Transform spawnedMinion = UnitPool.Instance.RequestSpawn(resourceName, this.tr, "Defence");

        if (spawnedMinion == null)
        {
            return;
        }

        spawnedMinion.name = objname;

        Vector3 nonFixedPosition = default(Vector3);

        nonFixedPosition.y = 0f;
        // The requested position is snapped as given, and its y is not zeroed beforehand.
        var nn = AstarPath.active.graphs[0].GetNearestForce (spawnPosition, NNConstraint.Default);
        nonFixedPosition = nn.clampedPosition;

        spawnedMinion.transform.position = nonFixedPosition;
        spawnedMinion.transform.rotation = Quaternion.identity;

        if(data.unit_type == Global.UNIT_TYPE.AVATAR)
        {
            // Avatars get their second material tinted red; this indexing requires the model child
            // and at least two materials.
            Material bodyMaterial = spawnedMinion.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>().materials[1];
            if (bodyMaterial != null)
                bodyMaterial.color = Color.red;
        }

        UnitAttribute attr = spawnedMinion.GetComponent<UnitAttribute>();
        if (attr != null)
        {
            attr.Init(unitIndex, unitLevel, 0, layer);
        }

        // The attrarray values are wrapped as a single LabAttribute, and the unit is given a list
        // holding only that one.
        if (attrarray != null)
        {
            List<UserDataManager.Users_Minion.LabAttribute> lstlabattr = new List<UserDataManager.Users_Minion.LabAttribute>();

            UserDataManager.Users_Minion.LabAttribute at = new UserDataManager.Users_Minion.LabAttribute();
            at.SetData(attrarray);

            lstlabattr.Add(at);

            attr.Set_LabAttribue(lstlabattr);
        }


        // No search list is passed, so search behaviour is left to whatever the record AI does
        // with null.
        CommanderManager.instance.Set_RecordBattleUnitAI(unitIndex, spawnedMinion, attr, data.ai_idx, null, layer, uidx);

        UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();

        if (hud != null)
        {
            if (resourceName.Contains("avatar"))
            {
                hud.SetHpUnit(spawnedMinion, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR, false);

            }
            else
            {
                hud.SetHpUnit(spawnedMinion, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT, true);
            }
        }
    }
	#endregion

    /// <summary>
    /// Town or lobby spawn; it has no layer or position checks and always goes through Homecoming.
    /// </summary>
    public void Spawn(int unitIndex, bool showSpawnEff = false)
    {
        Homecoming(unitIndex, showSpawnEff);
    }

    /// <summary>
    /// Validated spawn that also returns the unit it created. The point is accepted if it is inside
    /// the spawn box, or failing that within spawnRadius of a living offensive avatar. For example,
    /// a point at (3,0,4) from the avatar gives a squared distance of 25, which is not greater than
    /// 25, so it is allowed.
    /// </summary>
    public bool Spawn(int unitIndex, Vector3 spawnPosition, int layer, string uidx, Global.SearchType[] searchList, out Transform spawnedUnit)
    {
        // The point is flattened before the bounds test, so its height never decides whether a
        // spawn is valid.
        spawnPosition.y = 0f;
        // Set before validation so that the out parameter is null whenever false is returned.
        spawnedUnit = null;
        
        if (!spawnAreaBounds.Contains(spawnPosition))
        {
            if(avatarTransform != null)
            {
                if ((spawnPosition - avatarTransform.position).sqrMagnitude > spawnRadius * spawnRadius)
                {
                    return false;
                }
            }
            else
            {
                // With no avatar, only the spawn box counts.
                return false;
            }
        }

        // The method still returns true if Recall_Spawned fails and yields null, so callers should
        // check spawnedUnit.
        spawnedUnit = Recall_Spawned(unitIndex, spawnPosition, layer, uidx, searchList);

        return true;
    }


	/// <summary>
	/// Same placement check as the overload above, but the spawned unit is left in
	/// spawnedUnitTransform instead of being returned.
	/// </summary>
	public bool Spawn(int unitIndex, Vector3 spawnPosition, int layer, string uidx, Global.SearchType[] searchList)
	{
		spawnPosition.y = 0f;
		if (!spawnAreaBounds.Contains(spawnPosition))
		{
			if(avatarTransform != null)
			{
				if ((spawnPosition - avatarTransform.position).sqrMagnitude > spawnRadius * spawnRadius)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		Recall(unitIndex, spawnPosition, layer, uidx, searchList);

		return true;
	}
	
	/// <summary>
	/// Order matters here: the battle controller is told of the death, the HP bar is removed, and
	/// only then does the transform go back to the pool, so the controller and HUD never handle an
	/// instance that has already been recycled.
	/// </summary>
	public void Despawn(Transform spawned)
    {
        if(bc == null)
        {
            bc = GlobalBase<GameMain>.Instance.GetBattleController();
        }

        if (bc != null)
        {
            bc.DieUnit (spawned);
        }

		UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
        if (hud != null)
        {
            hud.DelHpUnit (spawned);
        }
        
        UnitPool.Instance.ReturnSpawned (spawned);
	}

    /// <summary>
    /// Clears per-battle state: pooled units, the avatar reference, the guide effect, the slot
    /// summon counts and the cached battle controller. The avatar circle and spawn bounds are kept.
    /// </summary>
    public void Reset()
    {
		UnitPool.Instance.Reset();
        avatarTransform = null;
        avatarSpawned = false;

        if (guideEffectObject != null)
        {
            GameObject.Destroy(guideEffectObject);
            guideEffectObject = null;
        }

        if(DicBattleDeckSlotSummonCnt != null)
        {
            DicBattleDeckSlotSummonCnt.Clear();
        }

        bc = null;
    }

	/// <summary>
	/// Gives a newly active unit its order by message, so units without the matching method are
	/// skipped. When guided, units follow the target transform if one is set; otherwise each call
	/// takes the next moveFormation slot. For example, the fifth call uses slot 4, which is
	/// (-0.75,0,-0.25) from the target position.
	/// </summary>
	public void GetOrder(Transform unitTransform)
	{
		if (isGuided) {
			if(targetTransform != null)
			{
				unitTransform.SendMessage("SetTarget", targetTransform, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				unitTransform.SendMessage("SetTargetPosition", targetPosition + moveFormation[formationIndex++ % moveFormation.Length], SendMessageOptions.DontRequireReceiver);
			}
		} else {
			unitTransform.SendMessage("SearchTarget", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// num indexes guideEffect. Replacing the effect also restarts its one-second removal timer, so
	/// a burst of calls keeps only the last effect, which disappears one second after the last
	/// call.
	/// </summary>
	public void ShowGuidEffect(Vector3 position, int num)
	{
		if(guideEffectObject != null)
		{
			DisableGuidEffect();
		}
        guideEffectObject = EffectManager.Instance.PlayEffect(guideEffect[num], position, Quaternion.identity, Vector3.one);
		CancelInvoke("DisableGuidEffect");
		Invoke ("DisableGuidEffect", 1.0f);
	}
	
	private void DisableGuidEffect()
	{
		if (guideEffectObject != null) {
			GameObject.Destroy (guideEffectObject);
			guideEffectObject = null;
		}
	}

	/// <summary>
	/// Sends every unit to the target through CommanderManager and removes any guide effect. No
	/// timeout is scheduled, unlike the position overload.
	/// </summary>
	public void MoveAll(Transform targetTransform)
	{
		Vector3 position = targetTransform.position;
        CommanderManager.instance.MoveAll (position, targetTransform);
		if (guideEffectObject != null)
		{
			GameObject.Destroy (guideEffectObject);
			guideEffectObject = null;
		}
	}

	/// <summary>
	/// Sends every unit to a point and restarts the guideDurationTime timeout, so a new order
	/// always gets the full duration. It then replaces the guide effect with the move marker at
	/// that point.
	/// </summary>
	public void MoveAll(Vector3 targetPosition)
	{
        CommanderManager.instance.MoveAll (targetPosition, null);
        CancelInvoke("CancelMove");
		Invoke("CancelMove", guideDurationTime);
		if(guideEffectObject != null)
		{
			GameObject.Destroy(guideEffectObject);
			guideEffectObject = null;
		}
		guideEffectObject = EffectManager.Instance.PlayEffect(guideEffect[1], targetPosition, Quaternion.identity, Vector3.one);
	}

	/// <summary>
	/// Reaches only direct children of the pool parent; any unit parented elsewhere does not get
	/// the message.
	/// </summary>
	public void SearchTarget()
	{
		for (int i = 0; i < tr.childCount; i++)
            tr.GetChild (i).SendMessage ("SearchTarget", SendMessageOptions.DontRequireReceiver);
	}

	public void StopAll()
	{
		for (int i = 0; i < tr.childCount; i++)
			tr.GetChild (i).SendMessage ("Stop", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Runs when a position move times out. It lets CommanderManager end the move, removes the
	/// marker, and returns GetOrder to free searching.
	/// </summary>
	private void CancelMove()
	{
        CommanderManager.instance.MoveAll_TimeOver ();
		if (guideEffectObject != null)
		{
			GameObject.Destroy (guideEffectObject);
			guideEffectObject = null;
		}
		isGuided = false;
		targetTransform = null;
		formationIndex = 0;
	}

    /// <summary>
    /// Live spawn of the user's own unit, or recall_cnt copies of it. Level and avatar HP loss come
    /// from UserDataManager, and the prefab comes from the costume table for avatars or the unit
    /// table for minions. The last copy is kept in spawnedUnitTransform.
    /// </summary>
    private void Recall(int unitIndex, Vector3 spawnPosition, int layer, string udix, Global.SearchType[] searchList)
    {
		// Seeding only affects the scatter of defensive units; offensive copies use the fixed
		// formation.
		if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
			UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }

		TableUnit.Data data = tableUnit.GetData(unitIndex);
        TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();
        
        spawnedUnitTransform = null;

        int decHp = 0;
        int unitLevel = 0;
        for(int i = 0; i < data.recall_cnt; i++)
        {
            string prefab = string.Empty;

            if(data.unit_type == Global.UNIT_TYPE.AVATAR)
            {
                UserDataManager.Users_Avatar avatar = JalroRio.GlobalBase<UserDataManager>.Instance.GetAvatar(unitIndex);
                if(avatar == null)
                {
                    JalroRio.Debugger.LogError("Failed to find avatar data Unit_IDX : {0}", unitIndex);
                    return;
                }
                // The avatar starts with its stored HP loss; minions keep decHp at 0.
                decHp = avatar.HP_Decrease;

                TableUnitCostume.Data avarstats = costumeTable.GetData(avatar.Costume_Idx);
                if(avarstats == null)
                {
                    JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", avatar.Costume_Idx);
                    return;
                }
                unitLevel = avatar.Unit_Level;
                prefab = avarstats.prefab;
            }
            else
            {
                UserDataManager.Users_Minion minion = JalroRio.GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
                if(minion == null)
                {
                    JalroRio.Debugger.LogError("Failed to find minion data Unit_IDX : {0}", unitIndex);
                    return;
                }
                unitLevel = minion.Unit_Level;
                prefab = data.prefab;
            }

            if(layer == LayerMask.NameToLayer("Defensive"))
            {
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Defensive");
            } 

            if (layer == LayerMask.NameToLayer("Offensive"))
            {
				spawnedUnitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Offensive");
            }
            
            // If the pool has nothing, the method returns at once, and copies already spawned in
            // this call keep their setup.
            if (spawnedUnitTransform == null)
                return;
            
            Vector3 nonFixedPosition = default(Vector3);
            if (layer == LayerMask.NameToLayer("Defensive"))
            {
                nonFixedPosition = CellManager.Instance.Offset + (UnityEngine.Random.insideUnitSphere * 15f);
            }
            else
            {
                nonFixedPosition = spawnPosition + spawnFormation[data.recall_cnt - 1, i];
            }
            nonFixedPosition.y = 0f;
            var nn = AstarPath.active.graphs[0].GetNearestForce (nonFixedPosition, NNConstraint.Default);
            nonFixedPosition = nn.clampedPosition;
            
            spawnedUnitTransform.transform.position = nonFixedPosition;
            spawnedUnitTransform.transform.rotation = Quaternion.identity;
            UnitAttribute attr = spawnedUnitTransform.GetComponent<UnitAttribute>();
            if (attr != null)
            {
                attr.Init(unitIndex, unitLevel, decHp, layer);

                // Lab attributes are looked up by unitIndex in the user's minion data and applied
                // only when both the record and its list exist.
                UserDataManager.Users_Minion minion = JalroRio.GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
                if(minion != null && minion.LstLabAttribute != null)
                {
                    attr.Set_LabAttribue(minion.LstLabAttribute);
                }

                if(data.unit_type == Global.UNIT_TYPE.AVATAR)
                {
                    // The true or false argument tells collection initialisation whether the unit
                    // is an avatar.
                    attr.Init_Collection(true);

                    avatarSpawned = true;

		            if (layer == LayerMask.NameToLayer("Offensive")) 
		            {
                        avatarTransform = spawnedUnitTransform;
                        spawnAreaLine_AroundAvatar.SetParent(spawnedUnitTransform);
			
			            SkinnedMeshRenderer renderer = spawnedUnitTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
			            if (renderer != null && renderer.materials.Length > 1)
                        renderer.materials[1].SetColor("_MainTex", Color.white);
		            }
                }
                else
                {
                    attr.Init_Collection(false);
                }
            }

            CommanderManager.instance.Set_BattleUnitAI(unitIndex, spawnedUnitTransform, attr, data.ai_idx, layer, searchList);

			UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
            if (hud != null)
            {
                if(prefab.Contains("avatar"))
                {
                    hud.SetHpUnit(spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR,false);

                    // Passive skills use the id passed by the caller.
                    CommanderManager.instance.Add_AllPassiveSkill(layer, udix);
                }
                else
                {
                    hud.SetHpUnit(spawnedUnitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT, true);
                }
            }
        }
    }
    
    /// <summary>
    /// Same setup as Recall, but it returns the last unit spawned instead of storing it in
    /// spawnedUnitTransform. It returns null on any missing data or an empty pool, even if earlier
    /// copies in the group were already spawned.
    /// </summary>
    private Transform Recall_Spawned(int unitIndex, Vector3 spawnPosition, int layer, string udix, Global.SearchType[] searchList)
    {
		if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token > 0)
        {
			UnityEngine.Random.InitState(JalroRio.GlobalBase<UserDataManager>.Instance.users.Game_Token);
        }

		TableUnit.Data data = tableUnit.GetData(unitIndex);
        TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();

        Transform unitTransform = null;

        int decHp = 0;
        int unitLevel = 0;
        for (int i = 0; i < data.recall_cnt; i++)
        {
            string prefab = string.Empty;

            if (data.unit_type == Global.UNIT_TYPE.AVATAR)
            {
                UserDataManager.Users_Avatar avatar = JalroRio.GlobalBase<UserDataManager>.Instance.GetAvatar(unitIndex);
                if (avatar == null)
                {
                    JalroRio.Debugger.LogError("Failed to find avatar data Unit_IDX : {0}", unitIndex);
                    return null;
                }
                decHp = avatar.HP_Decrease;

                TableUnitCostume.Data avarstats = costumeTable.GetData(avatar.Costume_Idx);
                if (avarstats == null)
                {
                    JalroRio.Debugger.LogError("Failed to find avatar data Unit_Costume_IDX : {0}", avatar.Costume_Idx);
                    return null;
                }
                unitLevel = avatar.Unit_Level;
                prefab = avarstats.prefab;
            }
            else
            {
                UserDataManager.Users_Minion minion = JalroRio.GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
                if (minion == null)
                {
                    JalroRio.Debugger.LogError("Failed to find minion data Unit_IDX : {0}", unitIndex);
                    return null;
                }
                unitLevel = minion.Unit_Level;
                prefab = data.prefab;
            }

            if (layer == LayerMask.NameToLayer("Defensive"))
            {
				unitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Defensive");
            }

            if (layer == LayerMask.NameToLayer("Offensive"))
            {
				unitTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr, "Offensive");
            }

            if (unitTransform == null)
                return null;

            Vector3 nonFixedPosition = default(Vector3);
            if (layer == LayerMask.NameToLayer("Defensive"))
            {
                nonFixedPosition = CellManager.Instance.Offset + (UnityEngine.Random.insideUnitSphere * 15f);
            }
            else
            {
                nonFixedPosition = spawnPosition + spawnFormation[data.recall_cnt - 1, i];
            }
            nonFixedPosition.y = 0f;
            var nn = AstarPath.active.graphs[0].GetNearestForce(nonFixedPosition, NNConstraint.Default);
            nonFixedPosition = nn.clampedPosition;

            unitTransform.transform.position = nonFixedPosition;
            unitTransform.transform.rotation = Quaternion.identity;
            UnitAttribute attr = unitTransform.GetComponent<UnitAttribute>();
            if (attr != null)
            {
                attr.Init(unitIndex, unitLevel, decHp, layer);

                UserDataManager.Users_Minion minion = JalroRio.GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
                if (minion != null && minion.LstLabAttribute != null)
                {
                    attr.Set_LabAttribue(minion.LstLabAttribute);
                }

                if (data.unit_type == Global.UNIT_TYPE.AVATAR)
                {
                    attr.Init_Collection(true);

                    avatarSpawned = true;

                    if (layer == LayerMask.NameToLayer("Offensive"))
                    {
                        avatarTransform = unitTransform;
                        spawnAreaLine_AroundAvatar.SetParent(unitTransform);

                        SkinnedMeshRenderer renderer = unitTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
                        if (renderer != null && renderer.materials.Length > 1)
                            renderer.materials[1].SetColor("_MainTex", Color.white);
                    }
                }
                else
                {
                    attr.Init_Collection(false);
                }
            }

            CommanderManager.instance.Set_BattleUnitAI(unitIndex, unitTransform, attr, data.ai_idx, layer, searchList);

            UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
            if (hud != null)
            {
                if (prefab.Contains("avatar"))
                {
                    hud.SetHpUnit(unitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR, false);

                    CommanderManager.instance.Add_AllPassiveSkill(layer, udix);
                }
                else
                {
                    hud.SetHpUnit(unitTransform, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT, true);
                }
            }
        }
        // With recall_cnt of 0 the loop does not run, and null is returned.
        return unitTransform;
    }

    /// <summary>
    /// Spawns town units that wander around the cell grid. When viewing another user, it uses that
    /// friend's costume and level for the avatar and level 1 for minions; otherwise it uses the
    /// local user's data, and minions fall back to level 1 if no record is found.
    /// </summary>
    private void Homecoming(int unitIndex, bool showSpawnEff)
    {
        TableUnit.Data data = tableUnit.GetData(unitIndex);
        TableUnitCostume costumeTable = TableManager.Instance.Get<TableUnitCostume>();
        
        for(int i = 0; i < data.recall_cnt; i++)
        {
            int unitLevel = 0;
            string prefab = string.Empty;
            
            if(data.unit_type == Global.UNIT_TYPE.AVATAR)
            {
                int costumeIDX = 0;
				if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.OTHER_USER) {
					costumeIDX = GlobalBase<SocialManager>.Instance.TargetFriendInfo.Costume_IDX;
					unitLevel = GlobalBase<SocialManager>.Instance.TargetFriendInfo.Unit_Level;
                } else {
					UserDataManager.Users_Avatar avatar = GlobalBase<UserDataManager>.Instance.GetAvatar(unitIndex);
					costumeIDX = avatar.Costume_Idx;
					unitLevel = avatar.Unit_Level;
				}

                TableUnitCostume.Data avarstats = costumeTable.GetData(costumeIDX);

                prefab = avarstats.prefab;
            }
            else
            {
			    if(GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.OTHER_USER) {
					unitLevel = 1;
				} else {
					UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);
					if(minion == null)
						unitLevel = 1;
					else
						unitLevel = minion.Unit_Level;
				}

                prefab = data.prefab;
            }

            Transform spawnedTransform = null;
            // The pool is asked without a layer name; the layer is applied afterwards by
            // RecursiveSetLayer.
            spawnedTransform = UnitPool.Instance.RequestSpawn(prefab, this.tr);

            // Position is always a random point within 15 units of the cell offset, snapped to the
            // graph. The generator is not seeded here, so positions differ between visits.
            Vector3 nonFixedPosition = CellManager.Instance.Offset + (UnityEngine.Random.insideUnitSphere * 15f);
            var nn = AstarPath.active.graphs[0].GetNearestForce (nonFixedPosition, NNConstraint.Default);
            nonFixedPosition = nn.clampedPosition;
            if (spawnedTransform != null)
            {
                spawnedTransform.transform.position = nonFixedPosition;
                spawnedTransform.transform.rotation = Quaternion.identity;

                SkinnedMeshRenderer renderer = spawnedTransform.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>();
                if (renderer != null && renderer.materials.Length > 1)
                    renderer.materials[1].color = Color.white;
				
				// Every town unit, including one belonging to another user, is put on the
				// Offensive layer, down through all of its children.
				GlobalFunction.RecursiveSetLayer(spawnedTransform, LayerMask.NameToLayer("Offensive"));

                CommanderManager.instance.Set_TownUnitAI(unitIndex, unitLevel, spawnedTransform);

                // With the spawn effect, the unit plays its spawn state and the camera follows it.
                // In the lobby, an avatar also has its click handler run at once; without the
                // effect, the unit starts roaming.
                if(showSpawnEff)
                {
                    spawnedTransform.SendMessage("OnSpawnState", true, SendMessageOptions.DontRequireReceiver);
				CameraFollow.instance.SetTarget(spawnedTransform.gameObject, false, 3.0f);

                    AvatarAI avatarAI = spawnedTransform.GetComponent<AvatarAI>();
                    if(avatarAI != null && GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.LOBBY)
                    {
                        Sample_Unit unit = spawnedTransform.GetComponent<Sample_Unit>();
                        unit.onClicked_AvatarTown();
                    }
                } 
                else
                {
                    spawnedTransform.SendMessage("Roaming", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

	/// <summary>
	/// Spawns one defensive unit from the "Defence" pool group, with the level given by the caller.
	/// The AI type, the defence note registration and spawn recording all depend on the current
	/// scene and battle mode.
	/// </summary>
	public void Recall_DefenceAvatar(int unitIndex, int layer, Vector3 spawnPosition, int level, Global.SearchType[] searchList = null, bool showSpawnEffect = true, int[] attrarray = null, string uidx = "")
	{
		TableUnit.Data data = tableUnit.GetData(unitIndex);

		if (data == null)
		{
			return;
		}

		int unitLevel = 0;
		string resourceName = string.Empty;

		if (data.unit_type == Global.UNIT_TYPE.AVATAR)
		{
			unitLevel = level;
			resourceName = data.prefab;

		} else {
			unitLevel = level;
			resourceName = data.prefab;
		}

		Transform spawnedDef = UnitPool.Instance.RequestSpawn(resourceName, this.tr, "Defence");

		if (spawnedDef == null)
		{
			return;
		}
		
		Vector3 nonFixedPosition = default(Vector3);
		
		nonFixedPosition.y = 0f;
		var nn = AstarPath.active.graphs[0].GetNearestForce (spawnPosition, NNConstraint.Default);
		nonFixedPosition = nn.clampedPosition;
		
		spawnedDef.transform.position = nonFixedPosition;
		spawnedDef.transform.rotation = Quaternion.identity;

        if(data.unit_type == Global.UNIT_TYPE.AVATAR)
        {
            Material bodyMaterial = spawnedDef.FindChild("shape/model").GetComponent<SkinnedMeshRenderer>().materials[1];
            if (bodyMaterial != null)
                bodyMaterial.color = Color.red;
        }

		UnitAttribute attr = spawnedDef.GetComponent<UnitAttribute>();

        // Initialisation happens only in the five battle or replay scenes listed; in any other
        // scene the attribute keeps whatever state the pool left it in.
        if (attr != null)
        {
            if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE)
            {
                attr.Init(unitIndex, unitLevel, 0, layer);
            }
            else if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
            {
                attr.Init(unitIndex, unitLevel, 0, layer);
            }
            else if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_CLAN)
            {
                attr.Init(unitIndex, unitLevel, 0, layer);
            }
            else if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DAILY)
            {
                attr.Init(unitIndex, unitLevel, 0, layer);
            }
            else if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
            {
                attr.Init(unitIndex, unitLevel, 0, layer);
            }
        }

        if (attrarray != null)
        {
            List<UserDataManager.Users_Minion.LabAttribute> lstlabattr = new List<UserDataManager.Users_Minion.LabAttribute>();

            UserDataManager.Users_Minion.LabAttribute at = new UserDataManager.Users_Minion.LabAttribute();
            at.SetData(attrarray);

            lstlabattr.Add(at);

            attr.Set_LabAttribue(lstlabattr);
        }
		
        // During replay the unit gets the record AI, tagged with the target user id; elsewhere it
        // gets the live AI with the spawn-effect flag.
        if(GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
            CommanderManager.instance.Set_RecordBattleUnitAI(unitIndex, spawnedDef, attr, data.ai_idx, searchList, layer, GlobalBase<UserDataManager>.Instance.target.Target_IDX);
        else
		    CommanderManager.instance.Set_BattleUnitAI(unitIndex, spawnedDef, attr, data.ai_idx, layer, searchList, showSpawnEffect);

		UIHUD hud = SingletonBase<UIManager>.Instance.Get<UIHUD>();
		if (hud != null) {
			if(resourceName.Contains("avatar")) {
				hud.SetHpUnit (spawnedDef, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.AVATAR, false);

			}else {
				hud.SetHpUnit (spawnedDef, (int)attr.HP.NowValue, (int)attr.HP_MAX.NowValue, UIHUDHp.HPTYPE.UNIT, true);
			}
		}

		// In the defence mode, the unit is also handed to the defence note module.
		if( GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE )
		{
			BattleModule_DefenceNote module = UIBattleDefence_Manager.instance.dicMoudle[ BattleModule_Type.DEFENCE_NOTE ] as BattleModule_DefenceNote;
			if( module != null )
			{
				module.SpawnUnit( spawnedDef );
			}
		}

	    // Spawns are recorded only in live PVP or revenge battles, never during replay, so
	    // replaying a record does not add to it.
	    if(GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.RECORD_PLAY)
	    {
		    if( GlobalBase<BattleManager>.Instance.battleMode == UIResult_Manager.BattleMode.PVP || GlobalBase<BattleManager>.Instance.battleMode == UIResult_Manager.BattleMode.REVENGE )
		    {
			    BattleModule_Timer timer = UIBattlePVEP_Manager.instance.dicMoudle[ BattleModule_Type.TIMER ] as BattleModule_Timer;
                string name = spawnedDef.name;
			    {
				    RecordBody.TYPES type;
				    if( data.unit_type == Global.UNIT_TYPE.AVATAR )
				    {
					    type = RecordBody.TYPES.DEFAVATARSPAWN;
				    }
				    else
				    {
					    type = RecordBody.TYPES.DEFMINIONSAPWN;
				    }

				    // The entry stores the battle timer's flow time and the snapped position. Its
				    // casts narrow the values without checking, so a level of 300 is stored as 44
				    // and indexes above 65535 wrap in the same way.
				    CommanderManager.instance.recordManager.Add_Spawn( new UNITSPAWN( timer.GetFlowTime, (ushort)unitIndex, (byte)unitLevel, (sbyte)-1, nonFixedPosition.x, nonFixedPosition.y, nonFixedPosition.z, (byte)layer, GlobalBase<UserDataManager>.Instance.target.Target_IDX, name, type));
			    }
	        }
	    }
    }

    /// <summary>
    /// Reports whether any direct child of the pool parent has HP above zero after truncation to
    /// int, so a unit with 0.5 HP counts as dead. It returns false when there are no children.
    /// </summary>
    public bool StillAlive()
    {
        for (int i = 0; i < tr.childCount; i++)
        {
            UnitAttribute attr = tr.GetChild(i).GetComponent<UnitAttribute>();
            if(attr != null && (int)attr.HP.NowValue > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Puts the current battle scene's UI back into the playing state after a skill is cancelled;
    /// scenes not listed are left unchanged.
    /// </summary>
    public void OnAvatarSkillCancel()
    {
        switch (GlobalBase<GameMain>.Instance.CurrentScene)
        {
            case GameMain.SCENE.TUTORIAL_BATTLE:
            case GameMain.SCENE.BATTLE:
            case GameMain.SCENE.BATTLE_REVENGE:
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.PLAYING;
                break;
            case GameMain.SCENE.BATTLE_CLAN:
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.PLAYING;    
                break;
            case GameMain.SCENE.BATTLE_DAILY:
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.PLAYING;    
                break;
            case GameMain.SCENE.BATTLE_DEFENCE:
                UIBattleDefence_Manager.instance.PlayingState = PlayingStateList.PLAYING;   
                break;
        }
    }

	/// <summary>
	/// Resumes the playing state in the same way as OnAvatarSkillCancel, then fires the skill if
	/// the offensive avatar is alive. A drag position, when given, is set before the trigger so the
	/// skill uses it. Returns false when there is no avatar or it has no HP left.
	/// </summary>
	public bool OnAvatarSkill(int skillNum, Vector3? position = null)
	{
        switch (GlobalBase<GameMain>.Instance.CurrentScene)
        {
            case GameMain.SCENE.TUTORIAL_BATTLE:
            case GameMain.SCENE.BATTLE:
            case GameMain.SCENE.BATTLE_REVENGE:
                UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.PLAYING;
                break;
            case GameMain.SCENE.BATTLE_CLAN:
                UIBattleClan_Manager.instance.PlayingState = PlayingStateList.PLAYING;
                break;
            case GameMain.SCENE.BATTLE_DAILY:
                UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.PLAYING;
                break;
            case GameMain.SCENE.BATTLE_DEFENCE:
                UIBattleDefence_Manager.instance.PlayingState = PlayingStateList.PLAYING;
                break;
        }

        if (avatarTransform != null)
        {
            UnitAttribute attr = avatarTransform.GetComponent<UnitAttribute>();
			if(attr != null && (int)attr.HP.NowValue > 0)
			{
                if (position != null)
                    avatarTransform.GetComponent<Sample_Unit>().Set_DragSkillPoint(position.Value);

                avatarTransform.GetComponent<Sample_Unit>().SetSkillTrigger(skillNum);

                return true;
			}
		}

        return false;
	}


	/// <summary>
	/// Asks the avatar's skill component, and returns false when there is no avatar, it is dead, or
	/// it has no skill component.
	/// </summary>
	public bool IsAvailableAvatarSkill(int skillNum)
	{
		if (avatarTransform != null)
		{
            UnitAttribute attr = avatarTransform.GetComponent<UnitAttribute>();
            if(attr != null && (int)attr.HP.NowValue > 0)
			{
                UnitSkill skillComponent = avatarTransform.GetComponent<UnitSkill>();
                if(skillComponent != null)
                {
                    return skillComponent.IsAvailable(skillNum);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns 0 in the same no-avatar, dead-avatar or no-component cases as
    /// IsAvailableAvatarSkill.
    /// </summary>
    public float getSkillCoolTime(int skillNum)
    {
		if (avatarTransform != null)
		{
            UnitAttribute attr = avatarTransform.GetComponent<UnitAttribute>();
            if(attr != null && (int)attr.HP.NowValue > 0)
			{
                UnitSkill skillComponent = avatarTransform.GetComponent<UnitSkill>();
                if(skillComponent != null)
                {
                    return skillComponent.getCoolTime(skillNum);
                }
            }
        }

		return 0.0f;
	}

	/// <summary>
	/// Maximum cooldown for the skill, with 0 as the fallback in the same cases.
	/// </summary>
	public float getSkillCoolTimeMax(int skillNum)
	{
		if (avatarTransform != null)
		{
            UnitAttribute attr = avatarTransform.GetComponent<UnitAttribute>();
            if(attr != null && (int)attr.HP.NowValue > 0)
			{
                UnitSkill skillComponent = avatarTransform.GetComponent<UnitSkill>();
                if(skillComponent != null)
                {
                    return skillComponent.getCoolTimeMax(skillNum);
                }
            }
        }

		return 0.0f;
	}

	/// <summary>
	/// Skill cost as a byte, with 0 as the fallback in the same cases.
	/// </summary>
	public byte getSkillCost(int skillNum)
	{
		if (avatarTransform != null)
		{
            UnitAttribute attr = avatarTransform.GetComponent<UnitAttribute>();
            if(attr != null && (int)attr.HP.NowValue > 0)
			{
                UnitSkill skillComponent = avatarTransform.GetComponent<UnitSkill>();
                if(skillComponent != null)
                {
                    return skillComponent.getCost(skillNum);
                }
            }
        }

		return 0;
	}

    /// <summary>
    /// Only the offensive avatar clears the stored reference and hides the circle; a null transform
    /// or a defensive avatar changes nothing. Once cleared, Spawn accepts only points inside the
    /// spawn box.
    /// </summary>
    public void OnAvatarDie(Transform aTrs = null)
    {
        if (aTrs == null)
            return;

        if (aTrs.gameObject.layer == LayerMask.NameToLayer("Offensive"))
        {
            this.avatarTransform = null;

		    if (spawnAreaLine_AroundAvatar != null) {
			    spawnAreaLine_AroundAvatar.gameObject.SetActive (false);
		    }
        }
    }

    /// <summary>
    /// The box effect follows enable directly, but the avatar circle is shown only while an
    /// offensive avatar exists, so it cannot appear for a dead or missing avatar.
    /// </summary>
    public void ShowSpawnArea(bool enable)
    {
        if(spawnAreaEffect != null)
        {
            spawnAreaEffect.SetActive(enable);
        }

        if (spawnAreaLine_AroundAvatar != null)
        {
            if (avatarTransform == null)
            {
                spawnAreaLine_AroundAvatar.gameObject.SetActive(false);
            } else
            {
                spawnAreaLine_AroundAvatar.gameObject.SetActive(enable);
            }
        }
    }

    /// <summary>
    /// Same reference as the AvatarTransform property; it is null until an offensive avatar spawns
    /// and after it dies or Reset runs.
    /// </summary>
    public Transform getAvatarObject()
    {
        return avatarTransform;
    }
}
