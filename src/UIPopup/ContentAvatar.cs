/*
 * Popup content that shows a message with an avatar's name and default-costume face. LoadPrefab
 * instantiates the prefab under a parent and wraps it. SetData then finds the widgets once and
 * fills them from a message string and an avatar id.
 */
using UnityEngine;
using System;

using JalroRio;

namespace UIPopup
{
    public class ContentAvatar : IContent
    {
        Transform m_trTarget;

        bool m_init = false;

        UILabel     m_lblMessage;
        UILabel     m_lblAvatarName;
        UISprite    m_imgAvatar;
        
        /// <summary>
        /// Returns null for a null parent. Otherwise the instance is placed at the parent's origin
        /// with identity rotation and unit scale.
        /// </summary>
        public static IContent LoadPrefab(Transform parent)
        {
            if (null == parent)
            {
                return null;
            }
            
            GameObject obj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Popup/ContentAvatar");
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;

            IContent content = new ContentAvatar();
            content.SetTransform(obj.transform);

            return content;
        }
        
        public void SetTransform(Transform trans)
        {
            m_trTarget = trans;
        }
        
        /// <summary>
        /// Passes no value to the OK handler.
        /// </summary>
        public EventDelegate.Parameter OkParameter()
        {
            return null;
        }
        
        /// <summary>
        /// args[0] is the message, and a non-string gives null text. args[1] must be a boxed int
        /// avatar id, and both the unit row and its default costume row are read by that id.
        /// Returns without change if no transform was set.
        /// </summary>
        public void SetData(params object[] args)
        {
            if (null == m_trTarget)
            {
                return;
            }
            
            Init();

            m_lblMessage.text = args[ 0 ] as string;

            int avatarID = ( int )args[ 1 ];
            
            TableUnit.Data userUnitData = TableManager.Instance.Get<TableUnit>().GetData(avatarID);
            TableUnitCostume.Data userUnitCostumeData = TableManager.Instance.Get<TableUnitCostume>().GetDataDefaultCostume(avatarID);

            m_lblAvatarName.text = userUnitData.name;
            m_imgAvatar.atlas = AtlasManager.Instance.GetAtlas(userUnitCostumeData.atlas_face);
            m_imgAvatar.spriteName = userUnitCostumeData.sprite_name_face;
        }
        
        /// <summary>
        /// Looks up the widgets only once per instance.
        /// </summary>
        void Init()
        {
            if (m_init.Equals(false))
            {
                m_init = true;
                
                m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
                
                m_lblAvatarName = UITool.FindComponent<UILabel>(m_trTarget, "lblAvatarName");
                m_imgAvatar = UITool.FindComponent<UISprite>(m_trTarget, "imgAvatar");
            }
        }
        
        public void Refresh()
        {
            
        }
    }
}
