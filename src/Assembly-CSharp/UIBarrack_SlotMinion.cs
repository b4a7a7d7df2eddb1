using UnityEngine;

using JalroRio;

/// <summary>
/// One slot in the barrack list. Data is a unit idx, and 0 means an empty slot.
/// </summary>
public class UIBarrack_SlotMinion : UIListSlotBase<int>
{
	private UICard.UIMinionInfo m_minionSlot;
	private GameObject m_objEquit;
	private GameObject m_objLock;
	private UIBarrack _uiBarrack;

	public UIBarrack m_uiBarrack
	{
		get
		{
			if(_uiBarrack == null)
			{
				_uiBarrack = JalroRio.SingletonBase<UIManager>.Instance.Get<UIBarrack>();
			}

			return _uiBarrack;
		}
	}

	public override void Init()
	{
		if (IsInit.Equals(false))
		{
			base.Init();

			Transform trans = transform;

			m_minionSlot = UITool.FindComponent<UICard.UIMinionInfo>(trans, "MinionInfo_Slot");
			m_minionSlot.SetDefault();

			m_objEquit = UITool.FindGameObject(trans, "Equit"); 
            m_objLock = UITool.FindGameObject(trans, "Lock");
		}
	}

	protected override void UpdateUI()
	{
		// UpdateUI can run before the list has called Init, so finds are done here on demand.
		Init();

		if(0.Equals(Data))
		{
			m_objEquit.SetActive(false);
            m_objLock.SetActive(false);
			m_minionSlot.gameObject.SetActive(false);
			return;
		}
		m_objEquit.SetActive(false);
        m_objLock.SetActive(false);
		//내 유닛 데이터 존재 유무 체크하여 해금 유무 다르게 활성화
		UserDataManager.Users_Minion userMinion = GlobalBase<UserDataManager>.Instance.GetMinion(Data);
		
		m_minionSlot.gameObject.SetActive(true);
		m_minionSlot.SetData(Data,true,1);
		// The owned state sets the tween value. A unit held by another barrack forces it off
		// below.
		m_minionSlot.SetTweenWidgetValue(userMinion != null);


		//선택 슬롯 활성화 표시
		if(m_uiBarrack.SelectUnitIndex == Data)
		{
			m_objEquit.SetActive(true);
		}
		//장착 여부 = 봉인이미지 표시, 선택 불가
		else if (m_uiBarrack.CheckOtherBarrackEquip(Data))
		{
			m_objEquit.SetActive(true);
			m_objLock.SetActive(true);
			m_minionSlot.SetTweenWidgetValue(false);
		}
	}
	override protected void OnClickSlot()
	{
		base.OnClickSlot();

		// Units the user does not own can't be picked.
		if(GlobalBase<UserDataManager>.Instance.GetMinion(Data) == null)
		{
			return;
		}

		//이미 선택되어있거나 다른 병영에서 장착되어있으면 선택하지 못하도록 처리
		//다른데서 장착된 slot에 리스너가가 추가되어있으나 UIList에서 검사하기전에 검출하는 부분이 없어 분리해둠
		if(m_uiBarrack.SelectUnitIndex == Data || m_uiBarrack.CheckOtherBarrackEquip(Data))
		{
			return;
		}

		m_uiBarrack.OnClickSlot(Data);
	}
}
