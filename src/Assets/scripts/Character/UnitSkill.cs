/*
 * Holds up to six skill slots for one unit and drives them: it builds each slot's numbers from the
 * unit-skill table, counts cooldowns down every frame, decides which slot may fire, and delivers a
 * fired skill either as direct hits and heals or by passing it to BulletManager. A caller first
 * runs one of the Init overloads. For each action it then calls IsAvailable or GetAvailableSkill,
 * then Use or OnAttackState to start the cooldown and send a SpendMana message, and finally
 * OnAttack to apply the effect. usingSkill, targetTransform and each slot's remainCoolTime carry
 * state between these calls. Awake creates two child objects, and the single-slot Init gives slots
 * 1 and 2 a Drag_Bullet shape on them; despawning resets the slots and Release drops every
 * reference.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using JalroRio;
using System;
using System.Collections.Generic;
using UnityEngine;

//  ========================================================================================
//  ================== Unit Skill Class ==================

public class UnitSkill : MonoBehaviour
{
    /// <summary>
    /// Slot count used by every loop and bounds check below; the array form of Init reads this many
    /// entries from both input arrays, so each array needs at least six items.
    /// </summary>
    private const int MAX_SKILL_CNT = 6;

    /// <summary>
    /// Target for the next OnAttack, stored by Use or by OnAttack's targettrs argument; OnAttack
    /// sets it back to null when it runs to its end, so a stored target normally serves one attack.
    /// </summary>
    protected Transform targetTransform { get; set; }

    /// <summary>
    /// When true, IsAvailable accepts any slot with a real skill id as soon as isAction is true,
    /// skipping the cooldown, mana, busy and target-type checks that follow it.
    /// </summary>
    public bool godMode;

    /// <summary>
    /// Reads slot 0's attackDistance, which SkillData.Init has already scaled by 0.01 from table
    /// units; it throws if slot 0 has never been created by Init.
    /// </summary>
    public float DefaultAttackDistance
    {
        get
        {
            return datas[0].attackDistance;
        }
    }

    /// <summary>
    /// The mana cost figures in Use, getCost, OnAttackState and IsAvailable subtract each slot's
    /// CostdownMp field and do not read this property.
    /// </summary>
    public float mpcostDown { get; set; }

    /// <summary>
    /// Cached in Awake and used as the origin for bullets, sphere queries centred on self, and
    /// muzzle lookups; Release sets it to null.
    /// </summary>
    protected Transform tr;
    /// <summary>
    /// Found in Awake and looked up again by Update when null; supplies AP for damage, ATT_SPEED
    /// for cooldown ticking and UnitType for the mana bypass.
    /// </summary>
    protected UnitAttribute unitAttribute;

    /// <summary>
    /// Layer index of the opposing side: compared with collider layers for ATTACK_ENEMY in
    /// GetSkillTargetTransforms and passed to most BulletManager spawns as the layer to hit.
    /// </summary>
    public int TargetLayer;

    /// <summary>
    /// Slot currently being performed, or -1 when none. Use and OnAttackState set it, and both Init
    /// overloads and Release set it to -1. IsAvailable refuses every slot while it holds a value
    /// above 0.
    /// </summary>
    public int usingSkill;

    //-------------------------------------------------------------------------------------
    //  스킬 데이터
    //-------------------------------------------------------------------------------------
    public class SkillData
    {
        /// <summary>
        /// Table id of the skill. A value of 0 marks an empty slot: Update skips it and IsAvailable
        /// rejects any id of 0 or less.
        /// </summary>
        public ObscuredInt id;
        public ObscuredInt level;
        public ObscuredInt mp;
        /// <summary>
        /// Subtracted from mp wherever a cost is worked out; the result is clamped to the range
        /// 0..mp when mana is spent, but IsAvailable compares the unclamped difference.
        /// </summary>
        public ObscuredInt CostdownMp = 0;
        public ObscuredByte skillType;
        public ObscuredFloat ap_multiple;
        public ObscuredFloat coolTime;
        /// <summary>
        /// Seconds left before the slot may fire. Update lowers it every frame, never below 0, and
        /// IsAvailable treats any value above 0 as not ready.
        /// </summary>
        public ObscuredFloat remainCoolTime;
        public ObscuredByte targetType;
        public ObscuredByte targetSubType;
        public ObscuredByte triggerType;
        public ObscuredByte locationType;
        public ObscuredFloat locationRange;
        public ObscuredByte attackType;
        public ObscuredFloat attackDistance;
        public ObscuredFloat attackRandomRadius;
        /// <summary>
        /// A value of 0 or less makes OnAttack apply the skill at once through hit handlers; a
        /// positive value makes it spawn a projectile or area effect through BulletManager.
        /// </summary>
        public int bulletIndex;
        /// <summary>
        /// Always four entries; Init copies exactly four from the table row and Reset zeroes them,
        /// and the array is passed as it is to every BulletManager spawn.
        /// </summary>
        public int[] buffIndexes = new int[4];              // unit_skill_buff_table ID

        /// <summary>
        /// Loads one slot from the TableUnitSkill row for skillIndex, scaling for level. If no row
        /// is found, nothing is assigned, so the slot keeps whatever values it held before,
        /// including a previous id.
        /// </summary>
        public void Init(int skillIndex, int skillLevel)
        {
            TableUnitSkill table = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
            TableUnitSkill.Data data = table.GetData(skillIndex);

            if (data != null)
            {
                id = skillIndex;
                level = skillLevel;
                // Cost grows linearly with level: need_mp 10, need_mp_increase 2, level 3 gives 10
                // + 2 × 2 = 14. Level 1 uses the base value alone.
                mp = data.need_mp + data.need_mp_increase * (level - 1);
                skillType = data.skill_type;
                // The table stores multipliers in ten-thousandths: ap_multiple 15000 and
                // ap_multiple_increase 500 at level 3 give 1.5 + 0.05 × 2 = 1.6.
                ap_multiple = data.ap_multiple * 0.0001f + data.ap_multiple_increase * 0.0001f * (level - 1);
                // The table stores milliseconds, so 2500 becomes 2.5 seconds.
                coolTime = data.skill_cooltime * 0.001f;
                // Non-passive skills start on a full cooldown, so they cannot fire straight after
                // Init; passive skills start ready.
                remainCoolTime = skillType == Global.SKILL_TYPE.PASSIVE ? 0 : data.skill_cooltime * 0.001f;
                targetType = data.skill_target_type;
                targetSubType = data.skill_target_sub_type;
                triggerType = data.skill_trigger_type;
                locationType = data.skill_location_type;
                // Table distances are in hundredths of a unit: 250 becomes 2.5. attackDistance and
                // attackRandomRadius below use the same scale.
                locationRange = data.skill_location_range * 0.01f;
                attackType = data.attack_type;
                attackDistance = data.attack_distance * 0.01f;
                attackRandomRadius = data.attack_random_radius * 0.01f;
                bulletIndex = data.bullet_idx;
                // Copies exactly four buff ids, so the table row's array must hold at least four
                // entries.
                for (int i = 0; i < 4; ++i) buffIndexes[i] = data.unit_skill_buff_idx[i];
            }
        }

        /// <summary>
        /// Zeroes the slot so that id 0 marks it empty for Update and IsAvailable. bulletIndex and
        /// CostdownMp are not touched and keep their previous values until the next Init assigns
        /// bulletIndex.
        /// </summary>
        public void Reset()
        {
            id = 0;
            level = 0;
            mp = 0;
            skillType = 0;
            ap_multiple = 0;
            coolTime = 0;
            remainCoolTime = 0;
            targetType = 0;
            targetSubType = 0;
            triggerType = 0;
            locationType = 0;
            locationRange = 0;
            attackType = 0;
            attackDistance = 0;
            attackRandomRadius = 0;
            for (int i = 0; i < buffIndexes.Length; ++i)
            {
                buffIndexes[i] = 0;
            }
        }

        /// <summary>
        /// Raw table cost with no CostdownMp subtracted, unlike getCost.
        /// </summary>
        public int GetMP { get { return mp; } }
    }


    //============================    Init Method   ===============================================

    public SkillData[] datas = new SkillData[MAX_SKILL_CNT];

    //-------------------------------------------------------------------------------------
    //  Init Method
    //-------------------------------------------------------------------------------------	
    void Awake()
    {
        // Caches the transform and the UnitAttribute before any other method runs; Update fetches
        // the attribute again if it is still null.
        tr = transform;
        unitAttribute = GetComponent<UnitAttribute>();

        // Holder for the two drag-preview objects, placed at the unit's origin on the unit's
        // layer; single-slot Init later adds a Drag_Bullet to DragSkill0 for slot 1 and to
        // DragSkill1 for slot 2.
        GameObject dragParent = new GameObject("Drag Parent");   // DRAG 투사체 그려지는 게임 오브젝트
        dragParent.layer = gameObject.layer;
        dragParent.transform.parent = transform;
        dragParent.transform.localPosition = Vector3.zero;

        dragSkill0 = new GameObject("DragSkill0");
        dragSkill1 = new GameObject("DragSkill1");
        dragSkill0.layer = gameObject.layer;
        dragSkill1.layer = gameObject.layer;
        dragSkill0.transform.parent = dragParent.transform;
        dragSkill1.transform.parent = dragParent.transform;
        dragSkill0.transform.localPosition = Vector3.zero;
        dragSkill1.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Runs Reset so a pooled unit comes back with hidden drag objects and empty slots until Init
    /// is called again.
    /// </summary>
    void OnDespawned()
    {
        Reset();
    }

    /// <summary>
    /// Fills all six slots from parallel arrays, reusing existing SkillData objects where present.
    /// Unlike the single-slot overload it builds no drag-preview shapes, and it clears any stored
    /// target.
    /// </summary>
    public void Init(int[] skillIndexes, int[] skillLevels)
    {
        // Marks no skill as in progress, which clears the busy check in IsAvailable.
        usingSkill = -1;
        for (int i = 0; i < MAX_SKILL_CNT; ++i)
        {
            if (this.datas[i] == null) this.datas[i] = new SkillData();
            this.datas[i].Init(skillIndexes[i], skillLevels[i]);
        }
        targetTransform = null;
    }

    /// <summary>
    /// Sets up one slot and, for slots 1 and 2, builds a drag-preview shape that matches the slot's
    /// attack type. An out-of-range slot logs an error and returns after usingSkill has already
    /// been reset to -1.
    /// </summary>
    public void Init(int skillSlot, int skillIndex, int skillLevel)
    {
        usingSkill = -1;
        if (skillSlot < 0 || skillSlot >= MAX_SKILL_CNT)
        {
            JalroRio.Debugger.LogError("Overflow : Skill Slot");
            return;
        }

        // Creates the slot object on first use; later calls reuse it, so fields a missing table
        // row does not overwrite keep their old values.
        if (this.datas[skillSlot] == null) this.datas[skillSlot] = new SkillData();
        this.datas[skillSlot].Init(skillIndex, skillLevel);

        //---------    우리 스킬 셋팅 추가   ---------------

        if (datas[skillSlot].attackType == Global.ATTACKTYPE.DRAG_PIERCE)
        {
            // Any exception thrown while the shape is built is caught and ignored, so Init still
            // completes, and the slot may be left without a preview.
            try
            {
                // Slot 1 uses dragSkill0 and slot 2 uses dragSkill1; slots 0, 3, 4 and 5 never get
                // a drag preview.
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    // A shape is built only if the object has no Drag_Bullet yet. The component
                    // stays on the object, so a later Init of the same slot with another attack
                    // type keeps the first shape.
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            // attackDistance is cut down to a whole number here, so 3.7 becomes 3.
                            // The layer value comes from Get_LayerMask for the slot's target type,
                            // and every target list is allowed.
                            dragBullet.Create_PireceMesh((int)_info.attackDistance, 4, Get_LayerMask(_info.targetType));
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_PireceMesh((int)_info.attackDistance, 4, Get_LayerMask(_info.targetType));
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // DRAG_FAN draws a 90-degree sector in 5-degree steps whose length is the slot's
        // attackDistance.
        if (datas[skillSlot].attackType == Global.ATTACKTYPE.DRAG_FAN)
        {
            try
            {
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            // The heal flag from IsHealType and the layer from Get_LayerMask both
                            // follow the slot's target type, so a healing fan and a damaging fan
                            // get different settings.
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCULARSECTOR
                                             , IsHealType((byte)_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , length: datas[skillSlot].attackDistance
                                             , intervaldregee: 5f
                                             , degree: 90);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCULARSECTOR
                                             , IsHealType((byte)_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , length: datas[skillSlot].attackDistance
                                             , intervaldregee: 5f
                                             , degree: 90);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        // CIRCLE draws a full 360-degree shape. The slot's locationRange is passed as the step
        // argument and attackDistance as the length.
        if (datas[skillSlot].attackType == Global.ATTACKTYPE.CIRCLE)
        {
            try
            {
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCLE
                                             , IsHealType((byte)_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , degree: 360
                                             , intervaldregee: datas[skillSlot].locationRange
                                             , length: datas[skillSlot].attackDistance);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCLE
                                             , IsHealType(_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , degree: 360
                                             , intervaldregee: datas[skillSlot].locationRange
                                             , length: datas[skillSlot].attackDistance); 
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // HEAL_SINGLETARGET draws a full circle in 5-degree steps but limits targets to the MINION
        // list instead of ALL.
        if (datas[skillSlot].attackType == Global.ATTACKTYPE.HEAL_SINGLETARGET)
        {
            try
            {
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCLE
                                             , IsHealType(_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , degree:360
                                             , intervaldregee: 5
                                             , length: datas[skillSlot].attackDistance);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.MINION);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            dragBullet.Create_CircularSectorMesh(Drag_Bullet.DragType.CIRCLE
                                             , IsHealType(_info.targetType)
                                             , Get_LayerMask(_info.targetType)
                                             , degree: 360                                             
                                             , intervaldregee: 5f
                                             , length: datas[skillSlot].attackDistance);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.MINION);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // HORIZON_TIGILIN draws a band whose width is the grid cell size along X and whose height
        // is the slot's attackDistance.
        if (datas[skillSlot].attackType == Global.ATTACKTYPE.HORIZON_TIGILIN)
        {
            try
            {
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            // Read from CellManager when the shape is built, so a later change of
                            // cell size does not resize an existing preview.
                            float max = CellManager.Instance.CellSizeX;
                            dragBullet.Create_VerticalnHorizon(Drag_Bullet.DragType.HORIZON
                                             , Get_LayerMask(_info.targetType)
                                             , width: max  
                                             , height: _info.attackDistance);
                            dragBullet.ClearTarget();     
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            float max = CellManager.Instance.CellSizeX;
                            dragBullet.Create_VerticalnHorizon(Drag_Bullet.DragType.HORIZON
                                             , Get_LayerMask(_info.targetType)
                                             , width: max
                                             , height: _info.attackDistance);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // VERTICAL swaps the roles: width is the slot's attackDistance and height is the grid cell
        // size along Z.
        if (datas[skillSlot].attackType == Global.ATTACKTYPE.VERTICAL)
        {
            try
            {
                if (skillSlot == 1)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill0.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill0.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            float max = CellManager.Instance.CellSizeZ;
                            dragBullet.Create_VerticalnHorizon(Drag_Bullet.DragType.VERTICAL
                                             , Get_LayerMask(_info.targetType)
                                             , width: _info.attackDistance
                                             , height: max);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
                if (skillSlot == 2)
                {
                    SkillData _info = datas[skillSlot];
                    if (dragSkill1.GetComponent<Drag_Bullet>() == null)
                    {
                        Drag_Bullet dragBullet = dragSkill1.AddComponent<Drag_Bullet>();

                        if (!ReferenceEquals(dragBullet, null))
                        {
                            float max = CellManager.Instance.CellSizeZ;
                            dragBullet.Create_VerticalnHorizon(Drag_Bullet.DragType.VERTICAL
                                             , Get_LayerMask(_info.targetType)
                                             , width: _info.attackDistance
                                             , height: max);
                            dragBullet.ClearTarget();
                            dragBullet.AddTarget(Global.TARGETLIST.ALL);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    //============================    Update Method   =============================================

    //-------------------------------------------------------------------------------------
    //  Update Method
    //-------------------------------------------------------------------------------------	
    void Update()
    {
        // Walks the slots from last to first and counts down every non-empty slot's cooldown. The
        // countdown speeds up with the unit's attack speed and with the global unit speed.
        for (int i = MAX_SKILL_CNT - 1; i >= 0; --i)
        {
            SkillData skillData = datas[i];

            // Skips slots never created by Init and slots whose id is 0 after Reset.
            if (ReferenceEquals(skillData, null) || skillData.id == 0)
            {
                continue;
            }

            // Covers the case where the attribute component was not present when Awake ran.
            if (ReferenceEquals(unitAttribute, null))
            {
                unitAttribute = GetComponent<UnitAttribute>();
            }

            // Example: deltaTime 0.02, ATT_SPEED 1.5 and AllUnitSpeed 2 take 0.06 seconds off per
            // frame; 0.05 remaining would become 0, not -0.01.
            skillData.remainCoolTime = Mathf.Max(0f, skillData.remainCoolTime - 
                Time.deltaTime * unitAttribute.ATT_SPEED.NowValue
                * CommanderManager.instance.AllUnitSpeed);
        }
    }

    //============================    Using Skill Method   ===========================

    protected float coolTimeReduceRate;

    // MAIdle
    public bool isAction = true;

    /// <summary>
    /// Starts a skill: marks the slot as in use, restarts its cooldown, spends its mana and stores
    /// the target for OnAttack. It does not call IsAvailable itself, and an out-of-range slot
    /// returns with nothing changed.
    /// </summary>
    public void Use(Transform _targettransform, int skillNum)
    {
        if (skillNum < 0 || skillNum >= MAX_SKILL_CNT)
            return;
        usingSkill = skillNum;

        // Runs before mana is spent, so slot 0 gets the cooldown shortened by coolTimeReduceRate
        // and the other slots get their full coolTime.
        ResetCooltime(skillNum);            // 쿨타임 재저장

        // Net cost clamped to 0..mp: mp 10 with CostdownMp 3 costs 7, CostdownMp 12 costs 0, and a
        // negative CostdownMp can never push the cost above 10.
        int CostMP = Mathf.Clamp(datas[skillNum].mp - datas[skillNum].CostdownMp, 0, datas[skillNum].mp);
        // SendMessage calls SpendMana on components of this GameObject; DontRequireReceiver means
        // nothing fails if no component handles it.
        SendMessage("SpendMana", CostMP, SendMessageOptions.DontRequireReceiver);       // 마나 소모
        this.targetTransform = _targettransform;
    }

    /// <summary>
    /// Restarts cooldowns. The default -1 restarts every slot, 0..5 restarts one, and 6 or more
    /// does nothing. Only slot 0 is shortened by coolTimeReduceRate: coolTime 2 with a rate of 0.25
    /// gives 2 − 0.5 = 1.5 seconds.
    /// </summary>
    public void ResetCooltime(int skillNum = -1)
    {
        if (skillNum >= MAX_SKILL_CNT)
        {
            return;
        }

        if (skillNum < 0)
        {
            for (int i = 0; i < MAX_SKILL_CNT; i++)
            {
                if (i == 0)
                {
                    if (datas != null && datas[i] != null)
                    {
                        // A rate of 1 or more makes this zero or negative; IsAvailable counts that
                        // as ready, and Update raises it to 0 on the next frame.
                        datas[i].remainCoolTime = datas[i].coolTime - (datas[i].coolTime * coolTimeReduceRate);
                    }
                }
                else
                {
                    if (datas != null && datas[i] != null)
                    {
                        datas[i].remainCoolTime = datas[i].coolTime;
                    }
                }
            }
        }
        else if (skillNum == 0)
        {
            if (datas != null && datas[skillNum] != null)
            {
                datas[skillNum].remainCoolTime = datas[skillNum].coolTime - (datas[skillNum].coolTime * coolTimeReduceRate);
            }
        }
        else
        {
            if (datas != null && datas[skillNum] != null)
            {
                datas[skillNum].remainCoolTime = datas[skillNum].coolTime;
            }
        }
    }

    /// <summary>
    /// Returns the highest-numbered slot that passes IsAvailable, so slot 5 is preferred over slot
    /// 0; -1 means none can fire.
    /// </summary>
    public int GetAvailableSkill()
    {
        for (int i = MAX_SKILL_CNT - 1; i >= 0; --i)
        {
            if (IsAvailable(i))
            {
                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// No bounds or null check: a slot outside 0..5 or one never created throws, unlike
    /// GetRemainCooltime.
    /// </summary>
    public float getCoolTime(int skillNum)
    {
        return datas[skillNum].remainCoolTime;
    }

    public float getCoolTimeMax(int skillNum)
    {
        return datas[skillNum].coolTime;
    }

    /// <summary>
    /// Same clamped cost as Use, cast to byte, so a cost above 255 wraps: 300 becomes 44.
    /// </summary>
    public byte getCost(int skillNum)
    {
        int CostMP = Mathf.Clamp(datas[skillNum].mp - datas[skillNum].CostdownMp, 0, datas[skillNum].mp);
        return (byte)CostMP;
    }

    // 스킬 사용가능 여부 확인 : 쿨타임 && 마나 && 사용 중 스킬 여부
    public bool IsAvailable(int skillNum)
    {
        // Checks run in order: real skill, isAction, godMode, cooldown, equipment bypass, mana
        // against the scene's summon gauge, busy state, then target and attack type. The first
        // check that decides returns at once.
        if (datas[skillNum] == null || datas[skillNum].id <= 0 /*진짜 스킬이 아님*/)
            return false;

        if (isAction == false)
            return false;

        if (godMode) return true; // 스킬쿨타임 무시

        if (datas[skillNum].remainCoolTime > 0)
        {
            return false;
        }

        // Units of type ESQUIPMENT are ready whenever the cooldown has run out; the mana, busy and
        // target-type checks are skipped for them.
        if (unitAttribute.UnitType == Global.MINIONTYPE.ESQUIPMENT)
        {
            return true;
        }

        // Energy to compare against; it stays 0 in any scene not listed below, so there only
        // skills whose cost after CostdownMp is 0 or less can pass.
        int TargetMP = 0;
        switch (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene)
        {
            case GameMain.SCENE.BATTLE_CLAN:
                // Reads the current energy from the summon-gauge module of the clan battle UI. If
                // that entry is not a BattleModule_Summon, the as-cast gives null and the energy
                // stays 0.
                BattleModule_Summon battleModule = UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                if (battleModule != null)
                    TargetMP = battleModule.summonCurEnergy;
                break;
            case GameMain.SCENE.BATTLE:
            case GameMain.SCENE.TUTORIAL_BATTLE:
            case GameMain.SCENE.BATTLE_REVENGE:
                // The standard, tutorial and revenge battle scenes all read the same PVEP UI
                // manager's gauge.
                BattleModule_Summon battlePVEP_module = UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                if (battlePVEP_module != null)
                {
                    TargetMP = battlePVEP_module.summonCurEnergy;
                }
                break;
            case GameMain.SCENE.BATTLE_DAILY:
                BattleModule_Summon battledailyModule = UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                if (battledailyModule != null)
                    TargetMP = battledailyModule.summonCurEnergy;
                break;
        }

        // Uses the unclamped difference: mp 10, CostdownMp 3 and energy 6 give 7 > 6, so the skill
        // is refused; energy 7 lets it pass.
        if (datas[skillNum].mp - datas[skillNum].CostdownMp > TargetMP)
        {
            return false;
        }

        // Refuses while another skill is marked in use; a usingSkill of 0 or -1 does not block.
        if (usingSkill > 0)
        {
            return false;
        }

        // overMind 스킬이 적군을 대상으로 펼쳐지므로 
        if (datas[skillNum].targetType == Global.SKILL_TARGETTYPE.ATTACK_ENEMY || datas[skillNum].targetType == Global.SKILL_TARGETTYPE.ATTACK_ALL)
        {
            // Enemy-targeting and all-targeting skills pass only for these drag, area and global
            // attack types; any other attack type with those target types is refused.
            if (datas[skillNum].attackType == Global.ATTACKTYPE.DRAG_PIERCE || datas[skillNum].attackType == Global.ATTACKTYPE.DRAG_FAN
                || datas[skillNum].attackType == Global.ATTACKTYPE.CIRCLE || datas[skillNum].attackType == Global.ATTACKTYPE.ALLSKILL
                || datas[skillNum].attackType == Global.ATTACKTYPE.ALLHEAL || datas[skillNum].attackType == Global.ATTACKTYPE.VERTICAL
                || datas[skillNum].attackType == Global.ATTACKTYPE.HORIZON_TIGILIN)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Bounds-checked cooldown read: an out-of-range slot reports float.MaxValue so callers see it
    /// as never ready. A slot never created still throws.
    /// </summary>
    public float GetRemainCooltime(int skillNum)
    {
        if (skillNum < 0 || skillNum >= MAX_SKILL_CNT)
            return float.MaxValue;

        return datas[skillNum].remainCoolTime;
    }
    //-------------------------------------------------------------------------------------
    //  On Attack Method
    //-------------------------------------------------------------------------------------
    Sample_Unit GetUnit;
    /// <summary>
    /// Same object as GetUnit, kept under its interface type so it can be passed by ref to OnHIT as
    /// the attacker.
    /// </summary>
    IUnitTargetInfomation shooter;

    /// <summary>
    /// Applies a fired skill. It settles the target, computes the damage or heal amount, then
    /// either applies it now for skills with no bullet or spawns the matching BulletManager effect.
    /// targettrs replaces the stored target, and targetvec3 aims a plain bullet at a point.
    /// </summary>
    public void OnAttack(int skillNum, int curseAtk = 0, Transform targettrs = null, float bonuspercent = 0f, Vector3? targetvec3 = null)
    {
        // Only negative slots are rejected; a slot of 6 or more throws at the datas lookup.
        if (skillNum < 0)
            return;


        if (targettrs != null)
        {
            targetTransform = targettrs;
        }

        SkillData skill = datas[skillNum];

        // ALLSKILL and ALLHEAL need no target. Every other attack type returns here unless a
        // target transform or a target position is present.
        if (skill.attackType == Global.ATTACKTYPE.ALLSKILL || skill.attackType == Global.ATTACKTYPE.ALLHEAL)
        {

        }
        else if (targetTransform == null && targetvec3.HasValue == false)
        {
            return;
        }

        // Applies to ALLSKILL and ALLHEAL, which skipped the check above: an enemy-targeting one
        // not located at TARGET still returns without a target.
        if (skill.targetType == Global.SKILL_TARGETTYPE.ATTACK_ENEMY)
        {
            if (skill.locationType != Global.SKILL_LOCATIONTYPE.TARGET && targetTransform == null && targetvec3.HasValue == false)
            {
                return;
            }
        }

        // Found on first use and cached; the same object serves as the shooter passed to hit
        // handlers and as the unit for the OVERALL and blood-absorb paths.
        if (GetUnit == null)
        {
            GetUnit = transform.GetComponent<Sample_Unit>();
            shooter = GetUnit;
        }

        ObscuredInt dikdik;
        // Amount is AP × ap_multiple, cut down to an integer. Example: AP 200 and a multiple of
        // 1.6 give 320; bonuspercent 0.25 then adds round(80) for 400.
        dikdik = (ObscuredInt)(unitAttribute.AP * skill.ap_multiple);
        if (bonuspercent > 0f)
        {
            ObscuredInt calc = (ObscuredInt)Mathf.RoundToInt(dikdik * bonuspercent);
            dikdik += (ObscuredInt)calc;
        }
        // A curseAtk of exactly 1 replaces the amount with 1; any other value keeps the computed
        // amount.
        dikdik = curseAtk == 1 ? (ObscuredInt)curseAtk : dikdik;

        if (GetUnit == null)
        {
            GetUnit = tr.GetComponent<Sample_Unit>();
        }


        // With no bullet, the effect lands in this call and is chosen by location type: TARGET,
        // TARGET_POSITION, an OVERALL skill, or otherwise a sphere around the target.
        if (skill.bulletIndex <= 0)
        {
            if (skill.locationType == Global.SKILL_LOCATIONTYPE.TARGET)
            {
                if (skill.attackType == Global.ATTACKTYPE.HEAL || skill.attackType == Global.ATTACKTYPE.HEAL_SINGLETARGET)
                {
                    if (targetTransform != null)
                    {
                        // A locationRange of 0 heals only the target; otherwise everything
                        // GetSkillTargetTransforms finds around it is healed.
                        if (skill.locationRange == 0)
                        {
                            DragHit_Event dragHit = null;
                            dragHit = targetTransform.GetComponent<DragHit_Event>();

                            if (dragHit != null)
                            {
                                dragHit.OnHeal(dikdik);
                            }

                        }
                        else
                        {
                            Transform[] targets = GetSkillTargetTransforms(targetTransform, skill.targetType, skill.locationType, skill.locationRange);
                            
                            if (targetTransform != null)
                            {
                                DragHit_Event dragHit = null;
                                for (int i = 0; i < targets.Length; i++)
                                {
                                    dragHit = targets[i].GetComponent<DragHit_Event>();
                                    if (dragHit != null)
                                    {
                                        dragHit.OnHeal(dikdik);
                                    }
                                }
                            }
                        }
                    }
                }

                // BOTHPVP hits the target's DragHit_Event. ATTACK_ENEMY first asks the battle
                // controller whether the target is a building object and hits that; otherwise it
                // falls back to the target's DragHit_Event.
                if (skill.targetType == Global.SKILL_TARGETTYPE.BOTHPVP && targetTransform != null)
                {
                    DragHit_Event dragHit = targetTransform.GetComponent<DragHit_Event>();
                    if (dragHit != null)
                    {
                        dragHit.OnHIT(ref shooter, dikdik, null, false);
                    }
                }
                else if (skill.targetType == Global.SKILL_TARGETTYPE.ATTACK_ENEMY){
                    IBattleController battleController = GameMain.Instance.GetBattleController();
                    ObjectBase target = null;
                    if (battleController != null)
                    {
                        target = battleController.GetBuildingObjectFromTransform(targetTransform);
                    }
                    if (target != null)
                    {
                        // If the unit has the BLOODHP expert skill, that skill is given the amount
                        // before the building takes the hit.
                        if (GetUnit.DicExpertBases != null && GetUnit.DicExpertBases.ContainsKey(Global.MINION_ATTR_TYPE.BLOODHP))
                        {                                
                            ((ExpertSkill_BloodAbsorb)GetUnit.DicExpertBases[Global.MINION_ATTR_TYPE.BLOODHP]).OnHitBlood(dikdik);
                        }
                        target.OnHit(dikdik, null, false, false);
                    }
                    else
                    {
                        if (targetTransform != null)
                        {
                            DragHit_Event dragHit = targetTransform.GetComponent<DragHit_Event>();
                            if (dragHit != null)
                            {
                                dragHit.OnHIT(ref shooter, dikdik, null, false);
                            }
                        }
                    }
                    
                }
            }
            else if (skill.locationType == Global.SKILL_LOCATIONTYPE.TARGET_POSITION)
            {
                // TARGET_POSITION needs a transform; a call with only targetvec3 returns here
                // without clearing targetTransform.
                if (targetTransform == null)
                    return;
                // Plain HEAL heals the target alone when locationRange is 0; otherwise it heals
                // around it, but only when the target itself carries a DragHit_Event.
                if (skill.attackType == Global.ATTACKTYPE.HEAL)
                {
                    DragHit_Event dragHit = targetTransform.GetComponent<DragHit_Event>();
                    if (dragHit != null)
                    {
                        if (skill.locationRange == 0)
                        {
                            dragHit.OnHeal(dikdik);
                        }
                        else
                        {
                            Transform[] targets = GetSkillTargetTransforms(targetTransform, skill.targetType, skill.locationType, skill.locationRange);
                            for (int i = 0; i < targets.Length; i++)
                            {
                                // For each found transform, the handler on its parent is used
                                // first and the handler on the transform itself is the fallback.
                                dragHit = targets[i].parent.GetComponent<DragHit_Event>();
                                if (dragHit != null)
                                {
                                    dragHit = targets[i].parent.GetComponent<DragHit_Event>();
                                    if (dragHit != null)
                                    {
                                        dragHit.OnHeal(dikdik);
                                    }
                                }
                                else if (targets[i].GetComponent<DragHit_Event>() != null)
                                {
                                    dragHit = targets[i].GetComponent<DragHit_Event>();
                                    if (dragHit != null)
                                    {
                                        dragHit.OnHeal(dikdik);
                                    }
                                }
                            }
                        }
                    }
                }

                // ATTACK_ONLYCENTER hits only the transform at the centre, whatever the range.
                if (skill.attackType == Global.ATTACKTYPE.ATTACK_ONLYCENTER && targetTransform != null)
                {
                    DragHit_Event dragHit = targetTransform.GetComponent<DragHit_Event>();
                    if (dragHit != null)
                    {
                        dragHit.OnHIT(ref shooter, dikdik, null, false);
                    }
                }

                // ATTACK_POINT with a positive range hits every handler found in the sphere,
                // skipping names containing "deco". The return after it skips the final clearing
                // of targetTransform.
                if (skill.attackType == Global.ATTACKTYPE.ATTACK_POINT && skill.locationRange > 0)
                {
                    Transform[] targets = GetSkillTargetTransforms(targetTransform, skill.targetType, skill.locationType, skill.locationRange);

                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (targets[i].name.Contains("deco"))
                            continue;

                        DragHit_Event dragHit = targets[i].GetComponent<DragHit_Event>();
                        if (dragHit != null)
                        {
                            dragHit.OnHIT(ref shooter, dikdik, null, false);
                        }
                    }
                    return;
                }

                // ATTACK_ONLYBOX with range 0 uses the box query, with attackDistance as the box's
                // half-length along Z; with a positive range it uses the sphere query instead.
                if (skill.attackType == Global.ATTACKTYPE.ATTACK_ONLYBOX && skill.locationRange == 0)
                {
                    Transform[] targets = GetSkillTargetBox(targetTransform, skill.targetType, skill.locationType, skill.attackDistance);
                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (targets[i].name.Contains("deco"))
                            continue;

                        DragHit_Event dragHit = targets[i].GetComponent<DragHit_Event>();
                        if (dragHit != null)
                        {
                            dragHit.OnHIT(ref shooter, dikdik, null, false);
                        }
                    }
                    return;
                }

                if (skill.attackType == Global.ATTACKTYPE.ATTACK_ONLYBOX && skill.locationRange > 0)
                {
                    Transform[] targets = GetSkillTargetTransforms(targetTransform, skill.targetType, skill.locationType, skill.locationRange);

                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (targets[i].name.Contains("deco"))
                            continue;

                        DragHit_Event dragHit = targets[i].GetComponent<DragHit_Event>();
                        if (dragHit != null)
                        {
                            dragHit.OnHIT(ref shooter, dikdik, null, false);
                        }
                    }
                    return;
                }
            }                   
            else if (skill.skillType == Global.SKILL_TYPE.OVERALL)
            {                
                // Chooses the team group by comparing the unit's TargetLayer with the "Defensive"
                // layer: a unit that targets Defensive hits the defensive player's group, and any
                // other unit hits the offensive one.
                PlayerGroup teamGroup = GetUnit.TargetLayer == LayerMask.NameToLayer("Defensive") ? CommanderManager.instance.DefensivePlayer : CommanderManager.instance.OffensivePlayer;
                if (GetUnit != null && teamGroup != null)
                {
                    // ONLY_MINION hits every unit in the group, and WITHOUT_AIR skips units whose
                    // move type is FLY. Every search-info target in the group is then hit whatever
                    // the subtype.
                    if (skill.targetSubType == Global.SkillApplyType.ONLY_MINION)
                    {
                        List<Sample_Unit> allunits = teamGroup.Units;
                        for(int i = 0, cnt = allunits.Count; i < cnt; i++ )
                        {
                            allunits[i].OnHit(dikdik, null, false, false);
                        }
                    }
                    else if (CommanderManager.instance.DefensivePlayer.Units != null && skill.targetSubType == Global.SkillApplyType.WITHOUT_AIR)
                    {
                        List<Sample_Unit> allunits = teamGroup.Units;
                        for (int i = 0, cnt = allunits.Count; i < cnt; i++)
                        {
                            if (allunits[i].Get_MoveType() == Global.UNIT_MOVETYPE.FLY)
                                continue;
                            allunits[i].OnHit(dikdik, null, false, false);
                        }
                    }
                    
                    if (teamGroup.DicSearchInfomations != null)
                    {
                        Dictionary<Global.BldgType, List<IUnitTargetInfomation>>.Enumerator enumerator = teamGroup.DicSearchInfomations.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            List<IUnitTargetInfomation> targets = enumerator.Current.Value;
                            for (int i = 0, cnt = targets.Count; i < cnt; i++)
                            {
                                targets[i].OnHit(dikdik, null, false, false);
                            }
                        }
                    }                    
                }                
            }
            else
            {
                // Any other location type hits every handler found by the sphere query around the
                // target, using locationRange as the radius.
                Transform[] targets = GetSkillTargetTransforms(targetTransform, skill.targetType, skill.locationType, skill.locationRange);
                for(int i = 0, cnt = targets.Length; i < cnt; ++i)
                {
                    DragHit_Event dragHit = targets[i].GetComponent<DragHit_Event>();
                    if (dragHit != null)
                    {
                        dragHit.OnHIT(ref shooter, dikdik, null, false);
                    }
                }               
            }
        }
        else
        {
            // Only the drag types pass their attackDistance to BulletManager as this range; every
            // other type passes 0.
            float clanRange = (skill.attackType == Global.ATTACKTYPE.DRAG_PIERCE || skill.attackType == Global.ATTACKTYPE.DRAG_FAN) ? skill.attackDistance : 0;

            if (skill.attackType == Global.ATTACKTYPE.DRAG_PIERCE)
            {
                // An ACTIVE drag-pierce skill fires one bullet at the target from the "Muzzle"
                // child; any other skill type starts the drag coroutine with no target transform.
                if (skill.skillType == Global.SKILL_TYPE.ACTIVE)
                {
                    BulletManager.Instance.Spawn(tr, targetTransform, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                    GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle").position, skill.attackRandomRadius, skillNum);
                }
                else
                {
                    StartCoroutine(BulletManager.Instance.DragSkill_Spawn(tr, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                    GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle").position, skill.attackRandomRadius, skillNum));
                }
            }
            else if (skill.attackType == Global.ATTACKTYPE.DRAG_FAN)
            {
               // The fan's origin is 2 units ahead of the unit along its own forward axis.
               StartCoroutine( BulletManager.Instance.DragSkill_Spawn(tr, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                tr.transform.position + tr.TransformDirection(0, 0, 2), skill.attackRandomRadius, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.CIRCLE && skill.targetType == Global.SKILL_TARGETTYPE.ATTACK_ENEMY)
            {
                // Enemy circles hit TargetLayer with the computed amount. Heal circles below use
                // the unit's own layer, an amount of 0 and false for the last flag.
                StartCoroutine(BulletManager.Instance.DragSkillCircle_Spawn(this.tr, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                 BulletManager.Instance.dragSkill_position, skill.attackRandomRadius, VVector3.GetVec3(-90f, 0f, 0f), 2.5f, true, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.CIRCLE && skill.targetType == Global.SKILL_TARGETTYPE.HEAL)
            {
                StartCoroutine(BulletManager.Instance.DragSkillCircle_Spawn(this.tr, 0, skill.locationRange, gameObject.layer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                 BulletManager.Instance.dragSkill_position, skill.attackRandomRadius, VVector3.GetVec3(-90f, 0f, 0f), 2.5f, false, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.HEAL_SINGLETARGET)
            {
                // Single-target heals use the circle spawner on the unit's own layer but keep the
                // computed amount.
                StartCoroutine(BulletManager.Instance.DragSkillCircle_Spawn(this.tr, dikdik, skill.locationRange, gameObject.layer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                BulletManager.Instance.dragSkill_position, skill.attackRandomRadius, VVector3.GetVec3(-90f, 0f, 0f), 2.5f, false, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.HEAL)
            {
                // Plain HEAL fires one bullet on the unit's own layer with a fixed 0.1 range, not
                // locationRange.
                BulletManager.Instance.Spawn(tr, targetTransform, dikdik, 0.1f, gameObject.layer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level
                                           , GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle").position, skill.attackRandomRadius, skillNum);
            }
            else if (skill.attackType == Global.ATTACKTYPE.ALLSKILL)
            {
                 // Global attack and global heal both start from the zero vector with the same 2.5
                 // argument, both on TargetLayer.
                 StartCoroutine(BulletManager.Instance.AllAttackSkill_Spawn(this.tr, dikdik, TargetLayer, skill.bulletIndex, skill.buffIndexes, skill.level, 
                     Vector3.zero, 2.5f, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.ALLHEAL)
            {
                StartCoroutine(BulletManager.Instance.AllHealSkill_Spawn(this.tr, dikdik, TargetLayer, skill.bulletIndex, skill.buffIndexes, skill.level, 
                    Vector3.zero, 2.5f, skillNum));
            }
            else if (skill.attackType == Global.ATTACKTYPE.HORIZON_TIGILIN || skill.attackType == Global.ATTACKTYPE.VERTICAL)
            {
                StartCoroutine(BulletManager.Instance.DragSkill_VerticalHorizon_Spawn(this.tr, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level,
                        BulletManager.Instance.rangeCenter, skill.attackRandomRadius, skillNum));
            }
            else
            {
                // Bullet index 22 takes a two-muzzle path, firing from the "Muzzle0" and "Muzzle1"
                // children through Spawn_Multy.
                if (skill.bulletIndex == 22)
                {
                    Vector3 pos0 = GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle0").position;
                    Vector3 pos1 = GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle1").position;
                    StartCoroutine(BulletManager.Instance.Spawn_Multy(tr, targetTransform, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level
                        , pos0, pos1, skill.attackRandomRadius, skillNum));
                }
                else
                {

                    // An explicit target position takes priority over the stored target transform.
                    if (targetvec3.HasValue)
                    {
                        BulletManager.Instance.Spawn(tr, targetvec3.Value, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level
                                                                            , GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle").position, skill.attackRandomRadius, skillNum);
                    }
                    else
                    {
                        // A NullReferenceException raised while spawning is caught, so the attack
                        // ends with no bullet and no error.
                        try
                        {
                            BulletManager.Instance.Spawn(tr, targetTransform, dikdik, skill.locationRange, TargetLayer, skill.bulletIndex, clanRange, skill.buffIndexes, skill.level
                                                        , GlobalFunction.RecursiveFindChildTransform(tr, "Muzzle").position, skill.attackRandomRadius, skillNum);

                        }
                        catch(NullReferenceException)
                        {
                        }
                    }
                }
                
            }
        }
        // Clears the target so a later OnAttack needs a fresh one from Use or targettrs; the early
        // returns above leave it as it was.
        targetTransform = null;
    }

    /// <summary>
    /// Same start-up as Use, without a bounds check and without storing a target: it marks the slot
    /// busy, restarts its cooldown and sends SpendMana with the clamped cost.
    /// </summary>
    public void OnAttackState(int skillNum)
    {
        usingSkill = skillNum;
        ResetCooltime(skillNum);

        int CostMP = Mathf.Clamp(datas[skillNum].mp - datas[skillNum].CostdownMp, 0, datas[skillNum].mp);

        SendMessage("SpendMana", CostMP, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Collects transforms affected around a target. HEAL uses the unit's own layer and
    /// ATTACK_ENEMY uses TargetLayer. HEAL_ALL and ATTACK_ALL return whole lists with no distance
    /// test. For any other target type the layer stays -1, which no collider has, so the result is
    /// empty.
    /// </summary>
    private Transform[] GetSkillTargetTransforms(Transform targetTransform, byte targetType, byte locationType, float radius)
    {
        List<Transform> result = new List<Transform>();

        Vector3 position = targetTransform.position;
        int layer = -1;

        switch (targetType)
        {
            case Global.SKILL_TARGETTYPE.HEAL:
                layer = gameObject.layer;
                break;
            case Global.SKILL_TARGETTYPE.ATTACK_ENEMY:
                layer = TargetLayer;
                break;
            case Global.SKILL_TARGETTYPE.HEAL_ALL:
                // Every child of UnitManager, with no layer or distance filter.
                for (int i = 0; i < UnitManager.Instance.transform.childCount; ++i)
                {
                    result.Add(UnitManager.Instance.transform.GetChild(i));
                }
                return result.ToArray();
            case Global.SKILL_TARGETTYPE.ATTACK_ALL:
                IBattleController battleController = GameMain.Instance.GetBattleController();
                if (battleController != null)
                {
                    ObjectBase[] objects = battleController.GetAllObjectBase();
                    for (int i = 0; i < objects.Length; i++)
                    {
                        result.Add(objects[i].transform);
                    }
                }
                return result.ToArray();
        }

        // SELF centres the sphere on this unit. TARGET_POSITION and every other location type
        // centre it on the target.
        switch (locationType)
        {
            case Global.SKILL_LOCATIONTYPE.SELF:
                position = tr.position;
                break;
            case Global.SKILL_LOCATIONTYPE.TARGET_POSITION:
                position = targetTransform.position;
                break;
        }

        // The query covers all layers; the layer filter is applied in the loop below.
        Collider[] colliders = Physics.OverlapSphere(position, radius);

        for (int i = 0; i < colliders.Length; ++i)
        {
            
            // Colliders whose name contains "bd_" are added as they are; all others add their
            // parent, so a parent can appear more than once if several of its child colliders are
            // hit.
            if (colliders[i].transform.name.Contains("bd_"))
            {
                if (colliders[i].gameObject.layer == layer)
                {
                    result.Add(colliders[i].transform);
                }
            }
            else
            {
                if (colliders[i].gameObject.layer == layer)
                {
                    result.Add(colliders[i].transform.parent);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Collects transforms in an axis-aligned box around the target, with half extents 0.5 by 1 by
    /// atkdistance. Only colliders whose name contains "bd_" are kept.
    /// </summary>
    private Transform[] GetSkillTargetBox(Transform targetTransform, byte targetType, byte locationType, float atkdistance)
    {
        List<Transform> result = new List<Transform>();

        Vector3 position = targetTransform.position;
        int layer = -1;

        switch (targetType)
        {
            case Global.SKILL_TARGETTYPE.HEAL:
                layer = gameObject.layer;
                break;
            case Global.SKILL_TARGETTYPE.ATTACK_ENEMY:
                // Picks the opposite side's layer from the unit's own layer, so this does not
                // depend on TargetLayer.
                if (gameObject.layer == LayerMask.NameToLayer("Offensive"))
                    layer = GlobalFunction.GetLayer("Defensive");
                else
                    layer = GlobalFunction.GetLayer("Offensive");
                break;
        }

        Collider[] colliders = Physics.OverlapBox(position, VVector3.GetVec3(0.5f, 1f, atkdistance), Quaternion.identity, layer);

        for (int i = 0; i < colliders.Length; ++i)
        {
            if (colliders[i].transform.name.Contains("bd_"))
            {
                result.Add(colliders[i].transform);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Adds to the running rate rather than replacing it: 0.1 and then 0.15 give 0.25. Only slot
    /// 0's cooldown in ResetCooltime uses it.
    /// </summary>
    public void AddCoolTimeReduceRate(float coolTimeReduceRate)
    {
        this.coolTimeReduceRate += coolTimeReduceRate;
    }

    // 힐타입 구분 메소드
    public bool IsHealType(byte _value)
    {
        // True for HEAL and HEAL_ALL, false for every other target type, including BOTHPVP.
        return (_value ==  Global.SKILL_TARGETTYPE.HEAL
            ||  _value ==  Global.SKILL_TARGETTYPE.HEAL_ALL ? true : false);
    }

    /// <summary>
    /// Maps a skill target type to a layer for the drag shapes: BOTHPVP and both heal types give
    /// "Offensive", enemy and all-attack types give "Defensive", and anything else gives 0.
    /// </summary>
    public int Get_LayerMask(byte idx)
    {
        switch (idx)
        {
            case Global.SKILL_TARGETTYPE.BOTHPVP:
            case Global.SKILL_TARGETTYPE.HEAL:
            case Global.SKILL_TARGETTYPE.HEAL_ALL:

                return LayerMask.NameToLayer("Offensive");

            case Global.SKILL_TARGETTYPE.ATTACK_ENEMY:
            case Global.SKILL_TARGETTYPE.ATTACK_ALL:
                return LayerMask.NameToLayer("Defensive");

            default:
                return 0;
        }
    }

    /// <summary>
    /// Hides both drag objects and empties every slot, but keeps the datas array, the SkillData
    /// objects and the Drag_Bullet components so Init can fill the slots again.
    /// </summary>
    void Reset()
    {
        if (dragSkill0 != null) dragSkill0.gameObject.SetActive(false);
        if (dragSkill1 != null) dragSkill1.gameObject.SetActive(false);

        for (int i = 0; i < MAX_SKILL_CNT; i++)
        {
            if (this.datas[i] != null)
            {
                this.datas[i].Reset();
            }
        }
    }

    //-------------------------------------------------------------------------------------
    //  Release Method
    //-------------------------------------------------------------------------------------
    public void Release()
    {
        // Unlike Reset, this sets datas itself to null, so Init cannot refill slots until a new
        // array is assigned; Awake does not run again to recreate the drag objects.
        tr = null;
        targetTransform = null;

        usingSkill = -1; // 스킬 사용 처리중 여부
        dragSkill0 = null; // DRAG 스킬 투사체 관련 - "DragSkill0"
        dragSkill1 = null; // DRAG 스킬 투사체 관련 - "DragSkill1"

        if (datas != null)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = null;
            }
            datas = null;
        }
    }


    public Vector3 dragskill_Position;
    /// <summary>
    /// Created in Awake under the drag holder, given a Drag_Bullet by single-slot Init for slot 1
    /// (dragSkill0) or slot 2 (dragSkill1), hidden by Reset and set to null by Release.
    /// </summary>
    GameObject dragSkill0; // DRAG 스킬 투사체 관련 - "DragSkill0"
    GameObject dragSkill1; // DRAG 스킬 투사체 관련 - "DragSkill1"

    public Vector3[] Muzzle;

}
