/*
 * A confirmation popup. Activate takes a building index and an int cost from its arguments and
 * shows the cost, so 1500 shows as 1,500. Yes requests that building's completion with true, and
 * No just closes.
 */
using JalroRio;
using UnityEngine;

public class UIPopupLobby : UIBase
{
	public GameObject popupUseCash;

	private int users_bldg_idx;

	private int cost;

	internal override void Activate(params object[] args)
	{
		users_bldg_idx = (int)args[0];
		cost = (int)args[1];
		UILabel component = popupUseCash.transform.FindChild("CostLabel").GetComponent<UILabel>();
		component.text = string.Format("{0:#,##0}", cost);
		base.Activate(args);
	}

	public void OnClickYes()
	{
		SingletonBase<ObjectManager>.Instance.RequestComplete(users_bldg_idx, true);
		SingletonBase<UIManager>.Instance.Deactivate<UIPopupLobby>();
	}

	public void OnClickNo()
	{
		SingletonBase<UIManager>.Instance.Deactivate<UIPopupLobby>();
	}
}
