/*
 * Handles moving minions into, out of and between deck slots by drag and by click. Drag start
 * reports the dragged unit to onFocusListMinion and enters DRAG mode, which lights each slot's
 * "Activate" child. Drag end works out whether the item came from a deck slot and where it landed,
 * then reports the target slot, or -1 to unequip, through onChangeSlot. Clicking a slot in DRAG
 * mode places the unit chosen by SlotSelect there; outside DRAG mode the click goes to
 * onClickSlot. Returning to NONE clears the focus, hides the highlights and resyncs drag data from
 * the slots.
 */
using UnityEngine;
using JalroRio;

namespace UIArmy
{
  public class UIArmy_UnitChange : UIObjectBase
  {
    public enum ChangeMode
    {
      NONE,
      DRAG,
    };

    public ChangeMode currentMode;

    /// <summary>
    /// Its arguments are the target slot (-1 to unequip), the unit index, and whether the change
    /// came from a drag (true) or a click (false).
    /// </summary>
    public System.Action< int , int , bool > onChangeSlot;

    public System.Action< int > onClickSlot;

    public System.Action< int > onFocusListMinion;

    private UIDragPanel dragPanel;

    private UIDragItem[] m_dragSlot;

    private UIDragContainer[] m_dragContainer;

    private GameObject[] m_slotMinionActivate;

    /// <summary>
    /// Holds the unit picked by SlotSelect or carried by the last drag, which slot clicks in DRAG
    /// mode place.
    /// </summary>
    private int selectedUnitIdx;

    protected override void Init()
    {
      if (false == this.IsInit)
      {
        base.Init();

        Transform trsRoot = this.transform;

        // A container's array position is what gets reported as the slot number on drop.
        m_dragSlot = trsRoot.GetComponentsInChildren<UIDragItem>(true);
        m_dragContainer = trsRoot.GetComponentsInChildren<UIDragContainer>(true);

        m_slotMinionActivate = new GameObject[m_dragSlot.Length];
        for (int i = 0; i < m_dragSlot.Length; i++)
        {
          // Each slot button calls OnClickDeckSlot with its own index, bound by method name.
          EventDelegate e = new EventDelegate( this , "OnClickDeckSlot" );
          e.parameters[0] = new EventDelegate.Parameter( i );
          EventDelegate.Set( m_dragSlot[i].GetComponent<UIButton>().onClick, e );

          m_slotMinionActivate[i] = m_dragSlot[i].transform.FindChild("Activate").gameObject;
          m_slotMinionActivate[i].SetActive( false );
        }

        // The drag panel comes from the first slot's group, so at least one slot must exist. Its
        // cursor's drag and drag-end events drive the handlers below.
        dragPanel = UIDragPanel.GetDragPanel(m_dragSlot[0].group);
        EventDelegate.Add(dragPanel.cursor.onDrag, OnDelegate_DragStart);
        dragPanel.cursor.onDragEnd = OnDelegate_DragEnd;
      }
    }

    protected override void PostOpen()
    {
      base.PostOpen();

      // Every open starts in NONE mode.
      this.SetMode(ChangeMode.NONE);
    }

    public override void Refresh()
    {
      for (int i = 0; i < m_dragSlot.Length; ++i)
      {
        UIMinionSlot slot = m_dragSlot[i].gameObject.GetComponent<UIMinionSlot>() ;
        m_dragSlot[i].SetData( slot.UnitIndex );
        // Empty slots, with unit index 0, cannot be dragged.
        m_dragSlot[i].enabled = ( ( slot.UnitIndex == 0 ) ? false : true ) ;
      }
    }

    public void SetMode(ChangeMode mode)
    {
      this.currentMode = mode;
      switch (this.currentMode)
      {
        case ChangeMode.NONE:
          {
            if (onFocusListMinion != null)
            {
              // Passing -1 clears any focused minion in the list.
              onFocusListMinion(-1);
            }

            this.SlotActivate(false);
            this.Refresh();
          }
          break;

        case ChangeMode.DRAG:
          {
            SlotActivate(true);
          }
          break;
      }
    }

    public void SlotActivate(bool flag)
    {
      if (m_slotMinionActivate == null)
      {
        return;
      }

      for (int i = 0; i < m_slotMinionActivate.Length; ++i)
      {
        m_slotMinionActivate[i].SetActive(flag);
      }
    }

    public void SlotSelect(int unitIndex)
    {
      selectedUnitIdx = unitIndex;
      SetMode(ChangeMode.DRAG);
    }

    private void OnDelegate_DragStart()
    {
      // The cursor's data is the dragged unit index.
      int dragIndex = (int)dragPanel.cursor.GetData();

      if (onFocusListMinion != null)
      {
        onFocusListMinion(dragIndex);
      }

      SetMode(ChangeMode.DRAG);
    }

    private void OnDelegate_DragEnd(UIDragItem dragItem, UIDragContainer contactContainer)
    {
      selectedUnitIdx = (int)dragItem.GetData();

      int changeSlot = -1;

      // 현재 덱 처럼 보인다면
      bool isSlot = false;
      // The item is from the deck when it is one of this panel's slot items; otherwise it came
      // from the minion list.
      for (int i = 0; i < m_dragSlot.Length; ++i)
      {
        if (m_dragSlot[i] == dragItem)
        {
          isSlot = true;
          break;
        }
      }

      bool isBlock = false;
      // 미니언 보관함 처럼 보인다면
      if (contactContainer != null &&
          contactContainer.GetComponent<UIArmy_ListMinion>() == true)
      {
        // Landing on a container that holds UIArmy_ListMinion means dropping back onto the list.
        isBlock = true;
      }

      // 닿은게 없다면 복귀 - 장착중이던게 아니라면
      if (contactContainer == null)
      {
        // Dropped on nothing: a deck-slot item is unequipped with slot -1, a list item changes
        // nothing, and both return to NONE.
        if (false != isSlot && onChangeSlot != null)
        {
          // 장착중이었던 슬롯은 복귀 => 장비해제
          onChangeSlot(changeSlot, selectedUnitIdx, true);
        }

        SetMode(ChangeMode.NONE);
        return;
      }

      // 장착중인 슬롯을 블럭에 놓았다면 => 장비해제
      if (false != isSlot && false != isBlock)
      {
        if (onChangeSlot != null)
        {
          onChangeSlot(changeSlot, selectedUnitIdx, true);
        }

        SetMode(ChangeMode.NONE);
        return;
      }

      // 자기 자신이라면 무시
      if (ReferenceEquals(dragItem.gameObject, contactContainer.gameObject) == true)
      {
        // Dropped on itself: ignored, and the mode is left as it is.
        return;
      }

      // 새로 장착 추가에서 해제하기
      if (isSlot == false && false != isBlock)
      {
        // A list item dropped back on the list changes nothing, and the mode is left as it is.
        return;
      }

      // If several containers match, the last one wins. With no match, changeSlot stays -1 and no
      // change is sent.
      for (int i = 0; i < m_dragContainer.Length; ++i)
      {
        if (m_dragContainer[i] == contactContainer)
        {
          changeSlot = i;
        }
      }

      // 변경할 슬롯이 있다면 변경하자!
      if (changeSlot != -1 && onChangeSlot != null)
      {
        onChangeSlot(changeSlot, selectedUnitIdx, true);
      }

      SetMode(ChangeMode.NONE);
    }

    private void OnClickDeckSlot( int slot  )
    {
      switch (currentMode)
      {
        case ChangeMode.DRAG:
          {
            if (onChangeSlot != null)
            {
              onChangeSlot(slot, this.selectedUnitIdx, false);
            }
          }
          break;

        default:
          {
            if (onClickSlot != null)
            {
              onClickSlot(slot);
            }
          }
          break;
      }
    }

    public override void OnClickBack()
    {
      // Back only leaves DRAG mode and does not close the panel.
      this.SetMode(ChangeMode.NONE);
    }
  }
}
