/*
 * Shows chat lines briefly and feeds periodic tips into chat. UIChatting_Message shows one message
 * on a widget, fades it in, holds it five seconds and fades it out, shortening text the label
 * could not fit. UISimpleChat adds up time and every 300 seconds steps through a fixed range of
 * string ids. It posts each tip to the chat window and then calls onChangeMessage.
 */
using UnityEngine;
using System;
using UIChatting;
using JalroRio;

namespace UIChatting
{
    public class UIChatting_Message : MonoBehaviour
    {
        UIWidget m_Chat;

        UILabel m_lblMessage;
        UIButton m_btnClose;

        TweenAlpha m_anim;

        const float kAnimTime = 0.3f;
        const float kViewTime = 2.0f;

        void Init()
        {
            // A null m_Chat marks first use, so the children are found and the close handler is
            // bound only once.
            if (m_Chat == null)
            {
                m_Chat = GetComponent<UIWidget>();

                m_lblMessage = transform.FindChild("lblMessage").GetComponent<UILabel>();
                m_btnClose = transform.FindChild("btnClose").GetComponent<UIButton>();

                m_btnClose.onClick.Clear();
                m_btnClose.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnClick_Close)));
            }
        }

        public void SetMessage(string msg)
    	{
    		Init();

            m_lblMessage.text = msg;

            // A different processed length means the message did not fit. The last three shown
            // characters are replaced by an ellipsis, and "[-]" closes any open color tag.
            if(m_lblMessage.text.Length != m_lblMessage.processedText.Length)
            {
                char [] data = m_lblMessage.processedText.ToCharArray(0, m_lblMessage.processedText.Length - 3);
                msg = new string(data);
                msg += "...[-]";
                m_lblMessage.text = msg;
            }

            SetAnim(true);
    	}

        public void Close(bool force = false)
        {
    		Init();

            if(force)
            {
                m_Chat.alpha = 0.0f;
            }
            else
            {
                SetAnim(false);
            }
        }

        void SetAnim(bool on, float delay = 0.0f)
        {
            m_anim = UITweener.Begin<TweenAlpha>(m_Chat.gameObject, 1.0f);
            m_anim.from = m_Chat.alpha;
            m_anim.to = on ? 1 : 0;
    		// The duration scales with the alpha still to cover, capped at kAnimTime. Fading in
    		// from alpha 0.9 takes 0.1 seconds, and from 0 it takes 0.3.
    		m_anim.duration = on ? Mathf.Clamp(1.0f - m_Chat.alpha, 0, kAnimTime) : Mathf.Clamp(m_Chat.alpha, 0, kAnimTime);
            m_anim.delay = delay;

            m_anim.onFinished.Clear();

            // Only the fade-in gets a finish callback, which starts a fade-out after a 5-second
            // delay. The fade-out clears its callbacks, so the cycle ends there.
            if(on)
            {
                m_anim.onFinished.Add(new EventDelegate(new EventDelegate.Callback(Callback_AnimFinish)));
            }

            m_anim.PlayForward();
        }


    	void OnClick_Close()
        {
            SetAnim(false);
        }

        void Callback_AnimFinish()
        {
            SetAnim(false, 5.0f);
        }
    }
}


public class UISimpleChat : MonoBehaviour
{
    const int kStartIdx = 13010001;
    const int kFinishIdx = 13010008;

    const float kTermTime = 300.0f; //5분

    int m_lastIdx = 0;

    float m_deltaTime = 0.0f;

    public System.Action onChangeMessage = null;

    public bool linkChatManager = true;

    UIChattingManager m_chatManager;

    /// <summary>
    /// The manager is looked up from UIManager until it is found, then cached.
    /// </summary>
    UIChattingManager ChatManager
    {
        get
        {
            if(m_chatManager == null)
            {
                m_chatManager = SingletonBase<UIManager>.Instance.Get<UIChattingManager>();
            }

            return m_chatManager;
        }
    }

    void Awake()
    {
        m_lastIdx = kStartIdx;
    }

	void FixedUpdate()
	{        
        m_deltaTime += Time.deltaTime;

        if(m_deltaTime >= kTermTime)
        {
            // The index advances before posting, so the first tip shown is the one after
            // kStartIdx. Past kFinishIdx it wraps back to kStartIdx.
            ++m_lastIdx;
            if(m_lastIdx < kStartIdx || m_lastIdx > kFinishIdx)
            {
                m_lastIdx = kStartIdx;
            }
            
            if(linkChatManager && this.ChatManager != null)
            {
                this.ChatManager.AddChat(UIChattingManager.ECHAT_TYPE.NORMAL, string.Format(GlobalFunction.GetString(13010000), GetTipMessage()));
            }

            if(onChangeMessage != null)
            {
                onChangeMessage();
            }
            
            // The timer resets to zero rather than subtracting kTermTime, so any time beyond 300
            // seconds is dropped.
            m_deltaTime = 0.0f;
        }
	}

    public string GetTipMessage()
    {
        // Pulls the index back into range first, then returns its string.
        if (m_lastIdx < kStartIdx || m_lastIdx > kFinishIdx)
        {
            m_lastIdx = kStartIdx;
        }

        return GlobalFunction.GetString(m_lastIdx);
    }
}
