// The game's enums outside namespace Global that the scripts name and no file declared, each in the namespace its
// callers reach. Numbers are fixed where the code fixes them (array indexes, args order, sibling enums); elsewhere
// they are plain sequences.

/// <summary>The kind of battle being played.</summary>
public enum BattleType : int
{
	NONE = 0,
	PVE,
	PVP,
	REVENGE,
	RECORD,
	CLAN,
	DAILY,
	DEFENCE,
}

/// <summary>Keys of the battle UI modules (IBattle_Module) in the battle managers' dicMoudle.</summary>
public enum BattleModule_Type : int
{
	AVATAR = 0,
	AVATARSKILL,
	MINION,
	MOVEUNIT,
	SUMMONGAUGE,
	SKILL_CANCEL,
	TIMER,
	PAUSE,
	PLAY_SPEED,
	BACKBUTTON,
	PASSIVEDINFO,
	CUTIN,
	DEFENCE_NOTE,
	DEFENCE_STAGE,
	GAMEOVER_WIN,
	GAMEOVER_LOSE,
}

/// <summary>State of the defence buildings as a whole.</summary>
public enum DEFENCE_STATE : int
{
	NONE = 0,
	LOBBY_IDLE,
	BATTLE,
	BATTLE_END,
	DESTROY,
}

/// <summary>State of one defence building's model.</summary>
public enum DEFENCE_MODEL_STATE : int
{
	NONE = 0,
	CONSTRUCT,
	LOBBY_IDLE,
	ANIM,
	SEARCH_TARGET,
	ATTACK,
	BATTLE_END,
	DESTROY,
}

/// <summary>State of a defence building's shooter.</summary>
public enum DEFENCE_SHOOT_STATE : int
{
	NONE = 0,
	READY,
	SHOOT,
	EFFECT,
	RELOAD,
}

/// <summary>Search module of a defence building (building table, int column).</summary>
public enum DEFENCE_MODULE_SEARCH_TYPE : int
{
	NONE = 0,
	NEAR,
	NEAR_NOT_DUPLICATE,
	TOWNHALL_HP,
}

/// <summary>Attack module of a defence building (building table, int column).</summary>
public enum DEFENCE_MODULE_ATTACK_TYPE : int
{
	NONE = 0,
	NORMAL,
}

/// <summary>Effect slot of a defence building's attack; an int because StateEffect.OnAttackState takes the slot number.</summary>
public static class DEFENCE_ATTACK_STATE_TYPE
{
	/// <summary>
	/// This is an int constant rather than an enum, so it passes as the slot number with no cast.
	/// </summary>
	public const int ATTACK_STATE = 0;
}

/// <summary>Side of a recorded battle; UnitPool compares its names with the turn string.</summary>
public enum TurnType : int
{
	/// <summary>
	/// UnitPool compares these names as strings, so renaming a member changes which turn matches.
	/// </summary>
	Offence = 0,
	Defence,
}

/// <summary>Positions in the args of UILobbyDetail_Manager.Activate (users building idx, upgrade view flag).</summary>
public enum EINFO : int
{
	/// <summary>
	/// The values are argument positions: args[0] is the building index and args[1] is the flag.
	/// </summary>
	BLDG_IDX = 0,
	TYPE = 1,
}

/// <summary>Building kinds of the map editor's template list.</summary>
public enum eBuildingType : int
{
	TILE = 0,
}

namespace UIClan
{
	/// <summary>Pages and pop-ups of the clan screen.</summary>
	public enum ECLAN_PAGE : int
	{
		NONE = 0,
		MAIN_LOBBY,
		SEARCH,
		CREATE,
		INFO,
		MARK_SET,
		MEMBER_LIST,
		OTHER_CLAN_MEMBER_LIST,
		BOARD,
		LAB,
		SHOP,
		DONATION,
		BUFF,
		OPERATION,
		CLAN_RAID,
		CLAN_WAR,
		CLAN_WAR_RECORD,
		CLAN_WAR_USERS,
		CLAN_WAR_SCHEDULE,
		CLAN_WAR_DECLARATION,
		CLAN_WAR_RESULT,
		EXIT,
	}

	/// <summary>Result of a clan war, as the server sends it ("status").</summary>
	public enum CLAN_WAR_STATUS : int
	{
		/// <summary>
		/// These are the server's numbers, NONE 0 through CONQUERED 5, so members must not be
		/// reordered.
		/// </summary>
		NONE = 0,
		CONQUEST,
		VICTORY,
		TIE,
		DEFEAT,
		CONQUERED,
	}

	/// <summary>Tabs of the member screen, in the order of its tab toggles; SIZE is their count.</summary>
	public enum ECLAN_MEMBERS_TAB_TYPE : int
	{
		MEMBER = 0,
		JOIN_REQUEST,
		MANAGE,
		/// <summary>
		/// SIZE must stay last because it counts the tabs above it. A new tab goes before SIZE.
		/// </summary>
		SIZE,
	}

	/// <summary>Master grade; a constant because UIClanBoardSlot compares it with the user's Global.USER_CLAN_GRADE.</summary>
	public static class ECLAN_GRADE
	{
		/// <summary>
		/// A constant of the Global enum lets callers compare it with the user's grade without a
		/// cast.
		/// </summary>
		public const Global.USER_CLAN_GRADE MASTER = Global.USER_CLAN_GRADE.MASTER;
	}
}

namespace UI_Result
{
	/// <summary>Rewards shown on the battle result slots.</summary>
	public enum Reward_Type : int
	{
		GOLD = 0,
		LIME,
		HONOR,
		RANK,
	}
}

namespace UsersClanData
{
	/// <summary>State of the user's clan join request, as the server sends it ("status").</summary>
	public enum ECLAN_ACCEPT_TYPE : int
	{
		/// <summary>
		/// The values are explicit because the server sends these numbers.
		/// </summary>
		Wait = 0,
		Cancel = 1,
	}

	/// <summary>How a clan takes members.</summary>
	public enum EClanJoinType : int
	{
		FREEDOM = 0,
		CALL_PERMISSION,
	}
}

namespace UIAttendance
{
	/// <summary>Pages of the attendance screen; Max ends the list.</summary>
	public enum Page_Type : int
	{
		Main = 0,
		Monthly,
		Consecutive,
		Accumulate,
		/// <summary>
		/// Max must stay last because it ends the page list.
		/// </summary>
		Max,
	}
}

namespace UIAttendance_NR
{
	/// <summary>Pages of the new-user attendance screen; Max ends the list.</summary>
	public enum Page_Type : int
	{
		Main = 0,
		New,
		Max,
	}
}

namespace Sort
{
	/// <summary>Value kind of a sort key.</summary>
	public enum KeyType : int
	{
		NONE = 0,
		BOOL,
		INT,
		FLOAT,
		DOUBLE,
		STRING,
	}

	/// <summary>Sort keys for SortUnitData: the same numbers as SortUnitData.SortType (ISGET, INDEX, RARITY, LEVEL, COST, HP, DAMAGE).</summary>
	public enum eSortType : int
	{
		/// <summary>
		/// Only the numbers line up with SortUnitData.SortType: COMPOSE with ISGET, RARE with
		/// RARITY and ATK with DAMAGE. Order matters and names do not.
		/// </summary>
		COMPOSE = 0,
		INDEX,
		RARE,
		LEVEL,
		COST,
		HP,
		ATK,
	}

	/// <summary>Sort keys for SortUsersMinion: the same numbers as SortUsersMinion.SortType (1 LEVEL, 2 EXP, 3 RARITY).</summary>
	public enum SORT_USER_UNIT_ATTR : int
	{
		/// <summary>
		/// No member is 0. The values start at 1 to match SortUsersMinion.SortType.
		/// </summary>
		LEVE = 1,
		RATE = 2,
		RARE = 3,
	}
}

namespace UIArmySort
{
	/// <summary>Sort choices of the army lists, in the order of their labels (text 10040407..10040411); MAX is their count.</summary>
	public enum eSortType : int
	{
		/// <summary>
		/// The label text follows the member number: RARITY uses 10040407 and HP uses 10040411. MAX
		/// is 5.
		/// </summary>
		RARITY = 0,
		LEVEL,
		COST,
		DAMAGE,
		HP,
		MAX,
	}

	/// <summary>View filters of the army lists (text 10040403..10040405); MAX is their count.</summary>
	public enum eViewType : int
	{
		/// <summary>
		/// ALL uses text 10040403 and HAVENT uses 10040405. MAX is 3.
		/// </summary>
		ALL = 0,
		HAVE,
		HAVENT,
		MAX,
	}
}

namespace UIArmy.UIUnitCollection
{
	/// <summary>View filters of the unit collection (its own copy: the collection does not import UIArmySort).</summary>
	public enum eViewType : int
	{
		ALL = 0,
		HAVE,
		HAVENT,
	}
}

namespace Guide
{
	/// <summary>Conditions of the lobby guide; the guide table names them (CheckData reads them with Enum.Parse).</summary>
	public enum ECheck_Type : int
	{
		/// <summary>
		/// CheckData parses these names from the guide table. A renamed member no longer matches
		/// its table rows, and Enum.Parse throws on an unknown name.
		/// </summary>
		NONE = 0,
		USER_MapLevelUnder,
		USER_MapLevelOver,
		STAGE_Clear,
		STAGE_ClearNot,
		BLDG_Select,
		BLDG_Construct,
		BLDG_Upgrading,
		BLDG_CanLevelUp,
		BLDG_LevelUnder,
		BLDG_LevelOver,
		BLDG_CountUnder,
		BLDG_CountOver,
		BLDG_GroupCountUnder,
		BLDG_GroupCountOver,
		BLDG_Gather,
		BLDG_GatherEnd,
		AVATAR_CanLevelUp,
		AVATAR_LevelUnder,
		AVATAR_LevelOver,
		AVATAR_Skill_CanLevelUp,
		AVATAR_SkillLevelUnder,
		AVATAR_SkillLevelOver,
		AVATAR_NeedHeal,
		AVATAR_SetDefence,
		MINION_CanLevelUp,
		MINION_LevelUnder,
		MINION_LevelOver,
		MINION_CanCompose,
		MINION_NewCollect,
		GACHA_Free,
		GACHA_FreeOff,
		QUEST_Open,
		QUEST_CompleteCheck,
		QUEST_GetReward,
		MAIL_Open,
		MAIL_GetReward,
		FRIEND_Open,
		FRIEND_Request,
		CLAN_Open,
		DAILY_Play,
		BATTLERECORD_Open,
		BATTLERECORD_NewRecord,
		WORLDMAP_PVP_Open,
	}
}

namespace UIPopupGuide
{
	/// <summary>Where a guide pop-up shows (popup guide table, int column).</summary>
	public enum EPopupGuide_Type : int
	{
		Act = 0,
		StageSearch,
		StageBattle,
	}

	/// <summary>Conditions of a guide pop-up (popup guide table, int array); 0 is an empty slot there.</summary>
	public enum ECheck_Type : int
	{
		/// <summary>
		/// Numbering starts at 1 so that 0 in the table stays an empty slot.
		/// </summary>
		StageClear = 1,
		SummonGage,
		Building,
		Unit,
		TownhallLevel,
	}

	/// <summary>Buttons of a guide pop-up (popup guide table, int array); None is an empty slot.</summary>
	public enum EButton_Type : int
	{
		None = 0,
		AvatarManagement,
		ComposeRandom,
		GachaShop,
		Build,
		TownhallUpgrade,
		EditDeck,
	}
}

namespace HotTimeEvent
{
	/// <summary>Hot-time buff kinds, as the server numbers them ("idx"); ALL is not shown as a slot.</summary>
	public enum EHotTimeEventType : int
	{
		/// <summary>
		/// These are the server's "idx" numbers: ALL 0, PVE 1, PVP 2.
		/// </summary>
		ALL = 0,
		PVE,
		PVP,
	}
}

namespace Minigame
{
	/// <summary>Steps of the visiting mini-game screen.</summary>
	public enum Minigame_Step : int
	{
		NONE = 0,
		Select,
		Explain,
		InGame,
		Reward,
	}
}

namespace TweenerStep
{
	/// <summary>Kind of value a tween step holds.</summary>
	public enum UseValueType : int
	{
		None = 0,
		Transform,
		Vector3,
		Float,
		Color,
		String,
	}
}
