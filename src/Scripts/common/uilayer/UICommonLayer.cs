/*
 * Drives a shared UI layer with a background, a title, a back button and two switchable content
 * groups, one for selection and one for popups. Init caches these children by path once.
 * ChangeLayerType, SetBackground and SetShowBackButton record their requests in fields, and
 * PrevOpen replays those fields on each open, so calls made while the layer is closed still take
 * effect. Layer and background switches run as coroutines that animate the old content out, swap
 * it and animate the new content in, and a new switch stops any earlier one of the same kind. A
 * cover box collider is enabled during these transitions and disabled when they end.
 */
using UnityEngine;
using System.Collections;

public class UICommonLayer : JalroRio.UIObjectBase
{
	public enum Layer_Type
	{
		NONE = 0,
		SELECT_LAYER,
		POPUP_LAYER
	}
	
	public System.Action onClickBack;
	
	[HideInInspector]
	public BoxCollider m_boxcollider;
	
	private UIBackgroundControl m_bgControl;
	
	private UILabel[] m_lblTitle;
	
	private NguiAnim m_animBack;
	private UIButton m_btnBack;
	
	private GameObject m_objSelectLayer;
	private GameObject m_objPopupLayer;
	
	private NguiAnim m_animBackground;
	private NguiAnimGroup m_animsSelect;
	private NguiAnimGroup m_animsPopup;
	
	/// <summary>
	/// Background to apply on the next open when SetBackground is called while inactive.
	/// </summary>
	private UIBackgroundControl.EBackground_Type waitBGType = UIBackgroundControl.EBackground_Type.COMMON;
	private UIBackgroundControl.EBackground_Type currentBGType = UIBackgroundControl.EBackground_Type.UNKNOWN;
	
	/// <summary>
	/// Last requested layer and title string index, kept so PrevOpen can restore them.
	/// </summary>
	private Layer_Type currentLayerType = Layer_Type.NONE;
	private int currentTitleIndex = 0;
	
	/// <summary>
	/// Handles of the running switch coroutines, kept so a new request can stop the old one; each
	/// coroutine clears its handle when it runs to the end.
	/// </summary>
	private IEnumerator Call_OnChangeLayerType;
	private IEnumerator Call_OnChangeBackground;
	
	public bool m_useBoxColider = true;
	
	private bool m_viewBackBtn = true;
	private bool m_animBackBtn = true;
	
	public UICommonLayer()
	{
	}
	
	public void SetBackButtonSound(JalroRio.UICommonButton.ESoundType sound_type)
	{
		if(m_btnBack != null){
			JalroRio.UICommonButton uiCommonButton = m_btnBack.GetComponent<JalroRio.UICommonButton>();
			if(uiCommonButton != null){
				uiCommonButton.m_soundType = sound_type;
				uiCommonButton.SetButton();
			}
		}
	}
	
	private void ResetBG()
	{
		m_bgControl.Release();
	}
	
	protected override void PrevOpen()
	{
		base.PrevOpen();
		// The cover collider is on only while opening or closing, when m_useBoxColider is set, and
		// PostOpen and PostClose turn it off again.
		m_boxcollider.enabled = m_useBoxColider;
		
		TouchProcessor.Instance.Selected(null, VVector3.GetVec3(0f,0f,0f));
		
		// Replays the stored layer, background and back-button settings; the layer is restored
		// with isOverUI false.
		ChangeLayerType(currentLayerType, currentTitleIndex, false);
		SetBackground(waitBGType);
		SetShowBackButton(m_viewBackBtn, m_animBackBtn);
	}
	protected override void PostOpen()
	{
		base.PostOpen();
		m_boxcollider.enabled = false;
	}
	protected override void PrevClose()
	{
		base.PrevClose();
		m_boxcollider.enabled = m_useBoxColider;
	}
	protected override void PostClose()
	{
		base.PostClose();
		m_boxcollider.enabled = false;
	}
	
	protected override void Init()
	{
		if(IsInit.Equals(false))
		{
			base.Init();
			
			Transform _trUIBase = this.transform;
			
			m_boxcollider = _trUIBase.FindChild("Common/OverUIPanel_Cover/Sprite").GetComponent<BoxCollider>();
			
			m_animBackground = JalroRio.UITool.FindComponent<NguiAnim>(_trUIBase, "Common/UIPanel_Background");
			m_bgControl = JalroRio.UITool.FindComponent<UIBackgroundControl>(m_animBackground, "Background");
			
			m_btnBack = JalroRio.UITool.FindComponent<UIButton>(_trUIBase, "Common/Anchor_TopRight/BtnBack");
			EventDelegate.Set(m_btnBack.onClick, new EventDelegate(this.OnClickBack));
			m_animBack = JalroRio.UITool.FindComponent<NguiAnim>(m_btnBack);
			
			UILabel[] labels = _trUIBase.GetComponentsInChildren<UILabel>(true);
			// The array is as long as all labels found, but only those named Title Label are
			// stored; 5 labels with 2 titles leave 3 null slots, which ChangeTitleLabel skips.
			m_lblTitle = new UILabel[labels.Length];
			
			for(int i=0; i<labels.Length; ++i)
			{
				if(labels[i].name.Equals("Title Label"))
				{
					m_lblTitle[i] = labels[i];
				}
			}
			
			m_objSelectLayer = JalroRio.UITool.FindGameObject(_trUIBase, "SelectLayer");
			m_objPopupLayer = JalroRio.UITool.FindGameObject(_trUIBase, "Anchor_PopupLayer/PopupLayer");
			
			m_boxcollider.enabled = false;
			
			if(m_animsSelect == null)
			{
				m_animsSelect = m_objSelectLayer.GetComponent<NguiAnimGroup>();
				m_animsSelect.FindAnims();
				// Both groups begin by playing in reverse; ChangeLayerType later plays the chosen
				// one forward.
				m_animsSelect.PlayReverse();
			}
			
			if(m_animsPopup == null)
			{
				m_animsPopup = m_objPopupLayer.GetComponent<NguiAnimGroup>();
				m_animsPopup.FindAnims();
				m_animsPopup.PlayReverse();
			}
		}
	}
	
	
	public override void OnClickBack()
	{
		// While the tutorial manager refuses the click, the callback is not invoked.
		if(!UITutorialManager.ClickUIButton() )
			return;
		
		if(onClickBack != null)
		{
			onClickBack();
		}

	}
	
	public void SetShowBackButton(bool isEnable, bool viewAnim = true)
	{	
		m_viewBackBtn = isEnable;
		m_animBackBtn = viewAnim;
		
		if(m_animBack != null)
		{
			if(m_viewBackBtn)
			{
				// Four cases. Show with animation plays in only if not already in, and show
				// without animation jumps to the last frame. Hide with animation plays out only if
				// currently in, and hide without animation jumps to the first frame.
				if(m_animBackBtn)
				{
					if(!m_animBack.isState)
					{
						m_animBack.PlayForward();
					}
				}
				else
				{
					m_animBack.PlayForwardLastFrame();
				}
			}
			else
			{
				if(m_animBackBtn)
				{
					if(m_animBack.isState)
					{
						m_animBack.PlayReverse();
					}
				}
				else
				{
					m_animBack.PlayForwardFirstFrame();
				}
			}
		}
	}
	
	public void ChangeLayerType(Layer_Type layerType, int index, bool isOverUI = false)
	{
		// Stored before the active check, so a closed layer still applies the request on its next
		// open.
		currentLayerType = layerType;
		currentTitleIndex = index;
		
		if(IsActive)
		{
			if(Call_OnChangeLayerType != null)
			{
				StopCoroutine(Call_OnChangeLayerType);
				Call_OnChangeLayerType = null;
			}
			
			Call_OnChangeLayerType = OnChangeLayerType(layerType, index, isOverUI);
			StartCoroutine(Call_OnChangeLayerType);
		}
	}
	
	private void ChangeTitleLabel(int index)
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
	
	private IEnumerator OnChangeLayerType(Layer_Type layerType, int index, bool isOverUI = false)
	{
		m_boxcollider.enabled = m_useBoxColider;
		
		{
			float waitTime = 0;
			
			// Fades out whichever groups are shown and waits for the longer move-out time;
			// move-out times of 0.3 s and 0.5 s give a 0.5 s wait, and with neither group shown
			// the wait is 0.
			if(m_animsSelect.isState)
			{
				m_animsSelect.PlayReverse();
				waitTime = m_animsSelect.MoveOutTime();
			}
			
			if(m_animsPopup.isState)
			{
				m_animsPopup.PlayReverse();
				waitTime = Mathf.Max(waitTime, m_animsPopup.MoveOutTime());
			}
			
			yield return YieldInsturctionCache.WaitForSeconds(waitTime);
		}
		// Both groups are deactivated before the new one is chosen, so NONE leaves no group
		// visible.
		m_objSelectLayer.SetActive(false);
		m_objPopupLayer.SetActive(false);
		
		
		ChangeTitleLabel(index);
		
		{
			float waitTime = 0;
			
			if(layerType == Layer_Type.SELECT_LAYER)
			{
				m_objSelectLayer.SetActive(true);
				m_animsSelect.PlayForward();
				waitTime = m_animsSelect.MoveInTime();
			}
			else if(layerType == Layer_Type.POPUP_LAYER)
			{
				// Before activation, the popup's layer is set recursively to OverUI or UI,
				// depending on isOverUI.
				if(isOverUI)
				{
					GlobalFunction.RecursiveSetLayer(m_objPopupLayer.transform, LayerMask.NameToLayer("OverUI"));
				}
				else
				{
					GlobalFunction.RecursiveSetLayer(m_objPopupLayer.transform, LayerMask.NameToLayer("UI"));
				}
				m_objPopupLayer.SetActive(true);
				m_animsPopup.PlayForward();
				waitTime = m_animsPopup.MoveInTime();
			}
			
			yield return YieldInsturctionCache.WaitForSeconds(waitTime);
		}
		
		// Clearing the handle and disabling the collider happen only when the coroutine runs to
		// the end; a run stopped midway skips them.
		Call_OnChangeLayerType = null;
		m_boxcollider.enabled = false;
	}
	
	public void SetBackground(UIBackgroundControl.EBackground_Type backType)
	{
		if(IsActive)
		{
			// Repeating the current type returns early; the inactive branch only stores the type
			// for PrevOpen.
			if(currentBGType == backType)
			{
				return;
			}
			ResetBG();
			currentBGType = backType;
			
			m_animBackground.PlayForwardLastFrame();
			
			m_bgControl.SetBackground(backType, true);
		}
		else
		{
			waitBGType = backType;
		}
	}
	
	public void ChangeBackground(UIBackgroundControl.EBackground_Type backType)
	{
		if(IsActive)
		{
			if(currentBGType == backType)
			{
				return;
			}
			
			if(Call_OnChangeBackground != null)
			{
				StopCoroutine(Call_OnChangeBackground);
				Call_OnChangeBackground = null;
			}
			
			Call_OnChangeBackground = OnChangeBackground(backType);
			StartCoroutine(Call_OnChangeBackground);
		}
		else
		{
			SetBackground(backType);
		}
	}
	
	private IEnumerator OnChangeBackground(UIBackgroundControl.EBackground_Type backType)
	{
		// Animates the current background out only when it is active and shown, then swaps it
		// through SetBackground and plays the background forward again.
		if(m_animBackground.gameObject.activeSelf && m_animBackground.isState)
		{
			m_animBackground.PlayReverse();
			yield return YieldInsturctionCache.WaitForSeconds(m_animBackground.MoveOutTime());
		}
		
		SetBackground(backType);
		
		if(m_animBackground.gameObject.activeSelf)
		{
			m_animBackground.PlayForward();
		}
		
		Call_OnChangeBackground = null;
	}
}
