using System.Collections;
using UnityEngine;
using JalroRio;

/// <summary>
/// 자원 수집 연출: on a gathering building's "hud", after a gather the coins fly to the resource bar,
/// whose effect and icon animation then play. Idx is the users building idx; isMove holds while the coins fly.
/// </summary>
public class GoldLime_Direction : MonoBehaviour
{
	public enum TYPE
	{
		GOLD,
		LIME,
	}

	const float kMoveTime = 0.5f;

	public int Idx = 0;

	bool m_isMove = false;
	public bool isMove
	{
		get { return m_isMove; }
	}

	public void Start_Animation()
	{
		if (m_isMove)
		{
			return;
		}

		gameObject.SetActive(true);
		StartCoroutine(MoveToResourceBar(GetResourceType()));
	}

	IEnumerator MoveToResourceBar(TYPE type)
	{
		m_isMove = true;
		yield return new WaitForSeconds(kMoveTime);

		UIUserResouce_Manager resource = UIUserResouce_Manager.instance;
		if (resource != null)
		{
			Transform effect = resource.get_EffectTransform(type);
			if (effect != null)
			{
				effect.gameObject.SetActive(true);
			}
			resource.play_IconAnimation(type);
		}
		m_isMove = false;
	}

	TYPE GetResourceType()
	{
		UserDataManager.Users_Bldg usersBldg;
		if (GlobalBase<UserDataManager>.Instance.users_bldgs.TryGetValue(Idx, out usersBldg))
		{
			TableBuilding.Data data = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(usersBldg.Bldg_IDX);
			if (data != null && data.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER)
			{
				return TYPE.LIME;
			}
		}
		return TYPE.GOLD;
	}
}
