/*
 * Trigger zone that sends hits on nearby same-layer minions to the zone's owner. It points each
 * minion's SacrifaiceOnHit at the parent Sample_Unit's OnHit and keeps the hooked minions in a
 * list. A minion leaving the zone is unhooked. OnDie_Clear, called by the dying owner before the
 * zone is destroyed, unhooks them all. A minion that already has a handler is skipped, so it is
 * tied to at most one owner at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UnitEventZone_Sacrifice : MonoBehaviour {

    [Header("- 보호받고 있는 유닛 수 - ")]
    public int SafeUnitCount;            

    private Sample_Unit _getsampleunit;
    private List<DragHit_Event> _eventList;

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

	private void OnEnable () {

        _eventList = new List<DragHit_Event>();
        SafeUnitCount = 0;
	}

    private void OnDisable()
    {
        if (_eventList != null)
        {
            _eventList.Clear();
        }

        _eventList = null;
    }

    public void OnDie_Clear()
    {
        if (_eventList != null)
        {
            for (var i = 0; i < _eventList.Count; ++i)
            {
                _eventList[i].SacrifaiceOnHit = null;
            }

            _eventList.Clear();
        }

        _eventList = null;
    }
	
	private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != gameObject.layer)
        {
            return;
        }

        if (other.CompareTag("Minion"))
        {
            // Minions whose parent's name contains "sacrifice" are never hooked.
            if (other.transform.parent.name.Contains("sacrifice"))
                return;

            var enemy = other.transform.parent.GetComponent<DragHit_Event>();

            // Only an empty delegate is claimed, so the += leaves exactly one handler, which exit
            // and OnDie_Clear remove by assigning null.
            if (enemy != null && enemy.SacrifaiceOnHit == null)
            {
                enemy.SacrifaiceOnHit += getSampleUnit.OnHit;
               
                if (_eventList == null)
                    _eventList = new List<DragHit_Event>();

                _eventList.Add(enemy);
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
            var enemy = other.transform.parent.GetComponent<DragHit_Event>();

            if (enemy != null)
            {
                if (_eventList != null && _eventList.Contains(enemy))
                {
                    enemy.SacrifaiceOnHit = null;
                    _eventList.Remove(enemy);
                }
            }
        }
    }


}
