/*
 * Loads unit definitions from a CSV loader into a dictionary keyed by idx, then answers lookups
 * and scans over it. Read walks the rows and reads each column through a counter that advances
 * after every call. The order of ReadValue calls therefore must match the CSV column order
 * exactly, and adding or removing one read shifts every later field. Several text columns are
 * turned into numbers through TableDefineConst, and name and desc through TableDefineString, so
 * both must be loadable from TableManager before Read runs. The query methods only see what the
 * last Read put in dict.
 */
using System.Collections.Generic;

public class TableUnit : JalroRio.TableBase
{
    [System.Serializable]
    public class Data
    {
        public int idx;
        public byte unit_type;
        public int unit_level_max;
        public int skill_point;
        public int buyable_skill_point;
        public byte rarity;
        /// <summary>
        /// Stats use ObscuredInt. Read fills them from a temporary int, and GetMaxHP casts them
        /// back to int for arithmetic.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp_increase;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mp;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mp_increase;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ap;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ap_increase;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt stemina;

        public int stemina_cooltime;
        public int summon_area;

        public int ai_idx;

        public bool barrack_yn;

        public byte move_type;
        public int move_speed;
        public byte size;

        public int recall_time;
        public int recall_cost;
        public int recall_cnt;
        public int recovery_cost;


        // attribute
        public Global.AVATAR_ATTR_TYPE attr_type; //속성 타입
        public string attr_battle_type; //전투타입 (에테르강화인 PVP, PVE)
        public bool attr_val_pct_yn;    //속성 값이 %인지
        public int attr_val;             // 속성값
        public int attr_val_inc;         // 강화에 따른 추가 속성 수치 증가값
        public string attr_atlas;                       //속성 매터리얼 
        public string attr_sprite_name;     //속성 이미지
        public int attr_name_idx;            //속성명 
        public int attr_desc_idx;   //속성 설명


        public string name; // 이름(csv->define_string)
        public string desc; // 아래쪽 상세보기에서 출력될 설명
        public string atlas;
        public string sprite_name;
        public string prefab;
        public string class_icon;
        /// <summary>
        /// Read passes skill_idx and collect_idx by ref to the loader, so what they hold afterwards
        /// is decided by that call, not by these initial sizes.
        /// </summary>
        public int[] skill_idx = new int[6];         // 배치된 actie 스킬 인덱스
        public int[] collect_idx = new int[20];      // 클래스 컬렉션 인덱스

        public int slot_point;

        public bool ai_select_yn;//ai 선택될 자격이 있는지
    }

    public Dictionary<int, TableUnit.Data> dict = new Dictionary<int, TableUnit.Data>();

    public override void Read(JalroRio.CSVLoader csvLoader)
    {
        // Clearing first makes a second Read replace the contents; otherwise the Add below would
        // throw on every idx already present.
        dict.Clear();

        TableDefineString tableString = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineString>();
        TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

        int nCols;
        for (int nRows = 0; nRows < csvLoader.Rows; ++nRows)
        {
            // The column counter restarts at 0 for each row, so every row is read against the same
            // column layout.
            nCols = 0;

            TableUnit.Data d = new TableUnit.Data();

            csvLoader.ReadValue(nCols++, nRows, 0, out d.idx);

            string unit_type;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out unit_type);
            // unit_type is stored as a name and mapped through the const table, then cast to byte,
            // which keeps only the low 8 bits of the looked-up value.
            d.unit_type = (byte)tableConst.GetValue(unit_type);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.unit_level_max);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.skill_point);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.buyable_skill_point);
            csvLoader.ReadValue(nCols++, nRows, (byte)0, out d.rarity);

            int value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.hp = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.hp_increase = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.mp = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.mp_increase = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.ap = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.ap_increase = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out value);
            d.stemina = value;
            csvLoader.ReadValue(nCols++, nRows, 0, out d.stemina_cooltime);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.summon_area);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.ai_idx);

            // collect_idx is read before skill_idx, the reverse of their declaration order. Each
            // whole array takes a single column slot here, since the counter advances once per
            // call.
            csvLoader.ReadValue(nCols++, nRows, 0, ref d.collect_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, ref d.skill_idx);

            string barrack_yn = "N";
            csvLoader.ReadValue(nCols++, nRows, "N", out barrack_yn);
            // Only the exact string "Y" yields true; "y", "yes" or an empty cell all give false.
            d.barrack_yn = barrack_yn.Equals("Y") ? true : false;

            string move_type = string.Empty;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out move_type);
            d.move_type = (byte)tableConst.GetValue(move_type);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.move_speed);

            string size = string.Empty;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out size);
            d.size = (byte)tableConst.GetValue(size);

            csvLoader.ReadValue(nCols++, nRows, 0, out d.recall_time);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.recall_cost);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.recall_cnt);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.recovery_cost);

            string attrTypeName;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out attrTypeName);
            d.attr_type = (Global.AVATAR_ATTR_TYPE)tableConst.GetValue(attrTypeName);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.attr_battle_type);
            string value_pct_yn_str;
            csvLoader.ReadValue(nCols++, nRows, "N", out value_pct_yn_str);
            d.attr_val_pct_yn = value_pct_yn_str.Equals("Y") ? true : false;
            csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_val);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_val_inc);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.attr_atlas);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.attr_sprite_name);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_name_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out d.attr_desc_idx);

            string name;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out name);
            // The name cell holds a key into TableDefineString, and d.name receives the looked-up
            // text rather than the cell itself. desc below works the same way.
            d.name = tableString.GetValue(name);

            string desc;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out desc);
            d.desc = tableString.GetValue(desc);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.atlas);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.sprite_name);

            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.prefab);
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out d.class_icon);

            
            csvLoader.ReadValue(nCols++, nRows, 0, out d.slot_point);

            // Unlike barrack_yn, this flag is read straight as a bool, so the loader's own bool
            // parsing applies, with false as the default.
            csvLoader.ReadValue(nCols++, nRows, false, out d.ai_select_yn);

            // Dictionary.Add throws on a duplicate idx, which ends the load with only the earlier
            // rows in dict.
            dict.Add(d.idx, d);
        }
    }

    public bool IsContainsKey(int idx)
    {
        return dict.ContainsKey(idx);
    }

    /// <summary>
    /// Returns null for an unknown idx, so callers must check before using the result.
    /// </summary>
    public TableUnit.Data GetData(int idx)
    {
        if (IsContainsKey(idx) == false)
        {
            return null;
        }

        return dict[idx];
    }

    /// <summary>
    /// Collects distinct non-empty prefab names in dictionary enumeration order and skips OBSTACLE
    /// units. The Contains check on a List is linear, so the cost grows with the square of the
    /// number of distinct prefabs.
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

            if (e.Current.Value.unit_type == (int)Global.DEF_UNIT_TYPE.OBSTACLE)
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
    /// When unitType is NONE, every unit with a prefab counts, obstacles included, unlike the
    /// parameterless overload. Any other value keeps only the units of that exact type.
    /// </summary>
    public string[] GetPrefabArray(Global.DEF_UNIT_TYPE unitType)
    {
        List<string> owner = new List<string>();

        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            if (string.IsNullOrEmpty(e.Current.Value.prefab) == true)
            {
                continue;
            }

            if (unitType != Global.DEF_UNIT_TYPE.NONE && e.Current.Value.unit_type != (int)unitType)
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
    /// Returns the keys of all units whose unit_type equals the given byte, or an empty array when
    /// none match.
    /// </summary>
    public int[] GetDataIdxArray(byte unitType)
    {
        List<int> owner = new List<int>();

        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            if (e.Current.Value.unit_type != unitType)
            {
                continue;
            }

            owner.Add(e.Current.Key);
        }

        return owner.ToArray();
    }

    // 해당 레벨의 최대 체력
    public int GetMaxHP(int unitIdx, int level)
    {
        // A non-positive index or level returns 0 before any lookup, and an unknown unit also
        // returns 0 below.
        if (unitIdx <= 0 || level <= 0)
        {
            return 0;
        }

        TableUnit.Data data = GetData(unitIdx);
        if (data == null)
        {
            return 0;
        }

        // Level 1 gives the base hp. For example, hp 100 and hp_increase 15 at level 5 give 100 +
        // 4 * 15 = 160.
        int maxHP = (int)data.hp + ((level - 1) * (int)data.hp_increase);
        return maxHP;
    }

}
