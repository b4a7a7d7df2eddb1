/*
 * Loads clan mark settings from a CSV table with one row per mark part kind (pattern, symbol,
 * shield), stored by that kind. Lookups return null, 0 or an empty string when a kind has no row.
 * GetColorCount takes this table's color group index and asks TableColor, through TableManager,
 * how many colors that group has. Read must run before any lookup, and TableColor must be loaded
 * before GetColorCount gives a real count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class TableClanMark : JalroRio.TableBase
{
    public enum EMarkDataType
    {
        pattern,
        symbol,
        shield,
    }

    /// <summary>
    /// Keyed by part kind, so a second row with the same type makes Add in Read throw; the table
    /// holds at most three entries.
    /// </summary>
    private Dictionary<EMarkDataType, Data> dict = new Dictionary<EMarkDataType, Data>();

    public class Data
    {
        EMarkDataType m_type;
        byte m_count;
        byte m_colorGroupIdx;
        string m_spriteName;

        public EMarkDataType Type { get { return m_type; } }
        public byte Count { get { return m_count; } }
        public byte ColorGroupIdx { get { return m_colorGroupIdx; } }
        public string SpriteName { get { return m_spriteName; } }

        /// <summary>
        /// Columns are read in fixed order: type name, count, color group index, sprite name.
        /// Enum.Parse matches member names case-sensitively and throws on anything else, so
        /// "shield" parses but "Shield" throws; a numeric string such as "1" also parses, to
        /// symbol.
        /// </summary>
        public void UpdateData(JalroRio.CSVLoader csvLoader, int row)
        {
            int index = 0;
			string strType = string.Empty;
			csvLoader.ReadValue (index++, row, string.Empty, out strType);
            m_type = (EMarkDataType)Enum.Parse(typeof(EMarkDataType), strType);
            csvLoader.ReadValue<byte>(index++, row, 0, out m_count);
            csvLoader.ReadValue<byte>(index++, row, 0, out m_colorGroupIdx);
            csvLoader.ReadValue<string>(index++, row, string.Empty, out m_spriteName);
        }

    }

    public TableClanMark()
    {
    }

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        // Clearing first makes a second Read replace the table rather than merge into it.
        dict.Clear();

        for (int row = 0; row < csvLoader.Rows; row++)
        {
            Data data = new Data();
            data.UpdateData(csvLoader, row);
            dict.Add(data.Type, data);
        }
    }

    public Data GetData(EMarkDataType dataType)
    {
        if (dict.ContainsKey(dataType))
        {
            return dict[dataType];
        }
        return null;
    }

	/// <summary>
	/// A missing kind yields 0, which callers cannot tell apart from a row whose color group really
	/// is 0.
	/// </summary>
	public byte GetColorGroupIdx(EMarkDataType dataType)
	{
		Data data = GetData (dataType);
		if (data != null)
			return data.ColorGroupIdx;
		return 0;
	}

    /// <summary>
    /// Example: if the shield row has group 3 and TableColor holds five rows in group 3, this
    /// returns 5; for a missing kind it asks for group 0.
    /// </summary>
    public byte GetColorCount(EMarkDataType dataType)
    {
        return JalroRio.SingletonBase<TableManager>.Instance.Get<TableColor>().GetColorCount(GetColorGroupIdx(dataType));
    }

    public byte GetMarkDataCount(EMarkDataType dataType)
    {
        Data data = GetData(dataType);
        if (data != null)
        {
            return data.Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns an empty string, not null, when the kind has no row.
    /// </summary>
    public string GetSpriteName(EMarkDataType dataType)
    {
        Data data = GetData(dataType);
        if (data != null)
        {
            return data.SpriteName;
        }
        return string.Empty;
    }
}
