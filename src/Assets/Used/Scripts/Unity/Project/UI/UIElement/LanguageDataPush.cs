/*
 * Fills the attached UILabel with text looked up by key in TableDefineString every time the object
 * is enabled, turning literal "\n" sequences into line breaks, then resizes through UIResize. The
 * label and table are fetched lazily and cached. A missing table or a failing lookup leaves the
 * label empty.
 */
using UnityEngine;
using JalroRio;

[RequireComponent(typeof(UILabel))]
public class LanguagePush : MonoBehaviour
{
	public string key;

	private UILabel m_label;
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
	private TableDefineString m_tableDefineString;
	/// <summary>
	/// Cached only once non-null, so a table that loads later is picked up by a later UpdateLabel.
	/// </summary>
	private TableDefineString tableDefineString
	{
		get
		{
			if (m_tableDefineString == null)
			{
				m_tableDefineString = SingletonBase<TableManager>.Instance.Get<TableDefineString>();
			}
			return m_tableDefineString;
		}
	}

	void OnEnable()
	{
		UpdateLabel();
	}

	public void UpdateLabel()
	{
		if (tableDefineString == null)
		{
			if (label != null)
			{
				label.text = string.Empty;
			}

			Debug.LogFormat("{0} {1} || Unload Table Data", gameObject.name, key);
			return;
		}

		try
		{
			string value = tableDefineString.GetValue(key);
			if (string.IsNullOrEmpty(value))
			{
				label.text = string.Empty;
			}
			else
			{
				label.text = value.Replace("\\n", "\n");
			}
		}
		catch (System.Exception e)
		{
			Debug.LogFormat("{0} {1} || {2}", gameObject.name, key, e.ToString());
			label.text = string.Empty;
		}

		UIResize.UpdateResize(transform);
	}
}
