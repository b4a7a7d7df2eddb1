/*
 * Each widget keeps the value given to Set in a field, and Render writes it out, so Render can be
 * called again to refresh. A widget that was not assigned in the Inspector is looked up on the
 * first render, mostly by child name. The attribute and skill widgets parse an index from the text
 * and read the table row, and the skill widget also reads the user's skill level.
 */
using UnityEngine;
using JalroRio;

// The avatar info widgets (IStatType) that the avatar screens fetch with GetComponent: each shows one value.

/// <summary>한 줄 글자 (이름, 설명, 레벨) : 같은 오브젝트의 라벨</summary>
public class AvatarText_Type : MonoBehaviour, IStatType
{
	public UILabel m_lblText;
	string m_text = string.Empty;

	public void Set(string text)
	{
		m_text = text;
		Render();
	}

	public void Render()
	{
		// Without an Inspector assignment the label is taken from the same GameObject.
		if (m_lblText == null)
		{
			m_lblText = GetComponent<UILabel>();
		}
		m_lblText.text = m_text;
	}
}

/// <summary>능력치 값 한 줄 : lblValue 라벨</summary>
public class AvatarStat_ValueType : MonoBehaviour, IStatType
{
	public UILabel m_lblValue;
	string m_value = string.Empty;

	public void Set(string text)
	{
		m_value = text;
		Render();
	}

	public void Render()
	{
		if (m_lblValue == null)
		{
			m_lblValue = UITool.FindComponent<UILabel>(transform, "lblValue");
		}
		m_lblValue.text = m_value;
	}
}

/// <summary>능력치 막대 : 0~1 값의 게이지</summary>
public class AvatarStat_BarType : MonoBehaviour, IStatType
{
	public UIProgressBar m_bar;
	float m_value;

	public void Set(string text)
	{
		// Text that does not parse, under the current culture's number format, leaves m_value at 0
		// and empties the bar; "0.75" fills three quarters.
		float.TryParse(text, out m_value);
		Render();
	}

	public void Render()
	{
		if (m_bar == null)
		{
			m_bar = UITool.FindComponent<UIProgressBar>(transform, "Bar");
		}
		m_bar.value = m_value;
	}
}

/// <summary>아바타 속성 : 유닛 번호를 받아 속성 아이콘과 이름</summary>
public class AvatarAttr_Type : MonoBehaviour, IStatType
{
	public UISprite m_imgAttr;
	public UILabel m_lblName;
	int m_unitIdx;

	public void Set(string text)
	{
		// Text that is not a number gives index 0, which shows nothing unless the unit table has a
		// row 0.
		int.TryParse(text, out m_unitIdx);
		Render();
	}

	public void Render()
	{
		TableUnit.Data unit = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(m_unitIdx);
		// With no unit row, Render returns before touching the widgets, so they keep what they
		// showed before.
		if (unit == null)
		{
			return;
		}
		// The icon and the name label are looked up together, only when the icon is unassigned.
		if (m_imgAttr == null)
		{
			m_imgAttr = UITool.FindComponent<UISprite>(transform, "imgAttr");
			m_lblName = UITool.FindComponent<UILabel>(transform, "lblName");
		}
		m_imgAttr.spriteName = unit.attr_sprite_name;
		m_lblName.text = GlobalFunction.GetString(unit.attr_name_idx);
	}
}

/// <summary>아바타 스킬 하나 : 스킬 번호를 받아 아이콘과 레벨</summary>
public class AvatarSkill_Info : MonoBehaviour, IStatType
{
	public UISprite m_imgIcon;
	public UILabel m_lblLevel;
	int m_skillIdx;

	public void Set(string text)
	{
		int idx;
		int.TryParse(text, out idx);
		Set(idx);
	}

	public void Set(int skillIdx)
	{
		m_skillIdx = skillIdx;
		Render();
	}

	public void Render()
	{
		TableUnitSkill.Data skill = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(m_skillIdx);
		if (skill == null)
		{
			return;
		}
		if (m_imgIcon == null)
		{
			m_imgIcon = UITool.FindComponent<UISprite>(transform, "imgIcon");
			m_lblLevel = UITool.FindComponent<UILabel>(transform, "lblLevel");
		}
		m_imgIcon.spriteName = skill.sprite_name;

		// The level stays 1 unless the user has a record under the skill's unit and then under the
		// skill itself.
		int level = 1;
		UserDataManager user = GlobalBase<UserDataManager>.Instance;
		if (user.users_avatar_skills != null && user.users_avatar_skills.ContainsKey(skill.unit_idx)
			&& user.users_avatar_skills[skill.unit_idx].ContainsKey(skill.idx))
		{
			level = user.users_avatar_skills[skill.unit_idx][skill.idx].Skill_Level;
		}
		m_lblLevel.text = UITool.GetLevelString(level);
	}
}
