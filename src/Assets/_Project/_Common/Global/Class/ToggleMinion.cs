/*
 * Wraps one minion selection toggle in the battle deck bar. It binds a UI toggle to a card slot
 * and a spawn-count label, and reports a (slot number, unit index) pair through a callback when
 * the toggle changes. Slot 5 holds the player's selected avatar. Other slots read the unit from
 * the currently selected minion deck, and a turn-on attempt is blocked when stamina display is on
 * and the minion has no stamina left. OnRelease drops the held references, so no other member
 * should be used after it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class ToggleMinion
{
    UIToggle toggle;
    UIMinionSlot minionSlot;
    UILabel spawnLabel;
    Animation clickAnim;

    public Transform trs;
    public int arraynum;
    /// <summary>
    /// Anti-cheat obscured integer, so the local summon count is not held as a plain int in memory.
    /// </summary>
    public ObscuredInt summonCount = 0;
    private Action<int, int> callBack;

    public int unitIdx;
    public int unitlevel;
    
    TableUnit.Data dataUnit;

    /// <summary>
    /// Child objects named "Card" and "SpawnLabel" must exist under t.
    /// </summary>
    public ToggleMinion(Transform t, int n, System.Action<int, int> callback)
    {
        trs = t;
        arraynum = n;
        toggle = t.GetComponent<UIToggle>();
        callBack = callback;
        toggle.onChange.Clear();
        toggle.onChange.Add(new EventDelegate(onValueChange));

        // Level display is switched off on the card before Init.
        minionSlot = toggle.transform.FindChild("Card").GetComponent<UIMinionSlot>();
        minionSlot.m_viewLevel = false;
        minionSlot.Init();
        clickAnim = minionSlot.GetComponent<Animation>();

        // Slot 5 is the avatar slot. It takes the selected avatar instead of a deck entry.
        if (arraynum == 5)
        {
            this.unitIdx = JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
            minionSlot.SetData(this.unitIdx, true, 1);
        }
        else
        {
            // When the selected deck or this slot in it is missing, the card shows its default and
            // unitIdx stays 0, which is then used for the table lookup.
            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(JalroRio.GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
            {
                if (JalroRio.GlobalBase<UserDataManager>.Instance.users_minion_decks[JalroRio.GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num].ContainsKey(arraynum))
                {
                    this.unitIdx = JalroRio.GlobalBase<UserDataManager>.Instance.users_minion_decks[JalroRio.GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num][arraynum].Unit_IDX;
                    minionSlot.m_viewStemina = GlobalFunction.IsViewStemina();
                    minionSlot.ResetSetting();
                    minionSlot.SetData(this.unitIdx, true, 1);
                }
                else 
                {
                    minionSlot.SetDefault();
                }
            }
            else
            {
                minionSlot.SetDefault();
            }
        }
       
        dataUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(this.unitIdx);

        Transform spawnLabelT = toggle.transform.FindChild("SpawnLabel");
        spawnLabel = spawnLabelT.GetComponent<UILabel>();
        spawnLabel.text = "0";
        spawnLabel.transform.localScale = Vector3.one;
        // Copies the level the card resolved in SetData.
        this.unitlevel = minionSlot.UnitLevel;
        toggle.Set(false, false);
    }

    /// <summary>
    /// Builds a toggle for a given unit without consulting the deck. This path sets no click
    /// animation, stamina view or unitlevel, so GetClickAnim returns null for such instances.
    /// </summary>
    public ToggleMinion(Transform t, int n, System.Action<int, int> callback, int unitIdx)
    {
        trs = t;
        arraynum = n;
        this.unitIdx = unitIdx;
        toggle = t.GetComponent<UIToggle>();
        callBack = callback;
        toggle.onChange.Clear();
        toggle.onChange.Add(new EventDelegate(onValueChange));

        minionSlot = toggle.transform.FindChild("Card").GetComponent<UIMinionSlot>();
        minionSlot.m_viewLevel = false;
        minionSlot.Init();
        minionSlot.SetData(unitIdx, true, 1);

        Transform spawnLabelT = toggle.transform.FindChild("SpawnLabel");
        spawnLabel = spawnLabelT.GetComponent<UILabel>();

        spawnLabel.text = "0";

        dataUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(this.unitIdx);

        toggle.Set(false, false);
    }

    public UIToggle GetToggle { get { return toggle; } }

    public Animation GetClickAnim { get { return clickAnim; } }

    public void Open()
    {
        toggle.enabled = true;
    }

    public void Closed()
    {
        toggle.enabled = false;
    }

    public void onValueChange()
    {
        // Input the tutorial does not allow is ignored before any check or callback.
        if (!UITutorialManager.ClickUIButton())
            return;

        // Only a turn-on of a non-avatar slot is gated by stamina. At zero current stamina a
        // message is shown, the toggle is turned back off, and the callback is not called.
        if (toggle.value && arraynum != 5 && GlobalFunction.IsViewStemina())
        {
            {
                UserDataManager.Users_Minion Stemina = JalroRio.GlobalBase<UserDataManager>.Instance.GetMinion(unitIdx);

                if(Stemina.Stemina_Current_Count == 0)
                {
                    UISystemMessage.ShowText(170320);
                    toggle.value = false;
                    return;
                }
            }
        }
      
        if (callBack != null)
            callBack(arraynum, unitIdx);
    }

    public void Reset(bool state)
    {
        toggle.Set(state, true);
    }

    public void SetTweenWidgetValue(bool state)
    {
        if (minionSlot != null)
            minionSlot.SetTweenWidgetValue(state);
    }

    public void RefreshCount()
    {
        // Shows the battle-wide summon count for this unit from UnitManager, not the local
        // summonCount.
        int count = JalroRio.SingletonBase<UnitManager>.Instance.DicBattleDeckSlotSummonCnt[unitIdx];
        spawnLabel.text = count.ToString();
    }

    public void MinusSummonCount()
    {
        // Clamped at zero: a count of 0 gives -1, which becomes 0.
        int value = summonCount - 1;
        summonCount = value >= 0 ? value : 0;
        spawnLabel.text = summonCount.ToString();
    }
    

    public void PlusSummonCount()
    {

    }

    public void SetColiderEnable(bool enable)
    {
        if (toggle.GetComponent<Collider>() != null)
            toggle.GetComponent<Collider>().enabled = enable;
    }

    public void OnRelease()
    {
        toggle = null;
        if (minionSlot != null)
            minionSlot.OnRelease();
        minionSlot = null;
        spawnLabel = null;
        trs = null;
        callBack = null;
    }
}
