/*
 * Shows one costume of the avatar selected in the manager's model. The slot index picks a row of
 * the manager's CostumeDatas, and the matching shop entry is found in CostumeList by table_idx.
 * The slot toggles on and registers itself as the model's current costume slot when it matches the
 * equipped costume of an owned avatar, or when it is slot 0 of an avatar the user does not own.
 * Costumes the user owns, or that have no shop entry, are drawn in color with no price. All others
 * are grayscale and show their ruby price. Clicking an unselected slot makes it current and
 * previews the costume on the selected avatar.
 */
using UnityEngine;

public class CostumeSlot : MonoBehaviour
{
    public UIButton Button;
    public UISprite IconSprite;
    public Transform RubyTrs;
    public UILabel PriceLabel;
    public UIToggle Toggle;


    public UserDataManager.Shop Shop;

    public int index = -1;
    public int unitIdx = -1;
    public int costumeIdx = -1;

    public void UpdateSlot(int _index)
    {

        if (AvatarManagement_Manager.instance != null)
        {
            index = _index;
            unitIdx = AvatarManagement_Manager.instance.Model.SelectAvatarIndex;
            var ResutlData = AvatarManagement_Manager.instance.CostumeDatas[_index];
            costumeIdx = ResutlData.idx;
            IconSprite.spriteName = ResutlData.sprite_name;

            // Shop is reset before the search, so a reused slot cannot keep an earlier entry; if
            // several entries match, the loop keeps the last one.
            Shop = null;
            for (int i = 0; i < AvatarManagement_Manager.instance.CostumeList.Count; i++)
            {
                if (costumeIdx == AvatarManagement_Manager.instance.CostumeList[i].ShopData.table_idx)
                {
                    Shop = AvatarManagement_Manager.instance.CostumeList[i];
                }
            }
            // For an owned avatar, the slot whose costume index equals the stored Costume_Idx
            // becomes the toggled, current slot, and the costume-mode buttons are reset for it.
            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(unitIdx))
            {
                if (JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars[unitIdx].Costume_Idx == costumeIdx)
                {
                    AvatarManagement_Manager.instance.Model.currentCostumeSlot = this;
                    Toggle.value = true;
                    var selectmode = AvatarManagement_Manager.instance.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode] as Mode_CostumeSelect;
                    selectmode.ResetButton(unitIdx, costumeIdx);
                }
            }
            // cotumdic청소되서 무조건 기본 코스튬이 선택하도록한다
            else if (_index == 0)
            {
                AvatarManagement_Manager.instance.Model.currentCostumeSlot = this;
                Toggle.value = true;
                var selectmode = AvatarManagement_Manager.instance.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode] as Mode_CostumeSelect;
                selectmode.ResetButton(unitIdx, costumeIdx);
            }
            // A costume with no shop entry counts as available, the same as an owned one, so it
            // never shows a price.
            if ((JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_costumes.ContainsKey(unitIdx) && JalroRio.GlobalBase<UserDataManager>.Instance.users_avatar_costumes[unitIdx].ContainsKey(costumeIdx)) || Shop == null)
            {
                IconSprite.GrayScale(false);
                RubyTrs.gameObject.SetActive(false);

            }
            else
            {
                IconSprite.GrayScale(true);
                RubyTrs.gameObject.SetActive(true);
                PriceLabel.text = JalroRio.UITool.GetHPString(Shop.Price, false);
            }
        }
    }
    public void onClicked_Clicked()
    {
        //이미 선택된 코스튬

        if (Toggle.value)
            return;

        // The model's current slot is set before the buttons are reset, so the costume mode sees
        // this slot when it updates.
        AvatarManagement_Manager.instance.Model.currentCostumeSlot = this;
        var selectmode = AvatarManagement_Manager.instance.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode] as Mode_CostumeSelect;
        selectmode.ResetButton(unitIdx, costumeIdx);

        var avatarSelectmode = AvatarManagement_Manager.instance.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect;
        // The costume is previewed on the model's selected avatar data with this costume index,
        // whereas an avatar-slot click passes -1 for the costume.
        avatarSelectmode.SetAvatar(AvatarManagement_Manager.instance.Model.SelectAvatarData, costumeIdx);
    }
}
