/*
 * Makes a unit wander the town on an A* graph. OnEnable leaves units with attribute ID 40002 or
 * 40004 idle and not moving. Every other unit runs OnStart and the Roaming coroutine. Every 5 to
 * 20 seconds, Roaming picks a random point within 15 units of CellManager's Offset, clamps it to
 * the first graph and requests a path. OnPathComplete turns movement on and plays WALK,
 * OnTargetReached stops and plays IDLE, and ModeUpdate advances the path only while movement is
 * on. lobbyTouchAvatar pauses roaming for non-minion units, faces the unit to a fixed yaw, plays
 * the opening clip and then resumes roaming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System;

public class UnitMode_TownRoam : AIPath_Clone, IUnitMode_Base
{
    #region PROPERTIES
    Global.Unit_Animation_State _unitstate;

    public Global.Unit_Animation_State unitState
    {
        get
        {
            return _unitstate;
        }
        set
        {
            _unitstate = value;
            getSampleUnit.UpdateAnimation(_unitstate);
        }
    }

    /// <summary>
    /// Weak link to the sibling Sample_Unit. getSampleUnit rebuilds it whenever it is null, for
    /// example after Release clears it.
    /// </summary>
    WeakReference unitRoot;
    protected Sample_Unit getSampleUnit
    {
        get
        {
            if (unitRoot == null)
            {
                unitRoot = new WeakReference(GetComponent<Sample_Unit>());
            }

            return unitRoot.Target as Sample_Unit;
        }

    }
    
    public Global.UNIT_MODE mode { get; set; }
    public Behaviour trs { get; set; }
    public Global.DEF_UNIT_TYPE unitType { get; set; }

    private bool canmove
    {
        get { return canMove; }
        set { canMove = value; }
    }
    #endregion

    public Vector3 getDirection
    {
        get
        {
            return targetDirection;
        }
    }

    public Vector3 CustomVector3;

    protected override void Awake()
    {
        unitRoot = new WeakReference(GetComponent<Sample_Unit>());    
        base.Awake();
        
    }

    
    public void ModeUpdate()
    {
       if(canmove)
            AIPathUpdate();
    }


    private void OnEnable()
    {
        //40002 40004
        if(getSampleUnit.GetAttribute.ID == 40002 || getSampleUnit.GetAttribute.ID == 40004)
        {
            unitState = Global.Unit_Animation_State.IDLE;
            canmove = false;
            return;
        }
        
        OnStart();
        canmove = false;
        StartCoroutine("Roaming");
    }


    public override Vector3 GetFeetPosition()
    {
        return transform.position;
    }

    public override void OnPathComplete(Path _p)
    {
        canmove = true;
        base.OnPathComplete(_p);
        unitState = Global.Unit_Animation_State.WALK;
    }


    public override void OnTargetReached()
    {
        canmove = false;
        unitState = Global.Unit_Animation_State.IDLE;
    }



    public IEnumerator Roaming() {

        while (true) {
            // insideUnitSphere also spreads the y value. The nearest-node clamp below pulls the
            // point back onto the graph.
            Vector3 randomPosition = JalroRio.SingletonBase<CellManager>.Instance.Offset + UnityEngine.Random.insideUnitSphere * 15;

            {
                // GetNearestForce with the default constraint returns the closest graph position,
                // so the request always has a reachable end.
                NNInfo nn = AstarPath.active.graphs[0].GetNearestForce(randomPosition, NNConstraint.Default);

                randomPosition = nn.clampedPosition;

                targetPoint = randomPosition;

                // A new path replaces the current one even if the unit is still walking.
                StartPath(GetFeetPosition(), randomPosition);

                //Wait for a while
                yield return YieldInsturctionCache.WaitForSeconds(UnityEngine.Random.Range(5f, 20f));
            }
        }
    }

    bool touchAction = false;
    public IEnumerator lobbyTouchAvatar()
    {
        // touchAction blocks overlapping touch sequences.
        if (touchAction)
            yield break;
        //미니언 무시
        if (CompareTag("Minion"))
            yield break;

        StopCoroutine("Roaming");
        touchAction = true;
        // Stopping the coroutine does not cancel the current path, so canmove is turned off to
        // halt movement.
        canmove = false;
        yield return YieldInsturctionCache.WaitForEndOfFrame;

        GetComponent<StateEffect>().OnSelect(true);

        Animator _animator = transform.FindChild("shape").GetComponent<Animator>();
        RuntimeAnimatorController ac = _animator.runtimeAnimatorController;
        AnimationClip Opening = null;
        // Takes the first clip named "Opening" or "opening". If none is found, Opening stays null.
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name == "Opening" || ac.animationClips[i].name == "opening")
            {
                Opening = ac.animationClips[i];
                break;
            }
        }

        unitState = Global.Unit_Animation_State.OPENING;
        transform.localRotation = Quaternion.AngleAxis(135f, Vector3.up);

        // Without the clip, IDLE follows OPENING in the same frame.
        if(Opening != null)
        {
            yield return YieldInsturctionCache.WaitForSeconds(Opening.length);
        }
        unitState = Global.Unit_Animation_State.IDLE;
        touchAction = false;
        // Restarting Roaming picks a new point at once instead of waiting.
        StartCoroutine("Roaming");
        yield return null;

    }



    /// <summary>
    /// Clears the references, runs the base OnDisable and destroys the component. Any exception
    /// from Destroy is swallowed.
    /// </summary>
    public void Release()
    {
        trs = null;
        unitRoot = null;
        OnDisable();
        try
        {
            Destroy(this);
        }
        catch
        {
            //this instanceID가 있지 않기 때문에 에러.
        }
    }
}
