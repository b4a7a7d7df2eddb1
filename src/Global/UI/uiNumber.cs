/*
 * Animates a numeric label. Set shows a value at once, while AddValue and MinusValue change the
 * target. Update then counts the displayed number from its old value to the target over delayTime,
 * clamps it to 0..maxValue and shrinks the label back with a scale tween.
 */
using JalroRio;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UINumber : MonoBehaviour
{
	private enum CalType
	{
		NONE,
		ADD_MINUS,
		MAX_UP
	}

	private CalType calType;

	private UILabel m_label;

	private TweenScale m_tweenScale;

	private double totalValue;

	private double nowValue;

	private double maxValue;

	private float flowtime;

	private float delayTime = 1f;

	private UILabel label
	{
		get
		{
			if (m_label == null)
			{
				m_label = GetComponent<UILabel>();
			}
			return m_label;
		}
	}

	private TweenScale tweenScale
	{
		// Each read calls TweenScale.Begin on this object again, and callers then overwrite from,
		// to and duration.
		get
		{
			m_tweenScale = TweenScale.Begin(base.gameObject, 0.2f, Vector3.one);
			return m_tweenScale;
		}
	}

	public void Set(double _sum, double _max = 0.0)
	{
		totalValue = (nowValue = _sum);
		maxValue = _max;
		label.text = _sum.ToString("#,0");
	}

	public void AddValue(double addvalue, double maxvalue = 0.0, float pdelayTime = 1f)
	{
		// A maxvalue of 0 keeps the previous cap here, unlike MinusValue, which always replaces
		// it.
		if (maxvalue > 0.0)
		{
			maxValue = maxvalue;
		}
		tweenScale.from = Vector3.one;
		tweenScale.to = new Vector3(1.1f, 1.1f, 1f);
		tweenScale.duration = 0.15f;
		tweenScale.PlayForward();
		base.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
		totalValue += addvalue;
		calType = CalType.ADD_MINUS;
		delayTime = pdelayTime;
	}

	public void MinusValue(double minusvalue, double maxvalue = 0.0, float pdelayTime = 1f)
	{
		base.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
		totalValue -= minusvalue;
		calType = CalType.ADD_MINUS;
		delayTime = pdelayTime;
		maxValue = maxvalue;
	}

	private void OnEnable()
	{
		if (label != null)
		{
			label.transform.localScale = Vector3.one;
		}
	}

	private void Update()
	{
		if (calType == CalType.ADD_MINUS)
		{
			CalUpdate();
		}
	}

	private void CalUpdate()
	{
		flowtime += Time.deltaTime;
		if (flowtime < delayTime)
		{
			// Mathf.Lerp clamps t to 0..1, so the count reaches its target after one second:
			// counting from 100 to 150 shows 125 at half a second. Passing maxValue pushes
			// flowtime past delayTime, so the next frame finishes.
			double num = Lerp(nowValue, totalValue, flowtime);
			label.text = num.ToString("#,0");
			if (num > maxValue)
			{
				flowtime += delayTime;
			}
			return;
		}
		calType = CalType.NONE;
		// The final value is clamped to 0..maxValue, so a maxValue of 0 shows 0.
		nowValue = Mathf.Clamp((float)totalValue, 0f, (float)maxValue);
		label.text = nowValue.ToString("#,0");
		flowtime = 0f;
		tweenScale.from = new Vector3(1.1f, 1.1f, 1f);
		tweenScale.to = Vector3.one;
		tweenScale.duration = 0.15f;
		tweenScale.PlayForward();
	}

	private double Lerp(double a, double b, float t)
	{
		float num = 0f;
		float num2 = (float)(b - a);
		float num3 = Mathf.Lerp(num, num2, t);
		return a + (double)num3;
	}
}
