/*
 * Loads defence battle stages from CSV, one Data per row, keyed by idx. The Data constructor reads
 * a whole row itself: stage numbers, four first-clear items, two reward items, then avatar and
 * minion spawn lists. Each spawned unit's name is looked up in TableUnit through TableManager, so
 * TableUnit must be loaded before this table. While reading rows, Read also tracks
 * minionSlotCount, the largest minion list of any stage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TableDefenceBattle : JalroRio.TableBase
{
    /// <summary>
    /// Largest MinionList count across the rows read. Read does not reset it, so over repeated
    /// reads it keeps the largest value seen.
    /// </summary>
    public int minionSlotCount = 0;

    public class Data
    {
        public int idx;
        public int next_idx;
        public int playTime;
        public int need_wing;

        public List<ItemData> first_items = new List<ItemData>();
        public List<ItemData> reward_items = new List<ItemData>();

        //Unit
        private int[] avataarray = new int[6];
        /// <summary>
        /// Both arrays hold id and level pairs, so six slots give up to three avatars and 24 give
        /// up to twelve minions.
        /// </summary>
        private int[] minionarray = new int[24];
        public struct SpawnUnit
        {
            public string Idx;
            public int Lv;
            public string Name;
        }

        public List<SpawnUnit> AvatarList = new List<SpawnUnit>();
        public List<SpawnUnit> MinionList = new List<SpawnUnit>();

        //Background
        public string mapPrefab;

        //UI
        public int name_idx;
        public int desc_idx;
        public string atlas;
        public string sprite_name;

        public string spawnFile;

        /// <summary>
        /// Each ItemData advances nIdx by the columns it consumes, so the column order here must
        /// match the CSV exactly.
        /// </summary>
        public Data(JalroRio.CSVLoader csvLoader, int nRow)
        {
            int nIdx = 0;
            string name_atlas = string.Empty;
            string sprite_name_atlas = string.Empty;

            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out idx);
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out next_idx);
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out playTime);
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out need_wing);


            {
                ItemData item = null;
                // Four first-clear item slots; a slot whose ItemType is NONE is read but not kept.
                for (byte i = 0; i < 4; ++i)
                {
                    item = new ItemData(csvLoader, nRow, ref nIdx);
                    if (item.ItemType != Global.ANTICHEATE_KIND.NONE)
                    {
                        first_items.Add(item);
                    }
                }
            }

            {
                ItemData item = null;
                // Two reward item slots, read and filtered the same way as the first-clear items.
                for (byte i = 0; i < 2; ++i)
                {
                    item = new ItemData(csvLoader, nRow, ref nIdx);
                    if (item.ItemType != Global.ANTICHEATE_KIND.NONE)
                    {
                        reward_items.Add(item);
                    }
                }
            }

            // Elements are taken in pairs. Example: [101, 5, 0, 0, 102, 3] gives unit 101 at level
            // 5 and unit 102 at level 3; ++i moves past the level slot.
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, ref avataarray);
            for (int i = 0; i < avataarray.Length; i++)
            {
                if ( avataarray[i] > 0 )
                {
                    SpawnUnit unitData = new SpawnUnit();
                    unitData.Idx = avataarray[i].ToString();

                    TableUnit.Data unit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avataarray[i]);
                    unitData.Name = unit.name;
                    unitData.Lv = avataarray[++i];
                    AvatarList.Add(unitData);
                }
            }

            // The minion array is read in the same id and level pairs as the avatar array.
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, ref minionarray);
            for (int i = 0; i < minionarray.Length; i++)
            {
                if (minionarray[i] > 0 )
                {
                    SpawnUnit unitData = new SpawnUnit();
                    unitData.Idx = minionarray[i].ToString();

                    TableUnit.Data unit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(minionarray[i]);
                    unitData.Name = unit.name;
                    unitData.Lv = minionarray[++i];
                    MinionList.Add(unitData);
                }
            }

            // After the spawn lists come atlas, sprite, map prefab, name id, description id and
            // spawn file.
            csvLoader.ReadValue<string>(nIdx++, nRow, string.Empty, out atlas);
            csvLoader.ReadValue<string>(nIdx++, nRow, string.Empty, out sprite_name);

            csvLoader.ReadValue<string>(nIdx++, nRow, string.Empty, out mapPrefab);

            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out name_idx);
            csvLoader.ReadValue<int>(nIdx++, nRow, 0, out desc_idx);

            csvLoader.ReadValue<string>(nIdx++, nRow, string.Empty, out spawnFile);
        }

		public string name
        {
			// The text is looked up again on every access, so it follows whatever string data
			// GlobalFunction.GetString holds at that time.
			get{return GlobalFunction.GetString(name_idx);}
        }

		public string desc
        {
			get{return GlobalFunction.GetString(desc_idx);}
        }

    }

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	public TableDefenceBattle()
	{
	}

	public override void Read(JalroRio.CSVLoader csvLoader)
	{
		// Clears the stages but not minionSlotCount.
		dict.Clear();
		
		for (int row = 0; row < csvLoader.Rows; row++)
		{
			Data data = new Data(csvLoader, row);	

			// A repeated idx makes Add throw.
			dict.Add(data.idx, data);

			minionSlotCount = Mathf.Max(minionSlotCount, data.MinionList.Count);
		}
	}

	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if (!IsContainsKey(idx))
			return null;

		return dict[idx];
	}

	public List<int> GetData_KeyList()
	{
		// A new list, so changing it does not change the table.
		List<int> list = new List<int>(dict.Keys);
		return list;
	}
}
