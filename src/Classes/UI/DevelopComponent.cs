/*
 * On Start, deactivates its own GameObject when DevelopView is true and activates it otherwise;
 * later changes to the flag do nothing.
 */
using UnityEngine;

public class DevelopComponent : MonoBehaviour
{
	private Transform m_trans;

	public bool DevelopView = true;

	private Transform trans
	{
		get
		{
			if (this.m_trans == null)
			{
				this.m_trans = base.transform;
			}
			return this.m_trans;
		}
	}

	private void Start()
	{
		if (this.trans == null)
		{
			return;
		}
		this.trans.gameObject.SetActive(!this.DevelopView);
	}
}
