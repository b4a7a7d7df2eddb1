/*
 * Popup content with a message and a text input. SetData applies an InputSetting to the UIInput
 * and keeps its character limit. On submit, on losing focus and when OkParameter is read, the
 * value is cut at that limit and trimmed, so the OK handler receives the UIInput holding the
 * cleaned text.
 */
using UnityEngine;
using System;

using JalroRio;

namespace UIPopup
{
    public class ContentInput : IContent
    {
        /// <summary>
        /// Input options for SetData. characterLimit defaults to 8, and an empty defaultText
        /// selects a generated placeholder.
        /// </summary>
        public class InputSetting
        {
            public string defaultText = string.Empty;
            public UIInput.InputType inputType;
            public UIInput.Validation validation;
            public UIInput.KeyboardType keyboardType;
            public bool hideInput;
            public int characterLimit = 8;
        }
        
        Transform m_trTarget;
        
        bool m_init = false;
        
        UILabel m_lblMessage;
        UIInput m_input;

        /// <summary>
        /// Copied from the setting in SetData and used by TrimString as the cut length.
        /// </summary>
        int characterLimit;
        
        public static IContent LoadPrefab(Transform parent)
        {
            if (null == parent)
            {
                return null;
            }
            
            GameObject obj = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Popup/ContentInput");
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            
            IContent content = new ContentInput();
            content.SetTransform(obj.transform);
            
            return content;
        }
        
        public void SetTransform(Transform trans)
        {
            m_trTarget = trans;
        }
        
        /// <summary>
        /// Trims before handing the UIInput to the OK handler, so a value that was never submitted
        /// or unfocused is cleaned as well.
        /// </summary>
        public EventDelegate.Parameter OkParameter()
        {
            Init();
            TrimString();
            
            return new EventDelegate.Parameter(m_input);
        }
        
        public void SetData(params object[] args)
        {
            if (null == m_trTarget)
            {
                return;
            }
            
            Init();
            
            m_lblMessage.text = args[0] as string;
            
            
            
            // A direct cast: null is accepted and leaves the input as it was, but any other type
            // throws.
            InputSetting setting = (InputSetting)args[1];
            
            if (null != setting)
            {
                characterLimit = setting.characterLimit;

                // The generated placeholder gets characterLimit / 2 and characterLimit as format
                // values. With the default of 8, these are 4 and 8.
                if(string.IsNullOrEmpty(setting.defaultText))
                    m_input.defaultText = string.Format(GlobalFunction.GetString(10000025), characterLimit / 2, characterLimit);
                else
                    m_input.defaultText = setting.defaultText;


                
                m_input.inputType = setting.inputType;
                m_input.validation = setting.validation;
                m_input.keyboardType = setting.keyboardType;
                m_input.hideInput = setting.hideInput;
                
                m_input.characterLimit = setting.characterLimit;
            }
        }
        
        /// <summary>
        /// Runs once. It also adds a UIEventTrigger to the input, so deselecting it trims the
        /// value.
        /// </summary>
        void Init()
        {
            if (m_init.Equals(false))
            {
                m_init = true;
                
                m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
                m_input = UITool.FindComponent<UIInput>(m_trTarget, "Input");
                EventDelegate.Set(m_input.onSubmit, OnSumitInput);

                    UIEventTrigger trigger = m_input.gameObject.AddComponent<UIEventTrigger>();
                    EventDelegate.Set(trigger.onDeselect, OnFocusOutInput);
            }
        }
        
        void OnSumitInput()
        {
            TrimString();
        }
        
        void OnFocusOutInput()
        {
            TrimString();
        }

        /// <summary>
        /// Cuts first, then trims, so whitespace left at either end after the cut is also removed.
        /// </summary>
        void TrimString()
        {
            m_input.value = StringHandle.CutByte(m_input.value, characterLimit);
            
            string trimStr = StringHandle.Trim(m_input.value);
            m_input.value = trimStr;
        }
        

        
        public void Refresh()
        {
            
        }
    }
}
