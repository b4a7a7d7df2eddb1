// The game's shared types in namespace Global that the scripts name and no file declared.
// Numbers are fixed where the code fixes them (casts, comparisons with table bytes, sibling enums); elsewhere they are
// plain sequences. Some names are compared by the code with a byte, an int or another enum: those are static classes of
// constants of that type, since an enum member would not compare.
namespace Global
{
	/// <summary>
	/// AI target search order (table "ai" search_1, users' search_list).
	/// CENTER..SUPPORT and MINE are the building kinds: CommanderManager.Get_BldgType((int)type) maps 0,1,2,3,7 to BldgType.
	/// </summary>
	public enum SearchType : int
	{
		/// <summary>
		/// -1 is outside what Get_BldgType maps.
		/// </summary>
		NONE = -1,
		CENTER = 0,
		RESOURCE,
		BATTLE,
		SUPPORT,
		NEARBY,
		NEARBY_EM,
		UNIT,
		/// <summary>
		/// MINE is pinned to 7, so AIR, GROUNDnAIR and BATTLE_EM follow as 8, 9 and 10. A member
		/// added before MINE would collide with it.
		/// </summary>
		MINE = 7,
		AIR,
		GROUNDnAIR,
		BATTLE_EM,
	}

	public enum Unit_Animation_State : int
	{
		IDLE = 0,
		WALK,
		ATTACK,
		ATTACK_AIR,
		AIR_BATTLE,
		OPENING,
		DIE,
		VICTORY,
		DEFEAT,
		UNKNOWN,
	}

	public enum UNIT_ANIMATION_CLIP : int
	{
		Idle = 0,
		Attack,
		Hit,
		Death,
		Opening,
	}

	public enum UNIT_MODE : int
	{
		TOWN = 0,
		TARGETSEARCH,
		TARGETMOVE,
		POINTMOVE,
		ATTACK,
		SHADOW,
		DIE,
	}

	/// <summary>
	/// Unit kinds as the unit table's byte unit_type holds them (DEF_UNIT_TYPE: 1 = avatar); the hero is the avatar.
	/// Constants: UnitManager compares them with TableUnit.Data.unit_type (a byte).
	/// </summary>
	public static class UNIT_TYPE
	{
		public const byte AVATAR = 1;
		/// <summary>
		/// Both names are 1, so either one matches an avatar's unit_type.
		/// </summary>
		public const byte HERO = 1;
	}

	/// <summary>Unit category; air as DEF_MOVE_TYPE numbers it (2).</summary>
	public enum UNIT_CATEGORY : int
	{
		Air = 2,
	}

	/// <summary>Unit move types as IUnitTargetInfomation.Get_MoveType() returns them (DEF_MOVE_TYPE: 1 land, 2 air).</summary>
	public enum UNIT_MOVE_TYPE : int
	{
		/// <summary>
		/// Starts at 1, so 0 has no name.
		/// </summary>
		UNIT_MOVE_TYPE_GROUND = 1,
		UNIT_MOVE_TYPE_FLY = 2,
	}

	/// <summary>Same numbers as UNIT_MOVE_TYPE; constants because UnitSkill compares them with Get_MoveType() (a byte).</summary>
	public static class UNIT_MOVETYPE
	{
		public const byte FLY = 2;
	}

	/// <summary>Unit kinds as Get_UnitType() returns them, for the mine trap (DEF_UNIT_TYPE: 1 avatar, 2 minion).</summary>
	public enum MODEL_TYPE : int
	{
		MODEL_TYPE_MY = 0,
		MODEL_TYPE_MY_HERO = 1,
		MODEL_TYPE_MY_MINION = 2,
	}

	/// <summary>
	/// A unit kind after DEF_UNIT_TYPE's (0 none, 1 avatar, 2 minion), so that neither matches it.
	/// Constant because UnitSkill compares it with UnitAttribute.UnitType (a byte).
	/// </summary>
	public static class MINIONTYPE
	{
		public const byte ESQUIPMENT = 3;
	}

	/// <summary>Tab of the unit table's GetDataIdxArray.</summary>
	public enum UNIT_VIEW_TAP : int
	{
		MINION = 2,		// Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION, as UIBarrack_ListMinion asks for it
	}

	public enum SkillCondition_BuffType : int
	{
		ATTACK = 0,
		ATTACK_PCT,
		ATTACK_DISTANCE_PCT,
		ATTACK_SPEED_PCT,
		HP,
		HP_PCT,
		MOVE_SPEED,
		MOVE_SPEED_PCT,
		MP,
		MP_PCT,
		MP_COST_DOWN,
		MP_COST_DOWN_PCT,
		CLAN_ATK,
		CLAN_HP,
		CLAN_AS,
		CLAN_MS,
	}

	/// <summary>
	/// Skill kinds of the unit skill table (byte skill_type). UserDataManager counts skill_type 2 as active and 3 as
	/// passive, as DEF_SKILL_TYPE does. Constants: UnitSkill compares them with an ObscuredByte.
	/// </summary>
	public static class SKILL_TYPE
	{
		public const byte ACTIVE = 2;
		public const byte PASSIVE = 3;
		/// <summary>
		/// 4 is beyond the 2 and 3 that UserDataManager counts.
		/// </summary>
		public const byte OVERALL = 4;
	}

	/// <summary>Skill target kinds (byte skill_target_type), numbered as DEF_UNIT_SKILL_TARGET_TYPE. UnitSkill switches on a byte with them.</summary>
	public static class SKILL_TARGETTYPE
	{
		public const byte HEAL = 1;
		public const byte ATTACK_ENEMY = 2;
		public const byte HEAL_ALL = 3;
		public const byte ATTACK_ALL = 4;
		public const byte BOTHPVP = 5;
	}

	/// <summary>Skill target sub kinds (byte skill_target_sub_type).</summary>
	public static class SkillApplyType
	{
		public const byte ONLY_MINION = 1;
		public const byte WITHOUT_AIR = 2;
	}

	/// <summary>Skill location kinds (byte skill_location_type), numbered as DEF_SKILL_LOCATION_TYPE (1 self, 2 target).</summary>
	public static class SKILL_LOCATIONTYPE
	{
		public const byte SELF = 1;
		public const byte TARGET = 2;
		/// <summary>
		/// 3 lies outside DEF_SKILL_LOCATION_TYPE's 1 and 2.
		/// </summary>
		public const byte TARGET_POSITION = 3;
	}

	/// <summary>
	/// Skill attack kinds (byte attack_type). 16 and 17 are the skills without a drag (BattleModule_AvataSkill tests
	/// attack_type 16 or 17, UnitSkill tests ALLSKILL or ALLHEAL for the same thing).
	/// </summary>
	public static class ATTACKTYPE
	{
		public const byte DRAG_PIERCE = 1;
		public const byte DRAG_FAN = 2;
		public const byte CIRCLE = 3;
		public const byte HEAL_SINGLETARGET = 4;
		public const byte HORIZON_TIGILIN = 5;
		public const byte VERTICAL = 6;
		public const byte HEAL = 7;
		public const byte ATTACK_ONLYCENTER = 8;
		public const byte ATTACK_POINT = 9;
		public const byte ATTACK_ONLYBOX = 10;
		public const byte ALLSKILL = 16;
		public const byte ALLHEAL = 17;
	}

	/// <summary>The heal attack kind, as ATTACKTYPE.HEAL.</summary>
	public enum AttackType : byte
	{
		/// <summary>
		/// Equal to ATTACKTYPE.HEAL (7), so casting either one gives the same byte.
		/// </summary>
		HEAL = ATTACKTYPE.HEAL,
	}

	/// <summary>Targets of a dragged skill bullet, as bits: Drag_Bullet tests ALL first, then each kind.</summary>
	[System.Flags]
	public enum TARGETLIST : int
	{
		NONE = 0,
		/// <summary>
		/// ALL is a bit of its own, not the union of the others. MINION | AVATAR is 6.
		/// </summary>
		ALL = 1,
		MINION = 2,
		AVATAR = 4,
		BLDG = 8,
	}

	/// <summary>Buff effect kinds; 0 is SPELL_CATEGORY_TYPE.NONE in the same switch of EffectManager.PlayBuffEffect.</summary>
	public enum SP_BUFF_TYPE : byte
	{
		/// <summary>
		/// Starts at 1, so the kinds run 1 to 9 and 0 stays free for NONE.
		/// </summary>
		ATK_INC = 1,
		ATKSPD_INC,
		MOVE_INC,
		ATK_DEC,
		ATKSPD_DEC,
		MOVE_DEC,
		HEAL,
		STUN,
		ABSORB,
	}

	public enum SPELL_CATEGORY_TYPE : byte
	{
		NONE = 0,
	}

	/// <summary>User grade in a clan, from the server. Grade up is grade - 1 (UIClanMemberSlot), so MASTER &lt; SUBMASTER &lt; NORMAL.</summary>
	public enum USER_CLAN_GRADE : int
	{
		NONE = 0,
		MASTER = 1,
		SUBMASTER = 2,
		NORMAL = 3,
		/// <summary>
		/// The aliases share MASTER's value, so ToString of 1 need not give "MASTER".
		/// </summary>
		GROUP_MASTER = MASTER,
		GUILD_MASTER = MASTER,
	}

	/// <summary>Clan status of the user, as the server sends it ("clan_status").</summary>
	public enum USER_CLAN_STATUE : int
	{
	}

	/// <summary>User status, as the server sends it ("status").</summary>
	public enum USER_STATUS : int
	{
		NORMAL = 0,
		BLOCK,
		DEFENCE_FAIL,
	}

	/// <summary>Constant because UIClan_MainLobby compares it with ClanWarReward.status (a UIClan.CLAN_WAR_STATUS).</summary>
	public static class USER_REWARD_STATUS
	{
		/// <summary>
		/// Enum values are compile-time constants, so a const of an enum type is allowed.
		/// </summary>
		public const UIClan.CLAN_WAR_STATUS NONE = UIClan.CLAN_WAR_STATUS.NONE;
	}

	/// <summary>"No reward"; a constant because UILobbyPopupManager compares it with ItemData.ItemType (an EDEF_ITEM_TYPE).</summary>
	public static class Reward_Type
	{
		public const EDEF_ITEM_TYPE RWD_NON = EDEF_ITEM_TYPE.UNKNOWN;
	}

	/// <summary>"No item"; a constant because TableDefenceBattle compares it with ItemData.ItemType (an EDEF_ITEM_TYPE).</summary>
	public static class ANTICHEATE_KIND
	{
		public const EDEF_ITEM_TYPE NONE = EDEF_ITEM_TYPE.UNKNOWN;
	}

	/// <summary>Background musics; the names are read from data with Enum.Parse.</summary>
	public enum SOUND_BGM : int
	{
		/// <summary>
		/// SoundManager passes the member name as the table key. The names, not the numbers, must
		/// match the data.
		/// </summary>
		BGM_OpeningTheme = 0,
		BGM_TOWN,
		BGM_BATTLE_LOBBY,
		BGM_BATTLE,
		BGM_CLAN_LOBBY,
		BGM_CVC_BATTLE,
		BGM_CVC_RESULT_WIN_CLAN,
		BGM_CVC_RESULT_LOSE_CLAN,
		BGM_CVC_RESULT_LOSE_PLAYER,
		BGM_dungeon_daily_lobby,
		BGM_dungeon_daily_battle,
		BGM_dungeon_daily_victory,
		BGM_dungeon_daily_fail,
		BGM_CVC_LOBBY,
		BGM_CVC_RESULT_WIN_PLAYER,
		BGM_RANKING_RAID_LOBBY,
		BGM_RANKING_RAID_BATTLE,
		BGM_RANKING_RAID_RESULT,
	}

	/// <summary>Sound categories of the sound file table; the names are read with Enum.Parse.</summary>
	public enum SOUND_CATEGORY : int
	{
		/// <summary>
		/// UI_SOUND is the folder SoundManager uses for clips the table does not know.
		/// </summary>
		BGM = 0,
		AVATAR_VOICE,
		BLDG,
		ETC,
		FX_MINION,
		MAGIC_TOWER,
		MINION_SUMMON,
		MINI_GAME,
		UI_SOUND,
	}

	/// <summary>
	/// Building categories of the building table, numbered as DEF_BLDG_CATEGORY (1 resource, 2 battle, 3 support, 4 deco).
	/// </summary>
	public enum EBLDG_CLASS : int
	{
		/// <summary>
		/// Pinned to the table's numbers; there is no 0.
		/// </summary>
		PRODUCER = 1,
		DEFENSE = 2,
		MINIONBLDG = 3,
		UNDECORATION = 4,
	}

	/// <summary>Field deposits (no level shown): the mine kind, 7 as in BldgType.MINE.</summary>
	public enum EBLDG_CATEGORY : byte
	{
		DEPOSIT = 7,
	}

	/// <summary>Building categories that the mini-game leaves out; numbers after DEF_BLDG_CATEGORY's.</summary>
	public enum BuildingCategory : int
	{
		/// <summary>
		/// 5 and 6 follow DEF_BLDG_CATEGORY's last value, 4.
		/// </summary>
		BLD_BARRICADE = 5,
		BLD_CLANBASE = 6,
	}

	/// <summary>Deck count with nothing to unlock.</summary>
	public enum EDECK_COUNT : int
	{
		NONE = 0,
	}

	/// <summary>Label kinds for UITool.GetLevelString.</summary>
	public enum EVALUE_LABEL : int
	{
		DIGIT_TYPE_MINION_CARD_BUTTON = 0,
	}

	/// <summary>
	/// Units the unit mode creator treats apart; cast from the unit table idx. The table's numbers are not in the
	/// project, so the members are a plain sequence.
	/// </summary>
	public enum UnitName : int
	{
		/// <summary>
		/// The members run from 0 to 18. A cast idx outside that has no name.
		/// </summary>
		AvatarSeth = 0,
		AvatarBlackeyes,
		AvatarTetrium,
		MinionRedpriest,
		MinionBluepriest,
		MinionShieldman,
		MinionWrollingbuga,
		MinionWrollingbugb,
		MinionPhoenix,
		MinionSacrifice,
		MinionRaycannon,
		MinionDenemesis,
		MinionHummingbird,
		MinionHommingbird,
		MinionRunedragon,
		MinionRunedragon2,
		MinionGoblin01,
		MinionNemesis,
		MinionLilly,
	}
}
