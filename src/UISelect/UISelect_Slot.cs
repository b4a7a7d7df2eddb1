using UnityEngine;
using UISelect;

namespace UISelect
{
	public class UISelect_Slot : UIListSlotBase<string> 
	{
		private UILabel	m_lblString;

		public override void Init ()
		{
			// m_lblString doubles as the init-once flag, so base.Init runs only on the first call.
			if(m_lblString == null)
			{
				base.Init ();
				m_lblString = base.transform.FindChild("lblString").GetComponent<UILabel>();
			}
		}

		protected override void UpdateUI ()
		{
			Init();
			m_lblString.text = this.Data;
		}
		
		protected override void OnClickSlot ()
		{
			// UIBase 클래스에 만들어진 것을 UIListBase 아닌 다른 곳에서 사용할 예정이였기에
			// UIListBase 클래스 인터페이스는 ItemClick에 대응하도록 해야했기에
			// 기존의 BaseSlot 관련 부분 설계를 변경해야 했다.
			//(변경 방식) child -> parent (함수) -> BaseClick
			UISelect_List	selectList = this.m_controller as UISelect_List;
			// m_controller must be a UISelect_List; any other controller leaves selectList null
			// here.
			selectList.OnClickSlot(this.gameObject);

			// 또한, 선택됬을 때 갱신해야 하는 것은 부모와만 연관되어야 하면, (UI는, 슬롯 하나만 다른 옵션과 섞여서 변경 하면 안됨)
			// BaseSelect 호출은 UIListBase 에서 마지막 갱신 부분에서 호출되어야 함.
			base.OnClickSlot ();
		}
	}
}
