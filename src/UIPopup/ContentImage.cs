/*
 * Popup content with a message and an optional sprite. LoadPrefab instantiates the prefab under a
 * parent and wraps it. SetData finds the widgets once and applies an ImageSetting, or hides the
 * image when none is given.
 */
using UnityEngine;
using System;

using JalroRio;

namespace UIPopup
{
    public class ContentImage : IContent
    {
        /// <summary>
        /// Sprite options for SetData. A size of 0 keeps whatever size the sprite already has.
        /// </summary>
        public class ImageSetting
        {
            public string atlasName;
            public string spriteName;
            public bool pixelPerfect;
            public int sizeX;
            public int sizeY;
        }

        Transform m_trTarget;
        
        bool m_init = false;
        
        UISprite    m_img;
        UILabel     m_lblMessage;
        
        /// <summary>
        /// Returns null for a null parent. Otherwise the instance sits at the parent's origin with
        /// identity rotation and unit scale.
        /// </summary>
        public static IContent LoadPrefab(Transform parent)
        {
            if (null == parent)
            {
                return null;
            }
            
            GameObject obj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Popup/ContentImage");
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            
            IContent content = new ContentImage();
            content.SetTransform(obj.transform);
            
            return content;
        }
        
        public void SetTransform(Transform trans)
        {
            m_trTarget = trans;
        }
        
        public EventDelegate.Parameter OkParameter()
        {
            return null;
        }
        
        /// <summary>
        /// args[0] is the message and args[1] an ImageSetting. Anything else in args[1] is read as
        /// null and hides the image.
        /// </summary>
        public void SetData(params object[] args)
        {
            if (null == m_trTarget)
            {
                return;
            }
            
            Init();

            m_lblMessage.text = args[0] as string;

            ImageSetting setting = args[1] as ImageSetting;
            if (null == setting)
            {
                m_img.gameObject.SetActive(false);
            }
            else
            {
                m_img.gameObject.SetActive(true);
                
                m_img.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(setting.atlasName);
                m_img.spriteName = setting.spriteName;
                // Pixel-perfect sizing runs first, so a non-zero sizeX or sizeY still overrides
                // it. Example: pixelPerfect true, sizeX 64 and sizeY 0 give the sprite's native
                // height with a width of 64.
                if (true == setting.pixelPerfect)
                {
                    m_img.MakePixelPerfect();
                }

                if (0 != setting.sizeX)
                {
                    m_img.width = setting.sizeX;
                }
                if (0 != setting.sizeY)
                {
                    m_img.height = setting.sizeY;
                }
            }
        }
        
        void Init()
        {
            if (m_init.Equals(false))
            {
                m_init = true;
                
                m_img = UITool.FindComponent<UISprite>(m_trTarget, "imgImage");
                m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
            }
        }
        
        public void Refresh()
        {
            
        }
    }
}
