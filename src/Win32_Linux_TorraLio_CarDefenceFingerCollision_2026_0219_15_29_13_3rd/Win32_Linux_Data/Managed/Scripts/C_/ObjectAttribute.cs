using UnityEngine;
using System.Xml.Serialization;

// ASSET 스크립트
public class ObjectAttribute : AttributeBase
{
	public int level;

	public DEFENCE_MODULE_SEARCH_TYPE module_search_type;
	public DEFENCE_MODULE_ATTACK_TYPE module_attack_type;

	public byte attack_type;	// 0 : 범위공격, 1 : 선공격(방사형), 2 : 고정 포탑(유도), 3 : 고정 포탑(직선)
	public byte target_type;	// 0 : 근거리, 1 : 원거리

	public int category;
	public int resourceKeep;	// 에너지 보유한 양(어둠 에너지)		//.. 고정수치 / 만분율(0-10000)

	public int bulletIdx;					// 발사체 인덱스 가져오기
	public int[] buffIdx;					// 버프 인덱스

	public float attackRadius;				// 공격 처리할 Radius
	public float attackRandomRadius;		// 공격 처리할 Radius안에서 랜덤 공격 범위

	private float _reloadDelay;
	/// <summary>
	/// Adds targetUnitRecallTime, then scales by ATT_SPEED.NowReverseValue: (2 + 3) × 0.5 = 2.5
	/// seconds.
	/// </summary>
	public float reloadDelay{ get{ return ( this._reloadDelay + this.targetUnitRecallTime ) * ( float )ATT_SPEED.NowReverseValue; } set { this._reloadDelay = value; } }			// 발사까지의 딜레이

	private float _shootDelay;
	/// <summary>
	/// Scaled by the same reverse attack speed, e.g. 1 × 0.5 = 0.5 seconds.
	/// </summary>
	public float shootDelay { get { return this._shootDelay * ( float )ATT_SPEED.NowReverseValue; } set { this._shootDelay = value; } }							// 발사 딜레이
	/// <summary>
	/// Nonzero only for attack_type 3; every other type returns 0.
	/// </summary>
	public float limitRange { get { return ( this.attack_type == 3 ) ? ( float )ATT_DISTANCE.NowValue : 0f; } }		// 발사체의 이동 거리
	/// <summary>
	/// A float, so a fractional count rounds the volley up to the next whole shot.
	/// </summary>
	public float shootCount;								// 발사 횟수

	public float attackDistanceNon;
					
	public int conditionIdx;								// 버프를 적용하기 위한 조건을 가지고 있는 인덱스
	public Global.DEF_TRAP_REACTION_TYPE trapReactionType;
	public Global.DEF_TRAP_DAMAGE_TYPE trapDamageType;
	public float trapDelay;

	public int summonMana;				// 유닛 소환 마나
	public int targetUnitIdx;			// 소환할 유닛의 인덱스
	public int targetUnitLevel;			// 소환할 유닛의 레벨
	public int targetUnitRecallCost;	// 유닛 소환 비용
	public int targetUnitRecallTime;	// 유닛 소환 시간

	public int attrIdx;			// 소환자의 능력치 추가 인덱스
	public int attrValue1;		// 소환자의 능력치 추가 값1
	public int attrValue2;		// 소환자의 능력치 추가 값2
}
