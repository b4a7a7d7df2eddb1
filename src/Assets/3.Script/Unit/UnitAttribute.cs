/*
 * Holds one unit's combat stats and builds them from the unit table at a given level. Init,
 * EnemyDefence_Init and Set_UnitAttribute fill the stats; Init_Collection or Init_RecordCollection
 * then add bonuses on top. SetHit and OnHit spend the absorb shield before lowering HP. They,
 * Set_HP and OnHeal push each change to the HUD, and OnHit starts death through OnDie, which turns
 * off the collider that the init methods turn back on. Most stats live in attribute objects from
 * AttributeBase (HP, HP_MAX, ATT and so on), each with a NowValue and with fixed and percentage
 * parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UnitAttribute : AttributeBase
{
    private WeakReference unitRoot { get; set; }
    /// <summary>
    /// Makes the WeakReference once, on first read, and never rebuilds it, so if its Target is
    /// collected this returns null from then on.
    /// </summary>
    protected Sample_Unit getSampleUnit
    {
        get
        {
            if( null == unitRoot )
            {
                unitRoot = new WeakReference( GetComponent<Sample_Unit>() );
            }
            return unitRoot.Target as Sample_Unit;
        }
    }

    public bool godMode = false;
    /// <summary>
    /// 유닛 트랜스폼
    /// </summary>
    protected Transform tr;
    public UnitSkill unitSkill;
    /// <summary>
    /// 유닛 ID
    /// </summary>
    protected ObscuredInt id;
    protected ObscuredInt level;
    public int ID { get { return id; } }
    public int Level { get { return level; } }
    /// <summary>
    /// 유닛 타입
    /// </summary>
    protected ObscuredByte unitType;
    protected ObscuredByte rarity;
    public byte UnitType { get { return unitType; } }
    public byte Rarity { get { return rarity; } }
    /// <summary>
    /// 마나
    /// </summary>
    protected ObscuredInt max_mp;
    protected ObscuredInt mp;
    public int MAX_MP { get { return max_mp; } }
    /// <summary>
    /// Reports the base mana plus the addedMp bonus, while MAX_MP holds the base maximum alone.
    /// </summary>
    public int MP { get { return mp + addedMp; } }
    /// <summary>
    /// 이동 타입 : ground / air
    /// </summary>
    protected ObscuredInt ap;
    protected ObscuredByte moveType;
    public byte MoveType { get { return moveType; } }
    /// <summary>
    /// 크기
    /// </summary>
    protected ObscuredByte sizeType;
    /// <summary>
    /// 소환 소요 시간
    /// </summary>
    protected ObscuredInt recallTime;
    protected ObscuredInt recallCost;
    protected ObscuredInt recallCount;
    protected ObscuredInt recovery_cost;
    public byte SizeType { get { return sizeType; } }
    public int RecallTime { get { return recallTime; } }
    public int RecallCost { get { return recallCost; } }
    public int RecallCount { get { return recallCount; } }
    public int RecoveryCost { get { return recovery_cost; } }
    /// <summary>
    /// Reads ATT_DISTANCE, which Init sets from the skill's default attack distance and which
    /// collection bonuses can scale.
    /// </summary>
    public float Range
    {
        get
        {
            return ATT_DISTANCE.NowValue;
        }
    }

    /// <summary>
    /// 대미지 감소
    /// </summary>
    protected ObscuredInt remainAbsorbDamage;
    public ObscuredInt addedMp;

    public List<UserDataManager.Users_Minion.LabAttribute> labAttribute;

    private CapsuleCollider _collider;
    /// <summary>
    /// Looks up the CapsuleCollider on the child named "shape" once and caches it; without that
    /// child, the GetComponent call fails with a null reference.
    /// </summary>
    public CapsuleCollider collider
    {
        get
        {
            if(_collider == null)
            {
                _collider = transform.FindChild("shape").GetComponent<CapsuleCollider>();
            }
            return _collider;
        }
    }

    /// <summary>
    /// Caches the transform and UnitSkill that the init and hit methods use. It also points every
    /// MessageTransfer on a child object, but not on this GameObject, at this transform.
    /// </summary>
    void Awake()
    {
        tr = transform;
        unitSkill = GetComponent<UnitSkill>();

        MessageTransfer[] messageTransfers = GetComponentsInChildren<MessageTransfer>();
        for (int i = 0; i < messageTransfers.Length; ++i)
        {
            if (messageTransfers[i].gameObject != gameObject)
            {
                messageTransfers[i].SetReceiver(tr);
            }
        }
    }

    /// <summary>
    /// 이동여부 체크
    /// </summary>
    void SetTraversableTags()
    {
        // Builds the Seeker's traversable-tag bitmask from sizeType and then sizes the first
        // BoxCollider found on this object or its children.
        Seeker seeker = GetComponent<Seeker>();
        float scale = 1.0f;

        if (seeker == null) return;
        // Bit 0 is always set, and smaller units get more bits: SMALL gives mask 15 (bits 0 to 3),
        // MEDIUM gives 13, LARGE gives 9. An unknown size keeps mask 1 and scale 1.
        seeker.traversableTags = 1; // Walkable
        switch (sizeType)
        {
            case (int)EGlobal.UnitSize.SMALL:  // Small
                seeker.traversableTags |= 1 << 1; // Small
                seeker.traversableTags |= 1 << 2; // Medium
                seeker.traversableTags |= 1 << 3; // Large
                scale = 1.0f;
                break;
            case (int)EGlobal.UnitSize.MEDIUM:  // Medium
                seeker.traversableTags |= 1 << 2; // Medium
                seeker.traversableTags |= 1 << 3; // Large
                scale = 1.5f;
                break;
            case (int)EGlobal.UnitSize.LARGE:  // Large
                seeker.traversableTags |= 1 << 3; // Large
                scale = 2.0f;
                break;
        }

        // The scale becomes a cube edge, so a MEDIUM unit gets a box of 1.5 x 1.5 x 1.5. This step
        // is skipped when there is no Seeker, because of the early return.
        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
        if (colliders.Length > 0)
            colliders[0].size = Vector3.one * scale;
    }



    /// <summary>
    /// Fully rebuilds the unit for battle: Reset, table stats scaled by level, skill setup by unit
    /// type, movement tags and collider. decreaseHP starts the unit with damage already taken, and
    /// layer matters only to avatars in record playback.
    /// </summary>
    public void Init(int unitIdx, int unitLevel, int decreaseHP, int layer)
    {
        Reset();

        TableUnit tUnit = TableManager.Instance.Get<TableUnit>();
        TableUnit.Data unitData = tUnit.GetData(unitIdx);

        id = unitIdx;
        level = unitLevel;
        unitType = unitData.unit_type;
        rarity = unitData.rarity;

        // Level scaling is base + increase * (level - 1). With hp 100, hp_increase 10 and level 3,
        // HP_MAX is 120, and with decreaseHP 20 the unit starts at 100 HP.
        HP_MAX.Init(unitData.hp + unitData.hp_increase * (level - 1));
        HP.Init(HP_MAX.NowValue - decreaseHP);
        max_mp = unitData.mp + unitData.mp_increase * (level - 1);
        mp = max_mp;

        ATT.Init(unitData.ap + unitData.ap_increase * (level - 1));
        moveType = unitData.move_type;
        // The table stores move speed in hundredths, so 250 becomes 2.5.
        MOVE_SPEED.Init(unitData.move_speed * 0.01f);
        sizeType = unitData.size;

        recallTime = unitData.recall_time;
        recallCost = unitData.recall_cost;
        recallCount = unitData.recall_cnt;
        recovery_cost = unitData.recovery_cost;

        REDUCE_DAMAGE.Init(0);
        ATT_SPEED.Init(1.0f);
        addedMp = 0;

        int s_idx = 0;
        // Skill slot 0 must be set up before ATT_DISTANCE, because the range comes from that
        // skill's DefaultAttackDistance.
        this.unitSkill.Init(s_idx, unitData.skill_idx[s_idx], unitLevel);

        ATT_DISTANCE.Init(this.unitSkill.DefaultAttackDistance);

        switch (unitType)
        {
            case (int)EGlobal.UnitType.COMMANDER:

                break;
            case (int)EGlobal.UnitType.AVATAR:
                if(JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
                {
                    if (layer == LayerMask.NameToLayer("Offensive"))
                    {
                        // In playback the Offensive avatar first gets the table skills at default
                        // levels (slot 0 at the unit level, the rest at 1). Recorded skills then
                        // overwrite slots 1 onward. skill_Lv is indexed in step with skill_Idx.
                        if (CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.skill_Idx != null)
                        {
                            int[] skill_Idx = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.skill_Idx;
                            int[] skill_Lv = CommanderManager.instance.recordManager.recordGroup.Header.Offensive.avatar.skill_Lv;

                            // default
                            this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });

                            for (int i = 0; i < skill_Idx.Length; ++i)
                            {
                                this.unitSkill.Init(i + 1, skill_Idx[i], skill_Lv[i]);
                            }
                        }
                    }
                    break;
                }

                // In the OTHER_USER scene this block is skipped, so the avatar keeps only its
                // slot-0 skill.
                if (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.OTHER_USER)
                {
                    if (!JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills.ContainsKey(unitIdx))
                    {
                        // default
                        this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });
                        break;
                    }

                    // Walks table slots 1 to the end and overrides only the slots the user owns a
                    // skill for; other slots keep whatever UnitSkill already holds.
                    while (++s_idx < unitData.skill_idx.Length)
                    {
                        int skill_idx = unitData.skill_idx[s_idx];

                        if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[unitIdx].ContainsKey(skill_idx))
                        {
                            UserDataManager.Users_Avatar_Skill skill = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[unitIdx][skill_idx];
                            this.unitSkill.Init(s_idx, skill.Skill_IDX, skill.Skill_Level);
                        }
                    }
                }
                break;
            case (int)EGlobal.UnitType.MINION:
                this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });
                break;
        }

        SetTraversableTags();
        // recall_time is in milliseconds, so 1500 schedules RecallComplete 1.5 seconds later.
        Invoke("RecallComplete", unitData.recall_time * 0.001f);

        // Turns the collider back on, since OnDie turns it off.
        collider.enabled = true;
    }

    /// <summary>
    /// Same stat setup as Init, but it does not call Reset or clear addedMp, so earlier state
    /// carries over. Avatars get full default skills only in record playback on the Offensive or
    /// Defensive layer; otherwise they keep just slot 0.
    /// </summary>
    public void EnemyDefence_Init(int unitIdx, int unitLevel, int decreaseHP, int layer)
    {
        TableUnit tUnit = TableManager.Instance.Get<TableUnit>();
        TableUnit.Data unitData = tUnit.GetData(unitIdx);

        id = unitIdx;
        level = unitLevel;
        unitType = unitData.unit_type;
        rarity = unitData.rarity;

        HP_MAX.Init(unitData.hp + unitData.hp_increase * (level - 1));
        HP.Init(HP_MAX.NowValue - decreaseHP);
        max_mp = unitData.mp + unitData.mp_increase * (level - 1);
        mp = max_mp;
        moveType = unitData.move_type;
        ATT.Init(unitData.ap + unitData.ap_increase * (level - 1));
        MOVE_SPEED.Init(unitData.move_speed * 0.01f);
        sizeType = unitData.size;
        recallTime = unitData.recall_time;
        recallCost = unitData.recall_cost;
        recallCount = unitData.recall_cnt;
        recovery_cost = unitData.recovery_cost;

        int s_idx = 0;
        this.unitSkill.Init(s_idx, unitData.skill_idx[s_idx], unitLevel);
        REDUCE_DAMAGE.Init(0);
        ATT_SPEED.Init(1.0f);
        ATT_DISTANCE.Init(this.unitSkill.DefaultAttackDistance);

        switch (unitType)
        {
            case (int)EGlobal.UnitType.COMMANDER:

                break;
            case (int)EGlobal.UnitType.AVATAR:
                if (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
                {
                    if (layer == LayerMask.NameToLayer("Offensive"))
                    {
                        this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });
                    }
                    else if(layer == LayerMask.NameToLayer("Defensive"))
                    {
                        this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });
                    }
                    break;
                }
                break;
            case (int)EGlobal.UnitType.MINION:
                this.unitSkill.Init(unitData.skill_idx, new int[] { unitLevel, 1, 1, 1, 1, 1 });
                break;
        }

        SetTraversableTags();
        Invoke("RecallComplete", unitData.recall_time * 0.001f);

        collider.enabled = true;
    }

    /// <summary>
    /// Fills the stats alone, for a unit not placed in battle: HP starts full, ATT_DISTANCE is 0,
    /// and no skills are set up and the collider is not touched. It returns this so calls can be
    /// chained.
    /// </summary>
    public UnitAttribute Set_UnitAttribute(int unitIdx, int unitLevel)
    {
        Reset();

        TableUnit tUnit = TableManager.Instance.Get<TableUnit>();
        TableUnit.Data unitData = tUnit.GetData(unitIdx);

        id = unitIdx;
        level = unitLevel;
        unitType = unitData.unit_type;
        rarity = unitData.rarity;

        HP_MAX.Init(unitData.hp + unitData.hp_increase * (level - 1));
        HP.Init(HP_MAX.NowValue);
        max_mp = unitData.mp + unitData.mp_increase * (level - 1);
        mp = max_mp;

        ATT.Init(unitData.ap + unitData.ap_increase * (level - 1));
        moveType = unitData.move_type;
        MOVE_SPEED.Init(unitData.move_speed * 0.01f);
        sizeType = unitData.size;

        recallTime = unitData.recall_time;
        recallCost = unitData.recall_cost;
        recallCount = unitData.recall_cnt;
        recovery_cost = unitData.recovery_cost;

        REDUCE_DAMAGE.Init(0);
        ATT_SPEED.Init(1.0f);
        ATT_DISTANCE.Init(0);

        SetTraversableTags();
        Invoke("RecallComplete", unitData.recall_time * 0.001f);
        return this;
    }

    /// <summary>
    /// Copies each entry into a new LabAttribute through SetData with {Idx, Value1, Value2}, so the
    /// stored list does not share objects with the input. A null input leaves the current list
    /// unchanged, and an empty one clears it.
    /// </summary>
    public void Set_LabAttribue(List<UserDataManager.Users_Minion.LabAttribute> labs)
    {
        if(labs != null)
        {
            if(this.labAttribute == null)
            {
                this.labAttribute = new List<UserDataManager.Users_Minion.LabAttribute>();
            }

            this.labAttribute.Clear();

            for (int i = 0; i < labs.Count; ++i)
            {
                UserDataManager.Users_Minion.LabAttribute t = new UserDataManager.Users_Minion.LabAttribute();

                t.SetData(new int[] {labs[i].Idx, labs[i].Value1, labs[i].Value2});

                this.labAttribute.Add(t);
            }
        }
    }

    /// <summary>
    /// Adds the user's avatar or minion collection bonuses to the current stats. Each call adds
    /// again, so two calls apply the bonuses twice. The dictionary indexer throws if any listed key
    /// is missing.
    /// </summary>
    public void Init_Collection(bool isAvatar)
    {
        Dictionary<Global.COLLECTIONTYPE, ObscuredInt> dic = null;
       
        if(isAvatar)
            dic = JalroRio.GlobalBase<UserDataManager>.Instance.dicAvatarCollectionData;
        else
            dic = JalroRio.GlobalBase<UserDataManager>.Instance.dicMinionCollectionData;

        //BATTLE_ATTACK_POWER
        ATT.FixValue += dic[Global.COLLECTIONTYPE.UCol_Atk];

 
        // Percentage entries are in units of 1/10000, so 500 adds 0.05 to PctValue.
        ATT.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkPct] * 0.0001f);

        //BATTLE_ATTACK_SPEED
        ATT_SPEED.FixValue += dic[Global.COLLECTIONTYPE.UCol_AtkSpd];

        ATT_SPEED.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkSpdPct] * 0.0001f);

        // Only minions get the HP bonus. HP_MAX is then re-initialised from its boosted NowValue,
        // and HP is set to that new maximum, which also heals any damage already taken.
        if (!isAvatar)
        {
            //BATTLE_MAX_HP
            HP_MAX.FixValue += dic[Global.COLLECTIONTYPE.UCol_HP];

            HP_MAX.PctValue += (dic[Global.COLLECTIONTYPE.UCol_HPPct] * 0.0001f);

            HP_MAX.Init(HP_MAX.NowValue);
            HP.NowValue = HP_MAX.NowValue;
        }

        //BATTLE_MOVE_SPEED
        MOVE_SPEED.FixValue += dic[Global.COLLECTIONTYPE.UCol_Move];

        MOVE_SPEED.PctValue += (dic[Global.COLLECTIONTYPE.UCol_MovePct] * 0.0001f);

        //BATTLE_ATTACK_RANGE_PER
        ATT_DISTANCE.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkRanPct] * 0.0001f);

        //BATTLE_HEAL
        HEAL.FixValue += dic[Global.COLLECTIONTYPE.UCol_Heal];

        HEAL.PctValue += (dic[Global.COLLECTIONTYPE.UCol_HealPct] * 0.0001f);
    }

    /// <summary>
    /// Does the same as Init_Collection, but with the bonus table passed in (as used for recorded
    /// data) instead of the user's own; a null table adds nothing.
    /// </summary>
    public void Init_RecordCollection(Dictionary<Global.COLLECTIONTYPE, int> dic, bool isAvatar)
    {
        if (dic == null) return;
        
        //BATTLE_ATTACK_POWER
        ATT.FixValue += dic[Global.COLLECTIONTYPE.UCol_Atk];

        ATT.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkPct] * 0.0001f);

        //BATTLE_ATTACK_SPEED
        ATT_SPEED.FixValue += dic[Global.COLLECTIONTYPE.UCol_AtkSpd];

        ATT_SPEED.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkSpdPct] * 0.0001f);

        if (!isAvatar)
        {
            //BATTLE_MAX_HP
            HP_MAX.FixValue += dic[Global.COLLECTIONTYPE.UCol_HP];

            HP_MAX.PctValue += (dic[Global.COLLECTIONTYPE.UCol_HPPct] * 0.0001f);

            HP_MAX.Init(HP_MAX.NowValue);
            HP.NowValue = HP_MAX.NowValue;
        }

        //BATTLE_MOVE_SPEED
        MOVE_SPEED.FixValue += dic[Global.COLLECTIONTYPE.UCol_Move];

        MOVE_SPEED.PctValue += (dic[Global.COLLECTIONTYPE.UCol_MovePct] * 0.0001f);

        //BATTLE_ATTACK_RANGE_PER
        ATT_DISTANCE.PctValue += (dic[Global.COLLECTIONTYPE.UCol_AtkRanPct] * 0.0001f);

        //BATTLE_HEAL
        HEAL.FixValue += dic[Global.COLLECTIONTYPE.UCol_Heal];

        HEAL.PctValue += (dic[Global.COLLECTIONTYPE.UCol_HealPct] * 0.0001f);
    }

    /// <summary>
    /// 소환 완료 함수
    /// </summary>
    void RecallComplete()
    {
    }

    /// <summary>
    /// 대미지 처리
    /// </summary>
    /// <param name="damage"></param>
    public int SetHit(int damage)
    {
        // Returns the damage actually applied. It is 0 in god mode or when HP is already 0 or
        // less, and the unit is never sent to death here.
        if (godMode)
        {
            return 0;
        }

        if ((int)HP.NowValue <= 0)
        {
            return 0;
        }

        // The absorb shield soaks damage first. With a shield of 30, a hit of 50 leaves 20 damage
        // and a shield of 0; with a shield of 80, the same hit leaves a shield of 30 and no
        // damage.
        if (remainAbsorbDamage >= damage)
        {
            remainAbsorbDamage = remainAbsorbDamage - damage;
            damage = 0;
        }
        else
        {
            damage = damage - remainAbsorbDamage;
            remainAbsorbDamage = 0;
        }

        // Passes the damage through REDUCE_DAMAGE by writing it and reading it back, so the amount
        // used is whatever that attribute reports.
        REDUCE_DAMAGE.NowValue = damage;
        damage = REDUCE_DAMAGE.NowValue;

        HP.NowValue = HP.NowValue - damage;

        UIHUD hud = UIManager.Instance.Get<UIHUD>();
        if (hud != null)
        {
            if (CompareTag("Avatar"))
            {
                DamageHUD.instance.call_HUDLabel(DamageHUD.HUDTYPE.AVATAR_SUFFER, damage, tr, 3.0f);
            }

            // The bar maximum is the larger of HP and HP_MAX, so an overhealed unit never shows a
            // bar past full.
            hud.SetHpUnit(tr, HP.NowValue, Mathf.Max(HP.NowValue, HP_MAX.NowValue), UIHUDHp.HPTYPE.UNIT);
        }

        return damage;
    }

    /// <summary>
    /// The HUD is refreshed only while HP stays above 0; setting 0 or less changes HP silently.
    /// </summary>
    public void Set_HP(int _hp)
    {
        HP.NowValue = _hp;

        if ((int)HP.NowValue > 0)
        {
            UIHUD hud = UIManager.Instance.Get<UIHUD>();
            if (hud != null)
            {
                hud.SetHpUnit(tr, HP.NowValue, Mathf.Max(HP.NowValue, HP_MAX.NowValue), UIHUDHp.HPTYPE.UNIT);
            }
        }
    }

    /// <summary>
    /// Works like SetHit for godMode, dead units and the shield, but skips REDUCE_DAMAGE and also
    /// handles death and the hit effect.
    /// </summary>
    public void OnHit(int damage)
    {
        if (godMode)
        {
            return;
        }

        if ((int)HP.NowValue <= 0)
        {
            return;
        }

        if (remainAbsorbDamage >= damage)
        {
            remainAbsorbDamage = remainAbsorbDamage - damage;
            damage = 0;
        }
        else
        {
            damage = damage - remainAbsorbDamage;
            remainAbsorbDamage = 0;
        }

        HP.NowValue = HP.NowValue - damage;

        UIHUD hud = UIManager.Instance.Get<UIHUD>();
        if (hud != null)
        {
            if (CompareTag("Avatar"))
            {
                DamageHUD.instance.call_HUDLabel(DamageHUD.HUDTYPE.AVATAR_SUFFER, damage, tr, 3.0f);
            }

            hud.SetHpUnit(tr, HP.NowValue, Mathf.Max(HP.NowValue, HP_MAX.NowValue), UIHUDHp.HPTYPE.UNIT);
        }

        if ((int)HP.NowValue <= 0)
        {
            // In record playback a lethal hit stops here and sends no OnDie. Outside playback,
            // OnDie goes to every script on this GameObject, including this class's own OnDie.
            if (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
            {
                return;
            }
            SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // A surviving unit needs a StateEffect component, since its result is not
            // null-checked.
            GetComponent<StateEffect>().OnHit(damage);
        }
    }


    /// <summary>
    /// Heals only when a HUD exists and only units tagged Avatar or Minion; HP is clamped to the
    /// range 0 to HP_MAX.
    /// </summary>
    public void OnHeal(int heal)
    {
        UIHUD hud = UIManager.Instance.Get<UIHUD>();
        if (hud != null)
        {
            if (CompareTag("Avatar"))
            {
                HP.NowValue = Mathf.Clamp(HP.NowValue + heal, 0, HP_MAX.NowValue);
                hud.SetHpUnit(tr, HP.NowValue, Mathf.Max(HP.NowValue, HP_MAX.NowValue), UIHUDHp.HPTYPE.AVATAR);
            }


            if (CompareTag("Minion"))
            {
                // Minion heals go through the HEAL attribute, so collection heal bonuses change
                // the amount, while avatar heals apply the raw value.
                HEAL.Init(heal);

                //힐팩터 적용
                heal = HEAL.NowValue;

                HP.NowValue = Mathf.Clamp(HP.NowValue + heal, 0, HP_MAX.NowValue);
                hud.SetHpUnit(tr, HP.NowValue, Mathf.Max(HP.NowValue, HP_MAX.NowValue), UIHUDHp.HPTYPE.UNIT);
            }
        }
    }

    public void OnDie()
    {
        collider.enabled = false;
    }

    /// <summary>
    /// Does not touch this unit's mp. It subtracts the mana through the battle controller, and does
    /// nothing when there is no controller.
    /// </summary>
    void SpendMana(int mana)
    {
        IBattleController controller = JalroRio.GlobalBase<GameMain>.Instance.GetBattleController();
        if (null != controller)
        {
            controller.SetPlusMP(-mana);
        }
    }

    void GainMana(int mana)
    {
        // Caps mana at max_mp; addedMp is not counted toward the cap.
        mp = Mathf.Min((mp + mana), max_mp);
    }

    void SetArbsorbDamage(int arbsorbDamage)
    {
        // Replaces any remaining shield instead of adding to it.
        remainAbsorbDamage = arbsorbDamage;
    }

    /// <summary>
    /// Drops the cached transform, skill and lab list before Reset, so Init must run again before
    /// hits or heals are used.
    /// </summary>
    public void Release()
    {
        tr = null;
        unitSkill = null;

        labAttribute = null;
        Reset();
    }
}
