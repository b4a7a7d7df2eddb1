/*
 * The world map widgets report their clicks through delegates and do not act on them. Each runs
 * its widget lookups only while IsInit is false, and clears the button's click list before adding
 * its own handler, so only that handler runs. The act slot passes its serialized battle type, its
 * transform and its act number to the callback given to Init. The reward panel reads the act table
 * and the user's act record to show the first star reward not yet received.
 */
using UnityEngine;
using System;

using Global;
using JalroRio;

namespace UIWorldMap
{
	/// <summary>
	/// 월드맵의 막(대륙) 또는 공중섬(PVP, 일일던전...) 버튼.
	/// 누르면 (전투 타입, 자기 위치, 막 번호) 로 알린다.
	/// </summary>
	public class UIWorldMap_ActSlot : UIObjectBase
	{
		public EBATTLE_TYPE m_battleType = EBATTLE_TYPE.PVE;
		public int m_act = 0;

		private Action<EBATTLE_TYPE, Transform, int> m_onClick;
		private UIButton m_btnSlot;
		private UITexture m_imgAct;

		/// <summary>
		/// The callback is replaced on every call, even after the first init; a null data keeps the
		/// current texture.
		/// </summary>
		public void Init(Action<EBATTLE_TYPE, Transform, int> onClick, Act_Set data = null)
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_btnSlot = GetComponent<UIButton>();
				// Clearing drops any click handlers set up in the Inspector, so a click only
				// reaches OnClick_Slot.
				m_btnSlot.onClick.Clear();
				m_btnSlot.onClick.Add(new EventDelegate(OnClick_Slot));
				m_imgAct = UITool.FindComponent<UITexture>(this, "imgAct");
			}

			m_onClick = onClick;

			if (data != null)
			{
				m_imgAct.mainTexture = data.texture;
			}
		}

		public void SetButtonEnable(bool isEnable)
		{
			// m_btnSlot is set only in Init, so this needs Init first.
			m_btnSlot.isEnabled = isEnable;
		}

		private void OnClick_Slot()
		{
			if (m_onClick != null)
			{
				m_onClick(m_battleType, transform, m_act);
			}
		}
	}

	/// <summary>
	/// 막 클리어 보상 (별 수에 따른 보상 받기).
	/// 받을 보상이 있으면 받기 버튼이 켜지고, 누르면 onDelReceive 로 알린다.
	/// </summary>
	public class UIClearReward_PVE : UIObjectBase
	{
		public Action onDelReceive;

		private UILabel m_lblTitle;
		private UILabel m_lblDesc;
		private UILabel m_lblStar;
		private UIButton m_btnReceive;
		private UICard.UIItemInfo m_itemInfo;

		protected override void Init()
		{
			if (IsInit.Equals(false))
			{
				base.Init();

				m_lblTitle = UITool.FindComponent<UILabel>(this, "lblTitle");
				m_lblDesc = UITool.FindComponent<UILabel>(this, "lblDesc");
				m_lblStar = UITool.FindComponent<UILabel>(this, "lblStar");
				m_itemInfo = UITool.FindComponent<UICard.UIItemInfo>(this, "ItemInfo");
				m_btnReceive = UITool.FindComponent<UIButton>(this, "BtnReceive");
				m_btnReceive.onClick.Clear();
				m_btnReceive.onClick.Add(new EventDelegate(OnClick_Receive));
			}
		}

		public void SetInfoString(string title, string desc)
		{
			// Both SetInfoString and SetActData call Init, so either one can be the first call on
			// the panel.
			Init();

			m_lblTitle.text = title;
			m_lblDesc.text = desc;
		}

		/// <summary>
		/// 아직 받지 않은 다음 보상과 모은 별 수를 보여준다.
		/// </summary>
		public void SetActData(int actIdx, int starCount)
		{
			Init();

			TableStageAct.Data dataAct = SingletonBase<TableManager>.Instance.Get<TableStageAct>().GetData(actIdx);
			UserDataManager.Users_Act userAct = null;
			UserDataManager userData = GlobalBase<UserDataManager>.Instance;
			if (userData.users_acts != null)
			{
				userData.users_acts.TryGetValue(actIdx, out userAct);
			}

			TableStageAct.Data.StarData next = null;
			if (dataAct != null)
			{
				// The scan stops at the first reward not yet received: with rewards 1 and 2 taken
				// it picks index 2, and with no user record it picks index 0.
				for (int i = 0; i < dataAct.star_data.Length && next == null; ++i)
				{
					if (IsReceived(userAct, i) == false)
					{
						next = dataAct.star_data[i];
					}
				}
			}

			// No act row, or every reward already taken: only the star count shows, the item is
			// hidden and the button is off.
			if (next == null)
			{
				m_lblStar.text = starCount.ToString();
				m_itemInfo.gameObject.SetActive(false);
				m_btnReceive.isEnabled = false;
				return;
			}

			// With 7 stars and need_star 9 this shows "7/9" and keeps the button off until the
			// count reaches 9.
			m_lblStar.text = string.Format("{0}/{1}", starCount, next.need_star);
			m_itemInfo.gameObject.SetActive(true);
			m_itemInfo.SetData(next.item_data);
			m_btnReceive.isEnabled = starCount >= next.need_star;
		}

		private static bool IsReceived(UserDataManager.Users_Act userAct, int index)
		{
			if (userAct == null)
			{
				return false;
			}

			switch (index)
			{
				case 0: return userAct.IsReward1;
				case 1: return userAct.IsReward2;
				case 2: return userAct.IsReward3;
				// Index 3 and every index above it read IsReward4, so a star_data longer than four
				// entries checks that one flag for each extra entry.
				default: return userAct.IsReward4;
			}
		}

		private void OnClick_Receive()
		{
			if (onDelReceive != null)
			{
				onDelReceive();
			}
		}
	}
}
