/*
 * Extends the unit card with minion-specific widgets: summon cost and job, a count or
 * compose-progress label, a stemina bar, and a lab attribute badge with a tooltip. Init locates
 * each widget by child path unless it was assigned in the inspector. After the base redraw,
 * UpdateData fills these widgets from the unit table row. For the player's own minions it also
 * reads UsersMinion, a cached entry of UserDataManager's users_minions. Count, compose count and
 * added experience are kept in fields so every redraw reproduces them; ResetData zeroes them and
 * OnRelease drops the widget references.
 */
using JalroRio;
using System;
using UICard;
using UIComponent;
using UnityEngine;

namespace UICard
{
	public class UIMinionInfo : UIUnitInfo
	{
		/// <summary>
		/// Selects how SetCount uses the count label. NONE hides its container, NORMAL shows "x"
		/// followed by the count, and COMPOSE shows experience against a required compose count.
		/// </summary>
		public enum EVIEW_COUNT_TYPE
		{
			NONE,
			NORMAL,
			COMPOSE
		}

		public UIMinionInfo.EVIEW_COUNT_TYPE m_viewCount;

		public UISprite m_imgCost;

		public UILabel m_lblCost;

		public UISprite m_imgJob;

		public UILabel m_lblJob;

		public GameObject m_objCount;

		public UILabel m_lblCount;

		public GameObject m_objCenterMsg;

		public UILabel m_lblCenterMsg;

		public UILabel m_lblSummonCost;

		public UILabel m_lblSummonCount;

		public bool m_viewStemina;

		public GameObject m_objStemina;

		public UIGridSlider m_sliderStemina;

		public GameObject m_objEmptyStemina;

		public bool m_viewSteminaEmpty = true;

		public bool m_viewAttribute;

		public GameObject m_objAttribute;

		public UIButton m_btnAttribute;

		public UISprite m_imgAttribute;

		private UserDataManager.Users_Minion m_usersMinion;

		private int m_count;

		private int m_composeCount;

		/// <summary>
		/// Experience added on top of the stored value, used to preview a gain through
		/// GetCurrentEXP.
		/// </summary>
		private int m_addExp;

		protected UserDataManager.Users_Minion UsersMinion
		{
			get
			{
				if (this.IsUserData)
				{
					// Refetches only when the cached entry belongs to a different unit index. A
					// non-user card, or one whose index is missing from users_minions, yields
					// null.
					if (this.m_usersMinion == null || this.m_usersMinion.Unit_IDX != this.UnitIndex)
					{
						if (GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(this.UnitIndex))
						{
							this.m_usersMinion = GlobalBase<UserDataManager>.Instance.users_minions[this.UnitIndex];
						}
						else
						{
							this.m_usersMinion = null;
						}
					}
				}
				else
				{
					this.m_usersMinion = null;
				}
				return this.m_usersMinion;
			}
		}

		protected override void Init()
		{
			if (!this.IsInit)
			{
				base.Init();
				Transform transform = base.transform;
				if (this.m_imgCost == null)
				{
					this.m_imgCost = UITool.FindComponent<UISprite>(transform, "Cost/imgCost");
				}
				if (this.m_lblCost == null)
				{
					this.m_lblCost = UITool.FindComponent<UILabel>(transform.FindChild("Cost/lblCost"));
				}
				if (this.m_imgJob == null)
				{
					this.m_imgJob = UITool.FindComponent<UISprite>(transform, "Job/imgJob");
				}
				if (this.m_lblJob == null)
				{
					this.m_lblJob = UITool.FindComponent<UILabel>(transform, "Job/lblJob");
				}
				if (this.m_objCenterMsg == null)
				{
					this.m_objCenterMsg = UITool.FindGameObject(transform, "CenterMsg");
				}
				if (this.m_lblCenterMsg == null)
				{
					// Searched under the center message object, so it relies on the lookup just
					// above.
					this.m_lblCenterMsg = UITool.FindComponent<UILabel>(this.m_objCenterMsg, "lblMsg");
				}
				// The center message starts hidden; SetCount shows it only in COMPOSE mode below
				// max level.
				if (this.m_objCenterMsg != null)
				{
					this.m_objCenterMsg.SetActive(false);
				}
				if (this.m_objCount == null)
				{
					this.m_objCount = UITool.FindGameObject(transform, "Count");
				}
				if (this.m_lblCount == null)
				{
					this.m_lblCount = UITool.FindComponent<UILabel>(this.m_objCount, "lblCount");
				}
				if (this.m_lblSummonCost == null)
				{
					this.m_lblSummonCost = UITool.FindComponent<UILabel>(transform.FindChild("Status/SummonCost/lblStatus"));
				}
				if (this.m_lblSummonCount == null)
				{
					this.m_lblSummonCount = UITool.FindComponent<UILabel>(transform.FindChild("Status/SummonCount/lblStatus"));
				}
				if (this.m_objStemina == null)
				{
					this.m_objStemina = UITool.FindGameObject(transform, "Stemina");
				}
				if (this.m_sliderStemina == null)
				{
					// The slider may sit on the Stemina object itself or on its Slider child. The
					// Empty marker is found under the same Stemina object.
					this.m_sliderStemina = UITool.FindComponent<UIGridSlider>(this.m_objStemina);
				}
				if (this.m_sliderStemina == null)
				{
					this.m_sliderStemina = UITool.FindComponent<UIGridSlider>(this.m_objStemina, "Slider");
				}
				if (this.m_objEmptyStemina == null)
				{
					this.m_objEmptyStemina = UITool.FindGameObject(this.m_objStemina, "Empty");
				}
				if (this.m_objAttribute == null)
				{
					this.m_objAttribute = UITool.FindGameObject(transform, "Attribute");
				}
				if (this.m_btnAttribute == null)
				{
					this.m_btnAttribute = UITool.FindComponent<UIButton>(this.m_objAttribute);
				}
				if (this.m_btnAttribute == null)
				{
					this.m_btnAttribute = UITool.FindComponent<UIButton>(this.m_objAttribute, "btnAttribute");
				}
				if (this.m_btnAttribute != null)
				{
					// Set replaces any existing click handlers on the button rather than adding
					// another.
					EventDelegate.Set(this.m_btnAttribute.onClick, new EventDelegate(new EventDelegate.Callback(this.OnClickAttribute)));
				}
				if (this.m_imgAttribute == null)
				{
					this.m_imgAttribute = UITool.FindComponent<UISprite>(this.m_objAttribute, "imgAttribute");
				}
			}
		}

		protected override void UpdateData()
		{
			base.UpdateData();
			if (base.UnitData != null)
			{
				this.SetFrame(GlobalFunction.GetMinionRaritySprite((Global.DEF_UNIT_RARITY_TYPE)base.UnitData.rarity));
				this.SetCost(base.UnitData.class_icon, base.UnitData.recall_cost);
				this.SetSummonCount(base.UnitData.recall_cnt);
				this.SetCount(this.m_count);
				this.SetStemina(this.GetCurrentStemina());
			}
			else
			{
				// With no unit, the card shows the EMPTY frame, no cost and a zero stemina bar,
				// but it still redraws the count and the attribute.
				this.SetFrame(GlobalFunction.GetMinionRaritySprite(Global.DEF_UNIT_RARITY_TYPE.EMPTY));
				this.SetCost(string.Empty, 0);
				this.SetSummonCount(0);
				this.SetCount(this.m_count);
				this.SetStemina(0);
			}
			this.SetAttribute();
		}

		public override void ResetData()
		{
			base.ResetData();
			this.m_count = 0;
			this.m_composeCount = 0;
			this.m_addExp = 0;
			// Init ensures the center message object has been looked up before it is hidden.
			this.Init();
			if (this.m_objCenterMsg != null)
			{
				this.m_objCenterMsg.SetActive(false);
			}
			this.SetTweenWidgetValue(true);
		}

		public void SetData(ItemData item_data)
		{
			// Items of any other type are ignored. A minion item is shown as a non-user level 1
			// unit with its item count.
			if (item_data.ItemType == Global.EDEF_ITEM_TYPE.MINION)
			{
				this.SetData(item_data.ItemIdx, false, 1);
				this.SetData_Count(item_data.ItemCount);
			}
		}

		public void SetData_Count(int count)
		{
			this.m_count = count;
			// Updates only the count label, not the whole card.
			this.SetCount(this.m_count);
		}

		public void SetData_ComposeCount(int composeCount)
		{
			// The count becomes the user's current experience, including any added experience, so
			// in compose mode the label reads experience over the required amount.
			this.m_count = this.GetCurrentEXP();
			this.m_composeCount = composeCount;
			this.UpdateData();
		}

		public void SetData_AddExp(int addExp)
		{
			this.m_addExp = addExp;
			this.UpdateData();
		}

		private void SetCost(string job_type, int cost)
		{
			if (this.m_imgJob != null)
			{
				this.m_imgJob.spriteName = job_type;
			}
			if (this.m_lblJob != null)
			{
				this.m_lblJob.text = UITool.GetJobString(job_type);
			}
			if (this.m_imgCost != null)
			{
				// A zero or negative cost hides the cost icon and blanks both cost labels.
				// job_type serves both as the job sprite name and as the key for the job text.
				if (cost <= 0)
				{
					this.m_imgCost.gameObject.SetActive(false);
				}
				else
				{
					this.m_imgCost.gameObject.SetActive(true);
				}
			}
			if (this.m_lblCost != null)
			{
				if (cost <= 0)
				{
					this.m_lblCost.text = string.Empty;
				}
				else
				{
					this.m_lblCost.text = cost.ToString();
				}
			}
			if (this.m_lblSummonCost != null)
			{
				if (cost <= 0)
				{
					this.m_lblSummonCost.text = string.Empty;
				}
				else
				{
					this.m_lblSummonCost.text = cost.ToString();
				}
			}
		}

		private void SetCount(int count)
		{
			if (this.m_lblCount != null)
			{
				if (this.m_objCount != null)
				{
					// The container is visible for NORMAL and COMPOSE and hidden only for NONE.
					this.m_objCount.SetActive(this.m_viewCount != UIMinionInfo.EVIEW_COUNT_TYPE.NONE);
				}
				if (this.m_viewCount == UIMinionInfo.EVIEW_COUNT_TYPE.COMPOSE)
				{
					if (this.m_objCenterMsg != null)
					{
						this.m_objCenterMsg.SetActive(false);
					}
					if (this.m_composeCount <= 0)
					{
						this.m_lblCount.text = string.Empty;
					}
					else if (this.UnitLevel < base.UnitData.unit_level_max)
					{
						this.m_lblCount.text = string.Empty;
						if (this.IsUsersAvatar)
						{
							this.m_lblCenterMsg.color = Color.red;
							this.m_lblCenterMsg.text = GlobalFunction.GetString(10040133);
						}
						else
						{
							this.m_lblCenterMsg.color = Color.red;
							this.m_lblCenterMsg.text = GlobalFunction.GetString(10040405);
						}
						if (this.m_objCenterMsg != null)
						{
							this.m_objCenterMsg.SetActive(true);
						}
					}
					else
					{
						string format = "{0}/{1}";
						// Falling short of the compose count colors the current value red: count 3
						// and compose 5 give "[FF0000]3[-]/5", while 5 of 5 gives "5/5".
						if (count < this.m_composeCount)
						{
							format = "[FF0000]{0}[-]/{1}";
						}
						this.m_lblCount.color = Color.white;
						this.m_lblCount.text = string.Format(format, count, this.m_composeCount);
					}
				}
				else if (count <= 0)
				{
					this.m_lblCount.text = string.Empty;
				}
				else if (this.m_viewCount == UIMinionInfo.EVIEW_COUNT_TYPE.NORMAL)
				{
					// The literal x prefixes the grouped number, so 1500 becomes "x1,500".
					this.m_lblCount.text = count.ToString("x#,0");
				}
			}
		}

		private void SetSummonCount(int count)
		{
			if (this.m_lblSummonCount != null)
			{
				if (count <= 0)
				{
					this.m_lblSummonCount.text = string.Empty;
				}
				else
				{
					this.m_lblSummonCount.text = string.Format(GlobalFunction.GetString(10080020), count.ToString("#,0"));
				}
			}
		}

		private void SetStemina(int current)
		{
			if (this.m_objStemina != null)
			{
				// The stemina bar appears only for the player's own minion with m_viewStemina set,
				// though the slider value is still updated while hidden.
				this.m_objStemina.SetActive(this.UsersMinion != null && this.m_viewStemina);
			}
			if (this.m_viewStemina)
			{
				if (this.m_sliderStemina != null)
				{
					// Two or fewer points draw the bar in the red tone instead of green, so 2 of 5
					// is red and 3 of 5 is green. The background is dark gray.
					this.m_sliderStemina.SetValue(current, this.GetMaxStemina(), (current <= 2) ? CColor.GetColor("FF3333") : CColor.GetColor("99FF33"), CColor.GetColor("333333"), true, true);
				}
				if (this.m_objEmptyStemina != null)
				{
					this.m_objEmptyStemina.SetActive(this.m_viewSteminaEmpty && current == 0);
				}
			}
		}

		private void SetAttribute()
		{
			if (this.m_objAttribute != null)
			{
				if (this.UsersMinion != null && this.m_viewAttribute)
				{
					this.m_objAttribute.SetActive(true);
				}
				else
				{
					this.m_objAttribute.SetActive(false);
				}
			}
			// The rarity comes from the lab attribute table row, not from the unit's own rarity,
			// and it picks the badge sprite. Without a row it stays EMPTY and shows SF_None.
			if (this.UsersMinion != null && this.m_viewAttribute)
			{
				UserDataManager.Users_Minion.LabAttribute labAttribute = null;
				TableUnitLabAttr.Data data = null;
				GlobalFunction.GetMinionAttributeData(this.UnitIndex, ref labAttribute, ref data);
				Global.DEF_UNIT_RARITY_TYPE rarity = Global.DEF_UNIT_RARITY_TYPE.EMPTY;
				if (data != null)
				{
					rarity = data.Rarity;
				}
				string text = string.Empty;
				switch (rarity)
				{
				case Global.DEF_UNIT_RARITY_TYPE.NORMAL:
					text = "SF_Normal";
					break;
				case Global.DEF_UNIT_RARITY_TYPE.RARE:
					text = "SF_Rare";
					break;
				case Global.DEF_UNIT_RARITY_TYPE.HERO:
					text = "SF_Hero";
					break;
				case Global.DEF_UNIT_RARITY_TYPE.LEGEND:
					text = "SF_Legend";
					break;
				default:
					text = "SF_None";
					break;
				}
				if (this.m_imgAttribute != null)
				{
					this.m_imgAttribute.spriteName = text;
				}
				if (this.m_btnAttribute != null)
				{
					// The button is clickable only for a real rarity, not for EMPTY or MAX.
					UITool.SetButtonEnable(this.m_btnAttribute, rarity != Global.DEF_UNIT_RARITY_TYPE.EMPTY && rarity != Global.DEF_UNIT_RARITY_TYPE.MAX, true);
				}
			}
		}

		protected override void SetExp(float current, float max, Global.EDEF_CASH_TYPE lvUpNeedPriceType, int needPrice, bool isMaxLevel)
		{
			base.SetExp(current, max, lvUpNeedPriceType, needPrice, isMaxLevel);
			if (isMaxLevel)
			{
				// At max level the experience text shows the surplus beyond the maximum: current
				// 120 and max 100 show "20".
				this.SetStringEXP(string.Format("{0}", current - max));
			}
		}

		private void OnClickAttribute()
		{
			if (this.UsersMinion != null)
			{
				UserDataManager.Users_Minion.LabAttribute labAttribute = null;
				TableUnitLabAttr.Data data = null;
				GlobalFunction.GetMinionAttributeData(this.UnitIndex, ref labAttribute, ref data);
				if (labAttribute != null && data != null)
				{
					// Stored values are hundredths. With "0.#", a Value1 of 250 prints "2.5" and
					// 300 prints "3". Format argument 0 is fixed at 0.
					float f = (float)labAttribute.Value1 / 100f;
					float f2 = (float)labAttribute.Value2 / 100f;
					string format = GlobalFunction.GetString(data.Desc_Idx);
					string message = string.Format(format, 0, f.ToString("0.#"), f2.ToString("0.#"));
					// Passes the top-left pivot and anchors the tooltip to the attribute object,
					// offset 30 units downward.
					SingletonBase<UIManager>.Instance.ShowToolTip(true, UIWidget.Pivot.TopLeft, this.m_objAttribute, VVector3.GetVec3(0f, -30f, 0f), GlobalFunction.GetString(10040167), message, 2f, UIToolTip.ToolTipType.LAB_ATTR, this.UnitIndex);
				}
			}
		}

		private int GetCurrentStemina()
		{
			int result = 0;
			if (this.UsersMinion != null)
			{
				// The player's own minion shows its stored stemina, a table-only unit shows a full
				// bar, and no unit gives 0.
				result = this.UsersMinion.Stemina_Current_Count;
			}
			else if (base.UnitData != null)
			{
				result = this.GetMaxStemina();
			}
			return result;
		}

		private int GetMaxStemina()
		{
			// Defaults to 1, so a missing unit row never gives the slider a zero maximum.
			int result = 1;
			if (base.UnitData != null)
			{
				result = (int)base.UnitData.stemina;
			}
			return result;
		}

		public override int GetCurrentEXP()
		{
			int result = 0;
			if (this.UsersMinion != null)
			{
				// For example, 40 stored experience with m_addExp 15 gives 55.
				result = this.UsersMinion.Unit_EXP + this.m_addExp;
			}
			return result;
		}

		public override int GetMaxEXP()
		{
			int result = 0;
			if (this.UsersMinion != null)
			{
				TableLevel.Data data = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(this.UsersMinion.Unit_Level);
				// Indexes the level row for the minion's current level by the unit's rarity value.
				return (int)data.minion_need_cnt[(int)base.UnitData.rarity];
			}
			return result;
		}

		protected override Global.EDEF_CASH_TYPE GetLevelUpNeedCashType()
		{
			// Minion level-ups are always priced in LIME.
			return Global.EDEF_CASH_TYPE.LIME;
		}

		protected override int GetLevelUpNeedPrice()
		{
			int result = 0;
			if (this.UsersMinion != null)
			{
				TableLevel.Data data = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(this.UsersMinion.Unit_Level);
				// The rarity index is bounds-checked here; an out-of-range rarity or a non-user
				// card costs 0.
				if (data.minion_need_gold.Length > base.UnitData.rarity)
				{
					return (int)data.minion_need_gold[(int)base.UnitData.rarity];
				}
			}
			return result;
		}

		public override void OnRelease()
		{
			base.OnRelease();
			this.m_lblCost = null;
			this.m_lblCost = null;
			this.m_imgJob = null;
			this.m_lblJob = null;
			this.m_objCount = null;
			this.m_lblCount = null;
			this.m_objCenterMsg = null;
			this.m_lblCenterMsg = null;
			this.m_lblSummonCost = null;
			this.m_lblSummonCount = null;
			this.m_objStemina = null;
			this.m_sliderStemina = null;
			// Clearing the cached minion forces UsersMinion to refetch after release.
			this.m_usersMinion = null;
			this.m_count = 0;
			this.m_composeCount = 0;
		}
	}
}
