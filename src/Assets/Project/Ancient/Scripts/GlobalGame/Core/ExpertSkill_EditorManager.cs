/*
 * Turns an editor-filled list of expert entries into skill components on this GameObject. Play
 * rebuilds dicUnitExpert from the entries with a positive expertnumber, keyed by array index, then
 * asks Get_Exeprt to create each one. Get_Exeprt maps the number to a skill type and adds and
 * initialises the matching component. In play mode it also registers the component with the
 * Sample_Unit on this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Unit.Mode.ExpertSkill;
using System;



public class ExpertSkill_EditorManager : JalroRio.GlobalBase<ExpertSkill_EditorManager>
{
    /// <summary>
    /// One entry as edited in the inspector. idx selects the table row, pct1 to pct3 are raw
    /// integers handed to the skill's Init, and expertnumber is cast to Global.MINION_ATTR_TYPE.
    /// </summary>
    public class UnitExpert
    {
        public int idx = 0;
        /// <summary>
        /// Range only limits the inspector slider; values set from code are not clamped.
        /// </summary>
        [Range(0, 1000000)]
        public int pct1 = 0;
        [Range(0, 1000000)]
        public int pct2 = 0;
        [Range(0, 1000000)]
        public int pct3 = 0;
        public int expertnumber = 0;
    }

    public Dictionary<int , UnitExpert> dicUnitExpert;
    Transform unittrs;

    void Start()
    {
        // Play also creates the dictionary when it is null, so Play works even if called before
        // Start.
        dicUnitExpert = new Dictionary<int, UnitExpert>(5);
        unittrs = transform;
    }

    public void Play(UnitExpert[] expertarray)
    {
        if(dicUnitExpert==null)
        {
            dicUnitExpert = new Dictionary<int, UnitExpert>(5);
            unittrs = transform;
        }

        if(dicUnitExpert!=null)
        {
            // Clearing first means each Play call replaces the previous set of entries. Components
            // added by earlier calls stay on the GameObject.
            dicUnitExpert.Clear();



            for (int i = 0; i < expertarray.Length; i++)
            {
                // Entries with expertnumber 0 or less are left out, so Get_Exeprt returns early
                // for their index.
                if (expertarray[i].expertnumber > 0)
                {
                    dicUnitExpert.Add(i ,  expertarray[i]);
                }
            }

            for (int i = 0; i < expertarray.Length; i++)
            {
                // Indexes match the dictionary keys above. With an array of three where only entry
                // 1 has a number, one component is created.
                Get_Exeprt(i, this.unittrs, null); 
            }
        }
        

    }


    public void Get_Exeprt(int array, Transform _unit , Sample_Unit _sample_unit)
    {
        // Skips a missing key or a null transform without adding anything.
        if (dicUnitExpert == null || !dicUnitExpert.ContainsKey(array) || _unit==null )
            return;


        IExpertBase Expertscript = null;
        var editor = dicUnitExpert[array];
        Global.MINION_ATTR_TYPE num = (Global.MINION_ATTR_TYPE)dicUnitExpert[array].expertnumber;


        // Each case adds a new component, so calling this twice for the same index attaches two.
        // The number of values passed to Init differs by type and must match what that Init reads.
        switch (num)
        {
           
            case Global.MINION_ATTR_TYPE.HP_OVER_PCT :
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_HpOverPct>();
                Expertscript.Init(editor.idx , editor.pct1 , editor.pct2 , editor.pct3);
                num = Global.MINION_ATTR_TYPE.HP_OVER_PCT;
                break;

            case Global.MINION_ATTR_TYPE.HP_UNDER_PCT:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_HpUnderPct>();
                Expertscript.Init(editor.idx, editor.pct1, editor.pct2, editor.pct3);
                num = Global.MINION_ATTR_TYPE.HP_UNDER_PCT;
                break;

            case Global.MINION_ATTR_TYPE.BLOODHP :
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_BloodAbsorb>();
                Expertscript.Init(editor.idx, editor.pct1);
                num = Global.MINION_ATTR_TYPE.BLOODHP;
                break;

            case Global.MINION_ATTR_TYPE.DEF_SHIELD :
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_DefShieldPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                num = Global.MINION_ATTR_TYPE.DEF_SHIELD;
                break;

            // MINIONSPAWN, and any value with no case, leave Expertscript null, so nothing is
            // added or registered.
            case Global.MINION_ATTR_TYPE.MINIONSPAWN :
                break;

            case Global.MINION_ATTR_TYPE.ATK_FIRSTDOUBLEDMG:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_MinionSpawnBuff>();
                Expertscript.Init(editor.idx);
                num = Global.MINION_ATTR_TYPE.ATK_FIRSTDOUBLEDMG;
                break;


            case Global.MINION_ATTR_TYPE.DISTANCE_UNDER:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_MoveSpeedUpNearPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                num = Global.MINION_ATTR_TYPE.DISTANCE_UNDER;
                break;


            case Global.MINION_ATTR_TYPE.DISTANCE_OVER:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_MoveSpeedUpFarPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                num = Global.MINION_ATTR_TYPE.DISTANCE_OVER;
                break;


            case Global.MINION_ATTR_TYPE.INVINCIBLE:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_Invincible>();
                Expertscript.Init(editor.idx);

                num = Global.MINION_ATTR_TYPE.INVINCIBLE;
                break;

            case Global.MINION_ATTR_TYPE.SEALTH: 
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_Stealth>();
                Expertscript.Init(editor.idx);

                num = Global.MINION_ATTR_TYPE.SEALTH;
                break;

            case Global.MINION_ATTR_TYPE.HPUP:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_HPPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                break;

            case Global.MINION_ATTR_TYPE.ATKUP:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_AtkPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                break;

            case Global.MINION_ATTR_TYPE.MOVESPDUP:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_MovePct>();
                Expertscript.Init(editor.idx, editor.pct1);
                break;

            case Global.MINION_ATTR_TYPE.ATKSPDUP:
                Expertscript = _unit.gameObject.AddComponent<ExpertSkill_AtkSpdPct>();
                Expertscript.Init(editor.idx, editor.pct1);
                break;
        }

        // Registration happens only in play mode and only when no Sample_Unit was passed in. The
        // unit is looked up on this manager's GameObject, not on _unit.
        if (Application.isPlaying && Expertscript != null && _sample_unit == null)
        {
            _sample_unit = this.GetComponent<Sample_Unit>();

            _sample_unit.Add_ExpertSkill((Global.MINION_ATTR_TYPE)num, Expertscript);
        }

    }

}
