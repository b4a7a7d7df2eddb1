/*
 * Identifies a unit by its GameObject layer and keyIdx, and caches components it reads from the
 * unit's own transform. The player group is looked up once through CommanderManager with those two
 * keys and then held through a WeakReference; the other accessors fetch their component on first
 * read and keep it.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 유닛이 가지고 있는 유닛에 대한 정보.
/// </summary>
public class UnitInfo : MonoBehaviour 
{	
	public int TargetLayer;
	
	protected WeakReference WeakGroup;
	public PlayerGroup playerGroup { 
		get {	// 자신이 속한 플레이어그룹 알아냄
			// The lookup runs only on the first read, so keyIdx and the layer must be set before
			// then.
			if (WeakGroup == null)
				WeakGroup = new WeakReference(CommanderManager.instance.Get_FindPlayerGroup((int)keyLayer, keyIdx));
			
			return WeakGroup.Target as PlayerGroup;
		}
	}
	
	/// <summary>
	/// Read live from gameObject.layer, so a layer change alters the key.
	/// </summary>
	public ObscuredInt keyLayer { get { return gameObject.layer; } } 
	private ObscuredString _keyidx;
	public ObscuredString keyIdx { get { return _keyidx; } set { _keyidx = value; } }
	public int CmdNo = -1;
	
	private UnitAttribute _unitattribute;
	protected UnitAttribute unitAttribute { 
		get {
			// Any exception during the lookup yields null.
			try
			{
				if (_unitattribute == null && transform != null) _unitattribute = transform.GetComponent<UnitAttribute>();
				return _unitattribute;
			}
			catch { return null; }
		}
		set { _unitattribute = value; }
	}
	
	private UnitSkill _unitskill;
	protected UnitSkill unitSkill { get { if(_unitskill == null && transform != null) _unitskill = transform.GetComponent<UnitSkill>(); return _unitskill; } set { _unitskill = value; } }
	
	private StateEffect _stateeffect;
	protected StateEffect stateEffect { get { if(_stateeffect == null && transform != null) _stateeffect = transform.GetComponent<StateEffect>(); return _stateeffect; } set { _stateeffect = value; } }

    private Unit_Hit _unithit;
    protected Unit_Hit UnitHit { 
        get { 
			if(transform == null) return null;
			// Searches "shape/model" on every read and returns null whenever no Unit_Hit is there,
			// even if one was cached or set.
			if(transform.FindChild("shape/model").GetComponent<Unit_Hit>() == null) return null;
			if(_unithit == null) _unithit = transform.FindChild("shape/model").GetComponent<Unit_Hit>(); 
			return _unithit; 
		}
        set { _unithit = value; }
    }
}
