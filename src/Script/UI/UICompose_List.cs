/*
 * Lists every composition recipe from the TableUnitCompose table in a UIListBase and forwards the
 * recipe a slot selects to onSelectMinion. PrevOpen and Refresh reload the whole table through
 * DataUpdate, which also resets baseSelectIndex to -1. OnUpdateItem gives each slot
 * onGetSelectDeckIndex as it is bound. Sort state (view type, sort key, direction) is kept in
 * fields, edited through a UISelectPopup or the direction toggle, and each edit calls Refresh.
 * SortList turns a key and a direction into a three-level sort for Sort.SortUnitComposeData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalroRio;
using UnityEngine;

public class UICompose_List : UIListBase<TableUnitCompose.Data> {
    /// <summary>
    /// 조합 후보 유닛을 선택할 때 호출하는 함수 : return UI_Deck.idx
    /// </summary>
    public Func<int> onGetSelectDeckIndex;

    /// <summary>
    /// 조합 후보 유닛을 선택할 때 호출하는 함수 : SelectDeckIdx
    /// </summary>
    public Action<TableUnitCompose.Data> onSelectMinion;

    UIButton m_btnSort;
    UIButton m_btnIncrease;
    UILabel m_lblSortType;
    UISprite m_imgSortType;

    /// <summary>
    /// Sort state; Init resets it to all units, rarity and increasing order.
    /// </summary>
    UIArmySort.eViewType m_viewType;
    UIArmySort.eSortType m_sortType;
    bool m_sortIncrease = true;

    protected override void Init( ) {
        if( IsInit )
            return;

        base.Init();

        m_viewType = UIArmySort.eViewType.ALL;
        m_sortType = UIArmySort.eSortType.RARITY;
        m_sortIncrease = true;

        Transform t = this.transform;

        // Controls are found by fixed child paths under Top/GroupSort.
        m_btnSort = UITool.FindComponent<UIButton>( t.FindChild( "Top/GroupSort/btnSort" ) );
        m_btnIncrease = UITool.FindComponent<UIButton>( t.FindChild( "Top/GroupSort/SortType" ) );
        m_lblSortType = UITool.FindComponent<UILabel>( t.FindChild( "Top/GroupSort/SortType/lblSortType" ) );
        m_imgSortType = UITool.FindComponent<UISprite>( t.FindChild( "Top/GroupSort/SortType/imgSortType" ) );
    }

    protected override void PrevOpen()
    {
        base.PrevOpen();

        DataUpdate();
        SetBaseIndex();
        UpdateUI();
    }

    protected override void OnUpdateItem( int index, GameObject go )
    {
        UICompose_SlotMinion slot = go.GetComponent<UICompose_SlotMinion>();
        if( slot != null )
        {
            // Assigned before base.OnUpdateItem runs for the slot.
            slot.onGetSelectDeckIndex = this.onGetSelectDeckIndex;
        }

        base.OnUpdateItem( index, go );
    }

    public override void Refresh()
    {
        DataUpdate();
        UpdateUI();

        base.Refresh();
    }

    void DataUpdate()
    {
        TableUnitCompose t = SingletonBase<TableManager>.Instance.Get<TableUnitCompose>();

        // The list follows the table dictionary's value order and is rebuilt on every call.
        List<TableUnitCompose.Data> list = t.dict.Values.ToList();

        SetData( list );

        SetBaseIndex();
    }
    
    void SetBaseIndex()
    {
        baseSelectIndex = -1;
    }

    void UpdateUI()
    {
    }

    /// <summary>
    /// Called by UICompose_SlotMinion when a recipe slot is clicked.
    /// </summary>
    public void SetSelectMinion( TableUnitCompose.Data data )
    {
        if( onSelectMinion != null )
        {
            onSelectMinion( data );
        }
    }

    void SortList( List<TableUnitCompose.Data> dataList, UIArmySort.eSortType sortType, bool isIncrease )
    {
        // Keys run from first to last: ISGET with its flag false, then the chosen key with the
        // requested direction, then INDEX ascending as the tie-break. Example: COST with
        // isIncrease true gives [ISGET false, COST true, INDEX true]. A sort type with no case
        // here leaves only ISGET and INDEX.
        List<Sort.SSortValue> sortVal = new List<Sort.SSortValue>();

        sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.ISGET, false ) );

        switch( sortType )
        {
            case UIArmySort.eSortType.RARITY:   sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.RARITY, isIncrease ) ); break;
            case UIArmySort.eSortType.COST:     sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.COST, isIncrease ) ); break;
            case UIArmySort.eSortType.LEVEL:    sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.LEVEL, isIncrease ) ); break;
            case UIArmySort.eSortType.HP:       sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.HP, isIncrease ) ); break;
            case UIArmySort.eSortType.DAMAGE:   sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.DAMAGE, isIncrease ) ); break;
        }
        sortVal.Add( new Sort.SSortValue( (int)Sort.SortUnitComposeData.SortType.INDEX, true ) );

        List<Sort.SortUnitComposeData.SortData> pSortList = new List<Sort.SortUnitComposeData.SortData>();

        // Wraps each recipe, sorts the wrappers, then refills dataList in place, so the caller's
        // list holds the sorted order.
        for( int i = 0; i < dataList.Count; i++ )
        {
            pSortList.Add( new Sort.SortUnitComposeData.SortData( dataList[i] ) );
        }

        pSortList = Sort.SortUnitComposeData.Sort( pSortList, sortVal );

        dataList.Clear();

        for( int i = 0; i < pSortList.Count; i++ )
        {
            dataList.Add( pSortList[i].dataUnitCompose );
        }
    }

    void OnClickSort()
    {
        List<UISelect.SelectData> list = new List<UISelect.SelectData>();

        // Casts 0 to 2 and 0 to 4 to the view and sort enums, so their values must start at 0 and
        // cover these counts.
        string[] viewTypeStr = new string[3];
        for( int i = 0; i < 3; i++ )
        {
            viewTypeStr[i] = UIArmySort.UIArmySort.GetViewTypeString( (UIArmySort.eViewType)i );
        }

        // The view entry is added first and the sort entry second; OnSelectSortValue reads them
        // back by these positions.
        list.Add( new UISelect.SelectData( GlobalFunction.GetString( 10040402 ), viewTypeStr, (int)m_viewType ) );

        string[] sortTypeStr = new string[5];
        for( int i = 0; i < 5; i++ )
        {
            sortTypeStr[i] = UIArmySort.UIArmySort.GetSortTypeString( (UIArmySort.eSortType)i );
        }

        // Only the sort entry carries a direction, seeded with the current m_sortIncrease.
        list.Add( new UISelect.SelectData( GlobalFunction.GetString( 10040406 ), sortTypeStr, (int)m_sortType, true, m_sortIncrease ) );

        Action<List<UISelect.SelectData>> a = OnSelectSortValue;
        SingletonBase<UIManager>.Instance.Activate<UISelectPopup>( a, list );
    }

    void OnSelectSortValue( List<UISelect.SelectData> selectData )
    {
        m_viewType = (UIArmySort.eViewType)selectData[0].m_selectIndex;

        m_sortType = (UIArmySort.eSortType)selectData[1].m_selectIndex;
        m_sortIncrease = selectData[1].m_isIncrease;

        Refresh();
    }

    /// <summary>
    /// Flips the sort direction and reloads the list.
    /// </summary>
    void OnClickIncreaseChange()
    {
        m_sortIncrease = !m_sortIncrease;
        Refresh();
    }
}
