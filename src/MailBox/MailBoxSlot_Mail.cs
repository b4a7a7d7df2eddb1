/*
 * Fills one mailbox row from the gift whose index is the slot's Data, reading every field from
 * GiftManager on each UI update. The row shows the gift icon, time left, description, item icon,
 * amount and sender. The receive action first checks that the resource can be added. It then asks
 * UIMailBox to receive the gift and removes the row from its list at once, before the server
 * replies.
 */
#region using

using UnityEngine;
using LitJson;
using JalroRio;

#endregion

namespace MailBox
{
    public class UIMailBoxSlot_Mail : UIListSlotBase<int>
    {
        #region MemberValues
        /// <summary>
        /// Its null state guards Init, so the child lookups run only once.
        /// </summary>
        private UISprite MailIconSprite;
        private UILabel remainTimeLabel;
        private UILabel descriptionLabel;
        private UISprite itemIconSprite;
        private UILabel itemValueLabel;
        private UILabel fromLabel;
        #endregion // MemberValues
        #region Basic
        /// <summary>
        /// 생성 (초기화)
        /// </summary>
        public override void Init()
        {
            if (MailIconSprite == null)
            {
                base.Init();

                Transform trans = this.transform;
                MailIconSprite = trans.FindChild("MailIconSprite").GetComponent<UISprite>();
                remainTimeLabel = trans.FindChild("RemainTimeLabel").GetComponent<UILabel>();
                descriptionLabel = trans.FindChild("DescriptionLabel").GetComponent<UILabel>();
                itemIconSprite = trans.FindChild("ItemIconSprite").GetComponent<UISprite>();
                itemValueLabel = trans.FindChild("ItemValueLabel").GetComponent<UILabel>();
                fromLabel = trans.FindChild("FromLabel").GetComponent<UILabel>();
            }
        }
        /// <summary>
        /// UI 갱신
        /// </summary>
        protected override void UpdateUI()
        {
            // Init is called here as well, so the row is set up even if UpdateUI runs first.
            Init();

            TableDefineConst tDefine = TableManager.Instance.Get<TableDefineConst>();

            // Data holds a gift index; the gift itself is looked up in GiftManager on every
            // update.
            GiftManager.GiftData giftData = GiftManager.Instance.GetData(Data);

            //선물 아이콘
            MailIconSprite.atlas = AtlasManager.Instance.GetAtlas("Icon");
            MailIconSprite.spriteName = GlobalFunction.GetGiftSpriteName(GlobalFunction.GetConstValue(giftData.gift_type));
            //남은 시간
            remainTimeLabel.text = UITool.ConvertTimeText(giftData.end_time - (int)TimeManager.Instance.ServerTime, false, 0, UITool.ETIME_BASE_PART.NONE_TWIN);
            //설명 텍스트
            descriptionLabel.text = tDefine.GetDesc(giftData.gift_type);
            //아이템 아이콘
            string atlas = string.Empty;
            string spriteName = GlobalFunction.GetItemSpriteName(giftData.item_type, giftData.item_idx, ref atlas, false);
            itemIconSprite.atlas = AtlasManager.Instance.GetAtlas(atlas);
            itemIconSprite.spriteName = spriteName;
            //지급 수치 
            if (giftData.item_type == Global.EDEF_ITEM_TYPE.PROTECT ||
                giftData.item_type == Global.EDEF_ITEM_TYPE.BUILDER_TERM)
            {
                // Protection and builder-term gifts use their own format string with the raw
                // count, in white.
                itemValueLabel.text = string.Format(GlobalFunction.GetString(40002010), giftData.item_cnt);
                itemValueLabel.color = Color.white;
            }
            else
            {
                // Other items show the count with group separators (12345 becomes 12,345) in the
                // color built from 255, 204, 0.
                itemValueLabel.text = string.Format(GlobalFunction.GetString(10080020), giftData.item_cnt.ToString("#,0"));
                itemValueLabel.color = CColor.GetColor(255.0f, 204.0f, 0.0f);
            }
            //보낸사람
            if (string.IsNullOrEmpty(giftData.send_user_name) == false)
                fromLabel.text = string.Format(GlobalFunction.GetString(10140001), giftData.send_user_name);
            else fromLabel.text = GlobalFunction.GetString(170165);
        }
        #endregion        
        #region Scene
        /// <summary>
        /// 수령
        /// </summary>
        public void OnClick_Receive()
        {
            string str = string.Empty;
            GiftManager.GiftData giftData = GiftManager.Instance.GetData(Data);
            // Nothing happens unless CheckAddableResource allows this item type.
            if (UserDataManager.Instance.CheckAddableResource(giftData.item_type, out str, true))
            {
                UIManager.Instance.Get<UIMailBox>().OnClickReceive(Data);
                // The row is removed from the list controller right after the request is sent,
                // without waiting for the response.
                m_controller.RemoveData(Data);
            }
        }
        #endregion // Scene
    }
}
