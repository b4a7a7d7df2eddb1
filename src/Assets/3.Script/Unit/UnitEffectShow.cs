/*
 * Turns on or off every descendant transform found with the given name, for example win, lose or
 * result effects, with the search done by GlobalFunction.RecursiveFindChildTransforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitEffectShow : MonoBehaviour
{


    public bool showWin = true;
    public bool showLose = true;
    public bool showResult = true;

	public void ShowEffect(bool flag, string effectName)
	{
		List<Transform> effectWinList = GlobalFunction.RecursiveFindChildTransforms (this.transform,effectName);
		
		for( int i = 0; i < effectWinList.Count; i++ )
		{
            effectWinList[i].gameObject.SetActive(flag);
		}
	}
}
