/*
 * Trigger zone that makes same-layer minions inside it eligible for one revive, by counting
 * overlapping zones on each minion's PhoenixZone. Entering adds to the count, creating the
 * PhoenixZone at 1 the first time, and records the minion on a stack. Leaving takes the count back
 * unless the minion has already revived. Disabling the zone pops every recorded minion.
 * UnitMode_Die reads the count when the minion dies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitEventZone_Revive : MonoBehaviour {

    private Sample_Unit _getsampleunit;

    private Sample_Unit getSampleUnit
    {
        get
        {
            if (_getsampleunit == null)
                _getsampleunit = transform.parent.GetComponent<Sample_Unit>();

            return _getsampleunit;
        }
        set { _getsampleunit = value; }
    }

    private Stack<UnitMode_Die> _dieStack = new Stack<UnitMode_Die>();


    private void OnDisable()
    {
        foreach(var tmp in _dieStack)
        {
            if(tmp != null && tmp.phoenixZone != null)
            {
                // Pop clamps at zero, so popping a minion that has already been popped by its own
                // revive leaves its count at 0.
                tmp.phoenixZone.Pop();
            }
        }

        _dieStack.Clear();
    }

    private void OnEnable()
    {
        if(_dieStack == null)
        {
            _dieStack = new Stack<UnitMode_Die>();
        }

        _dieStack.Clear();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer != gameObject.layer)
        {
            return;
        }

        if(other.CompareTag("Minion"))
        {
            // Minions whose grandparent's name contains "phoenix" are never counted.
            if (other.transform.parent.parent.name.Contains("phoenix"))
                return;

            var enemy = other.transform.parent.GetComponent<UnitMode_Die>();
            
            if(enemy != null && enemy.phoenixZone == null)
            {
                enemy.phoenixZone = new PhoenixZone(1,false);
                _dieStack.Push(enemy);
            }
            else if(enemy != null && enemy.phoenixZone != null && !enemy.phoenixZone.Get_Revived())
            {
                enemy.phoenixZone.Push();
                _dieStack.Push(enemy);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != gameObject.layer)
        {
            return;
        }

        if (other.CompareTag("Minion"))
        {
            var enemy = other.transform.parent.GetComponent<UnitMode_Die>();

            if (enemy != null && enemy.phoenixZone != null && !enemy.phoenixZone.Get_Revived())
            {
                enemy.phoenixZone.Pop();
                RemoveFromStack(enemy);
            }
        }
    }

    /// <summary>
    /// Rebuilds the stack without the first, topmost occurrence of unit and keeps the order.
    /// Pushing A, B, C enumerates as C, B, A. Removing B gives C, A. Reversing gives A, C, which
    /// the Stack constructor pushes in turn, so C is on top again.
    /// </summary>
    private void RemoveFromStack(UnitMode_Die unit)
    {
        var items = new List<UnitMode_Die>(_dieStack);
        items.Remove(unit);
        items.Reverse();
        _dieStack = new Stack<UnitMode_Die>(items);
    }
}
