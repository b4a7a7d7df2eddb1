/*
 * Wraps a Transform for slot helpers that are plain objects, not components; Active reads false
 * and ignores writes until Init sets a target.
 */
using UnityEngine;

namespace UIComponent
{
	public class UIComponentSlotBase
	{
		protected Transform m_target;

		public Transform Target
		{
			get { return m_target; }
		}

		public bool Active
		{
			get
			{
				return m_target != null ?
					m_target.gameObject.activeSelf
					: false;
			}
			set
			{
				if(m_target != null)
				{
					m_target.gameObject.SetActive(value);
				}
			}
		}

		public virtual void Init(Transform target)
		{
			m_target = target;
		}

		public virtual void Init(GameObject target)
		{
			Init(target.transform);
		}
	}
}
