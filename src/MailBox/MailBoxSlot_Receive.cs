/*
 * Shows one received gift in the receive list. Unlike the mail row, Data is the GiftData itself,
 * so nothing is looked up in GiftManager.
 */
#region using

using UnityEngine;
using LitJson;
using JalroRio;

#endregion

namespace MailBox
{
    public class UIMailBoxSlot_Receive : UIListSlotBase<GiftManager.GiftData>
    {
        #region MemberValues
        private UISprite itemIconSprite;
        private UILabel descriptionLabel;
        #endregion // MemberValues
        #region Basic
        /// <summary>
        /// 생성 (초기화)
        /// </summary>
        public override void Init()
        {
            // Child lookups run once, guarded by the icon field.
            if (itemIconSprite == null)
            {
                Transform trans = this.transform;
                itemIconSprite = trans.FindChild("ItemIconSprite").GetComponent<UISprite>();
                descriptionLabel = trans.FindChild("DescriptionLabel").GetComponent<UILabel>();
            }
        }
        /// <summary>
        /// UI 갱신
        /// </summary>
        protected override void UpdateUI()
        {
            Init();

            TableDefineConst tDefine = TableManager.Instance.Get<TableDefineConst>();

            //아이템 아이콘
            string atlas = string.Empty;
            // The sprite lookup also returns the atlas name through ref, which is then resolved
            // through AtlasManager.
            string spriteName = GlobalFunction.GetItemSpriteName(Data.item_type, Data.item_idx, ref atlas, false);
            itemIconSprite.atlas = AtlasManager.Instance.GetAtlas(atlas);
            itemIconSprite.spriteName = spriteName;
            //지급 수치 
            descriptionLabel.text = GlobalFunction.UpdateUserDataForReward(Data.item_type, Data.item_idx, Data.item_cnt, false);
        }
        #endregion        
    }
}
