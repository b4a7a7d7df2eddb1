/*
 * Fills one attack-sequence slot with a search type: an icon plus the same target text on every
 * label found. Init must run first to look up the icon and up to three labels, from the plain,
 * "Activate" and "Deactivate" paths. SetData then writes into whatever was found. GetInfoIcon is a
 * static lookup that other code can also use.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using UIComponent;

namespace UIArmy.AttackSequence
{
    public class UIArmy_AttackSequenceInfo : UIComponentSlotBase
    {
        private UISprite m_imgIcon = null;
        private List<UILabel> m_lblTarget = null;

        public override void Init(Transform target)
        {
            base.Init(target);

            // The list is cleared on every Init, so initializing the same slot again does not add
            // duplicate labels.
            if (m_lblTarget == null)
            {
                m_lblTarget = new List<UILabel>();
            }
            m_lblTarget.Clear();

            m_imgIcon = UITool.FindComponent<UISprite>(Target, "imgIcon");

            UILabel lblComp = null;

            // Each label is optional. Missing paths are skipped, and the list ends up holding zero
            // to three labels.
            lblComp = UITool.FindComponent<UILabel>(Target, "lblTarget");
            if (lblComp != null)
            {
                m_lblTarget.Add(lblComp);
            }

            lblComp = UITool.FindComponent<UILabel>(Target, "Activate/lblTarget");
            if (lblComp != null)
            {
                m_lblTarget.Add(lblComp);
            }

            lblComp = UITool.FindComponent<UILabel>(Target, "Deactivate/lblTarget");
            if (lblComp != null)
            {
                m_lblTarget.Add(lblComp);
            }
        }

        /// <summary>
        /// Expects Init to have run. If it has not, the icon and labels are null and nothing is
        /// written.
        /// </summary>
        public void SetData(Global.SearchType searchType)
        {
            string iconName = GetInfoIcon(searchType);
            // An unmapped type returns an empty name, and the sprite then keeps its previous
            // image.
            if (string.IsNullOrEmpty(iconName) == false && m_imgIcon != null)
            {
                m_imgIcon.spriteName = iconName;
            }

            string text = UITool.GetTargetAIString(searchType);
            if (m_lblTarget != null)
            {
                // All found labels get identical text, so the Activate and Deactivate variants
                // always agree.
                for (byte i = 0; i < m_lblTarget.Count; i++)
                {
                    m_lblTarget[i].text = text;
                }
            }
        }

        /// <summary>
        /// Several types share one icon: CENTER, RESOURCE and SUPPORT use the center icon, the
        /// BATTLE pair shares one, and the NEARBY pair shares one. Any type not listed returns
        /// string.Empty.
        /// </summary>
        public static string GetInfoIcon(Global.SearchType searchType)
        {
            string iconName = string.Empty;

            switch (searchType)
            {
                case Global.SearchType.CENTER: iconName = "Icon_aiselect_center"; break;
                case Global.SearchType.RESOURCE: iconName = "Icon_aiselect_center"; break;
                case Global.SearchType.BATTLE: iconName = "Icon_aiselect_battleem"; break;
                case Global.SearchType.BATTLE_EM: iconName = "Icon_aiselect_battleem"; break;
                case Global.SearchType.SUPPORT: iconName = "Icon_aiselect_center"; break;
                case Global.SearchType.NEARBY: iconName = "Icon_aiselect_nearbyem"; break;
                case Global.SearchType.NEARBY_EM: iconName = "Icon_aiselect_nearbyem"; break;
                case Global.SearchType.UNIT: iconName = "Icon_aiselect_unit"; break;
                case Global.SearchType.AIR: iconName = "Icon_aiselect_air"; break;
                case Global.SearchType.GROUNDnAIR: iconName = "Icon_aiselect_groundnair"; break;
            }

            return iconName;
        }
    }
}
