/*
 * Hosts one child page per Page_Type, each built from its prefab during Init, and shows only the
 * current page. Open records the target page and then opens the viewer. PrevOpen opens the current
 * page and closes any other active page, and PostOpen tells the controller the Viewer event is
 * done. Back presses and animation time go to the current page when it has an entry.
 */
using System.Collections.Generic;
using UnityEngine;

using JalroRio;

namespace UIAttendance
{
	public class UIAttendance_Viewer : UIObjectBase, IViewer
	{
		private Page_Type currentPage;
		private Dictionary<Page_Type, Sub.UIAttendance_SubBase> m_dicPage;

		private IController m_controller;
		protected IController Controller { get { return m_controller; } }
		public void SetController(IController controller) { m_controller = controller; }

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				if (m_dicPage == null)
				{
					m_dicPage = new Dictionary<Page_Type, Sub.UIAttendance_SubBase>(2);
				}

				// Max is skipped because it has no page. A type without a prefab or without a
				// UIAttendance_SubBase component gets no entry, which is why lookups by page check
				// ContainsKey.
				foreach (Page_Type i in System.Enum.GetValues(typeof(Page_Type)))
				{
					if (i == Page_Type.Max)
						{ continue; }

					GameObject org_obj = LoadPrefab(i);
					if (org_obj != null)
					{
						GameObject group = NGUITools.AddChild(this.gameObject, org_obj);
						Sub.UIAttendance_SubBase page = group.GetComponent<Sub.UIAttendance_SubBase>();
						if (page != null)
						{
							// Pages get whatever controller is set at the time Init runs.
							page.SetController(Controller);
							page.SetActive(false);
							m_dicPage.Add(i, page);
						}
					}
				}
			}
		}

		public void Open(Page_Type target_page)
		{
			currentPage = target_page;
			base.Open(true);
		}

		protected override void PrevOpen()
		{
			base.PrevOpen();

			foreach (Page_Type page_type in m_dicPage.Keys)
			{
				Sub.UIAttendance_SubBase page = m_dicPage[page_type];

				if (page_type == currentPage)
				{
					if (page.IsActive == false)
					{
						page.Open(true);
					}
				}
				else
				{
					if (page.IsActive == true)
					{
						page.Close(true);
					}
				}
			}
		}

		protected override void PostOpen()
		{
			base.PostOpen();
			Controller.RemoveEvent();
		}

		/// <summary>
		/// Closes only the active child pages; the base Close is not called.
		/// </summary>
		public override void Close(bool waitAnim = true)
		{
			foreach (Page_Type page_type in m_dicPage.Keys)
			{
				UIObjectBase page = m_dicPage[page_type];
				if (page.IsActive == true)
				{
					page.Close(true);
				}
			}
		}

		/// <summary>
		/// Uses the current page's timing while that page is active, otherwise the base timing.
		/// </summary>
		public override float GetAnimTime(bool isActive)
		{
			if (m_dicPage.ContainsKey(currentPage))
			{
				UIObjectBase target_page = m_dicPage[currentPage];
				if (target_page != null && target_page.IsActive)
				{
					return target_page.GetAnimTime(isActive);
				}
			}

			return base.GetAnimTime(isActive);
		}

		private GameObject LoadPrefab(Page_Type page)
		{
			string path = string.Empty;
			switch (page)
			{
				case Page_Type.Main:
					path = "Attendance/Attendance_Main";
					break;

				case Page_Type.Monthly:
					path = "Attendance/Attendance_Monthly";
					break;

				case Page_Type.Consecutive:
					path = "Attendance/Attendance_Consecutive";
					break;

				case Page_Type.Accumulate:
					path = "Attendance/Attendance_Accumulate";
					break;
			}

			GameObject obj = null;
			if(string.IsNullOrEmpty(path) == false)
				{ obj = ResourceLoader.GetPrefab(ResourceLoader.DATA.UI, path) as GameObject; }

			return obj;
		}

		public override void OnClickBack()
		{
			if (m_dicPage.ContainsKey(currentPage))
			{
				m_dicPage[currentPage].OnClickBack();
			}
		}

		public override void Release()
		{
		}
	}
}
