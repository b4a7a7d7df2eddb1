/*
 * Slot that hosts a unit info panel. Init loads the prefab named by the subclass's PrefabName
 * once, attaches it under this object with identity local position, rotation and scale, and copies
 * the slot's level and EXP view settings into the panel.
 */
using UnityEngine;
using UICard;
using JalroRio;

abstract public class UIUnitSlot : MonoBehaviour
{
    abstract protected string PrefabName();
    public bool m_viewLevel = true;         //레벨 보여줄 것인가
    public UICard.UIUnitInfo.EVIEW_TYPE m_viewEXP = UICard.UIUnitInfo.EVIEW_TYPE.PERCENT;           //EXP 보기는 방식

    private UIUnitInfo m_slotInfo;

    #region ##### Property ##### 

    public int UnitIndex
    {
        get
        {
            if(m_slotInfo == null)
            {
                return 0;
            }
            return m_slotInfo.UnitIndex;
        }
    }

    #endregion
    
    #region ##### Method ##### 

    /// <summary>
    /// Runs only while no panel is attached. If the load yields null, nothing is attached and
    /// UnitIndex keeps returning 0.
    /// </summary>
    public void Init()
    {
        if (m_slotInfo == null)
        {
            string prefabName = PrefabName();
            GameObject objInfo = ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, prefabName);
            if (objInfo != null)
            {
                objInfo.transform.parent = transform;
                objInfo.transform.localPosition = Vector3.zero;
                objInfo.transform.localRotation = Quaternion.identity;
                objInfo.transform.localScale = Vector3.one;

                m_slotInfo = objInfo.GetComponent<UIMinionInfo>();
                m_slotInfo.m_viewLevel = this.m_viewLevel;
                m_slotInfo.m_viewEXP = this.m_viewEXP;
            }
        }
    }
    
    #endregion
}
