using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Holds a unit's stats as AttributeData objects. The getters return the same objects, so callers
/// change them in place.
/// </summary>
[System.Serializable]
public class AttributeBase : MonoBehaviour
{
	private IUnitTargetInfomation _rootInfo;

	/// <summary>
	/// 현재 체력
	/// </summary>
	protected AttributeDataHP _hp;

	/// <summary>
	/// 최대 체력
	/// </summary>
	protected AttributeDataInt _hpMax;

	/// <summary>
	/// 공격력
	/// </summary>
	protected AttributeDataInt _att;

	/// <summary>
	/// 공격속도
	/// </summary>
	protected AttributeDataFloat _attSpeed;

	/// <summary>
	/// 공격 범위
	/// </summary>
	protected AttributeDataFloat _attDistance;

	/// <summary>
	/// 리듀스
	/// </summary>
	protected AttributeDataInt _reduceDamage;

	/// <summary>
	/// 이동속도
	/// </summary>
	protected AttributeDataFloat _moveSpeed;

	/// <summary>
	/// 힐
	/// </summary>
	protected AttributeDataInt _heal;

	/// <summary>
	/// Looked up on this GameObject and cached; a null result means the lookup is repeated on each
	/// access.
	/// </summary>
	protected IUnitTargetInfomation RootInfo
	{
		get
		{
			if (_rootInfo == null)
			{
				_rootInfo = GetComponent<IUnitTargetInfomation>();
			}

			return _rootInfo;
		}
	}

	/// <summary>
	/// 현재 체력
	/// </summary>
	public AttributeDataHP HP { get { return _hp; } }

	/// <summary>
	/// 최대 체력
	/// </summary>
	public AttributeDataInt HP_MAX { get { return _hpMax; } }

	/// <summary>
	/// 공격력
	/// </summary>
	public AttributeDataInt ATT { get { return _att; } }

	/// <summary>
	/// 공격 속도
	/// </summary>
	public AttributeDataFloat ATT_SPEED { get { return _attSpeed; } }

	/// <summary>
	/// 공격 범위
	/// </summary>
	public AttributeDataFloat ATT_DISTANCE { get { return _attDistance; } }

	/// <summary>
	/// 리듀스
	/// </summary>
	public AttributeDataInt REDUCE_DAMAGE { get { return _reduceDamage; } }

	/// <summary>
	/// 이동속도
	/// </summary>
	public AttributeDataFloat MOVE_SPEED { get { return _moveSpeed; } }

	/// <summary>
	/// 회복력
	/// </summary>
	public AttributeDataInt HEAL { get { return _heal; } }

	/// <summary>
	/// A CURSE_ATK bullet condition replaces attack power with its own value. Otherwise
	/// ATT.NowValue is used, with its bonuses.
	/// </summary>
	public ObscuredInt AP
	{
		get
		{
			if (RootInfo.conditionInfo.DicBulletCondition != null && 
					RootInfo.conditionInfo.DicBulletCondition.ContainsKey(Global.BulletCondition_Type.CURSE_ATK))
			{
				BulletCondition_CurseAttack curseBullet = RootInfo.conditionInfo.DicBulletCondition[Global.BulletCondition_Type.CURSE_ATK] as BulletCondition_CurseAttack;
				if (curseBullet != null)
				{
					return curseBullet.GetAp();
				}		
			}

			return ATT.NowValue;
		}
	}

	/// <summary>
	/// Sets each stat's floor: HP 0, HP_MAX and ATT 1, ATT_SPEED 0.1, MOVE_SPEED and ATT_DISTANCE
	/// 1.
	/// </summary>
	public AttributeBase()
	{
		_hp = new AttributeDataHP(0);
		_hpMax = new AttributeDataInt(1);
		_att = new AttributeDataInt(1);
		_attSpeed = new AttributeDataFloat(0.1f);
		_attDistance = new AttributeDataFloat(1f);
		_reduceDamage = new AttributeDataInt(0);
		_moveSpeed = new AttributeDataFloat(1f);
		_heal = new AttributeDataInt(0);
	}

	/// <summary>
	/// Only values are zeroed, not floors, so HP_MAX.NowValue still reads 1 and ATT_SPEED 0.1
	/// afterwards. Unity also calls a Reset method when the component is reset in the editor.
	/// </summary>
	public virtual void Reset()
	{
		_hp.Init(0);
		_hpMax.Init(0);
		_att.Init(0);
		_attSpeed.Init(0f);
		_attDistance.Init(0f);
		_reduceDamage.Init(0);
		_moveSpeed.Init(0f);
		_heal.Init(0);
	}
}
