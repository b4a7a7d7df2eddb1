/*
 * Fans the NguiAnimSystem calls out to every NguiAnim and NguiAnimStepBase found under this
 * object, so a whole panel can be played, stopped or snapped as one. FindAnims fills both arrays.
 * The other methods need the arrays to be set, since reading Length on a null array throws. Step
 * animations take part in playing forward, stopping, snapping and entry timing, but PlayReverse,
 * Release and MoveOutTime touch only the NguiAnim list.
 */
using UnityEngine;
using TweenerStep;

public class NguiAnimGroup : NguiAnimSystem
{
    public NguiAnim[] nguiAnim;
    public NguiAnimStepBase[] nguiAnimStep;

    public void FindAnims()
    {
        var _myTransform = transform;
        // Passing true includes inactive children, and GetComponentsInChildren also returns
        // components on this object itself.
        nguiAnim = _myTransform.GetComponentsInChildren<NguiAnim>(true);
        nguiAnimStep = _myTransform.GetComponentsInChildren<NguiAnimStepBase>(true);
    }

    public override void PlayForward()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].PlayForward();
        }

        for (var i = 0; i < nguiAnimStep.Length; ++i)
        {
            nguiAnimStep[i].PlayForward(false);
        }

        SetState(true);
    }

    public override void PlayReverse()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].PlayReverse();
        }

        SetState(false);
    }

    public override void Release()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].Release();
        }
    }

    /// <summary>
    /// True as soon as any child NguiAnim reports isState, and false for an empty list.
    /// </summary>
    public bool isState
    {
        get
        {
            for (var i = 0; i < nguiAnim.Length; ++i)
            {
                if (nguiAnim[i].isState)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public override void Stop()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].Stop();
        }

        for (var i = 0; i < nguiAnimStep.Length; i++)
        {
            nguiAnimStep[i].Stop();
        }
    }

    public override void PlayForwardFirstFrame()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].PlayForwardFirstFrame();
        }

        for (var i = 0; i < nguiAnimStep.Length; ++i)
        {
            nguiAnimStep[i].PlayForwardFirstFrame();
        }
    }


    public override void PlayForwardLastFrame()
    {
        for (var i = 0; i < nguiAnim.Length; ++i)
        {
            nguiAnim[i].PlayForwardLastFrame();
        }

        for (var i = 0; i < nguiAnimStep.Length; ++i)
        {
            nguiAnimStep[i].PlayForwardLastFrame();
        }
    }

    //입장 재생 시간
    public override float MoveInTime()
    {
        // The entry length is the longest of the children's entry times and the steps' play times,
        // or 0 when both lists are empty.
        var totalTime = 0f;

        for (var i = 0; i < nguiAnim.Length; i++)
        {
            totalTime = Mathf.Max(totalTime, nguiAnim[i].MoveInTime());
        }

        for (var i = 0; i < nguiAnimStep.Length; i++)
        {
            totalTime = Mathf.Max(totalTime, nguiAnimStep[i].PlayTime());
        }

        return totalTime;
    }

    public override float MoveOutTime()
    {
        // Only the NguiAnim children count toward the exit length.
        var totalTime = 0f;

        for (var i = 0; i < nguiAnim.Length; i++)
        {
            totalTime = Mathf.Max(totalTime, nguiAnim[i].MoveOutTime());
        }

        return totalTime;
    }
}
