/*
 * Spawns visual effect objects on units, buildings or plain transforms, keeps a list of the ones
 * it spawns, and later destroys, hides or shows them. Load must run first as a coroutine: it adds
 * a HitEffectManager if there is none, then sets each bullet-condition EffectData's prefab from
 * its name. The single-EffectData PlayEffect builds, places and records each effect, and the other
 * Play methods pick the data and anchor and then call it. LateUpdate turns delayed effects on and
 * drops dead entries. The StopEffect overloads find entries by owner, by instance ID or by both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebSocketSharp;

using JalroRio;

public class EffectManager : SingletonBase<EffectManager>
{
	public BuffEffects		buffEffects;
	public BulletConditions	BulletConditionEffects;
	public SkillConditions  SkillConditionEffects;
	
	/// <summary>
	/// Record for one spawned effect. ElapsedTime starts at zero and grows by Time.deltaTime each
	/// LateUpdate, and ActivatedTime is set to Time.time when the object is switched on.
	/// </summary>
	class EffectInstance
	{
		public Transform OwnerTransform {get; set;}
		public GameObject EffectObject {get; set;}
		public float DelayTime {get; set;}
		public float ActivatedTime {get; set;}
		public float ElapsedTime {get; set;}
	}
	/// <summary>
	/// The live effects that LateUpdate, StopEffect, RemoveAll, HideAll and ShowAll walk. Only the
	/// single-EffectData PlayEffect adds to it.
	/// </summary>
	private List<EffectInstance> arEffectInstance = new List<EffectInstance>();
	Dictionary<string, EffectDisableTime> diceffectInstance = new Dictionary<string, EffectDisableTime>();
	
	
	/// <summary>
	/// Runs in one frame. The trailing yield only lets Load chain it with StartCoroutine. Arrays
	/// that are null are skipped, and each entry's effectPrefab is replaced by the ResourceLoader
	/// lookup of its effectName.
	/// </summary>
	public IEnumerator LoadBulletConditionEffects()
	{
		List<EffectData[]> effectList = new List<EffectData[]>();
		effectList.Add(BulletConditionEffects.SLOW);
		effectList.Add(BulletConditionEffects.STUN);
		effectList.Add(BulletConditionEffects.FIREDOT);
		effectList.Add(BulletConditionEffects.FIREDOTPCT);
		effectList.Add(BulletConditionEffects.POISONDOT);
		effectList.Add(BulletConditionEffects.POISONDOTPCT);
		effectList.Add(BulletConditionEffects.FREEZING);
		effectList.Add(BulletConditionEffects.ATTACK);
		effectList.Add(BulletConditionEffects.CURSEATTACK);
		effectList.Add(BulletConditionEffects.ATTACKDOWN);
		effectList.Add(BulletConditionEffects.ATTACKSPEEDDOWNPCT);
		effectList.Add(BulletConditionEffects.CORROSIONDOT);
		effectList.Add(BulletConditionEffects.CORROSIONDOT_PCT);
		effectList.Add(BulletConditionEffects.REDUCE_DAMAGE_PCT);
		
		foreach(EffectData[] list in effectList)
		{
			if(list != null)
			{
				foreach(EffectData data in list)
				{
					data.effectPrefab = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, data.effectName) as GameObject;
				}
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Run through StartCoroutine. The HitEffectManager check comes first so the component exists
	/// before any condition prefabs are loaded.
	/// </summary>
	public IEnumerator Load()
	{
		if(gameObject.GetComponent<HitEffectManager>() == null)
		{
			gameObject.AddComponent<HitEffectManager>();
		}
		yield return StartCoroutine(LoadBulletConditionEffects());
		yield return null;
	}	
	
	/// <summary>
	/// Unload and Reset both go through RemoveAll with the default deferred Destroy.
	/// </summary>
	public void Unload()
	{
		RemoveAll();
		return;
	}
	
	public void Reset()
	{
		RemoveAll();
		return;
	}
	
	void LateUpdate()
	{
		// Walking backwards means removing the current entry does not shift the entries not yet
		// visited.
		for (int i = arEffectInstance.Count - 1; i >= 0; --i) {
			EffectInstance instance = arEffectInstance[i]; //#2122 : List의 항목을 제거하면서 해당 리스트에 접근하여 생긴 문제
			
			// Unity's null check is also true for destroyed objects, so an entry is dropped once
			// its effect or its owner is gone.
			if(instance.EffectObject == null || instance.OwnerTransform == null) {
				arEffectInstance.Remove(instance);
				continue;
			}
			
			instance.ElapsedTime += Time.deltaTime;
			// A delayed effect is switched on once ElapsedTime reaches DelayTime. For example,
			// with a delay of 0.5 and 0.02-second frames, it turns on at the frame where
			// ElapsedTime first reaches 0.5. The condition stays true on later frames, so
			// SetActive and ActivatedTime are applied again each frame after that.
			if(instance.DelayTime > 0f) {
				if(instance.DelayTime <= instance.ElapsedTime) {
					instance.EffectObject.SetActive(true);
					instance.ActivatedTime = Time.time;
				}
			}
		}
	}
	
	/// <summary>
	/// Instantiates at the given pose, applies the scale and activates the copy. It is not added to
	/// arEffectInstance, so StopEffect, RemoveAll and HideAll never touch it and the caller owns
	/// it.
	/// </summary>
	public GameObject PlayEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, Vector3 scale)
	{
		GameObject effect = Instantiate(effectPrefab, position, rotation ) as GameObject;
		
		if(effect == null)
		{
			Debugger.LogError(string.Format("Failure EffectManager {0} Instantiate", effectPrefab.name));
			return null;
		}
		effect.transform.localScale = scale;
		effect.SetActive(true);
		
		return effect;
	}
	
	//additional : play effect using attachment information
	//temporarily consider ParticleScaler functional  
	public int PlayEffect(Transform ownerTransform, EffectData effectData, float scale=1f, bool autoDestroy = true, GameObject effecttemp = null)
	{
		// Returns -1 when there is no prefab, no name and no supplied object, so there is nothing
		// to show.
		if(effectData.effectPrefab == null && effectData.effectName.IsNullOrEmpty() && effecttemp == null) //#242 &&(화살 넣으면 prefab 체크 후 Return -1) && (연결 되어 있으면)
		{
			return -1;
		}
		
		// A zero scale is read as unset and replaced with Vector3.one before it is applied to the
		// transform further down.
		if(effectData.scale == Vector3.zero)
		{
			effectData.scale = Vector3.one;
		}
		
		GameObject effect = null;
		// Where the object comes from, in order: a supplied object, used as is without copying;
		// the prefab looked up by effectName and then instantiated; or effectData.effectPrefab
		// instantiated.
		if(effecttemp != null)
		{
			effect = effecttemp;
		}
		else if(!effectData.effectName.IsNullOrEmpty())
		{
			effect = ResourceLoader.GetPrefab(ResourceLoader.DATA.EFFECT, effectData.effectName) as GameObject;
			effect = Instantiate( effect, Vector3.zero, Quaternion.identity ) as GameObject;
		}
		else 
		{
			effect = Instantiate(effectData.effectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}	
		if(effect == null)
		{
			return -1;
		}
		
		// In the Windows editor only, a ReApplyShaders component is added if one is missing.
		if(Application.platform == RuntimePlatform.WindowsEditor)
			if(effect != null && effect.GetComponent<ReApplyShaders>() == null)
				effect.AddComponent<ReApplyShaders>();
		
		// This uniform particle scale is separate from effectData.scale, which is applied to the
		// transform further down. At the default of 1, no ParticleScaler is added.
		if(scale != 1)
		{
			ParticleScaler particleScale = effect.AddComponent<ParticleScaler>();
			particleScale.SetScale(scale);
		}
		
		EffectInstance instance = new EffectInstance();
		instance.OwnerTransform = ownerTransform;
		instance.EffectObject = effect;
		// With no bone name, the effect goes to the owner's position plus the offset in world
		// axes. For a new object with no parent, localPosition is its world position. Setting the
		// parent afterwards keeps that world pose.
		if(string.IsNullOrEmpty(effectData.spawnBoneName))
		{
			instance.EffectObject.transform.localPosition = instance.OwnerTransform.position + effectData.offset;
			instance.EffectObject.transform.localRotation = Quaternion.Euler(effectData.rotate);
			
			if(effectData.isAttached)
			{
				instance.EffectObject.transform.parent = instance.OwnerTransform;
			}
		}
		else
		{
			// The bone is searched for recursively under the owner. If it is not found, an error
			// is logged and the owner itself becomes the anchor, so placement still goes ahead.
			Transform effectParentTransform = GlobalFunction.RecursiveFindChildTransform(instance.OwnerTransform , effectData.spawnBoneName);
			if(effectParentTransform == null)
			{
				Debugger.LogError(string.Format("Failed to find {0} transform in {1}", effectData.spawnBoneName, instance.OwnerTransform.name));
				effectParentTransform =  ownerTransform;
			}
			
			// An attached effect takes the offset and rotation in the bone's local space, so it
			// follows the bone from then on.
			if(effectData.isAttached)
			{
				instance.EffectObject.transform.parent = effectParentTransform;
				instance.EffectObject.transform.localPosition = effectData.offset;
				instance.EffectObject.transform.localRotation = Quaternion.Euler(effectData.rotate);
			}
			else
			{
				// A detached effect reads the offset along the bone's own axes. For example, an
				// offset of (0,1,2) gives the bone's position plus 1 times up plus 2 times
				// forward, and the rotation is the bone's rotation times the Euler rotate.
				Vector3 posRight = effectParentTransform.right * effectData.offset.x;
				Vector3 posUp = effectParentTransform.up * effectData.offset.y;
				Vector3 posForward = effectParentTransform.forward * effectData.offset.z;
				instance.EffectObject.transform.localPosition = effectParentTransform.position + posRight + posUp + posForward;
				instance.EffectObject.transform.localRotation = effectParentTransform.rotation * Quaternion.Euler(effectData.rotate);
			}
		}
		
		instance.EffectObject.transform.localScale = effectData.scale;
		
		// A delayed effect stays inactive until LateUpdate switches it on. With no delay it is
		// live now and ActivatedTime is stamped.
		if(effectData.delayTime > 0f)
		{
			instance.DelayTime = effectData.delayTime;
			instance.EffectObject.SetActive(false);
		}
		else
		{
			instance.DelayTime = 0f;
			instance.EffectObject.SetActive(true);
			instance.ActivatedTime = Time.time;
		}
		instance.ElapsedTime = 0f;
		
		arEffectInstance.Add(instance);
		
		// The ID returned is the GetInstanceID of the effect object, which is what the StopEffect
		// overloads match against.
		return effect.GetInstanceID();
	}
	
	//총알 터지는 이펙트
	public int[] PlayBulletBoomEffect(Transform ownerTransform , EffectData[] effectDatas)
	{
		// An empty array returns null, not an empty array. Each pooled object from BulletPool is
		// parented under this manager and passed in as effecttemp, so PlayEffect only places and
		// tracks it and does not instantiate a new one.
		if(effectDatas.Length <= 0)
		{
			return null;
		}
		
		List<int> arEffectID = new List<int>();
		
		for(int i = 0; i < effectDatas.Length; i++)
		{
			GameObject go = BulletPool.Instance.RequestSpawn( effectDatas[i].effectName, ownerTransform ).gameObject;
			go.transform.parent = transform; //Bullet끼리 계층구조로 되어 있음.....
			
			//Parameter COPY -> to reference
			EffectData temp = effectDatas[i];
			arEffectID.Add(  PlayEffect(ownerTransform, temp, 1f, false, go) );
		}		
		return arEffectID.ToArray();
	}
	
	//Skill 불러오기
	public int[] PlayEffect(Transform ownerTransform, EffectData[] effectDatas, float scale=1f, bool autoDestroy = true)
	{
		// Plays each entry on the same owner with the same scale and returns their IDs in order. A
		// failed entry adds -1 to the result, and an empty input returns null.
		if(effectDatas.Length <= 0)
		{
			return null;
		}
		
		List<int> arEffectID = new List<int>();
		
		for(int i = 0; i < effectDatas.Length; i++)
		{
			EffectData temp = effectDatas[i];
			arEffectID.Add( PlayEffect(ownerTransform, temp, scale, autoDestroy) );
		}
		
		return arEffectID.ToArray();
	}
	
	//총알 이펙트
	public int[] PlayBulletCondition(Transform ownerTransform, Global.BulletCondition_Type _type)
	{
		// Choosing the anchors: a Sample_Unit gives its head and body points and scale; otherwise
		// an ObjectBuilding gives the same; otherwise the owner serves as both anchors at scale 1.
		Transform abody, ahead;
		abody = ahead = null;
		
		float effectscale = 1f;
		Sample_Unit unit = ownerTransform.GetComponent<Sample_Unit>();
		if(unit != null)
		{
			ahead = unit.trHeadEffectPos;
			abody = unit.trBodyEffectPos;
			effectscale = unit.conditionEffectScale;
		}
		else if(ownerTransform.GetComponent<ObjectBuilding>() != null)
		{
			ObjectBuilding bldg = ownerTransform.GetComponent<ObjectBuilding>();
			ahead = bldg.trHeadEffectPos;
			abody = bldg.trBodyEffectPos;
			effectscale = bldg.conditionEffectScale;
		}
		else
		{
			ahead = abody = ownerTransform;
		}
		
		// STUN and ATTACK_SPEED_DOWN_PCT use the head anchor, FREEZING uses the owner itself, and
		// the rest use the body. ATTACK_DOWN and ATTACK_DOWN_PCT share one effect set. Any other
		// type returns null.
		switch(_type)
		{
		case Global.BulletCondition_Type.SLOW:				//해당하는 EffectData[]를 찾아서 PlayEffect에 넘김
			{
				return PlayEffect(abody, BulletConditionEffects.SLOW, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.STUN:
			{
				return PlayEffect(ahead, BulletConditionEffects.STUN, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.FIRE_DOT:
			{
				return PlayEffect(abody, BulletConditionEffects.FIREDOT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.FIRE_DOT_PCT:
			{
				return PlayEffect(abody, BulletConditionEffects.FIREDOTPCT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.POISON_DOT:
			{
				return PlayEffect(abody, BulletConditionEffects.POISONDOT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.POISON_DOT_PCT:
			{
				return PlayEffect(abody, BulletConditionEffects.POISONDOTPCT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.FREEZING:
			{
				return PlayEffect(ownerTransform, BulletConditionEffects.FREEZING, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.ATTACK_SPEED_DOWN_PCT:
			{	
				return PlayEffect(ahead, BulletConditionEffects.ATTACKSPEEDDOWNPCT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.ATTACK:
			{	
				return PlayEffect(abody, BulletConditionEffects.ATTACK, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.CURSE_ATK:
			{
				return PlayEffect(abody, BulletConditionEffects.CURSEATTACK, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.ATTACK_DOWN:
		case Global.BulletCondition_Type.ATTACK_DOWN_PCT:
			{
				return PlayEffect(abody, BulletConditionEffects.ATTACKDOWN, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.CORROSION_DOT:
			{
				return PlayEffect(abody, BulletConditionEffects.CORROSIONDOT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.CORROSION_DOT_PCT:
			{
				return PlayEffect(abody, BulletConditionEffects.CORROSIONDOT_PCT, effectscale, false);
			}
			break;
		case Global.BulletCondition_Type.REDUCE_DAMAGE_PCT:
			{
				return PlayEffect(abody, BulletConditionEffects.REDUCE_DAMAGE_PCT, effectscale, false);
			}
			break;
			
		default:
			break;
		}
		
		return null;		
	}
	
	//스킬 이펙트 - 버프
	public int[] PlaySkillCondition(Transform ownerTransform, Global.SkillCondition_BuffType _type){
		
		// Uses the same anchor and scale choice as PlayBulletCondition.
		Transform abody, ahead;
		abody = ahead = null;
		
		float effectscale = 1f;
		Sample_Unit unit = ownerTransform.GetComponent<Sample_Unit>();
		if(unit != null)
		{
			ahead = unit.trHeadEffectPos;
			abody = unit.trBodyEffectPos;
			effectscale = unit.conditionEffectScale;
		}
		else if(ownerTransform.GetComponent<ObjectBuilding>() != null)
		{
			ObjectBuilding bldg = ownerTransform.GetComponent<ObjectBuilding>();
			ahead = bldg.trHeadEffectPos;
			abody = bldg.trBodyEffectPos;
			effectscale = bldg.conditionEffectScale;
		}
		else
		{
			ahead = abody = ownerTransform;
		}
		
		// Every buff type listed here plays on the body anchor. A type not listed returns null.
		switch(_type)
		{
		case Global.SkillCondition_BuffType.ATTACK:
			{
				return PlayEffect(abody, SkillConditionEffects.ATTACK, effectscale, false);
			}
		case Global.SkillCondition_BuffType.ATTACK_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.ATTACK_PCT, effectscale, false);
			}
		case Global.SkillCondition_BuffType.ATTACK_DISTANCE_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.ATTACK_DISTANCE_PCT, effectscale, false);
			}
		case Global.SkillCondition_BuffType.ATTACK_SPEED_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.ATTACK_SPEED_PCT, effectscale, false);
			}
		case Global.SkillCondition_BuffType.HP:
			{
				return PlayEffect(abody, SkillConditionEffects.HP, effectscale, false);
			}			
		case Global.SkillCondition_BuffType.HP_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.HP_PCT, effectscale, false);
			}			
		case Global.SkillCondition_BuffType.MOVE_SPEED:
			{
				return PlayEffect(abody, SkillConditionEffects.MOVESPEED, effectscale, false);
			}
		case Global.SkillCondition_BuffType.MOVE_SPEED_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.MOVESPEED_PCT, effectscale, false);
			}
			
		case Global.SkillCondition_BuffType.MP:
			{
				return PlayEffect(abody, SkillConditionEffects.MP, effectscale, false);
			}
		case Global.SkillCondition_BuffType.MP_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.MP_PCT, effectscale, false);
			}
		case Global.SkillCondition_BuffType.MP_COST_DOWN:
			{
				return PlayEffect(abody, SkillConditionEffects.MP_COST_DOWN, effectscale, false);
			}
		case Global.SkillCondition_BuffType.MP_COST_DOWN_PCT:
			{
				return PlayEffect(abody, SkillConditionEffects.MP_COST_DOWN_PCT, effectscale, false);
			}
		}
		
		return null;		
	}
	
	/*S : Buff Effect*/	
	public int[] PlayBuffEffect(Transform ownerTransform, byte buffEffectType)
	{
		// The byte is compared against values from two enums. The SPELL_CATEGORY_TYPE.NONE value
		// returns null, and the matched SP_BUFF_TYPE values play on the owner itself at scale 1,
		// with no head or body anchor lookup.
		switch(buffEffectType)
		{
		case (byte)Global.SPELL_CATEGORY_TYPE.NONE:
			{
				return null;
			}
		
		case (byte)Global.SP_BUFF_TYPE.ATK_INC:
			{
				return PlayEffect(ownerTransform, buffEffects.ATK_INC);
			}
		case (byte)Global.SP_BUFF_TYPE.ATKSPD_INC:
			{
				return PlayEffect(ownerTransform, buffEffects.ATKSPD_INC);
			}
		case (byte)Global.SP_BUFF_TYPE.MOVE_INC:
			{
				return PlayEffect(ownerTransform, buffEffects.MOVE_INC);
			}
		case (byte)Global.SP_BUFF_TYPE.ATK_DEC:
			{
				return PlayEffect(ownerTransform, buffEffects.ATK_DEC);
			}		
		case (byte)Global.SP_BUFF_TYPE.ATKSPD_DEC:
			{
				return PlayEffect(ownerTransform, buffEffects.ATKSPD_DEC);
			}
		case (byte)Global.SP_BUFF_TYPE.MOVE_DEC:
			{
				return PlayEffect(ownerTransform, buffEffects.MOVE_DEC);
			}
		case (byte)Global.SP_BUFF_TYPE.HEAL:
			{
				return PlayEffect(ownerTransform, buffEffects.HEAL);
			}
		case (byte)Global.SP_BUFF_TYPE.STUN:
			{
				return PlayEffect(ownerTransform, buffEffects.STUN);
			}
		case (byte)Global.SP_BUFF_TYPE.ABSORB:
			{
				return PlayEffect(ownerTransform, buffEffects.ABSORB);
			}
		}
		return null;
	}
	/*E : Buff Effect */
	
	//이펙트 중지 - pet_summon 에서만 쓰임
	public void StopEffect(Transform ownerTransform) 
	{
		// Destroys and unregisters every tracked effect of this owner. It walks backwards so the
		// removals stay valid.
		for(int i = arEffectInstance.Count - 1; i >= 0; --i) {
			EffectInstance instance = arEffectInstance[i];
			if(instance.OwnerTransform == ownerTransform) {
				Destroy(instance.EffectObject);
				arEffectInstance.Remove(instance);
			}	
		}
	}

	//StateEffectManager에서 쓰임
	public void StopEffect(Transform ownerTransform, int[] instanceIDs) 
	{
		// A null array does nothing. Each ID is removed only if it also belongs to this owner.
		if(instanceIDs == null)
		{
			return;
		}
		
		for(int i = 0; i < instanceIDs.Length; i++)
		{
			// 이펙트 Instance 체크후 타겟팅 여부 파악하여 삭제 요청
			StopEffect( ownerTransform, instanceIDs[i] );
		}			
	}

	public void StopEffect(int [] instanceIDs)
	{
		if(instanceIDs == null)
		{
			return;
		}
		
		for(int i = 0; i < instanceIDs.Length; i++)
		{
			StopEffect( instanceIDs[i] );
		}			
	}
	
	//EffectManager 에서만 쓰임
	public void StopEffect(Transform ownerTransform, int instanceID) 
	{		
		// Only entries that match both the owner and the instance ID are destroyed.
		for(int i = arEffectInstance.Count - 1; i >= 0; --i) {
			EffectInstance instance = arEffectInstance[i];
			if(instance.OwnerTransform == ownerTransform && instance.EffectObject.GetInstanceID() == instanceID) {
				Destroy(instance.EffectObject);
				arEffectInstance.Remove(instance);
			}
		}
	}
	
	//EffectManager 에서만 쓰임
	public void StopEffect(int instanceID) 
	{
		// Matches on the instance ID alone, whatever the owner.
		for(int i = arEffectInstance.Count - 1; i >= 0; --i) {
			EffectInstance instance = arEffectInstance[i];
			if(instance.EffectObject.GetInstanceID() == instanceID) {
				Destroy(instance.EffectObject);
				arEffectInstance.Remove(instance);
			}
		}
	}
	
	//ActionManager->Finish, EffectManager->Unload, Reset 에서 실행.
	public void RemoveAll(bool immediate=false)
	{
		// With immediate set, DestroyImmediate removes the objects in this call. Otherwise Destroy
		// removes them at the end of the frame. The list is cleared either way.
		for(int i = 0; i < arEffectInstance.Count; ++i) {
			EffectInstance instance = arEffectInstance[i];
			if(immediate)
				DestroyImmediate(instance.EffectObject);
			else
				Destroy(instance.EffectObject);
		} 
		arEffectInstance.Clear();
	}
	
	//ActionManager - RemoveDecoActor에 이펙트 부드럽게 사라지기가 이 메서드, 꺼줄수있다.
	public void HideAll(Transform exceptOwner = null)
	{
		// Turns off every Renderer on each tracked effect, including children that are inactive.
		// The objects stay alive and tracked, so ShowAll can bring them back. Effects owned by
		// exceptOwner are left as they are.
		for(int i = 0; i < arEffectInstance.Count; ++i) {
			EffectInstance instance = arEffectInstance[i];
			if(instance.EffectObject != null) {
				// exceptOwner가 지정되면 해당 EffectObject는 그대로 놔둠
				if(exceptOwner != null) {
					if(instance.OwnerTransform == exceptOwner) {
						continue;
					}
				}
				Renderer[] rens = instance.EffectObject.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer r in rens) {
					r.enabled = false;
				}
			}
		}
	}
	//#2276 - 아바타 카드 애니메이션이 끝난후에는 이펙트를 다시 보여줍니다.
	public void ShowAll()
	{
		// Turns renderers back on for every tracked effect, whatever turned them off.
		for(int i = 0; i < arEffectInstance.Count; ++i) {
			EffectInstance instance = arEffectInstance[i];
			if(instance.EffectObject != null) {
				Renderer[] rens = instance.EffectObject.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer r in rens) {
					r.enabled = true;
				}
			}
		}
	}
}
