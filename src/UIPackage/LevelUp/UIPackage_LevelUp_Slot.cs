/*
 * Shows one row of the level-up package list: the target image, the required level and the reward.
 * It then shows exactly one of four condition panels, chosen by UIPackageManager's purchase and
 * receive checks. Its complete button asks the manager to claim the row's reward.
 */
using UnityEngine;
using System;

using JalroRio;

namespace UIPackage.LevelUp
{
    public class UIPackage_LevelUp_Slot : UIListSlotBase<TableShopPackage.Data>
    {
        UISprite m_imgTarget;
        UILabel m_lblGoal;
        UICard.UIItemInfo m_infoReward;
        
        GameObject m_objNeedBuy;
        GameObject m_objShortfall;
        GameObject m_objComplete;
        GameObject m_objReceived;

        /// <summary>
        /// Runs once. Each condition panel's button is wired only when both the panel and the
        /// button are found.
        /// </summary>
        public override void Init()
        {
			if (IsInit.Equals(false))
			{
				base.Init();

				m_imgTarget = UITool.FindComponent<UISprite>(this, "Data/imgTarget");
				m_lblGoal = UITool.FindComponent<UILabel>(this, "Data/lblGoal");
				m_infoReward = UITool.FindComponent<UICard.UIItemInfo>(this, "Data/Reward");

				m_objNeedBuy = UITool.FindGameObject(this, "Condition/NeedBuy");

				m_objShortfall = UITool.FindGameObject(this, "Condition/Shortfall");
				if (null != m_objShortfall)
				{
					UIButton btn = UITool.FindComponent<UIButton>(m_objShortfall, "btnShortfall");
					if (null != btn)
					{
						EventDelegate.Set(btn.onClick, OnClickShortfall);
					}
				}

				m_objComplete = UITool.FindGameObject(this, "Condition/Complete");
				if (null != m_objComplete)
				{
					UIButton btn = UITool.FindComponent<UIButton>(m_objComplete, "btnComplete");
					if (null != btn)
					{
						EventDelegate.Set(btn.onClick, OnClickComplete);
					}
				}

				m_objReceived = UITool.FindGameObject(this, "Condition/Received");
				if (null != m_objReceived)
				{
					UIButton btn = UITool.FindComponent<UIButton>(m_objReceived, "btnReceived");
					if (null != btn)
					{
						EventDelegate.Set(btn.onClick, OnClickReceived);
					}
				}
			}
        }
        
        protected override void UpdateUI()
        {
            // Init is called here so the widget references exist even when data arrives before
            // initialization.
            Init();
            
            m_imgTarget.atlas = AtlasManager.Instance.GetAtlas("Event");
            m_imgTarget.spriteName = "Shop_townhall";
            // Need_Level is formatted into the string fetched for 120170.
            m_lblGoal.text = string.Format(GlobalFunction.GetString(120170), Data.Need_Level);
            m_infoReward.SetData(Data.Reward);
            
            // The checks run in this order because IsCanReceive does not test purchase. An
            // unbought row shows NeedBuy, a received one shows Received, a met requirement shows
            // Complete, and anything else shows Shortfall.
            if (false == UIPackageManager.IsBuy(Data))
            {
                m_objNeedBuy.SetActive(true);
                m_objShortfall.SetActive(false);
                m_objComplete.SetActive(false);
                m_objReceived.SetActive(false);
            }
            else if (true == UIPackageManager.IsReceived(Data))
            {
                m_objNeedBuy.SetActive(false);
                m_objShortfall.SetActive(false);
                m_objComplete.SetActive(false);
                m_objReceived.SetActive(true);
            }
            else if (true == UIPackageManager.IsCanReceive(Data))
            {
                m_objNeedBuy.SetActive(false);
                m_objShortfall.SetActive(false);
                m_objComplete.SetActive(true);
                m_objReceived.SetActive(false);
            }
            else
            {
                m_objNeedBuy.SetActive(false);
                m_objShortfall.SetActive(true);
                m_objComplete.SetActive(false);
                m_objReceived.SetActive(false);
            }
        }

        void OnClickShortfall()
        {
            
        }
        
        /// <summary>
        /// Sends the claim through the manager, whose OnReceive later refreshes the level-up view's
        /// list. Does nothing if the manager cannot be found.
        /// </summary>
        void OnClickComplete()
        {
            UIPackageManager ui = UIManager.Instance.Get<UIPackageManager>();
            if (null != ui)
            {
                ui.RequestReceive(Data);
            }
        }
        
        void OnClickReceived()
        {
            
        }
    }
}
