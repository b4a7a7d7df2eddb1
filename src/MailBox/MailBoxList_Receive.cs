/*
 * Shows received gifts as a list; back runs the base list's handling, then closes this list.
 */
#region using

using UnityEngine;
using LitJson;

#endregion

namespace MailBox
{
    public class UIMailBoxList_Receive : UIListBase<GiftManager.GiftData>
    {
        /// <summary>
        /// 닫을 경우 처리
        /// </summary>
        public override void OnClickBack()
        {
            base.OnClickBack();

            Close(true);
        }
    }
}
