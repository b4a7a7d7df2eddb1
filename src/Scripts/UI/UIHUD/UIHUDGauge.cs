/*
 * Sets a fill sprite to cur/max and shows it only for ratios strictly between 0 and 1; for
 * example, 10 of 10 fills fully but hides the object.
 */
using UnityEngine;
using JalroRio;

public class UIHUDGauge : MonoBehaviour
{
	public UISprite bgSprite;
	public UISprite gaugeSprite;
	
	private GameObject go;
	
	private float anitime = 0.7f;

	void Awake()
	{
		this.go = this.gameObject;
	}

	public void UpdateGauge(int curValue, int maxValue)
	{
		float rate = (float)curValue / (float)maxValue;

		if (rate > 0f && rate < 1f)
		{
			this.gaugeSprite.fillAmount = rate;
			
			if (this.go != null)
			{
				this.go.SetActive(true);
			}
		}
		else
		{
			this.gaugeSprite.fillAmount = rate;

			if (this.go != null)
			{
				this.go.SetActive(false);
			}
		}
	}
}
