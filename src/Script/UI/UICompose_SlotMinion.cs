/*
 * List slot for one composition recipe: UpdateUI enables the collider and shows the resulting unit
 * through UIMinionInfo, and a click reports the recipe to the owning UICompose_List.
 */
using System;
using JalroRio;
using UnityEngine;

public class UICompose_SlotMinion : UIListSlotBase<TableUnitCompose.Data>{
    /// <summary>
    /// 조합 리스트에서 선택된 Deck 를 호출
    /// </summary>
    public Func<int> onGetSelectDeckIndex;

    UICard.UIMinionInfo m_minionInfo;
    
    public override void Init( )
    {
        if( IsInit )
            return;

        base.Init();

        Transform t = this.transform;

        m_minionInfo = GetComponent<UICard.UIMinionInfo>();
        m_minionInfo.SetDefault();
    }
    
    protected override void UpdateUI() {

        Init();

        if( 0.Equals( Data ) )
        {
            GetComponent<Collider>().enabled = false;
            return;
        }
        else
        {
            GetComponent<Collider>().enabled = true;
            m_minionInfo.SetData( Data.compose_unit_idx, true, 1 );
        }
    }

    protected override void OnClickSlot()
    {

        // m_controller must be a UICompose_List, or the cast throws.
        base.OnClickSlot();
        ((UICompose_List)m_controller).SetSelectMinion( Data );
    }
}
