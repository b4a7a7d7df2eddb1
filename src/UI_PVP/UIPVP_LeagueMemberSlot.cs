/*
 * Shows one row of the PVP league member list: rank, avatar, name, clan, win-loss record and rank
 * points from a MemberData, plus a visit button for other players. Visiting asks SocialManager for
 * the player's town. On success it switches to the other-user scene with PVP given as the previous
 * page.
 */
using UnityEngine;
using System;
using LitJson;

using JalroRio;

namespace UI_PVP
{
    public class UIPVP_LeagueMemberSlot : UIListSlotBase<MemberData>
    {
        UISprite m_imgGlowOrange;
        UISprite m_imgRankBack;
        UILabel m_lblRank;
        UISprite m_imgAvatarIcon;
        UILabel m_lblUserName;
        UIClanMarkSlot m_slotClanMark;
        UILabel m_lblClanName;
        UILabel m_lblRecord;
        UICard.UIItemInfo m_infoRankPoint;
        UIButton m_btnVisit;

        /// <summary>
        /// Runs once, and the clan mark starts in its default state.
        /// </summary>
        public override void Init()
        {
			if (IsInit.Equals(false))
			{
				base.Init();

				m_imgGlowOrange = UITool.FindComponent<UISprite>(transform, "Base/img_Glow_Orenge");
				m_imgRankBack = UITool.FindComponent<UISprite>(transform, "Data/Rank/imgMedal");
				m_lblRank = UITool.FindComponent<UILabel>(transform, "Data/Rank/lblRank");
				m_imgAvatarIcon = UITool.FindComponent<UISprite>(transform, "Data/UserData/imgIcon");
				m_lblUserName = UITool.FindComponent<UILabel>(transform, "Data/UserData/lblUserName");
				m_slotClanMark = UITool.FindComponent<UIClanMarkSlot>(transform, "Data/UserData/ClanMark");
				m_lblClanName = UITool.FindComponent<UILabel>(transform, "Data/UserData/lblClanName");
				m_lblRecord = UITool.FindComponent<UILabel>(transform, "Data/RankData/lblRecord");
				m_infoRankPoint = UITool.FindComponent<UICard.UIItemInfo>(transform, "Data/RankData");
				m_btnVisit = UITool.FindComponent<UIButton>(transform, "Data/btnVisit");

				m_btnVisit.onClick.Clear();
				EventDelegate.Set(m_btnVisit.onClick, OnClickVisit);
				m_slotClanMark.SetDefault();
			}
        }

        protected override void UpdateUI()
        {
            Init();

            bool isRankSprite = false;
            // Example: ranking 12345 prints as 12,345.
            m_lblRank.text = Data.ranking.ToString("#,0");
            // Ranks 1 to 3 show a gold, silver or bronze medal with the orange glow and hide the
            // number. Any other rank hides both and shows the number.
            if (Data.ranking == 1)
            {
                isRankSprite = true;
                m_imgRankBack.spriteName = "Icon_Rank_Gold";
            }
            else if (Data.ranking == 2)
            {
                isRankSprite = true;
                m_imgRankBack.spriteName = "Icon_Rank_Silver";
            }
            else if (Data.ranking == 3)
            {
                isRankSprite = true;
                m_imgRankBack.spriteName = "Icon_Rank_Bronze";
            }

            m_imgGlowOrange.enabled = isRankSprite;
            m_lblRank.enabled = true == isRankSprite ? false : true;
            m_imgRankBack.enabled = isRankSprite;

            // The icon uses the sprite of the avatar's default costume.
            TableUnitCostume.Data costumeData = TableManager.Instance.Get<TableUnitCostume>().GetDataDefaultCostume(Data.avatar_idx);

            // 정보 설정
            m_imgAvatarIcon.spriteName = costumeData.sprite_name;
            m_lblUserName.text = Data.user_name;

            // A player with no clan gets the text for string 10120010 and the default mark.
            if (true == string.IsNullOrEmpty(Data.clan_name))
            {
                m_lblClanName.text = GlobalFunction.GetString(10120010);
                m_slotClanMark.SetDefault();
            }
            else
            {
                m_lblClanName.text = Data.clan_name;
                m_slotClanMark.SetData(Data.clan_mark);
            }
            // The format values are total games, wins and losses, so 7 wins and 3 losses give 10,
            // 7 and 3.
            m_lblRecord.text = string.Format(GlobalFunction.GetString(10080023), Data.win_cnt + Data.lose_cnt, Data.win_cnt, Data.lose_cnt);
            m_infoRankPoint.SetData_Price(Global.EDEF_ITEM_TYPE.RANK_POINT, Data.rank_point);


            // Hidden on the local player's own row.
            m_btnVisit.gameObject.SetActive(false == IsMyData());
        }

        /// <summary>
        /// Compares the local user's User_IDX with the row's u_idx as strings.
        /// </summary>
        private bool IsMyData()
        {
            bool bMyData = string.Equals(UserDataManager.Instance.User_IDX, Data.u_idx);

            return  bMyData;
        }

        protected override void OnClickSlot()
        {
            base.OnClickSlot();
        }

        /// <summary>
        /// Repeats the own-row check before sending the visit request.
        /// </summary>
        private void OnClickVisit()
        {
            if (true == IsMyData())
            {
                return;
            }

            SocialManager.Instance.Request_VisitTown(Data.u_idx, OnResponse_VisitTown);
        }

        /// <summary>
        /// On failure, stays on the current scene.
        /// </summary>
        void OnResponse_VisitTown(JsonData jsonData, int errorCode)
        {
            if (false == GlobalFunction.IsSuccess(jsonData, errorCode))
            {
                return;
            }

            GameMain.Instance.ChangeScene(GameMain.SCENE.OTHER_USER, UILobbyOtherUser.EBefore_Page.PVP);
        }
    }
}
