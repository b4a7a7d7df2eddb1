/*
 * Deck editing popup that connects the deck view, the slot editor, the minion list and the minion
 * detail popup, routing their callbacks through itself. OnChangeSlot decides whether a slot edit
 * is an insert, a removal or a swap, and sends one server request for it. Each response updates
 * UserDataManager on success, then refreshes every child view, hides the loading indicator and
 * notifies the tutorial. Activate takes args[0] as the Action that Deactivate invokes once. When
 * active, Deactivate waits until the deck view stops reloading before base deactivation runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using JalroRio;
using UIArmy;

public class UIArmy_PopupSelectDeck : UIBase
{
    /// <summary>
    /// Outcome chosen by OnChangeSlot. Each value leads to one server request, except NONE, which
    /// sends nothing.
    /// </summary>
    private enum Command
    {
        IN,                 // 해당 슬롯이 비어있거나, 포지션에 유닛이 있거나, 다른 포지션임.
        OUT,                // 해당 슬롯을 비움.
        CHANGE,             // 해당 유닛을 다른 포지션으로 이동시킴.
        NONE,               // 해당 슬롯에 유닛이 있는 상황이고 다른 유닛을 이동시키거나 드레그 한게 아님.
    }

#region FIELD
    /// <summary>
    /// Set from args[0] in Activate, then invoked and cleared in Deactivate.
    /// </summary>
    public System.Action onUseSelectDeck;
    public System.Action onViewChangeDeck;

    public UIArmy_SelectDeck m_armyDeck;
    public UIArmy_UnitChange m_armyUnitChange;

    public UIArmy_PopupMinion m_popupMinion;

    public UIArmy_ListMinionBase m_armyMinion;
    private UIArmy_PopupMinionStemina m_popupMinionStemina;

    /// <summary>
    /// Unit table, fetched from TableManager on first access through tableUnit and reused after
    /// that.
    /// </summary>
    private TableUnit m_tableUnit;
    private TableUnit tableUnit
    {
        get
        {
            if (m_tableUnit == null)
            {
                m_tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
            }
            return m_tableUnit;
        }
    }
#endregion FIELD

#region METHOD

#region SELF
    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();

            // Both deck callbacks go to ViewChangeDeck, which closes the detail popup, clears the
            // list selection and refreshes all views.
            m_armyDeck.onViewChangeDeck     = ViewChangeDeck;           /* UIArmy_PopupSelectDeck에서 호출해줄 함수 등록 */
            m_armyDeck.onUseSelectDeck      = ViewChangeDeck;           /* UIArmy_PopupSelectDeck에서 호출해줄 함수 등록 */

            m_armyUnitChange.onChangeSlot   = OnChangeSlot;
            m_armyUnitChange.onClickSlot    = OnClick_DeckSlot;
            m_armyUnitChange.onFocusListMinion = SetFocusListMinion;

            m_popupMinion.onClose           += ClosePopupMinion;

            // The list gets the deck number from the deck view through this delegate and keeps no
            // copy of its own.
            m_armyMinion.onGetSelectDeckIndex = m_armyDeck.SelectDeckIndex;
            m_armyMinion.onSelectMinion     = OnSelectListMinion;
            m_armyMinion.onChangeSort       = ViewChangeDeck;
            m_armyMinion.Close(false);

            // The stamina popup is loaded under this transform once. Its onRefresh refreshes this
            // whole popup.
            m_popupMinionStemina = UIArmy_PopupMinionStemina.LoadPrefab(transform);
            m_popupMinionStemina.onRefresh = Refresh;
            m_popupMinionStemina.Close(false);
        }
    }

    internal override void Activate(params System.Object[] args)
    {
        base.Activate(args);

        bool isStemina = GlobalFunction.IsViewStemina();

        m_armyDeck.SetViewStemina(isStemina);
        // This shows the deck view's group without a refresh, because the deck view is opened on
        // the next line.
        m_armyDeck.Hide(false, false);
        m_armyDeck.Open(true);

        m_armyUnitChange.Open(true);

        m_popupMinion.Close(true);

        m_armyMinion.Open(true);
        // Focus is reset with -1, the same value that ViewChangeDeck and ClosePopupMinion pass to
        // clear the list selection.
        m_armyMinion.SetFocusListMinion(-1);

        // args must contain at least one element, either an Action or null. A missing element
        // throws, and a value of any other type makes the cast throw.
        this.onUseSelectDeck = (System.Action)args[0];

        m_popupMinionStemina.Close(false);

        PlayAnim(true);
    }

    internal override void Deactivate()
    {
        if (IsActivate)
        {
            // When active, base.Deactivate is deferred to the coroutine callback, which runs after
            // m_armyDeck stops reloading. The cleanup after this if/else block still runs
            // immediately.
            PlayAnim(false);

            // 닫기전 코루틴으로 처리하기때문에 base.Deactivate에서 관리해줄 수가 없음.
            CloseAction();

            StartCoroutine(Check_UnitPooling( (isResult) => {
                base.Deactivate();
            }));
        }
        else
        {
            base.Deactivate();
        }

        // These steps run on every Deactivate, whether or not the popup was active.
        m_armyUnitChange.OnClickBack();
 
        if (m_armyMinion != null)
        {
            m_armyMinion.Release();
        }

        // The callback is invoked and then cleared, so a later Deactivate does not call it a
        // second time.
        if (this.onUseSelectDeck != null)
        {
            this.onUseSelectDeck();
        }
        this.onUseSelectDeck = null;

    }

    protected override void CloseAction()
    {
        m_armyDeck.Close(true);
        m_armyUnitChange.Close(true);

        m_popupMinion.Close(true);

        m_armyMinion.Close(true);
    }

    public override void OnClickBack()
    {
        m_armyUnitChange.OnClickBack();

        // Back closes the innermost open layer first: the select popup, then the minion detail
        // popup, and only then this popup.
        if (SingletonBase<UIManager>.Instance.Get<UISelectPopup>().IsActivate)
        {
            SingletonBase<UIManager>.Instance.Get<UISelectPopup>().OnClickBack();
        }
        else
        {
            if (m_popupMinion.IsActive)
            {
                m_popupMinion.OnClickBack();
            }
            else
            {
                base.OnClickBack();
                isDisableBackButton = true;
                this.Close<UIArmy_PopupSelectDeck>();
            }            
        }
    }

    /// <summary>
    /// Checks every 0.5 seconds while the deck view is reloading. It then passes the current
    /// Reloading value, which the loop has just read as false, to isReload.
    /// </summary>
    IEnumerator Check_UnitPooling(System.Action<bool> isReload)
    {
        // 비활성화 보류
        while (m_armyDeck.Reloading == true)
        {
            yield return YieldInsturctionCache.WaitForSeconds(0.5f);
        }
        // 비활성화
        if (isReload != null)
        {
            isReload(m_armyDeck.Reloading);
        }
    }

    void ViewChangeDeck()
    {
        m_popupMinion.Close(true);

        if (m_armyMinion != null)
        {
            // -1 clears the selected minion in the list.
            m_armyMinion.ChangeSelectIndex(-1);
        }

        Refresh();
    }

    /// <summary>
    /// Refreshes in a fixed order: deck view, slot editor, then the list if it exists. Every server
    /// response and the stamina popup call this method.
    /// </summary>
    public void Refresh()
    {
        m_armyDeck.Refresh();
        m_armyUnitChange.Refresh();

        if (m_armyMinion != null)
        {
            m_armyMinion.Refresh();
        }
    }

    /// <summary>
    /// A unit counts as owned when users_minions has an entry for its index.
    /// </summary>
    bool IsGet(int unitIndex)
    {
        return GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(unitIndex);
    }
#endregion SELF

#region UIArmy_UnitChange

    /// <summary>
    /// The call is ignored while this popup is not activated.
    /// </summary>
    public void SetUnitChangeMode(UIArmy_UnitChange.ChangeMode changeMode)
    {
        if (this.IsActivate == true)
        {
            m_armyUnitChange.SetMode(changeMode);
        }
    }

    public void SetFocusListMinion(int unitIndex)
    {
        if (m_armyMinion != null)
        {
            m_armyMinion.SetFocusListMinion(unitIndex);
        }
    }

#endregion UIArmy_UnitChange

#region UIArmy_ListMinion

    /// <summary>
    /// The deck view stays hidden while the detail popup is open. ClosePopupMinion, registered on
    /// the popup's onClose, shows the deck view again and refreshes it.
    /// </summary>
    public void ShowPopupMinion(int unitIndex, System.Action refresh = null, System.Action<int> unitDeckSettingWant = null, System.Action<int> unitLift = null)
    {
        m_armyDeck.Hide(true);
        m_popupMinion.Open(true);
        m_popupMinion.SetData(unitIndex, refresh, unitDeckSettingWant, unitLift);
    }

    public void ClosePopupMinion()
    {
        m_armyDeck.Hide(false);
        m_armyDeck.Refresh();

        if (m_armyMinion != null)
        {
            m_armyMinion.ChangeSelectIndex(-1);
        }
    }

    /// <summary>
    /// Owned minions marked for stamina refill also open the stamina popup. Every call, for owned
    /// or unowned units, then opens the detail popup with Refresh, OnUnitDeckSettingWant and
    /// OnUnitLift as its callbacks.
    /// </summary>
    void OnSelectListMinion(int unitIndex)
    {
        int nCurrent = 0;
        int nCurrentMax = 0;
        if (GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(unitIndex))
        {
            UserDataManager.Users_Minion data_minion = GlobalBase<UserDataManager>.Instance.users_minions[unitIndex];
            if (data_minion != null)
            {
                TableUnit.Data dataUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIndex);

                nCurrent = data_minion.Unit_EXP;
                TableLevel.Data dataLevel = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(data_minion.Unit_Level);
                // The required count is taken from the level row, indexed by the unit's rarity
                // cast to int. Both the unit row and the level row must exist in their tables for
                // this line.
                nCurrentMax = dataLevel.minion_need_cnt[(int)dataUnit.rarity];

                if (data_minion.IsStemina_Refill)
                {
                    m_popupMinionStemina.Open(data_minion.Unit_IDX);
                }
            }
        }

        ShowPopupMinion(unitIndex, Refresh, OnUnitDeckSettingWant, OnUnitLift);
    }
#endregion UIArmy_ListMinion

#region UIArmy_DeckSlot

    /// <summary>
    /// slot   : (음수)UIArmy_UnitChange내부 슬롯을 클릭안함,      (양수)UIArmy_UnitChange내부에서 자유롭게 움직이는 곳
    /// isDrag : UIArmy_UnitChange내부에서 클릭한게 아니라 드레그로 요청한건지 여부.
    /// </summary>
    public void OnChangeSlot(int slot, int unitIndex, bool isDrag)
    {
        // Unowned units are ignored entirely, including the mode reset at the end of this method.
        if (IsGet(unitIndex) == false)
        {            
            return;
        }

        // E is the slot the unit already holds in the selected deck, or -1 if it holds none. E =
        // -1 gives IN at slot. A negative slot gives OUT at E. slot == E gives OUT on a click and
        // NONE on a drag. Any other slot gives CHANGE from E to slot. For example, a unit in slot
        // 2 dragged to slot 4 sends a swap of 2 and 4.
        Command command = Command.IN;

        TableUnit.Data data = tableUnit.GetData(unitIndex);
        if (data != null)
        {
            int nEquitSelecotDeckMinionSlot = m_armyDeck.GetEquitSlot(unitIndex);
            if ( nEquitSelecotDeckMinionSlot != -1)
            {
                if (slot < 0)
                {
                    command = Command.OUT;
                    slot = nEquitSelecotDeckMinionSlot;
                }
                else
                {
                    if (nEquitSelecotDeckMinionSlot == slot)
                    {
                        if (isDrag)
                        {
                            command = Command.NONE;
                        }
                        else
                        {
                            command = Command.OUT;
                        }
                    }
                    else
                    {
                        command = Command.CHANGE;
                    }
                }
            }

            switch (command)
            {
                case Command.NONE:
                    break;

                case Command.CHANGE:
                    RequestMinionDeckSlotChange(nEquitSelecotDeckMinionSlot, slot);
                    break;

                case Command.OUT:
                    RequestMinionDeckSlotOut(slot);
                    break;

                case Command.IN:
                default:
                    RequestMinionDeckSlotIn(data.idx, slot);                    
                    break;
            }
        }
        else
        {
            if (0 <= slot && m_armyDeck.IsEquitSelectDeck(slot))            /* 현재 덱 슬롯에 착용중이라면 슬롯 에서 해제시켜줌. */
            {
                RequestMinionDeckSlotOut(slot);
            }
        }

        // For owned units, the slot editor always returns to ChangeMode.NONE, whatever command was
        // chosen.
        m_armyUnitChange.SetMode(UIArmy_UnitChange.ChangeMode.NONE);
    }

    /// <summary>
    /// 착용 하고 있는 유닛을 타겟(슬롯)정보로 이동 시킴.
    /// </summary>
    public void OnClick_DeckSlot(int slot)
    {
        // Clicking an empty slot does nothing. An occupied slot opens that unit's detail popup and
        // focuses the unit in the list.
        if (m_armyDeck.IsEquitSelectDeck(slot))
        {
            int unitIndex = m_armyDeck.GetEquitUnitIndex(slot);
            OnSelectListMinion(unitIndex);

            if (m_armyMinion != null)
            {
                m_armyMinion.SetFocusListMinion(unitIndex);
            }
        }
    }

    /// <summary>
    /// PopupMinion에서 Deck에서 버튼으로 전환 요청 함수.
    /// </summary>
    void OnUnitDeckSettingWant(int unitIndex)
    {
        // Closes the detail popup through its own back handling, then passes the unit to the slot
        // editor so a slot can be chosen.
        m_popupMinion.OnClickBack();

        m_armyUnitChange.SlotSelect(unitIndex);        
    }

    /// <summary>
    /// PopupMinion에서 Deck에서 해제 버튼 요청 함수.
    /// </summary>
    void OnUnitLift(int unitIndex)
    {
        // Finds the unit's slot in the selected deck. When that slot is 0 or more, OnChangeSlot
        // sees slot == E with isDrag false, resolves it to OUT and empties that slot.
        int nSelectDeckIndex = m_armyDeck.SelectDeckIndex();
        int nEquitSlotNum = GlobalBase<UserDataManager>.Instance.GetEquitSlotNum(nSelectDeckIndex, unitIndex);
        if (nEquitSlotNum >= 0)
        {
            OnChangeSlot(nEquitSlotNum, unitIndex, false);
        }
    }
#endregion UIArmy_DeckSlot

#region REQUEST

    /// <summary>
    /// The packet starts from the common base packet and adds the unit, deck and slot. The loading
    /// indicator stays on until the response handler hides it.
    /// </summary>
    void RequestMinionDeckSlotIn(int unitIdx, int slotNum)
    {
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
        packet.Add("unit_idx", unitIdx);
        packet.Add("deck_num", m_armyDeck.SelectDeckIndex());
        packet.Add("slot_num", slotNum);

        SingletonBase<UIManager>.Instance.ShowIndicator(true);
        SingletonBase<RequestHandler>.Instance.Request("/minion/deck/slot.in", packet, OnResponseMinionDeckSlotIn, true);
    }

    void OnResponseMinionDeckSlotIn(JsonData jsonData, int errorCode)
    {
        // Refresh and hiding the indicator also run on failure, so the views redraw from user data
        // that was not updated.
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
        }
        Refresh();
        SingletonBase<UIManager>.Instance.ShowIndicator(false);

        UITutorialManager.ChangeMinionSlot();
    }


    void RequestMinionDeckSlotOut(int slotNum)
    {
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
        packet.Add("deck_num", m_armyDeck.SelectDeckIndex());
        packet.Add("slot_num", slotNum);

        SingletonBase<UIManager>.Instance.ShowIndicator(true);
        SingletonBase<RequestHandler>.Instance.Request("/minion/deck/slot.out", packet, OnResponseMinionDeckSlotOut, true);
    }

    void OnResponseMinionDeckSlotOut(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
        }
        Refresh();
        // Only the removal response refreshes an open detail popup, because OnUnitLift can empty a
        // slot while that popup is showing.
        if (m_popupMinion.IsActive)
        {
            m_popupMinion.Refresh();
        }
        SingletonBase<UIManager>.Instance.ShowIndicator(false);

        UITutorialManager.ChangeMinionSlot();
    }


    /// <summary>
    /// slotNum is the unit's current slot and targetSlotNum is where it moves. OnChangeSlot passes
    /// E first, then the chosen slot.
    /// </summary>
    void RequestMinionDeckSlotChange(int slotNum, int targetSlotNum)
    {
        Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
        packet.Add("deck_num", m_armyDeck.SelectDeckIndex());
        packet.Add("slot_num", slotNum);
        packet.Add("target_slot_num", targetSlotNum);

        SingletonBase<UIManager>.Instance.ShowIndicator(true);
        SingletonBase<RequestHandler>.Instance.Request("/minion/deck/slot.swap", packet, OnResponseMinionDeckSlotChange, true);
    }

    void OnResponseMinionDeckSlotChange(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
        }
        Refresh();
        SingletonBase<UIManager>.Instance.ShowIndicator(false);

        UITutorialManager.ChangeMinionSlot();
    }

#endregion REQUEST
#endregion METHOD

}
