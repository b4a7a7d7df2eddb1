/*
 * Wraps a screen's common header and background. Set caches the background, title and back-button
 * components found by path under a target transform, and wires the back button to the onClickBack
 * callback. Set must run before the other calls, since they read those cached components. A
 * background requested while the target is hidden is stored, and SetActive(true) applies it and
 * plays the title and back-button animations forward.
 */
using UnityEngine;

public class CommonControl
{
	public System.Action onClickBack;
	
	private Transform m_trTarget;
	
	private NguiAnimSystem m_anim;
	private UIBackgroundControl m_backControl;
	
	private NguiAnim m_animBackground;

	/// <summary>
	/// Background requested while the target was inactive; SetActive(true) applies it.
	/// </summary>
	private UIBackgroundControl.EBackground_Type waitBGType = UIBackgroundControl.EBackground_Type.COMMON;
	/// <summary>
	/// Last background actually shown; starting at UNKNOWN means a first request for any other type
	/// is applied.
	/// </summary>
	private UIBackgroundControl.EBackground_Type currentBGType = UIBackgroundControl.EBackground_Type.UNKNOWN;
	
	private NguiAnimSystem m_animTitle;
	private UILabel[] m_lblTitle;
	
	private NguiAnimSystem m_animBack;
	private UIButton m_btnBack;
	
	private bool IsActive
	{
		get{
			return (m_trTarget != null && m_trTarget.gameObject.activeSelf);
		}
	}
	
	public void SetActive(bool isActive)
	{
		if(m_trTarget != null)
		{
			m_trTarget.gameObject.SetActive(isActive);
		}
		if(isActive)
		{
			SetBackground(waitBGType);
			SetAnimBack(true);
			SetAnimTitle(true);
		}
	}
	
	public void Set(Transform target, System.Action delClickBack)
	{
		m_trTarget = target;
		
		onClickBack = delClickBack;
		
		// Looks for the animation system on the target itself first, then falls back to a child
		// named Anim.
		m_anim = JalroRio.UITool.FindComponent<NguiAnimSystem>(target);
		if(m_anim == null)
		{
			m_anim = JalroRio.UITool.FindComponent<NguiAnimSystem>(target, "Anim");
		}
		
		m_animBackground = JalroRio.UITool.FindComponent<NguiAnim>(target, "UIPanel_Background/Anim");
		m_backControl = JalroRio.UITool.FindComponent<UIBackgroundControl>(m_animBackground, "Background");
		
		m_animTitle = JalroRio.UITool.FindComponent<NguiAnimSystem>(target, "AnchorTitle/Anim");
		m_lblTitle = JalroRio.UITool.GetComponentsInChildren<UILabel>(target.FindChild("AnchorTitle/Anim"), false);
		
		m_animBack = JalroRio.UITool.FindComponent<NguiAnimSystem>(target, "AnchorBack/Anim");
		m_btnBack = JalroRio.UITool.FindComponent<UIButton>(target, "AnchorBack/Anim/btnBack");
		if(m_btnBack != null)
		{
			EventDelegate.Set(m_btnBack.onClick, new EventDelegate(this.OnClickBack));
		}
	}
	
	public void SetBackground(UIBackgroundControl.EBackground_Type backType)
	{
		if(IsActive)
		{
			// Asking for the type already shown does nothing, so the release and replay below run
			// only on a real change.
			if(currentBGType == backType)
			{
				return;
			}
			ResetBG();
			currentBGType = backType;
			
			m_animBackground.PlayForwardLastFrame();
			
			m_backControl.SetBackground(backType, true);
		}
		else
		{
			// The target is hidden, so the type is only remembered here for SetActive(true) to
			// apply.
			waitBGType = backType;
		}
	}
	
	public void SetBackgroundCollider(bool isActive)
	{
		if(m_backControl != null){
			m_backControl.GetComponent<Collider>().enabled = isActive;
		}
	}
	
	private void ResetBG()
	{
		m_backControl.Release();
	}
	
	public void SetTitle(int index)
	{
		if(m_lblTitle == null)
		{
			return;
		}
		
		for(int i=0; i<m_lblTitle.Length; ++i)
		{
			if(m_lblTitle[i] == null)
			{
				continue;
			}
			m_lblTitle[i].text = GlobalFunction.GetString(index);
		}
	}
	
	
	public void SetAnimTitle(bool isState)
	{
		if(m_animTitle != null)
		{
			// Plays only when the wanted state differs from the current one, so repeated calls
			// don't restart the animation.
			if(m_animTitle.isState != isState)
			{
				if(isState)
				{
					m_animTitle.PlayForward();
				}
				else
				{
					m_animTitle.PlayReverse();
				}
			}
		}
	}
	
	public void SetAnimBack(bool isState)
	{
		if(m_animBack != null)
		{
			if(m_animBack.isState != isState)
			{
				if(isState)
				{
					m_animBack.PlayForward();
				}
				else
				{
					m_animBack.PlayReverse();
				}
			}
		}
	}
	
	private void OnClickBack()
	{
		if(onClickBack != null)
		{
			onClickBack();
		}
	}
}
