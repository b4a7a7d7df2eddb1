/*
 * Renders one minigame entry (icon, name and play status) for a minigame index, showing one of
 * three looks: base, lock or cooldown timer. SetData reads the minigame and its required building
 * from tables and checks the target friend's info in SocialManager. If the building is not open,
 * the lock shows; a friend or clan mate with a running cooldown sees the timer; other cases show
 * the base. The play label reads as playable only for a friend or clan mate whose building is open
 * and whose cooldown has ended.
 */
using UnityEngine;
using JalroRio;

namespace Minigame
{
    /// <summary>
    /// 미니게임 데이터 컨트롤
    /// </summary>
    public class UIMinigame_Data : MonoBehaviour
    {
        #region MemberFunctions
        public UISprite m_imgIcon;
        public UILabel m_lblName;
        public UILabel m_lblCanPlay;

        public GameObject m_objBase;
        public GameObject m_objLock;
        public GameObject m_objTimeBlock;
        public UILabel m_lblTime;

        /// <summary>
        /// Set before the table lookup, so IDX changes even for an unknown minigame.
        /// </summary>
        int m_minigameIDX;
        public int IDX { get { return m_minigameIDX; } }

        /// <summary>
        /// The minigame number is used as the cooldown key; it is left unchanged when SetData finds
        /// no table row.
        /// </summary>
        byte m_minigameNum;
        public byte Num { get { return  m_minigameNum; } }

        public void SetData(int minigameIDX)
        {
            m_minigameIDX = minigameIDX;
            //데이터 테이블 처리
            TableMiniGame tMinigame = TableManager.Instance.Get<TableMiniGame>();
            TableMiniGame.Data minigameData = tMinigame.GetData(IDX);
            // An unknown minigame index gets the lock look, a grey placeholder name and the
            // not-playable label, and SetData returns early.
            if(minigameData == null)
            {
                m_objBase.SetActive(false);
                m_objLock.SetActive(true);
                m_objTimeBlock.SetActive(false);
                m_lblName.text = GlobalFunction.GetString(10110009);
                m_lblName.color = Color.grey;
                m_lblCanPlay.text = GlobalFunction.GetString(10110003);
                return;
            }
            m_minigameNum = minigameData.num;
            if (m_imgIcon != null)
            {
                m_imgIcon.atlas = AtlasManager.Instance.GetAtlas(minigameData.atlas);
                m_imgIcon.spriteName = minigameData.sprite_name;
            }
            if(m_lblName != null)
                m_lblName.text = minigameData.name;
            //--------------------
            bool isCanPlay = false;
            TableBuilding tbBldg = TableManager.Instance.Get<TableBuilding>();
            TableBuilding.Data bldgData = tbBldg.GetData(minigameData.need_bldg_idx);
            // With no building row, the base look shows in white, but isCanPlay stays false, so
            // the label still shows the not-playable string.
            if(bldgData == null)
            {
                m_objBase.SetActive(true);
                m_objLock.SetActive(false);
                m_objTimeBlock.SetActive(false);
                m_lblName.color = Color.white;
            }
            else
            {
                //친구 정보에서 해당 시설 확인
                if (SocialManager.Instance.TargetFriendInfo.IsOpen(bldgData.bldg_type, (int)minigameData.need_bldg_level) == false)
                {
                    // If the required building is not open at the needed level on the target's
                    // side, the lock look shows with a grey name.
                    m_objBase.SetActive(false);
                    m_objLock.SetActive(true);
                    m_objTimeBlock.SetActive(false);

                    m_lblName.color = Color.grey;
                }
                else if (SocialManager.Instance.TargetFriendInfo.IsFriend || SocialManager.Instance.TargetFriendInfo.SameClan)
                {
                    //친구 정보에서 해당 미니게임 쿨타임 확인
                    double time = SocialManager.Instance.TargetFriendInfo.GetCoolTime(minigameData.num);
                    // The cooldown end is compared with server time. A later end shows the timer
                    // look with the remaining time; an equal or earlier end makes the game
                    // playable.
                    if (time > TimeManager.Instance.ServerTime)
                    {
                        m_objBase.SetActive(false);
                        m_objLock.SetActive(false);
                        m_objTimeBlock.SetActive(true);

                        SetRemainTime();
                    }
                    else
                    {
                        isCanPlay = true;

                        m_objBase.SetActive(true);
                        m_objLock.SetActive(false);
                        m_objTimeBlock.SetActive(false);
                    }
                    //색상 구분
                    m_lblName.color = isCanPlay == false ? Color.grey : Color.white;
                }
                else
                {
                    // When the target is neither a friend nor a clan mate, the base look shows in
                    // white while the label stays not playable.
                    m_objBase.SetActive(true);
                    m_objLock.SetActive(false);
                    m_objTimeBlock.SetActive(false);

                    m_lblName.color = Color.white;
                }
            }

            // The label depends only on isCanPlay, which is set only in the friend or clan branch
            // once the cooldown has ended.
            m_lblCanPlay.text = isCanPlay == false ?
                GlobalFunction.GetString(10110003) :
                GlobalFunction.GetString(10110002);
        }

        void SetRemainTime()
        {
            // Remaining seconds are the cooldown end minus server time, truncated to int: an end
            // 90.7 s ahead shows 90.
            double time = SocialManager.Instance.TargetFriendInfo.GetCoolTime(Num);
            m_lblTime.text = UITool.ConvertTimeText((int)(time - TimeManager.Instance.ServerTime), false, 0, UITool.ETIME_BASE_PART.NONE_TWIN);
        }
        #endregion
    }
}
