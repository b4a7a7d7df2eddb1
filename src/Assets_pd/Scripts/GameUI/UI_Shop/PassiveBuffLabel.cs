/*
 * Fills a small set of buff labels, each with a title, description and icon, from passive skill
 * rows, and slides them in or out with their NguiAnim. Add_Buff builds the label list on first use
 * from two child objects and writes skill i into label i. passivedInfo_Render and OnRelease then
 * act on that same list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassiveBuffLabel : MonoBehaviour {
    UIGrid grid;
    List<BuffGroupText> listBuffLabels;
    Transform labelObject;

    /// <summary>
    /// Holds references to one label's child components. Copies of the struct share those
    /// components, so setting text through a copy changes the visible label.
    /// </summary>
    struct BuffGroupText
    {
        public NguiAnim anim;
        public UILabel titleLabel;
        public UILabel descLabel;
        public UISprite iconSprite;
        
        public BuffGroupText(Transform trs)
        {
            titleLabel = trs.FindChild("name Label").GetComponent<UILabel>();
            descLabel = trs.FindChild("desc Label").GetComponent<UILabel>();
            iconSprite = trs.FindChild("Sprite").GetComponent<UISprite>();
            anim = trs.GetComponent<NguiAnim>();
        }
        
        public void Set_BuffLabel(string title, string desc, string iconname)
        {
            titleLabel.text = title;
            descLabel.text = desc;
            iconSprite.spriteName = iconname;
        }
        
        public void OnRelease()
        {
            anim = null;
            titleLabel = null;
            descLabel = null;
            iconSprite =null;
        }
    }

    /// <summary>
    /// Skill i is written to label i, and the list is filled with two labels. When lv is passed,
    /// its levels are used; without it, each level comes from the user's avatar skill data, keyed
    /// first by unit_idx and then by skill idx.
    /// </summary>
    public void Add_Buff(ref TableUnitSkill.Data[] skills, int [] lv = null)
    {
        if (listBuffLabels == null)
            listBuffLabels = new List<BuffGroupText>();

        if (listBuffLabels.Count == 0)
        {
            listBuffLabels.Add(new BuffGroupText(transform.FindChild("1.Buff Label")));
            listBuffLabels.Add(new BuffGroupText(transform.FindChild("2.Buff Label")));
        }

        TableConditionList condition = JalroRio.SingletonBase<TableManager>.Instance.Get<TableConditionList>();

        for (int i = 0; i < skills.Length; i++)
        {
            // A null entry blanks its label instead of leaving the previous text.
            if(skills[i] == null)
            {
                BuffGroupText tempLabel = listBuffLabels[i];
                tempLabel.Set_BuffLabel(string.Empty, string.Empty, string.Empty);
                continue;
            }

            // Only the first buff index is checked. If its condition row is missing, the error is
            // logged and the remaining labels keep what they showed.
            TableConditionList.Data conditionData = condition.GetData(skills[i].unit_skill_buff_idx[0]);
            if (conditionData == null)
            {
                JalroRio.Debugger.LogError("Failed to find buff id {0}", skills[i].unit_skill_buff_idx[0]);
                return;
            }

            if( lv != null )
            {
                int skillLevel = lv[i];
                BuffGroupText tempLabel = listBuffLabels[i];
                tempLabel.Set_BuffLabel(skills[i].name, GlobalFunction.GetSkillDesc(skills[i].idx, skillLevel), skills[i].sprite_name);
            }
            else
            {
                int skillLevel = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_skills[skills[i].unit_idx][skills[i].idx].Skill_Level;
                listBuffLabels[i].Set_BuffLabel(skills[i].name, GlobalFunction.GetSkillDesc(skills[i].idx, skillLevel), skills[i].sprite_name);
            }
        }
    }

    /// <summary>
    /// true slides every label in and false slides every label out. Nothing happens before the
    /// first Add_Buff.
    /// </summary>
    public void passivedInfo_Render(bool state)
    {
        if (listBuffLabels != null) {
            for (int i = 0; i < listBuffLabels.Count; i++) {
                if (state) {
                    BuffGroupText tempLabel = listBuffLabels[i];
                    tempLabel.anim.MoveIn ();
                } else {
                    listBuffLabels[i].anim.MoveOut();
                }
            }
        }
    }

    /// <summary>
    /// Drops all component references, so a later Add_Buff rebuilds the list from the children.
    /// </summary>
    public void OnRelease()
    {
        grid = null;
        if (listBuffLabels != null) {
            for (int i = 0; i < listBuffLabels.Count; i++) {
                listBuffLabels[i].OnRelease();
            }
        }
        listBuffLabels = null;
        labelObject = null;
    }
}
