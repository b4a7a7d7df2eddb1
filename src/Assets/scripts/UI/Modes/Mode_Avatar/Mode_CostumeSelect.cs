/*
 * Controls the costume screen's bottom buttons. ResetButton shows the in-use marker, Select or Buy
 * depending on whether the avatar is owned, whether the costume is owned and whether it is the
 * avatar's current costume. Buttons are found by path on first access and get a single click
 * handler then, and both handlers hand off to popups on Model. Open and Closed slide the two
 * panels and clear GetManager.IsProcessing after the first panel's timing.
 */
using Global;
using LitJson;
using UnityEngine;
using JalroRio;
using System.Collections.Generic;

public class Mode_CostumeSelect : ModeBase
{
    UIButton selectbutton;
    public UIButton SelectButton
    {
        get
        {

            if (selectbutton == null)
            {
                selectbutton = transform.FindChild("Anchor_Bottom/Anim/btnSelect").GetComponent<UIButton>();

                // Clearing before adding leaves exactly one click handler on the button.
                selectbutton.onClick.Clear();
                selectbutton.onClick.Add(new EventDelegate(onClicked_Selected));
            }
            return selectbutton;
        }
        set
        {
            selectbutton = value;
        }
    }

    UIButton buybutton;
    public UIButton BuyButton
    {
        get
        {
            if (buybutton == null)
            {
                buybutton = transform.FindChild("Anchor_Bottom/Anim/btnBuy").GetComponent<UIButton>();

                buybutton.onClick.Clear();
                buybutton.onClick.Add(new EventDelegate(onClicked_Buy));
            }
            return buybutton;
        }
        set
        {
            buybutton = value;
        }
    }

    Transform usingtrs;
    public Transform UsingTransform
    {
        get
        {
            if (usingtrs == null)
            {
                usingtrs = transform.FindChild("Anchor_Bottom/Anim/btnUse").transform;
            }

            return usingtrs;
        }
        set
        {
            usingtrs = value;
        }
    }

    NguiAnim[] _uianims;
    public NguiAnim[] Uianims
    {
        get
        {
            if (_uianims == null)
            {
                // Element 0, the left panel, sets the wait time in both Open and Closed.
                _uianims = new NguiAnim[] { transform.FindChild("Anchor_Left/Anim").GetComponent<NguiAnim>() , transform.FindChild("Anchor_Bottom/Anim").GetComponent<NguiAnim>() };
            }

            return _uianims;
        }
        set
        {
            _uianims = value;
        }
    }


    /// <summary>
    /// If the costume is owned and equals avatar.Costume_Idx, only the marker shows; if it is owned
    /// but not worn, Select shows; if it is not owned, Buy shows. When the avatar itself is not
    /// owned, all three are hidden. For example, an avatar that owns costumes 5 and 7 and wears 5
    /// shows Select for costume 7.
    /// </summary>
    public void ResetButton(int unitIndex, int costumeIndex)
    {
        TableUnitCostume costumTable = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
        TableUnitCostume.Data costumData = costumTable.GetData(costumeIndex);

        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(costumData.unit_idx))
        {
            UserDataManager.Users_Avatar avatar = GlobalBase<UserDataManager>.Instance.users_avatars[unitIndex];
            // A costume counts as owned only when users_avatar_costumes has an entry for the unit
            // and that entry contains the costume index.
            if (GlobalBase<UserDataManager>.Instance.users_avatar_costumes.ContainsKey(unitIndex) && GlobalBase<UserDataManager>.Instance.users_avatar_costumes[unitIndex].ContainsKey(costumeIndex))
            {
                bool usingtr = avatar.Costume_Idx == costumeIndex;
                UsingTransform.gameObject.SetActive(usingtr);
                SelectButton.gameObject.SetActive(!usingtr);
                BuyButton.gameObject.SetActive(false);
            }
            else
            {
                UsingTransform.gameObject.SetActive(false);
                SelectButton.gameObject.SetActive(false);
                BuyButton.gameObject.SetActive(true);
            }          
        }
        else
        {
            UsingTransform.gameObject.SetActive(false);
            SelectButton.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);         
        }        
    }

    public override System.Collections.IEnumerator Open()
    {
        if (Uianims != null)
            for (int i = 0; i < Uianims.Length; ++i)
                Uianims[i].MoveIn();
        if (Uianims != null)
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveInTime());

        GetManager.IsProcessing = false;
    }

    public override System.Collections.IEnumerator Closed()
    {
        if (Uianims != null)
            for (int i = 0; i < Uianims.Length; ++i)
                Uianims[i].MoveOut();
        if (Uianims != null)
            yield return YieldInsturctionCache.WaitForSeconds(Uianims[0].MoveOutTime());

        GetManager.IsProcessing = false;
    }

    public void onClicked_Selected()
    {
        Model.OpenPopup_CostumeUsed();
    }

    public void onClicked_Buy()
    {
        // Buying uses the shop data of Model.currentCostumeSlot with the COMMON background type,
        // and the popup opens only when CheckBuy passes.
        if (Model.CheckBuy(Model.currentCostumeSlot.Shop, UIBackgroundControl.EBackground_Type.COMMON))
        {
            Model.OpenPopup(Model.currentCostumeSlot.Shop);
        }
    }
}
