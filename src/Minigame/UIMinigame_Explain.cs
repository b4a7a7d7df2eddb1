/*
 * The Explain panel of the minigame popup shows the selected minigame's goal, rules and reward
 * text, a copy of the entry widget, and a start button. Opening makes sure the shared common layer
 * is open in its select layout and then reads the current game from MiniGameManager. The start
 * button is enabled under the same rules that make UIMinigame_Data show the game as playable.
 * Pressing it calls the OnMinigameStart delegate that the manager assigns.
 */
#region using

using JalroRio;
using System;

using UnityEngine;

#endregion

namespace Minigame
{
    public class UIMinigame_Explain : UIMinigameBase
    {
        #region member
        /// <summary>
        /// 데이터 틀
        /// </summary>
        public GameObject m_objBase;
        /// <summary>
        /// 프리팹 데이터
        /// </summary>
        UIMinigame_Data m_minigameData;
        /// <summary>
        /// 골 설명
        /// </summary>
        UILabel m_lblDescGoal;
        /// <summary>
        /// 방법 설명
        /// </summary>
        UILabel m_lblDescWay;
        /// <summary>
        /// 보상 설명
        /// </summary>
        UILabel m_lblDescReward;
        /// <summary>
        /// 게임 시작 버튼
        /// </summary>
        UIButton m_btnGameStart;
        /// <summary>
        /// 게임 시작
        /// </summary>
        public Action OnMinigameStart;
        #endregion

        #region Basic
        /// <summary>
        /// 초기화
        /// </summary>
        protected override void Init()
        {
            // base.Init runs on every call, while the child lookups and prefab copy below run
            // once, guarded by m_minigameData.
            base.Init();

            if(m_minigameData == null)
            {
                Transform trans = transform;
                m_lblDescGoal = trans.FindChild("LeftAnim/Goal/lblDescGoal").GetComponent<UILabel>();
                m_lblDescWay = trans.FindChild("LeftAnim/HowToPlay/lblDescWay").GetComponent<UILabel>();
                m_lblDescReward = trans.FindChild("LeftAnim/Reward/lblDescReward").GetComponent<UILabel>();
                //-----------------------------------------------------------------------------------
                Transform rightAnimTrans = trans.FindChild("RightAnim/MiniGameImage");
                // The m_objBase prefab is instantiated under RightAnim/MiniGameImage, and its
                // UIMinigame_Data component drives the picture.
                GameObject dataObj = NGUITools.AddChild(rightAnimTrans.gameObject, m_objBase);
                m_minigameData = dataObj.GetComponent<UIMinigame_Data>();
                //-----------------------------------------------------------------------------------
                m_btnGameStart = trans.FindChild("RightAnim/btnGameStart").GetComponent<UIButton>();
                // EventDelegate.Set replaces any existing click handlers with this one.
                EventDelegate.Set(m_btnGameStart.onClick, OnClick_StartMinigame);
            }
        }
        /// <summary>
        /// 오픈
        /// </summary>
        protected override void PrevOpen()
        {
            // The common layer is opened if needed and switched to the select layout before the
            // base open runs and the data is filled.
            if(OnGetCommonLayer().IsActive == false)
                OnGetCommonLayer().Open(true);
            OnGetCommonLayer().ChangeLayerType(UICommonLayer.Layer_Type.SELECT_LAYER, 10110001);
            base.PrevOpen();
            //데이터 설정
            SetData();
        }
        /// <summary>
        /// 닫기전 처리
        /// </summary>
        protected override void PrevClose()
        {
            base.PrevClose();
            // The layer type is reset only while this panel is still active.
            if(IsActive)
                OnGetCommonLayer().ChangeLayerType(UICommonLayer.Layer_Type.NONE, 0);
        }
        #endregion
        #region Scene
        /// <summary>
        /// 데이터 설정
        /// </summary>
        void SetData()
        {
            // Reads the game that OnDel_SelectMinigame stored on MiniGameManager before this step
            // opened.
            TableMiniGame.Data tData = GetData();

            m_lblDescGoal.text = tData.desc_goal;
            m_lblDescWay.text = tData.desc_way;
            m_lblDescReward.text = tData.desc_reward;
            //--------------------------
            m_minigameData.SetData(tData.idx);
            //게임 시작 버튼
            bool isActive = false;
            // Start stays disabled unless the target is a friend or clan mate, the required
            // building row exists and is open at the needed level, and the cooldown end is not
            // later than server time.
            if (SocialManager.Instance.TargetFriendInfo.IsFriend || 
                SocialManager.Instance.TargetFriendInfo.SameClan)
            {
                TableBuilding.Data bldgData = TableManager.Instance.Get<TableBuilding>().GetData(tData.need_bldg_idx);
                if (bldgData != null &&
                    SocialManager.Instance.TargetFriendInfo.IsOpen(bldgData.bldg_type, tData.need_bldg_level))
                {
                    double time = SocialManager.Instance.TargetFriendInfo.GetCoolTime(tData.num);
                    if (time <= TimeManager.Instance.ServerTime)
                        isActive = true;
                }
            }
            UITool.SetButtonEnable(m_btnGameStart, isActive, true);
        }
        /// <summary>
        /// 미니 게임 시작
        /// </summary>
        void OnClick_StartMinigame()
        {
            // Calls the manager's OnDel_MinigameStart, assigned in UIMinigameManager.Init.
            OnMinigameStart();
        }
        #endregion
    }
}
