/*
 * Builds a row of colour swatch toggles for one colour group and reports when the selection
 * changes. Init clones the single "Slot" toggle until there is one toggle per colour that
 * TableColor reports for m_colorGroupIdx. It then tints each toggle with CColor and wires its
 * change event to OnChangeToggle along with its index. SetColorGroup has to run before the first
 * Init, because the group is read only inside the guarded setup. Value reads back the selected
 * index, and onChangeColor fires only when a toggle becomes on.
 */
using UnityEngine;
using JalroRio;
using UICard;
using System.Collections.Generic;

namespace UIClan.Module {
	public class UIClanMarkColor : UIObjectBase {
		public System.Action onChangeColor;
		UIGrid							m_grid						= null;
		List<UIToggle>					m_tglSlot					= null;
		
		int								m_colorGroupIdx				= 0;
		
		public byte Value {
			get {
				for(byte index = 0; index < m_tglSlot.Count; ++index) {
					if(m_tglSlot[index].value == true) {
						return index;
					}
				}
				
				// If no toggle is on, this returns 0, the same value the first slot gives.
				return 0;
			}
		}
		
		protected override void Init() {
			if(IsInit.Equals(false)) {
				base.Init();
				
				Transform transform			= this.transform;
				
				m_grid						= UITool.FindComponent<UIGrid>(transform);
				
				UIToggle tglSlot			= UITool.FindComponent<UIToggle>(transform.FindChild("Slot"));
				
				if(m_tglSlot == null) {
					m_tglSlot				= new List<UIToggle>(); 
				}
				
				m_tglSlot.Add(tglSlot);
				
				int colorCount = TableManager.Instance.Get<TableColor>().GetColorCount(m_colorGroupIdx);
				
				// Clones are added as siblings of the template, under its parent. For example, a
				// colour count of 8 gives the template plus 7 clones; a count of 1 or less adds no
				// clones.
				while(m_tglSlot.Count < colorCount) {
					GameObject	temp		= NGUITools.AddChild(tglSlot.transform.parent.gameObject, tglSlot.gameObject);
					
					m_tglSlot.Add(temp.GetComponent<UIToggle>());
				}
				
				for(byte i = 0; i < m_tglSlot.Count; ++i) {
					EventDelegate ed		= new EventDelegate(this, "OnChangeToggle");
					// Each delegate carries its slot index as a parameter, so the shared
					// OnChangeToggle handler knows which toggle changed.
					ed.parameters[0]		= new EventDelegate.Parameter(i);
					
                    EventDelegate.Add(m_tglSlot[i].onChange, ed);
					
					UISprite colorSprite 	= m_tglSlot[i].GetComponent<UISprite>();
					
					colorSprite.color		= CColor.GetColor(m_colorGroupIdx, i);
					
					UICommonButton	comBtn	= m_tglSlot[i].GetComponent<UICommonButton>();
					
					if(comBtn != null) {
						comBtn.SetButtonColor();
					}
				}
				
				// The grid is enabled and repositioned after the clones exist, so the new swatches
				// get laid out.
				m_grid.enabled				= true;
				m_grid.Reposition();
			}
		}
		
		public void SetColorGroup(int colorGroupIdx) {
			m_colorGroupIdx					= colorGroupIdx;
		}
		
		public void SetSelectColor(byte selectIdx) {
			// selectIdx must be below the number of slots built in Init.
			m_tglSlot[selectIdx].value = true;
		}
		
		void OnChangeToggle(byte selectIdx) {
			// The change event also fires when a toggle turns off; this check lets only the toggle
			// turning on raise onChangeColor.
			if(m_tglSlot[selectIdx].value == true) {
				if(onChangeColor != null) {
					onChangeColor();
				}
			}
		}
	}
}
