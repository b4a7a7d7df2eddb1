/*
 * Shows a minion card and a cooldown fill that Summon restarts and Update advances from 0 to 1
 * over the given seconds. The gauge hides whenever the widget is enabled, and Release stops the
 * fill and destroys the widget.
 */
using UnityEngine;

public class UIHUDBarrack : MonoBehaviour
{
	public GameObject guage;
	public UISprite gaugeSprite;
	public UICard.UIMinionInfo minion;
	
	string uidx;
	bool reload = false;
	float deltatime;
	float maxtime;
	
	void OnEnable()
	{
		this.SetGuageEnable(false);
	}
	
	public void SetMinion(int unitIdx)
	{
		if (this.minion != null)
		{
			this.minion.SetData(unitIdx, false, 1);
		}
	}
	
	public void SetGuageEnable(bool activate)
	{
		this.guage.SetActive(activate);
	}
	
	public void Summon(float waitseconds)
	{
		this.maxtime = waitseconds;
		this.deltatime = 0f;
		this.gaugeSprite.fillAmount = 0f;
		this.reload = true;
		
		this.SetGuageEnable(true);
	}
	
	void Update()
	{
		if (this.reload == true)
		{
            this.deltatime += Time.deltaTime;
            float fillAmount = this.deltatime / this.maxtime;
			this.gaugeSprite.fillAmount = fillAmount;
			
			// Clamps the last frame's overshoot to exactly 1.
			if (this.maxtime <= this.deltatime)
			{
				this.gaugeSprite.fillAmount = 1f;
				this.reload = false;
			}
		}
	}
	
	public void Release()
	{
		this.reload = false;
		Destroy(this.gameObject);
	}
}
