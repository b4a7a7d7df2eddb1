/*
 * Shows clan-war stage progress as a label plus one sprite per table stage. Init runs once and
 * clones the grid's "Slot" sprite until there is one per stage, then repositions the grid. Refresh
 * writes MaxStage into the label and colours the first ClearStage sprites gold and the rest gray.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using Global;

namespace UIClan.ClanWar
{
	public class UIClan_ClanWar_Stage : UIObjectBase
	{
		#region Variable
		
		private UILabel							m_lblProgressStage;
		
		private List<UISprite>		            m_imgStage;

		private System.Boolean					m_isInit	= false;
		#endregion
		
		#region Custom
		
		public int StageCount
		{
			get{ return SingletonBase<TableManager>.Instance.TableClanWarStage.StageCount; }
		}
		
		#endregion //Custom
		
		#region Init
		
		protected override void Init()
		{
			if( m_isInit.Equals( false ) )
			{
				m_isInit = true;
				
				//Tranaform
				Transform				traControlBG	= base.transform;
				
				//Label
				m_lblProgressStage						= UITool.FindComponent<UILabel>( traControlBG, "lblStage" );
				
				//GridSprites
				UIGrid					girdList		= UITool.FindComponent<UIGrid>( traControlBG, "Grid" );
				UISprite				spriteSlot		= UITool.FindComponent<UISprite>( girdList, "Slot" );
				
				if( m_imgStage == null )
				{
					m_imgStage				= new List<UISprite>( StageCount );
				}
				
				//추가
				if( spriteSlot != null )
				{
					m_imgStage.Add( spriteSlot );
					
					// The template sprite counts as slot 0, so clones are added only for indexes 1
					// to StageCount-1. If the template is not found, no sprites exist at all.
					for (int i = 0; i < StageCount; ++i)
					{
						if( m_imgStage.Count <= i )
						{
							GameObject go		= NGUITools.AddChild( girdList.gameObject, spriteSlot.gameObject );
							m_imgStage.Add( go.GetComponent<UISprite>() );
						}
					}
				}
				
				girdList.enabled		= true;
				girdList.Reposition();
			}
		}
		
		#endregion //Init;
		
		#region Update
		public override void Refresh( )
		{
			base.Refresh( );
			
			int clearStage				= Clan.ClanFunction.GetWar_ClearStage( );
			int	maxStage				= Clan.ClanFunction.GetWar_MaxStage( );
			m_lblProgressStage.text		= string.Format( GlobalFunction.GetString(10050135), maxStage );
            for( int i = 0; i < m_imgStage.Count; ++i )
            {
                // For example, ClearStage 3 colours sprites 0, 1 and 2 gold.
                m_imgStage[ i ].color	= clearStage > i ? CColor.gold : UnityEngine.Color.gray;
            }
		}
		#endregion //Update;
	}
}
