/*
 * Shows the selected defence stage on the right panel: the enemy avatars and minions, the reward
 * list, and the battle button with its cost or lock. Refresh runs in PrevOpen and whenever the
 * viewer refreshes. It reads the stage key from onGetStageIndex, looks up the table row, and fills
 * the spawn, reward and button sections in that order. The spawn and reward sections first reset
 * their slots, so a missing row leaves them blank. Minion and reward slots are cloned on demand
 * from hidden template children and kept in lists for reuse. A battle button click is passed to
 * onClickBattleStart.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;
using System;
using UICard;
using UIComponent;

namespace UIDefenceWar.Viewer
{
	public class UIDefenceWar_StageData : UIObjectBase
	{
		/// <summary>
		/// Supplies the table key of the stage to show. When it is unset, GetStageData uses key 0.
		/// </summary>
		public System.Func<int> onGetStageIndex;
		public System.Action onClickBattleStart;

		/// <summary>
		/// A fixed set of avatar slots comes from the prefab under SpawnInfo/Avatar and is never
		/// grown, unlike the minion slots.
		/// </summary>
		List<UICard.UIAvatarInfo> m_spawnAvatar;
		UIGrid m_gridSpawnMinion;
		/// <summary>
		/// Hidden template that GetSpawnSlot clones for each minion slot.
		/// </summary>
		GameObject m_objSpawnMinionBase;
		List<UIMinionSlot> m_spawnMinion;

		UILabel m_lblRewardTitle;
		UIGrid m_gridReward;
		GameObject m_objRewardBase;
		List<UIComponent.UIRewardSlot> m_dataReward;

		UIButton m_btnBattle;
		UICard.UIItemInfo m_price;
		GameObject m_objBtnLock;
		UILabel m_lblLockInfo;

		protected override void PrevOpen()
		{
			base.PrevOpen();

			Refresh();
		}

		#region Init
		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				UICard.UIAvatarInfo[] avatarInfos = JalroRio.UITool.GetComponentsInChildren<UICard.UIAvatarInfo>(this, "SpawnInfo/Avatar", false);
				m_spawnAvatar = new List<UICard.UIAvatarInfo>(avatarInfos);
				
				m_gridSpawnMinion = JalroRio.UITool.FindComponent<UIGrid>(this, "SpawnInfo/Minion");
				// With hideInactive, Reposition lays out only the minion slots that are shown.
				m_gridSpawnMinion.hideInactive = true;
				m_objSpawnMinionBase = JalroRio.UITool.FindGameObject(m_gridSpawnMinion, "Slot");
				// The template stays inactive so it is never laid out. Each clone is activated on
				// its own.
				m_objSpawnMinionBase.SetActive(false);
				
				var minionSlotCount = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().minionSlotCount;
				// Pre-creates the minion slots for indexes 0 to minionSlotCount - 1. For example,
				// a count of 4 asks for index 3, which creates four clones.
				GetSpawnSlot(minionSlotCount - 1);

				m_lblRewardTitle = JalroRio.UITool.FindComponent<UILabel>(this, "Reward/lblTitle");
				m_gridReward = JalroRio.UITool.FindComponent<UIGrid>(this, "Reward/Items");
				m_gridReward.hideInactive = true;
				m_objRewardBase = JalroRio.UITool.FindGameObject(m_gridReward, "Slot");
				m_objRewardBase.SetActive(false);

				m_btnBattle = JalroRio.UITool.FindComponent<UIButton>(this, "btnBattle");
				// EventDelegate.Set replaces any onClick handlers already on the button, so
				// OnClickBattle is the only one.
				EventDelegate.Set(m_btnBattle.onClick, OnClickBattle);
				m_price = JalroRio.UITool.FindComponent<UIItemInfo>(m_btnBattle, "Price");
				m_objBtnLock = JalroRio.UITool.FindGameObject(m_btnBattle, "Lock");
				m_lblLockInfo = JalroRio.UITool.FindComponent<UILabel>(m_objBtnLock, "lblInfo");
			}
		}
		#endregion

		public override void Refresh()
		{
			base.Refresh();

			// A null row is passed on to all three setters, and each of them handles it by
			// blanking its section.
			var stageData = GetStageData();
			SetSpawnData(stageData);
			SetRewardData(stageData);
			SetButton(stageData);
		}

		#region Spawn Info
		void SetSpawnData(TableDefenceBattle.Data stage_data)
		{
			// Hides every slot first, so units from the previously shown stage do not remain
			// visible.
			if(m_spawnAvatar != null)
			{
				for(byte i = 0; i < m_spawnAvatar.Count; i ++)
				{
					m_spawnAvatar[i].SetActive(false);
				}
			}

			if(m_spawnMinion != null)
			{
				for(byte i = 0; i < m_spawnMinion.Count; i ++)
				{
					m_spawnMinion[i].SetActive(false);
				}
			}

			// When the stage row is missing, all spawn slots stay hidden.
			if(stage_data == null)
				return;

			if(m_spawnAvatar != null)
			{
				for(byte i = 0; i < stage_data.AvatarList.Count; i ++)
				{
					TableDefenceBattle.Data.SpawnUnit data = stage_data.AvatarList[i];
					// An entry with an empty Name leaves its avatar slot hidden. Idx is text and
					// goes through int.Parse.
					if(string.IsNullOrEmpty(data.Name) == false)
					{
						m_spawnAvatar[i].SetData(int.Parse(stage_data.AvatarList[i].Idx), false, stage_data.AvatarList[i].Lv);
						m_spawnAvatar[i].SetActive(true);
					}
				}
			}

			for(byte i = 0; i < stage_data.MinionList.Count; i ++)
			{
				// Minion slots are created as needed by index. Entries with an empty Name are
				// hidden and reset with SetDefault.
				UIMinionSlot m_slot = GetSpawnSlot(i);
				TableDefenceBattle.Data.SpawnUnit data = stage_data.MinionList[i];
				if(string.IsNullOrEmpty(data.Name) == false)
				{
					m_slot.SetActive(true);
					m_slot.SetData(int.Parse(stage_data.MinionList[i].Idx), false, stage_data.MinionList[i].Lv);
				}
				else
				{
					m_slot.SetActive(false);
					m_slot.SetDefault();
				}
			}

			// Re-lays out the grid after visibility changes, so hidden minions leave no gaps.
			m_gridSpawnMinion.Reposition();
		}

		void SetRewardData(TableDefenceBattle.Data stage_data)
		{
			if(m_dataReward != null)
			{
				for(byte i = 0; i < m_dataReward.Count; i ++)
				{
					// Resets every existing reward slot. Slots past the current reward count stay
					// in this reset state.
					m_dataReward[i].SetDefault(false);
				}
			}

			if(stage_data == null)
				return;

			var userDefenceIdx = JalroRio.GlobalBase<UserDataManager>.Instance.users.DefenceIdx;
			// With DefenceIdx 5, stages 5 and 7 get title string 10000072 and list first_items,
			// while stage 3 gets 10000073 and lists reward_items.
			var strId = stage_data.idx >= userDefenceIdx ? 10000072 : 10000073;
			m_lblRewardTitle.text = GlobalFunction.GetString(strId);

			// slotIndex advances alongside i, so rewards fill the slots from index 0.
			int slotIndex = 0;

            if (stage_data.idx >= userDefenceIdx)
            {
                for (byte i = 0; i < stage_data.first_items.Count; ++i, ++slotIndex)
                {
                    UIRewardSlot slot = GetRewardSlot(slotIndex);
                    slot.SetData(stage_data.first_items[i]);
                }
            }
            else
            {
                for (byte i = 0; i < stage_data.reward_items.Count; ++i, ++slotIndex)
                {
                    UIRewardSlot slot = GetRewardSlot(slotIndex);
                    slot.SetData(stage_data.reward_items[i]);
                }
            }

			m_gridReward.Reposition();
		}
		#endregion

		#region Battle Button
		void SetButton(TableDefenceBattle.Data stage_data)
		{
			// The button is locked while the town hall level is below DEFENCE_TOWNHALL_LEVEL, and
			// the lock shows the required level. Otherwise, a missing row disables it with message
			// 90000601. With a row present, the wing price is shown, and the button is enabled
			// only if the stage key does not exceed DefenceIdx. For example, with DefenceIdx 5,
			// stage 6 shows its price but stays disabled.
			var townHall = JalroRio.GlobalBase<UserDataManager>.Instance.GetUserBuildingData(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
			int needTownHallLevel = GlobalFunction.GetConstValue("DEFENCE_TOWNHALL_LEVEL");
			bool canBattle = townHall.Bldg_Level >= needTownHallLevel;
			bool isEnable = canBattle;
			if(canBattle == true)
			{
				if (stage_data == null)
				{
					isEnable = false;
					if(m_price != null)
					{
						m_price.SetActive(false);
					}
					
					if(m_objBtnLock != null)
					{
						m_objBtnLock.SetActive(true);
					}
					
					if(m_lblLockInfo != null)
					{
						m_lblLockInfo.text = GlobalFunction.GetString(90000601);
					}
				}
				else
				{
					var userDefenceIdx = JalroRio.GlobalBase<UserDataManager>.Instance.users.DefenceIdx;
					
					if(m_price != null)
					{
						m_price.SetActive(true);
						m_price.SetData_Wing(stage_data.need_wing);
					}
					
					if(m_objBtnLock != null)
					{
						m_objBtnLock.SetActive(false);
					}
					
					if (stage_data.idx > userDefenceIdx)
					{
						isEnable = false;
					}
				}
			}
			else
			{
				if(m_price != null)
				{
					m_price.SetActive(false);
				}
				
				if(m_objBtnLock != null)
				{
					m_objBtnLock.SetActive(true);
					UILabel lblInfo = JalroRio.UITool.FindComponent<UILabel>(m_objBtnLock, "lblInfo");
					// Formats the lock message with the required town hall level.
					lblInfo.text = string.Format(GlobalFunction.GetString(181016), needTownHallLevel);
				}
			}
			
			JalroRio.UITool.SetButtonEnable(m_btnBattle, isEnable);
		}
		#endregion

		#region Get Slot
		/// <summary>
		/// Creates the list on first use, then clones the template under the grid until the list
		/// holds index slot_idx. Each clone is activated and reset. For example, with 2 slots, a
		/// request for index 4 adds three clones and returns the fifth slot. Slots that already
		/// exist are returned unchanged.
		/// </summary>
		UIMinionSlot GetSpawnSlot(int slot_idx)
		{
			if(m_spawnMinion == null)
			{
				m_spawnMinion = new List<UIMinionSlot>(2);
			}
			
			UIMinionSlot slot = null;
			while(m_spawnMinion.Count <= slot_idx)
			{
				var slotItem = NGUITools.AddChild(m_gridSpawnMinion.gameObject, m_objSpawnMinionBase);
				slotItem.SetActive(true);
				slot = slotItem.GetComponent<UIMinionSlot>();
				slot.SetDefault();
				m_spawnMinion.Add(slot);
			}
			
			slot = m_spawnMinion[slot_idx];
			
			return slot;
		}

		/// <summary>
		/// Works like GetSpawnSlot, but wraps each clone in a plain UIRewardSlot through Init. The
		/// clone is not activated here.
		/// </summary>
		UIComponent.UIRewardSlot GetRewardSlot(int slot_idx)
		{
			if(m_dataReward == null)
			{
				m_dataReward = new List<UIComponent.UIRewardSlot>(2);
			}
			
			UIComponent.UIRewardSlot slot = null;
			while(m_dataReward.Count <= slot_idx)
			{
				var slotItem = NGUITools.AddChild(m_gridReward.gameObject, m_objRewardBase);
				slot = new UIRewardSlot();
				slot.Init(slotItem.transform);
				m_dataReward.Add(slot);
			}
			
			slot = m_dataReward[slot_idx];
			
			return slot;
		}

		/// <summary>
		/// The table lookup may return null, and every section handles that case.
		/// </summary>
		TableDefenceBattle.Data GetStageData()
		{
			int stageIndex = 0;
			if(onGetStageIndex != null)
			{
				stageIndex = onGetStageIndex();
			}

			return JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData(stageIndex);
		}
		#endregion

		#region On Click
		/// <summary>
		/// Forwards the click. Without a listener, nothing happens.
		/// </summary>
		void OnClickBattle()
		{
			if(onClickBattleStart != null)
			{
				onClickBattleStart();
			}
		}
		#endregion
	}
}
