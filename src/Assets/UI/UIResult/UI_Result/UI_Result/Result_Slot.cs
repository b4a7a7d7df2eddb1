/*
 * Describes and draws reward rows on the result screen. SLOT_Data carries one reward's amount,
 * bonus and optional attribute bonus, and maps the reward kind to an item type for its icon.
 * Result_Slot looks up a slot's widgets once, writes a SLOT_Data into them with Create, or blanks
 * them with OnReset. Result_Box shows or hides a treasure box slot based on a count.
 */
using UnityEngine;
using JalroRio;
namespace UI_Result
{
    /// <summary>
    /// 보상 슬롯에 넣을 정보.
    /// </summary>
    public class SLOT_Data
    {
        public Global.EDEF_ITEM_TYPE item_type;

        public int value;
        public int bonus;

        public Reward_Type type;

        public bool attr_use;
        public bool attr_percent;
        public float attr_value;

        /// <summary>
        /// Maps GOLD, HONOR, LIME and RANK to their item types; any other Reward_Type keeps
        /// UNKNOWN. Value, bonus and attribute fields start at zero or false.
        /// </summary>
        public SLOT_Data(Reward_Type _type)
        {
            type = _type;
            item_type = Global.EDEF_ITEM_TYPE.UNKNOWN;

            switch( type )
            {
            case Reward_Type.GOLD: item_type = Global.EDEF_ITEM_TYPE.GOLD; break;
            case Reward_Type.HONOR: item_type = Global.EDEF_ITEM_TYPE.HONOR_POINT; break;
            case Reward_Type.LIME: item_type = Global.EDEF_ITEM_TYPE.LIME; break;
            case Reward_Type.RANK: item_type = Global.EDEF_ITEM_TYPE.RANK_POINT; break;
            }

            this.value = 0;
            this.bonus = 0;

            attr_use = false;
            attr_percent = false;
            attr_value = 0.0f;
        }

        /// <summary>
        /// Same type mapping as the one-argument constructor, with the amounts and attribute bonus
        /// supplied by the caller.
        /// </summary>
        public SLOT_Data(Reward_Type _type, int value, int bonus, 
            bool attr_use = false, bool attr_percent = false, float attr_value = 0.0f)
        {
            type = _type;
            item_type = Global.EDEF_ITEM_TYPE.UNKNOWN;

            switch (type)
            {
                case Reward_Type.GOLD: item_type = Global.EDEF_ITEM_TYPE.GOLD; break;
                case Reward_Type.HONOR: item_type = Global.EDEF_ITEM_TYPE.HONOR_POINT; break;
                case Reward_Type.LIME: item_type = Global.EDEF_ITEM_TYPE.LIME; break;
                case Reward_Type.RANK: item_type = Global.EDEF_ITEM_TYPE.RANK_POINT; break;
            }

            this.value = value;
            this.bonus = bonus;

            this.attr_use = attr_use;
            this.attr_percent = attr_percent;
            this.attr_value = attr_value;
        }
    }

    // 결과 슬롯
    public class Result_Slot
    {
        public Transform slotTrs;

        UISprite m_imgIcon;
        UILabel m_lblValue;
        UILabel m_lblAddMessage;        // 보너스 가 발생할 시에만 출력 처리
        UILabel m_lblAddBonus;
        UILabel m_lblAttrBonus;         // 속성에 따른 보너스.

        /// <summary>
        /// Looks up the widgets by child name. The add-message, bonus and attribute labels may be
        /// absent and are null-checked later; the icon and value label are used without checks.
        /// </summary>
        public Result_Slot(ref Transform trs)
        {
            slotTrs = trs;
            m_imgIcon = UITool.FindComponent<UISprite>(trs, "imgIcon");
            m_lblValue = UITool.FindComponent<UILabel>(trs, "lblValue");

            m_lblAddMessage = UITool.FindComponent<UILabel>(trs, "lblAddMessage");
            m_lblAddBonus = UITool.FindComponent<UILabel>(trs, "lblAddBonus");

            m_lblAttrBonus = UITool.FindComponent<UILabel>(trs, "lblAttrBonus");
        }

        public void Create(SLOT_Data data)
        {
            slotTrs.gameObject.SetActive(true);

            m_imgIcon.spriteName = GlobalFunction.GetItemSpriteName(data.item_type);
            
            // A zero value shows "-". Otherwise "#,0" groups thousands, so 12345 becomes "12,345".
            if (data.value == 0)
            {
                m_lblValue.text = "-";
            }
            else
            {
                m_lblValue.text = data.value.ToString("#,0");
            }
            
            if (data.bonus == 0)
            {
                if (m_lblAddMessage != null) m_lblAddMessage.gameObject.SetActive(false);
                if (m_lblAddBonus != null) m_lblAddBonus.gameObject.SetActive(false);
            }
            else
            {
                if (m_lblAddMessage != null) m_lblAddMessage.gameObject.SetActive(true);
                if (m_lblAddBonus != null)
                {
                    m_lblAddBonus.gameObject.SetActive(true);
                    // The bonus is shown without grouping, so 1500 appears as "1500".
                    m_lblAddBonus.text = data.bonus.ToString();
                }
            }

            if(m_lblAttrBonus != null)
            {
                if(data.attr_use == true)
                {
                    m_lblAttrBonus.gameObject.SetActive(true);
                    // Positive values get an explicit plus sign: as a percent, 0.125 shows
                    // "+12.5%"; as a flat value, 1500 shows "+1,500". Zero and negative values
                    // take the format's own sign, so -0.05 shows "-5%" and 0 shows "0%".
                    if(data.attr_value > 0)
                    {
                        if(data.attr_percent)
                        {
                            m_lblAttrBonus.text = data.attr_value.ToString("+0.#%");
                        }
                        else
                        {
                            m_lblAttrBonus.text = data.attr_value.ToString("+#,0");
                        }
                    }
                    else
                    {
                        if(data.attr_percent)
                        {
                            m_lblAttrBonus.text = data.attr_value.ToString("0.#%");
                        }
                        else
                        {
                            m_lblAttrBonus.text = data.attr_value.ToString("#,0");
                        }
                    }
                }
                else
                {
                    m_lblAttrBonus.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Blanks the slot to "-" with the icon for item_type and hides every bonus label. Unlike
        /// Create, it leaves the slot's active state unchanged.
        /// </summary>
        public void OnReset(Global.EDEF_ITEM_TYPE item_type = Global.EDEF_ITEM_TYPE.UNKNOWN )
        {
            m_imgIcon.spriteName = GlobalFunction.GetItemSpriteName(item_type);
            m_lblValue.text = "-";
            if (m_lblAddMessage != null) m_lblAddMessage.gameObject.SetActive(false);
            if (m_lblAddBonus != null) m_lblAddBonus.gameObject.SetActive(false);

            if(m_lblAttrBonus != null)
            {
                m_lblAttrBonus.gameObject.SetActive(false);
            }
        }

    }

    // 슬롯에 얻은 보물 상자 정보.
    public class Result_Box
    {
        public Transform slotTrs;
        UISprite m_imgBox;

        public Result_Box(ref Transform trs)
        {
            slotTrs = trs;
            m_imgBox = trs.FindChild("imgBox").GetComponent<UISprite>();
        }

        /// <summary>
        /// Shows the box slot only for a positive count; zero or a negative count hides it.
        /// </summary>
        public void Create(int box_cnt)
        {
            slotTrs.gameObject.SetActive(box_cnt > 0);
        }
    }
}
