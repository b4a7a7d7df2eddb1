/*
 * Item that starts dragging only after being held PressTime seconds; a release ends the drag at
 * once, and releasing before the hold time still calls SetDragOn(false).
 */
using UnityEngine;

public class UIDragPressItem : UIDragItem
{
	public float PressTime = 0.5f;

	private bool m_draging;

	private bool m_pressing;

	private float m_pressDeltaTime;

	private void Update()
	{
		if (!this.m_draging && this.m_pressing)
		{
			this.m_pressDeltaTime += Time.deltaTime;
			if (this.m_pressDeltaTime >= this.PressTime)
			{
				this.SetDragOn(true);
			}
		}
	}

	protected override void OnPress(bool isDown)
	{
		this.m_pressing = isDown;
		this.m_pressDeltaTime = 0f;
		if (!this.m_pressing)
		{
			this.SetDragOn(false);
		}
	}

	private void OnDragStart()
	{
		this.m_draging = true;
	}

	private void OnDragEnd()
	{
		this.m_draging = false;
	}
}
