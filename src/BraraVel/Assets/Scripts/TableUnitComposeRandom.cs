/*
 * Loads random-composition rows, each holding a slot point, a chance and reward idx for each of
 * four rarities, a fail chance and a gold cost. Each Data parses its own row in its constructor.
 * Its nested Reward objects read two columns apiece and advance the shared column counter through
 * a ref parameter, so Data and Reward together must follow the CSV layout. Rows are stored by idx,
 * but GetData looks them up by slot point.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TableUnitComposeRandom : JalroRio.TableBase
{
    [Serializable]
    public class Data
    {
        private int idx;
        private int slot_point;

        /// <summary>
        /// After Read this holds one Reward per rarity: LEGEND, HERO, RARE and NORMAL.
        /// </summary>
        private Dictionary<Global.DEF_UNIT_RARITY_TYPE, Reward> dicRewardChance;
        private int fail_chance;

        private int need_gold;

        public Data(JalroRio.CSVLoader csvLoader, int nRows)
        {
            Read(csvLoader, nRows);
        }

        public int Idx
        {
            get { return idx; }
        }

        public int SlotPoint
        {
            get { return slot_point; }
        }

        public Dictionary<Global.DEF_UNIT_RARITY_TYPE, Reward> DicRewardChange
        {
            get { return dicRewardChance; }
        }

        public int FailChance
        {
            get { return fail_chance; }
        }

        public int NeedGold
        {
            get { return need_gold; }
        }

        public void Read(JalroRio.CSVLoader csvLoader, int nRows)
        {
            // The dictionary is created only once, so calling Read again on the same Data refills
            // the existing Reward objects in place instead of adding new ones.
            if (dicRewardChance == null)
            {
                dicRewardChance = new Dictionary<Global.DEF_UNIT_RARITY_TYPE, Reward>(2);
            }

            int nCols = 0;
            csvLoader.ReadValue(nCols++, nRows, 0, out idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out slot_point);

            // The fixed rarity order sets the column layout. Columns 2 to 9 are chance and idx
            // pairs for LEGEND, HERO, RARE and NORMAL, then fail_chance is read at 10 and
            // need_gold at 11.
            Global.DEF_UNIT_RARITY_TYPE e = Global.DEF_UNIT_RARITY_TYPE.LEGEND;
            if (dicRewardChance.ContainsKey(e))
            {
                dicRewardChance[e].Read(csvLoader, nRows, ref nCols);
            }
            else
            {
                dicRewardChance.Add(e, new Reward(csvLoader, nRows, ref nCols));
            }

            e = Global.DEF_UNIT_RARITY_TYPE.HERO;
            if (dicRewardChance.ContainsKey(e))
            {
                dicRewardChance[e].Read(csvLoader, nRows, ref nCols);
            }
            else
            {
                dicRewardChance.Add(e, new Reward(csvLoader, nRows, ref nCols));
            }

            e = Global.DEF_UNIT_RARITY_TYPE.RARE;
            if (dicRewardChance.ContainsKey(e))
            {
                dicRewardChance[e].Read(csvLoader, nRows, ref nCols);
            }
            else
            {
                dicRewardChance.Add(e, new Reward(csvLoader, nRows, ref nCols));
            }

            e = Global.DEF_UNIT_RARITY_TYPE.NORMAL;
            if (dicRewardChance.ContainsKey(e))
            {
                dicRewardChance[e].Read(csvLoader, nRows, ref nCols);
            }
            else
            {
                dicRewardChance.Add(e, new Reward(csvLoader, nRows, ref nCols));
            }

            csvLoader.ReadValue(nCols++, nRows, 0, out fail_chance);

            csvLoader.ReadValue(nCols++, nRows, 0, out need_gold);
        }

        /// <summary>
        /// Gives one rarity's share of the summed reward chances as a percentage; fail_chance is
        /// not part of the sum. With chances 5, 15, 30 and 50, HERO yields 15 / 100 * 100 = 15. An
        /// absent rarity gives 0, and a zero total gives NaN from the float division.
        /// </summary>
        public float GetRewardPercent(Global.DEF_UNIT_RARITY_TYPE rarity)
        {
            int need_value = 0;
            int total_value = 0;

            if (dicRewardChance != null)
            {
                var e = dicRewardChance.GetEnumerator();
                while (e.MoveNext())
                {
                    total_value += e.Current.Value.Chance;

                    if (e.Current.Key == rarity)
                    {
                        need_value = e.Current.Value.Chance;
                    }
                }
            }

            return (float)need_value / (float)total_value * 100;
        }

        public class Reward
        {
            private int chance;
            private int idx;
            public Reward(JalroRio.CSVLoader csvLoader, int nRows, ref int nCols)
            {
                Read(csvLoader, nRows, ref nCols);
            }

            public int Chance
            {
                get { return chance; }
            }

            public int Idx
            {
                get { return idx; }
            }

            /// <summary>
            /// Reads chance and then idx, advancing the caller's column counter by two.
            /// </summary>
            public void Read(JalroRio.CSVLoader csvLoader, int nRows, ref int nCols)
            {
                csvLoader.ReadValue(nCols++, nRows, 0, out chance);
                csvLoader.ReadValue(nCols++, nRows, 0, out idx);
            }
        }
    }

    public Dictionary<int, TableUnitComposeRandom.Data> dict = new Dictionary<int, TableUnitComposeRandom.Data>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();
        
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            // The constructor reads the whole row, and a duplicate Idx makes Add throw.
            TableUnitComposeRandom.Data d = new TableUnitComposeRandom.Data(csvLoader, nRows);
            dict.Add(d.Idx, d);
        }
    }

    /// <summary>
    /// Searches by slot point, not by key, and returns the first match in dictionary enumeration
    /// order, or null when no row has that slot point.
    /// </summary>
    public TableUnitComposeRandom.Data GetData(int slot_point)
    {
        var e = dict.GetEnumerator();
        TableUnitComposeRandom.Data data = null;
        
        while (e.MoveNext())
        {
            if (e.Current.Value.SlotPoint != slot_point)
            {
                continue;
            }

            data = e.Current.Value;
            break;
        }

        return data;
    }
}
