/*
 * Loads unit costumes from a CSV loader into dict by costume idx. While reading, it also groups
 * them per unit_idx in dicUnitIdx, keeping CSV row order. Per-unit lookups and the default-costume
 * search use that grouping. The prefab and idx scans walk dict.
 */
using System.Collections.Generic;

public class TableUnitCostume : JalroRio.TableBase
{
    public class Data
    {
        public int idx;
        public int unit_idx;

        public int[] attr_type = new int[2];
        public int[] attr_value = new int[2];

        public bool default_yn;
        public string name;
        public string desc;
        public string atlas;
        public string sprite_name;
        public string atlas_body;
        public string sprite_name_body;
        public string atlas_face;
        public string sprite_name_face;
        public string prefab;

    }

    public Dictionary<int, TableUnitCostume.Data> dict = new Dictionary<int, TableUnitCostume.Data>();
    /// <summary>
    /// This maps unit_idx to that unit's costumes in the order their rows were read, and it is
    /// filled only inside Read.
    /// </summary>
    private Dictionary<int, List<TableUnitCostume.Data>> dicUnitIdx = new Dictionary<int, List<TableUnitCostume.Data>>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        dict.Clear();

        TableDefineString tableString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        
        int nCols;
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            nCols = 0;

            TableUnitCostume.Data d = new TableUnitCostume.Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out d.idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.unit_idx);

            // The two attribute pairs are interleaved: attr_type[0], attr_value[0], attr_type[1],
            // attr_value[1].
            for (int i = 0; i < 2; ++i)
            {
                csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_type[i]);
                csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_value[i]);
            }

            // default_yn is parsed by the loader as a bool, not as a Y/N string.
            csvLoader.ReadValue(nCols++, nRows, false, out d.default_yn);

            string name;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out name);
            // The name and desc cells are keys into TableDefineString, and the looked-up text is
            // what gets stored.
            d.name = tableString.GetValue(name);

            string desc;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out desc);
            d.desc = tableString.GetValue(desc);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.atlas);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.sprite_name);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.atlas_body);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.sprite_name_body);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.atlas_face);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.sprite_name_face);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.prefab);

            // dict.Add runs before the grouping step, so a duplicate idx throws before that row
            // reaches dicUnitIdx.
            dict.Add(d.idx, d);

            if (dicUnitIdx.ContainsKey(d.unit_idx) == false)
            {
                List<TableUnitCostume.Data> list = new List<TableUnitCostume.Data>();
                list.Add(d);

                dicUnitIdx.Add(d.unit_idx, list);
            }
            else
            {
                dicUnitIdx[d.unit_idx].Add(d);
            }
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    public TableUnitCostume.Data GetData(int costume_idx)
    {
        if (IsContainsKey(costume_idx) == false)
        {
            return null;
        }

        return dict[costume_idx];
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter the index. Returns null
    /// when the unit has no costumes.
    /// </summary>
    public List<TableUnitCostume.Data> GetDataByUnitIdx(int unit_idx)
    {
        if(dicUnitIdx.ContainsKey(unit_idx) == false)
        {
            return null;
        }

        return dicUnitIdx[unit_idx];
    }

    /// <summary>
    /// Picks the first costume flagged default_yn in row order for the unit. Returns null if the
    /// unit is unknown or none of its costumes is flagged.
    /// </summary>
    public TableUnitCostume.Data GetDataDefaultCostume(int unit_idx)
    {
        TableUnitCostume.Data d = null;

        if (dicUnitIdx.ContainsKey(unit_idx) == false)
        {
            return d;
        }
        
        for(int i = 0; i < dicUnitIdx[unit_idx].Count;++i)
        {
            if(dicUnitIdx[unit_idx][i].default_yn == true)
            {
                d = dicUnitIdx[unit_idx][i];
                break;
            }
        }

        return d;
    }

    /// <summary>
    /// Collects distinct non-empty prefab names in dict enumeration order, using a linear Contains
    /// check.
    /// </summary>
    public string[] GetPrefabArray()
    {
        List<string> owner = new List<string>();

        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            if (string.IsNullOrEmpty(e.Current.Value.prefab) == true)
            {
                continue;
            }

            if (owner.Contains(e.Current.Value.prefab) == false)
            {
                owner.Add(e.Current.Value.prefab);
            }
        }

        return owner.ToArray();
    }

    /// <summary>
    /// Uses the same filter as GetPrefabArray and so returns the same names in the same order.
    /// </summary>
    public string[] GetAvatarArray()
    {
        List<string> owner = new List<string>();

        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            if (string.IsNullOrEmpty(e.Current.Value.prefab) == true)
            {
                continue;
            }
            
            if (owner.Contains(e.Current.Value.prefab) == false)
            {
                owner.Add(e.Current.Value.prefab);
            }
        }

        return owner.ToArray();
    }

    /// <summary>
    /// Scans all of dict instead of using dicUnitIdx, so the keys come out in dict enumeration
    /// order. Returns an empty array for an unknown unit.
    /// </summary>
    public int[] GetDataIdxArray(int unitIdx)
    {
        List<int> owner = new List<int>();

        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            if (e.Current.Value.unit_idx != unitIdx)
            {
                continue;
            }

            owner.Add(e.Current.Key);
        }

        return owner.ToArray();
    }
}
