/*
 * Holds the collection screen's filter choice (all, owned or not owned) and runs the popup that
 * changes it. PopupSort opens a select popup that lists the three localized labels and marks the
 * current choice. The popup's callback stores the chosen index and refreshes the viewer, which
 * reads SelectViewType when it filters the list. Release resets the filter to ALL.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

namespace UIArmy.UIUnitCollection
{
	public class UIUnitCollectionModel : IModel
	{
		private eViewType	m_viewType	= eViewType.ALL;
		private IController m_controller;

		protected IController Controller{ get{ return m_controller; } }
		public	void SetController(IController controller)			{	m_controller	= controller;	}

		public void Release()
		{
			m_viewType = eViewType.ALL;
		}
		
		
		/* VIEW DATA */
		public eViewType SelectViewType			{ get{ return m_viewType; } }
		public string GetSelectViewTypeString()
		{
			return GetViewTypeString(SelectViewType);
		}
		public string GetViewTypeString(eViewType viewType)
		{
			// A view type with no case keeps idx 0.
			int idx = 0;

			switch(viewType)
			{
			case eViewType.ALL:		idx = 10040403;	break;
			case eViewType.HAVE:	idx = 10040404;	break;
			case eViewType.HAVENT:	idx = 10040405;	break;
			}

			return GlobalFunction.GetString(idx);
		}
		/* ~VIEW DATA */
		
		
		/* POPUP SORT */
		public void PopupSort()
		{
			List<UISelect.SelectData> listSelectData = new List<UISelect.SelectData>();

			// ViewType
			string[] arryString = new string[3];
			// The labels come from casting 0, 1 and 2 to eViewType. OnSelectSortValue turns the
			// chosen index back into a view type with the same cast.
			for (int i = 0; i < 3; i++)
				arryString[i] = GetViewTypeString((eViewType)i);

			listSelectData.Add(new UISelect.SelectData(GlobalFunction.GetString(10040402),
				arryString, (int)SelectViewType));

			System.Action<List<UISelect.SelectData>> callback = OnSelectSortValue;
			SingletonBase<UIManager>.Instance.Activate<UISelectPopup>(callback, listSelectData);
		}
		
		void OnSelectSortValue(List<UISelect.SelectData> selectData)
		{
			// Only the first entry is read, which matches the single entry PopupSort builds.
			m_viewType = (eViewType)selectData[0].m_selectIndex;
			((UIObjectBase)Controller.Viewer()).Refresh();
		}
		/* ~POPUP SORT */
	}
}
