/*
 * Shows a user's avatar icon, name and clan in one slot. Init resolves the avatar sprite and name
 * label by trying several child paths. It then creates a nested clan slot once and initializes it
 * on the same target, so the clan widgets are searched within the same hierarchy. SetData fills
 * all three parts, and the clan part always goes through the clan slot's empty-name handling.
 */
namespace UIComponent
{
	using UnityEngine;

	/// <summary>
	/// 유저 정보 슬롯
	/// </summary>
	public class UIUserSlot : UIComponentSlotBase
	{
		private UISprite		m_imgAvatarIcon;
		private UILabel			m_lblUserName;
		private UIClanSlot		m_clan;
		
		public override void Init( Transform target )
		{
			base.Init(target);

			if( m_imgAvatarIcon == null )
			{
				m_imgAvatarIcon = JalroRio.UITool.FindComponent<UISprite>(m_target, "imgAvatar");
			}
			if( m_imgAvatarIcon == null )
			{
				m_imgAvatarIcon = JalroRio.UITool.FindComponent<UISprite>(m_target, "Avatar/imgAvatar");
			}
			if( m_lblUserName == null )
			{
				m_lblUserName	= JalroRio.UITool.FindComponent<UILabel>(m_target, "lblUserName");
			}
			if( m_lblUserName == null )
			{
				m_lblUserName	= JalroRio.UITool.FindComponent<UILabel>(m_target, "Name/lblUserName");
			}
			if( m_lblUserName == null )
			{
				m_lblUserName	= JalroRio.UITool.FindComponent<UILabel>(m_target, "User/lblUserName");
			}
			if( m_lblUserName == null )
			{
				m_lblUserName	= JalroRio.UITool.FindComponent<UILabel>(m_target, "User/Name/lblUserName");
			}
			
			// The clan slot is created once and reused by later Init calls.
			if( m_clan == null )
			{
				m_clan			= new UIClanSlot();
			}
			m_clan.Init(target);
		}

		public void SetData(UserDataBase user_data)
		{
			SetData(user_data.AvatarIdx, user_data.UserName, user_data.ClanMark, user_data.ClanName);
		}
		
		public void SetData(int avatar_idx, string user_name, int clan_mark, string clan_name)
		{
			if( m_imgAvatarIcon != null )
			{
				// The icon uses the sprite of the avatar's default costume. With no matching row,
				// the sprite name is cleared.
				var data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetDataDefaultCostume(avatar_idx);
				if( data != null )
				{
					m_imgAvatarIcon.spriteName = data.sprite_name;
				}
				else
				{
					m_imgAvatarIcon.spriteName = string.Empty;
				}
			}
			
			if( m_lblUserName != null )
			{
				m_lblUserName.text = user_name;
			}
			
			if( m_clan != null )
			{
				// No level is passed, so the clan slot uses its default of -1 and shows the name
				// without a level.
				m_clan.SetData(clan_mark, clan_name);
			}
		}
	}
}
