/*
 * Shows the builder slots and how many buildings are under construction. Init runs once: it clones
 * the template "Slot" three times into a grid, hides the template and lays out the grid.
 * UpdateData, called on each Activate, sets each slot's state, writes the title and gives each
 * building under construction to a slot. Closing resets every slot.
 */
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

public class UIBuilderManager : JalroRio.UIBase
{
    private List<UIBuilderSlot> slots;

    private UILabel m_lblTitle;

    protected override void Init()
    {
        if (IsInit == false)
        {
            base.Init();

            Transform _trParent = transform;
            m_lblTitle = UITool.FindComponent<UILabel>(_trParent, "Anim/Base/lblTitle");
            UIGrid _grid = UITool.FindComponent<UIGrid>(_trParent, "Anim/Content/BuilderPanel/Grid");
            GameObject _slot = _grid.transform.FindChild("Slot").gameObject;

            slots = new List<UIBuilderSlot>();
            // Exactly three slots are created, matching the indexes 0 to 2 used in UpdateData.
            for (int i = 0; i < 3; i++)
            {
                GameObject _object = NGUITools.AddChild(_grid.gameObject, _slot);
                UIBuilderSlot _script = _object.GetComponent<UIBuilderSlot>();
                slots.Add(_script);
            }
            _slot.SetActive(false);

            _grid.Reposition();
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        UpdateData();
        PlayAnim(true, false);
    }

    public void UpdateData()
    {
        Init();

        // The third argument is true for slot 0 always, for slot 1 only when Builder is above 1,
        // and for slot 2 only while server time is before BuilderEndTime.
        slots[0].SetData(0, false, true, 0);
        slots[1].SetData(1, false, (GlobalBase<UserDataManager>.Instance.users.Builder > 1), 0);
        slots[2].SetData(2, true, (GlobalBase<TimeManager>.Instance.ServerTime < GlobalBase<UserDataManager>.Instance.users.BuilderEndTime), 0);

        List<UserDataManager.Users_Bldg> constructBldg = GlobalBase<UserDataManager>.Instance.GetConstructBldgs();
        // String 40002002 is formatted with the number of buildings under construction and
        // BuilderCount.
        m_lblTitle.text = string.Format(GlobalFunction.GetString(40002002), constructBldg.Count, GlobalBase<UserDataManager>.Instance.users.BuilderCount); //now/Total

        // Each building goes to the first slot whose SetBldg returns true; if no slot accepts it,
        // it is not shown.
        for (int i = 0; i < constructBldg.Count; i++)
        {
            for (int j = 0; j < slots.Count; j++)
            {
                bool isDone = slots[j].SetBldg(constructBldg[i].Users_Bldg_IDX);
                if (isDone == true)
                    break;
            }
        }
    }

    protected override void CloseAction()
    {
        for (int i = 0; i < slots.Count; i++)
            slots[i].SetDefault();

        base.CloseAction();
    }

    public override void OnClickBack()
    {
        // The flag blocks repeated back presses from closing the screen twice.
        if (isDisableBackButton)
            return;

        isDisableBackButton = true;
        this.Close<UIBuilderManager>(null);
    }
}
