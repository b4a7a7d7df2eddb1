/*
 * Shows or hides the cut-scene background sprite from the first argument, then runs base
 * activation.
 */
using UnityEngine;
using JalroRio;

public class UIBattleCutScene : UIBase
{
    public UISprite bgSprite;

    internal override void Activate(params object[] args)
    {
        var isShow = (bool)args[0];
        bgSprite.enabled = isShow;
        base.Activate(args);
    }     
}
