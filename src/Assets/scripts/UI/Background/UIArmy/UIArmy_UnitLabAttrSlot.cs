/*
 * Fills one lab-attribute slot of a unit with a rarity background frame, an icon, a title, a
 * description and a progress bar that places the attribute's second value between the table's
 * minimum and maximum. Init caches the child widgets once. LoadEffect builds one effect child for
 * each rarity from NORMAL to LEGEND and stores it in m_dicEffects. SelectAttr stores the user
 * attribute and redraws through Refresh, which looks up the attribute's static row by Idx in
 * TableUnitLabAttr. SetEffect turns on at most the one effect whose rarity matches and turns the
 * rest off, and EMPTY has no entry, so passing it hides every effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Global;

public class UIArmy_UnitLabAttrSlot : JalroRio.UIObjectBase
{

	private UISprite m_imgBack;
	private UISprite m_imgIcon;
	private UILabel m_lblTitle;
	private UILabel m_lblExplain;
	private UILabel m_lblCurrent;
	private UILabel m_lblMin;
	private UILabel m_lblMax;
	private UIProgressBar m_progress;

	/// <summary>
	/// Effect attachers keyed by rarity, filled by LoadEffect and read by SetEffect; EMPTY is never
	/// stored.
	/// </summary>
	private Dictionary<DEF_UNIT_RARITY_TYPE,ResourceAttacher> m_dicEffects;

	private UserDataManager.Users_Minion.LabAttribute m_minion_attr;

	protected override void Init()
	{
		if (IsInit.Equals(false))
		{
			base.Init();

			Transform tr = this.transform;

			m_imgBack = JalroRio.UITool.FindComponent<UISprite>(tr, "imgBack");
			m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(tr, "imgIcon");
			m_lblTitle = JalroRio.UITool.FindComponent<UILabel>(tr, "lblTitle");
			m_lblExplain = JalroRio.UITool.FindComponent<UILabel>(tr, "lblExplain");
			m_progress = JalroRio.UITool.FindComponent<UIProgressBar>(tr, "progress");

			// The three value labels are searched under the progress bar, so the progress lookup
			// must come first or these lookups have no parent transform.
			m_lblCurrent = JalroRio.UITool.FindComponent<UILabel>(m_progress.transform, "lblCurrent");
			m_lblMin = JalroRio.UITool.FindComponent<UILabel>(m_progress.transform, "lblMin");
			m_lblMax = JalroRio.UITool.FindComponent<UILabel>(m_progress.transform, "lblMax");

			if (m_dicEffects == null)
			{
				m_dicEffects = new Dictionary<DEF_UNIT_RARITY_TYPE, ResourceAttacher>(new FastEnumIntEqualityComparer<DEF_UNIT_RARITY_TYPE>());
			}

			// Init only creates the dictionary, so before LoadEffect runs this finds no entries
			// and does nothing; after LoadEffect it hides every effect.
			SetEffect(DEF_UNIT_RARITY_TYPE.EMPTY);
		}
	}

	public void LoadEffect()
	{
		if (m_dicEffects == null)
		{
			m_dicEffects = new Dictionary<DEF_UNIT_RARITY_TYPE, ResourceAttacher>(new FastEnumIntEqualityComparer<DEF_UNIT_RARITY_TYPE>());
		}

		// Clearing first lets LoadEffect run again, because Dictionary.Add in LoadEffectType
		// throws on a rarity that is already present.
		m_dicEffects.Clear();

		LoadEffectType(DEF_UNIT_RARITY_TYPE.NORMAL);
		LoadEffectType(DEF_UNIT_RARITY_TYPE.RARE);
		LoadEffectType(DEF_UNIT_RARITY_TYPE.HERO);
		LoadEffectType(DEF_UNIT_RARITY_TYPE.LEGEND);

		SetEffect(DEF_UNIT_RARITY_TYPE.EMPTY);
	}


	private void LoadEffectType(DEF_UNIT_RARITY_TYPE type)
	{
		string strName = string.Empty;
		string strPath = string.Empty;

		switch (type)
		{
		case DEF_UNIT_RARITY_TYPE.NORMAL:
			strName = "Effect_Normal";
			strPath = "FX_UI_Function_development_LV01";
			break;
		case DEF_UNIT_RARITY_TYPE.RARE:
			strName = "Effect_Rare";
			strPath = "FX_UI_Function_development_LV02";
			break;
		case DEF_UNIT_RARITY_TYPE.HERO:
			strName = "Effect_Hero";
			strPath = "FX_UI_Function_development_LV03";
			break;
		case DEF_UNIT_RARITY_TYPE.LEGEND:
			strName = "Effect_Legend";
			strPath = "FX_UI_Function_development_LV04";
			break;
		// EMPTY and any rarity not listed return here before an object is created or an entry is
		// added.
		default:
			return;
		}

		// The new effect object sits under the slot's "Effect" child with an identity local
		// transform so the prefab lines up with the slot. Its attacher gets a single EFFECT entry
		// naming the prefab, with targetActivate false.
		GameObject parent = JalroRio.UITool.FindGameObject(this.transform, "Effect");
		GameObject obj = new GameObject(strName);
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		ResourceAttacher attacher = obj.AddComponent<ResourceAttacher>();
		attacher.targetActivate = false;
		attacher.loadData = new ResourceAttacher.ResourceData[1];
		attacher.loadData[0] = new ResourceAttacher.ResourceData()
		{
			data = JalroRio.ResourceLoader.DATA.EFFECT,
			prefabName = strPath
		};

		if (m_dicEffects == null)
		{
			m_dicEffects = new Dictionary<DEF_UNIT_RARITY_TYPE, ResourceAttacher>(new FastEnumIntEqualityComparer<DEF_UNIT_RARITY_TYPE>());
		}

		m_dicEffects.Add(type, attacher);
	}

	public void SelectAttr(UserDataManager.Users_Minion.LabAttribute minion_attr)
	{
		m_minion_attr = minion_attr;
		this.Refresh();
	}

	public override void Refresh()
	{
		base.Refresh();

		TableUnitLabAttr.Data attr = null;

		if( m_minion_attr != null )
		{
			attr = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>().GetData(m_minion_attr.Idx);
		}

		// Effects are hidden on every refresh, and only a later SetEffect call with a real rarity
		// shows one.
		SetEffect(DEF_UNIT_RARITY_TYPE.EMPTY);

		// With no selection or no table row, the slot shows the NONE icon and title, string
		// 10040169, empty value labels and an empty bar.
		if (m_minion_attr == null || attr == null)
		{
			SetBackground(DEF_UNIT_RARITY_TYPE.EMPTY);

			m_imgIcon.spriteName = GlobalFunction.GetMinionAttributeSprite(MINION_ATTR_TYPE.NONE);
			m_lblTitle.text = GlobalFunction.GetMinionAttributeTitle(MINION_ATTR_TYPE.NONE);
			m_lblExplain.text = GlobalFunction.GetString(10040169);
			m_lblCurrent.text = string.Empty;
			m_lblMin.text = string.Empty;
			m_lblMax.text = string.Empty;
			m_progress.value = 0.0f;
		}
		else
		{
			SetBackground(attr.Rarity);

			m_imgIcon.spriteName = GlobalFunction.GetMinionAttributeSprite(attr.Attr_Type);
			m_lblTitle.text = GlobalFunction.GetMinionAttributeTitle(attr.Attr_Type);

			// Stored values are divided by 100 and printed with one optional decimal, so 1250
			// gives "12.5" and 1200 gives "12".
			float fValue1 = m_minion_attr.Value1 / 100.0f;
			float fValue2 = m_minion_attr.Value2 / 100.0f;

			// The description format receives 0, Value1 and Value2 as its arguments {0}, {1} and
			// {2}.
			m_lblExplain.text = string.Format(GlobalFunction.GetString(attr.Desc_Idx), 0, fValue1.ToString("0.#"), fValue2.ToString("0.#"));

			m_lblCurrent.text = string.Format("{0:0.#}%", fValue2);
			m_lblMin.text = string.Format("{0:0.#}%", ((float)attr.Value2_min / 100.0f));
			m_lblMax.text = string.Format("{0:0.#}%", ((float)attr.Value2_max / 100.0f));

			// Normalizes Value2 to the table range: with min 500, max 1500 and Value2 1000, the
			// bar is (1000-500)/(1500-500) = 0.5. Multiplying by 1.0f first makes this a float
			// division; with integer division the result would truncate to 0.
			m_progress.value = 1.0f * (m_minion_attr.Value2 - attr.Value2_min) / (attr.Value2_max - attr.Value2_min);
		}
	}

	private void SetBackground(DEF_UNIT_RARITY_TYPE rarity)
	{
		if (m_imgBack == null)
		{
			return;
		}

		string strTarget = string.Empty;

		switch (rarity)
		{
		// EMPTY shares NORMAL's frame, and values outside the listed rarities fall through to the
		// default frame.
		case DEF_UNIT_RARITY_TYPE.EMPTY:
		case DEF_UNIT_RARITY_TYPE.NORMAL:
			strTarget = "Frame_Function_Normal";
			break;
		case DEF_UNIT_RARITY_TYPE.RARE:
			strTarget = "Frame_Function_Seniority";
			break;
		case DEF_UNIT_RARITY_TYPE.HERO:
			strTarget = "Frame_Function_Hero";
			break;
		case DEF_UNIT_RARITY_TYPE.LEGEND:
			strTarget = "Frame_Function_Legend";
			break;
		default:
			strTarget = "Frame_Rect_75Black";
			break;
		}

		m_imgBack.spriteName = strTarget;
	}

	public void SetEffect(DEF_UNIT_RARITY_TYPE rarity)
	{
		if (m_dicEffects != null)
		{
			foreach (var data in m_dicEffects)
			{
				data.Value.SetActive(data.Key == rarity);
			}
		}
	}

}
