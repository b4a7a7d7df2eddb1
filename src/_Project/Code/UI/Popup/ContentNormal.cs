/*
 * Popup content that only shows a message. LoadPrefab instantiates the prefab under the given
 * parent and binds a new instance to it, and SetData writes args[0] into the label found on first
 * use.
 */
using System;
using UnityEngine;
using JalroRio;

namespace UIPopup
{
	public class ContentNormal : IContent
	{
		private Transform m_trTarget;

		private Boolean m_init;

		private UILabel m_lblMessage;

		public ContentNormal()
		{
		}

		public static IContent LoadPrefab(Transform parent)
		{
			if (parent == null) {
				return null;
			}

			GameObject parent2 = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, "Popup/ContentNormal");
			parent2.transform.parent = parent;
			parent2.transform.localPosition = Vector3.zero;
			parent2.transform.localRotation = Quaternion.identity;
			parent2.transform.localScale = Vector3.one;

			IContent content = new ContentNormal();
			content.SetTransform(parent2.transform);

			return content;
		}

		public void SetTransform(Transform trans)
		{
			this.m_trTarget = trans;
		}

		public EventDelegate.Parameter OkParameter()
		{
			return null;
		}

		/// <summary>
		/// Has no effect if no target is bound; any arguments after the message are ignored.
		/// </summary>
		public void SetData(params object[] args)
		{
			if (m_trTarget == null) {
				return;
			}

			Init();

			m_lblMessage.text = args[0] as string;
		}

		private void Init()
		{
			// The m_init flag limits the label lookup to the first call.
			if (m_init.Equals(false)) {
				m_init = true;
				m_lblMessage = UITool.FindComponent<UILabel>(m_trTarget, "lblMessage");
			}
		}

		public void Refresh()
		{
		}
	}
}
