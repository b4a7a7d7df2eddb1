/*
 * Popup that shows two messages and fills reward slots from a LitJson packet; Activate resets
 * every slot before writing packet entries, and Deactivate clears them again.
 */
using UnityEngine;
using LitJson;
using UIReward;
using JalroRio;

/// <summary>
/// 보상 슬롯, 서버에서 보상 아이템을 자동으로 출력해주는 팝업 입니다. 
/// </summary>
public class UIRewardManager : UIBase 
{
	public Transform		m_transContent;
	private UILabel			m_lblRewardMessage;
	private UILabel			m_lblReceiveMessage;

	private UIReward_Slot[]	m_rewardSlot;

	protected override void Init()
	{
		if(IsInit.Equals(false))
		{
			base.Init ();

			m_lblRewardMessage = m_transContent.FindChild("Anchor_Top/lblRewardMessage").GetComponent<UILabel>();
			m_lblReceiveMessage= m_transContent.FindChild("Anchor_Bottom/lblReceiveMessage").GetComponent<UILabel>();

			m_rewardSlot = m_transContent.GetComponentsInChildren<UIReward_Slot>(true);
		}
	}

	internal override void Activate (params object[] args)
	{
		base.Activate (args);

		// 패킷 스크립트에서 LitJson.JsonData로 Parse 한 후 보내주게 짜주세요. 
		if(args.Length < 3)
		{
			// Expects args as reward message, receive message and JsonData; with fewer than three
			// the popup closes itself right away.
			OnClickBack();
			return;
		}

		string m_rewardMessage = args[0] as string;
		string m_receiveMessage= args[1] as string;
		JsonData m_packetData  = args[2] as JsonData;

		m_lblRewardMessage.text = m_rewardMessage;
		m_lblReceiveMessage.text = m_receiveMessage;

		// 일단 보상 슬롯 전부 초기화
		for(int i=0; i<m_rewardSlot.Length; ++i)
		{
			m_rewardSlot[i].SetData();
		}

		// 넘어온 값에 대해서 설정해줌. 
		if(m_packetData.IsArray)
		{
			// An array packet fills slot i from entry i, so a two-entry array shows in the first
			// two slots; a single object fills slot 0 only.
			for(int i=0; i<m_packetData.Count; ++i)
			{
				m_rewardSlot[i].SetData(m_packetData[i]);
			}
		}
		else
		{
			m_rewardSlot[0].SetData(m_packetData);
		}

		PlayAnim(true, true);
	}

	internal override void Deactivate ()
	{
		base.Deactivate ();

		if(m_rewardSlot != null)
		{
			for(int i=0; i<m_rewardSlot.Length; ++i)
			{
				m_rewardSlot[i].SetData();
			}
		}
	}

	public override void OnClickBack()
	{
		if(isDisableBackButton)		return;
		// Set before closing so repeated back presses close only once.
		isDisableBackButton = true;

		this.Close<UIRewardManager> ();
	}
}
