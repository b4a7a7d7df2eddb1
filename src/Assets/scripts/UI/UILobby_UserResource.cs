/*
 * Shows the user's rank, honor and friend point counts and a protection-shield countdown in the
 * lobby. UpdateData pushes the counts into item-info widgets and stores the shield end time in
 * shieldTimer. FixedUpdate then rewrites the shield label from shieldTimer and server time on each
 * physics step, so the countdown runs without further UpdateData calls. The flip helpers open or
 * close the panel only when its state differs.
 */
namespace Lobby
{
    using UnityEngine;
    using JalroRio;

    /// <summary>
    /// 로비 유저 재화.
    /// </summary>
    public class UILobby_UserResource : UIObjectBase
    {
        /// <summary>
        /// 플립 버튼.
        /// </summary>
        private UINguiFlip m_flip;

        /// <summary>
        /// 3. 명성 포인트.
        /// </summary>
        private UICard.UIItemInfo m_infoRankPoint;

        /// <summary>
        /// 6. 멘토 포인트.
        /// </summary>
        private UICard.UIItemInfo m_infoHonorPoint;

        /// <summary>
        /// 7. 동맹 포인트
        /// </summary>
        private UICard.UIItemInfo m_infoFriendPoint;

        /// <summary>
        /// 쉴드 시간.
        /// </summary>
        private UILabel m_lblSheild;

        /// <summary>
        /// 쉴드 타이머.
        /// </summary>
        private double shieldTimer;

        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void Init ()
        {
            if (!IsInit)
            {
                base.Init ();

                m_flip = UITool.FindComponent<UINguiFlip> (transform, "Anim/btnFlip");

                var root = transform.FindChild ("Anim/Grid");
                
                m_infoRankPoint = root.FindChild ("RankPoint").GetComponent<UICard.UIItemInfo> ();
                m_infoHonorPoint = root.FindChild ("HonorPoint").GetComponent<UICard.UIItemInfo> ();
                m_infoFriendPoint = root.FindChild ("FriendPoint").GetComponent<UICard.UIItemInfo> ();
                m_lblSheild = root.FindChild ("Shield/Label").GetComponent<UILabel> ();
                
                UIButton btnShieldInfo = root.FindChild ("Shield").GetComponent<UIButton> ();
                // The click listener is added inside the IsInit guard, so it is registered once
                // however often Init runs.
                if (btnShieldInfo != null)
                {
                    EventDelegate.Add (btnShieldInfo.onClick, new EventDelegate (OnClickShopShield));
                }
            }
        }

        private void FixedUpdate ()
        {
            // Remaining seconds are truncated to an int before formatting; a shield ending at
            // 1000.7 with server time 400.2 shows 600 seconds.
            if (shieldTimer > TimeManager.Instance.ServerTime)
            {
                m_lblSheild.text = UITool.ConvertTimeText (
                    (int) (shieldTimer - TimeManager.Instance.ServerTime), 
                    false, 
                    0,
                    UITool.ETIME_BASE_PART.NONE_TWIN
                    );
            }
            else
            {
                m_lblSheild.text = GlobalFunction.GetString (10000016);
            }
        }

        /// <summary>
        /// 데이터 갱신.
        /// </summary>
        public void UpdateData ()
        {
            Init ();
            
            m_infoRankPoint.SetData_Price (
                Global.EDEF_ITEM_TYPE.RANK_POINT, 
                UserDataManager.Instance.users.GetItemCount (Global.EDEF_ITEM_TYPE.RANK_POINT), 
                false
                );
            
            m_infoHonorPoint.SetData_Price (
                Global.EDEF_ITEM_TYPE.HONOR_POINT, 
                UserDataManager.Instance.users.GetItemCount (Global.EDEF_ITEM_TYPE.HONOR_POINT), 
                false
                );
            
            m_infoFriendPoint.SetData_Price (
                Global.EDEF_ITEM_TYPE.FRIEND_POINT, 
                UserDataManager.Instance.users.GetItemCount (Global.EDEF_ITEM_TYPE.FRIEND_POINT), 
                false
                );
            
            // When the shield has expired, shieldTimer is set to now so FixedUpdate keeps taking
            // its else branch and shows the same fixed text.
            if (UserDataManager.Instance.users.Protect_End_Time > TimeManager.Instance.ServerTime)
            {
                shieldTimer = UserDataManager.Instance.users.Protect_End_Time;
            }
            else
            {
                m_lblSheild.text = GlobalFunction.GetString (10000016);
                shieldTimer = TimeManager.Instance.ServerTime;
            }
        }

        /// <summary>
        /// 상점 활성화.
        /// </summary>
        public void FlipOpen ()
        {
            // OnClick toggles the flip, so checking State first makes FlipOpen a no-op when it is
            // already open.
            if (!m_flip.State)
            {
                m_flip.OnClick ();
            }
        }

        /// <summary>
        /// 상점 비활성화.
        /// </summary>
        public void FlipClose ()
        {
            if (m_flip.State)
            {
                m_flip.OnClick ();
            }
        }

        private void OnClickShopShield()
        {
            // The shield entry opens the ETC shop category.
            UIShop_Manager.instance.MoveShop (Global.DEF_SHOP_CATEGORY.ETC);
        }
    }
}
