using System.Collections.Generic;
using UnityEngine;

// A battle unit (avatar or minion): its stats, target, conditions and the modes that drive it each frame.
public class Sample_Unit : MonoBehaviour, IUnitTargetInfomation, IConditionInfomation
{
}
