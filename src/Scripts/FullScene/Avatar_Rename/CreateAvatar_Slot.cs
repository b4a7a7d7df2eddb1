/*
 * Draws one avatar list entry: the face sprite from its costume row, a grayed face and lock icon
 * when locked, and the unit name.
 */
using UnityEngine;
using JalroRio;

public class CreateAvatar_Slot : UIListSlotBase<CreateAvatarTable>
{
    UISprite m_imgAvatar, m_imgLock;
    UILabel m_lblName;


    public override void Init()
    {
        if(IsInit == false)
        {
            base.Init();

            Transform tf = transform;

            m_imgAvatar = UITool.FindComponent<UISprite>(tf, "imgAvatar");
            m_imgLock = UITool.FindComponent<UISprite>(tf, "imgLock");
            m_lblName = UITool.FindComponent<UILabel>(tf, "lblName");
        }
    }


    /// <summary>
    /// Calls Init first, so it also works when the list updates the slot before initialising it.
    /// </summary>
    protected override void UpdateUI()
    {
        Init();

        m_imgAvatar.spriteName = Data.UnitCostumeData.sprite_name_face;
        m_imgAvatar.GrayScale(Data.IsLock);

        m_imgLock.gameObject.SetActive(Data.IsLock);
        
        m_lblName.text = Data.UnitData.name;
    }
}
