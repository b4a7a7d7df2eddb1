using UnityEngine;

namespace UIPopup
{
	/// <summary>
	/// 팝업(UIPopup) 안에 들어가는 내용 (메시지, 입력, 이미지...)
	/// </summary>
	public interface IContent
	{
		void SetTransform(Transform trans);
		void SetData(params object[] args);
		/// <summary>
		/// OkParameter is the one member here that hands a value back to the popup.
		/// </summary>
		EventDelegate.Parameter OkParameter();
		void Refresh();
	}
}

namespace Option
{
	/// <summary>
	/// 옵션 화면의 탭 하나
	/// </summary>
	public interface IOption
	{
		void Open(bool waitAnim = true);
		void Close(bool waitAnim = true);
		void Refresh();

		/// <summary>열린 팝업이 있으면 닫고 true</summary>
		bool ClosePopup();
	}
}

namespace UIArmy
{
	/// <summary>
	/// 아바타 슬롯의 표시 상태
	/// </summary>
	public enum EViewType
	{
		/// <summary>
		/// None is first, so it is the value an unset EViewType takes.
		/// </summary>
		None,
		Use,
		Select,
		Buy,
		Lock,
	}

	/// <summary>
	/// 아바타 슬롯(UIArmy_AvatarSlot)이 자기 리스트에게 묻고 알리는 것
	/// </summary>
	public interface IUIArmyList
	{
		EViewType GetViewType(int unitIndex);
		void OnClick_AvatarUse(int unitIndex);
		void OnClick_Use(int unitIndex);
		void OnClick_Select(int unitIndex);
		void OnClick_Buy(int unitIndex);
		void OnClick_Lock(int unitIndex);
	}
}
