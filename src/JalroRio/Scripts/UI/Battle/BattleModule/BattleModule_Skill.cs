/*
 * Wraps one skill button in the battle UI. A constructor finds the button's cost label and fill
 * sprite, reads the skill row from TableUnitSkill, and shows its icon and level-scaled cost. It
 * also attaches a PressedButton whose input mode depends on the skill's attack type. The owner
 * then calls OnUpdate to grey the button and show cooldown progress for slot Num,
 * SetColliderEnable to block touches, and OnRelease when done.
 */
using UnityEngine;
using System;
using JalroRio;

public class SkillBtnData
{
    public PressedButton PressedBtn;
    public UIButton SkillBtn;
    public UILabel costLabel;
    public UISprite Filled;
    public int Num;

    /// <summary>
    /// Takes the skill level from the selected avatar's saved skills, keyed by the avatar's
    /// Unit_IDX and the table row's idx. The parameter order differs from the other constructor:
    /// here skillidx comes before num.
    /// </summary>
    public SkillBtnData(Action<bool> callback, Transform tr, int skillidx, int num)
    {
        this.SkillBtn = tr.GetComponent<UIButton>();
        this.costLabel = SkillBtn.transform.FindChild("CostLabel").GetComponent<UILabel>();
        this.Filled = SkillBtn.transform.FindChild("FiledSprite").GetComponent<UISprite>();
        this.Num = num;
        UserDataManager.Users_Avatar USER_AVATAR = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
        TableUnitSkill.Data dataUnitSkill = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(skillidx);
        UserDataManager.Users_Avatar_Skill USER_AVATAR_SKILL = GlobalBase<UserDataManager>.Instance.users_avatar_skills[USER_AVATAR.Unit_IDX][dataUnitSkill.idx];
        this.PressedBtn = SetBtnSkillData(callback, SkillBtn, costLabel, USER_AVATAR_SKILL.Skill_Level, dataUnitSkill);
    }

    /// <summary>
    /// For callers that already know the level, so no user data is read; the arguments are num,
    /// then skillidx, then skilllevel.
    /// </summary>
    public SkillBtnData(Action<bool> callback, Transform tr,int num, int skillidx, int skilllevel)
    {
        this.SkillBtn = tr.GetComponent<UIButton>();
        this.costLabel = SkillBtn.transform.FindChild("CostLabel").GetComponent<UILabel>();
        this.Filled = SkillBtn.transform.FindChild("FiledSprite").GetComponent<UISprite>();
        this.Num = num;
        TableUnitSkill.Data dataUnitSkill = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(skillidx);
        PressedBtn = SetBtnSkillData(callback, SkillBtn, costLabel, skilllevel, dataUnitSkill);
    }
    /// <summary>
    /// Hides the button and returns null when no table row exists. Otherwise the attack type picks
    /// the PressedButton mode: the two ALLON types give NONEDRAG, RAIN_FIXED and CIRCLE give FIXED,
    /// STRAIGHTCURVE and BEELINE_MOVING give MOVING, and the two CURVE_PART types give VERTICAL or
    /// HORIZON. Any other attack type leaves the button shown with no PressedButton set up and
    /// returns null.
    /// </summary>
    private PressedButton SetBtnSkillData(Action<bool> callBack, UIButton btnAvatarSkill, UILabel lblCost, int skilllevel, TableUnitSkill.Data dataUnitSkill) {

        PressedButton PressedBtn = null;

        if (dataUnitSkill != null)
        {
            UISprite spriteSkillIcon = btnAvatarSkill.transform.FindChild("IconSprite").GetComponent<UISprite>();
            spriteSkillIcon.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(dataUnitSkill.atlas);
            spriteSkillIcon.spriteName = dataUnitSkill.sprite_name;
            // Cost grows linearly with level: need_mp + (level - 1) * need_mp_increase. For
            // example, base 100 with increase 20 at level 3 gives 140, and level 1 shows the base
            // cost. The format adds thousands separators, so 1200 shows as "1,200".
            lblCost.text = string.Format("{0:#,##0}", (int)dataUnitSkill.need_mp + (skilllevel - 1) * (int)dataUnitSkill.need_mp_increase);
            btnAvatarSkill.gameObject.SetActive(true);

            if ((dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_ALLON_FIXED ||
                                dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_ALLON_MOVING))
            {
                // Reuses a PressedButton already on the object, so rebuilding a button does not
                // stack extra components; each branch below does the same.
                PressedBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
                if (PressedBtn == null)
                {
                    PressedBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
                }
                PressedBtn.selectType = PressedButton.TYPE.NONEDRAG;
                PressedBtn.pressedCallback = callBack;
            }
            else if (dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_RAIN_FIXED || dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_CIRCLE)
            {
                PressedBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
                if (PressedBtn == null)
                {
                    PressedBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
                }
                PressedBtn.selectType = PressedButton.TYPE.FIXED;
                PressedBtn.pressedCallback = callBack;
            }
            else if (dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_STRAIGHTCURVE || dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_BEELINE_MOVING)
            {
                PressedBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
                if (PressedBtn == null)
                {
                    PressedBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
                }
                PressedBtn.selectType = PressedButton.TYPE.MOVING;
                PressedBtn.pressedCallback = callBack;
            }
            else if (dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_CURVE_PART_VERTICAL)
            {
                PressedBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
                if (PressedBtn == null)
                {
                    PressedBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
                }
                PressedBtn.selectType = PressedButton.TYPE.VERTICAL;
                PressedBtn.pressedCallback = callBack;
            }
            else if (dataUnitSkill.attack_type == (int)TableUnitSkill.AttackType.AT_CURVE_PART_HORIZONTAL)
            {
                PressedBtn = btnAvatarSkill.gameObject.GetComponent<PressedButton>();
                if (PressedBtn == null)
                {
                    PressedBtn = btnAvatarSkill.gameObject.AddComponent<PressedButton>();
                }
                PressedBtn.selectType = PressedButton.TYPE.HORIZON;
                PressedBtn.pressedCallback = callBack;
            }
        }
        else
        {
            btnAvatarSkill.gameObject.SetActive(false);
        }

        return PressedBtn;
    }

    /// <summary>
    /// Num is the slot index that UnitManager uses, not the table skill index. While the skill is
    /// unavailable, the fill shows current cooldown over max cooldown, for example 3 of 10 gives
    /// 0.3; once the skill is available, the fill is cleared to 0.
    /// </summary>
    public void OnUpdate()
    {
        this.SkillBtn.isEnabled = SingletonBase<UnitManager>.Instance.IsAvailableAvatarSkill(this.Num);

        if (SkillBtn.isEnabled == false)
        {
            float TOTAL_TIME = SingletonBase<UnitManager>.Instance.getSkillCoolTimeMax(this.Num);
            float CURRENT_TIME = SingletonBase<UnitManager>.Instance.getSkillCoolTime(this.Num);
            float value = CURRENT_TIME / TOTAL_TIME;
            Filled.fillAmount = value;
        }
        else
        {
            Filled.fillAmount = 0;
        }
    }

    /// <summary>
    /// Clears SkillBtn, so OnUpdate and SetColliderEnable must not be called afterwards.
    /// </summary>
    public void OnRelease()
    {
        if (PressedBtn != null)
        {
            PressedBtn.Release();
        }
        SkillBtn = null;
        costLabel = null;
    }

    public void SetColliderEnable(bool enable)
    {
        // Does nothing when the button has no Collider.
        if (SkillBtn.GetComponent<Collider>())
            SkillBtn.GetComponent<Collider>().enabled = enable;
    }
}
