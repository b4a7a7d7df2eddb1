/*
 * Shows a next-level preview. Set_Value writes the given HP and AP strings into two labels, which
 * are looked up under Grid/hp/Label and Grid/ap/Label on first use and then cached.
 */
using UnityEngine;

public class NextLv_Object : MonoBehaviour {

    UILabel nexthplabel;

    UILabel NextHpLabel
    {
        get
        {
            if (nexthplabel == null)
                nexthplabel = transform.FindChild("Grid/hp/Label").GetComponent<UILabel>();
            return nexthplabel;
        }
        set
        {
            nexthplabel = value;
        }
    }

    UILabel nextaplabel;

    public UILabel Nextaplabel
    {
        get
        {
            if (nextaplabel == null)
                nextaplabel = transform.FindChild("Grid/ap/Label").GetComponent<UILabel>();
            return nextaplabel;
        }
        set
        {
            nextaplabel = value;
        }
    }

    public void Set_Value(string hp , string ap)
    {
        NextHpLabel.text = hp;
        Nextaplabel.text = ap;
    }
}
