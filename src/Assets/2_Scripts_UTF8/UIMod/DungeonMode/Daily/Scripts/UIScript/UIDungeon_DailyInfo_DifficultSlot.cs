/*
 * Fills one difficulty row of the daily info popup. The background sprite, label text and gradient
 * come from the row's difficulty, and the reward cards come from the TableReward entry named by
 * reward_idx. SetData calls Init itself, so a freshly cloned slot can be filled at once, and the
 * IsInit guard makes later Init calls return early. Reward card objects are pooled the same way
 * the popup pools these rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Global;
using JalroRio;


public class UIDungeon_DailyInfo_DifficultSlot : UIObjectBase
{
	#region Private Variables
	private UISprite m_imgBG;
	private UILabel m_lblDifficult;

	private UIGrid m_rewardGrid;
	private GameObject m_rewardSlotBase;
	private List<UIItemCardSlot> m_rewardSlots;
	#endregion


	#region Private Functions
	protected override void Init()
	{
		if( IsInit )
			return;
		base.Init();

		m_imgBG = UITool.FindComponent<UISprite>( this.transform, "imgBG" );
		m_lblDifficult = UITool.FindComponent<UILabel>( this.transform, "lblDifficult" );

		m_rewardGrid = UITool.FindComponent<UIGrid>( this.transform, "RewardGrid" );
		m_rewardSlotBase = this.transform.FindChild( "RewardGrid/Slot" ).gameObject;
		// The template stays hidden, and only its clones are ever shown.
		m_rewardSlotBase.SetActive( false );
		m_rewardSlots = new List<UIItemCardSlot>();
	}
	#endregion


	#region Public Functions
	public void SetData( TableDungeonDaily.Data dailyData )
	{
		Init();

		m_imgBG.spriteName = GlobalFunction.GetDifficultImage( dailyData.difficult );
		m_lblDifficult.text = GlobalFunction.GetDifficultString( dailyData.difficult );

		// Set color
		switch( dailyData.difficult )
		{
		// A difficulty outside these four cases keeps whatever gradient an earlier SetData left on
		// this reused slot.
		case Global.EDIFFICULT.EASY:
			m_lblDifficult.gradientTop = CColor.GetColor( 255f, 255f, 255f );
			m_lblDifficult.gradientBottom = CColor.GetColor( 153f, 153f, 153f );
			break;
		case Global.EDIFFICULT.NORMAL:
			m_lblDifficult.gradientTop = CColor.GetColor( 0f, 255f, 0f );
			m_lblDifficult.gradientBottom = CColor.GetColor( 0f, 153f, 0f );
			break;
		case Global.EDIFFICULT.HARD:
			m_lblDifficult.gradientTop = CColor.GetColor( 255f, 255f, 0f );
			m_lblDifficult.gradientBottom = CColor.GetColor( 204f, 102f, 0f );
			break;
		case Global.EDIFFICULT.VERY_HARD:
			m_lblDifficult.gradientTop = CColor.GetColor( 255f, 102f, 0f );
			m_lblDifficult.gradientBottom = CColor.GetColor( 255f, 0f, 0f );
			break;
		}


		TableReward.Data rewardData = SingletonBase<TableManager>.Instance.Get<TableReward>().GetData( dailyData.reward_idx );

		// Hide
		for( int i = 0; i < m_rewardSlots.Count; i++ )
		{
			m_rewardSlots[i].gameObject.SetActive( false );
		}

		// Active
		for( int i = 0; i < rewardData.item_type.Count; i++ )
		{
			// item_type, item_idx and cnt_min are read at the same index, so the other two lists
			// must be at least as long as item_type.
			while( m_rewardSlots.Count <= i )
			{
				m_rewardSlots.Add( NGUITools.AddChild( m_rewardGrid.gameObject, m_rewardSlotBase ).GetComponent<UIItemCardSlot>() );
			}

			m_rewardSlots[i].gameObject.SetActive( true );

			m_rewardSlots[i].SetData_ItemInfo( rewardData.item_type[i], rewardData.item_idx[i] );
			// The card shows cnt_min as its count.
			m_rewardSlots[i].SetData_Count( rewardData.cnt_min[i] );
		}

		// Resetting
		m_rewardGrid.Reposition();
	}
	#endregion
}
