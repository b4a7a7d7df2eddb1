/*
 * A node in a character tree whose children are keyed by char, with a flag callers set on nodes.
 * AddChild reuses an existing child for the same char, so repeated prefixes share nodes.
 */
using System;
using System.Collections;

namespace Filter
{
	public class FilterNode
	{
		private bool m_IsLeafNode;

		private Hashtable m_Hash = new Hashtable();

		public bool IsLeafNode
		{
			get
			{
				return this.m_IsLeafNode;
			}
			set
			{
				this.m_IsLeafNode = value;
			}
		}

		public FilterNode AddChild(char ch)
		{
			FilterNode filterNode = this.FindChild(ch);
			if (filterNode == null)
			{
				filterNode = new FilterNode();
				this.m_Hash.Add(ch, filterNode);
			}
			return filterNode;
		}

		/// <summary>
		/// Scans the keys linearly, comparing each boxed char with Equals; returns null when no
		/// child matches.
		/// </summary>
		public FilterNode FindChild(char ch)
		{
			IEnumerator enumerator = this.m_Hash.Keys.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					if (current.Equals(ch))
					{
						return this.m_Hash[current] as FilterNode;
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}
	}
}
