/*
 * Model side of the defence-battle editor: it loads tables and the map, fills the UI's pick lists,
 * tracks the clicked cell and edits the editor's tutorial and defence note lists. LoadResourceGame
 * has to finish before anything else, because the EditorCall methods and DefObject's lookups read
 * the lists and UI arrays it fills. Defence unit notes reach the list through the UI's Add
 * methods, which also create each note's screen object. Per-unit summon counts are updated when
 * units are added, changed and removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using Vectrosity;
using Newtonsoft.Json;

public class DefenceBattleEditor_Model : MonoBehaviour
{
		List<TableUnit.Data> avatardatalist;
		public List<TableUnit.Data> AvatarDataList
		{
			get{ if (avatardatalist == null)
					avatardatalist= new List<TableUnit.Data> ();
				return avatardatalist; }

			set{ avatardatalist = value; }
		}
		
		List<TableUnit.Data> miniondatalist;
		public List<TableUnit.Data> MinionDataList
		{
			get{ if (miniondatalist == null)
					miniondatalist= new List<TableUnit.Data> ();
				return miniondatalist; }

			set{ miniondatalist = value; }
		}

	public List<TableDefenceBattle.Data.SpawnUnit> AvatarSlotList;
	public List<TableDefenceBattle.Data.SpawnUnit> MinionSlotList;
	public Dictionary<string, int> AvatarSummonCount = new Dictionary<string, int>();
	public Dictionary<string, int> MinionSummonCount = new Dictionary<string, int>();

    private DefenceBattleEditor Instance
	{
		get{ return SingletonBase<DefenceBattleEditor>.Instance; }
	}

	private DefenceBattleEditor_UI UI
	{
		get{ return SingletonBase<DefenceBattleEditor>.Instance.UI; }
	}

		/// <summary>
		/// Cell indices {x, z} of the selected cell; {-1, -1} means none, and the getter creates
		/// that pair on first read.
		/// </summary>
		int[] clickedcellposxz;
		public int[] clickedCellPosXZ
		{
			get {
				if (clickedcellposxz == null)
					clickedcellposxz = new int[]{ -1, -1 };
					return clickedcellposxz;
			}
			set{ clickedcellposxz = value; }
		}

		/// <summary>
		/// Copies the avatar and minion spawn-slot lists of row idx of the defence-battle table,
		/// looking the row up once per list.
		/// </summary>
		public void Load_DefenceTable(int idx)
		{
			AvatarSlotList = SingletonBase<TableManager>.Instance.Get<TableDefenceBattle> ().GetData (idx).AvatarList;
			MinionSlotList = SingletonBase<TableManager>.Instance.Get<TableDefenceBattle> ().GetData (idx).MinionList;
		}
	/// <summary>
	/// Sorts every unit row by unit_type: 1 goes to the avatar list, 2 to the minion list, and any
	/// other type is skipped. Rows are appended to whatever the lists already hold.
	/// </summary>
	public void LoadTable()
	{

		IDictionary<int,TableUnit.Data> dict = SingletonBase<TableManager>.Instance.Get<TableUnit> ().dict;

		foreach(KeyValuePair<int, TableUnit.Data> row in dict)
		{
			if(row.Value.unit_type == 1)
			{
				AvatarDataList.Add(row.Value);
			}
			else if(row.Value.unit_type == 2)
			{
				MinionDataList.Add(row.Value);
			}
		}

	}
		
/// <summary>
/// Order matters: strings and game tables load before the map, and map row 1's prefab is spawned
/// after Reset. The grid (WEIGHT by HEIGHT, cell size 1, origin z -32.5) is built on that map
/// before its regions are set, and the UI lists are filled one frame later from the loaded tables.
/// </summary>
public IEnumerator LoadResourceGame()
		{
		yield return StartCoroutine (TableManager.Instance.LoadString ());
		yield return StartCoroutine (TableManager.Instance.LoadGame ());
		yield return StartCoroutine (MapManager.Instance.Load ()); //저장되어있는 맵 불러오기

		TableMap tableMap = TableManager.Instance.Get<TableMap> ();
		TableMap.Data data = tableMap.GetData (1);
		MapManager.Instance.Reset ();
		Transform spawnedMap = MapManager.Instance.Spawn (data.prefab);
		UnitManager.Instance.SetSpawnZone (spawnedMap);

		CellManager cellManager = CellManager.Instance;
		cellManager.Generate (Instance.WEIGHT, Instance.HEIGHT, 1f, VVector3.GetVec3 (0f, 0f, -32.5f));
		CellManager.Instance.SetObjectsRegion ();

		CellManager.Instance.ShowMesh (true);
		UnitManager.Instance.ShowSpawnArea (true);
		yield return null;

		LoadTable ();
		UnitTableLoad ();
		ItemTableLoad ();
		SpawnFileNameLoad ();
	}

	/// <summary>
	/// Puts avatars first, then minions, in one name array. With 3 avatars and 2 minions, minion 0
	/// lands at index 3. DefObject.onClicked finds a unit's index here by its name.
	/// </summary>
	void UnitTableLoad()
	{
		UI.unitlist = new string[AvatarDataList.Count + MinionDataList.Count];

		int i;
		for (i = 0; i < AvatarDataList.Count; i++)
		{
			UI.unitlist [i] = AvatarDataList [i].name;
		}
		int base_index = AvatarDataList.Count;
		for (int index = 0;index<MinionDataList.Count;index++)
		{
			UI.unitlist [base_index + index] = MinionDataList [index].name;
		}
	}

	/// <summary>
	/// Fills the item data and name arrays in the same dictionary order, so index i of both arrays
	/// refers to the same item.
	/// </summary>
	void ItemTableLoad()
	{
		TableItem tableitem = TableManager.Instance.Get <TableItem> ();
		UI.tableitemDataList = new TableItem.Data[tableitem.dict.Count];
		UI.itemlist = new string[tableitem.dict.Count];
		int index = 0;
		foreach (var item in tableitem.dict)
		{		
			UI.tableitemDataList[index] = item.Value;
			UI.itemlist[index] = item.Value.name;
			index++;
		}
	}

	/// <summary>
	/// Index 0 holds a placeholder label and spawn file names follow from index 1, so the array is
	/// one longer than the table: 4 rows give 5 entries.
	/// </summary>
	void SpawnFileNameLoad()
	{
		int base_index = 1;
		int count = TableManager.Instance.Get<TableDefenceBattle> ().dict.Count;
		UI.defecneFileName = new string[count+1];
		UI.defecneFileName[0]= "선택파일 없음!!!!";
	
		foreach (var item in TableManager.Instance.Get<TableDefenceBattle> ().dict)
		{
		
			UI.defecneFileName[base_index] = item.Value.spawnFile;
			base_index++;
		}
	}

		/// <summary>
		/// Sets the selected cell back to state 1 and clears the selection; with no cell selected
		/// it does nothing.
		/// </summary>
		public void SpawnAreaClear()
		{
			if (clickedCellPosXZ != null && clickedCellPosXZ [0] > -1) {
				CellManager.Instance.CellStateChange (clickedCellPosXZ [0], clickedCellPosXZ [1], 1);
				if (clickedCellPosXZ != null) {
					clickedCellPosXZ [0] = -1;
					clickedCellPosXZ [1] = -1;
				}
			}

		}

		/// <summary>
		/// Returns the previous cell to state 1 before marking the new one with
		/// SetRegionForDefBattle, so the earlier cell does not keep that mark. It then gives the UI
		/// the new cell's converted label and world position.
		/// </summary>
		public void UpdateClickedCell(Vector3 hit)
		{
			if (clickedCellPosXZ != null) {
				if (clickedCellPosXZ [0] > -1)
					CellManager.Instance.CellStateChange (clickedCellPosXZ [0], clickedCellPosXZ [1], 1);
			}

			clickedCellPosXZ = CellManager.Instance.GetCellPosXZ (hit);
			CellManager.Instance.SetRegionForDefBattle (clickedCellPosXZ [0], clickedCellPosXZ [1], 0);
			Vector2 cellPos = VVector2.GetVec2 (clickedCellPosXZ [0], clickedCellPosXZ [1]);

			UI.Cell = CellManager.Instance.GetConvertPos ((int)cellPos.x, (int)cellPos.y).ToString ();
			UI.CellPosition = CellManager.Instance.GetWorldPosition (clickedCellPosXZ [0], clickedCellPosXZ [1]);
		}
	
		/// <summary>
		/// Derives the time-line scale from PlayTime and the seconds shown on screen. With the
		/// defaults (180 s, 3 s, -490 to 490): percentval 60, startendDistance 980,
		/// scrollPercentMovePoint 980 × 59 = 57820, fullDistance 58800, and secondDistance 58800 /
		/// 180 ≈ 326.67 units per second, the factor SetNote uses to place notes.
		/// </summary>
		public void EditorCall_ScrollBarSetting()
		{
			float percentval = UI.PlayTime / UI.screenviewSecond;
			UI.startendDistance = Mathf.Abs (UI.screenStartPos) + Mathf.Abs (UI.screenEndPos);
			UI.scrollPercentMovePoint = UI.startendDistance * (percentval - 1f);
			UI.fullDistance = UI.startendDistance * percentval;
			UI.secondDistance = UI.fullDistance / UI.PlayTime;
		}

		/// <summary>
		/// An arrayindex of -1 appends a new entry. Any other value overwrites that entry's fields
		/// and stores it back, so it has to be a valid index. Tutorial entries get no screen
		/// object.
		/// </summary>
		public void EditorCall_AddTutorialUnit(Global.DEFENCEBATTLE_SUMMONTYPE stype, int unitidx, int level , Vector3 pos, int arrayindex = -1)
		{
			if (arrayindex == -1) {
				DefenceBattle_Info newinfo = new DefenceBattle_Info ();
				newinfo.SummonType = stype;
				newinfo.Idx = unitidx.ToString ();
				newinfo.Value = level.ToString ();
				newinfo.SpawnX = pos.x;
				newinfo.SpawnZ = pos.z;
				Instance.listTutorialUnit.Add (newinfo);
			} else {
				DefenceBattle_Info info = Instance.listTutorialUnit [arrayindex];
				info.SummonType = stype;
				info.Idx = unitidx.ToString ();
				info.Value = level.ToString ();
				info.SpawnX = pos.x;
				info.SpawnZ = pos.z;
				Instance.listTutorialUnit [arrayindex] = info;
			}
		}
	/// <summary>
	/// Counts placements per unit index, keyed by its string form; the first placement adds the key
	/// with 1. Other summon types are not counted.
	/// </summary>
	private void Set_SummonCount(Global.DEFENCEBATTLE_SUMMONTYPE stype, int unitidx)
	{
		switch(stype)
		{
			case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:   
				if (AvatarSummonCount.ContainsKey (unitidx.ToString ()))
					AvatarSummonCount [unitidx.ToString ()]++;
				else
					AvatarSummonCount.Add (unitidx.ToString (), 1);
				break;
			case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
				if (MinionSummonCount.ContainsKey (unitidx.ToString ()))
					MinionSummonCount [unitidx.ToString ()]++;
				else
					MinionSummonCount.Add (unitidx.ToString (), 1);
				break;
			}
	}
		/// <summary>
		/// The unit table's unit_type decides between avatar (1) and minion (2), and a unit of any
		/// other type creates no note. info.array is set to the list count before the UI appends
		/// the entry, so at insertion it equals the entry's position.
		/// </summary>
		public void EditorCall_AddDefenceUnit(Global.DEFENCEBATTLE_SUMMONTYPE stype, int unitidx, int level , Vector3 pos, float spawntime, int slotnumber)
		{
			DefenceBattle_Info info = new DefenceBattle_Info ();
			info.Idx = unitidx.ToString ();
			info.Value = level.ToString ();
			info.SpawnX = pos.x;
			info.SpawnZ = pos.z;
			info.SpawnTime = spawntime;
			info.array = Instance.listDefenceNote.Count;
			info.slotnumber = slotnumber;
		if (TableManager.Instance.Get<TableUnit> ().GetData (unitidx).unit_type == 1) {
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR;
			UI.Add_AvatarObject (ref info, unitidx, spawntime, -1);
			Set_SummonCount (info.SummonType, unitidx);
		}
		if (TableManager.Instance.Get<TableUnit> ().GetData (unitidx).unit_type == 2) {
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.MINION;
			UI.Add_MinionObject (ref info, unitidx, spawntime, -1);
			Set_SummonCount (info.SummonType, unitidx);
		}
		}
		/// <summary>
		/// Lowers the count kept under the entry's old index, in the table for the new unit's type,
		/// and then counts the new unit. Because arrayindex is not -1, the UI reuses the note's
		/// object and does not append. The fields are written afterwards and the entry is stored
		/// back at arrayindex.
		/// </summary>
		public void EditorCall_ChangeDefenceUnit(Global.DEFENCEBATTLE_SUMMONTYPE stype, int unitidx, int level , Vector3 pos, float spawntime, int arrayindex, int slotnum)
		{
		DefenceBattle_Info info = Instance.listDefenceNote[arrayindex];
		if (TableManager.Instance.Get<TableUnit> ().GetData (unitidx).unit_type == 1) {
			if (AvatarSummonCount.ContainsKey (info.Idx))
				AvatarSummonCount [info.Idx]--;
			info.slotnumber = slotnum;
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR;
			UI.Add_AvatarObject (ref info, unitidx, spawntime, arrayindex);
			Set_SummonCount (info.SummonType, unitidx);
		}
		if (TableManager.Instance.Get<TableUnit> ().GetData (unitidx).unit_type == 2) {
			if (MinionSummonCount.ContainsKey (info.Idx))
				MinionSummonCount [info.Idx]--;
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.MINION;
			UI.Add_MinionObject (ref info, unitidx, spawntime, arrayindex);
			Set_SummonCount (info.SummonType, unitidx);
		}
		info.slotnumber = slotnum;
				info.Idx = unitidx.ToString();
				info.Value = level.ToString();
				info.SpawnX = pos.x;
				info.SpawnZ = pos.z;
				info.SpawnTime = spawntime;
				Instance.listDefenceNote[arrayindex] = info;
		}
		/// <summary>
		/// Item notes use slot -1 and get no summon count. The entry is appended here because
		/// Add_ItemObject never adds to the list.
		/// </summary>
		public void EditorCall_AddItem(int itemidx, float spawntimer)
		{                              
			DefenceBattle_Info info = new DefenceBattle_Info ();
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.ITEM;
		info.slotnumber = -1;
			info.Idx = itemidx.ToString();
			info.SpawnTime = spawntimer;
			info.array = Instance.listDefenceNote.Count;
			UI.Add_ItemObject (ref info, itemidx, spawntimer, -1);
			Instance.listDefenceNote.Add (info);
		}
		/// <summary>
		/// Rewrites the item entry at arrayindex in place and keeps its screen object.
		/// </summary>
		public void EditorCall_ChangeDefenceItem(int itemidx, float spawntimer, int arrayindex)
		{
			DefenceBattle_Info info = Instance.listDefenceNote [arrayindex];
			info.SummonType = Global.DEFENCEBATTLE_SUMMONTYPE.ITEM;
			info.Idx = itemidx.ToString();
		info.slotnumber = -1;
			info.SpawnTime = spawntimer;
			UI.Add_ItemObject (ref info, itemidx, spawntimer, arrayindex);
			Instance.listDefenceNote[arrayindex] = info;
		}

		public void EditorCall_TurorialRemoveUnit(int arrayindex)
		{
			Instance.listTutorialUnit.RemoveAt (arrayindex);
		}
		public void EditorCall_TutorialRemoveAll()
		{
			Instance.listTutorialUnit.Clear();
		}
		/// <summary>
		/// Clears the selection first, then destroys every note's object before emptying the list.
		/// Summon counts are left as they are.
		/// </summary>
		public void EditorCall_DefenceRemoveAll()
		{
				UI.defObjSelect = null;
			for (int i = 0; i < Instance.listDefenceNote.Count; i++)
			{
				GameObject.Destroy (Instance.listDefenceNote [i].Defobject.gameObject);
			}
				Instance.listDefenceNote.Clear ();
		}

		/// <summary>
		/// Lowers the summon count for avatar or minion entries, destroys the note's object and
		/// removes the entry. Entries after it shift down by one, but their stored array field
		/// keeps its old value.
		/// </summary>
		public void EditorCall_DefenceRemoveNote(int arrayindex)
		{
			DefenceBattle_Info info = Instance.listDefenceNote [arrayindex];
			if (info.SummonType == Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR && AvatarSummonCount.ContainsKey (info.Idx))
				AvatarSummonCount [info.Idx]--;
			else if (info.SummonType == Global.DEFENCEBATTLE_SUMMONTYPE.MINION && MinionSummonCount.ContainsKey (info.Idx))
				MinionSummonCount [info.Idx]--;
			GameObject.Destroy (info.Defobject.gameObject);
			Instance.listDefenceNote.RemoveAt (arrayindex);
		}
}
