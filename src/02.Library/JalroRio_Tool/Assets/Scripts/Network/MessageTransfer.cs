// The game's message transfer: a unit's child part (its "shape") passes the hits and heals it receives on to the unit.
using UnityEngine;

/// <summary>
/// 유닛의 자식 (shape) 에 붙어서 맞은 것 / 회복을 유닛 (receiver) 에게 넘긴다.
/// receiver 는 UnitAttribute 가 Awake 에서 자기 transform 으로 정해준다.
/// </summary>
public class MessageTransfer : MonoBehaviour
{
	private Transform m_receiver;

	public void SetReceiver(Transform receiver)
	{
		m_receiver = receiver;
	}

	public void OnHit(int damage, Transform trBoom = null, bool isMultiBoom = false)
	{
		if (m_receiver == null)
		{
			return;
		}

		IUnitTargetInfomation unit = m_receiver.GetComponent<IUnitTargetInfomation>();
		if (unit != null)
		{
			unit.OnHit(damage, trBoom, isMultiBoom);
		}
	}

	public void OnHeal(int heal)
	{
		if (m_receiver == null)
		{
			return;
		}

		m_receiver.SendMessage("OnHeal", heal, SendMessageOptions.DontRequireReceiver);
	}
}
