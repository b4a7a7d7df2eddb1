/*
 * Raises a unit's attack percentage each time it locks onto a target it has not had before, and
 * takes the raise back once the unit's AvailableSkill has read 0 and then -1 on that target. Init
 * applies the bonus at once. After that, OnUpdate drives the switch using the set of target hashes
 * created in Start. isChange records whether the bonus is applied, so Open and Closed stay paired.
 */
using UnityEngine;
using System;
using Assets.Script.Unit.Mode.ExpertSkill;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

//유닛이 첫 공격시 한번 추가 피해
public class ExpertSkill_AtkFirstDoubleDmg : MonoBehaviour ,IExpertBase {


    /// <summary>
    /// Added to and subtracted from ATT.PctValue unchanged, so the percentage value is 0.06 higher
    /// while the bonus is on.
    /// </summary>
    private readonly ObscuredFloat pct = 0.06f;
    private Dictionary<int, int> dicHitHashCode;
    Sample_Unit _target;

    /// <summary>
    /// Set once AvailableSkill reads 0 on a known target; the bonus is only removed after that,
    /// when AvailableSkill reads -1.
    /// </summary>
    bool firstAtk = false;
    bool isChange = false;

   
	// Use this for initialization
	private void Start () {

        if(_target == null)
        {
            _target = GetComponent<Sample_Unit>();
        }

        dicHitHashCode = new Dictionary<int, int>();
	}

    public void Init(params object[] args)
    {
        Open();
        isChange = true;
    }

    public void Open()
    {
        if (_target == null)
        {
            _target = GetComponent<Sample_Unit>();
        }

        _target.Attribute.ATT.PctValue += pct;
    }

    public void Closed()
    {
        _target.Attribute.ATT.PctValue -= pct;
    }

    public void OnUpdate()
    {
        if (!object.ReferenceEquals(_target, null) && !object.ReferenceEquals(dicHitHashCode, null) && !object.ReferenceEquals(_target.TargetObject, null))
        {
            // Targets are keyed by hash code, so each target turns the bonus on only the first
            // time it appears; reselecting an earlier target leaves it off.
            int idx = _target.TargetObject.GetHashCode();

            if (!dicHitHashCode.ContainsKey(idx))
            {
                firstAtk = false;

                dicHitHashCode.Add(idx, 0);

                if (!isChange)
                {
                    Open();
                    isChange = true;
                }
            }
            else if (dicHitHashCode.ContainsKey(idx))
            {
                if (!firstAtk && _target.AvailableSkill == 0)
                {
                    firstAtk = true;
                }
                else if(firstAtk && _target.AvailableSkill == -1)
                {
                    if(isChange)
                    {
                        Closed();
                        isChange = false;
                    }
                }
            }
        }
    }

    public void Release()
    {
        _target = null;

        dicHitHashCode.Clear();
        dicHitHashCode = null;
        Destroy(this);
    }
}
