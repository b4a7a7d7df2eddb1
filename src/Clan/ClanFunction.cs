/*
 * Static helpers that turn clan state and table values into numbers, strings and icon names for
 * the clan UI. Fixed costs and times are read from the define-constant table by string key. Buff,
 * bless, research and war state is read at call time from the user's clan data in the user-data
 * manager. Remaining times are stored end times minus the time manager's ServerTime. Research
 * values come from the clan lab table row for a level, so the level lookup feeds price, reward and
 * comment text. Bless calls reach the gold and lime research types through ConvertType, so a bless
 * and its research share names and values.
 */
using System;
using System.Collections.Generic;
using JalroRio;
using Global;

namespace Clan
{
	/// <summary>
	/// Holds no state of its own; every call reads the shared singletons when it runs, so results
	/// follow whatever the user-data manager and tables hold at that moment.
	/// </summary>
	public static class ClanFunction
	{

		#region Singleton Refference


		#endregion

		#region Variable


		#endregion

		#region Logic

		//	Define
		static public int GetClanSetupCost( )
		{
			// Each getter in this block reads one integer from the define-constant table, keyed by
			// its string literal; changing a key changes which row is read.
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "DEF_CLAN_SETUP_COST" );
		}

		static public int GetClanBuffBuyRuby( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "DEF_CLAN_BUFF_BUY_RUBY" );
		}

		static public int GetClanBuffTime( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "DEF_CLAN_BUFF_TIME" );
		}

		static public int GetClanShopBuyCCP( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_SHOP_BUY_CCP" );
		}

		static public int GetClanShopRefreshRuby( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_SHOP_REFRESH_RUBY" );
		}

		/// <summary>
		/// GetBless_NeedPrice reads this same key for both bless types.
		/// </summary>
		static public int GetClanBonusBuyCAP( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_BUY_CAP" );
		}

		/// <summary>
		/// GetResearch_CoolAmount passes the three cool-time values as hours to a TimeSpan; for
		/// example, 8 becomes 28800 seconds.
		/// </summary>
		static public int GetClanBonusCoolTimeGold( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_COOLTIME_GOLD" );
		}

		static public int GetClanBonusCoolTimeLime( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_COOLTIME_LIME" );
		}

		static public int GetClanBonusCoolTimeRuby( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_COOLTIME_RUBY" );
		}

		static public int GetClanBonusLifeTime( )
		{
			return SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_LIFETIME" );
		}


		//	Buff 
		static public ECLAN_BUFF_TYPE GetBuff_TypeByTable( int buff_idx )
		{
			// NONE is kept when the row is missing or when its condition maps to a type other than
			// the four clan stats.
			ECLAN_BUFF_TYPE buff_type = ECLAN_BUFF_TYPE.NONE;

			TableConditionList.Data data = SingletonBase<TableManager>.Instance.Get<TableConditionList>().GetData( buff_idx );
			if( data != null )
			{
				// Enum.Parse is case-sensitive here and throws when conditionName is not a member
				// name of BulletCondition_Type.
				switch( (Global.BulletCondition_Type)System.Enum.Parse( typeof( Global.BulletCondition_Type ), data.conditionName ) )
				{
					case Global.BulletCondition_Type.CLAN_HP:			buff_type = ECLAN_BUFF_TYPE.HEALTH;			break;
					case Global.BulletCondition_Type.CLAN_ATK:			buff_type = ECLAN_BUFF_TYPE.ATTACK_POWER;	break;
					case Global.BulletCondition_Type.CLAN_MS:			buff_type = ECLAN_BUFF_TYPE.MOVE_SPEED;		break;
					case Global.BulletCondition_Type.CLAN_AS:			buff_type = ECLAN_BUFF_TYPE.ATTACK_SPEED;	break;
				}
			}

			return buff_type;
		}

		/// <summary>
		/// atlasName is set to "Icon" for every input. The "_on" sprite is chosen when activate is
		/// true, and NONE leaves the returned name empty.
		/// </summary>
		static public string GetBuff_SpriteName( bool activate, ECLAN_BUFF_TYPE buff_type, ref string atlasName )
		{
			string spriteName = string.Empty;
			atlasName = "Icon";
			switch( buff_type )
			{
				case ECLAN_BUFF_TYPE.ATTACK_POWER:
					spriteName = !activate ? "Icon_clanbuff_power"		: "Icon_clanbuff_power_on";
					break;

				case ECLAN_BUFF_TYPE.MOVE_SPEED:
					spriteName = !activate ? "Icon_clanbuff_movespeed"	: "Icon_clanbuff_movespeed_on";
					break;

				case ECLAN_BUFF_TYPE.ATTACK_SPEED:
					spriteName = !activate ? "Icon_clanbuff_attackspeed": "Icon_clanbuff_attackspeed_on";
					break;

				case ECLAN_BUFF_TYPE.HEALTH:
					spriteName = !activate ? "Icon_clanbuff_health"		: "Icon_clanbuff_health_on";
					break;
			}

			return spriteName;
		}
		static public string GetBuff_Desc( ECLAN_BUFF_TYPE buff_type )
		{
			// Returns empty when the user holds no buff record of this type.
			UsersClanData.ClanBuff clanBuffData = GlobalBase<UserDataManager>.Instance.UsersClan.GetClanBuffData( buff_type );
			if( clanBuffData == null )
			{
				return string.Empty;
			}

			TableConditionList.Data data = SingletonBase<TableManager>.Instance.Get<TableConditionList>().GetData( clanBuffData.Idx );
			string desc = SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetDesc( data.conditionName );
			// The cast applies before the division, so value_pct is truncated and then
			// integer-divided; for example, 1550 becomes 15. The constant-table description is
			// used as a format string with that number as argument 0.
			return string.Format( desc, (int)data.value_pct / 100 );
		}

		static public string GetBuff_DetailDesc( ECLAN_BUFF_TYPE buff_type )
		{
			return string.Empty;
		}

		/// <summary>
		/// When dicBuff is given, only that dictionary is searched and the user's clan data is not
		/// read, so a buff missing from it gives 0.
		/// </summary>
		static public double GetBuff_GoalTime( ECLAN_BUFF_TYPE buff_type, Dictionary< ECLAN_BUFF_TYPE, UsersClanData.ClanBuff > dicBuff = null )
		{
			double goaltime = 0;
			UsersClanData.ClanBuff clanBuffData = null;
			if( dicBuff == null )
			{
				clanBuffData = GlobalBase<UserDataManager>.Instance.UsersClan.GetClanBuffData( buff_type );
			}
			else
			{
				if( dicBuff.ContainsKey( buff_type ) )
				{
					clanBuffData = dicBuff[ buff_type ];
				}
			}

			if( clanBuffData != null )
			{
				// EndTime is an absolute server time; the remain-time methods compare it with
				// TimeManager.ServerTime.
				goaltime = clanBuffData.EndTime;
			}

			return goaltime;
		}

		/// <summary>
		/// Uses the same lookup as GetBuff_GoalTime. With no buff found, the result is 0 minus the
		/// server time, which GetBuff_IsUsing reads as not in use.
		/// </summary>
		static public double GetBuff_RemainTime( ECLAN_BUFF_TYPE buff_type, Dictionary< ECLAN_BUFF_TYPE, UsersClanData.ClanBuff > dicBuff = null )
		{
			double remainTime = 0;
			UsersClanData.ClanBuff clanBuffData = null;
			if( dicBuff == null )
			{
				clanBuffData = GlobalBase<UserDataManager>.Instance.UsersClan.GetClanBuffData( buff_type );
			}
			else
			{
				if( dicBuff.ContainsKey( buff_type ) )
				{
					clanBuffData = dicBuff[ buff_type ];
				}
			}

			if( clanBuffData != null )
			{
				remainTime = clanBuffData.EndTime;
			}

			return remainTime - GlobalBase<TimeManager>.Instance.ServerTime;
		}

		static public string GetBuff_RemainTimeString( ECLAN_BUFF_TYPE buff_type, Dictionary< ECLAN_BUFF_TYPE, UsersClanData.ClanBuff > dicBuff = null )
		{
			string convertText = string.Empty;

			double remainTime = GetBuff_RemainTime( buff_type, dicBuff );
			// The cast drops fractional seconds toward zero; for example, 59.9 becomes 59.
			convertText = UITool.ConvertTimeText( (int)remainTime );
			return convertText;
		}

		static public bool GetBuff_IsUsing( ECLAN_BUFF_TYPE buff_type, Dictionary< ECLAN_BUFF_TYPE, UsersClanData.ClanBuff > dicBuff = null )
		{
			bool isUsing = false;
			double remainTime = GetBuff_RemainTime( buff_type, dicBuff );
			// A buff counts as active only while strictly more than zero seconds remain, so at
			// exactly its end time it is off.
			isUsing = remainTime > 0;
			return isUsing;
		}

		/// <summary>
		/// Returns the UserName stored on the buff record, or empty when the user has no buff of
		/// this type.
		/// </summary>
		static public string GetBuff_Actuator( ECLAN_BUFF_TYPE buff_type )
		{
			UsersClanData.ClanBuff clanBuffData = GlobalBase<UserDataManager>.Instance.UsersClan.GetClanBuffData( buff_type );
			if( clanBuffData == null )
			{
				return string.Empty;
			}

			return clanBuffData.UserName;
		}

		/// <summary>
		/// Gold and lime use the currency item icons at index 0, and that lookup fills atlasName.
		/// Any other type returns empty and leaves atlasName untouched.
		/// </summary>
		static public string GetBless_SpriteName( EBless_Type bless_type, ref string atlasName )
		{
			string spriteName = string.Empty;
			switch( bless_type )
			{
				case EBless_Type.GOLD_BLESS:
					spriteName = GlobalFunction.GetItemSpriteName( EDEF_ITEM_TYPE.GOLD, 0, ref atlasName );
					break;

				case EBless_Type.LIME_BLESS:
					spriteName = GlobalFunction.GetItemSpriteName( EDEF_ITEM_TYPE.LIME, 0, ref atlasName );
					break;
			}

			return spriteName;
		}

		/// <summary>
		/// The name comes from the matching research type, so a bless and its research show the
		/// same text.
		/// </summary>
		static public string GetBless_Name( EBless_Type bless_type )
		{
			EResearch_Type research_type = ConvertType( bless_type );
			return GetResearch_Name( research_type );
		}

		static public double GetBless_GoalTime( EBless_Type bless_type )
		{
			// Returns 0 when the clan or its info block is not loaded, and GetBless_IsUsing then
			// reads that as inactive.
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData == null ||
				GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo == null )
			{
				return 0;
			}

			double goalTime = 0;
			switch( bless_type )
			{
				// These end times come from m_clanInfo, whereas GetResearch_MyRemainTime reads its
				// times from m_clanUsers.
				case EBless_Type.GOLD_BLESS:		goalTime = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.GoldTime;	break;
				case EBless_Type.LIME_BLESS:		goalTime = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.LimeTime;	break;
			}

			return goalTime;
		}

		static public bool GetBless_IsUsing( EBless_Type bless_type )
		{
			bool isUsing = false;

			double goalTime = GetBless_GoalTime( bless_type );
			// The comparison is strict, so a goal time equal to the server time is not in use.
			isUsing = goalTime > GlobalBase<TimeManager>.Instance.ServerTime;

			return isUsing;
		}

		/// <summary>
		/// Gold and lime share one price from CLAN_BONUS_BUY_CAP, and any other type costs 0.
		/// </summary>
		static public int GetBless_NeedPrice( EBless_Type bless_type )
		{
			int needCorpAmount = 0;

			switch( bless_type )
			{
				case EBless_Type.GOLD_BLESS:
				case EBless_Type.LIME_BLESS:
					needCorpAmount = SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue( "CLAN_BONUS_BUY_CAP" );
					break;
			}

			return needCorpAmount;
		}

		/// <summary>
		/// Inserts the first value for the bless research's current level into the bless's
		/// localized message.
		/// </summary>
		static public string GetBless_OnPopupMessage( EBless_Type bless_type )
		{
			EResearch_Type research_type = ConvertType( bless_type );
			int tableIndex = 0;

			// When no clan lab row exists for that level, value01 is empty and the message is
			// formatted with an empty argument.
			int currLevel = GetResearch_Level( research_type );
			string value01 = GetResearch_LevelValue01( research_type, currLevel );
			switch( bless_type )
			{
				case EBless_Type.GOLD_BLESS:	tableIndex = 10050159;	break;
				case EBless_Type.LIME_BLESS:	tableIndex = 10050160;	break;
			}

			//	UI Message
			return string.Format( GlobalFunction.GetString( tableIndex ), value01 );
		}


		//	Research
		static public string GetResearch_SpriteName( EResearch_Type research_type, ref string atlasName )
		{
			// Currency bonuses take their icon and atlas from the item sprite lookup, while member
			// count and shop reset use fixed sprites in "Icon". Skill, operation and bunker set
			// only the atlas and return empty. Any other value leaves atlasName unchanged.
			string spriteName = string.Empty;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:
					spriteName = GlobalFunction.GetItemSpriteName( EDEF_ITEM_TYPE.GOLD, 0, ref atlasName );
					break;

				case EResearch_Type.LIME_BONUS:
					spriteName = GlobalFunction.GetItemSpriteName( EDEF_ITEM_TYPE.LIME, 0, ref atlasName );
					break;

				case EResearch_Type.RUBY_BONUS:
					spriteName = GlobalFunction.GetItemSpriteName( EDEF_ITEM_TYPE.RUBY, 0, ref atlasName );
					break;

				case EResearch_Type.MEMBER_COUNT:
					spriteName = "Icon_lab_member";
					atlasName = "Icon";
					break;

				case EResearch_Type.SHOP_RESET_TIME:
					spriteName = "Icon_lab_shop";
					atlasName = "Icon";
					break;

				case EResearch_Type.CLAN_SKILL:
				case EResearch_Type.OPERATION:
				case EResearch_Type.BUNKER:
					spriteName = string.Empty;
					atlasName = "Icon";
					break;
			}

			return spriteName;
		}

		static public string GetResearch_Name( EResearch_Type research_type )
		{
			// Skill, operation, bunker and NONE keep index 0 and get whatever
			// GlobalFunction.GetString returns for 0.
			int tableIndex = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			tableIndex = 10050146;	break;
				case EResearch_Type.LIME_BONUS:			tableIndex = 10050147;	break;
				case EResearch_Type.RUBY_BONUS:			tableIndex = 10050148;	break;
				case EResearch_Type.MEMBER_COUNT:		tableIndex = 10050149;	break;
				case EResearch_Type.SHOP_RESET_TIME:	tableIndex = 10050071;	break;
			}

			return GlobalFunction.GetString( tableIndex );
		}

		static public string GetResearch_Explain( EResearch_Type research_type )
		{
			// Only the five upgradable research types have explain strings; the rest fall to index
			// 0, as in GetResearch_Name.
			int tableIndex = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			tableIndex = 10050150;		break;
				case EResearch_Type.LIME_BONUS:			tableIndex = 10050151;		break;
				case EResearch_Type.RUBY_BONUS:			tableIndex = 10050152;		break;
				case EResearch_Type.MEMBER_COUNT:		tableIndex = 10050153;		break;
				case EResearch_Type.SHOP_RESET_TIME:	tableIndex = 10050154;		break;
			}

			return GlobalFunction.GetString( tableIndex );
		}

		static public int GetResearch_Level( EResearch_Type research_type )
		{
			// Returns 0 when the clan or its info block is not loaded, so every lookup built on
			// this level then uses the lab row for level 0.
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData == null ||
				GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo == null )
			{
				return 0;
			}

			int value = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.GoldLevel;			break;
				case EResearch_Type.LIME_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.LimeLevel;			break;
				case EResearch_Type.RUBY_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.RubyLevel;			break;
				case EResearch_Type.MEMBER_COUNT:		value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.MemberLevel;			break;
				case EResearch_Type.SHOP_RESET_TIME:	value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.ShopLevel;			break;
				case EResearch_Type.CLAN_SKILL:			value = 0;			break;
				case EResearch_Type.OPERATION:			value = 0;			break;
				case EResearch_Type.BUNKER:				value = 0;			break;
			}

			return value;
		}

		static public int GetResearch_LevelMax( EResearch_Type research_type )
		{
			// Returns 20 for every type and does not read research_type.
			return 20;
		}

		static public string GetResearch_LevelComent( EResearch_Type research_type, int research_level )
		{
			// The clan lab table is keyed by level, not by type; one row holds the values for
			// every research type at that level.
			TableClanLab.Data clanLabData = SingletonBase<TableManager>.Instance.Get<TableClanLab>().GetData( research_level );
			if( clanLabData == null )
			{
				return string.Empty;
			}

			int tableIndex = 0;
			// GetResearch_LevelValue01 loads the same row again, so value01 is empty only where
			// this method has already returned empty.
			string value01 = GetResearch_LevelValue01( research_type, research_level );
			string value02 = string.Empty;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			tableIndex = 10050155;		break;
				case EResearch_Type.LIME_BONUS:			tableIndex = 10050155;		break;
				case EResearch_Type.RUBY_BONUS:			tableIndex = 10050156;		break;
				case EResearch_Type.MEMBER_COUNT:		tableIndex = 10050157;		break;
				// Only shop reset fills the second format argument, using that level's shop slot
				// count; every other format receives an empty second argument.
				case EResearch_Type.SHOP_RESET_TIME:	value02 = clanLabData.ShopSlotCnt.ToString( "#,0" );
														tableIndex = 10050158;		break;
				case EResearch_Type.CLAN_SKILL:											break;
				case EResearch_Type.OPERATION:											break;
				case EResearch_Type.BUNKER:												break;
			}
					
			// Skill, operation and bunker leave tableIndex at 0.
			return string.Format( GlobalFunction.GetString( tableIndex ), value01, value02 );
		}

		static public string GetResearch_LevelValue01( EResearch_Type research_type, int research_level )
		{
			TableClanLab.Data clanLabData = SingletonBase<TableManager>.Instance.Get<TableClanLab>().GetData( research_level );
			if( clanLabData == null )
			{
				return string.Empty;
			}

			string value = string.Empty;
			switch( research_type )
			{
				// The two percent fields are integer-divided by 100 for display, while
				// GetResearch_Reward divides them by 10000; for example, 1550 shows as 15. Ruby,
				// member count and shop reset values are shown as stored. The "#,0" format adds
				// group separators.
				case EResearch_Type.GOLD_BONUS:			int _goldBonus = clanLabData.GoldBonusPer / 100;	value = _goldBonus.ToString( "#,0" );		break;
				case EResearch_Type.LIME_BONUS:			int _limeBonus = clanLabData.LimeBonusPer / 100;	value = _limeBonus.ToString( "#,0" );		break;
				case EResearch_Type.RUBY_BONUS:			int _rubyBonus = clanLabData.RubyBonus;				value = _rubyBonus.ToString("#,0");		break;
				case EResearch_Type.MEMBER_COUNT:		int _clanCnt = clanLabData.ClanCnt;					value = _clanCnt.ToString( "#,0" );		break;
				case EResearch_Type.SHOP_RESET_TIME:	value = clanLabData.ShopResetTime.ToString( "#,0" );	break;
				case EResearch_Type.CLAN_SKILL:			break;
				case EResearch_Type.OPERATION:			break;
				case EResearch_Type.BUNKER:				break;
			}

			return value;
		}

		static public int GetResearch_Reward( EResearch_Type research_type )
		{
			// The reward is computed from the table row for the user's current level.
			int value = GetResearch_Level( research_type );
			TableClanLab.Data clanLabData = SingletonBase<TableManager>.Instance.Get<TableClanLab>().GetData( value );
			if( clanLabData == null )
			{
				return 0;
			}

			int reward = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:
					float baseValue = (float)GlobalBase<UserDataManager>.Instance.users.Gold_Max;
					// For example, Gold_Max 20000 with GoldBonusPer 1550 gives 20000 * 1550 /
					// 10000 = 3100, and the float is floored before the cast.
					float result = baseValue * (float)clanLabData.GoldBonusPer / 10000f;
					reward = (int)Math.Floor( result );
					break;

				case EResearch_Type.LIME_BONUS:
					// baseValue and result are declared in the gold case and reused here, which C#
					// allows because all switch sections share one scope.
					baseValue = (float)GlobalBase<UserDataManager>.Instance.users.Lime_Max;
					result = baseValue * (float)clanLabData.LimeBonusPer / 10000f;
					reward = (int)Math.Floor( result );
					break;

				case EResearch_Type.RUBY_BONUS:
					if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData != null &&
						GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo != null )
					{
						// The ruby reward is the clan's RubyCount, not a table value; the lab row
						// only has to exist for control to reach here.
						reward = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanInfo.RubyCount;
					}
					break;

				case EResearch_Type.MEMBER_COUNT:		break;
				case EResearch_Type.SHOP_RESET_TIME:	break;
				case EResearch_Type.CLAN_SKILL:			break;
				case EResearch_Type.OPERATION:			break;
				case EResearch_Type.BUNKER:				break;
			}

			return reward;
		}
		
		/// <summary>
		/// Returns 0 when the clan or its per-user block is missing. Types other than the three
		/// currency bonuses keep 0 and return 0 minus the server time.
		/// </summary>
		static public double GetResearch_MyRemainTime( EResearch_Type research_type )
		{
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData == null ||
				GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers == null )
			{
				return 0;
			}

			double value = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.GoldTime;	break;
				case EResearch_Type.LIME_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.LimeTime;	break;
				case EResearch_Type.RUBY_BONUS:			value = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.m_clanUsers.RubyTime;	break;
			}

			return value - GlobalBase<TimeManager>.Instance.ServerTime;
		}

		/// <summary>
		/// Returns the share of the cool-down still left: remaining seconds over the cool time
		/// converted from hours. For example, 4 hours left of 8 gives 14400 / 28800 = 0.5.
		/// Non-currency types return 1.
		/// </summary>
		static public float GetResearch_CoolAmount( EResearch_Type research_type )
		{
			float value = 1f;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:		double remain_time = GetResearch_MyRemainTime( research_type );
													double total_time = new TimeSpan( GetClanBonusCoolTimeGold( ), 0, 0 ).TotalSeconds;
													value = (float)( remain_time / total_time );	break;

				case EResearch_Type.LIME_BONUS:		remain_time = GetResearch_MyRemainTime( research_type );
													total_time = new TimeSpan( GetClanBonusCoolTimeLime( ), 0, 0 ).TotalSeconds;
													value = (float)( remain_time / total_time );	break;

				case EResearch_Type.RUBY_BONUS:		remain_time = GetResearch_MyRemainTime( research_type );
													total_time = new TimeSpan( GetClanBonusCoolTimeRuby( ), 0, 0 ).TotalSeconds;
													value = (float)( remain_time / total_time );	break;
			}

			return value;
		}

		/// <summary>
		/// Reads the price from the table row for the user's current level.
		/// </summary>
		static public int GetResearch_NeedPrice( EResearch_Type research_type )
		{
			int value = GetResearch_Level( research_type );
			return GetResearch_NeedPrice( research_type, value );
		}

		static public int GetResearch_NeedPrice( EResearch_Type research_type, int research_level )
		{
			// A missing row, or a type with no cap column below, costs 0.
			TableClanLab.Data clanLabData = SingletonBase<TableManager>.Instance.Get<TableClanLab>().GetData( research_level );
			if( clanLabData == null )
			{
				return 0;
			}

			int value = 0;
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			value = clanLabData.GoldBonusNeedCap;	break;
				case EResearch_Type.LIME_BONUS:			value = clanLabData.LimeBonusNeedCap;	break;
				case EResearch_Type.RUBY_BONUS:			value = clanLabData.RubyBonusNeedCap;	break;
				case EResearch_Type.MEMBER_COUNT:       value = clanLabData.ClanCntNeedCap;  break;
				case EResearch_Type.SHOP_RESET_TIME:	value = clanLabData.ShopNeedCap;		break;
			}

			return value;
		}

		//	war
		static public bool GetWar_Stageing( )
		{
			//	대전중이거나 대전할곳이 있다
			return GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar != null && ( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers == null || GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.IngYN );
		}

		/// <summary>
		/// Both this and GetWar_MaxStage return 0 when there is no war or no per-user war record.
		/// </summary>
		static public int GetWar_ClearStage( )
		{
			int stageNum = 0;
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar != null && GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers != null )
			{
				stageNum = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.ClearStage;
			}

			return stageNum;
		}

		static public int GetWar_MaxStage( )
		{
			int stageNum = 0;
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar != null && GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers != null )
			{
				stageNum = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.MaxStage;
			}

			return stageNum;
		}

		/// <summary>
		/// True only while the war is scheduled and the server time lies strictly between StartTime
		/// and EndTime.
		/// </summary>
		static public bool GetWar_IsTodaySchedule( )
		{
			if( GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.IsClanWarSchedule == true &&
				GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.StartTime < GlobalBase<TimeManager>.Instance.ServerTime &&
				GlobalBase<TimeManager>.Instance.ServerTime < GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.EndTime )
			{
				return true;
			}

			return false;
		}

		 static public bool GetWar_IsLastStage( int stage_num = -1 )
		 {
		 	// -1 stands for the user's current clear stage. The result is true when that number
		 	// equals the table's StageCount.
		 	if( stage_num.Equals( -1 ) )
		 	{
		 		stage_num = GetWar_ClearStage( );
		 	}
		 	 
		 	 return stage_num == SingletonBase<TableManager>.Instance.TableClanWarStage.StageCount;
		} 

		#region Conver

		/// <summary>
		/// Only gold and lime have counterparts, in both directions; every other value maps to
		/// NONE.
		/// </summary>
		static public EResearch_Type ConvertType( EBless_Type bless_type )
		{
			switch( bless_type )
			{
			case EBless_Type.GOLD_BLESS:		return EResearch_Type.GOLD_BONUS;
			case EBless_Type.LIME_BLESS:		return EResearch_Type.LIME_BONUS;
			}

			return EResearch_Type.NONE;
		}

		static public EBless_Type ConvertType( EResearch_Type research_type )
		{
			switch( research_type )
			{
				case EResearch_Type.GOLD_BONUS:			return EBless_Type.GOLD_BLESS;
				case EResearch_Type.LIME_BONUS:			return EBless_Type.LIME_BLESS;
			}

			return EBless_Type.NONE;
		}

		#endregion

		#endregion
	}
}
