/*
 * Small view helpers that each bind to a Transform through Init and then fill UI widgets found
 * beneath it from plain values. Init must run before SetData, because it resolves the child
 * widgets by path and tries alternate paths for layouts that nest them differently. Each setter
 * skips any widget that was not found, so a prefab can carry only some of them. The clan slot
 * shows mark, name and level, and the league slot shows current and previous league with rank
 * points. The message slot shows text with a formatted time, and the reward slot switches among
 * item, minion and avatar cards so that one matches the reward.
 */
namespace UIComponent
{
	using UnityEngine;
	using JalroRio;

	/// <summary>
	/// 클랜 정보 슬롯
	/// </summary>
	public class UIClanSlot : UIComponentSlotBase
	{
		/// <summary>
		/// Any of these widgets may be absent, and every method null-checks before use, so a layout
		/// can have only the combined name-and-level label, only the separate labels, or both.
		/// </summary>
		private UIClanMarkSlot		m_slotClanMark;
		private UILabel				m_lblClanNameLevel;
		private UILabel				m_lblClanLevel;
		private UILabel				m_lblClanName;
		
		public override void Init( Transform target )
		{
			base.Init(target);
			
			// Each lookup runs only while the field is still null, so the next path is tried only
			// after the previous one failed, and a second Init keeps widgets already found.
			if( m_slotClanMark == null )
			{
				m_slotClanMark = JalroRio.UITool.FindComponent<UIClanMarkSlot>(m_target, "Mark");
			}
			if( m_slotClanMark == null )
			{
				m_slotClanMark = JalroRio.UITool.FindComponent<UIClanMarkSlot>(m_target, "Clan/Mark");
			}
			if( m_slotClanMark == null )
			{
				m_slotClanMark = JalroRio.UITool.FindComponent<UIClanMarkSlot>(m_target, "ClanMark");
			}
			if( m_slotClanMark == null )
			{
				m_slotClanMark = JalroRio.UITool.FindComponent<UIClanMarkSlot>(m_target, "Clan/ClanMark");
			}
			// The mark is reset right after lookup so a reused slot does not keep a previous
			// clan's image until SetData runs.
			if( m_slotClanMark != null )
			{
				m_slotClanMark.SetDefault();
			}
			// The labels follow the same pattern: the bare child name first, then the same name
			// under a "Clan" child.
			if( m_lblClanNameLevel == null )
			{
				m_lblClanNameLevel = JalroRio.UITool.FindComponent<UILabel>(m_target, "lblClanNameLevel");
			}
			if( m_lblClanNameLevel == null )
			{
				m_lblClanNameLevel = JalroRio.UITool.FindComponent<UILabel>(m_target, "Clan/lblClanNameLevel");
			}
			if( m_lblClanLevel == null )
			{
				m_lblClanLevel = JalroRio.UITool.FindComponent<UILabel>(m_target, "lblClanLevel");
			}
			if( m_lblClanLevel == null )
			{
				m_lblClanLevel = JalroRio.UITool.FindComponent<UILabel>(m_target, "Clan/lblClanLevel");
			}
			if( m_lblClanName == null )
			{
				m_lblClanName = JalroRio.UITool.FindComponent<UILabel>(m_target, "lblClanName");
			}
			if( m_lblClanName == null )
			{
				m_lblClanName = JalroRio.UITool.FindComponent<UILabel>(m_target, "Clan/lblClanName");
			}
		}

		/// <summary>
		/// 클랜 정보 설정
		/// </summary>
		/// <param name="clan_mark">클랜 이미지 인덱스</param>
		/// <param name="clan_name">클랜 이름</param>
		/// <param name="clan_level">클랜 레벨(-1인경우 표시 x)</param>
		public void SetData( int clan_mark, string clan_name, int clan_level = -1 )
		{
			// A null or empty name counts as no clan, whatever clan_mark and clan_level hold: the
			// mark goes back to default, both name labels get the text looked up for a fixed
			// string ID, and the level label is blanked.
			if (string.IsNullOrEmpty(clan_name))
			{
				if (m_slotClanMark != null)
				{
					m_slotClanMark.SetDefault();
				}

				if (m_lblClanNameLevel != null)
				{
					m_lblClanNameLevel.text = GlobalFunction.GetString(10120010);
				}

				if (m_lblClanName != null)
				{
					m_lblClanName.text = GlobalFunction.GetString(10120010);
				}

				if (m_lblClanLevel != null)
				{
					m_lblClanLevel.text = string.Empty;
				}
			}
			else
			{
				if (m_slotClanMark != null)
				{
					m_slotClanMark.SetData(clan_mark);
				}

				// With a level, the combined label formats the looked-up template with the level
				// as argument 0 and the name as argument 1, so level 7 and name "Wolves" fill {0}
				// with 7 and {1} with "Wolves". The default -1 leaves the name alone.
				if (m_lblClanNameLevel != null)
				{
					m_lblClanNameLevel.text = clan_level !=
						-1 ? string.Format(GlobalFunction.GetString(10040217), (object)clan_level, (object)clan_name) : clan_name;
				}

				if (m_lblClanName != null)
				{
					m_lblClanName.text = clan_name;
				}

				if (m_lblClanLevel != null)
				{
					m_lblClanLevel.text = JalroRio.UITool.GetLevelString(clan_level, 0);
				}
			}
		}

		/// <summary>
		/// Blanks every label and returns the mark to its default image; unlike SetData with an
		/// empty name, no placeholder text is shown.
		/// </summary>
		public void Release()
		{
			if (m_slotClanMark != null)
			{
				m_slotClanMark.SetDefault();
			}
			if (m_lblClanNameLevel != null)
			{
				m_lblClanNameLevel.text = string.Empty;
			}
			if (m_lblClanLevel != null)
			{
				m_lblClanLevel.text = string.Empty;
			}
			if (m_lblClanName != null)
			{
				m_lblClanName.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// 리그 정보 슬롯
	/// </summary>
	public class UILeagueSlot : UIComponentSlotBase
	{
		/// <summary>
		/// Widgets for the current league image and name, the rank point display and the previous
		/// league image; any may be missing.
		/// </summary>
		private UISprite		m_imgLeague;
		private UILabel			m_lblLeague;
		private UISprite		m_imgPreLeague;
		private UICard.UIItemInfo m_rankPoint;

		public override void Init( Transform target )
		{
			base.Init(target);
			
			// Unlike the clan slot, every field is reassigned on each Init, first from the bare
			// child name and then from the same name under "League".
			m_imgLeague			= JalroRio.UITool.FindComponent<UISprite>(m_target, "imgLeague");
			if (m_imgLeague == null)
			{
				m_imgLeague			= JalroRio.UITool.FindComponent<UISprite>(m_target, "League/imgLeague");
			}
			m_lblLeague			= JalroRio.UITool.FindComponent<UILabel>(m_target, "lblLeague");
			if (m_lblLeague == null)
			{
				m_lblLeague = JalroRio.UITool.FindComponent<UILabel>(m_target, "League/lblLeague");
			}
			m_rankPoint			= JalroRio.UITool.FindComponent<UICard.UIItemInfo>(m_target, "RankPoint");
			if (m_rankPoint == null)
			{
				m_rankPoint = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(m_target, "League/RankPoint");
			}
			// The previous-league image falls back to a child with a different name, "imgLeague"
			// under "PreLeague".
			m_imgPreLeague		= JalroRio.UITool.FindComponent<UISprite>(m_target, "imgPreLeague");
			if( m_imgPreLeague == null )
			{
				m_imgPreLeague	= JalroRio.UITool.FindComponent<UISprite>(m_target, "PreLeague/imgLeague");
			}
		}
		
		/// <summary>
		/// 리그 정보 설정
		/// </summary>
		/// <param name="league_idx">리그 인덱스</param>
		/// <param name="rank_point">표시할 숫자 정보</param>
		public void SetData( int league_idx, int rank_point, int pre_league_idx = 0 )
		{
			if( m_imgLeague != null )
			{
				JalroRio.UITool.SetLeagueImage(m_imgLeague, league_idx);
			}
			if( m_lblLeague != null )
			{
				JalroRio.UITool.SetLeagueName(m_lblLeague, league_idx);
			}
			if (m_rankPoint != null)
			{
				// Rank points are shown through the item card's price display, using the rank
				// point item type.
				m_rankPoint.SetData_Price(Global.EDEF_ITEM_TYPE.RANK_POINT, rank_point, false);
			}
			// When the caller omits pre_league_idx, 0 is still passed to SetLeagueImage, so what
			// that index shows depends on that helper.
			if( m_imgPreLeague != null )
			{
				JalroRio.UITool.SetLeagueImage(m_imgPreLeague, pre_league_idx);
			}
		}
	}

	/// <summary>
	/// 메세지 / 시간 정보
	/// </summary>
	public class UIMessageTimeSlot : UIComponentSlotBase
	{
		private UILabel			m_lblMessage;
		private UILabel			m_lblTime;
		
		public override void Init( Transform target )
		{
			base.Init(target);

			// Both labels are looked up only at their direct paths, with no fallbacks.
			m_lblMessage		= JalroRio.UITool.FindComponent<UILabel>(m_target, "lblMessage");
			m_lblTime			= JalroRio.UITool.FindComponent<UILabel>(m_target, "lblTime");
		}
		
		/// <summary>
		/// 메세지 / 시간 정보 설정
		/// </summary>
		/// <param name="message">표시할 메세지</param>
		/// <param name="seconds">표시할 시간(초)</param>
		public void SetData( string message, int seconds )
		{
			if( m_lblMessage != null )
			{
				m_lblMessage.text = message;
			}
			if( m_lblTime != null )
			{
				m_lblTime.text = JalroRio.UITool.ConvertTimeText(seconds, true, 0, JalroRio.UITool.ETIME_BASE_PART.MINUTE);
			}
		}
	}
	
	/// <summary>
	/// 보상 정보 슬롯
	/// </summary>
	public class UIRewardSlot : UIComponentSlotBase
	{
		/// <summary>
		/// Three alternative cards. After either SetData overload, at most one of them is active:
		/// the one that matches the reward kind.
		/// </summary>
		private UICard.UIItemInfo m_infoItem;
		private UICard.UIMinionInfo m_infoMinion;
		private UICard.UIAvatarInfo m_infoAvatar;
		
		public override void Init( Transform target )
		{
			base.Init(target);
			
			m_infoItem = JalroRio.UITool.FindComponent<UICard.UIItemInfo>(m_target, "Item");
			m_infoMinion = JalroRio.UITool.FindComponent<UICard.UIMinionInfo>(m_target, "Minion");
			m_infoAvatar = JalroRio.UITool.FindComponent<UICard.UIAvatarInfo>(m_target, "Avatar");
		}
		
		/// <summary>
		/// Forwards the tween flag to every card that was found, whether it is shown or hidden.
		/// </summary>
		public void SetTweenWidgetValue( bool tweenValue )
		{
			if( m_infoItem != null )
			{
				m_infoItem.SetTweenWidgetValue(tweenValue);
			}
			if( m_infoMinion != null )
			{
				m_infoMinion.SetTweenWidgetValue(tweenValue);
			}
			if( m_infoAvatar != null )
			{
				m_infoAvatar.SetTweenWidgetValue(tweenValue);
			}
		}
		
		/// <summary>
		/// Resets and hides all three cards. The whole slot is hidden too, unless setTargetActive
		/// is true.
		/// </summary>
		public void SetDefault( bool setTargetActive = false )
		{
			if( m_target != null )
			{
				m_target.gameObject.SetActive(setTargetActive);
			}

			if( m_infoItem != null )
			{
				m_infoItem.SetDefault();
				m_infoItem.SetActive(false);
			}
			if( m_infoMinion != null )
			{
				m_infoMinion.SetDefault();
				m_infoMinion.SetActive(false);
			}
			if( m_infoAvatar != null )
			{
				m_infoAvatar.SetDefault();
				m_infoAvatar.SetActive(false);
			}
		}

		/// <summary>
		/// 보상 정보 설정
		/// </summary>
		public void SetData( ItemData item_data )
		{
			// The slot root is switched on first, so a slot hidden by SetDefault reappears when it
			// is given data.
			if( m_target != null )
			{
				m_target.gameObject.SetActive(true);
			}

			// Avatar and minion rewards get their own cards. Every other item type falls through
			// to the item card.
			if( item_data.ItemType == Global.EDEF_ITEM_TYPE.AVATAR )
			{
				if( m_infoItem != null )
				{
					m_infoItem.SetDefault();
					m_infoItem.SetActive(false);
				}
				if( m_infoMinion != null )
				{
					m_infoMinion.SetDefault();
					m_infoMinion.SetActive(false);
				}
				if( m_infoAvatar != null )
				{
					m_infoAvatar.SetData(item_data);
					m_infoAvatar.SetActive(true);
				}
			}
			else if( item_data.ItemType == Global.EDEF_ITEM_TYPE.MINION )
			{
				if( m_infoItem != null )
				{
					m_infoItem.SetDefault();
					m_infoItem.SetActive(false);
				}
				if( m_infoMinion != null )
				{
					m_infoMinion.SetData(item_data);
					m_infoMinion.SetActive(true);
				}
				if( m_infoAvatar != null )
				{
					m_infoAvatar.SetDefault();
					m_infoAvatar.SetActive(false);
				}
			}
			else
			{
				if( m_infoItem != null )
				{
					m_infoItem.SetData(item_data);
					m_infoItem.SetActive(true);
				}
				if( m_infoMinion != null )
				{
					m_infoMinion.SetDefault();
					m_infoMinion.SetActive(false);
				}
				if( m_infoAvatar != null )
				{
					m_infoAvatar.SetDefault();
					m_infoAvatar.SetActive(false);
				}
			}
		}

		/// <summary>
		/// 보상 정보 설정
		/// </summary>
		public void SetData( int unit_idx, bool isUserData = false , int unitLevel = 1)
		{
			if (m_target != null)
			{
				m_target.gameObject.SetActive(true);
			}

			// The card is chosen from the unit table row rather than an item type: unit_type 1
			// uses the avatar card and any other value the minion card, while the item card stays
			// hidden in both cases. A row for unit_idx is expected to exist.
			var data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData( unit_idx );
			if( data.unit_type == 1 )
			{
				if( m_infoItem != null )
				{
					m_infoItem.SetDefault();
					m_infoItem.SetActive(false);
				}
				if( m_infoMinion != null )
				{
					m_infoMinion.SetDefault();
					m_infoMinion.SetActive(false);
				}
				// The avatar card is cast to UICard.UIUnitInfo to reach the SetData overload that
				// takes unit index, user-data flag and level.
				if( m_infoAvatar != null )
				{
					((UICard.UIUnitInfo)m_infoAvatar).SetData(unit_idx, isUserData, unitLevel);
					m_infoAvatar.SetActive(true);
				}
			}
			else
			{
				if( m_infoItem != null )
				{
					m_infoItem.SetDefault();
					m_infoItem.SetActive(false);
				}
				if( m_infoMinion != null )
				{
					m_infoMinion.SetData(unit_idx, isUserData, unitLevel);
					m_infoMinion.SetActive(true);
				}
				if( m_infoAvatar != null )
				{
					m_infoAvatar.SetDefault();
					m_infoAvatar.SetActive(false);
				}
			}
		}
	}
}
