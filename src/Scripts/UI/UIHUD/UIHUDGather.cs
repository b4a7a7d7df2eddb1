/*
 * Runs the registered click callback and, only when one is set, then asks the shared UIHUD to
 * remove the lobby HUD entry for users_bldg_idx.
 */
using UnityEngine;

public class UIHUDGather : MonoBehaviour
{
    public delegate void CallbackClick();
    public CallbackClick onClick;
    int users_bldg_idx;
    public Vector3 postion;

    public void OnClick()
    {
        if (onClick != null)
        {
            onClick();
            UIHUD hud = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();
            if (hud != null)
            {
                hud.DelLobby(users_bldg_idx);
            }
        }
    }
}
