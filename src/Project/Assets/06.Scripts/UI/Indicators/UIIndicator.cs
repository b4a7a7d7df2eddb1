/*
 * Shows an indicator that, when asked, removes itself after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

using JalroRio;

public class UIIndicator : UIBase
{
    #region Method - SystemDefualt
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion

    //---------------------------------------------------------------------

    #region Method - Base
    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        // args[0] chooses auto-removal; only then is args[1] read as a float delay in seconds for
        // Invoke, after which UIManager deactivates the indicator.
        bool isAutoDeactivate = (bool)args[0];

        if (isAutoDeactivate)
        {
            float deactivateTime = (float)args[1];
            Invoke("AutoDeactivate", deactivateTime);
        }
    }

    #endregion

    #region Method - Function
    private void AutoDeactivate()
    {
        SingletonBase<UIManager>.Instance.Deactivate<UIIndicator>();
    }
    #endregion
}
