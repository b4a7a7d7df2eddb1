using UnityEngine;
using System.Collections.Generic;
using Ot;
using JalroRio;


#if IDEFENCEMODEL_REPEAT // repeat of IDefenceModel in Scripts/Global/GlobalDefine.cs, left out of the build
public interface IDefenceModel
{
	IUnitTargetInfomation target { get; }

	// called by Defence Controller
	void SetState(DEFENCE_MODEL_STATE state);
	void Init(ref ObjectAttribute objectAttribute);
	
	// called by monobehaviour
	void UpdateModel();
	void UpdateModelForLobby();
	void Release();
	
	// called by Defence Controller or any other script
	void DieUnit(IUnitTargetInfomation trUnit);
	void ForceTarget(IUnitTargetInfomation trUnit);
}
#endif

public class DefenceModelBase : MonoBehaviour
{
	private DefenceController _defenceController;
	public DefenceController defenceController
	{
		get
		{
			if(_defenceController == null)
			{
				_defenceController = GetComponentInParent<DefenceController>();
			}
			return _defenceController;
		}
	}
	
	private Transform _tr;
	public Transform tr
	{
		get
		{
			if(_tr == null)
			{
				_tr = transform;
			}
			return _tr;
		}
	}
	
	protected IUnitTargetInfomation _target;
	public IUnitTargetInfomation target
	{
		get { return _target; }
		set { _target = value; }
	}

	public bool destroyDisableModel = false;

	protected IDefenceModule searchModule;
	protected IDefenceAnimModule animModule;
	protected IDefenceAttackModule attackModule;
	protected IDefenceDestroyModule destroyModule;
	
	protected DEFENCE_MODEL_STATE _state;
	public DEFENCE_MODEL_STATE state { get { return _state; } }
	
	private List<GameObject> effectObj = new List<GameObject>();

	public virtual void Init(ref ObjectAttribute objectAttribute)
	{
		_target = null;
		
		#region 모듈 생성.
		
		// animation module 만들기...
		// animation module은 제일 먼저 만들어준다. Attack Module 생성시 animation module 이 먼저 만들어져 있어야 한다.
		if(animModule == null)
		{
			animModule = GetComponent<IDefenceAnimModule>();
			if(animModule == null)
			{
				animModule = GetComponentInChildren<IDefenceAnimModule>();
			}
		}

		// Destroy Module 생성
		if(destroyModule == null)
		{
			destroyModule = GetComponent<IDefenceDestroyModule>();
		}
		
		// Search Module 생성...
		switch(objectAttribute.module_search_type)
		{
			case DEFENCE_MODULE_SEARCH_TYPE.NONE : searchModule = null; break;
			case DEFENCE_MODULE_SEARCH_TYPE.NEAR : searchModule = gameObject.AddComponent<DefenceModule_NearSearchTarget>(); break;
			case DEFENCE_MODULE_SEARCH_TYPE.NEAR_NOT_DUPLICATE : searchModule = gameObject.AddComponent<DefenceModule_NearNotDuplicate>(); break;
			case DEFENCE_MODULE_SEARCH_TYPE.TOWNHALL_HP : searchModule = gameObject.AddComponent<DefenceModule_TownhallHP>(); break;
		}
		if(searchModule != null) searchModule.Init(ref objectAttribute);

		// Attack Module 생성
		switch(objectAttribute.module_attack_type)
		{
			case DEFENCE_MODULE_ATTACK_TYPE.NONE : attackModule = null; break;
			case DEFENCE_MODULE_ATTACK_TYPE.NORMAL : attackModule = gameObject.AddComponent<DefenceModule_NormalAttack>(); break;
		}
		if(attackModule != null) attackModule.Init(ref objectAttribute);
		#endregion
	}

	private void OnDestroy()
	{
		if(searchModule != null) searchModule.Release();
		if(animModule != null) animModule.Release();
		if(attackModule != null) attackModule.Release();
	}
}

[System.Serializable]
public class DefenceAnimStateData
{
	public string animName;						// 애니메이션 이름
	public GameObject effectPrefab;				// 이펙트 프리팹
	public float preEffectDelay;				// 타겟팅 이펙트 보여지기 까지 딜레이
	public float afterEffectDelay;				// 타겟팅 이펙트 끄기 전 딜레이
	public Transform effectPosition;			// 타겟점
	public bool forceGround;					// 타겟이 지면에 안닿을때(점프문제- 공중에 붕 떠있을때) 강제로 지면레벨로 타겟포지션을 잡는다
	
	[HideInInspector]
	public GameObject effectObj;
	
	public void init(bool createDummyObject = false, Transform parent = null)
	{
		if(effectPrefab != null)
		{
			effectObj = GameObject.Instantiate(effectPrefab) as GameObject;
			effectObj.transform.parent = parent;
			if(effectPosition != null)
			{
				effectObj.transform.position = effectPosition.position;
			}
			else
			{
				effectObj.transform.localPosition = Vector3.zero;
			}
			effectObj.SetActive(false);
		}
		else if(createDummyObject)
		{
			effectObj = new GameObject("TargetingObject");
			effectObj.transform.parent = parent;
			if(effectPosition != null)
			{
				effectObj.transform.position = effectPosition.position;
			}
			else
			{
				effectObj.transform.localPosition = Vector3.zero;
			}
			effectObj.SetActive(false);
		}
	}
	
	public void ShowEffect(bool flag, Transform trTarget = null)
	{
		if(effectObj != null)
		{
			if(trTarget != null)
			{
				if(forceGround)
				{
					Vector3 tempTarget = trTarget.position;
					tempTarget.y = 0.1f;
					effectObj.transform.position = tempTarget;
				}
				else effectObj.transform.position = trTarget.position;
			}
			
			effectObj.SetActive(flag);
		}
	}
	
	public void Release()
	{
		GameObject.Destroy(effectObj);
		effectObj = null;
	}
}
