/*
 * Displays one reward day from an AttendanceNRData entry. SetData stores the entry, and
 * UpdateData, which must come after it, finds the child widgets once, writes the day label, shows
 * the reward item, and toggles the claim button and the block overlay. Tapping the claim button
 * passes the entry's day to the handler set in onClickActivate.
 */
using System;
using UnityEngine;
using JalroRio;
using UICard;
using Global;

namespace UIAttendance_NR.Sub
{
    public class UIAttendance_NR_Slot : MonoBehaviour
	{
        /// <summary>
        /// Receives att_data.day, not the slot index.
        /// </summary>
        public Action<int>      onClickActivate;        
		/// <summary>
		/// Zero shows the day as a plain grouped number; any other value is a localized
		/// format-string key that receives the day.
		/// </summary>
		public int              idxStringKey;

		UILabel                 m_lblIdx;
		UICard.UIItemInfo       m_infoItem;
        UIButton                m_btnActive;
        GameObject              m_objBlock;

        AttendanceNRData        att_data;

        bool                    isInit;

		void Init()
		{
			if ( false == isInit )
			{
				isInit = true;

				m_lblIdx        = UITool.FindComponent<UILabel>( this, "lblIdx" );
				m_infoItem      = UITool.FindComponent<UICard.UIItemInfo>( this, "ItemInfo" );
                    m_btnActive     = UITool.FindComponent<UIButton>( this, "Activate" );
                    m_objBlock      = UITool.FindGameObject( this, "Block" );

				m_infoItem.icon_big = true;

                EventDelegate.Set( m_btnActive.onClick, new EventDelegate( OnClickActivate ) );
			}			
		}

        public void SetData( AttendanceNRData _data )
        {
            att_data = _data;            
        }

        public void UpdateData( bool isActivate, bool isBlock )
        {
			// Init runs on the first update only, so SetData must have stored an entry before this
			// point.
			Init();

			if( null != m_lblIdx )
			{
				if ( 0 == idxStringKey )
				{
					m_lblIdx.text = att_data.day.ToString( "#,0" );
				}
				else
				{
					m_lblIdx.text = string.Format( GlobalFunction.GetString( idxStringKey ), att_data.day );
				}
			}

			m_infoItem.SetData( att_data.item_data );

			// Items that are not avatar, minion or building types take their icon from the Event
			// atlas.
			if( EDEF_ITEM_TYPE.AVATAR != att_data.item_data.ItemType && EDEF_ITEM_TYPE.MINION != att_data.item_data.ItemType && EDEF_ITEM_TYPE.BLDG != att_data.item_data.ItemType )
			{
				m_infoItem.m_imgIcon.atlas = AtlasManager.Instance.GetAtlas( "Event" );
			}

            m_btnActive.gameObject.SetActive( isActivate );
            m_objBlock.SetActive( isBlock );
        }

        void OnClickActivate()
        {
            if ( null != onClickActivate )
            {
                onClickActivate( att_data.day );
            }
        }
    }
}
