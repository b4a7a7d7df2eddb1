/*
 * Base for the screen's mode objects, giving them shortcuts to the manager singleton and its model
 * and UI; the manager starts Open and Closed as coroutines when modes change.
 */
using UnityEngine;
using System.Collections;

public abstract class ModeBase : MonoBehaviour
{
    public AvatarManagement_Model Model
    {
        get
        {
            return AvatarManagement_Manager.instance.Model;
        }
    }

    public AvatarManagement_UI UI
    {
        get
        {
            return AvatarManagement_Manager.instance.UI;
        }
    }

    public AvatarManagement_Manager GetManager
    {
        get
        {
            return AvatarManagement_Manager.instance;
        }
    }
    public abstract IEnumerator Open();
    public abstract IEnumerator Closed();
}
