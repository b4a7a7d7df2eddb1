/*
 * Loads lab attribute rows from a CSV loader into a dictionary keyed by idx. Each Data parses its
 * own row in the constructor and exposes read-only properties. Text cells become the attribute
 * type, the battle type and the rarity, and two min/max value ranges follow. GetData returns null
 * for unknown keys.
 */
using System.Collections.Generic;
using System;

public class TableUnitLabAttr : JalroRio.TableBase
{

    public class Data
    {
        private int                             m_idx;
        private Global.MINION_ATTR_TYPE         m_attr_type;
        private BattleType                      m_battle_type;
        private Global.DEF_UNIT_RARITY_TYPE     m_rarity;
        private int                             m_desc_idx;
        private string                          m_effect;

        /// <summary>
        /// The ranges are stored as ObscuredInt and converted back to int by the Value properties.
        /// </summary>
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value1_min;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value1_max;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value2_min;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value2_max;

        public Data(JalroRio.CSVLoader csvLoader, int nRows)
        {
            Read(csvLoader, nRows);
        }

        public int IDX
        {
            get { return m_idx; }
        }
        public Global.MINION_ATTR_TYPE Attr_Type
        {
            get { return m_attr_type; }
        }
        public BattleType Battle_Type
        {
            get { return m_battle_type; }
        }
        public Global.DEF_UNIT_RARITY_TYPE Rarity
        {
            get { return m_rarity; }
        }

        public int Desc_Idx
        {
            get { return m_desc_idx; }
        }

        public string Effect
        {
            get { return m_effect; }
        }

        public int Value1_min
        {
            get { return value1_min; }
        }

        public int Value1_max
        {
            get { return value1_max; }
        }

        public int Value2_min
        {
            get { return value2_min; }
        }

        public int Value2_max
        {
            get { return value2_max; }
        }

        public void Read(JalroRio.CSVLoader csvLoader, int nRows)
        {
            int nCols = 0;

            string tempStr = string.Empty;
            int tempValue = 0;

            csvLoader.ReadValue(nCols++, nRows, 0, out m_idx);

            // An empty cell gives NONE; otherwise Enum.Parse must find a matching member name,
            // case-sensitive, and throws ArgumentException if it cannot.
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out tempStr);
            if( string.IsNullOrEmpty(tempStr) == true)
            {
                m_attr_type = Global.MINION_ATTR_TYPE.NONE;
            }
            else
            {
                m_attr_type = (Global.MINION_ATTR_TYPE)Enum.Parse(typeof(Global.MINION_ATTR_TYPE), tempStr);
            }

            

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out tempStr);
            // Only these two exact strings are recognised, and anything else, an empty cell
            // included, becomes NONE.
            switch(tempStr)
            {
                case "BATTLE_TYPE_PVE":
                    m_battle_type = BattleType.PVE;
                    break;
                case "BATTLE_TYPE_PVP":
                    m_battle_type = BattleType.PVP;
                    break;
                default:
                    m_battle_type = BattleType.NONE;
                    break;
            }
            
            // Rarity is read as a plain integer and cast, with no range check, so a number outside
            // the enum gives an unnamed value.
            csvLoader.ReadValue(nCols++, nRows, 0, out tempValue);
            m_rarity = (Global.DEF_UNIT_RARITY_TYPE)tempValue;

            csvLoader.ReadValue(nCols++, nRows, 0, out m_desc_idx);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out m_effect);

            // The four range values follow in order: value1_min, value1_max, value2_min,
            // value2_max.
            csvLoader.ReadValue(nCols++, nRows, 0, out tempValue);
            value1_min = tempValue;
            csvLoader.ReadValue(nCols++, nRows, 0, out tempValue);
            value1_max = tempValue;
            csvLoader.ReadValue(nCols++, nRows, 0, out tempValue);
            value2_min = tempValue;

            csvLoader.ReadValue(nCols++, nRows, 0, out tempValue);
            value2_max = tempValue;
        }
    }
        
    public Dictionary<int, TableUnitLabAttr.Data> dict = new Dictionary<int, TableUnitLabAttr.Data>();

    #region OVERRIDE

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();
        
        
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            
            TableUnitLabAttr.Data d = new TableUnitLabAttr.Data(csvLoader, nRows);

            // A duplicate IDX makes Add throw and ends the load at that row.
            dict.Add(d.IDX, d);
        }
    }
    #endregion

    #region Public Method

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    /// <summary>
    /// Returns null for an unknown idx.
    /// </summary>
    public TableUnitLabAttr.Data GetData(int idx)
    {
        if (IsContainsKey(idx) == false)
        {
            return null;
        }

        return dict[idx];
    }

    #endregion
}
