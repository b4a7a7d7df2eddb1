/*
 * Runs a Unity map editor as a singleton. A start-up coroutine loads the tables and managers and
 * spawns the map prefab. Each frame, mouse input paints cell types onto the terrain grid, and
 * Alt+Z undoes cell edits. Buildings are placed, levelled, scaled and deleted through
 * ObjectManager, and the cell regions are re-marked in CellManager after each change. GetJson
 * writes the whole map to JSON and SetJson rebuilds it from JSON. The same JSON strings serve as
 * undo snapshots. AI zones are kept as a cell position and size, drawn as Vectrosity outlines, and
 * stored in JSON as four world corner points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JalroRio;
using Vectrosity;
using Google2u;
using Global;

/// <summary>
/// 맵에디터를 구현한다.
/// </summary>
public class MapEditorMain : SingletonBase<MapEditorMain> {
    /// 맵 에디터 상태
    public enum MapEditMode {
        /// <summary>
        /// ChangeEditMode cycles through these values with (mode + 1) % Size, so the order is
        /// Building, Cell, AIZone and back again, and Size must stay last.
        /// </summary>
        BuildingEditMode,   // 건물 배치
        CellEditMode,       // 셀 배치
        AIZoneMode,         // AI존
        Size
    };

    public bool townHallMode = false;       // 마을회관 배치모드

    public int size_x;                      // 맵 x 크기
    public int size_z;                      // 맵 z 크기
    public float length;                    // x,z 셀 크기
    private LitJson.JsonData jsonPlace;     // json 원본
    /// <summary>
    /// Copied from the "cell_none" array in SetJson and set to null by ResetCell. ClearBuilding and
    /// ClearObstacle pass it to CellManager.ResetCellData to restore the loaded terrain after
    /// objects are removed.
    /// </summary>
    private int[] cellNoneDatas;            // 타겟을 제외한 셀 데이터 또깡스뤼
    public Vector3 offset;                  // 배경 오프셋

    /// <summary>
    /// ResetCell and ReloadPathNode pass this to PathNodeManager.Generate. SetJson reads it back
    /// from PathNodeManager, and GetJson writes it out.
    /// </summary>
    public int entry_zone_depth;            // 진입구간

    /// <summary>
    /// Each entry holds a zone's lowest cell as position and its width and depth in cells as size.
    /// SetJson creates the list if needed and refills it. A null or empty list is written as an
    /// empty ai_zone array.
    /// </summary>
    public List<AIZoneData> aiZoneDataList; // 어택 구역 리스트

    [HideInInspector]
    public Dictionary<Transform, UserDataManager.Target_Barrack> barrackDatas = new Dictionary<Transform, UserDataManager.Target_Barrack>();

    [HideInInspector]
    public TableMap tableMap;
    private int map_idx;
    /// <summary>
    /// The setter acts only when the index changes. It resets MapManager and spawns the prefab
    /// listed for the new index in tableMap, so tableMap must be loaded before the first
    /// assignment. map_idx starts at 0, so setting it to 1 in LoadResourceGame triggers the first
    /// spawn.
    /// </summary>
    public int mapIdx {
        get {
            return map_idx;
        }

        set {
            if (map_idx != value) {
                map_idx = value;
                TableMap.Data data = tableMap.GetData(map_idx);
                MapManager.Instance.Reset();
                Transform tr = MapManager.Instance.Spawn(data.prefab);
            }
        }
    }

    [HideInInspector]
    public int targetAvatarIdx;    // 타겟 아바타 인덱스
    [HideInInspector]
    public int targetAvatarLevel;  // 타겟 아바타 레벨
    [HideInInspector]
    public Transform selectedBuilding;  // 선택 건물

    private int editCellType = -1;      // 건축용 셀 타입
    private string[] _mapBlock;         // Map블럭
    /// <summary>
    /// Created lazily with five slots. SetJson and GetJson use slots 1 to 4, matching the keys
    /// cell_block1 to cell_block4, and SetJson leaves slot 0 unset.
    /// </summary>
    public string[] mapBlocks {
        get {
            if (_mapBlock == null) {
                _mapBlock = new string[5];
            }
            return _mapBlock;
        }
    }

    public MapEditMode editMode = MapEditMode.CellEditMode; // 맵에디터 모드

    private CameraMove cameraMove;                  // 카메라 컨트롤

    private TouchProcessor.MODE touchMode;          // 터치 모드
    private MapEditorUI mapEditorUI;                // 맵에디터 UI 조작

    private bool addBuilding;                       // 건물 추가 플래그

    /// <summary>
    /// Holds earlier GetJson snapshots, oldest first, at most 10 of them. The latest state is kept
    /// separately in currentJson and is not in this list.
    /// </summary>
    private List<string> actionHistory = new List<string>();    // 셀 조작 히스토리

    public float objectAlpha = 1.0f;                    // 오브젝트 알파

    /// <summary>
    /// Cell totals indexed by cell value % 10, filled by UpdateGridCount. GetJson reads slots 4 to
    /// 7 to decide which cell_block entries to write, so the counts must be current before saving.
    /// </summary>
    public int[] cellCount;                         // 지형 카운트
    public bool showGround = true;                  // 바닥 보여주기

    /// <summary>
    /// Set when a drag painted at least one cell, so that releasing the button records a single
    /// history entry for the whole stroke.
    /// </summary>
    private bool cellEdit;                          // 셀변경 상태
    ////////////////////////////////// 구조 변경 후 /////////////////////////////////////

    void Awake() {
        
    }

    /// <summary>
    /// The CameraMove and MapEditorUI references must be found first, because LoadResourceGame
    /// calls mapEditorUI.SetData at its end and InitMode uses cameraMove.
    /// </summary>
    IEnumerator Start() {
        cameraMove = FindObjectOfType<CameraMove>();
        mapEditorUI = FindObjectOfType<MapEditorUI>();

        StartCoroutine(LoadResourceGame());

        CellManager cellManager = CellManager.Instance;
        cellCount = new int[CellManager.Instance.cellMaterials.Length];

        yield return null;
    }

    /// <summary>
    /// Each load waits for the one before it. Strings and game tables come first, then the
    /// managers. tableMap is fetched before mapIdx is set because the mapIdx setter reads it.
    /// </summary>
    IEnumerator LoadResourceGame() {
        yield return StartCoroutine(TableManager.Instance.LoadString());
        yield return StartCoroutine(TableManager.Instance.LoadGame());

        yield return StartCoroutine(MapManager.Instance.Load());
        yield return StartCoroutine(UIManager.Instance.LoadGame());
        yield return StartCoroutine(ObjectManager.Instance.Load());
        yield return StartCoroutine(UnitManager.Instance.Load());
        
        tableMap = TableManager.Instance.Get<TableMap>();
        ///
        mapIdx = 1;
        mapEditorUI.SetData();

        yield return null;
    }

    void Update() {
        // editCellType is -1 when no brush is chosen, so painting happens only after
        // ChangeCellEditType. Once pressed, touchMode stays PRESS, so every frame of a drag
        // raycasts and paints until the button is released.
        if (editMode == MapEditMode.CellEditMode && editCellType > -1) {
            if (Input.GetMouseButtonDown(0) || touchMode == TouchProcessor.MODE.PRESS) {
                touchMode = TouchProcessor.MODE.PRESS;

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                // The layer mask limits the ray to colliders on the Terrain layer, so buildings in
                // front of the ground do not block painting.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Terrain"))) {
                    int[] poz = CellManager.Instance.GetCellPosXZ(hit.point);
                    CellManager.Instance.SetRegionForMapEdit(poz[0], poz[1], editCellType);
                    UpdateGridCount();

                    cellEdit = true;
                }
            }

            // Releasing the button ends the stroke. AddHistory runs only if something was painted,
            // so a plain click on empty space leaves the history unchanged.
            if (Input.GetMouseButtonUp(0)) {
                touchMode = TouchProcessor.MODE.NONE;

                if (cellEdit == true) {
                    cellEdit = false;
                    AddHistory();
                }
            }
        }
        else if (editMode == MapEditMode.AIZoneMode) {
            // Ai zone 입력
            if (Input.GetMouseButtonDown(0) && touchMode != TouchProcessor.MODE.PRESS) {
                touchMode = TouchProcessor.MODE.PRESS;

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                // 바닥 콜라이더 충도왐
                if (Physics.Raycast(ray, out hit) &&
                    hit.collider.gameObject.layer == LayerMask.NameToLayer("Terrain")) {

                    int[] poz = CellManager.Instance.GetCellPosXZ(hit.point);
                }
            }

            if (Input.GetMouseButtonUp(0)) {
                touchMode = TouchProcessor.MODE.NONE;
            }
        }

        // Undo responds only to Alt+Z in cell edit mode. Snapshots are taken only from cell
        // strokes, ResetCell and LoadData.
        if (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt)) {
            if (Input.GetKeyDown(KeyCode.Z) && editMode == MapEditMode.CellEditMode) {
                RollbackHistory();
            }
        }
    }


    // 어택 영역 표시함수
    private List<VectorLine> aiZoneAreaLines = new List<VectorLine>();
    /// <summary>
    /// Zone outlines take their colour from this array by zone order modulo 6, so the seventh zone
    /// repeats red.
    /// </summary>
    private Color[] lineColors = { Color.red, Color.blue, Color.green, Color.yellow, Color.cyan, Color.magenta };
    /// <summary>
    /// Existing outlines are always destroyed first, so calling with flag false, or in another
    /// mode, just clears them. Each zone's four cell corners from ConvertAiZone are turned into
    /// world corners, and the first corner is added again at the end, giving five vertices that
    /// close the rectangle.
    /// </summary>
    public void DrawAiZone(bool flag = true) {
        for (int i = 0; i < aiZoneAreaLines.Count; i++) {
            VectorLine vecLines = aiZoneAreaLines[i];
            VectorLine.Destroy(ref vecLines);
        }

        aiZoneAreaLines.Clear();

        if (flag == true && editMode == MapEditMode.AIZoneMode && aiZoneDataList != null && aiZoneDataList.Count > 0) {
            foreach (AIZoneData aiZoneData in aiZoneDataList) {
                List<Vector3> lineVertices = new List<Vector3>();
                List<Vector2> cs = ConvertAiZone(aiZoneData.position, aiZoneData.size);
                for (int i = 0; i < cs.Count; i++) {
                    lineVertices.Add(ConvertAiZoneCellToWorldPoz(cs[i], i));
                }
                lineVertices.Add(lineVertices[0]);

                VectorLine attackAreaLine = new VectorLine("AiZoneLine", lineVertices, 4.0f, LineType.Continuous, Joins.Fill);
                
                attackAreaLine.SetColor(lineColors[aiZoneAreaLines.Count % lineColors.Length]);
                attackAreaLine.layer = LayerMask.NameToLayer("Default");
                RenderSort.Set(attackAreaLine.rectTransform.gameObject, "Background", 1);
                attackAreaLine.Draw3D();
                aiZoneAreaLines.Add(attackAreaLine);
            }
        }
    }


    /// <summary>
    /// Takes the world position of a cell and moves it by one world unit on x and/or z according to
    /// the corner index. Corner 0 is unchanged, corner 1 moves +x, corner 2 moves +x and +z, and
    /// corner 3 moves +z, so the outline encloses the far cells of the zone instead of passing
    /// through them.
    /// </summary>
    private Vector3 ConvertAiZoneCellToWorldPoz(Vector2 poz, int index) {
        Vector3 worldPoz = CellManager.Instance.GetWorldPosition((int)poz.x, (int)poz.y);

        if (index == 1) {
            worldPoz += new Vector3(1, 0, 0);
        }
        else if (index == 2) {
            worldPoz += new Vector3(1, 0, 1);
        }
        else if (index == 3) {
            worldPoz += new Vector3(0, 0, 1);
        }

        return worldPoz;
    }



    /// <summary>
    /// Reverses ConvertAiZoneCellToWorldPoz by subtracting the same per-corner offset before
    /// mapping back to a cell. A corner written by GetJson therefore reads back as the same cell.
    /// </summary>
    private Vector2 ConvertAiZoneWorldToCellPoz(Vector3 poz, int index) {
        if (index == 1) {
            poz -= new Vector3(1, 0, 0);
        }
        else if (index == 2) {
            poz -= new Vector3(1, 0, 1);
        }
        else if (index == 3) {
            poz -= new Vector3(0, 0, 1);
        }

        int[] convertPoz = CellManager.Instance.GetCellPosXZ(poz);

        return new Vector2(convertPoz[0], convertPoz[1]);
    }
    
    
    

    /// <summary>
    /// Clears all objects and builds an empty grid from the current size_x, size_z, length and
    /// offset fields. The history is then restarted with the fresh grid as its baseline:
    /// ResetHistory empties it and AddHistory stores the new state in currentJson.
    /// </summary>
    public void ResetCell() {
        ObjectManager.Instance.Reset();
        cellNoneDatas = null;

        CellManager.Instance.Generate(size_x, size_z, length, offset);
        CellManager.Instance.SetObjectsRegion();

        UpdateGridCount();

        PathNodeManager.Instance.Generate(entry_zone_depth);

        ToogleShowMesh();

        ResetHistory();
        AddHistory();

    }

    public void ReloadPathNode() {
        PathNodeManager.Instance.Generate(entry_zone_depth);
    }

    /// <summary>
    /// 셀 외곽 표시
    /// </summary>
    public void ToogleShowMesh() {
        CellManager.Instance.ToogleShowMesh();
    }

    /// <summary>
    /// Each building's footprint is restored before the buildings are removed. The loaded cell_none
    /// terrain is then reapplied and the remaining objects, such as obstacles, have their regions
    /// marked again. No history entry is added.
    /// </summary>
    public void ClearBuilding() {
        List<ObjectBuilding> buildings = ObjectManager.Instance.GetObjectBuildings();
        for (int i = 0; i < buildings.Count; i++) {
            ObjectBuilding building = buildings[i];
            CellManager.Instance.RestoreObjectRegion(building.CellPosX, building.CellPosZ, building.CellSizeX, building.CellSizeZ);
        }
        ObjectManager.Instance.ResetBuilding();
        CellManager.Instance.ResetCellData(cellNoneDatas);
        CellManager.Instance.SetObjectsRegion();

        UpdateGridCount();
    }

    /// <summary>
    /// Any block already spawned for this index is despawned first, so only one block per index
    /// exists. The prefab named in mapBlocks[idx] is then spawned.
    /// </summary>
    public void LoadBlock(int idx) {
        ObjectBlock tr = ObjectManager.Instance.GetObjectBlock(idx);
        if (tr != null) {
            ObjectManager.Instance.Despawn(tr.transform);
        }

        ObjectManager.Instance.SpawnBlockPrefab(idx, mapBlocks[idx]);
    }

    public void SetAllAlpha() {
        ObjectManager.Instance.SetAllAlpha(objectAlpha);
    }

    
    /// <summary>
    /// After loading, the undo history is restarted with the loaded map as its baseline. cellCount
    /// is then reallocated to the current material count and recounted.
    /// </summary>
    public void LoadData(LitJson.JsonData jsonPlace) {
        SetJson(jsonPlace);
        ResetHistory();
        AddHistory();

        cellCount = new int[CellManager.Instance.cellMaterials.Length];
        UpdateGridCount();
    }

    /// <summary>
    /// 장애물 제거
    /// </summary>
    public void ClearObstacle() {
        List<ObjectObstacle> obstacles = ObjectManager.Instance.GetObjectObstacle();
        for (int i = 0; i < obstacles.Count; i++) {
            ObjectObstacle obstacle = obstacles[i];
            CellManager.Instance.RestoreObjectRegion(obstacle.CellPosX, obstacle.CellPosZ, obstacle.CellSizeX, obstacle.CellSizeZ);
        }
        ObjectManager.Instance.ResetObstacle();
        CellManager.Instance.ResetCellData(cellNoneDatas);
        CellManager.Instance.SetObjectsRegion();

        UpdateGridCount();
    }

    /// <summary>
    /// Order matters. Objects are cleared before the grid is regenerated, and the layer-1 blocks,
    /// buildings and path nodes are spawned before SetObjectsRegion marks the occupied cells. The
    /// size fields are then read back from CellManager so that a later ResetCell rebuilds the same
    /// dimensions.
    /// </summary>
    private void SetJson(LitJson.JsonData jsonPlace) {
        this.jsonPlace = jsonPlace;

        barrackDatas.Clear();
        targetAvatarIdx = 0;
        targetAvatarLevel = 0;

        ObjectManager.Instance.Reset();// 건물들 제거;
        CellManager.Instance.Generate(jsonPlace);// 셀 생성;
        CellManager.Instance.SetBlock(jsonPlace, 1);        // 1층 정보 로딩
        ObjectManager.Instance.Spawn_Building(jsonPlace);   // 건물 로딩
        ObjectManager.Instance.Spawn_Block(jsonPlace, 1);   // 1층 배경 로딩
        PathNodeManager.Instance.Generate(jsonPlace);   // 패스 노드 생성
        CellManager.Instance.SetObjectsRegion();        // 오브젝트 셀 설정

        size_x = CellManager.Instance.CellSizeX;
        size_z = CellManager.Instance.CellSizeZ;
        length = CellManager.Instance.CellLength;
        offset = CellManager.Instance.Offset;

        entry_zone_depth = PathNodeManager.Instance.EntryZoneDepth;


        ////////////////////////////////
        LitJson.JsonData data;

        // 지형 설정
        data = jsonPlace["cell_none"];
        // The cell indices stored under cell_none are kept so that clearing buildings or obstacles
        // can restore this terrain.
        if (data != null) {
            cellNoneDatas = new int[data.Count];
            for (int i = 0; i < data.Count; i++) {
                cellNoneDatas[i] = (int)data[i];
            }
        }

        // Keys cell_block1 to cell_block4 fill slots 1 to 4. A missing key sets its slot to an
        // empty string, so a block prefab from the previous map is not kept.
        for (int i = 1; i < 5; i++) {
            string key = string.Format("cell_block{0}", i);
            if (jsonPlace.Keys.Contains(key)) {
                mapBlocks[i] = (string)jsonPlace[key]["prefab"];
            } else {
                mapBlocks[i] = string.Empty;
            }
        }

        // 어택존 설정
        if (aiZoneDataList == null) {
            aiZoneDataList = new List<AIZoneData>();
        }
        aiZoneDataList.Clear();

        // 어택존 정보 없을 경우 처리해 줄 필요 없음
        if (JsonDataContainsKey(jsonPlace, "ai_zone") == true) {
            data = jsonPlace["ai_zone"];

            for (int i = 0; i < data.Count; i++) {
                AIZoneData aiZoneData = new AIZoneData();
                List<Vector2> poz = ConvertAiZone(AiZoneToJson(data[i], 0), AiZoneToJson(data[i], 1), AiZoneToJson(data[i], 2), AiZoneToJson(data[i], 3));

                aiZoneData.position = poz[0];
                aiZoneData.size = poz[1];

                aiZoneDataList.Add(aiZoneData);
            }
        }

        // show_ground falls back to true when the key is absent.
        if (JsonDataContainsKey(jsonPlace, "show_ground")) {
            showGround = (bool)jsonPlace["show_ground"];
        } else {
            showGround = true;
        }


        // Each barrack's packed cell position from GetConvertPos is compared with the Pos of the
        // stored entries, and the first match is used. A barrack with no match gets a default
        // Target_Barrack, so every barrack has an entry afterwards.
        List<UserDataManager.Target_Barrack> targetBarracks = new List<UserDataManager.Target_Barrack>();
        if (JsonDataContainsKey(jsonPlace, "target_barrack")) {
            data = jsonPlace["target_barrack"];
            for (int i = 0; i < data.Count; i++) {
                targetBarracks.Add(new UserDataManager.Target_Barrack(data[i]));
            }
        }

        List<ObjectBuilding> buildings = ObjectManager.Instance.GetObjectBuildings(DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK);
        for (int i = 0; i < buildings.Count; i++) {
            ObjectBuilding building = buildings[i];

            for (int j = 0; j < targetBarracks.Count; j++) {
                if (CellManager.Instance.GetConvertPos(building.CellPosX, building.CellPosZ) == targetBarracks[j].Pos) {
                    barrackDatas.Add(building.trs, targetBarracks[j]);
                    break;
                }
            }

            if (barrackDatas.ContainsKey(building.trs) == false) {
                barrackDatas.Add(building.trs, new UserDataManager.Target_Barrack());
            }
        }

        // Applies the current edit mode's mesh, camera, zone outlines and drag state to the new
        // map, then object alpha, ground visibility and the UI counts.
        InitMode();
        SetAllAlpha();
        SetShowGround();
        
        mapEditorUI.UpdateCountData();
    }

    /// <summary>
    /// Writes the same layout that SetJson reads. Its output is also the undo snapshot, which
    /// AddHistory compares as text. length and offset are written as truncated ints. The nested
    /// braces only open scopes; the root object is closed and returned inside the innermost one.
    /// </summary>
    public string GetJson() {
        StringBuilder stringBuilder = new StringBuilder();
        LitJson.JsonWriter jw = new LitJson.JsonWriter(stringBuilder);

        jw.WriteObjectStart();      /////// 시작

        jw.WritePropertyName("size_x");
        jw.Write(CellManager.Instance.CellSizeX);
        jw.WritePropertyName("size_z");
        jw.Write(CellManager.Instance.CellSizeZ);

        jw.WritePropertyName("length");
        jw.Write((int)CellManager.Instance.CellLength);

        jw.WritePropertyName("offset");
        jw.WriteObjectStart();      /////// 오프셋 시작
        jw.WritePropertyName("x");
        jw.Write((int)CellManager.Instance.Offset.x);
        jw.WritePropertyName("y");
        jw.Write((int)CellManager.Instance.Offset.y);
        jw.WritePropertyName("z");
        jw.Write((int)CellManager.Instance.Offset.z);
        jw.WriteObjectEnd();        /////// 오프셋 끝

        jw.WritePropertyName("cell_none");
        // cell_none lists the flat indices of every cell whose type is 0.
        SetCellToJson(jw, 0);

        // Block n is stored as cell type 3 + n, so blocks 1 to 4 are types 4 to 7. A block is
        // written only when its count is above zero; for example block 2 is written only if
        // cellCount[5] > 0.
        for (int block = 1; block <= 4; ++block) {
            if (cellCount[3 + block] > 0) {
                jw.WritePropertyName(string.Format("cell_block{0}", block));
                jw.WriteObjectStart();

                jw.WritePropertyName("prefab");
                jw.Write(mapBlocks[block]);
                jw.WritePropertyName("cell");

                SetCellToJson(jw, 3 + block);

                jw.WriteObjectEnd();
            }
        }

        jw.WritePropertyName("entry_zone_depth");
        jw.Write(entry_zone_depth);

        jw.WritePropertyName("show_ground");
        jw.Write(showGround);

        jw.WritePropertyName("building");
        jw.WriteArrayStart();       /////// 건물 시작
        {
            List<ObjectBuilding> buildings = ObjectManager.Instance.GetObjectBuildings();
            for (int i = 0; i < buildings.Count; i++) {
                ObjectBuilding building = buildings[i];

                jw.WriteObjectStart();
                jw.WritePropertyName("idx");
                jw.Write(building.Bldgidx);

                jw.WritePropertyName("level");
                jw.Write(building.Level);

                jw.WritePropertyName("state");
                jw.Write((int)building.State);

                jw.WritePropertyName("pos_x");
                jw.Write(building.CellPosX);

                jw.WritePropertyName("pos_z");
                jw.Write(building.CellPosZ);

                jw.WritePropertyName("scale");
                // Scale is rounded to one decimal place: 1.26 becomes RoundToInt(12.6) = 13, and
                // 13 / 10 = 1.3.
                jw.Write(((float)Mathf.RoundToInt(building.gameObject.transform.localScale.x * 10)) / 10);

                jw.WriteObjectEnd();
            }
            jw.WriteArrayEnd();     /////// 건물 끝

            jw.WritePropertyName("obstacle");
            jw.WriteArrayStart();       /////// 장애물 시작
            {
                List<ObjectObstacle> obstacles = ObjectManager.Instance.GetObjectObstacle();
                for (int i = 0; i < obstacles.Count; i++) {
                    ObjectObstacle obstacle = obstacles[i];

                    jw.WriteObjectStart();
                    jw.WritePropertyName("idx");
                    jw.Write(obstacle.Bldgidx);

                    jw.WritePropertyName("pos_x");
                    jw.Write(obstacle.CellPosX);

                    jw.WritePropertyName("pos_z");
                    jw.Write(obstacle.CellPosZ);

                    jw.WritePropertyName("scale");
                    jw.Write(((float)Mathf.RoundToInt(obstacle.gameObject.transform.localScale.x * 10)) / 10);

                    jw.WriteObjectEnd();
                }
                jw.WriteArrayEnd();     /////// 장애물 끝

                jw.WritePropertyName("ai_zone");
                jw.WriteArrayStart();   /////// 공격구역 영역 시작
                // Each zone is written as four corner properties, p0 to p3, in world units. This
                // is the format SetJson converts back into a position and size.
                if (aiZoneDataList != null && aiZoneDataList.Count > 0) {
                    for (int i = 0; i < aiZoneDataList.Count; i++) {
                        AIZoneData aiZoneData = aiZoneDataList[i];

                        jw.WriteObjectStart();
                        List<Vector2> poz = ConvertAiZone(aiZoneData.position, aiZoneData.size);
                        for (int j = 0; j < poz.Count; j++) {
                            AiZoneToJson(jw, j, poz[j]);
                        }
                        jw.WriteObjectEnd();
                    }
                }
                jw.WriteArrayEnd();     /////// 공격구역 영역 끝

                jw.WritePropertyName("target_avatar");
                jw.WriteObjectStart();  /////// 타겟 아바타
                jw.WritePropertyName("unit_idx");
                jw.Write(targetAvatarIdx);

                jw.WritePropertyName("unit_level");
                jw.Write(targetAvatarLevel);
                jw.WriteObjectEnd();     /////// 타겟 아바타


                jw.WritePropertyName("target_barrack");
                jw.WriteArrayStart();  /////// 타겟 병영
                {
                    List<ObjectBuilding> barracks = ObjectManager.Instance.GetObjectBuildings(DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK);
                    for (int i = 0; i < barracks.Count; i++) {
                        ObjectBuilding building = barracks[i];
                        // Saving also fills barrackDatas, so any barrack without an entry gets a
                        // default one here.
                        if (barrackDatas.ContainsKey(building.trs) == false) {
                            barrackDatas.Add(building.trs, new UserDataManager.Target_Barrack());
                        }

                        jw.WriteObjectStart();
                        jw.WritePropertyName("pos");
                        jw.Write(CellManager.Instance.GetConvertPos(building.CellPosX, building.CellPosZ));

                        jw.WritePropertyName("unit_idx");
                        jw.Write(barrackDatas[building.trs].UnitIndex);

                        jw.WritePropertyName("unit_level");
                        jw.Write(barrackDatas[building.trs].UnitLevel);

                        jw.WriteObjectEnd();
                    }
                    jw.WriteArrayEnd();
                    jw.WriteObjectEnd();
                    return stringBuilder.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Writes the flat indices of all cells in CellManager's data that CompareCellType matches to
    /// cellType. For example, if cells 0, 5 and 9 match, the array is [0,5,9].
    /// </summary>
    private void SetCellToJson(LitJson.JsonWriter jw, int cellType) {
        int[] jsonDatas = CellManager.Instance.GetCellData();
        jw.WriteArrayStart();

        for (int i = 0; i < jsonDatas.Length; i++) {
            int cell = jsonDatas[i];
            if (CellManager.Instance.CompareCellType(cell, cellType)) {
                jw.Write(i);
            }
        }

        jw.WriteArrayEnd();
    }

    /// <summary>
    /// Builds a tab-separated table with a header row and one CRLF-terminated row per building:
    /// index, level and packed cell position.
    /// </summary>
    public string GetText() {
        string jsonString = "bldg_idx\tbldg_level\tpos\r\n";
        List<ObjectBuilding> buildings = ObjectManager.Instance.GetObjectBuildings();
        for (int i = 0; i < buildings.Count; i++) {
            ObjectBuilding building = buildings[i];

            jsonString += building.Bldgidx.ToString();
            jsonString += "\t";
            jsonString += building.Level.ToString();
            jsonString += "\t";
            jsonString += CellManager.Instance.GetConvertPos(building.CellPosX, building.CellPosZ).ToString();
            jsonString += "\r\n";
        }

        return jsonString;
    }

    /// <summary>
    /// Gives the zone's four corner cells in the order origin, +x, +x+z, +z, using size minus 1 so
    /// the corners are cells inside the zone. For example, position (2,3) and size (3,2) give
    /// (2,3), (4,3), (4,4) and (2,4).
    /// </summary>
    private List<Vector2> ConvertAiZone(Vector2 pos, Vector2 size) {
        List<Vector2> cs = new List<Vector2>();
        Vector2 convertSize = size - VVector2.GetVec2(1, 1);
        // 기존 4개의 포지션을 연결했던 사각 데이터를 역산출..
        cs.Add(pos);   // 기준 포지션
        cs.Add(VVector2.GetVec2(pos.x + convertSize.x, pos.y));
        cs.Add(VVector2.GetVec2(pos.x + convertSize.x, pos.y + convertSize.y));
        cs.Add(VVector2.GetVec2(pos.x, pos.y + convertSize.y));

        return cs;
    }

    /// <summary>
    /// Turns four corner cells into [position, size]. Only p0 and p2 are read, and p1 and p3 are
    /// ignored, with size = p2 - p0 + (1,1).
    /// </summary>
    private List<Vector2> ConvertAiZone(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
        List<Vector2> cs = new List<Vector2>();
        // 예전 리스트 하위 호훼용
        cs.Add(p0);
        cs.Add(p2 - p0 + VVector2.GetVec2(1, 1));

        return cs;
    }



    /// <summary>
    /// Writes property p{index} as an object with x and z in world units, rounded to one decimal
    /// place. The y coordinate is not stored.
    /// </summary>
    private void AiZoneToJson(LitJson.JsonWriter jw, int index, Vector2 pos) {
        Vector3 convert = ConvertAiZoneCellToWorldPoz(pos, index);


        jw.WritePropertyName("p" + index.ToString());
        jw.WriteObjectStart();
        jw.WritePropertyName("x");
        jw.Write((float)(Mathf.RoundToInt(convert.x * 10) / 10f));
        jw.WritePropertyName("z");
        jw.Write((float)(Mathf.RoundToInt(convert.z * 10) / 10f));
        jw.WriteObjectEnd();
    }

    /// <summary>
    /// Reads x and z of p{index} as doubles, with y left at zero, and maps the point back to the
    /// zone cell for that corner.
    /// </summary>
    private Vector2 AiZoneToJson(LitJson.JsonData jsData, int index) {
        // 데이터 가져오기
        LitJson.JsonData data = jsData["p" + index.ToString()];

        // 변수 선언
        Vector3 poz = Vector3.zero;

        // 데이터 셋
        poz.x = (float)((double)data["x"]);
        poz.z = (float)((double)data["z"]);

        // 이제 이 05 데이터를 셀 인덱스로 변환해주면 된당...
        return ConvertAiZoneWorldToCellPoz(poz, index);
    }


    /// <summary>
    /// Moves to the next mode in the cycle. It also clears the cell brush, so painting needs a new
    /// ChangeCellEditType call.
    /// </summary>
    public void ChangeEditMode() {
        editMode = (MapEditMode)(((int)editMode + 1) % (int)MapEditMode.Size);
        editCellType = -1;
        InitMode();
    }

    /// <summary>
    /// Cell and AI zone modes show the grid mesh, call StartDirection and turn off object select
    /// and drag; only AI zone mode draws the zone outlines. Building mode hides the mesh, calls
    /// EndDirection, clears the outlines and turns select and drag back on.
    /// </summary>
    private void InitMode() {
        if (editMode == MapEditMode.CellEditMode) {
            cameraMove.StartDirection(0xff);
            CellManager.Instance.ShowMesh(true);
            DrawAiZone(false);
            ObjectManager.Instance.SetSelectAndDrag(false);
        } else if (editMode == MapEditMode.AIZoneMode) {
            CellManager.Instance.ShowMesh(true);
            cameraMove.StartDirection(0xff);
            DrawAiZone(true);
            ObjectManager.Instance.SetSelectAndDrag(false);
        } else {
            CellManager.Instance.ShowMesh(false);
            cameraMove.EndDirection(0xff);
            DrawAiZone(false);
            ObjectManager.Instance.SetSelectAndDrag(true);
        }
    }

    public void ChangeCellEditType(int cellType) {
        editCellType = cellType;
    }

    /// <summary>
    /// addBuilding stops a second placement from starting until ConstructOK or ConstructCancel
    /// clears it. Nothing changes if ObjectManager.Spawn reports failure.
    /// </summary>
    public void SpawnBuilding(int buildingIdx) {
        if (addBuilding == true) { return; }
        if (ObjectManager.Instance.Spawn(buildingIdx) == false) { return; }
        addBuilding = true;

        TouchProcessor.Instance.SetConstruct(true, ObjectManager.Instance.ConstructBuilding);

        mapEditorUI.ShowConstructGroup(true, ObjectManager.Instance.ConstructBuilding);
    }

    /////////////////////////// BEGIN Construct ////////////////////////////////
    public void ConstructOK() {
        // If the placement check fails, the method returns at once and the construct UI and touch
        // state stay open for the user to move the building.
        if (ObjectManager.Instance.CheckConstructMapEditor() == false) {
            return;
        }

        mapEditorUI.ShowConstructGroup(false, null);
        ObjectManager.Instance.ClearConstructMapEditor();
        TouchProcessor.Instance.SetConstruct(false);
        // Re-marks all object regions so that the new building's cells are counted as occupied. No
        // history entry is added.
        CellManager.Instance.SetObjectsRegion();

        addBuilding = false;
        SetShowGround();
        mapEditorUI.UpdateCountData();
    }

    /// <summary>
    /// Closes the construct UI and clears addBuilding even when nothing is being built. The pending
    /// building is removed only if one is in progress.
    /// </summary>
    public void ConstructCancel() {
        if (ObjectManager.Instance.IsConstruct) {
            ObjectManager.Instance.RemoveConstructMapEditor();
            TouchProcessor.Instance.SetConstruct(false);
        }

        mapEditorUI.ShowConstructGroup(false, null);
        addBuilding = false;

        mapEditorUI.UpdateCountData();
    }

    /// <summary>
    /// The level table for the building index is read at the building's current Level to find
    /// bldg_level_next. A value of 0 or less leaves the level unchanged. The method returns 0 when
    /// the table has fewer than two entries, and otherwise the level after the step.
    /// </summary>
    public int LevelUp(int editBldgidex, Transform trEditBldg) {
        TableBuildingLevel tableBuildingLevel = TableManager.Instance.Get<TableBuildingLevel>();
        TableBuildingLevel.Data[] data = tableBuildingLevel.GetData(editBldgidex);

        if (data != null && data.Length > 1) {
            ObjectBuilding building = trEditBldg.gameObject.GetComponent<ObjectBuilding>();
            if (data[building.Level].bldg_level_next > 0) {
                building.SetLevelMapEditor(data[building.Level].bldg_level_next);
                mapEditorUI.UpdateCountData();
            }
            return building.Level;
        }

        return 0;
    }

    /// <summary>
    /// Lowers the level by one but never below 1. As in LevelUp, it returns 0 when the level table
    /// has fewer than two entries.
    /// </summary>
    public int LevelDown(int editBldgidex, Transform trEditBldg) {
        TableBuildingLevel tableBuildingLevel = TableManager.Instance.Get<TableBuildingLevel>();
        TableBuildingLevel.Data[] data = tableBuildingLevel.GetData(editBldgidex);

        if (data != null && data.Length > 1) {
            ObjectBuilding building = trEditBldg.gameObject.GetComponent<ObjectBuilding>();
            if (building.Level > 1) {
                building.SetLevelMapEditor(building.Level - 1);
                mapEditorUI.UpdateCountData();
            }
            return building.Level;
        }

        return 0;
    }

    /// <summary>
    /// Adds 0.1 on every axis to the object's stored original scale and applies it to the
    /// transform. It returns the new x scale, or 1.0 when the transform has no ObjectBase.
    /// </summary>
    public float ScaleUp(int editBldgidex, Transform trEditBldg) {
        float scale = 1.0f;
        ObjectBase objectBase = trEditBldg.GetComponent<ObjectBase>();
        if (objectBase != null) {
            objectBase.OrgScale = objectBase.OrgScale + new Vector3(0.1f, 0.1f, 0.1f);
            trEditBldg.localScale = objectBase.OrgScale;
            scale = objectBase.OrgScale.x;
        }

        return scale;
    }

    /// <summary>
    /// Subtracts 0.1 on every axis and applies it in the same way as ScaleUp, returning the new x
    /// scale, or 1.0 without an ObjectBase.
    /// </summary>
    public float ScaleDown(int editBldgidex, Transform trEditBldg) {
        float scale = 1.0f;
        ObjectBase objectBase = trEditBldg.GetComponent<ObjectBase>();
        if (objectBase != null) {
            objectBase.OrgScale = objectBase.OrgScale - new Vector3(0.1f, 0.1f, 0.1f);
            trEditBldg.localScale = objectBase.OrgScale;
            scale = objectBase.OrgScale.x;
        }

        return scale;
    }

    /// <summary>
    /// The footprint is restored before the object is despawned. The remaining objects' regions are
    /// then marked again so overlapping neighbours keep their cells. Removing from barrackDatas has
    /// no effect for objects that are not barracks.
    /// </summary>
    public void DeleteObject(Transform trEditBldg) {
        ObjectBase building = trEditBldg.gameObject.GetComponent<ObjectBase>();
        CellManager.Instance.RestoreObjectRegion(building.CellPosX, building.CellPosZ, building.CellSizeX, building.CellSizeZ);
        ObjectManager.Instance.DespawnMapEditor(trEditBldg);
        CellManager.Instance.SetObjectsRegion();
        mapEditorUI.ShowData(false, 0, null);

        barrackDatas.Remove(trEditBldg);
    }

    /// <summary>
    /// Returns false for null or non-object JsonData. Otherwise it checks the key through the
    /// JsonData's IDictionary view.
    /// </summary>
    public bool JsonDataContainsKey(LitJson.JsonData data, string key) {
        bool result = false;
        if (data == null) { return result; }
        if (data.IsObject == false) { return result; }
        System.Collections.IDictionary dictionary = (System.Collections.IDictionary)data;
        if (dictionary == null) { return result; }

        if (dictionary.Contains(key)) {
            result = true;
        }
        return result;
    }

    private string currentJson = string.Empty;

    public void ResetHistory() {
        currentJson = string.Empty;
        actionHistory.Clear();
    }

    /// <summary>
    /// A snapshot identical to currentJson is ignored. Otherwise the previous current state is
    /// pushed, unless it is empty, as it is right after ResetHistory. The list is then trimmed to
    /// 10 entries by dropping the oldest, so after 12 distinct changes from a baseline only the 10
    /// most recent earlier states remain.
    /// </summary>
    public void AddHistory() {
        string json = GetJson();

        // 변화가 없었다면 패스!
        if (string.Compare(currentJson, json) == 0) {
            return;
        }

        if (string.IsNullOrEmpty(currentJson) == false) {
            actionHistory.Add(currentJson);
        }

        currentJson = json;

        // 11개이상 넘어가면 맨 처음히스토리부터 제거.
        if (actionHistory.Count > 10) {
            actionHistory.RemoveAt(0);
        }
    }

    /// <summary>
    /// Rebuilds the map from the most recently pushed snapshot and makes that snapshot current. The
    /// state being replaced is discarded, so there is no redo.
    /// </summary>
    private void RollbackHistory() {
        if (actionHistory.Count <= 0) { return; }
        int lastIndex = actionHistory.Count - 1;
        currentJson = actionHistory[lastIndex];

        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(actionHistory[lastIndex]);

        SetJson(jsonData);

        actionHistory.RemoveAt(lastIndex);
    }

    /////////////////////////// END Construct //////////////////////////////////

    public void UpdateGridCount() {

        for (int i = 0; i < cellCount.Length; i++) {
            cellCount[i] = 0;    
        }

        int[] cellDatas = CellManager.Instance.GetCellData();
        foreach (int data in cellDatas) {
            cellCount[data % 10]++;
        }
    }

    /// <summary>
    /// Applies the showGround flag to the ground objects. SetJson and ConstructOK call this after
    /// the map or its objects change.
    /// </summary>
    public void SetShowGround() {
        ObjectManager.Instance.ShowGround(showGround);
    }
}
