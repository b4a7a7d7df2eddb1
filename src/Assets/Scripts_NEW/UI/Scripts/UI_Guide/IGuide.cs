using UnityEngine;

namespace UI_Guide
{
	/// <summary>
	/// A guide mark on a UI object: GuideManager turns it on when the running guide's table row names its mark type and value.
	/// </summary>
	public interface IGuide
	{
		TableGuide.MarkData.EMark_Type GetMarkType();
		void SetMarkValue(int value);
		int GetMarkValue();
		void SetActive(bool isActive);
	}
}
