/*
 * Popup content that shows a message and a row of resource amounts. A one-time Init finds the
 * label, the grid and the hidden template slot. SetData then reads type and amount pairs, clones
 * the template into the grid for each non-zero amount and repositions the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

namespace UIPopup
{
	public class ContentResource : IContent
	{
		private Transform m_trTarget;
		
		private Boolean m_init;

		private UILabel m_lblMessage;

		private UIGrid m_grid;

		private UICard.UIItemInfo m_infoBase;
		private List<UICard.UIItemInfo> m_lstItemInfo;

		public ContentResource()
		{
		}

		public static IContent LoadPrefab(Transform parent)
		{
			if (parent == null) {
				return null;
			}

			GameObject parent2 = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Popup/ContentResource");
			parent2.transform.parent = parent;
			parent2.transform.localPosition = Vector3.zero;
			parent2.transform.localRotation = Quaternion.identity;
			parent2.transform.localScale = Vector3.one;

			IContent content = new ContentResource();
			content.SetTransform(parent2.transform);

			return content;
		}

		public void SetTransform(Transform trans)
		{
			this.m_trTarget = trans;
		}

		public EventDelegate.Parameter OkParameter()
		{
			return null;
		}

		public void SetData(params object[] args)
		{
			if (m_trTarget == null) {
				return;
			}

			Init();

			m_lblMessage.text = args[0] as string;

			// Arguments after the message are pairs: with 5 args, i takes the values 1 and 3,
			// reading type and amount from indices 1-2 and then 3-4.
			for (int i = 1; i < args.Length; i += 2) {
				Global.EDEF_ITEM_TYPE type = (Global.EDEF_ITEM_TYPE)args[i];
				int value = (int)args[i + 1];

				AddResource(type, value);
			}

			m_grid.enabled = true;
			m_grid.Reposition();
		}
		
		private void Init()
		{
			if (m_init.Equals(false)) {
				m_init = true;
				m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
				m_grid = UITool.FindComponent<UIGrid>(m_trTarget, "Grid");
				m_infoBase = UITool.FindComponent<UICard.UIItemInfo>(m_grid, "Slot");
				// The template stays hidden; only its clones are shown.
				m_infoBase.gameObject.SetActive(false);
			}
		}

		void AddResource(Global.EDEF_ITEM_TYPE item_type, int cash_value)
		{
			// A zero amount adds no slot, so a pair with 0 leaves no gap in the grid.
			if (cash_value == 0) {
				return;
			}

			if (m_lstItemInfo == null) {
				m_lstItemInfo = new List<UICard.UIItemInfo>(2);
			}
			
			// Each clone is parented to the grid so that Reposition lays it out with the others.
			GameObject instObj = UnityEngine.Object.Instantiate(m_infoBase.gameObject, m_grid.transform);
			UICard.UIItemInfo ii = instObj.GetComponent<UICard.UIItemInfo>();
			ii.SetData(item_type, 0, cash_value);
			m_lstItemInfo.Add(ii);
			instObj.SetActive(true);
		}

		public void Refresh()
		{
		}
	}
}
