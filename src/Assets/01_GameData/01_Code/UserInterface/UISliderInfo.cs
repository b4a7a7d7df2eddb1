/*
 * Shows a count as a label and a progress slider, optionally with an item icon, and animates
 * changes to that count. Set and SetMinion store the current and maximum values and redraw at once
 * through UpdateData. AddValue, AddRewardMinion and MinusValue instead store a target in
 * totalValue and a final fill in SliderValue, then switch calType so that Update calls CalUpdate
 * each frame until the count reaches the target. Init must run before the label and slider are
 * used; Awake, Set and SetMinion call it, but the add and minus methods do not.
 */
using UnityEngine;
using System.Collections;

public class UISliderInfo : MonoBehaviour
{
	/// <summary>
	/// Update acts only on ADD_MINUS, which the add and minus methods set and CalUpdate clears when
	/// the count animation ends.
	/// </summary>
	enum CalType
	{
		NONE,
		ADD_MINUS,
		MAX_UP
	}
	public enum INFOTYPE
	{
		[Tooltip("[?,???] 방식으로 노출할때")]NORMAL, 
		[Tooltip("[?? / ??] 방식으로 노출할때")]DOUBLE,
		[Tooltip("[??%] 방식으로 노출할때")]PERCENT
	}

	private Transform transResource = null;
	private CalType calType = CalType.NONE;
	public INFOTYPE infoType = INFOTYPE.NORMAL;
	/// <summary>
	/// When true, the count may pass maxValue: the final value is not clamped, and the fill ratio
	/// divides by the larger of the value and the maximum.
	/// </summary>
	public bool maxOver = false;
	public Global.EDEF_ITEM_TYPE itemType = Global.EDEF_ITEM_TYPE.NONE;
	public int itemIndex = -1;
	public UISprite m_imgIcon;
	public UISlider slider;
	public UILabel label;
	public UILabel m_lblMaxValue;

	private NguiAnimSystem valueAnim;
	private NguiAnimSystem maxValueAnim;

	private int totalValue;
	private int nowValue;
	private int maxValue;
	private float SliderValue;

	private float flowtime;
	private float delayTime = 1.0f;

	private TweenScale tweenScale;

	private void Init()
	{
		// transResource doubles as the run-once flag, so repeated calls from Awake and Set do the
		// lookups only once.
		if(transResource == null)
		{
			transResource = transform;

			m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(transResource.FindChild("group/icon"));
			slider = JalroRio.UITool.FindComponent<UISlider>(transResource.FindChild("group/Slider"));
			
			if(label == null)
				label = JalroRio.UITool.FindComponent<UILabel>(transResource.FindChild("group/Label"));

			m_lblMaxValue	= JalroRio.UITool.FindComponent<UILabel>(	   transResource.FindChild("group/lblMaxValue"));

			valueAnim		= JalroRio.UITool.FindComponent<NguiAnimSystem>(label);
			maxValueAnim	= JalroRio.UITool.FindComponent<NguiAnimSystem>(m_lblMaxValue);

			// Ruby and honor point sliders keep their foreground sprite type; every other item
			// type gets a horizontal fill.
			if(	itemType != Global.EDEF_ITEM_TYPE.RUBY &&
				itemType != Global.EDEF_ITEM_TYPE.RUBY_BUY &&
				itemType != Global.EDEF_ITEM_TYPE.RUBY_FREE &&
				itemType != Global.EDEF_ITEM_TYPE.HONOR_POINT &&
				slider != null)
			{
				UISprite sp = (slider.foregroundWidget as UISprite);
				if(sp != null)
				{
					sp.type = UIBasicSprite.Type.Filled;
					sp.fillDirection = UIBasicSprite.FillDirection.Horizontal;
				}
			}

			// Starts with the current value shown and the maximum label hidden, which is the
			// resting state that ViewMaxValue returns to.
			if(valueAnim != null)		valueAnim.PlayForward();
			if(maxValueAnim != null)	maxValueAnim.PlayReverse();
			
			UpdateData();
		}
	}

	void Awake()
	{
		Init();
	}

	void OnEnable()
	{
		if(label != null)
			label.transform.localScale = Vector3.one;
	}

	private void UpdateData()
	{
		if(m_imgIcon != null)
		{
			string atlasName = string.Empty;
			string spriteName = string.Empty;
			spriteName = GlobalFunction.GetItemSpriteName(itemType, itemIndex, ref atlasName, false);

			m_imgIcon.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(atlasName);
			m_imgIcon.spriteName = spriteName;
		}

		switch(infoType)
		{
			case INFOTYPE.NORMAL:
				if(label != null)
				{
					label.text = nowValue.ToString("#,0");
				}
				if(m_lblMaxValue != null)
				{
					m_lblMaxValue.text = maxValue.ToString("#,0");

					LanguagePush lblPush = JalroRio.UITool.FindComponent<LanguagePush>(m_lblMaxValue, "lblPush");
					if(lblPush != null)
					{
						lblPush.UpdateLabel();
					}
				}
				break;
			case INFOTYPE.PERCENT:
				if(label != null)
				{
					// A zero maximum shows as 100 percent instead of dividing by zero.
					if(maxValue == 0)
					{
						label.text = string.Format(GlobalFunction.GetString(10080022), 100.ToString("#,0"));
					}
					else
					{
						// For example, 37 of 50 gives 74, and the "#,0" format rounds to a whole
						// number.
						float percent = (float)nowValue / (float)maxValue * 100.0f;
						label.text = string.Format(GlobalFunction.GetString(10080022), percent.ToString("#,0"));
					}
				}
				if(m_lblMaxValue != null)
				{
					m_lblMaxValue.text = string.Empty;
				}
				break;
			case INFOTYPE.DOUBLE:
				if(label != null)
				{
					label.text = string.Format(GlobalFunction.GetString(10080024), nowValue.ToString("#,0"), maxValue.ToString("#,0"));
				}
				if(m_lblMaxValue != null)
				{
					m_lblMaxValue.text = string.Empty;
				}
				break;
		}

		// The slider fill follows nowValue on each redraw, so it moves along with the counting
		// animation.
		JalroRio.UITool.SetValue(slider as UIProgressBar, (float)nowValue, maxValue);
	}

	public void ViewMaxValue()
	{
		StopAllCoroutines();
		StartCoroutine(Coroutine_ViewMaxValue());
	}

	private IEnumerator Coroutine_ViewMaxValue()
	{
		if(infoType.Equals(INFOTYPE.NORMAL) == true)
		{
			if(m_lblMaxValue != null)
			{
				float animTime = 0.0f;

				if(valueAnim != null && valueAnim.isState == true)
				{
					valueAnim.PlayReverse();
					animTime = valueAnim.MoveOutTime();
				}
				if(maxValueAnim != null && maxValueAnim.isState == false)
				{
					maxValueAnim.PlayForward();
					animTime = Mathf.Max(animTime, maxValueAnim.MoveInTime());
				}
				// The maximum stays visible for two seconds after the longer of the two
				// transitions.
				yield return YieldInsturctionCache.WaitForSeconds(animTime + 2.0f);

				if(valueAnim != null)		valueAnim.PlayForward();
				if(maxValueAnim != null)	maxValueAnim.PlayReverse();
			}
		}
	}

	public void Set(int _sum, int _max = 0)
	{
		Init();

		nowValue = _sum;
		maxValue = _max;

		UpdateData();
	}

	public void SetMinion(int _sum, int _max = 0)
	{
		Init();

		nowValue = _sum;
		maxValue = _max;

		infoType = INFOTYPE.DOUBLE;

		UpdateData();
	}

	public void AddValue(int addvalue, int maxvalue = 0)
	{
		if(maxvalue > 0)
			maxValue = maxvalue;

		// Pops the label up to 110 percent scale; CalUpdate tweens it back when counting ends.
		tweenScale = TweenScale.Begin(label.gameObject, 0.2f, Vector3.one);
		tweenScale.from = Vector3.one;
		tweenScale.to = new Vector3(1.1f, 1.1f, 1f);
		tweenScale.duration = 0.15f;
		tweenScale.PlayForward();

		label.transform.localScale = new Vector3(1.1f, 1.1f, 1f);

		totalValue = addvalue + nowValue;
		SliderValue = Mathf.Clamp((float)(addvalue + nowValue) / maxValue, 0.0f, 1.0f);
		calType = CalType.ADD_MINUS;
		delayTime = 1.0f;
		
	}

	public void AddRewardMinion(int addvalue)
	{
		infoType = INFOTYPE.DOUBLE;

		tweenScale = TweenScale.Begin(label.gameObject, 0.2f, Vector3.one);
		tweenScale.from = Vector3.one;
		tweenScale.to = new Vector3(1.1f, 1.1f, 1f);
		tweenScale.duration = 0.15f;
		tweenScale.PlayForward();

		label.transform.localScale = new Vector3(1.1f, 1.1f, 1f);

		totalValue = addvalue + nowValue;
		if(maxOver)
		{
			float val = (float)(addvalue + nowValue);
			// With maxOver, 8 plus 5 against a maximum of 10 gives 13 / 13, so the bar reads full
			// instead of going past 1.
			SliderValue = Mathf.Clamp(val / (val > maxValue ? val : maxValue), 0.0f, 1.0f);
		}
		else
		{
			SliderValue = Mathf.Clamp((float)(addvalue + nowValue) / maxValue, 0.0f, 1.0f);
		}
		calType = CalType.ADD_MINUS;
		delayTime = 1.0f;
	}

	public void MinusValue(int minusvalue, int maxvalue = 0)
	{
		label.transform.localScale = new Vector3(1.1f, 1.1f, 1f);

		totalValue = nowValue - minusvalue;
		if(maxOver)
		{
			float val = (float)(nowValue - minusvalue);
			// This branch divides by the maximum held before the call, because maxValue is only
			// replaced at the end.
			SliderValue = Mathf.Clamp(val / (val > maxValue ? val : maxValue), 0.0f, 1.0f);
		}
		else
		{
			SliderValue = Mathf.Clamp((float)(nowValue - minusvalue) / maxvalue, 0.0f, 1.0f);
		}
		calType = CalType.ADD_MINUS;
		delayTime = 1.0f;
		maxValue = maxvalue;
	}

	void Update()
	{
		switch(calType)
		{
			case CalType.ADD_MINUS:		CalUpdate();		break;
		}
	}

	private void CalUpdate()
	{
		flowtime += Time.deltaTime;

		if(flowtime < delayTime)
		{
			// Lerps from the current value rather than the starting value, so each frame covers a
			// share of what remains. From 0 toward 100, a frame at 0.1 s gives 10 and a frame at
			// 0.2 s gives 10 + 18 = 28; the int cast truncates.
			nowValue = (int)Mathf.Lerp(nowValue, totalValue, flowtime);
			UpdateData();

			if(maxOver.Equals(false))
			{
				// Pushing flowtime past delayTime ends the animation on the next frame once the
				// count passes the maximum.
				if(nowValue > maxValue)
					flowtime += delayTime;
			}
		}
		else
		{
			calType = CalType.NONE;

			// Without maxOver, the final count is held within 0 to maxValue.
			if(maxOver)
				nowValue = totalValue;
			else
				nowValue = Mathf.Clamp(totalValue, 0, maxValue);
			UpdateData();
			flowtime = 0;


			// Set after UpdateData so the precomputed fill replaces the one UpdateData just gave
			// the slider.
			slider.value = SliderValue;
			SliderValue = 0;

			tweenScale = TweenScale.Begin(label.gameObject, 0.2f, Vector3.one);
			tweenScale.from = new Vector3(1.1f, 1.1f, 1f);
			tweenScale.to = Vector3.one;
			tweenScale.duration = 0.15f;
			tweenScale.PlayForward();
		}
	}

	public int Value
	{
		get { return nowValue; }
	}

	public int MaxValue
	{
		get { return maxValue; }
	}
}
