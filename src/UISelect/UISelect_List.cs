using UnityEngine;
using System.Collections.Generic;
using UISelect;

namespace UISelect
{
	public struct SelectData
	{
		public string 	m_title;
		public string[] m_listString;
		public int		m_selectIndex;
		public bool		m_viewIncrease;		// 오름차순 / 내림차순 토글 아이콘 보여줄 껀지
		public bool		m_isIncrease;		// 초기 설정을 오름차순으로 할껀지. ( m_viewIncrease 가 true 일 경우에만 적용 )

		public SelectData(string title, string[] listString, int selectIndex, bool viewIncrease = false, bool isIncrease = false)
		{
			m_title			= title;
			m_listString	= listString;
			m_selectIndex	= selectIndex;
			m_viewIncrease	= viewIncrease;
			m_isIncrease	= isIncrease;
		}
	}
}

namespace UISelect
{
	public class UISelect_List : UIListBase<string> 
	{
		private UILabel				m_lblTitle;
		private UISprite			m_imgIncrease;

		private SelectData			m_originalData;

		// 오름차순 : true, 내림차순 : false
		private bool				m_increase;

		protected override void Init ()
		{
			if(IsInit.Equals(false))
			{
				base.Init ();
				m_lblTitle		= base.transform.FindChild("Top/lblTitle").GetComponent<UILabel>();
				m_imgIncrease	= base.transform.FindChild("Toggle/imgIncrease").GetComponent<UISprite>();
			}
		}

		public void SetData(SelectData data)
		{
			m_originalData = data;
		}

		protected override void PrevOpen ()
		{
			base.PrevOpen ();

			// 데이터 설정
			m_lblTitle.text		= m_originalData.m_title;
			// The array is copied into a new list, so changes to the list leave m_originalData
			// untouched.
			SetData(new List<string>(m_originalData.m_listString));
			this.baseSelectIndex= m_originalData.m_selectIndex;

			m_increase			= m_originalData.m_isIncrease;

			// 오름차순 / 내림차순 토글 설정
			m_imgIncrease.enabled = m_originalData.m_viewIncrease;
			SetDecreseIcon();
		}

		protected override void OnUpdateItem (int index, GameObject go)
		{
			base.OnUpdateItem (index, go);

			// 선택된 아이템이 변경되었을 때 처리
			if(this.m_selectIndex == index)
			{
				// The sort icon follows the selected item as rows are refreshed.
				SetIncreasePosition(go.transform);
			}
		}

		/// <summary>
		/// UISelect_Slot에 의해 호출된 OnClickSlot
		/// </summary>
		public void OnClickSlot(GameObject go)
		{
			if(m_originalData.m_viewIncrease)
			{
				// 같은 거 눌렀을 땐 오름차순 / 내림차순 토글.
				// 다른 거 눌렀을 때 오름차순은 유지 
				if(m_imgIncrease.transform.parent == go.transform)
				{
					m_increase = !m_increase;
					SetDecreseIcon();
				}
				else
				{
					SetIncreasePosition(go.transform);
				}
			}
		}

		/// <summary>
		/// 새로 선택된 슬롯에 따라 아이콘 위치 이동
		/// </summary>
		private void SetIncreasePosition(Transform parentTrans)
		{
			m_imgIncrease.transform.parent = parentTrans;

			Vector3 currentLocalPosition = m_imgIncrease.transform.localPosition;
			// y is zeroed so the icon sits level with its new slot, and x is kept.
			currentLocalPosition.y = 0;
			m_imgIncrease.transform.localPosition = currentLocalPosition;
		}

		private void SetDecreseIcon()
		{
			GlobalFunction.SetSortIncreaseSprite(m_imgIncrease, m_increase);
		}

		public SelectData GetSelectData()
		{
			// The title and list stay as given, while the selection and sort direction are the
			// current ones.
			SelectData	selectData = new SelectData(m_originalData.m_title, m_originalData.m_listString, m_selectIndex, m_originalData.m_viewIncrease, m_increase);
			return selectData;
		}
	}
}
