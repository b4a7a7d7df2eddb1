/*
 * Base for attendance sub-pages that show a grid of slots cloned from one hidden template slot,
 * plus a single receive effect that can be placed over a slot. Init finds the grid, the template
 * and the effect. PrevOpen hides the effect and every existing slot, then calls the subclass's
 * SetSlot and Refresh. Subclasses get slots through GetSlot, which grows the list on demand, and
 * receive slot clicks through OnClickSlot.
 */
using System.Collections.Generic;

using UnityEngine;

namespace UIAttendance.Sub
{ 
	public abstract class UIAttendance_SubListBase : UIAttendance_SubBase
	{
		protected abstract void OnClickSlot(int num);

		private UIGrid m_grid	= null;
		private UIAttendance_Slot m_slotBase = null;
        private List<UIAttendance_Slot> m_lstSlot = null;
		private ResourceAttacher m_fxReceive	= null;

		protected int SlotCount { get { return m_lstSlot.Count; } }

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				if (m_lstSlot == null)
				{
                    m_lstSlot = new List<UIAttendance_Slot>();
				}

				// When the content node has no UIGrid, the nested Grid child is used instead, and
				// the template slot is then looked up under whichever grid was found.
				m_grid = JalroRio.UITool.FindComponent<UIGrid>(transform, "Anim/Content");
				if (m_grid == null)
				{
					m_grid = JalroRio.UITool.FindComponent<UIGrid>(transform, "Anim/Content/Grid");
				}
				
				m_slotBase = JalroRio.UITool.FindComponent<UIAttendance_Slot>(m_grid, "Slot");
				// The template stays hidden so it never shows as a slot; only its clones are
				// listed.
				m_slotBase.gameObject.SetActive(false);

				m_fxReceive = JalroRio.UITool.FindComponent<ResourceAttacher>(transform, "Anim/Effect");
				m_fxReceive.targetActivate = false;
			}
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			SetReceiveEffect();

			for(int i =0; i < m_lstSlot.Count; i++)
			{
				m_lstSlot[i].gameObject.SetActive(false);
			}
			
            SetSlot();
			Refresh();
		}

		protected void SetUpdateData(int target_num, bool isActivate, bool isBlock)
		{
			m_lstSlot[target_num].UpdateData(isActivate, isBlock);
		}

		protected UIAttendance_Slot GetSlot(int num)
		{
			if (m_lstSlot == null)
			{
                m_lstSlot = new List<UIAttendance_Slot>();
			}
			
			// Creates each missing slot up to index num and reuses existing ones, so asking for
			// slot 5 on a list of 2 clones Slot_02 through Slot_05. Clones start inactive and
			// forward clicks to OnClickSlot.
			for (int i = m_lstSlot.Count; i <= num; i++)
			{
				GameObject obj = NGUITools.AddChild(m_grid.gameObject, m_slotBase.gameObject);
				obj.SetActive(false);
				obj.name = string.Format("Slot_{0}", i.ToString("00"));
				
				m_lstSlot.Add(obj.GetComponent<UIAttendance_Slot>());
				m_lstSlot[i].onClickActivate = OnClickSlot;
			}

			return m_lstSlot[num];
		}

		protected void SetReceiveEffect(int target_num = -1)
		{
			// -1 hides the effect; any other value moves it to that slot's position, creating the
			// slot first if needed.
			if (target_num == -1)
			{
				m_fxReceive.SetActive(false);
			}
			else
			{
				Transform t = GetSlot(target_num).transform;
				m_fxReceive.transform.position = t.position;
				m_fxReceive.SetActive(true);
			}
		}

		protected virtual void SetSlot()
		{
		    m_grid.enabled = true;
			m_grid.Reposition();
		}
	}

}
