/*
 * Runs the army and deck screen: a set of pages keyed by DeckPage, shared side panels (unit change
 * bar, minion list, compose list, register list), the minion detail popup, and the server requests
 * that edit deck slots or compose minions. Init fills the page map once and points the children's
 * callbacks back at this manager. Activate picks the starting page and sets up the common layer.
 * ChangePage closes the other pages and opens the side list that suits the new page. Every slot or
 * compose response updates UserDataManager on success and then calls Refresh, which redraws every
 * page and panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public class UIDeckManager : JalroRio.UICommonBase
{
	public enum DeckPage
	{
		NONE = -1,
		HOME,
		EDIT,
		COMPOSE,
		COMPOSE_RANDOM,
		UNIT_LAB_ATTR,
		ATTACK_SEQUENCE,
	}
	/// <summary>
	/// prevPage records the page left by the last ChangePage and is where BackPage returns to.
	/// </summary>
	public DeckPage prevPage = DeckPage.NONE;
	public DeckPage currPage = DeckPage.NONE;

	/// <summary>
	/// Chosen by OnChangeSlot to decide which server request, if any, a slot action sends.
	/// </summary>
	private enum Command
	{
		IN,
		OUT,
		CHANGE,
		NONE,
	}
	
	private TableUnit m_tableUnit;
	
	/// <summary>
	/// Fetched from TableManager on first use and cached.
	/// </summary>
	private TableUnit tableUnit
	{
		get
		{
			if(this.m_tableUnit == null)
			{
				this.m_tableUnit = TableManager.Instance.Get<TableUnit>();
			}
			return this.m_tableUnit;
		}
	}
	
	private Dictionary<DeckPage, UIArmy.UIArmy_MainBase> m_dicPages;
	public UIArmy.UIArmy_Tab m_armyTab;
	public UIArmy.UIArmy_Home m_armyHome;
	public UIArmy.UIArmy_SelectDeck m_armyDeck;
	public UIArmy.UICompose_Detail m_composeDetail;
	public UIArmy.UIArmy_UnitComposeRandom m_composeRandom;
	public UIArmy.UIArmy_UnitLabAttr m_labAttr;
	public UIArmy.UIArmy_AttackSequence m_atkSequence;
	public UIArmy.UIArmy_PopupMinion m_popupMinion;
	private UIArmy.UIArmy_PopupMinionStemina m_popupMinionStemina;
	public UIArmy.UIArmy_UnitChange m_armyUnitChange;
	public UIArmy.UIArmy_ListMinion m_armyMinion;
	public UICompose_List m_composeList;
	public UIArmy.UIArmy_ListRegist m_lstRegist;
	#region Common
	protected override void Init()
	{
		if(this.IsInit.Equals(false) == true)
		{
			base.Init();
			
			// Page
			if(this.m_dicPages == null)
			{
				this.m_dicPages = new Dictionary<DeckPage, UIArmy.UIArmy_MainBase>(new FastEnumIntEqualityComparer<DeckPage>());
			}
			// The map is cleared before refilling, so Add cannot throw on a duplicate key if the
			// dictionary already existed.
			this.m_dicPages.Clear();
			this.m_dicPages.Add(DeckPage.HOME, this.m_armyHome);
			this.m_dicPages.Add(DeckPage.EDIT, this.m_armyDeck);
			this.m_dicPages.Add(DeckPage.COMPOSE			,this.m_composeDetail);
			this.m_dicPages.Add(DeckPage.COMPOSE_RANDOM		,this.m_composeRandom);
			this.m_dicPages.Add(DeckPage.UNIT_LAB_ATTR, this.m_labAttr);
			this.m_dicPages.Add(DeckPage.ATTACK_SEQUENCE	, this.m_atkSequence);
			
			
			// Many child callbacks point at Refresh, so any data change made in a child redraws
			// the whole screen.
			this.m_armyDeck.onViewChangeDeck = this.Refresh;
			this.m_armyDeck.onUseSelectDeck = this.Refresh;
			this.m_armyUnitChange.onChangeSlot = this.OnChangeSlot;
			this.m_armyUnitChange.onClickSlot = this.OnClick_DeckSlot;
			this.m_armyUnitChange.onFocusListMinion = this.SetFocusListMinion;
			// onClose is subscribed with += while the others are assigned. The IsInit guard keeps
			// this from stacking up.
			this.m_popupMinion.onClose += this.ClosePopupMinion;
			this.m_popupMinion.onRegist = this.OnRegist;
			this.m_popupMinion.onRegistCount = this.OnRegist_Count;
			this.m_armyMinion.onGetSelectDeckIndex = this.m_armyDeck.SelectDeckIndex;
			this.m_armyMinion.onSelectMinion = this.OnSelectListMinion;
			this.m_armyMinion.onChangeSort = this.ViewChangeDeck;
			
			this.m_composeDetail.onClickCompose = this.OnCompose;

			this.m_composeList.onSelectMinion = this.OnSelectListCompose;

			this.m_composeRandom.onChangeData = this.Refresh;
			
			this.m_lstRegist.onSelectMinion = this.OnRegist_SelectList;
			this.m_lstRegist.onChangeSort = this.ViewChangeDeck;
			this.m_lstRegist.onRegistCount = this.OnRegist_Count;
			// The stamina popup is created here under this transform, not assigned in the
			// inspector, and starts closed.
			this.m_popupMinionStemina = UIArmy.UIArmy_PopupMinionStemina.LoadPrefab(this.transform);
			this.m_popupMinionStemina.onRefresh = this.Refresh;
			this.m_popupMinionStemina.Close( false );

			this.m_labAttr.onRefresh = this.Refresh;
		}
	}


	internal override void Activate(params object[] args)
	{
		base.Activate(args);

		DeckPage deckPage = DeckPage.HOME;
		// The first argument, if any, picks the starting page; otherwise HOME.
		if(args.Length > 0)
		{
			deckPage = (DeckPage)args[0];
		}
		
		CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER,11000008);
		CommonLayer.SetBackground( UIBackgroundControl.EBackground_Type.DECK );
		CommonLayer.onClickBack = this.OnClickBack;
		
		// Clearing currPage first means ChangePage never early-returns when reopening on the page
		// shown last time. prevPage then becomes NONE.
		this.currPage = DeckPage.NONE;
		this.ChangePage(deckPage);

		this.m_popupMinionStemina.Close( false );
		
		this.PlayAnim(true);
	}

	internal override void Deactivate()
	{
		// When active, the close animation and CloseAction run now, but base.Deactivate waits
		// until Check_UnitPooling sees the deck stop reloading. The lines after this branch still
		// run immediately.
		if(this.IsActivate)
		{
			this.PlayAnim(false);
			this.CloseAction();
			StartCoroutine( Check_UnitPooling( (bool isResult)=>{
				base.Deactivate();
			}));
		}
		else
		{
			base.Deactivate();
		}

		this.m_armyUnitChange.OnClickBack();
        if (m_armyMinion != null)
        {
            m_armyMinion.Release();
        }

        JalroRio.UI3DCamera.Instance.Close();

		UserDataManager.Instance.Minion_View(0);
	}
	
	/// <summary>
	/// Sets currPage to NONE and closes every page and side panel. The tab and the stamina popup
	/// are left alone.
	/// </summary>
	protected override void CloseAction()
	{
		this.currPage = DeckPage.NONE;
		foreach(UIArmy.UIArmy_MainBase page in this.m_dicPages.Values)
		{
			page.Close();
		}
		this.m_popupMinion.Close();
		this.m_armyUnitChange.Close();
		this.m_armyMinion.Close();
		this.m_composeList.Close();
		this.m_lstRegist.Close();
	}

	/// <summary>
	/// Back handling in priority order: the unit change bar always gets a back first. Then an open
	/// select popup, then the minion popup. After that the page rules apply: nothing while a
	/// compose is running, EDIT returns to the previous page, the lab page closes its own popup,
	/// and anything else goes to the lobby.
	/// </summary>
	public override void OnClickBack()
	{
		// 변신슬롯 배경 닫고오기 cent.1895
		this.m_armyUnitChange.OnClickBack();
		
		if(UIManager.Instance.Get<UISelectPopup>().IsActivate)
		{
			UIManager.Instance.Get<UISelectPopup>().OnClickBack();
		}else if( this.m_popupMinion.IsActive)
		{
			this.m_popupMinion.OnClickBack();
		}
		else
		{
			if( this.currPage == DeckPage.COMPOSE && this.m_composeDetail.isRunCompose == true ) {
				return;
			} else if( this.currPage == DeckPage.EDIT ) {
				// 파티편성인 경우
				this.BackPage();
			}
			else if( this.currPage == DeckPage.UNIT_LAB_ATTR && m_labAttr.isPopup)
            {
                m_labAttr.OnClickBack();
			}
			else
			{
				base.OnClickBack();
                isDisableBackButton = true;
                GameMain.Instance.ChangeScene(GameMain.SCENE.LOBBY);
			}
		}
	}
	#endregion
	
	#region Page
	public void ChangePage(DeckPage newPage, bool waitAnim = true)
	{
		// Changing to the current page does nothing.
		if(this.currPage == newPage)
		{
			return;
		}
		
		this.prevPage = this.currPage;
		this.currPage = newPage;
		
		if( this.m_popupMinion.IsActive )
		{
			this.m_popupMinion.Close();
		}
		
		if( this.currPage == DeckPage.COMPOSE_RANDOM ) {
			CommonLayer.SetBackground( UIBackgroundControl.EBackground_Type.COMPOSE_RANDOM );
		} else {
			CommonLayer.SetBackground( UIBackgroundControl.EBackground_Type.DECK );
		}
		
		this.m_armyTab.SetPage(this.currPage);
		
		// 닫히는페이지
		foreach(KeyValuePair<DeckPage, UIArmy.UIArmy_MainBase> page in this.m_dicPages)
		{
			// Every page except the new one is closed.
			if(page.Key != this.currPage)
			{
				page.Value.Close(waitAnim);
			}
		}
		
		// 열리는페이지
		if(this.m_dicPages.ContainsKey(this.currPage))
		{
			// The page is un-hidden first, because ShowPopupMinion may have hidden it.
			this.m_dicPages[this.currPage].Hide(false, false );
			this.m_dicPages[this.currPage].Open(waitAnim);
		}
		
		// The unit change bar is shown only while editing a deck.
		if(this.currPage == DeckPage.EDIT)
		{
			this.m_armyUnitChange.Open(waitAnim);
		}
		else
		{
			this.m_armyUnitChange.Close(waitAnim);
		}
		
		// Picks the side list: the compose list for COMPOSE, the register list for COMPOSE_RANDOM,
		// and the minion list with focus cleared (-1) for the rest. NONE matches no case and
		// leaves the lists as they are.
		switch(this.currPage)
		{
		case DeckPage.HOME:
		case DeckPage.EDIT:
		case DeckPage.UNIT_LAB_ATTR:
		case DeckPage.ATTACK_SEQUENCE:
			this.m_composeList.Close(waitAnim);
			this.m_lstRegist.Close(waitAnim);
			this.m_armyMinion.Open(waitAnim);
			this.m_armyMinion.SetFocusListMinion(-1);
			break;
			
		case DeckPage.COMPOSE:
			this.m_armyMinion.Close(waitAnim);
			this.m_lstRegist.Close(waitAnim);
			this.m_composeList.Open(waitAnim);
			break;
			
		case DeckPage.COMPOSE_RANDOM:
			this.m_armyMinion.Close(waitAnim);
			this.m_composeList.Close(waitAnim);
			this.m_lstRegist.Open(waitAnim);
			this.m_lstRegist.SetFocusListMinion(-1);
			break;

		}
		
		// Runs after every real page change, including a change to NONE.
		UITutorialManager.EndLoadPage();
	}

	public void BackPage()
	{
		// Going back swaps the two pages: HOME to EDIT sets prev to HOME, then BackPage returns to
		// HOME and sets prev to EDIT. If prevPage is NONE, as after Activate, every page closes.
		this.ChangePage(this.prevPage);
	}
	#endregion

	#region Method
	/// <summary>
	/// Redraws every mapped page and all four side panels, whichever is visible.
	/// </summary>
	public void Refresh()
	{
		foreach(KeyValuePair<DeckPage, UIArmy.UIArmy_MainBase> page in this.m_dicPages)
		{
			page.Value.Refresh();
		}
		this.m_armyUnitChange.Refresh();
		this.m_armyMinion.Refresh();
		this.m_composeList.Refresh();
		this.m_lstRegist.Refresh();
	}
	#endregion

	#region Highlight
	private bool IsGet(int unitIndex)
	{
		// A minion counts as owned when its index is a key in users_minions.
		return UserDataManager.Instance.users_minions.ContainsKey(unitIndex);
	}
	

	public void SetUnitChangeMode(UIArmy.UIArmy_UnitChange.ChangeMode changeMode)
	{
		// Ignored while the screen is inactive.
		if(this.IsActivate)
		{
			this.m_armyUnitChange.SetMode(changeMode);
		}
	}
	
	public void SetFocusListMinion(int unitIndex)
	{
		this.m_armyMinion.SetFocusListMinion(unitIndex);
	}
	
	public void ShowPopupMinion(int unitIndex, System.Action refresh = null, System.Action<int> unitDeckSettingWant = null, System.Action<int> unitLift = null)
	{
		// The current page is hidden while the detail popup is up; ClosePopupMinion reverses this.
		foreach(KeyValuePair<DeckPage, UIArmy.UIArmy_MainBase> page in this.m_dicPages)
		{
			if(page.Key == this.currPage)
			{
				page.Value.Hide(true);
			}
		}
		
		this.m_popupMinion.Open();
		this.m_popupMinion.SetData(unitIndex, refresh, unitDeckSettingWant, unitLift);
	}
	
	/// <summary>
	/// Hooked to the popup's onClose: un-hides the current page and refreshes it, since the popup
	/// may have changed its data.
	/// </summary>
	public void ClosePopupMinion()
	{
		foreach(KeyValuePair<DeckPage, UIArmy.UIArmy_MainBase> page in this.m_dicPages)
		{
			if(page.Key == this.currPage)
			{
				page.Value.Hide(false);
				page.Value.Refresh();
			}
		}
	}
	
	private void OnSelectListMinion(int unitIndex)
	{
		// On the lab and attack sequence pages a list pick selects the unit in that page.
		// Elsewhere it opens the detail popup, after opening the stamina popup first if the minion
		// is owned and needs a refill.
		switch(this.currPage)
		{
		case DeckPage.UNIT_LAB_ATTR:
			((UIArmy.UIArmy_UnitLabAttr)this.m_dicPages[DeckPage.UNIT_LAB_ATTR]).SelectUnit(unitIndex);
			break;
		case DeckPage.ATTACK_SEQUENCE:
			((UIArmy.UIArmy_AttackSequence)this.m_dicPages[DeckPage.ATTACK_SEQUENCE]).SelectUnit(unitIndex);
			break;
		default:
			if(UserDataManager.Instance.users_minions.ContainsKey(unitIndex))
			{
				UserDataManager.Users_Minion users_minion = UserDataManager.Instance.users_minions[unitIndex];
					
				if( null != users_minion )
				{
					if( users_minion.IsStemina_Refill )
					{
						this.m_popupMinionStemina.Open( users_minion.Unit_IDX );
					}
				}
			}
			this.ShowPopupMinion(unitIndex, this.Refresh, this.OnUnitDeckSettingWant, this.OnUnitLift);
			break;
		}
	}
	#endregion
	
	#region Action : Deck
	/// <summary>
	/// slot &lt; 0 means remove. With unit 12 in slot 2: slot -1 gives OUT of slot 2; slot 2 by
	/// click gives OUT; slot 2 by drag gives NONE; slot 4 gives CHANGE, a swap of 2 and 4. A unit
	/// not in the deck gives IN.
	/// </summary>
	public void OnChangeSlot(int slot, int unitIndex, bool isDrag)
	{
		if( !this.IsGet(unitIndex) )
		{
			// Unowned units return here, before the change mode is reset below.
			return;
		}
		
		Command command = Command.IN;
		TableUnit.Data data = this.tableUnit.GetData( unitIndex );
		if( data != null )
		{
			int index = this.m_armyDeck.GetEquitSlot(unitIndex);
			if(index != -1)
			{
				if( slot < 0 )
				{
					command = Command.OUT;
					// 오클릭에 의한 슬롯아웃
					slot = index;
				}
				else if(index == slot)
				{
					if(isDrag == true)
					{
						// IN되어있는 자신 CardObject를 드래그
						command = Command.NONE;
					}
					else
					{
						command = Command.OUT;
					}
				}
				else
				{
					// IN되어있지만 다른슬롯 IN 시도
					command = Command.CHANGE;
				}
			}
			
			if(command == Command.CHANGE)
			{
				this.RequestMinionDeckSlotChange(index, slot);
			}
			else if(command == Command.IN)
			{
				this.RequestMinionDeckSlotIn(data.idx, slot);
			}
			else if(command == Command.OUT)
			{
				this.RequestMinionDeckSlotOut(slot);
			}
        }
		else
		{
            // Without table data the target slot is only cleared, and only if it holds a unit.
            if (0 <= slot && this.m_armyDeck.IsEquitSelectDeck(slot))
            {
                this.RequestMinionDeckSlotOut(slot);
            }
        }

		// The unit change bar leaves its change mode after every handled action.
		this.m_armyUnitChange.SetMode(UIArmy.UIArmy_UnitChange.ChangeMode.NONE);
	}

	public void OnClick_DeckSlot(int slot)
	{
		// Only a slot that holds a unit opens its detail and focuses it in the list.
		if(this.m_armyDeck.IsEquitSelectDeck(slot))
		{
			int unitIndex = this.m_armyDeck.GetEquitUnitIndex(slot);
			this.OnSelectListMinion(unitIndex);
			this.m_armyMinion.SetFocusListMinion(unitIndex);
		}
	}
	
	private void OnUnitDeckSettingWant(int unitIndex)
	{
		// Closes the detail popup, then lets the unit change bar place the unit.
		this.m_popupMinion.OnClickBack();
		
		this.m_armyUnitChange.SlotSelect(unitIndex);
	}
	
	private void OnUnitLift(int unitIndex)
	{
		int deckIndex = this.m_armyDeck.SelectDeckIndex();
		int slot = UserDataManager.Instance.GetEquitSlotNum(deckIndex, unitIndex);
		
		// A negative slot means the unit is not in the selected deck. Otherwise OnChangeSlot with
		// isDrag false hits index == slot and takes the OUT path.
		if(slot >= 0)
		{
			this.OnChangeSlot(slot, unitIndex, false);
		}
	}
	#endregion

	// Compose
	private void OnCompose(int composeIdx)
	{
		this.RequestMinionCompose(composeIdx);
	}

	// Compose
	private void OnSelectListCompose(TableUnitCompose.Data data)
	{
		// Any open detail popup is closed so the compose detail is not covered.
		if(this.m_popupMinion.IsActive)
		{
			this.m_popupMinion.OnClickBack();
		}
		this.m_composeDetail.SetData(data);
	}
	
	// Regist
	private void OnRegist(int unitIdx)
	{
		this.m_popupMinion.OnClickBack();
		
		// Registering only does something on the COMPOSE_RANDOM page.
		switch(this.currPage)
		{
		case DeckPage.COMPOSE_RANDOM:
			this.m_composeRandom.AddRegist(unitIdx);
			break;
		}
	}

	private int OnRegist_Count(int unitIdx)
	{
		// Outside COMPOSE_RANDOM the register count is always 0.
		switch(this.currPage)
		{
		case DeckPage.COMPOSE_RANDOM:
			return m_composeRandom.GetRegistCount( unitIdx );
		}

		return 0;
	}

	private void OnRegist_SelectList(int unitIndex)
	{
		switch(this.currPage)
		{
		case DeckPage.UNIT_LAB_ATTR:
			((UIArmy.UIArmy_UnitLabAttr)this.m_dicPages[DeckPage.UNIT_LAB_ATTR]).SelectUnit(unitIndex);
			break;
		case DeckPage.ATTACK_SEQUENCE:
			((UIArmy.UIArmy_AttackSequence)this.m_dicPages[DeckPage.ATTACK_SEQUENCE]).SelectUnit(unitIndex);
			break;
		default:
			this.ShowPopupMinion(unitIndex, this.Refresh, this.OnUnitDeckSettingWant, this.OnUnitLift);
			break;
		}
	}

    #region RequestAndResponse

    #region 편성 넣기
    private void RequestMinionDeckSlotIn(int unitIdx, int slotNum)
	{
		// Each deck request sends the user index and token with the selected deck number and shows
		// the loading indicator; its response hides it.
		Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        form.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        form.Add("unit_idx", unitIdx);
		form.Add("deck_num", this.m_armyDeck.SelectDeckIndex());
		form.Add("slot_num", slotNum);
		UIManager.Instance.ShowIndicator(true);
        RequestHandler.Instance.Request("/minion/deck/slot.in", form, OnResponseMinionDeckSlotIn);
	}

    private void OnResponseMinionDeckSlotIn(LitJson.JsonData jsonData, int errorCode)
    {
        // The UI refreshes and the indicator hides even when the request fails, so the screen
        // falls back to the last stored data.
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        this.Refresh();
        UIManager.Instance.ShowIndicator(false);

        // Called after every slot in, out and swap response, success or not.
        UITutorialManager.ChangeMinionSlot();
    }
    #endregion

    #region 편성 뺴기
    private void RequestMinionDeckSlotOut(int slotNum)
	{
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        form.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        form.Add("deck_num", this.m_armyDeck.SelectDeckIndex());
		form.Add("slot_num", slotNum);
		UIManager.Instance.ShowIndicator(true);
        RequestHandler.Instance.Request("/minion/deck/slot.out", form, OnResponseMinionDeckSlotOut);
	}

    private void OnResponseMinionDeckSlotOut(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        this.Refresh();
        // An open detail popup is refreshed too, so it reflects the removal.
        if (this.m_popupMinion.IsActive)
        {
            this.m_popupMinion.Refresh();
        }
        UIManager.Instance.ShowIndicator(false);

        UITutorialManager.ChangeMinionSlot();
    }

    #endregion

    #region 슬롯 스왑
    private void RequestMinionDeckSlotChange(int slotNum, int targetSlotNum)
	{
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        form.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        form.Add("deck_num", this.m_armyDeck.SelectDeckIndex());
		form.Add("slot_num", slotNum);
		form.Add("target_slot_num", targetSlotNum);
		UIManager.Instance.ShowIndicator(true);
        RequestHandler.Instance.Request("/minion/deck/slot.swap", form, OnResponseMinionDeckSlotChange);
	}

    private void OnResponseMinionDeckSlotChange(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        this.Refresh();
        UIManager.Instance.ShowIndicator(false);

        UITutorialManager.ChangeMinionSlot();
    }
    #endregion

    #region 조합(Compose)
    private void RequestMinionCompose(int composeIdx)
	{
        // Unlike the slot requests, compose does not show the loading indicator.
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
        form.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
        form.Add("compose_idx", composeIdx);
        RequestHandler.Instance.Request("/minion/compose", form, OnResponseMinionCompose);
	}

    private void OnResponseMinionCompose(LitJson.JsonData jsonData, int errorCode)
    {
        // On success the compose animation plays before Refresh; on failure Refresh runs at once.
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            StartCoroutine(ShowComposeAnim());
        }
        else
        {
            this.Refresh();
        }
    }

    private IEnumerator ShowComposeAnim()
    {
        yield return StartCoroutine(this.m_composeDetail.ShowComposeAnim());
        this.Refresh();
    }
    #endregion

        /// <summary>
        /// Polls every half second while the deck view is reloading, then reports Reloading, which
        /// is false by then. The callback may be null.
        /// </summary>
        private IEnumerator Check_UnitPooling( System.Action<bool> isReload )
        {
            while( true == m_armyDeck.Reloading )
                  yield return YieldInsturctionCache.WaitForSeconds(0.5f);

            isReload?.Invoke(m_armyDeck.Reloading);
        }

        #endregion

        /// <summary>
        /// Used when the list sort changes: closes the detail popup, clears the list selection (-1)
        /// and redraws everything.
        /// </summary>
        private void ViewChangeDeck()
		{
			this.m_popupMinion.Close();
			if(this.m_armyMinion != null )
			{
				this.m_armyMinion.ChangeSelectIndex(-1);
			}

            Refresh();
		}

    
}
