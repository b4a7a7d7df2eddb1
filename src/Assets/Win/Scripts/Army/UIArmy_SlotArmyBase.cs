/*
 * Base list slot for minions keyed by unit index, plus a register variant used when choosing
 * minions. UpdateUI splits on ownership. An unowned unit shows a locked card; it is clickable only
 * when a table row exists, and dragging is off. An owned unit shows the full card, the equip
 * marker for the selected deck, and the stored drag setting. SetDragEnable stores its argument but
 * tutorial mode forces it off. UIArmy_SlotRegist draws through the base first and then limits
 * clicks by the card's experience, level and a required rarity.
 */
using System;
using UnityEngine;

using JalroRio;

namespace UIArmy
{
	public class UIArmy_SlotMinionBase : UIListSlotBase<int>
	{
		UIDragItem m_dragItem = null;
		GameObject m_objMinionSlot = null;
		UIMinionSlot m_minionSlot = null;
		protected UICard.UIMinionInfo m_minionInfo = null;
		GameObject m_objEquit = null;
		GameObject m_objLevelUp = null;

		/// <summary>
		/// SetDragEnable overwrites this with the value it applies, including false for unowned
		/// units and in tutorial mode; draws of owned units reapply whatever is stored.
		/// </summary>
		bool m_dragEnable = true;
		public Func<int> onGetSelectDeckIndex = null;

		public override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				Transform trans = transform;

				m_dragItem = trans.GetComponent<UIDragItem>();
				m_objMinionSlot = UITool.FindGameObject(trans, "Card");
				m_minionSlot = UITool.FindComponent<UIMinionSlot>(m_objMinionSlot);

				if (m_minionSlot != null)
					m_minionSlot.Init ();

				// The card info comes from the slot's SlotInfo first and is searched by name only
				// when that is missing; a value already set is kept.
				if (m_minionInfo == null && m_minionSlot != null)
					m_minionInfo = m_minionSlot.SlotInfo;

				if ( m_minionInfo == null )
					m_minionInfo = UITool.FindComponent<UICard.UIMinionInfo>(m_objMinionSlot, "MinionInfo_Slot");
				m_objEquit = UITool.FindGameObject(m_objMinionSlot, "Equit");
				m_objLevelUp = UITool.FindGameObject(m_objMinionSlot, "LevelUp");
			}
		}

		protected override void UpdateUI()
		{
			Init();

			if ( m_dragItem != null )
				m_dragItem.SetData(Data);

			// 미획득
			UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.GetMinion(Data);
			if (minion == null)
			{
				TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(Data);

				if (m_objEquit != null)
					m_objEquit.SetActive(false);

				if (m_objLevelUp != null)
					m_objLevelUp.SetActive(false);

				if (m_objMinionSlot != null)
					m_objMinionSlot.SetActive(unitData != null);

				if ( m_minionInfo != null && unitData != null )
				{
					m_minionInfo.SetData(Data, false, 1);
					m_minionInfo.SetTweenWidgetValue(false);
				}

				// An unowned unit stays clickable only if it has a table row, and it cannot be
				// dragged.
				SetColliderEnable(unitData != null);
				SetDragEnable(false);
			}
			else
			{
				SetColliderEnable(true);

				if (m_objEquit != null)
					m_objEquit.SetActive(IsEquit());

				if (m_objMinionSlot != null)
					m_objMinionSlot.SetActive(true);

				if (m_objLevelUp != null)
					m_objLevelUp.SetActive(false);

				if ( m_minionInfo != null )
				{
					m_minionInfo.SetData(Data, true, 1);
					m_minionInfo.SetTweenWidgetValue( true );
				}


				SetDragEnable(m_dragEnable);
			}
		}

		protected void SetDragEnable(bool dragEnable)
		{
			m_dragEnable = dragEnable;

			if (GlobalFunction.IsTutorial)
				m_dragEnable = false;

			if ( m_dragItem != null )
				m_dragItem.enabled = m_dragEnable;
		}

		protected void SetColliderEnable(bool colEnable)
		{
			Collider collider = GetComponent<Collider>();

			if ( collider != null )
				collider.enabled = colEnable;
		}

		bool IsGet()
		{
			return GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey( Data );
		}

		bool IsCanLevelUp()
		{
			int currLevel = 0;
			int needLevel = 0;

			if ( GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey ( Data ) )
			{
				UserDataManager.Users_Minion minion = GlobalBase<UserDataManager>.Instance.users_minions[Data];

				if (minion != null)
				{
					TableUnit.Data unitData = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData ( Data );

					currLevel = minion.Unit_EXP;

					TableLevel.Data levelData = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(minion.Unit_Level);
					needLevel = levelData.minion_need_cnt[(int)unitData.rarity];
				}
			}

			return currLevel >= needLevel && needLevel != 0;
		}

		/// <summary>
		/// Virtual so subclasses can decide what counts as equipped; the deck index comes from
		/// onGetSelectDeckIndex when set, otherwise from the user's saved deck choice.
		/// </summary>
		protected virtual bool IsEquit()
		{
			int deckIndex = -1;

			if ( onGetSelectDeckIndex != null )
			{
				deckIndex = onGetSelectDeckIndex();
			}
			else
			{
				deckIndex = GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
			}

			// 현재 장착된 목록인가?
			return GlobalBase<UserDataManager>.Instance.IsEquitSelectedDeck( deckIndex, Data );
		}
	}

	public class UIArmy_SlotRegist : UIArmy_SlotMinionBase
	{
		public Func<int, int> onAddExp
		{
			get;
			set;
		}

		protected override void UpdateUI()
		{
			base.UpdateUI();
			bool colEnable = false;
			if ( m_minionInfo != null )
			{
				colEnable = true;
				if ( onAddExp != null )
				{
					// onAddExp maps the unit index to experience for the card to preview. The slot
					// is clickable only if the card then reports positive experience and a level
					// above 1. When RegComposeRandom is not negative, the unit's rarity must also
					// equal it: -1 ignores rarity, while 2 admits only rarity 2.
					m_minionInfo.SetData_AddExp( onAddExp ( Data ) );
					colEnable = m_minionInfo.GetCurrentEXP () > 0;

					colEnable = colEnable && m_minionInfo.UnitLevel > 1;

					if ( colEnable && GlobalFunction.RegComposeRandom > -1 )
						colEnable = GlobalFunction.RegComposeRandom == m_minionInfo.UnitData.rarity;				
				}	

				m_minionInfo.SetTweenWidgetValue( colEnable );
			}
			// This replaces the collider state set by the base UpdateUI: with no card info the
			// slot is not clickable, and with a card but no onAddExp it is clickable whether or
			// not the unit is owned.
			SetColliderEnable ( colEnable );
		}
	}
}
