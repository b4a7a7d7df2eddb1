/*
 * Wraps one squad-move toggle whose "Group" child shows an energy cost. Callers keep it in step
 * with energy through Set_Cost, IsEnabled and SetToggleEnable, which switch the toggle's enabled
 * flag and clear its checked state when the cost can no longer be paid. A click passes (slot
 * number, key) to the callback.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class ToggleMoveSquad
{
    private GameObject objTarget;
    private UIToggle toggle;
    private Action<int, int> callBack;
    public int idx;
    private UILabel costLabel;
    public int arraynum;
    public ObscuredInt cost = 0;

    public ToggleMoveSquad(Transform t, int num, int key, Action<int, int> callback)
    {
        objTarget = t.FindChild("Group").gameObject;
        toggle = t.GetComponent<UIToggle>();
        toggle.onChange.Clear();
        toggle.onChange.Add(new EventDelegate(onClicked));
        costLabel = t.FindChild("Group/Label").GetComponent<UILabel>();
        costLabel.text = cost.ToString();
        arraynum = num;
        idx = key;
        callBack = callback;
        toggle.Set(false, false);
        costLabel.transform.localScale = Vector3.one;
        // The cost group starts hidden until SetMoveEnable shows it.
        objTarget.SetActive(false);
    }

    public UIToggle GetToggle { get { return toggle; } }

    public void Set_Cost(int cost)
    {
        // Cancels any running tween so repeated cost changes restart from the 1.4 scale rather
        // than stacking tweens.
        LeanTween.cancel(costLabel.gameObject);

        this.cost = cost;
        costLabel.text = this.cost.ToString();
        costLabel.transform.localScale = VVector3.GetVec3(1.4f,1.4f,1.4f);
        LeanTween.scale(costLabel.gameObject, Vector3.one, 0.33f).setEase(LeanTweenType.easeInOutBounce);
    }

    public void SetColiderEnable(bool enable)
    {
        if (toggle.GetComponent<Collider>() != null)
            toggle.GetComponent<Collider>().enabled = enable;
    }

    /// <summary>
    /// Any visibility change unchecks a checked toggle, and disabling always leaves it unchecked.
    /// </summary>
    public void SetMoveEnable(bool setEnable)
    {
        if (objTarget.activeSelf != setEnable)
        {
            objTarget.SetActive(setEnable);
            if (GetToggle.value) GetToggle.Set(false, true);
        }

        if (setEnable.Equals(false)) 
            if (GetToggle.value) GetToggle.Set(false, true);
    }

    /// <summary>
    /// For example, with cost 5 and energy 3 a checked toggle is unchecked and disabled and false
    /// is returned. With enough energy but 0 minions it is disabled without being unchecked.
    /// </summary>
    public bool IsEnabled(int currentEnergy, int minionCount)
    {
        if (toggle.value && cost > currentEnergy)
        {
            toggle.Set(false, false);
            toggle.enabled = false;

            return false;
        }
        else if (cost > currentEnergy || minionCount == 0)
            toggle.enabled = false;
        else
            toggle.enabled = true;
        return toggle.enabled;
    }

    public void SetToggleEnable(int currentEnergy)
    {
        bool checkEnergy = (int)cost <= currentEnergy;
        toggle.enabled = checkEnergy;

        // The cost label turns red when unaffordable, otherwise light blue.
        costLabel.color = !checkEnergy ? CColor.GetColor("FF0000") : CColor.GetColor("63D6EE");
    }

    public void OnRelease()
    {
        // The callback is cleared before unchecking, so if unchecking raises onChange, onClicked
        // finds no callback.
        if (callBack != null)
            callBack = null;
        if (GetToggle.value)
            GetToggle.Set(false, true);
        objTarget.SetActive(false);
    }

    void onClicked()
    {
        if (callBack != null)
            callBack(arraynum, idx);
    }
}
