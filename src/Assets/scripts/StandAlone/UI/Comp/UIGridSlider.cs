/*
 * Lays out a row or column of slot widgets inside this object's UIWidget as a segmented gauge.
 * slot_max_count clones of base_slot are spread over the widget's size; the first slot_count are
 * tinted Active_Color and the rest Deactive_Color. Reposition rebuilds and recolors the slots. It
 * runs on enable, on widget changes through the onChange hook set in the widget getter, and once
 * from Update while reposition is true, since Compute clears that flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UIComponent
{
	[RequireComponent( typeof(UIWidget) )]
	public class UIGridSlider : MonoBehaviour
	{
		public UIGrid.Arrangement arrangement;
		public UIGrid grid;
		public bool reposition = true;
		public int gab;
		public int slot_min_size = 2;

		public UIWidget base_slot;
		public int slot_count;
		public int slot_max_count;
		public Color Active_Color = Color.white;
		public Color Deactive_Color = Color.black;

		private List<UIWidget> m_lstSlots;
		private UIWidget m_widget;

		/// <summary>
		/// The first access also hooks onChange, so any widget change reruns Reposition.
		/// </summary>
		private UIWidget widget
		{
			get
			{
				if( m_widget == null )
				{
					m_widget = GetComponent<UIWidget>();
					m_widget.onChange = Reposition;
				}

				return m_widget;
			}
		}

		private int width
		{
			get
			{
				return widget.width;
			}
		}

		private int height
		{
			get
			{
				return widget.height;
			}
		}

		protected void OnEnable()
		{
			Reposition();
		}

		protected void Update()
		{
			if( reposition )
				Reposition();
		}

		/// <summary>
		/// Negative counts become 0. A count above max is clamped later in SetActivateColor.
		/// </summary>
		public void SetValue( int count , int max )
		{
			this.slot_count = Math.Max( count, 0 );
			this.slot_max_count = max;
			Reposition();
		}

		/// <summary>
		/// The colors apply only to this call unless the isBase flags store them as the defaults
		/// that Reposition reuses.
		/// </summary>
		public void SetValue( int count , int max , Color activate_color , Color deactivate_color , bool isActivateBase = false , bool isDeactivateBase = false )
		{
			this.slot_count = Math.Max( count, 0 );
			this.slot_max_count = max;
			Compute();

			SetActivateColor( activate_color , isActivateBase );
			SetDeactiveColor( deactivate_color , isDeactivateBase );
		}

		public void SetActivateColor( Color slot_color , bool isBase = false )
		{
			if( isBase )
				this.Active_Color = slot_color;

			// This clamps the field itself, not just the loop: SetValue(7, 5) leaves slot_count at
			// 5.
			if( slot_count >= slot_max_count )
				slot_count = slot_max_count;

			for( int i = 0; i < slot_count; i++ )
			{
				m_lstSlots[i].color = slot_color;
			}
		}

		public void SetDeactiveColor( Color slot_color , bool isBase = false )
		{
			if( isBase )
				this.Deactive_Color = slot_color;

			// When every slot is active, there is nothing to dim.
			if( slot_count >= slot_max_count )
			{
				slot_count = slot_max_count;
				return;
			}

			for( int i = slot_count; i < slot_max_count; i++ )
			{
				m_lstSlots[i].color = slot_color;
			}
		}

		public void Reposition()
		{
			Compute();
			SetActivateColor( Active_Color );
			SetDeactiveColor( Deactive_Color );
		}

		[ContextMenu( "Execute" )]
		public void Execute()
		{
			Clear();
			Reposition();
		}

		/// <summary>
		/// DestroyImmediate also works in edit mode, where the ContextMenu entries run.
		/// </summary>
		[ContextMenu( "Clear" )]
		public void Clear()
		{
			if( m_lstSlots != null )
			{
				for( int i = 0; i < m_lstSlots.Count; i++ )
				{
					if( m_lstSlots[i] != null )
						DestroyImmediate( m_lstSlots[i].gameObject );
				}
				
				m_lstSlots.Clear();
			}

			m_lstSlots = null;

			if( base_slot != null )
				base_slot.gameObject.SetActive( true );
			if( grid != null )
				grid.Reposition();
		}

		/// <summary>
		/// With slot_max_count at 0 or less, nothing is built and existing slots keep their state.
		/// Sizes use integer division. Horizontal, width 100, gab 4, 5 slots: (100 - 16) / 5 = 16,
		/// so cellWidth is 20. Slot sizes are then trimmed to even numbers, so a height of 15 gives
		/// cellHeight 19 and a slot height of 14.
		/// </summary>
		private void Compute()
		{
			reposition = false;
			if( slot_max_count <= 0 )
				return;

			this.SetSlot();

			Vector2 slot_size = Vector2.zero;
			switch( arrangement )
			{
			case UIGrid.Arrangement.Horizontal:
				slot_size.x = ( width - ( gab * ( slot_max_count - 1 ) ) ) / slot_max_count;
				slot_size.y = height;
				break;
			case UIGrid.Arrangement.Vertical:
				slot_size.x = width;
				slot_size.y = ( height - ( gab * ( slot_max_count - 1 ) ) ) / slot_max_count;
				break;
			}

			Vector2 temp = VVector2.GetVec2( Mathf.FloorToInt( slot_size.x ) , Mathf.FloorToInt( slot_size.y ) );
			temp.x = Mathf.Max( temp.x , slot_min_size );
			temp.y = Mathf.Max( temp.y , slot_min_size );

			grid.arrangement = arrangement;
			grid.cellWidth = temp.x + gab;
			grid.cellHeight = temp.y + gab;
			grid.pivot = widget.pivot;

			if( temp.x % 2 != 0 )
				temp.x -= 1;

			if( temp.y % 2 != 0 )
				temp.y -= 1;
			SetSlotSize( temp );

			grid.Reposition();
		}

		/// <summary>
		/// Hides every slot and drops destroyed ones. It then clones base_slot under the grid until
		/// there are slot_max_count slots and shows only the first slot_max_count; any extras stay
		/// hidden for later reuse.
		/// </summary>
		private void SetSlot()
		{
			base_slot.gameObject.SetActive( false );

			if( m_lstSlots == null )
			{
				m_lstSlots = new List<UIWidget>();
			}

			for( int i = 0; i < m_lstSlots.Count; i++ )
			{
				if( m_lstSlots[i] == null )
				{
					m_lstSlots.RemoveAt( i );
					i--;
					continue;
				}
				
				m_lstSlots[i].gameObject.SetActive( false );
			}

			for( int i = 0; i < slot_max_count; i++ )
			{
				if( m_lstSlots.Count <= i )
				{
					GameObject obj = NGUITools.AddChild( grid.gameObject , base_slot.gameObject );
					m_lstSlots.Add( obj.GetComponent<UIWidget>() );
				}
				
				m_lstSlots[i].gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// Sizes every slot in the list, hidden ones included.
		/// </summary>
		private void SetSlotSize( Vector2 slot_size )
		{
			for( int i = 0; i < m_lstSlots.Count; i++ )
			{
				m_lstSlots[i].width = Mathf.FloorToInt( slot_size.x );
				m_lstSlots[i].height = Mathf.FloorToInt( slot_size.y );
			}
		}
	}
}
