/*
 * Shows the level-up package panel. On each open it sizes its content by whether the package was
 * bought, fills its list with the package's table rows and resets the list. Closing closes and
 * releases the list, and the shop link and back button close the whole package popup through
 * UIPackageManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using JalroRio;

namespace UIPackage.LevelUp
{
    public class UIPackage_LevelUp : UIObjectBase
    {
        UIWidget m_content;
        GameObject m_objLinkShop;
        UIPackage_LevelUp_List m_lst;

        public static UIPackage_LevelUp LoadPrefab(Transform parent)
        {
            return UITool.LoadPrefab<UIPackage_LevelUp>(parent, "Package/Package_LevelUp");
        }

        /// <summary>
        /// Runs once, guarded by IsInit. The list is found under the content widget, and the shop
        /// link button is wired only if it is present.
        /// </summary>
        protected override void Init()
        {
			if (IsInit.Equals(false))
			{
				base.Init();

				m_content = UITool.FindComponent<UIWidget>(this, "Anim/Content");
				m_lst = UITool.FindComponent<UIPackage_LevelUp_List>(m_content);
				m_objLinkShop = UITool.FindGameObject(this, "Anim/LinkShop");

				UIButton btnLink = UITool.GetComponentInChildren<UIButton>(m_objLinkShop, false);
				if (null != btnLink)
				{
					EventDelegate.Set(btnLink.onClick, OnClickLinkShop);
				}
			}
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            SetContentSize();
            
            // 5001 is the same index that UIPackageManager.ConvertPackageTypeToIdx gives for
            // LEVEL_UP.
            TableShopPackage.Data [] datas = TableManager.Instance.Get<TableShopPackage>().GetPackageData(5001);

            m_lst.SetData(new List<TableShopPackage.Data>(datas));

            m_lst.Open(true);
            m_lst.Reset();
        }
        
        protected override void PostClose()
        {
            base.PostClose();
            if (m_lst != null)
            {
                m_lst.Close(false);
            }
            Release();
        }
        
        public override void Refresh()
        {
            base.Refresh();
            m_lst.Refresh();
        }

        public override void Release()
        {
            base.Release();
            if (m_lst != null)
            {
                m_lst.Release();
            }
        }
        
        public override void OnClickBack()
        {
            base.OnClickBack();
            
            UIManager.Instance.Get<UIPackageManager>().Close<UIPackageManager>(null);
        }

        /// <summary>
        /// When bought, the shop link is hidden and the content's bottom offset drops from 98 to 20
        /// so the list fills that space. When not bought, the link stays visible beneath the
        /// content. Each anchor pair is a relative position and a pixel offset, for left, bottom,
        /// right and top.
        /// </summary>
        void SetContentSize()
        {
            bool bBought = UIPackageManager.IsBuy(UIPackageManager.Package_Type.LEVEL_UP);

            if (true == bBought)
            {
                m_content.SetAnchor(0, 15, 0, 20, 1, -15, 1, -66);
                m_objLinkShop.SetActive(false);
            }
            else
            {
                m_content.SetAnchor(0, 15, 0, 98, 1, -20, 1, -66);
                m_objLinkShop.SetActive(true);
            }
        }

        /// <summary>
        /// Closes the package popup first, then opens the shop on the category of the first shop
        /// row that sells the level-up package. With no such row, only the close happens.
        /// </summary>
        void OnClickLinkShop()
        {
            OnClickBack();

            TableShop.Data [] datas = TableManager.Instance.Get<TableShop>().GetDataByItemType(Global.EDEF_ITEM_TYPE.PACKAGE_LEVEL_UP);
            if (0 < datas.Length)
            {
                UIManager.Instance.Activate<UIShop_Manager>((Global.DEF_SHOP_CATEGORY)datas[0].category);
            }
        }
    }
}
