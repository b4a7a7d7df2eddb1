/*
 * Renders one clan-buff slot in the lobby and reports presses of its exercise button. SetData
 * stores the buff type and an optional buff dictionary, then UpdateUI fills the slot in three
 * steps. SetBaseUI sets the fixed icons and description, SetRemainTime decides m_isUsing, and
 * SetStateUI switches between the Activate and Deactivate views from that flag. While the buff is
 * in use, FixedUpdate keeps refreshing the remaining time. When the buff runs out, it swaps the
 * slot to the inactive view. The button press only raises OnDelClickExercise, so the owner decides
 * what exercising does.
 */
using Global;
using JalroRio;
using System;
using System.Collections.Generic;
using UICard;
using UnityEngine;

namespace UIClan.MainLobby
{
    public class UIClan_MainLobby_BuffSlot : MonoBehaviour
    {
        /// <summary>
        /// Raised by OnClickExercise with this slot's buff type. The slot takes no other action on
        /// the press.
        /// </summary>
        public System.Action<ECLAN_BUFF_TYPE> OnDelClickExercise;

        private UISprite m_imgIcon;

        private UISprite m_imgIconActivate;
        private UISprite m_imgIconDeactivate;

        private UILabel m_lblDesc;

        private GameObject m_objActivate;
        private GameObject m_objDeactivate;

        private UILabel m_lblRemainTime;
        private UILabel m_lblActuator;

        private UIItemInfo m_infoPrice;
        private UIButton m_btnExercise;

        private bool m_isInit = false;

        /// <summary>
        /// Set only by SetRemainTime. FixedUpdate does work only while this is true, so after the
        /// buff ends, polling stops until UpdateUI runs again.
        /// </summary>
        private bool m_isUsing = false;

        private ECLAN_BUFF_TYPE m_buff_type;

        /// <summary>
        /// Passed to GetBuff_IsUsing and GetBuff_RemainTimeString. It is null when the one-argument
        /// SetData was used.
        /// </summary>
        private Dictionary<ECLAN_BUFF_TYPE, UsersClanData.ClanBuff> m_targetClanBuff;

        /// <summary>
        /// Looks up child widgets once, guarded by m_isInit. UpdateUI calls it, so SetData works
        /// even before Unity has run any other callback on this object.
        /// </summary>
        private void Init()
        {
            if (m_isInit.Equals(false))
            {
                m_isInit = true;

                Transform tf = this.transform;

                m_imgIcon = UITool.FindComponent<UISprite>(tf.FindChild("imgIcon"));
                m_lblDesc = UITool.FindComponent<UILabel>(tf.FindChild("lblDesc"));
                m_objActivate = UITool.FindGameObject(tf.FindChild("Activate"));
                m_objDeactivate = UITool.FindGameObject(tf.FindChild("Deactivate"));
                m_imgIconActivate = UITool.FindComponent<UISprite>(m_objActivate, "imgIcon");
                m_imgIconDeactivate = UITool.FindComponent<UISprite>(m_objDeactivate, "imgIcon");

                // The remaining-time and actuator labels are found under the Activate object. The
                // exercise button and price are found under Deactivate.
                tf = m_objActivate.transform;
                m_lblRemainTime = UITool.FindComponent<UILabel>(tf.FindChild("lblRemainTime"));
                m_lblActuator = UITool.FindComponent<UILabel>(tf.FindChild("lblActuator"));

                tf = m_objDeactivate.transform;
                m_btnExercise = UITool.FindComponent<UIButton>(tf.FindChild("btnExercise"));
                if (m_btnExercise != null)
                { EventDelegate.Add(m_btnExercise.onClick, new EventDelegate(OnClickExercise)); }

                // The price is searched directly under Deactivate first, then inside the exercise
                // button. SetDefault runs only if either search finds it.
                m_infoPrice = UITool.FindComponent<UIItemInfo>(tf.FindChild("Price"));
                if (m_infoPrice == null)
                { m_infoPrice = UITool.FindComponent<UIItemInfo>(tf.FindChild("btnExercise/Price")); }
                if (m_infoPrice != null)
                { m_infoPrice.SetDefault(); }
            }
        }

        public void SetData(ECLAN_BUFF_TYPE buff_type)
        {
            SetData(buff_type, null);
        }

        public void SetData(ECLAN_BUFF_TYPE buff_type, Dictionary<ECLAN_BUFF_TYPE, UsersClanData.ClanBuff> targetClanBuff)
        {
            // Empties the dictionary held from the previous call before the new reference replaces
            // it. The object the caller passed earlier is therefore left empty.
            if (m_targetClanBuff != null)
            { m_targetClanBuff.Clear(); }

            m_buff_type = buff_type;
            m_targetClanBuff = targetClanBuff;
            UpdateUI();
        }

        /// <summary>
        /// SetRemainTime must run before SetStateUI because it is the step that sets m_isUsing.
        /// </summary>
        public void UpdateUI()
        {
            Init();

            SetBaseUI();
            SetRemainTime();
            SetStateUI();
        }

        /// <summary>
        /// Example: the buff expires between two ticks. SetRemainTime sets m_isUsing to false and
        /// clears the time label. SetStateUI then hides Activate, shows Deactivate and restores the
        /// ruby price.
        /// </summary>
        private void FixedUpdate()
        {
            if (m_isUsing)
            {
                SetRemainTime();
                if (m_isUsing.Equals(false))
                {
                    SetStateUI();
                }
            }
        }

        private void SetBaseUI()
        {
            // One variable receives both atlas names through ref. Each GetAtlas call reads it
            // right after the matching sprite-name call has written it.
            string atlasName = string.Empty;
            if (m_imgIconActivate != null)
            {
                m_imgIconActivate.spriteName = Clan.ClanFunction.GetBuff_SpriteName(true, m_buff_type, ref atlasName);
                m_imgIconActivate.atlas = AtlasManager.Instance.GetAtlas(atlasName);
            }

            if (m_imgIconDeactivate != null)
            {
                m_imgIconDeactivate.spriteName = Clan.ClanFunction.GetBuff_SpriteName(false, m_buff_type, ref atlasName);
                m_imgIconDeactivate.atlas = AtlasManager.Instance.GetAtlas(atlasName);
            }

            if (m_lblDesc != null)
            { m_lblDesc.text = Clan.ClanFunction.GetBuff_Desc(m_buff_type); }
        }

        private void SetRemainTime()
        {
            m_isUsing = Clan.ClanFunction.GetBuff_IsUsing(m_buff_type, m_targetClanBuff);

            // The label is empty when not in use, otherwise it holds the string from
            // GetBuff_RemainTimeString.
            if (m_lblRemainTime != null)
            { m_lblRemainTime.text = (m_isUsing.Equals(false)) ? string.Empty : Clan.ClanFunction.GetBuff_RemainTimeString(m_buff_type, m_targetClanBuff); }
        }

        private void SetStateUI()
        {
            string atlasName = string.Empty;
            if (m_imgIcon != null)
            {
                // The main icon follows the current state, so it shows the active sprite while in
                // use and the inactive one otherwise. MakePixelPerfect then resizes it to the new
                // sprite.
                m_imgIcon.spriteName = Clan.ClanFunction.GetBuff_SpriteName(m_isUsing, m_buff_type, ref atlasName);
                m_imgIcon.atlas = AtlasManager.Instance.GetAtlas(atlasName);
                m_imgIcon.MakePixelPerfect();
            }

            if (m_objActivate != null)
            { m_objActivate.SetActive(m_isUsing); }

            if (m_objDeactivate != null)
            { m_objDeactivate.SetActive(!m_isUsing); }

            if (m_lblActuator != null)
            { m_lblActuator.text = (m_isUsing.Equals(false)) ? string.Empty : Clan.ClanFunction.GetBuff_Actuator(m_buff_type); }

            // The price shows GetClanBuffBuyRuby rubies when the buff is inactive and 0 while it
            // is in use.
            if (m_infoPrice != null)
            { m_infoPrice.SetData_Price(EDEF_ITEM_TYPE.RUBY, (m_isUsing.Equals(false)) ? Clan.ClanFunction.GetClanBuffBuyRuby() : 0, true); }
        }

        private void OnClickExercise()
        {
            if (OnDelClickExercise != null)
            { OnDelClickExercise(m_buff_type); }
        }
    }
}
