/*
 * Confirmation popup for raising an avatar's level. SetLevelUpPopup reads the unit row and the
 * level row first. If the unit is missing or already at its maximum level, the popup backs out
 * through the manager's event stack. Otherwise it stores the avatar and level, fills the UI
 * through Refresh, shows itself and clears the manager's IsProcessing flag. Refresh puts current
 * stats next to next-level stats, both computed linearly from a base value and a per-level
 * increase, and flags the lime price when the user cannot afford it. The confirm button forwards
 * to the model, the back button pops the manager's stack, and PostClose drops the table rows and
 * clears IsProcessing again.
 */
using System.Collections.Generic;

public class LevelUpPopUp : JalroRio.UIObjectBase
{
    private UILabel lblName;
    private UISprite imgAvatar;
    private UILabel lblLevel;
    private UIButton btnLevelUp;
    private UICard.UIItemInfo itemInfo;
    
    private int avatarIdx;
    private int level;
    private TableUnit.Data unitData;
    private TableLevel.Data levelData;

    /// <summary>
    /// Stat kinds mapped to the widgets under BeforeGrid, plus the name label; the AfterGrid map
    /// below has no AvatarName key, so asking it for a name would throw KeyNotFoundException.
    /// </summary>
    private IDictionary<Global.AvatarInfoType, IStatType> dicStatTypes;
    private IDictionary<Global.AvatarInfoType, IStatType> dicAfterStatTypes;

    private AvatarManagement_Model Model { get { return AvatarManagement_Manager.instance.Model; } }

    public IDictionary<Global.AvatarInfoType, IStatType> DicStatTypes
    {
        get
        {
            if (dicStatTypes == null)
            {
                dicStatTypes = new Dictionary<Global.AvatarInfoType, IStatType>(new FastEnumIntEqualityComparer<Global.AvatarInfoType>());

                // Children are found by fixed path on first access only; if a path is renamed in
                // the prefab, FindChild returns null and the GetComponent call throws.
                dicStatTypes.Add(Global.AvatarInfoType.AvatarName, transform.FindChild("Anim/Content/lblName").GetComponent<AvatarText_Type>());
                dicStatTypes.Add(Global.AvatarInfoType.AvatarLevel, transform.FindChild("Anim/Content/Stat/BeforeGrid/level").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.Hp, transform.FindChild("Anim/Content/Stat/BeforeGrid/hp").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.Ap, transform.FindChild("Anim/Content/Stat/BeforeGrid/ap").GetComponent<AvatarStat_ValueType>());
                dicStatTypes.Add(Global.AvatarInfoType.AttrLv, transform.FindChild("Anim/Content/Stat/BeforeGrid/attr").GetComponent<AvatarStat_ValueType>());
            }

            return dicStatTypes;
        }
    }

    public IDictionary<Global.AvatarInfoType, IStatType> DicAfterStatTypes
    {
        get
        {
            if (dicAfterStatTypes == null)
            {
                dicAfterStatTypes = new Dictionary<Global.AvatarInfoType, IStatType>(new FastEnumIntEqualityComparer<Global.AvatarInfoType>());

                dicAfterStatTypes.Add(Global.AvatarInfoType.AvatarLevel, transform.FindChild("Anim/Content/Stat/AfterGrid/level").GetComponent<AvatarStat_ValueType>());
                dicAfterStatTypes.Add(Global.AvatarInfoType.Hp, transform.FindChild("Anim/Content/Stat/AfterGrid/hp").GetComponent<AvatarStat_ValueType>());
                dicAfterStatTypes.Add(Global.AvatarInfoType.Ap, transform.FindChild("Anim/Content/Stat/AfterGrid/ap").GetComponent<AvatarStat_ValueType>());
                dicAfterStatTypes.Add(Global.AvatarInfoType.AttrLv, transform.FindChild("Anim/Content/Stat/AfterGrid/attr").GetComponent<AvatarStat_ValueType>());
            }

            return dicAfterStatTypes;
        }
    }

    protected override void Init()
    {
        // The lookups run only while IsInit is false, so SetLevelUpPopup can call Init on every
        // open.
        if (IsInit.Equals(false))
        {
            base.Init();

            var _trans = transform;
            lblName = _trans.FindChild("Anim/Content/lblName").GetComponent<UILabel>();
            imgAvatar = _trans.FindChild("Anim/Content/Slot/imgAvatar").GetComponent<UISprite>();
            lblLevel = _trans.FindChild("Anim/Content/Slot/lblLevel").GetComponent<UILabel>();

            // 레벨업 버튼
            btnLevelUp = _trans.FindChild("Anim/Content/btnLevelUp").GetComponent<UIButton>();
            // Existing click handlers are cleared first, so OnClickLevelUp is the only action on
            // the button.
            btnLevelUp.onClick.Clear();
            btnLevelUp.onClick.Add(new EventDelegate(OnClickLevelUp));
            itemInfo = btnLevelUp.transform.FindChild("Price").GetComponent<UICard.UIItemInfo>();
        }
    }

    public void SetLevelUpPopup(int avatarIdx, int level)
    {
        Init();
        unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avatarIdx);
        levelData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(level);
        // levelData is fetched before this check. With unit_level_max 30, a request at level 30
        // closes instead of opening, since no next level exists.
        if (unitData==null|| level>=unitData.unit_level_max)
        {
            // IsProcessing is cleared on both the abort path and the open path, so the manager is
            // never left blocked.
            AvatarManagement_Manager.instance.IsProcessing = false;
            OnClickBack();
            return;
        }
        this.avatarIdx = avatarIdx;
        this.level = level;
        
        unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(avatarIdx);
        Refresh();
        
        gameObject.SetActive(true);
        AvatarManagement_Manager.instance.IsProcessing = false;
        Open(true);
    }

    public override void Refresh()
    {
        base.Refresh();

        string avatarfaceSprite = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData(avatarIdx).sprite_name_face;
        imgAvatar.spriteName = avatarfaceSprite;
        lblLevel.text = level.ToString();

        DicStatTypes[Global.AvatarInfoType.AvatarName].Set(unitData.name);
        DicStatTypes[Global.AvatarInfoType.AvatarLevel].Set(level.ToString());

        var hpStat = DicStatTypes[Global.AvatarInfoType.Hp];
        // GetLevelStat with hp 100, hp_increase 10 and level 5 gives 100 + 4 × 10 = 140, and the
        // after column at level 6 gives 150.
        var hp = GetLevelStat((int)unitData.hp, (int)unitData.hp_increase, level);
        hpStat.Set(hp.ToString());

        var apStat = DicStatTypes[Global.AvatarInfoType.Ap];
        var ap = GetLevelStat((int)unitData.ap, (int)unitData.ap_increase, level);
        apStat.Set(ap.ToString());

        // The attribute level is shown as the avatar level itself.
        DicStatTypes[Global.AvatarInfoType.AttrLv].Set(level.ToString());

        var afterLevel = level + 1;
        DicAfterStatTypes[Global.AvatarInfoType.AvatarLevel].Set(afterLevel.ToString());
        DicAfterStatTypes[Global.AvatarInfoType.Hp].Set(GetLevelStat((int)unitData.hp, (int)unitData.hp_increase, afterLevel).ToString());
        DicAfterStatTypes[Global.AvatarInfoType.Ap].Set(GetLevelStat((int)unitData.ap, (int)unitData.ap_increase, afterLevel).ToString());
        DicAfterStatTypes[Global.AvatarInfoType.AttrLv].Set(afterLevel.ToString());

        // The comparison is strict, so holding exactly the needed lime counts as lacking: with a
        // cost of 500 and Lime 500, isLacking is true. The cost comes from the current level's
        // row.
        var isLacking = !(levelData.avatar_need_lime < JalroRio.GlobalBase<UserDataManager>.Instance.users.Lime);
        itemInfo.SetData_Price(Global.EDEF_ITEM_TYPE.LIME, levelData.avatar_need_lime, isLacking);
    }

    /// <summary>
    /// Level 1 returns the base value unchanged; each further level adds one increment.
    /// </summary>
    private int GetLevelStat(int baseVal, int incVal, int level)
    {
        return baseVal + (level - 1) * incVal;
    }

    private void OnClickLevelUp()
    {
        // The current level is passed, not the next one.
        Model.OnClickLevelUp(avatarIdx, level);
    }

    public override void OnClickBack()
    {
        // Back goes through the manager's event stack rather than closing the popup directly.
        AvatarManagement_Manager.instance.Event_Pop();
    }

    protected override void PostClose()
    {
        unitData = null;
        levelData = null;

        AvatarManagement_Manager.instance.IsProcessing = false;
    }
}
