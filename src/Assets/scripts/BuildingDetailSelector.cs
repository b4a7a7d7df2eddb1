/*
 * Shows a panel of action buttons for a selected building or map block. The visible buttons depend
 * on the user's building record and the building tables. ShowSelectBtnGroup and
 * ShowSelectBlockBtnGroup both activate the object and cancel any running transition. Each then
 * starts a coroutine that either plays the NguiAnim out-animation or slides the panel with a
 * TweenPosition toward the in or out target. After that wait it sets the buttons, repositions the
 * grid and plays the in-animation. Close reverses the flow, parking the panel at the out target
 * before deactivating it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JalroRio;

public class UILobby_BuildSelect : MonoBehaviour {

    public NguiAnim m_anim;
    public UIGrid m_grid;
	public Transform selectBtnInfo;
	public Transform selectBtnUpgrade;
	public Transform selectBtnCancel;
	public Transform selectBtnRemove;
	public Transform selectBtnComplete;
	public Transform selectBtnSpeed1;
	public Transform selectBtnSpeed2;
	// Block
	public Transform selectBtnBlockRemove;
	// Construct
	public Transform selectBtnMiniGame;
	public Transform selectBtnArmyDeck;
	public Transform selectBtnArmyAvatar;
	public Transform selectBtnArmyMinion;
	public Transform selectBtnPubShop;
	public Transform selectBtnSevenGate;
	public Transform selectBtnBarrack;
	public Transform selectBtnTownhall;

	public Transform m_InTarget;
	public Transform m_OutTarget;

	public AnimationCurve curve;
	public float Delay;
	public float Time;

	private TweenPosition tweenPosition = null;
	private int select_bldg_idx = 0;

	void Start()
    {
    }

	/// <summary>
	/// The panel snaps to the in target only when it is inactive, is being turned on, and the
	/// detail view is open, so it appears in place without sliding; an already active panel keeps
	/// its current position.
	/// </summary>
	void SetActive(bool isActive)
	{
		if (gameObject.activeSelf == false)
		{
			if(isActive && UILobbyDetail_Manager.instance.DetailOn)
			{
				transform.localPosition = m_InTarget.localPosition;
			}
		}
		
		gameObject.SetActive(isActive);
	}

    public void Close()
    {
		// Coroutines cannot be started on an inactive object, so the timed close is used only
		// while active; otherwise the out-animation call and deactivation happen at once.
		if (gameObject.activeInHierarchy) 
		{
			// Cancels a pending ChangeSelect or ChangeBlockSelect so it cannot set buttons and
			// move the panel in after the close has begun.
			StopAllCoroutines();
			StartCoroutine (CloseWait());
		} 
		else 
		{
			m_anim.MoveOut ();
			SetActive(false);
		}
    }


    void Reposition()
    {
        m_grid.enabled = true;
        m_grid.Reposition();        
    }

	/// <summary>
	/// If the in state is set, waits for the out-animation's duration. It then disables the tween
	/// before placing the panel at the out target, so an unfinished slide cannot move it again
	/// afterwards.
	/// </summary>
	IEnumerator CloseWait()
	{
		if (m_anim.isState)
		{
			m_anim.MoveOut();
			yield return YieldInsturctionCache.WaitForSeconds(m_anim.MoveOutTime());
		}

		if (tweenPosition != null)
			tweenPosition.enabled = false;
		
		transform.localPosition = m_OutTarget.localPosition;

		SetActive(false);
	}

	public void ShowSelectBtnGroup(int users_bldg_idx)
	{
		SetActive(true);
        // Kept in a field because SetButtons reads it only after the coroutine's wait; a second
        // call overwrites it and restarts the coroutine, so the latest selection wins.
        select_bldg_idx = users_bldg_idx;

        StopAllCoroutines();
        StartCoroutine(ChangeSelect());
	}

    /// <summary>
    /// If the panel is shown, it slides out and waits MoveOutTime. Otherwise a position tween
    /// starts, and the wait of Delay + Time happens only when the start and end points differ. For
    /// example, a panel already at the in target with the detail view on has from equal to to, a
    /// sqrMagnitude of 0, and gets its buttons at once.
    /// </summary>
    IEnumerator ChangeSelect()
    {
        if (m_anim.isState)
        {
            m_anim.MoveOut();
            yield return YieldInsturctionCache.WaitForSeconds(m_anim.MoveOutTime());
        }
        else
        {
            SetMoveAnim();

            if ((tweenPosition.to - tweenPosition.from).sqrMagnitude != 0)
            {
                yield return YieldInsturctionCache.WaitForSeconds(Delay + Time);
            }

        }

        // The buttons are swapped while the panel is out of view, and only then does MoveIn show
        // them.
        SetButtons();
        m_anim.MoveIn();        
    }

    
	void SetButtons()
	{
        // The level table is fetched by Bldg_IDX and later indexed by the building's current level
        // to read the next level.
        var users_building = GlobalBase<UserDataManager>.Instance.users_bldgs[select_bldg_idx];
		var tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(users_building.Bldg_IDX);
		var tableBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>().GetData(users_building.Bldg_IDX);

		selectBtnInfo.gameObject.SetActive(true);
		selectBtnBlockRemove.gameObject.SetActive(false);
		
		// Decorations never show upgrade or timer buttons; only Info and Remove stay visible.
		if (tableBuilding.category == (int) Global.DEF_BLDG_CATEGORY.DEF_BLDG_CATEGORY_DECO) 
		{
            selectBtnUpgrade.gameObject.SetActive(false);
			selectBtnCancel.gameObject.SetActive(false);
			selectBtnRemove.gameObject.SetActive(true);
			selectBtnComplete.gameObject.SetActive(false);
			selectBtnSpeed1.gameObject.SetActive(false);
			selectBtnSpeed2.gameObject.SetActive(false);
		}
		else
		{
			// Check Construct or Upgrade
			bool isWork = false;
			if (users_building.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT 
				|| users_building.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE) 
			{
				// Check Time
				BuildingTimer buildingTimer = SingletonBase<ObjectManager>.Instance.GetBuildingTimer(users_building.Users_Bldg_IDX);
				if (buildingTimer != null) 
				{
					TableDefineConst tabDC = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
					// The gem cost is the remaining time divided by DEF_TIME_PER_RUBY * 60,
					// rounded up. For example, 240 remaining with a per-ruby value of 2 gives 240
					// / 120 = 2. Once the end time has passed the result is 0 or less, so the
					// building is treated as idle even if its status still says construct or
					// upgrade.
					int timeGem = (int)Math.Ceiling(
						                  (buildingTimer.status_end_time - GlobalBase<TimeManager>.Instance.ServerTime) 
						                  / (tabDC.GetValue ("DEF_TIME_PER_RUBY") * 60));
					if (timeGem > 0) 
					{
						isWork = true;

						UICard.UIItemInfo completeInfo = UITool.FindComponent<UICard.UIItemInfo> (selectBtnComplete, "Price");
						completeInfo.SetData_Price (Global.EDEF_ITEM_TYPE.RUBY, timeGem, true);
					}
				}
			}
			
			bool canUpgrade = true;
			if (!isWork)
            {
				    // Upgrade is greyed out when the current level's bldg_level_next is 0 or less;
				    // while work is running it stays true because the button is hidden anyway.
				    canUpgrade = (tableBuildingLevel [users_building.Bldg_Level].bldg_level_next > 0);
			} 
			else 
			{
				UICard.UIItemInfo speedInfo = UITool.FindComponent<UICard.UIItemInfo> (selectBtnSpeed1, "Price");
				// The speed-up button always shows a fixed price of 100 friend points.
				speedInfo.SetData_Price (Global.EDEF_ITEM_TYPE.FRIEND_POINT, 100, true);
			}
			// Disables the upgrade button's interaction rather than hiding it, so a building at
			// its last level still shows a greyed Upgrade button.
			UITool.SetButtonEnable (selectBtnUpgrade.GetComponent<UIButton> (), canUpgrade, true);
            selectBtnUpgrade.gameObject.SetActive(!isWork);
            selectBtnCancel.gameObject.SetActive (isWork);
			selectBtnComplete.gameObject.SetActive (isWork);
			selectBtnSpeed1.gameObject.SetActive (isWork);
			selectBtnSpeed2.gameObject.SetActive (false);
			
			if (!isWork) 
			{
				// When idle, only building groups 1014 and 1015 keep the Remove button.
				if (tableBuilding.group_idx == 1014 || tableBuilding.group_idx == 1015) // Crop
				{
					selectBtnRemove.gameObject.SetActive (true);
				} 
				else 
				{
					selectBtnRemove.gameObject.SetActive (false);
				}
			} 
			else
			{
				selectBtnRemove.gameObject.SetActive (false);
			}
		}


		// The type-specific buttons are set for every building, decorations included. isMini is
		// always false, and Deck and Minion are always hidden.
		bool isTown = tableBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL;
		bool isMini = false;
		bool isShop = tableBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_PUB;	
		bool isSevenGate = tableBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE;   
		bool isBarrack = tableBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK;  

		selectBtnMiniGame.gameObject.SetActive (isMini);
		selectBtnPubShop.gameObject.SetActive (isShop);
		selectBtnSevenGate.gameObject.SetActive (isSevenGate);
		selectBtnBarrack.gameObject.SetActive (isBarrack);
		selectBtnTownhall.gameObject.SetActive (isTown);

		bool isArmy = tableBuilding.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY;

		selectBtnArmyDeck.gameObject.SetActive (false);
		selectBtnArmyAvatar.gameObject.SetActive (isArmy);
		selectBtnArmyMinion.gameObject.SetActive (false);


        // Re-enables the grid so the hidden buttons collapse and the visible ones are laid out
        // without gaps.
        Reposition();
	}

	public void ShowSelectBlockBtnGroup(int blockIdx)
	{
		SetActive(true);

        StopAllCoroutines();
        StartCoroutine(ChangeBlockSelect(blockIdx));
	}

    IEnumerator ChangeBlockSelect(int blockIdx)
    {
        if (m_anim.isState)
        {
            m_anim.MoveOut();
            yield return YieldInsturctionCache.WaitForSeconds(m_anim.MoveOutTime());
        }
        else
        {
            SetMoveAnim();

            if ((tweenPosition.to - tweenPosition.from).sqrMagnitude != 0)
            {
                yield return YieldInsturctionCache.WaitForSeconds(Delay + Time);
            }

        }

        SetBlockButtons(blockIdx);
        m_anim.MoveIn();
    }
    
	/// <summary>
	/// Hides every building button and shows only the block-remove button; blockIdx is not read
	/// here.
	/// </summary>
	void SetBlockButtons(int blockIdx)
	{
		selectBtnInfo.gameObject.SetActive(false);
		selectBtnUpgrade.gameObject.SetActive(false);
		selectBtnCancel.gameObject.SetActive(false);
		selectBtnRemove.gameObject.SetActive(false);
		selectBtnComplete.gameObject.SetActive(false);
		selectBtnSpeed1.gameObject.SetActive(false);
		selectBtnSpeed2.gameObject.SetActive(false);

		selectBtnMiniGame.gameObject.SetActive(false);
		selectBtnArmyDeck.gameObject.SetActive(false);
		selectBtnArmyAvatar.gameObject.SetActive(false);
		selectBtnArmyMinion.gameObject.SetActive(false);
		selectBtnPubShop.gameObject.SetActive(false);
		selectBtnSevenGate.gameObject.SetActive(false);
		selectBtnBarrack.gameObject.SetActive(false);
		selectBtnTownhall.gameObject.SetActive(false);

		selectBtnBlockRemove.gameObject.SetActive(true);

		Reposition();
	}

	public void SetMoveAnim()
	{
		// The tween targets the in position when the detail view is open and the out position
		// otherwise.
		TweenPosition(UILobbyDetail_Manager.instance.DetailOn);

		tweenPosition.PlayForward();
	}

	void TweenPosition(bool isIn)
	{
		// Begin is given a duration of 1 and a delay of 0, and both are overwritten below with
		// Time and Delay.
		tweenPosition = UITweener.Begin<TweenPosition>(gameObject, 1f, 0f);

		tweenPosition.to = (!isIn) ? m_OutTarget.localPosition : m_InTarget.localPosition;
		// The tween starts from the current position, so a slide restarted midway continues from
		// where the panel is instead of jumping.
		tweenPosition.from = gameObject.transform.localPosition;
		tweenPosition.animationCurve = curve;
		tweenPosition.delay = Delay;

		tweenPosition.duration = Time;

		tweenPosition.PlayForward();
	}
}
