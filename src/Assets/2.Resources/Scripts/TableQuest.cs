/*
 * Loads quest definitions into a dictionary keyed by idx. Each Data reads its own row in its
 * constructor into private fields exposed through read-only properties. It turns the period letter
 * into EQuestType, the reward item name into an item type through TableDefineConst, and the name
 * and description keys into text through TableDefineString. The lookup methods scan the dictionary
 * to find a quest by code and inning, or to list quests flagged for use, optionally of one period
 * type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalroRio;

public class TableQuest : TableBase 
{
	/// <summary>
	/// Read-only view of one quest row; its fields are set only by Read.
	/// </summary>
	public class Data
	{
		private int						m_idx;
		private string					m_code;
		/// <summary>
		/// Inning together with code identifies a row for GetData(code, inning).
		/// </summary>
		private byte					m_inning;
		private byte					m_nextInning;
		private Global.EQuestType		m_questType;
		private ulong					m_goalCount;
		private Global.EDEF_ITEM_TYPE	m_itemType;
		private int						m_itemIdx;
		private uint					m_itemCount;
		private bool					m_topView;
		private bool					m_use;
		private string					m_name;
		private string					m_desc;
		private string					m_spriteName;

		public Data(TableDefineString tableDefineString, TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows)
		{
			Read(tableDefineString, tableDefineConst, csvLoader, nRows);
		}

		public int IDX { get { return m_idx; } }
		public string Code { get { return m_code; } }
		public byte Inning { get { return m_inning; } }
		public byte NextInning { get { return m_nextInning; } }
		public Global.EQuestType QuestType { get { return m_questType; } }
		public ulong GoalCount { get { return m_goalCount; } }
		public Global.EDEF_ITEM_TYPE ItemType { get { return m_itemType; } }
		public int ItemIdx { get { return m_itemIdx; } }
		public uint ItemCount { get { return m_itemCount; } }
		public bool TopView { get { return m_topView; } }
		public bool IsUse { get { return m_use; } }
		public string Name { get { return m_name; } }
		public string Desc { get { return m_desc; } }
		public string SpriteName { get { return m_spriteName; } }

		/// <summary>
		/// Reads columns in order through nIndex, so the column layout must match this sequence.
		/// </summary>
		public void Read(TableDefineString tableDefineString, TableDefineConst tableDefineConst, CSVLoader csvLoader, int nRows)
		{
			int nIndex = 0;

			string tempString = string.Empty;
			int tempValue = 0;

			#region Read Common Info
			{
				csvLoader.ReadValue(nIndex++, nRows, 0, out m_idx);
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out m_code);
				csvLoader.ReadValue(nIndex++, nRows, (byte)0, out m_inning);
				csvLoader.ReadValue(nIndex++, nRows, (byte)0, out m_nextInning);
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out tempString);
				// Period letter: D is daily, W weekly, M monthly; any other value, including
				// empty, gives Normal.
				switch(tempString)
				{
				case "D":	m_questType = Global.EQuestType.Daily;		break;
				case "W":	m_questType = Global.EQuestType.Weekly;		break;
				case "M":	m_questType = Global.EQuestType.Monthly;	break;
				default:	m_questType = Global.EQuestType.Normal;		break;
				}
				// Goal count is read as a ulong and item count as a uint, so their defaults are
				// passed as 0UL and 0U to match.
				csvLoader.ReadValue(nIndex++, nRows, 0UL, out m_goalCount);
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out tempString);
				m_itemType = (Global.EDEF_ITEM_TYPE)tableDefineConst.GetValue(tempString);
				csvLoader.ReadValue(nIndex++, nRows, 0, out m_itemIdx);
				csvLoader.ReadValue(nIndex++, nRows, 0U, out m_itemCount);
				csvLoader.ReadValue(nIndex++, nRows, false, out m_topView);
				csvLoader.ReadValue(nIndex++, nRows, false, out m_use);
				// Name and description columns hold integer keys that are resolved to text here.
				csvLoader.ReadValue(nIndex++, nRows, 0, out tempValue);
				m_name = tableDefineString.GetValue(tempValue);
				csvLoader.ReadValue(nIndex++, nRows, 0, out tempValue);
				m_desc = tableDefineString.GetValue(tempValue);
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out m_spriteName);
			}
			#endregion
		}
	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	public TableQuest()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		// Both helper tables are fetched once and passed to every Data, so they need to be loaded
		// before this table.
		TableDefineString tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
		TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

		for(int nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			Data data = new Data(tableDefineString, tableDefineConst, csvLoader, nRow);
			// A repeated idx makes Dictionary.Add throw.
			dict.Add(data.IDX, data);
		}
	}

	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if (!IsContainsKey(idx))
		{
			return null;
		}

		return dict[idx];
	}

	/// <summary>
	/// A linear scan that returns the first entry, in enumeration order, whose Code equals code and
	/// whose Inning equals inning, or null when none does. This search ignores IsUse.
	/// </summary>
	public Data GetData(string code, byte inning)
	{
		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while(iter.MoveNext())
		{
			if(iter.Current.Value.Code.Equals(code))
			{
				if(iter.Current.Value.Inning.Equals(inning))
				{
					return iter.Current.Value;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns every quest with IsUse set, in dictionary enumeration order; unused rows stay in
	/// dict but are left out here.
	/// </summary>
	public List<Data> GetDataList()
	{
		List<Data> list = new List<Data>();

		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while(iter.MoveNext())
		{
			if(iter.Current.Value.IsUse == false)
				continue;

			list.Add(iter.Current.Value);
		}

		return list;
	}

	/// <summary>
	/// Same as GetDataList() but also filtered to one period type; for example, EQuestType.Daily
	/// returns only the used rows whose type letter was D.
	/// </summary>
	public List<Data> GetDataList(Global.EQuestType questType)
	{
		List<Data> list = new List<Data>();

		Dictionary<int, Data>.Enumerator iter = dict.GetEnumerator();
		while(iter.MoveNext())
		{
			if(iter.Current.Value.QuestType.Equals(questType) == false)
				continue;

			if(iter.Current.Value.IsUse == false)
				continue;

			list.Add(iter.Current.Value);
		}

		return list;
	}
}
