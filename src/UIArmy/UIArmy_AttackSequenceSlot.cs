/*
 * Provides the row and the drag cursor for reordering attack search types. Each slot shows one
 * search type, labels positions 0 to 2 and leaves later rows blank. When its list controller
 * allows AI management, the slot offers up and down buttons and dragging that ask the controller
 * to swap it with a neighbour. The drag cursor hides itself on Start and, whenever its
 * UIDragCursor reports a drag, shows the dragged search type in its own info panel.
 */
using UnityEngine;

namespace UIArmy
{
	namespace AttackSequence
	{
		public class UIArmy_AttackSequenceSlot : UIListSlotBase<Global.SearchType>
		{
			UIDragItem				m_dragItem;
			UIDragContainer			m_dragContainer;

			UILabel					m_lblSequence;

			UIArmy_AttackSequenceInfo		m_info;

			UIButton		m_btnUpper;
			UIButton		m_btnUnder;

			GameObject		m_objActivate;
			GameObject		m_objDeactivate;

			public override void Init()
			{
				if( IsInit.Equals( false ) )
				{
					base.Init();
				
					m_dragItem			= JalroRio.UITool.FindComponent<UIDragItem>( this );
					m_dragContainer		= JalroRio.UITool.FindComponent<UIDragContainer>( this );

					m_lblSequence		= JalroRio.UITool.FindComponent<UILabel>( this , "Activate/lblSequence" );

					m_info = new UIArmy_AttackSequenceInfo();
					m_info.Init( transform );

					m_btnUpper			= JalroRio.UITool.FindComponent<UIButton>( this , "btnUpper"	);
					m_btnUnder			= JalroRio.UITool.FindComponent<UIButton>( this , "btnUnder"	);

					EventDelegate.Set( m_btnUpper.onClick	, new EventDelegate( OnClickUpper ) );
					EventDelegate.Set( m_btnUnder.onClick	, new EventDelegate( OnClickUnder ) );

					m_objActivate		= JalroRio.UITool.FindGameObject( this , "Activate"	);
					m_objDeactivate		= JalroRio.UITool.FindGameObject( this , "Deactivate"	);
				}
			}
			protected override void UpdateUI()
			{
				// Called first because the steps below use the components Init finds.
				Init();

				if( m_dragItem != null )
				{
					m_dragItem.SetData( Data );
				}
			
				m_info.SetData( Data );

				switch( Index )
				{
				case 0:
					m_lblSequence.text = GlobalFunction.GetString( 10040172 );
					break;

				case 1:
					m_lblSequence.text = GlobalFunction.GetString( 10040173 );
					break;

				case 2:
					m_lblSequence.text = GlobalFunction.GetString( 10040174 );
					break;

				default:
					m_lblSequence.text = string.Empty;
					break;
				}

				if( ((UIArmy_AttackSequenceList)m_controller).IsCanAIManage() )
				{
					if( m_btnUpper != null )
					{
						// Edge rows lose the button pointing off the list: with 5 items, index 0
						// hides Upper and index 4 hides Under.
						m_btnUpper.gameObject.SetActive( Index != 0 );
					}

					if( m_btnUnder != null )
					{
						m_btnUnder.gameObject.SetActive( m_controller.GetItemCount()-1 != Index );
					}

					// Rows 0 to 2 appear active and index 3 onward deactivated, matching the three
					// labelled positions.
					if( m_objActivate != null ) m_objActivate.SetActive( Index < 3 );
					if( m_objDeactivate != null ) m_objDeactivate.SetActive( 3 <= Index );

					m_dragItem.enabled			= true;
				}
				else
				{
					if( m_btnUpper != null )
					{
						m_btnUpper.gameObject.SetActive( false );
					}

					if( m_btnUnder != null )
					{
						m_btnUnder.gameObject.SetActive( false );
					}

					m_dragItem.enabled			= false;
				}
			}

			/// <summary>
			/// Swaps this row with the one above; the button is hidden on row 0, so Index - 1 stays
			/// at 0 or above.
			/// </summary>
			void OnClickUpper()
			{
				( ( UIArmy_AttackSequenceList )m_controller ).ChangeData( Index , Index - 1 );
			}
			/// <summary>
			/// Swaps this row with the one below; the button is hidden on the last row.
			/// </summary>
			void OnClickUnder()
			{
				( ( UIArmy_AttackSequenceList )m_controller ).ChangeData( Index , Index + 1 );
			}
		}


	
		public class UIArmy_DragCursorAttackSequence : MonoBehaviour
		{
			UIDragCursor					m_dragCursor;
			UIArmy_AttackSequenceInfo		m_attackInfo;

			/// <summary>
			/// Finds the cursor and subscribes OnDragCursor on first use; the null check limits
			/// this to one subscription per lookup.
			/// </summary>
			UIDragCursor DragCursor
			{
				get
				{
					if( m_dragCursor == null )
					{
						m_dragCursor = JalroRio.UITool.FindComponent< UIDragCursor >( transform );
						EventDelegate.Add( m_dragCursor.onDrag , new EventDelegate.Callback( OnDragCursor ) );
					}

					return m_dragCursor;
				}
			}

			UIArmy_AttackSequenceInfo AttackInfo
			{
				get
				{
					if( m_attackInfo == null )
					{
						m_attackInfo = new UIArmy_AttackSequenceInfo();
						m_attackInfo.Init( transform );
					}

					return m_attackInfo;
				}
			}

			void Start()
			{
				if( m_dragCursor == null )
				{
					m_dragCursor = JalroRio.UITool.FindComponent< UIDragCursor >( transform );
					EventDelegate.Add( m_dragCursor.onDrag , new EventDelegate.Callback( OnDragCursor ) );
				}

				// The cursor object starts hidden.
				this.gameObject.SetActive( false );
			}

			public void OnDragCursor()
			{
				// The cursor's data is cast back to a search type, the type the slots give their
				// drag items.
				Global.SearchType	info	= ( Global.SearchType )DragCursor.GetData();

				AttackInfo.SetData( info );
			}
		}
	}


}
