/*
 * A mode screen that slides its right-anchored Anim panel in on Open and out on Closed, both as
 * coroutines. Each waits for the first animation's move-in time. Closed then clears the manager's
 * IsProcessing flag.
 */
using System.Collections;

public class Mode_AvatarBase : ModeBase
{
    NguiAnim[] _uianims;
    public NguiAnim[] Uianims
    {
        get
        {
            if (_uianims == null)
            {
                // Found once, on first access, unless the setter has already supplied an array.
                _uianims = new NguiAnim[] { transform.FindChild("Anchor_Right/Anim").GetComponent<NguiAnim>() };
            }
            return _uianims;
        }
        set { _uianims = value; }
    }
    void Awake()
    {
    }


    public override IEnumerator Open()
    {
        if (Uianims != null)
        {
            for (int i = 0; i < Uianims.Length; i++)
            {
                Uianims[i].MoveIn();
            }
        }
        if (Uianims != null)
        {
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveInTime());
        }


    }
    public override IEnumerator Closed()
    {
        if (Uianims != null)
        {
            for (int i = 0; i < Uianims.Length; i++)
            {
                Uianims[i].MoveOut();
            }
        }
        if (Uianims != null)
        {
            // The close wait also uses MoveInTime, so the move-in duration controls both
            // directions.
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveInTime());
        }
        // The flag is cleared only after the wait, so further input stays blocked until the panel
        // has finished sliding out.
        GetManager.IsProcessing = false;
    }
}
