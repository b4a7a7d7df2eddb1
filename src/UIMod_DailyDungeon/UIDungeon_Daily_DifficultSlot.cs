/*
 * Draws one entry of the daily dungeon list, whose Data is a TableDungeonDaily index. UpdateUI
 * looks up that row, sets the button sprite and difficulty text, and locks the entry when the
 * SEVENGATE building is missing or below need_bldg_level. A locked entry hides the difficulty
 * label and shows the Lock overlay with its requirement text. An open entry gets a gradient chosen
 * by its difficulty.
 */
using UnityEngine;
using JalroRio;

namespace UIMod_DailyDungeon
{
	public class UIDungeon_Daily_DifficultSlot : UIListSlotBase<int>
	{
		#region Private Variables
		private UISprite m_imgBG;
		private UICustomButton m_btnCustom;
		private UILabel m_lblDifficult;

		// Lock
		private GameObject m_objLock;
		private UILabel m_lblQualification;
		#endregion


		#region Public Functions
		public override void Init()
		{
			if( IsInit.Equals( false ) )
			{
				base.Init();

				this.m_imgBG = this.GetComponent<UISprite>();
				this.m_btnCustom = this.GetComponent<UICustomButton>();
				this.m_lblDifficult = UITool.FindComponent<UILabel>( this.transform, "lblDifficult" );


				this.m_objLock = UITool.FindGameObject( this.transform, "Lock" );
				// The requirement label sits under the Lock object, so it is visible only together
				// with the overlay.
				this.m_lblQualification = UITool.FindComponent<UILabel>( this.m_objLock, "lblQualification" );
			}
		}

		#region UpdateUI
		protected override void UpdateUI()
		{
			Init();


			TableDungeonDaily.Data dailyData = SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>().GetData( Data );

			// Difficult
			m_btnCustom.normalSprite = GlobalFunction.GetDifficultImage( dailyData.difficult );
			m_lblDifficult.text = GlobalFunction.GetDifficultString( dailyData.difficult );


			// Lock
			bool isLock = true;
			ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding( Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE );
			if( objBuilding != null )
			{
				// Example: Level 4 with need_bldg_level 4 gives isLock false.
				isLock = (objBuilding.Level < dailyData.need_bldg_level);
			}

			if( isLock == true )
			{
				m_lblDifficult.gameObject.SetActive( false );
			}
			else
			{
				// Set color
				switch( dailyData.difficult )
				{
				// A difficulty outside these cases keeps the label's earlier gradient.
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

				m_lblDifficult.gameObject.SetActive( true );
			}

			m_objLock.SetActive( isLock );
			// The text is set whether or not the entry is locked. A need of 1 uses its own fixed
			// string, and any other level is formatted into the second string.
			if( dailyData.need_bldg_level == 1 )
			{
				m_lblQualification.text = GlobalFunction.GetString( 10180025 );
			}
			else
			{
				m_lblQualification.text = string.Format( GlobalFunction.GetString( 10180016 ), dailyData.need_bldg_level );
			}
		}
		#endregion
		#endregion
	}
}
