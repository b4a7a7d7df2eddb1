/*
 * Shows one entry of the avatar management list. The slot's Data is an index into the manager's
 * AvatarList, and that shop entry leads through the shop table to a unit index, which then
 * supplies the name, the face sprite and the ownership check. Owned avatars show their level with
 * a colored face, and unowned ones show a grayscale face with the shop price. A click on a slot
 * that is not already selected hands the index to the avatar-select mode. When costume mode is on
 * top of the manager's stack, the click also rebuilds the costume list for this unit.
 */
using UnityEngine;

public class AvatarSlot : UIListSlotBase<int>
{
    public UIButton Button;
    public UISprite imgAvatar;
    public UILabel lblName;
    public GameObject HaveGroup;
    public UILabel lblLevel;
    public GameObject BuyGroup;
    public UILabel lblPrice;
    public GameObject usingObj;

    public UserDataManager.Shop Shop;
    public int unitIdx = -1;


    protected override void UpdateUI()
    {
        Init();
        if (AvatarManagement_Manager.instance != null)
        {
            // Data is a position in AvatarList, not a unit index; the shop entry's IDX is mapped
            // through TableShop to the unit index that every later lookup uses.
            Shop = AvatarManagement_Manager.instance.AvatarList[Data];
            unitIdx = JalroRio.SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(Shop.IDX).table_idx;
            TableUnit.Data unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIdx);
            string avatarfaceSprite = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData(unitIdx).sprite_name_face;
            imgAvatar.spriteName = avatarfaceSprite;
            lblName.text = unitData.name;


            // Ownership is keyed by unit index, so the level shown is the user's own level for
            // that unit.
            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(unitIdx))
            {
                lblLevel.text = JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[unitIdx].Unit_Level.ToString();
                imgAvatar.GrayScale(false);
                HaveGroup.SetActive(true);
                BuyGroup.SetActive(false);
            }
            else
            {
                lblPrice.text = JalroRio.UITool.GetHPString(Shop.Price, false);
                imgAvatar.GrayScale(true);
                HaveGroup.SetActive(false);
                BuyGroup.SetActive(true);
            }

            UpdateUsingSprite();
        }
    }


    public void UpdateUsingSprite()
    {
        // The "using" marker compares the user's selected avatar with this slot's unit index,
        // which stays -1 until UpdateUI has run with a manager present.
        if (JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX() == unitIdx)
        {
            usingObj.SetActive(true);
        }
        else
        {
            usingObj.SetActive(false);
        }
    }
    protected override void OnClickSlot()
    {
        // Re-clicking the selected slot returns early, so SetAvatar is not run again for the same
        // avatar.
        if (IsSelect)
            return;

        base.OnClickSlot();

        var event_arg = AvatarManagement_Manager.instance.Stack.Peek();

        var selectMode = AvatarManagement_Manager.instance.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect;


        // Any other mode on top of the stack gets only the base click handling.
        switch (event_arg)
        {
            case AvatarManagement_Manager.Event_Arg.AvatarSelectMode:
                selectMode.SetAvatar(Data, -1);

                break;
            case AvatarManagement_Manager.Event_Arg.CostumeMode:
                selectMode.SetAvatar(Data, -1);
                AvatarManagement_Manager.instance.UpdateCostumeList(unitIdx);
                break;
        }
    }
}
