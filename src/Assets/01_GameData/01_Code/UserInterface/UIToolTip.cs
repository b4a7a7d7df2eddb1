/*
 * Pops up a tooltip at a world position, either as a text box or as a lab attribute slot. It keeps
 * the tooltip on screen, plays its open animation, and closes it after a delay or when it loses
 * selection. Activate reads the arguments, fills one of the two panels, positions it, and starts
 * WaitClose, which runs CheckScreen after a frame, waits, and calls Close. Close plays the closing
 * animation and then asks UIManager to hide the tooltip. Each path that starts a timer first stops
 * the running coroutines, so at most one close runs at a time.
 */
using JalroRio;
using System.Collections;
using UnityEngine;

public class UIToolTip : UIBase
{
	public enum ToolTipType
	{
		NORMAL,
		LAB_ATTR
	}

	// 컴포넌트 변수----------------
	private Transform trans;
	private UIEventTrigger m_trigger;
	private UIWidget m_widget;

	private UISprite m_imgBackground;
	private GameObject m_objDeco;		// HERO & LEGEND 이미지.
	private GameObject m_objGlow;		// glow 이미지 오브젝트;
	private UILabel m_lblTitle;
	private UILabel m_lblExplain;
	
	private UIRoot m_uiRoot;

	// 일반 ToopTip
	private GameObject m_normal;

	// AttributeSlot을 사용한 LabAttr ToopTip
	private GameObject m_labAttr;
	private UIArmy_UnitLabAttrSlot m_attrSlot;
	//-------------------------------
	
	private UIRoot uiRoot
	{
		get {
			if(m_uiRoot == null)
			{
				m_uiRoot = SingletonBase<UIManager>.Instance.GetComponent<UIRoot>();
			}
			return m_uiRoot;
		}
	}

	protected override void Init()
	{
		if(IsInit.Equals(false))
		{
			base.Init();

			trans = transform.FindChild("Anim");
			m_widget = JalroRio.UITool.FindComponent<UIWidget>(trans);
			// The trigger is added at runtime so that selection events reach OnFocusOn and
			// OnFocusOut.
			m_trigger = trans.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Set(m_trigger.onSelect, new EventDelegate(OnFocusOn));
			EventDelegate.Set(m_trigger.onDeselect, new EventDelegate(OnFocusOut));

			// 일반 ToopTip
			m_normal		= JalroRio.UITool.FindGameObject(trans, "Normal");
			Transform normalTrans	= m_normal.transform;
			m_imgBackground	= JalroRio.UITool.FindComponent<UISprite>(normalTrans, "Background");
			m_objDeco		= JalroRio.UITool.FindGameObject(normalTrans, "Deco");
			m_objGlow		= JalroRio.UITool.FindGameObject(normalTrans, "imgGlow");
			m_lblTitle		= JalroRio.UITool.FindComponent<UILabel>(normalTrans, "lblTitle");
			m_lblExplain	= JalroRio.UITool.FindComponent<UILabel>(normalTrans, "lblExplain");

			// AttributeSlot을 사용한 LabAttr ToopTip
			m_labAttr = JalroRio.UITool.FindGameObject(trans, "LabAttr");
			// One attribute slot is instantiated under the LabAttr panel and reused by every
			// activation.
			GameObject slot = ResourceLoader.GetPrefab(ResourceLoader.DATA.UI, "AttributeSlot") as GameObject;
			slot = NGUITools.AddChild(m_labAttr, slot);
			m_attrSlot = slot.GetComponent<UIArmy_UnitLabAttrSlot>();
		}
	}

	/*
	 * args[0] = pivot;
	 * args[1] = target;
	 * args[2] = offset;
	 * args[3] = title value;
	 * args[4] = explain value;
	 * args[5] = close delay;
	 * */
	internal override void Activate(params object[] args)
	{
		base.Activate(args);
		Init();

		UIWidget.Pivot pivot = (UIWidget.Pivot)args[0];
		Vector3 target = (Vector3)args[1];
		Vector3 offset = (Vector3)args[2];
		string title = args[3] as string;
		string explain = args[4] as string;
		// The cast needs a boxed float, so a whole-number argument such as 2 throws.
		float closeTime = (float)args[5];

		// 일반 defulat ToolTip
		ToolTipType ttType = ToolTipType.NORMAL;
		// 속성ToolTip
		if(args.Length > 6)
		{
			// args[6] is optional; without it, the text tooltip is used.
			ttType = (ToolTipType)args[6];
		}

	
		// Both panels are hidden first so that only the chosen one shows.
		m_normal.SetActive(false);
		m_labAttr.SetActive(false);
			
		switch(ttType)
		{
			case ToolTipType.LAB_ATTR:
				m_labAttr.SetActive(true);
				
				int minion_idx = 0;
				if(args.Length > 7)
				{
					// args[7], when present, picks the minion whose attribute is shown; otherwise
					// index 0 is used.
					minion_idx = (int)args[7];
				}
				
				UserDataManager.Users_Minion.LabAttribute labAttribute = null;
				TableUnitLabAttr.Data tableUnitLabAttributeData = null;
				GlobalFunction.GetMinionAttributeData(minion_idx, ref labAttribute, ref tableUnitLabAttributeData);
				m_attrSlot.SelectAttr(labAttribute);
				break;
			case ToolTipType.NORMAL:
			default:
				m_normal.SetActive(true);
				// A lone title or a lone explanation goes into the explanation label with the
				// title hidden. The background is always the MAX style.
				if(string.IsNullOrEmpty(title))
				{
					SetString(string.Empty, explain);
					SetBackground(Global.DEF_UNIT_RARITY_TYPE.MAX);
				}
				else if(string.IsNullOrEmpty(explain))
				{
					SetString(string.Empty, title);
					SetBackground(Global.DEF_UNIT_RARITY_TYPE.MAX);
				}
				else
				{
					SetString(title, explain);
					SetBackground(Global.DEF_UNIT_RARITY_TYPE.MAX);
				}
				break;
		}

		m_widget.pivot = pivot;
		m_widget.ResizeCollider();
		trans.position = target;
		trans.localPosition += offset;
		// Selecting the trigger means a later click elsewhere deselects it, which closes the
		// tooltip through OnFocusOut.
		UICamera.selectedObject = m_trigger.gameObject;
		StopAllCoroutines();
		StartCoroutine(WaitClose(closeTime));
	}

	internal override void Deactivate()
	{
		// Stops a pending close so it cannot run after deactivation.
		StopAllCoroutines();
		base.Deactivate();
	}

	private void SetString(string title, string explain)
	{
		m_lblTitle.text = title;
		m_lblExplain.text = explain;

		if(string.IsNullOrEmpty(title))
		{
			m_lblTitle.enabled = false;
			// Without a title, the explanation fills the box with 10-unit margins; with a title,
			// its top margin grows to 50 to leave room.
			m_lblExplain.SetAnchor(0f, 10, 0f, 10, 1f, -10, 1f, -10);
		}
		else
		{
			m_lblTitle.enabled = true;
			m_lblExplain.SetAnchor(0f, 10, 0f, 10, 1f, -10, 1f, -50);
		}
	}

	private void SetBackground(Global.DEF_UNIT_RARITY_TYPE rarity)
	{
		string spriteName = string.Empty;
		switch(rarity)
		{
			case Global.DEF_UNIT_RARITY_TYPE.EMPTY:
			case Global.DEF_UNIT_RARITY_TYPE.NORMAL:
				spriteName = "Frame_Function_Normal";
				break;
			case Global.DEF_UNIT_RARITY_TYPE.RARE:
				spriteName = "Frame_Function_Seniority";
				break;
			case Global.DEF_UNIT_RARITY_TYPE.HERO:
				spriteName = "Frame_Function_Hero";
				break;
			case Global.DEF_UNIT_RARITY_TYPE.LEGEND:
				spriteName = "Frame_Function_Legend";
				break;
			default:
				spriteName = "Frame_Rect_75Black";
				break;
		}

		m_imgBackground.spriteName = spriteName;
		// MAX falls through to the default frame and is the only rarity that shows the decoration
		// and glow.
		m_objDeco.SetActive(rarity == Global.DEF_UNIT_RARITY_TYPE.MAX);
		m_objGlow.SetActive(rarity == Global.DEF_UNIT_RARITY_TYPE.MAX);
	}

	private void OnFocusOn()
	{

	}

	private void OnFocusOut()
	{
		StopAllCoroutines();
		StartCoroutine(Close());
	}

	private IEnumerator CheckScreen(int count = 0)
	{
		if(count > 10)
		{
			yield break;
		}
		
		// Widget bounds padded by 10 on every side: x is centered on the widget, and y runs from
		// -10 to height + 10.
		Rect image = new Rect(m_widget.width / -2.0f - 10, -10, m_widget.width + 20, m_widget.height + 20);
		
		Vector3 localPos = trans.localPosition;
		float maxWid = 0;
		float maxHig = 0;
		
		if (uiRoot.fitWidth) 
		{
			// Half the screen size in UI units. With fitWidth, a manualWidth of 1280 on a
			// 1920x1080 screen gives an aspect of 0.5625, so the limits are 640 by 360.
			float aspectRatio = (float)Screen.height / (float)Screen.width;
			maxWid = uiRoot.manualWidth / 2.0f;
			maxHig = (uiRoot.manualWidth * aspectRatio) / 2.0f;
		}
		else
		{
			float aspectRatio = (float)Screen.width / (float)Screen.height;
			maxWid = (uiRoot.manualHeight * aspectRatio) / 2.0f;
			maxHig = uiRoot.manualHeight / 2.0f;
		}
		
		float minWid = maxWid * -1;
		float minHig = maxHig * -1;
		
		bool overLeft	= localPos.x + image.xMin < minWid;
		bool overRight	= localPos.x + image.xMax > maxWid;
		bool overTop	= localPos.y + image.yMax > maxHig;
		bool overBottom = localPos.y + image.yMin < minHig;
		
		// Shifts the tooltip back inside the overflowing edge; left is checked before right, and
		// top before bottom.
		if(overLeft)
		{
			localPos.x = minWid - image.xMin;
			trans.localPosition = localPos;
		}
		else if(overRight)
		{
			localPos.x = maxWid - image.xMax;
			trans.localPosition = localPos;
		}

		if(overTop)
		{
			localPos.y = maxHig - image.yMax;
			trans.localPosition = localPos;
		}
		else if(overBottom)
		{
			localPos.y = minHig - image.yMin;
			trans.localPosition = localPos;
		}

		// If it overflows both sides, the width is reset from the screen width and the check runs
		// again as a nested coroutine. count ends the checks after 11 passes.
		if((overLeft && overRight) == true)
		{
			m_widget.width = Screen.width - 20;
			
			++count;
			yield return CheckScreen(count);
		}
		else if(overTop && overBottom)
		{
			// Overflowing both top and bottom widens the widget by 20 and checks again.
			m_widget.width = m_widget.width + 20;
			
			++count;
			yield return CheckScreen(count);
		}
	}

	private IEnumerator WaitClose(float closeTime)
	{
		// toolTip의 크기변경으로 화면에서 벗어나는 것을 방지하기 위한 대기
		yield return YieldInsturctionCache.WaitForEndOfFrame;
		yield return CheckScreen();
		yield return YieldInsturctionCache.WaitForEndOfFrame;

		PlayAnim(true, true);
		// After the open animation starts, the tooltip stays up for closeTime seconds.
		yield return YieldInsturctionCache.WaitForSeconds(closeTime);

		yield return Close();
	}

	private IEnumerator Close()
	{
		// Plays the closing animation only if the tooltip is currently shown.
		if(GetAnim().isState)
		{
			PlayAnim(false);
		}

		// UIMgr에서 remove처리시 구분하기 위한 타입.
		ToolTipType ttType = ToolTipType.NORMAL;
		yield return YieldInsturctionCache.WaitForSeconds(GetAnimTime(false));

		// Hides the tooltip through UIManager once the animation time has passed; the other
		// arguments are default values.
		SingletonBase<UIManager>.Instance.ShowToolTip(
			false,
			UIWidget.Pivot.Center,
			default(Vector3),
			default(Vector3),
			string.Empty,
			string.Empty,
			2.0f,
			ttType,
			0);
	}
}
