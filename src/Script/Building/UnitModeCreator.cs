/*
 * Builds a unit's combat behaviour by putting mode components on its GameObject and registering
 * each with the unit. Set_Mode picks, from the unit's name, one search module, one or two move
 * modules, a die module and an attack module, plus a circle for two minions. Each helper reuses a
 * component the unit already has, or adds one, and then hands it to Add_Condition under a
 * UNIT_MODE slot. Set_ExpertMode runs separately: it walks the unit's lab attributes, filters them
 * by scene and battle mode, and passes each one to Get_Expert, which adds the matching
 * expert-skill component.
 */
using Assets.Script.Unit.Mode.ExpertSkill;
using JalroRio;
using UnityEngine;

/// <summary>
/// Holds no fields, so one instance can configure any number of units. Every method works only on
/// the Sample_Unit passed in.
/// </summary>
public class UnitCreate
{
    /// <summary>
    /// Search kinds that AddModuleSearch turns into components under TARGETSEARCH. Only Target and
    /// SKY load the AI table's search lists and damage bonuses into their component.
    /// </summary>
    public enum ModuleSearch
    {
        Healer,
        Target,
        NonTarget,
        SKY,
        DropDown,
        SKY_Healer,
    }

    /// <summary>
    /// Movement kinds. AddModuleMove registers PointMove under POINTMOVE and every other value
    /// under TARGETMOVE. SKYStrightMove also activates and registers a shadow under SHADOW.
    /// </summary>
    public enum ModuleMove
    {
        TargetMove,
        StraightMove,
        PointMove,
        SKYStrightMove,
        HealerMove,
        DropDownMove,
    }

    /// <summary>
    /// Attack kinds. Besides its component, each one sets an animation type through
    /// Add_AnimationType. MinionAttack sets the minion type and all the others set the avatar type.
    /// </summary>
    public enum ModuleAttack
    {
        AvatarAttack,
        MinionAttack,
        HealerAttack,
        SkyAttack,
        ExplosionAttack,
    }

    /// <summary>
    /// Circles that AddModuleCircle builds as a child object of the unit. Set_Mode uses Sacrifice
    /// for MinionSacrifice and Revive for MinionPhoenix.
    /// </summary>
    public enum ModuleCircle
    {
        Avatar,
        Sacrifice,      // 제물
        Revive,         // 부활
    }

    /// <summary>
    /// Set_Mode pairs SkyDie with every unit that uses SKYStrightMove. All other units,
    /// MinionNemesis included, get Basic.
    /// </summary>
    public enum ModuleDie
    {
        Basic,
        SkyDie,
    }

    public enum ModuleShadow
    {
        SKY,
    }

    /// <summary>
    /// Entry point that wires a unit from its name. A Unit_Hit is first put on the "shape/model"
    /// child if it has none, so that child must exist. The modules are then added in a fixed order:
    /// search, move or moves, die, attack, and a circle where one applies. A non-null searchList
    /// replaces the AI table's first search list, but only for the Target and SKY searches.
    /// </summary>
    public void Set_Mode(ref Global.UnitName unmae, ref Sample_Unit sunit, ref UnitAttribute attribute, ref TableAI.Data aiData, ref Global.DEF_UNIT_TYPE unittype, ref Global.SearchType[] searchList)
    {
        //타격판정 넣어요.
        if (((Component)sunit.transform.FindChild("shape/model")).GetComponent<Unit_Hit>() == null)
            ((Component)sunit.transform.FindChild("shape/model")).gameObject.AddComponent<Unit_Hit>();

        // Any name without a case falls to default. Default gets the same set as the avatars:
        // target search, target and point move, basic die and avatar attack.
        switch (unmae)
        {
            case Global.UnitName.AvatarSeth:
            case Global.UnitName.AvatarBlackeyes:
            case Global.UnitName.AvatarTetrium:
                // Avatars get two move modules. TargetMove is registered under TARGETMOVE and
                // PointMove under POINTMOVE, so the two do not share a slot.
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionRedpriest:
            case Global.UnitName.MinionBluepriest:
                // Priests use the heal search, healer move and healer attack. AddModuleAttack
                // still gives the healer attack the avatar animation type.
                AddModuleSearch(UnitCreate.ModuleSearch.Healer, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.HealerMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.HealerAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionShieldman:
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);

                // The shield approach component is added only when the unit has a "shape/Collider"
                // child and no such component yet. A unit without that child simply goes without
                // it, and repeat calls do not stack it.
                Transform mbol = sunit.transform.FindChild("shape/Collider");
                if (mbol != null && sunit.GetComponent<UnitApproch_ShieldMan>() == null)
                {
                    sunit.gameObject.AddComponent<UnitApproch_ShieldMan>();
                }
                break;

            case Global.UnitName.MinionWrollingbuga:
            case Global.UnitName.MinionWrollingbugb:
                // The rolling bugs take a non-target search with straight movement. They get no
                // point move, unlike the other ground units here.
                AddModuleSearch(UnitCreate.ModuleSearch.NonTarget, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.StraightMove, ref sunit, ref unittype);       // Target Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionPhoenix:
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);
                // The revive circle comes after the attack module. AddModuleCircle creates it,
                // with its event zone, only when the unit has no circle yet.
                AddModuleCircle(UnitCreate.ModuleCircle.Revive, ref sunit);
                break;

            case Global.UnitName.MinionSacrifice:
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);
                // The sacrifice circle and its event zone are added only if no AvatarSpawnCircle
                // already exists anywhere under the unit.
                AddModuleCircle(UnitCreate.ModuleCircle.Sacrifice, ref sunit);
                break;

            case Global.UnitName.MinionRaycannon:
                // Sky units pair the SKY search with SKYStrightMove, which also sets up the shadow
                // on "shape/Quad". Their point move comes from AddModuleSKYPointMove, which adds
                // UnitMode_SkyPointMove instead of UnitMode_PositionMove.
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionDenemesis:
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionHummingbird:
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionHommingbird:
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionRunedragon:
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionRunedragon2:
                AddModuleSearch(UnitCreate.ModuleSearch.SKY, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionGoblin01:
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                // The goblin searches and moves like a ground unit but takes the sky point move
                // and the explosion attack. Its die module stays Basic.
                AddModuleSKYPointMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.ExplosionAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionNemesis:
                // Nemesis has a single move module, the drop-down move, and no point move. It
                // pairs the basic die with the sky attack.
                AddModuleSearch(UnitCreate.ModuleSearch.DropDown, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.DropDownMove, ref sunit, ref unittype);
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.SkyAttack, ref sunit, ref unittype);
                break;

            case Global.UnitName.MinionLilly:
                // Lilly mixes the sky heal search and sky straight move (with its shadow) with the
                // ordinary PositionMove point move and the healer attack.
                AddModuleSearch(UnitCreate.ModuleSearch.SKY_Healer, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.SKYStrightMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.SkyDie, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.HealerAttack, ref sunit, ref unittype);
                break;

            default:
                AddModuleSearch(UnitCreate.ModuleSearch.Target, ref sunit, ref unittype, ref aiData, ref searchList);
                AddModuleMove(UnitCreate.ModuleMove.TargetMove, ref sunit, ref unittype);       // Target Move
                AddModuleMove(UnitCreate.ModuleMove.PointMove, ref sunit, ref unittype);        // Pos Move
                AddMoudleDie(UnitCreate.ModuleDie.Basic, ref sunit, ref unittype);
                AddModuleAttack(UnitCreate.ModuleAttack.AvatarAttack, ref sunit, ref unittype);
                break;
        }
    }

    /// <summary>
    /// Adds or reuses the search component for msearch and registers it under TARGETSEARCH. Target
    /// and SKY also configure the component from the AI data: the first search list, its bonus
    /// damage, then the second list with its damage. The other search kinds take no AI data at all.
    /// A value with no case adds nothing.
    /// </summary>
    private void AddModuleSearch(ModuleSearch msearch, ref Sample_Unit sunit, ref Global.DEF_UNIT_TYPE unitType, ref TableAI.Data aiData, ref Global.SearchType[] searchList)
    {
        switch (msearch)
        {
            case ModuleSearch.Target:
                UnitMode_TargetSearch m1 = sunit.GetComponent<UnitMode_TargetSearch>();
                if (m1 == null)
                {
                    m1 = sunit.gameObject.AddComponent<UnitMode_TargetSearch>();
                }
                // The ?? operator gives a caller-supplied list priority. For example, a null
                // searchList makes the component take aiData.search_1 instead.
                m1.Order(searchList ?? aiData.search_1);
                m1.Set_BonusDamageValue(aiData.search_1_dmg);
                // The second search fields are passed by reference, so Search2Info may assign them
                // in the caller's aiData itself.
                m1.Search2Info(ref aiData.search_2, ref aiData.search_2_dmg);
                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m1, unitType);
                break;

            case ModuleSearch.NonTarget:
                UnitMode_NoneSearch m2 = sunit.GetComponent<UnitMode_NoneSearch>();
                if (m2 == null)
                    m2 = sunit.gameObject.AddComponent<UnitMode_NoneSearch>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m2, unitType);
                break;

            case ModuleSearch.Healer:
                UnitMode_TargetSearch_Heal m3 = sunit.GetComponent<UnitMode_TargetSearch_Heal>();
                if (m3 == null)
                    m3 = sunit.gameObject.AddComponent<UnitMode_TargetSearch_Heal>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m3, unitType);
                break;

            case ModuleSearch.SKY:
                UnitMode_SkySearch m4 = sunit.GetComponent<UnitMode_SkySearch>();
                if (m4 == null)
                {
                    m4 = sunit.gameObject.AddComponent<UnitMode_SkySearch>();
                }
                // Same configuration sequence as the Target case, so both searches see the same
                // list precedence and bonus values.
                m4.Order(searchList ?? aiData.search_1);
                m4.Set_BonusDamageValue(aiData.search_1_dmg);
                m4.Search2Info(ref aiData.search_2, ref aiData.search_2_dmg);
                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m4, unitType);
                break;

            case ModuleSearch.DropDown:
                UnitMode_DropDownSearch m5 = sunit.GetComponent<UnitMode_DropDownSearch>();
                if (m5 == null)
                {
                    m5 = sunit.gameObject.AddComponent<UnitMode_DropDownSearch>();
                }
                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m5, unitType);
                break;

            case ModuleSearch.SKY_Healer:
                UnitMode_SkySearch_Heal m6 = sunit.GetComponent<UnitMode_SkySearch_Heal>();
                if (m6 == null)
                {
                    m6 = sunit.gameObject.AddComponent<UnitMode_SkySearch_Heal>();
                }
                sunit.Add_Condition(Global.UNIT_MODE.TARGETSEARCH, m6, unitType);
                break;
        }
    }

    /// <summary>
    /// Registers UnitMode_SkyPointMove under POINTMOVE, where AddModuleMove would use
    /// UnitMode_PositionMove. Any mmove other than PointMove returns at once and adds nothing.
    /// </summary>
    private void AddModuleSKYPointMove(ModuleMove mmove, ref Sample_Unit sunit, ref Global.DEF_UNIT_TYPE unitType)
    {
        if (mmove != UnitCreate.ModuleMove.PointMove) return;

        UnitMode_SkyPointMove m1 = sunit.GetComponent<UnitMode_SkyPointMove>();
        if (m1 == null)
            m1 = sunit.gameObject.AddComponent<UnitMode_SkyPointMove>();

        sunit.Add_Condition(Global.UNIT_MODE.POINTMOVE, m1, unitType);
    }

    /// <summary>
    /// Adds or reuses the movement component for mmove and registers it. Only PointMove uses the
    /// POINTMOVE slot; every other case uses TARGETMOVE.
    /// </summary>
    private void AddModuleMove(ModuleMove mmove, ref Sample_Unit sunit, ref Global.DEF_UNIT_TYPE unitType)
    {
        switch (mmove)
        {
            case ModuleMove.TargetMove:
                UnitMode_TargetMove m1 = sunit.GetComponent<UnitMode_TargetMove>();
                if (m1 == null)
                    m1 = sunit.gameObject.AddComponent<UnitMode_TargetMove>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, m1, unitType);
                break;

            case ModuleMove.StraightMove:
                UnitMode_StraightMove m2 = sunit.GetComponent<UnitMode_StraightMove>();
                if (m2 == null)
                    m2 = sunit.gameObject.AddComponent<UnitMode_StraightMove>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, m2, unitType);
                break;

            case ModuleMove.PointMove:
                UnitMode_PositionMove m3 = sunit.GetComponent<UnitMode_PositionMove>();
                if (m3 == null)
                    m3 = sunit.gameObject.AddComponent<UnitMode_PositionMove>();

                sunit.Add_Condition(Global.UNIT_MODE.POINTMOVE, m3, unitType);
                break;

            case ModuleMove.SKYStrightMove:
                UnitMode_SkyStraightMove m4 = sunit.GetComponent<UnitMode_SkyStraightMove>();
                if (m4 == null)
                    m4 = sunit.gameObject.AddComponent<UnitMode_SkyStraightMove>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, m4, unitType);

                // The shadow is first looked for on the unit itself, then on the "shape/Quad"
                // child, where it is added if missing. So that child must exist unless the unit
                // already carries the shadow.
                UnitMode_AirShadow shadow = sunit.GetComponent<UnitMode_AirShadow>();
                if (shadow == null)
                {
                    GameObject obj = ((Component)sunit.transform.FindChild("shape/Quad")).gameObject;
                    shadow = obj.GetComponent<UnitMode_AirShadow>();

                    if (shadow == null)
                    {
                        shadow = obj.AddComponent<UnitMode_AirShadow>();
                    }
                }

                ((Component)shadow).gameObject.SetActive(true);
                // The Quad object is activated first, so a shadow left inactive by earlier use is
                // shown again before it is registered under SHADOW.
                sunit.Add_Condition(Global.UNIT_MODE.SHADOW, shadow, unitType);
                // trs is pointed at the shadow component itself, so setting enabled right after
                // switches this same component on.
                shadow.trs = shadow;
                shadow.trs.enabled = true;

                break;

            case ModuleMove.HealerMove:
                UnitMode_HealerMove m5 = sunit.GetComponent<UnitMode_HealerMove>();
                if (m5 == null)
                    m5 = sunit.gameObject.AddComponent<UnitMode_HealerMove>();

                sunit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, m5, unitType);
                break;

            case ModuleMove.DropDownMove:
                UnitMode_DropdownMove m6 = sunit.GetComponent<UnitMode_DropdownMove>();
                if (m6 == null)
                {
                    m6 = sunit.gameObject.AddComponent<UnitMode_DropdownMove>();
                }
                sunit.Add_Condition(Global.UNIT_MODE.TARGETMOVE, m6, unitType);
                break;
        }
    }

    /// <summary>
    /// Adds or reuses the die component and registers it under DIE. SkyDie takes the place of the
    /// Basic die for units that use SKYStrightMove.
    /// </summary>
    private void AddMoudleDie(ModuleDie mdie, ref Sample_Unit sunit, ref Global.DEF_UNIT_TYPE unitType)
    {
        switch (mdie)
        {
            case ModuleDie.Basic:
                UnitMode_Die m1 = sunit.GetComponent<UnitMode_Die>();
                if (m1 == null)
                    m1 = sunit.gameObject.AddComponent<UnitMode_Die>();

                sunit.Add_Condition(Global.UNIT_MODE.DIE, m1, unitType);
                break;

            case ModuleDie.SkyDie:
                UnitMode_SkyDie m2 = sunit.GetComponent<UnitMode_SkyDie>();
                if (m2 == null)
                    m2 = sunit.gameObject.AddComponent<UnitMode_SkyDie>();

                sunit.Add_Condition(Global.UNIT_MODE.DIE, m2, unitType);
                break;
        }
    }

    /// <summary>
    /// Registers the attack component under ATTACK, then sets the unit's animation type. That type
    /// comes from the attack kind, not from unitType. For example, a priest's HealerAttack gives
    /// DEF_UNIT_TYPE_AVATAR.
    /// </summary>
    private void AddModuleAttack(ModuleAttack matk, ref Sample_Unit sunit, ref Global.DEF_UNIT_TYPE unitType)
    {
        switch (matk)
        {
            case ModuleAttack.AvatarAttack:
                UnitMode_AvatarAttack m1 = sunit.GetComponent<UnitMode_AvatarAttack>();
                if (m1 == null)
                    m1 = sunit.gameObject.AddComponent<UnitMode_AvatarAttack>();

                sunit.Add_Condition(Global.UNIT_MODE.ATTACK, m1, unitType);
                sunit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);
                break;

            case ModuleAttack.MinionAttack:
                UnitMode_MinionAttack m2 = sunit.GetComponent<UnitMode_MinionAttack>();
                if (m2 == null)
                    m2 = sunit.gameObject.AddComponent<UnitMode_MinionAttack>();

                sunit.Add_Condition(Global.UNIT_MODE.ATTACK, m2, unitType);
                sunit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION);
                break;

            case ModuleAttack.HealerAttack:
                UnitMode_HealerAttack m3 = sunit.GetComponent<UnitMode_HealerAttack>();
                if (m3 == null)
                    m3 = sunit.gameObject.AddComponent<UnitMode_HealerAttack>();

                sunit.Add_Condition(Global.UNIT_MODE.ATTACK, m3, unitType);
                sunit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);
                break;

            case ModuleAttack.SkyAttack:
                UnitMode_SkyAttack m4 = sunit.GetComponent<UnitMode_SkyAttack>();
                if (m4 == null)
                    m4 = sunit.gameObject.AddComponent<UnitMode_SkyAttack>();

                sunit.Add_Condition(Global.UNIT_MODE.ATTACK, m4, unitType);
                sunit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);
                break;

            case ModuleAttack.ExplosionAttack:
                UnitMode_ExplosionAttack m5 = sunit.GetComponent<UnitMode_ExplosionAttack>();
                if (m5 == null)
                    m5 = sunit.gameObject.AddComponent<UnitMode_ExplosionAttack>();

                sunit.Add_Condition(Global.UNIT_MODE.ATTACK, m5, unitType);
                sunit.Add_AnimationType(Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR);
                break;
        }
    }

    /// <summary>
    /// Both circle cases first look for an AvatarSpawnCircle anywhere under the unit. A new
    /// "Circle" object is built only when none exists, so repeat calls keep a single circle.
    /// </summary>
    private void AddModuleCircle(ModuleCircle mcircle, ref Sample_Unit sunit)
    {
        switch (mcircle)
        {
            case ModuleCircle.Avatar:

                break;

            case ModuleCircle.Sacrifice:
                AvatarSpawnCircle ascSC = sunit.GetComponentInChildren<AvatarSpawnCircle>();
                if (ascSC == null)
                {
                    GameObject nObj = new GameObject("Circle");
                    ascSC = nObj.AddComponent<AvatarSpawnCircle>();
                    // The circle is parented to the unit before its mesh is built and activated.
                    // Sacrifice passes 2f and num 2 with the Sacrifice material.
                    ascSC.SetParent(sunit.transform);

                    int num = 2;
                    ascSC.Create_CircleMesh(360f, 2f, num, true, AvatarSpawnCircle.Circle_Material.Sacrifice);
                    ((Component)ascSC).gameObject.SetActive(true);

                    // The sacrifice zone is added only together with a freshly made circle, on
                    // that circle's object. It takes the unit's layer.
                    if (nObj.GetComponent<UnitEventZone_Sacrifice>() == null)
                    {
                        UnitEventZone_Sacrifice uez = nObj.AddComponent<UnitEventZone_Sacrifice>();
                        ((Component)uez).gameObject.layer = sunit.gameObject.layer;
                    }
                }
                break;

            case ModuleCircle.Revive:
                AvatarSpawnCircle ascRV = sunit.GetComponentInChildren<AvatarSpawnCircle>();
                if (ascRV == null)
                {
                    GameObject nObj = new GameObject("Circle");
                    ascRV = nObj.AddComponent<AvatarSpawnCircle>();

                    // Revive passes 3f and num 3 with the Revive material, where Sacrifice passes
                    // 2f and 2.
                    int num = 3;
                    ascRV.SetParent(sunit.transform);
                    ascRV.Create_CircleMesh(360f, 3f, num, true, AvatarSpawnCircle.Circle_Material.Revive);
                    ((Component)ascRV).gameObject.SetActive(true);
                }

                // Unlike Sacrifice, the revive zone is checked on its own. When a circle already
                // exists but no child has the zone, the zone is added to that existing circle's
                // object with the unit's layer.
                UnitEventZone_Revive zoneRV = sunit.GetComponentInChildren<UnitEventZone_Revive>();
                if (zoneRV == null)
                {
                    UnitEventZone_Revive uez = ((Component)ascRV).gameObject.AddComponent<UnitEventZone_Revive>();
                    ((Component)uez).gameObject.layer = sunit.gameObject.layer;
                }

                break;
        }
    }

    /// <summary>
    /// Applies the unit's lab attributes as expert skills. In the RECORD_PLAY scene every entry
    /// goes straight to Get_Expert with no filter, then the method returns. Otherwise each entry's
    /// table row decides through Battle_Type whether the current battle mode admits it. A null
    /// labAttribute list applies nothing.
    /// </summary>
    public void Set_ExpertMode(ref Sample_Unit sunit)
    {
        if (GameMain.Instance.CurrentScene == GameMain.SCENE.RECORD_PLAY)
        {
            if (sunit.GetAttribute.labAttribute != null)
            {
                for (int i = 0; i < sunit.GetAttribute.labAttribute.Count; i++)
                {
                    Get_Expert(ref sunit, sunit.GetAttribute.labAttribute[i].Idx, sunit.GetAttribute.labAttribute[i].Value1, sunit.GetAttribute.labAttribute[i].Value2);
                }
            }
            return;
        }

        if (sunit.GetAttribute.labAttribute != null)
        {
            for (int i = 0; i < sunit.GetAttribute.labAttribute.Count; i++)
            {
                // The row is read here only for the filter. Get_Expert looks the same idx up again
                // to choose the skill.
                TableUnitLabAttr.Data labData = TableManager.Instance.Get<TableUnitLabAttr>().GetData(sunit.GetAttribute.labAttribute[i].Idx);
                if (labData == null)
                {
                    // A missing table row ends the whole loop, not just this entry. For example,
                    // if entry 1 of 3 has no row, entries 1 and 2 are both skipped.
                    break;
                }
                // PVE rows apply in PVE, DEFENCE and DAILY. PVP rows apply in PVP, CVC, REVENGE
                // and REPLAY. Any other Battle_Type matches no case and is skipped.
                switch (labData.Battle_Type)
                {
                    case BattleType.PVE:
                        {
                            if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVE ||
                                BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.DEFENCE ||
                                BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.DAILY)
                            {
                                Get_Expert(ref sunit, sunit.GetAttribute.labAttribute[i].Idx, sunit.GetAttribute.labAttribute[i].Value1, sunit.GetAttribute.labAttribute[i].Value2);
                            }
                        }
                        break;
                    case BattleType.PVP:
                        {
                            if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVP ||
                                BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.CVC ||
                                BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.REVENGE ||
                                BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.REPLAY)
                            {
                                Get_Expert(ref sunit, sunit.GetAttribute.labAttribute[i].Idx, sunit.GetAttribute.labAttribute[i].Value1, sunit.GetAttribute.labAttribute[i].Value2);

                                // Only PVP and REVENGE report to the record manager, and the
                                // report sits inside the loop with the full list. So a unit with 3
                                // admitted PVP entries calls Add_LabAttribue 3 times, each time
                                // with all its attributes.
                                if (BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.PVP ||
                                     BattleManager.Instance.battleMode == UIResult_Manager.BattleMode.REVENGE)
                                    CommanderManager.instance.recordManager.Add_LabAttribue(sunit.Get_Idx(), sunit.GetAttribute.labAttribute);
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the lab row for idx and adds a new expert-skill component chosen by its Attr_Type.
    /// The component is set up through Init with an object array. Most skills receive { idx, value2
    /// }; INVINCIBLE and SEALTH receive only { idx }.
    /// </summary>
    public void Get_Expert(ref Sample_Unit _unit, int idx, int value1, int value2)
    {
        TableUnitLabAttr.Data labData = TableManager.Instance.Get<TableUnitLabAttr>().GetData(idx);
        if (labData == null)
        {
            // A missing row only logs an error and returns, so the unit gets no skill for this
            // idx.
            Debug.LogError("IDX : " + idx + "____특수기능 데이터 읽기 오류.!!!!!");
            return;
        }

        // m stays null for an Attr_Type without a case, so nothing is registered. AddComponent
        // runs on each call, so applying the same attribute twice puts two components on the unit.
        IExpertBase m = null;

        switch (labData.Attr_Type)
        {
            case Global.MINION_ATTR_TYPE.BLOODHP:
                m = _unit.gameObject.AddComponent<ExpertSkill_BloodAbsorb>();
                m.Init(new object[] { idx, value2 });
                break;

            case Global.MINION_ATTR_TYPE.DEF_SHIELD:
                m = _unit.gameObject.AddComponent<ExpertSkill_DefShieldPct>();
                m.Init(new object[] { idx, value2 });
                break;

            case Global.MINION_ATTR_TYPE.INVINCIBLE:
                m = _unit.gameObject.AddComponent<ExpertSkill_Invincible>();
                m.Init(new object[] { idx });
                break;

            case Global.MINION_ATTR_TYPE.SEALTH:
                m = _unit.gameObject.AddComponent<ExpertSkill_Stealth>();
                m.Init(new object[] { idx });
                break;

            case Global.MINION_ATTR_TYPE.HPUP:
                m = _unit.gameObject.AddComponent<ExpertSkill_HPPct>();
                m.Init(new object[] { idx, value2 });
                break;

            case Global.MINION_ATTR_TYPE.ATKUP:
                m = _unit.gameObject.AddComponent<ExpertSkill_AtkPct>();
                m.Init(new object[] { idx, value2 });
                break;

            case Global.MINION_ATTR_TYPE.MOVESPDUP:
                m = _unit.gameObject.AddComponent<ExpertSkill_MovePct>();
                m.Init(new object[] { idx, value2 });
                break;

            case Global.MINION_ATTR_TYPE.ATKSPDUP:
                m = _unit.gameObject.AddComponent<ExpertSkill_AtkSpdPct>();
                m.Init(new object[] { idx, value2 });
                break;
        }

        // The skill is registered, keyed by Attr_Type, only after Init has run. The unit therefore
        // receives an already configured component.
        if (m != null)
            _unit.Add_ExpertSkill(labData.Attr_Type, m);
    }
}
