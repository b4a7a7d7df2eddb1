/*
 * A popup that shows a building's description and its level-1 stats in a list view. SetData stores
 * the item before calling Open. PrevOpen rebuilds statDatas by building category and type,
 * refreshes the embedded card in info mode and resets the list view. The list view reads statDatas
 * through OnGetItemCount and OnUpdateItem, which Init wires once before hiding the object.
 */
using UnityEngine;
using JalroRio;

public class UIConstruct_Info : UIObjectBase
{
	/// <summary>
	/// One stat row: an icon sprite name, a string-table id for the label, an integer value and a
	/// color.
	/// </summary>
	public class StatData
	{
		public string spriteName;
		public int nameIdx;
		public int value;
		public Color color;

		public StatData(string spriteName, int nameIdx, int value, Color color)
		{
			this.spriteName = spriteName;
			this.nameIdx = nameIdx;
			this.value = value;
			this.color = color;
		}
	}

	// UIArray
	public CUIListView listView;

	// UI
	private UIConstruct_BuildingItem buildingItem;
	private UILabel descLabel;

	// 방어함 정보
	private UILabel rangeLabel;
	private UILabel speedLabel;
	private UILabel typeLabel;
	private UILabel summonLabel;

	private GameObject defenceInfo;
	private GameObject minionExtendInfo;

	// Data
	private ConstructItemData data = null;

	readonly string kIconHP               = "Icon_Side_Hp";
	readonly string kIconGold             = "Icon_Side_Tg";
	readonly string kIconGoldGather       = "Icon_Side_GP";
	readonly string kIconGoldStorage      = "Icon_Side_GC";
	readonly string kIconLime             = "Icon_Side_Tl";
	readonly string kIconLimeGather       = "Icon_Side_LP";
	readonly string kIconLimeStorage      = "Icon_Side_LC";
	readonly string kIconAttack           = "Icon_Side_Attack";
	readonly string kIconDPS              = "Icon_Side_DPS";

	/// <summary>
	/// Cleared and refilled in each PrevOpen; its Count is the item count the list view sees.
	/// </summary>
	private System.Collections.Generic.List<UIConstruct_Info.StatData> statDatas =
		new System.Collections.Generic.List<UIConstruct_Info.StatData>();

	protected override void Init()
	{
		// The IsInit guard keeps repeated Init calls from finding the children and rebinding the
		// list callbacks again.
		if (IsInit.Equals(false))
		{
			base.Init();

			Transform currentTransform = transform;

			buildingItem = currentTransform.FindChild("Anim/Content/BuildingItem").GetComponent<UIConstruct_BuildingItem>();
			descLabel    = currentTransform.FindChild("Anim/Content/DescLabel").GetComponent<UILabel>();

			defenceInfo   = currentTransform.FindChild("Anim/Content/Stat/Defence").gameObject;
			rangeLabel    = currentTransform.FindChild("Anim/Content/Stat/Defence/RangeLabel/lblLabel").GetComponent<UILabel>();
			speedLabel    = currentTransform.FindChild("Anim/Content/Stat/Defence/SpeedLabel/lblLabel").GetComponent<UILabel>();
			typeLabel     = currentTransform.FindChild("Anim/Content/Stat/Defence/TypeLabel/lblLabel").GetComponent<UILabel>();

			minionExtendInfo = currentTransform.FindChild("Anim/Content/Stat/MinionExtend").gameObject;
			summonLabel      = currentTransform.FindChild("Anim/Content/Stat/MinionExtend/SummonLabel").GetComponent<UILabel>();
			
			// The list view pulls its row count and contents through these two callbacks, both
			// backed by statDatas.
			listView.OnUpdateItem = OnUpdateItem;
			listView.OnGetItemCount = OnGetItemCount;
			listView.Init();

			// 튜토리얼 시 스트롤뷰 사용 불가능
			if (GlobalFunction.IsTutorial)
			{
				listView.ScrollView.enabled = false;
			}

			// Starts hidden; SetData shows it through Open.
			gameObject.SetActive(false);
		}
	}

	public void SetData(ConstructItemData constructData)
	{
		data = constructData;

		Open();
	}

	protected override void PrevOpen()
	{
		base.PrevOpen();

		// Without this clear, rows from the previously shown building would stay in the list.
		statDatas.Clear();

		// data set
		buildingItem.OnUpdate(data, true);

		descLabel.text = data.buildingData.desc;

		// Both extra panels start hidden; only the battle case and the minion-extend type turn one
		// back on.
		defenceInfo.SetActive(false);
		minionExtendInfo.SetActive(false);

		TableBuildingLevel tableBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
		// Level 1 is read here, while ConstructItemData holds level 0, so the stats shown are the
		// level-1 values.
		TableBuildingLevel.Data bldgLvData    = tableBuildingLevel.GetData(data.buildingData.idx, 1);

		// Every category except RACE adds an HP row. Resource buildings add gather and storage
		// rows by type, battle buildings add attack and DPS rows, and RACE adds no rows.
		switch(data.buildingData.category)
		{
			case (int)Global.DEF_BLDG_CATEGORY.DEF_BLDG_CATEGORY_RESOURCE:
			{
				statDatas.Add(new UIConstruct_Info.StatData(kIconHP, 10070017, bldgLvData.hp, CColor.red));

				switch(data.buildingData.bldg_type)
				{
					case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_GATHER:
						statDatas.Add(new UIConstruct_Info.StatData(kIconGoldGather,  10070018, bldgLvData.resource_output, CColor.gold));
						statDatas.Add(new UIConstruct_Info.StatData(kIconGoldStorage, 10070020, bldgLvData.resource_keep, CColor.gold));
						break;

					case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_GATHER:
						statDatas.Add(new UIConstruct_Info.StatData(kIconLimeGather,  10070019, bldgLvData.resource_output, CColor.gold));
						statDatas.Add(new UIConstruct_Info.StatData(kIconLimeStorage, 10070021, bldgLvData.resource_keep, CColor.gold));
						break;

					case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_GOLD_STORAGE:
						statDatas.Add(new UIConstruct_Info.StatData(kIconGoldStorage, 10070022, bldgLvData.resource_keep, CColor.gold));
						break;

					case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_LIME_STORAGE:
						statDatas.Add(new UIConstruct_Info.StatData(kIconLimeStorage, 10070023, bldgLvData.resource_keep, CColor.gold));
						break;
				}
			}
			break;

		case (int)Global.DEF_BLDG_CATEGORY.DEF_BLDG_CATEGORY_BATTLE:
			{
				statDatas.Add(new UIConstruct_Info.StatData(kIconHP,       10070017, bldgLvData.hp, CColor.red));
				statDatas.Add(new UIConstruct_Info.StatData(kIconAttack,   10040226, bldgLvData.damage, CColor.sky_blue));
				// DPS is damage divided by attack_speed, truncated to an int: damage 100 with
				// attack_speed 3 shows 33.
				statDatas.Add(new UIConstruct_Info.StatData(kIconDPS,      10070024, (int)(bldgLvData.damage / bldgLvData.attack_speed), CColor.gold));

				rangeLabel.text = UITool.GetAttackRangeString(bldgLvData.attack_distance);
				speedLabel.text = UITool.GetAttackSpeedString(bldgLvData.attack_speed);

				string type1 = UITool.GetAttackTypeString(data.buildingData.attack_type);
				string type2 = UITool.GetTargetTypeString(data.buildingData.attack_target_type);

				// The same format string as the card's count label joins the attack type and the
				// target type.
				typeLabel.text = string.Format(GlobalFunction.GetString(10080024), type1, type2);

				defenceInfo.SetActive(true);
			}
			break;

		case (int)Global.DEF_BLDG_CATEGORY.DEF_BLDG_CATEGORY_SUPPORT:
			{
				statDatas.Add(new UIConstruct_Info.StatData(kIconHP, 10070017, bldgLvData.hp, CColor.red));

				switch (data.buildingData.bldg_type)
				{
					case Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_MINION_EXTEND:
						// resource_keep goes into the summon label with grouping, so 1500 shows
						// 1,500.
						summonLabel.text = string.Format("{0:#,##0}", bldgLvData.resource_keep);
						minionExtendInfo.SetActive(true);
						break;
				}			
			}
			break;
		case (int)Global.DEF_BLDG_CATEGORY.RACE:
			break;
		default:
			statDatas.Add(new UIConstruct_Info.StatData(kIconHP, 10070017, bldgLvData.hp, CColor.red));
			break;
		}

		// Reset comes after the rows are built, so the list view picks up the new count.
		listView.Reset();

		// 튜토리얼 시 스트롤뷰 사용 불가능
		if (GlobalFunction.IsTutorial)
		{
			listView.ScrollView.enabled = false;
		}
	}

	/// <summary>
	/// The index comes from the list view and must stay below statDatas.Count; pooled items are
	/// reactivated before filling.
	/// </summary>
	void OnUpdateItem(int index, GameObject go)
	{
		var item = go.GetComponent<UIConstruct_InfoStatItem>();
		item.gameObject.SetActive(true);
		item.OnUpdate(statDatas[index]);
	}

	int OnGetItemCount()
	{
		return statDatas.Count;
	}

	// UIBase
	public override void OnClickBack()
	{
		Close();
	}
}
