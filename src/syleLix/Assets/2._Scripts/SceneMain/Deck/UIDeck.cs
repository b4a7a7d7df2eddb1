/*
 * Shows the selected avatar, the minion slots of the current deck and a summon gauge created
 * beneath it. LoadPrefab instantiates the "Deck" UI resource and leaves it closed. Init runs once:
 * it finds the slot components, wires the buttons and builds the gauge one panel depth above this
 * panel. Open redraws the slots from UserDataManager and opens the gauge, and Close closes the
 * gauge too. The avatar and deck popups get SetAvatarSlot or SetMinionSlot as callbacks, so edits
 * made there redraw this view.
 */
using UnityEngine;
using JalroRio;

public class UIDeck : JalroRio.UIObjectBase
{
	private UICard.UIAvatarInfo		m_avatarSlot;
	private UIMinionSlot[]			m_minionSlots;
	
	private UISummonGauge			m_summonGauge;

    public System.Action onAvatarChange;


	#region Common
	public static UIDeck LoadPrefab(Transform parent)
	{
		GameObject obj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Deck");
		// Local position, rotation and scale are reset after parenting, so the prefab sits exactly
		// at the parent's origin whatever its saved transform was.
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		UIDeck comp = obj.GetComponent<UIDeck>();
		// The instance starts closed with no animation; callers must call Open to show it.
		comp.Close(false);
		
		return comp;
	}
	
	protected override void Init()
	{
		// The IsInit guard makes repeated calls harmless, so buttons are not wired twice and a
		// second gauge is not created.
		if(this.IsInit.Equals(false) == true)
		{
			base.Init();
			
			var tran = base.transform;

			this.m_avatarSlot = JalroRio.UITool.FindComponent<UICard.UIAvatarInfo>(tran, "Anim/Avatar");
			this.m_minionSlots = JalroRio.UITool.GetComponentsInChildren<UIMinionSlot>(tran.FindChild("Anim/Minion"), false);
			
			UIButton btn;
			// Unlike the two buttons below, the avatar slot is expected to carry a UIButton; this
			// line does not check for null.
			btn = this.m_avatarSlot.GetComponent<UIButton>();
			EventDelegate.Set(btn.onClick, new EventDelegate(OnClick_Avatar));
            // Both the optional change button and the minion area open the deck selection popup,
            // so each is null-checked and wired only if it exists.
            btn = UITool.FindComponent<UIButton>(tran, "Anim/btnChange");
            if (btn != null)
            {
                EventDelegate.Set(btn.onClick, new EventDelegate(OnClick_Change));
            }
            btn = UITool.FindComponent<UIButton>(tran, "Anim/Minion");
            if( btn != null )
            {
                EventDelegate.Set(btn.onClick, new EventDelegate(OnClick_Change));
            }

			for(int i = 0; i < this.m_minionSlots.Length; i++)
            {
                this.m_minionSlots[i].Init();
			}

			this.m_summonGauge = UISummonGauge.LoadPrefab(this.transform);
			
			UIPanel panel = this.gameObject.GetComponent<UIPanel>();
			// One depth above the deck's panel, so the gauge draws over it.
			this.m_summonGauge.SetDepth( panel.depth + 1 );
		}
	}

	public override void Release()
	{
		// Child teardown only runs if Init ran, but the base release and the GameObject destroy
		// always happen.
		if( IsInit )
		{
			this.m_avatarSlot.OnRelease();
			this.m_avatarSlot = null;

			for(int i = 0; i < this.m_minionSlots.Length; i++)
            {
                this.m_minionSlots[i].OnRelease();
			}
			this.m_minionSlots = null;

			this.m_summonGauge.Release();
			this.m_summonGauge = null;
		}

		base.Release();
		Destroy(this.gameObject);
	}
	#endregion

	#region Open & Close
	public override void Open(bool waitAnim = true)
	{
        base.Open(waitAnim);

        // Refresh runs before the open animation, so the slots already show the current deck while
        // animating in.
        Refresh();

        this.PlayAnim(true, true);

		this.m_summonGauge.Initalize(BattleType.NONE);
        this.m_summonGauge.Open(waitAnim);
    }

	public override void Close(bool waitAnim = true)
	{
        base.Close(waitAnim);

        // GameMain's roaming unit is updated every time the deck closes, before the gauge is
        // closed.
        GameMain.Instance.UpdateRoamingUnit();


        this.m_summonGauge.Close(waitAnim);

	}

    #endregion

    #region Animation

    public override void PlayAnim(bool isActive, bool force = false)
    {
        base.PlayAnim(isActive, force);

        this.m_summonGauge.PlayAnim(isActive, force);
    }
    #endregion

    /// <summary>
    /// Checks both the avatar and the deck popups, without a null check. IsOpenPopup below checks
    /// only the deck popup and tolerates null.
    /// </summary>
    public bool IsOnPopup()
    {
        var popAvatar = UIManager.Instance.Get<UIArmy_Avatar>();
        if(popAvatar.IsActivate)
            return true;

        var popDeck = UIManager.Instance.Get<UIArmy_PopupSelectDeck>();
        if(popDeck.IsActivate)
            return true;

        return false;
    }

    public override void Refresh()
    {
        base.Refresh();

        this.SetAvatarSlot();
        this.SetMinionSlot();
    }

    public bool IsOpenPopup()
    {
        var popup = UIManager.Instance.Get<UIArmy_PopupSelectDeck>();
        if(popup != null && popup.IsActivate)
        {
            return true;
        }

        return false;
    }

    #region Avatar Slot

    /// <summary>
    /// Any open avatar detail popup is closed first, so it never shows a different avatar than the
    /// slot after a change.
    /// </summary>
    private void SetAvatarSlot()
    {
        //아바타 바뀌면 상세 UI 닫기
        if (UIManager.Instance.Get<UIArmy_Avatar>().IsActivate)
        {
            UIManager.Instance.Get<UIArmy_Avatar>().OnClickBack();
        }

        UserDataManager.Users_Avatar userAvatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
        this.m_avatarSlot.SetData( userAvatar.Unit_IDX , userAvatar.Costume_Idx ,true ,1);
    }

    #endregion

    #region Minion Slot

    private void SetMinionSlot()
    {

        // One entry per deck slot, indexed by the dictionary key; slots with no entry stay 0.
        // Example: entries {0: 101, 3: 205} give [101, 0, 0, 205, 0]. Keys must be 0 to 4.
        int[] decks = new int[5];


        int slot = GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;

        if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(slot))
        {
            foreach (var item in GlobalBase<UserDataManager>.Instance.users_minion_decks[slot])
            {
                decks[item.Key] = item.Value.Unit_IDX;

            }
        }

        bool viewStemina = GlobalFunction.IsViewStemina();
        // The loop reads indices 0 to 4, so m_minionSlots needs at least five entries; null
        // entries are skipped.
        if (m_minionSlots != null)
        {
            for (int i = 0; i < 5; i++)
            {
                if (m_minionSlots[i] != null)
                {
                    m_minionSlots[i].m_viewStemina = viewStemina;
                    // Slot state is reset before SetData so nothing from the previous deck
                    // remains.
                    m_minionSlots[i].ResetSetting();
                    m_minionSlots[i].SetData(decks[i], true);
                }
            }
        }
    }

    #endregion

    #region JalroRio.UIObjectBase Method
    
	public void OnClick_Avatar()
	{
        // Clicks are ignored during the tutorial.
        if (GlobalFunction.IsTutorial)
            return;

        // The callbacks are re-assigned on each click, so the avatar popup always reports back to
        // this instance. A change fires onAvatarChange and then redraws, while an HP recovery only
        // redraws.
        UIManager.Instance.Get<UIArmy_Avatar>().onAvatarChange = ChangeAvatar;
        UIManager.Instance.Get<UIArmy_Avatar>().onAvatarHPRecovery = SetAvatarSlot;
        UIManager.Instance.Activate<UIArmy_Avatar>();
    }
    
    public void OnClick_Change()
    {
        if (GlobalFunction.IsTutorial)
            return;

        // SetMinionSlot is handed to the popup so the slots can be redrawn after the deck is
        // changed there.
        System.Action refreshUnit = SetMinionSlot;
        UIManager.Instance.Activate<UIArmy_PopupSelectDeck>(refreshUnit);
    }

    #endregion

    #region Popup Back

    /// <summary>
    /// Only one popup is closed per back press: the avatar popup takes priority over the deck
    /// selection popup.
    /// </summary>
    public override void OnClickBack()
    {
        base.OnClickBack();

        if (UIManager.Instance.Get<UIArmy_Avatar>().IsActivate)
        {
            UIManager.Instance.Get<UIArmy_Avatar>().OnClickBack();
        }
        else if (UIManager.Instance.Get<UIArmy_PopupSelectDeck>().IsActivate)
        {
            UIManager.Instance.Get<UIArmy_PopupSelectDeck>().OnClickBack();
        }
    }
    #endregion
    
    #region Avatar Change Action

    /// <summary>
    /// The external listener runs before the slot is redrawn.
    /// </summary>
    private void ChangeAvatar()
    {
        if (this.onAvatarChange != null)
        {
            this.onAvatarChange();
        }

        this.SetAvatarSlot();
    }
    #endregion
}
