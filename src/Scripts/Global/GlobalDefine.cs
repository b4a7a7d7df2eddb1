/*
 * Gathers the game's shared numeric and string codes into one static class. It also declares the
 * enums, the inspector-editable tween settings structs and the interfaces that battle, defence, UI
 * and model-controller-viewer screens are written against. The constants hold no logic: numeric
 * codes take their meaning from the code that compares them, and string codes must match animator,
 * clip, file or key names exactly. Each tween struct groups tween settings with a hidden slot for
 * the tween component tied to it. The interfaces fix only signatures, so any call order comes from
 * whatever implements and calls them.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Every member is const, so the C# compiler copies each value into the code that uses it. A
/// changed value only takes effect once that code is rebuilt, and none of these can be changed at
/// runtime.
/// </summary>
public static class GlobalDefine
{
    public const string DEF_PACKAGE = "1";
    /// <summary>
    /// These key strings are kept distinct from one another. Renaming one means anything already
    /// stored under the old string is no longer found by it.
    /// </summary>
    public const string DEF_PREFS_USER_IDX = "userIdx";
    public const string DEF_PREFS_USER_ID = "userId";
    public const string DEF_PREFS_PUSH_TOKEN = "pushToken";
    public const string DEF_PREFS_LANGUAGE = "language";
    public const string DEF_PREFS_GUIDE = "guide";

    /// <summary>
    /// Ends in a dot, so appending a suffix gives a dotted key, for example "ResourcesVer." + "abc"
    /// gives "ResourcesVer.abc".
    /// </summary>
    public const string DEF_RESOURCESVER_KEY = "ResourcesVer.";

    public const string DEF_RESOURCES_DATA = "ResourcesData";

    /// <summary>
    /// Ends in an underscore, so appending a suffix gives a name such as "CnC_PatchTable_" + "x",
    /// which is "CnC_PatchTable_x".
    /// </summary>
    public const string DEF_PATCH_FILENAME = "CnC_PatchTable_";
    public const string DEF_LOCALSAVE_FILENANME = "patch.txt";

    /// <summary>
    /// Material codes run from 0 to 3, and DEF_CELL_MATERIAL_MAX is 4, one past the highest. It
    /// therefore works as an exclusive loop bound or an array length that covers every material.
    /// </summary>
    public const int DEF_CELL_MATERIAL_NONE = 0;
    public const int DEF_CELL_MATERIAL_BASE = 1;
    public const int DEF_CELL_MATERIAL_ABLE = 2;
    public const int DEF_CELL_MATERIAL_UNABLE = 3;
    public const int DEF_CELL_MATERIAL_MAX = 4;

    /// <summary>
    /// Cell type codes 0 to 3 are four values, the same as DEF_CELL_TYPE_BLOCK_COUNT. NONE is 0,
    /// which is also the default of an unset int.
    /// </summary>
    public const int DEF_CELL_TYPE_NONE = 0;
    public const int DEF_CELL_TYPE_BASE = 1;
    public const int DEF_CELL_TYPE_OBJECT = 2;
    public const int DEF_CELL_TYPE_UNABLE = 3;
    public const int DEF_CELL_TYPE_BLOCK_COUNT = 4;

    public const int DEF_SURROUND_POSITION_RANGE_MAX = 24;

    public const int DEF_VOLUME_PER_NODE = 2;

    //서버시간과 계산 보정값. 클라이언트 속도에 따라 너무 빠르게 계산된다.
    public const double DEF_SERVER_TIME_CORRECTION = 1.5d;

    #region Model관련

    #region 애니메이터 State이름
    /// <summary>
    /// Each string is a full state path: the layer name, a dot, then the state name. This is the
    /// form Unity hashes for an AnimatorStateInfo full-path comparison, so layer and state names
    /// must match the controller exactly, including case and the space in the layer name.
    /// </summary>
    public const string DEF_ANIMATOR_STATE_NAME_SPAWN = "Base Layer.Spawn";
    public const string DEF_ANIMATOR_STATE_NAME_IDLE = "Base Layer.Idle";
    public const string DEF_ANIMATOR_STATE_NAME_WALK = "Base Layer.Walk";
    public const string DEF_ANIMATOR_STATE_NAME_FAINT = "Base Layer.Faint";
    public const string DEF_ANIMATOR_STATE_NAME_VICTORY = "Base Layer.Victory";
    public const string DEF_ANIMATOR_STATE_NAME_DEFEAT = "Base Layer.Defeat";
    public const string DEF_ANIMATOR_STATE_NAME_DEFAULT_ATTACK = "Base Layer.Attack";
    public const string DEF_ANIMATOR_STATE_NAME_SKILL_0 = "Base Layer.Skill_0";
    public const string DEF_ANIMATOR_STATE_NAME_SKILL_1 = "Base Layer.Skill_1";
    public const string DEF_ANIMATOR_STATE_NAME_HIT = "Base Layer.Hit";
    public const string DEF_ANIMATOR_STATE_NAME_DEATH = "Base Layer.Death";
    public const string DEF_ANIMATOR_STATE_NAME_RESURRECT = "Base Layer.Resurrect";
    public const string DEF_ANIMATOR_STATE_NAME_AIR_ATTACK = "Base Layer.AirAttack";
    public const string DEF_ANIMATOR_STATE_NAME_AIR_BATTLE = "Base Layer.AirBattle";
    #endregion

    #region 애니메이터 파라미터 이름
    /// <summary>
    /// Unity looks Animator parameters up by this exact string. A misspelt or renamed parameter on
    /// either side means the lookup finds no parameter.
    /// </summary>
    public const string DEF_ANIMATOR_PARAMETER_T_DEFAULT_ATTACK = "tDefaultAttack";
    public const string DEF_ANIMATOR_PARAMETER_T_AIR_ATTACK = "tAirAttack";
    public const string DEF_ANIMATOR_PARAMETER_T_AIR_BATTLE = "tAirBattle";
    public const string DEF_ANIMATOR_PARAMETER_T_SKILL_0 = "tSkill_0";
    public const string DEF_ANIMATOR_PARAMETER_T_SKILL_1 = "tSkill_1";
    public const string DEF_ANIMATOR_PARAMETER_T_SKILL_CUT = "tSkill_Cut";
    public const string DEF_ANIMATOR_PARAMETER_T_HIT = "tHit";
    public const string DEF_ANIMATOR_PARAMETER_T_DIE = "tDie";
    public const string DEF_ANIMATOR_PARAMETER_T_VICTORY = "tVictory";
    public const string DEF_ANIMATOR_PARAMETER_T_DEFEAT = "tDefeat";
    public const string DEF_ANIMATOR_PARAMETER_T_RESURRECT = "tResurrect";
    public const string DEF_ANIMATOR_PARAMETER_B_WALK = "bWalk";
    public const string DEF_ANIMATOR_PARAMETER_B_IDLE = "bIdle";
    public const string DEF_ANIMATOR_PARAMETER_B_STUN = "bStun";
    public const string DEF_ANIMATOR_PARAMETER_F_MOVEMENT_SPEED_MULTIPLIER = "fMovementSpeedMultiplier";
    public const string DEF_ANIMATOR_PARAMETER_T_OPENING = "tOpening";
    #endregion

    #region View관련 Database 글로벌값 txt파일에서 사용
    // animation 관련
    public const string ANIMATION_CLIP_IDLE = "idle";
    /// <summary>
    /// Move and attack clips use the same direction suffix for each of the eight directions. For
    /// example, the move and attack clips for south-east are "move_se" and "attack_se".
    /// </summary>
    public const string ANIMATION_CLIP_ROTATE_CW = "rot_cw";
    public const string ANIMATION_CLIP_ROTATE_CCW = "rot_ccw";
    public const string ANIMATION_CLIP_MOVE_NORTH = "move_n";
    public const string ANIMATION_CLIP_MOVE_NORTH_EAST = "move_ne";
    public const string ANIMATION_CLIP_MOVE_NORTH_WEST = "move_ns";
    public const string ANIMATION_CLIP_MOVE_EAST = "move_e";
    public const string ANIMATION_CLIP_MOVE_WEST = "move_w";
    public const string ANIMATION_CLIP_MOVE_SOUTH = "move_s";
    public const string ANIMATION_CLIP_MOVE_SOUTH_EAST = "move_se";
    public const string ANIMATION_CLIP_MOVE_SOUTH_WEST = "move_sw";
    public const string ANIMATION_CLIP_ATTACK_NORTH = "attack_n";
    public const string ANIMATION_CLIP_ATTACK_NORTH_EAST = "attack_ne";
    public const string ANIMATION_CLIP_ATTACK_NORTH_WEST = "attack_ns";
    public const string ANIMATION_CLIP_ATTACK_EAST = "attack_e";
    public const string ANIMATION_CLIP_ATTACK_WEST = "attack_w";
    public const string ANIMATION_CLIP_ATTACK_SOUTH = "attack_s";
    public const string ANIMATION_CLIP_ATTACK_SOUTH_EAST = "attack_se";
    public const string ANIMATION_CLIP_ATTACK_SOUTH_WEST = "attack_sw";
    /// <summary>
    /// Creation and upgrade each have a plain clip plus sized variants numbered 1 to 5, with
    /// matching suffixes, so "creation_3" and "upgrade_3" pair up.
    /// </summary>
    public const string ANIMATION_CLIP_CREATION = "creation";
    public const string ANIMATION_CLIP_CREATION_SIZE_1 = "creation_1";
    public const string ANIMATION_CLIP_CREATION_SIZE_2 = "creation_2";
    public const string ANIMATION_CLIP_CREATION_SIZE_3 = "creation_3";
    public const string ANIMATION_CLIP_CREATION_SIZE_4 = "creation_4";
    public const string ANIMATION_CLIP_CREATION_SIZE_5 = "creation_5";
    public const string ANIMATION_CLIP_UPGRADE = "upgrade";
    public const string ANIMATION_CLIP_UPGRADE_SIZE_1 = "upgrade_1";
    public const string ANIMATION_CLIP_UPGRADE_SIZE_2 = "upgrade_2";
    public const string ANIMATION_CLIP_UPGRADE_SIZE_3 = "upgrade_3";
    public const string ANIMATION_CLIP_UPGRADE_SIZE_4 = "upgrade_4";
    public const string ANIMATION_CLIP_UPGRADE_SIZE_5 = "upgrade_5";
    public const string ANIMATION_CLIP_RESEARCH = "research";

    /// <summary>
    /// Animation type codes run from 0 to 6. ANIMATION_TYPE_MAX is 7, their count, so it can size
    /// an array indexed by type.
    /// </summary>
    public const int ANIMATION_TYPE_IDLE = 0;
    public const int ANIMATION_TYPE_MOVE = 1;
    public const int ANIMATION_TYPE_ROTATE = 2;
    public const int ANIMATION_TYPE_ATTACK = 3;
    public const int ANIMATION_TYPE_CREATION = 4;
    public const int ANIMATION_TYPE_UPGRADE = 5;
    public const int ANIMATION_TYPE_RESEARCH = 6;
    public const int ANIMATION_TYPE_MAX = 7;

    #endregion

    #region Server관련 Database 글로벌값 txt파일에서 사용

    /// <summary>
    /// Building categories are byte codes 0 to 7. A const byte only accepts 0 to 255, so a code
    /// outside that range will not compile here.
    /// </summary>
    public const byte DEF_BLDG_CATEGORY_TOWNHALL = 0;
    public const byte DEF_BLDG_CATEGORY_RESOURCE = 1;
    public const byte DEF_BLDG_CATEGORY_BATTLE = 2;
    public const byte DEF_BLDG_CATEGORY_SUPPORT = 3;
    public const byte DEF_BLDG_CATEGORY_DECO = 4;
    public const byte DEF_BLDG_CATEGORY_OBSTACLE = 5;
    public const byte DEF_BLDG_CATEGORY_RANDOM = 6;
    public const byte DEF_BLDG_CATEGORY_TRAP = 7;

    /// <summary>
    /// Trap reaction types and trap damage types use the same layout: 0 none, 1 all, 2 avatar, 3
    /// minion. A value from one set lines up numerically with the same target group in the other.
    /// </summary>
    public const byte DEF_TRAP_REACTION_TYPE_NONE = 0;
    public const byte DEF_TRAP_REACTION_TYPE_ALL = 1;
    public const byte DEF_TRAP_REACTION_TYPE_AVATAR = 2;
    public const byte DEF_TRAP_REACTION_TYPE_MINION = 3;

    public const byte DEF_TRAP_DAMAGE_TYPE_NONE = 0;
    public const byte DEF_TRAP_DAMAGE_TYPE_ALL = 1;
    public const byte DEF_TRAP_DAMAGE_TYPE_AVATAR = 2;
    public const byte DEF_TRAP_DAMAGE_TYPE_MINION = 3;

    /// <summary>
    /// Unit type 0 is NONE, which is also the default value of an unset byte field.
    /// </summary>
    public const byte DEF_UNIT_TYPE_NONE = 0;
    public const byte DEF_UNIT_TYPE_AVATAR = 1;
    public const byte DEF_UNIT_TYPE_MINION = 2;

    /// <summary>
    /// DEF_UNIT_RARITY_TYPE_MAX is 4, the count of rarity codes 0 to 3, so it can size a per-rarity
    /// array.
    /// </summary>
    public const byte DEF_UNIT_RARITY_TYPE_NORMAL = 0; // 일반
    public const byte DEF_UNIT_RARITY_TYPE_RARE = 1;   // 희귀
    public const byte DEF_UNIT_RARITY_TYPE_HERO = 2;   // 영웅
    public const byte DEF_UNIT_RARITY_TYPE_LEGEND = 3; // 전설
    public const byte DEF_UNIT_RARITY_TYPE_MAX = 4;

    public const byte DEF_UNIT_SIZE_TYPE_SMALL = 0;
    public const byte DEF_UNIT_SIZE_TYPE_NORMAL = 1;
    public const byte DEF_UNIT_SIZE_TYPE_LARGE = 2;

    /// <summary>
    /// Skill target codes 0 to 4. Codes 1 and 3 are the single and all forms of friend; codes 2 and
    /// 4 are the single and all forms of enemy.
    /// </summary>
    public const byte DEF_UNIT_SKILL_TARGET_TYPE_SELF = 0;
    public const byte DEF_UNIT_SKILL_TARGET_TYPE_FRIEND = 1;
    public const byte DEF_UNIT_SKILL_TARGET_TYPE_ENEMY = 2;
    public const byte DEF_UNIT_SKILL_TARGET_TYPE_FRIEND_ALL = 3;
    public const byte DEF_UNIT_SKILL_TARGET_TYPE_ENEMY_ALL = 4;

    /// <summary>
    /// Move types put land at 1 and air at 2. This numbering differs from the attack-target and
    /// target-sub-type codes below.
    /// </summary>
    public const byte DEF_MOVE_TYPE_NONE = 0;
    public const byte DEF_MOVE_TYPE_LAND = 1;               // 지상
    public const byte DEF_MOVE_TYPE_AIR = 2;                // 공중

    /// <summary>
    /// Attack type codes run from 0 to 17 with no gaps.
    /// </summary>
    public const byte DEF_ATTACK_TYPE_NONE = 0;
    public const byte DEF_ATTACK_TYPE_NORMAL = 1;           // 일반공격
    public const byte DEF_ATTACK_TYPE_RANGE = 2;            // 범위 공격
    public const byte DEF_ATTACK_TYPE_PIERCE = 3;           // 관통 공격
    public const byte DEF_ATTACK_TYPE_SEAR = 4;             // 지정 한곳에만 공격, 관통 여부에 따라 달라짐
    public const byte DEF_ATTACK_TYPE_INSTANT_KILL = 5;     // 즉발 공격
    public const byte DEF_ATTACK_TYPE_TRAP = 6;             // 함정 공격
    public const byte DEF_ATTACK_TYPE_RANDOM = 7;           // 전체 무작위 공격
    public const byte DEF_ATTACK_TYPE_CIRCULARSECTOR = 8;   // 부채꼴
    public const byte DEF_ATTACK_TYPE_CIRCLE = 9;           // 사방으로 튀기듯이 공격
    public const byte DEF_ATTACK_TYPE_HEAL = 10;            // 일반 회복
    public const byte DEF_ATTACK_TYPE_RAID = 11;            // 본진 공격
    public const byte DEF_ATTACK_TYPE_SUICIDE = 12;         // 자폭
    public const byte DEF_ATTACK_TYPE_HEAL_CIRCLE = 13;     // 원형 회복
    public const byte DEF_ATTACK_TYPE_VERTICAL = 14;        // 직선, 세로
    public const byte DEF_ATTACK_TYPE_HORIZON = 15;         // 직선, 가로
    public const byte DEF_ATTACK_TYPE_ALL_ATTACK = 16;      // 전체 공격
    public const byte DEF_ATTACK_TYPE_ALL_HEAL = 17;        // 전체 회복

    /// <summary>
    /// Skill target sub types use 0 none, 1 all, 2 land, 3 air. This is the same numbering as the
    /// first four attack target types.
    /// </summary>
    public const byte DEF_UNIT_SKILL_TARGET_SUB_TYPE_NONE = 0;
    public const byte DEF_UNIT_SKILL_TARGET_SUB_TYPE_ALL = 1;
    public const byte DEF_UNIT_SKILL_TARGET_SUB_TYPE_LAND = 2;
    public const byte DEF_UNIT_SKILL_TARGET_SUB_TYPE_AIR = 3;

    /// <summary>
    /// Land is 2 and air is 3 here, but move types use 1 and 2. A unit's move type therefore can't
    /// be compared directly with these codes; for example, an air mover holds 2, which equals LAND
    /// in this set.
    /// </summary>
    public const byte DEF_ATTACK_TARGET_TYPE_NONE = 0;
    public const byte DEF_ATTACK_TARGET_TYPE_ALL = 1;
    public const byte DEF_ATTACK_TARGET_TYPE_LAND = 2;      // land 
    public const byte DEF_ATTACK_TARGET_TYPE_AIR = 3;       // air
    public const byte DEF_ATTACK_TARGET_TYPE_AVATAR = 4;    // 아바타만.

    /// <summary>
    /// Skill type codes 0 to 3, with 0 meaning none.
    /// </summary>
    public const byte DEF_SKILL_TYPE_NONE = 0;
    public const byte DEF_SKILL_TYPE_NORMAL = 1;
    public const byte DEF_SKILL_TYPE_ACTIVE = 2;
    public const byte DEF_SKILL_TYPE_PASSIVE = 3;

    public const byte DEF_SKILL_LOCATION_TYPE_NONE = 0;
    public const byte DEF_SKILL_LOCATION_TYPE_SELF = 1;     // 자기자신
    public const byte DEF_SKILL_LOCATION_TYPE_TARGET = 2;   // 타겟

    public const byte DEF_BUFF_TYPE_ONCE = 0;               // 한번만
    public const byte DEF_BUFF_TYPE_DURING = 1;             // 지속
    public const byte DEF_BUFF_TYPE_PASSIVE = 2;            // 패시브

    /// <summary>
    /// Buff sub types start at 0 with STAT, so an unset value reads as STAT, not as an empty value.
    /// </summary>
    public const byte DEF_BUFF_SUB_TYPE_STAT = 0;
    public const byte DEF_BUFF_SUB_TYPE_HEAL_HP = 1;
    public const byte DEF_BUFF_SUB_TYPE_STUN = 2;
    public const byte DEF_BUFF_SUB_TYPE_ABSORB = 3;

    /// <summary>
    /// The increase codes 1 to 3 and the decrease codes 4 to 6 list attack, attack speed and move
    /// in the same order. Each decrease code is therefore its increase code plus 3; for example,
    /// ATK_INC 1 pairs with ATK_DEC 4.
    /// </summary>
    public const byte DEF_BUFF_FX_TYPE_NONE = 0;
    public const byte DEF_BUFF_FX_TYPE_ATK_INC = 1;
    public const byte DEF_BUFF_FX_TYPE_ATKSPD_INC = 2;
    public const byte DEF_BUFF_FX_TYPE_MOVE_INC = 3;
    public const byte DEF_BUFF_FX_TYPE_ATK_DEC = 4;
    public const byte DEF_BUFF_FX_TYPE_ATKSPD_DEC = 5;
    public const byte DEF_BUFF_FX_TYPE_MOVE_DEC = 6;
    public const byte DEF_BUFF_FX_TYPE_HEAL = 7;
    public const byte DEF_BUFF_FX_TYPE_STUN = 8;
    public const byte DEF_BUFF_FX_TYPE_ABSORB = 9;

    /// <summary>
    /// Stat type codes 0 to 4 cover HP, MP, attack, attack speed and move speed.
    /// </summary>
    public const byte DEF_STAT_TYPE_HP = 0;
    public const byte DEF_STAT_TYPE_MP = 1;
    public const byte DEF_STAT_TYPE_ATTACK = 2;
    public const byte DEF_STAT_TYPE_ATTACK_SPEED = 3;
    public const byte DEF_STAT_TYPE_MOVE_SPEED = 4;

    public const byte DEF_BULLET_TYPE_HIGH_ANGLE = 0;           // 포물선
    public const byte DEF_BULLET_TYPE_STRAIGHT = 1;             // 직선
    public const byte DEF_BULLET_TYPE_INSTANT_KILL = 2;         // 즉시 죽임
    public const byte DEF_BULLET_TYPE_CYLINDER = 3;             // 굵은 원기둥형
    public const byte DEF_BULLET_TYPE_GUIDED = 4;               // 유도탄
    public const byte DEF_BULLET_TYPE_HIGH_ANGLE_GROUND = 5;    // 포물선 + 명중지점에서 파편 튀기
    public const byte DEF_BULLET_TYPE_DROP = 6;                 // 수직 낙하
    public const byte DEF_BULLET_TYPE_ALL = 7;                  // 전체공격으로 맞음
    public const float DEF_BULLET_SELF_DESTRUCT_TIME = 10.0f;        // 슈2번 실행후 몇 초 후 자동 파괴

    /// <summary>
    /// Chance types: 0 each and 1 all.
    /// </summary>
    public const byte DEF_CHANCE_TYPE_EACH = 0;
    public const byte DEF_CHANCE_TYPE_ALL = 1;

    /// <summary>
    /// Shop type codes 0 to 3 are int, not byte, unlike the server-side codes above.
    /// </summary>
    public const int DEF_SHOP_TYPE_BUILDING = 0;    // 건설 상점
    public const int DEF_SHOP_TYPE_AVATAR = 1;      // 아바타 뽑기
    public const int DEF_SHOP_TYPE_MINIONBOX = 2;   // 병정 뽑기
    public const int DEF_SHOP_TYPE_SHOP = 3;        // 일반 상점

    public const int DEF_SHOP_CATEGORY_ALL = -1; // 아바타, 병정뽑기에서 전체 상점은 -1로 한다. 이전 풀었던 샾으로 표시하지 않는다.

    /// <summary>
    /// Avatar shop categories are 0 and 1. DEF_SHOP_CATEGORY_ALL is -1, so it can never collide
    /// with either.
    /// </summary>
    public const int DEF_AVATAR_SHOP_CATEGORY_AVATAR = 0;   // 캐릭 뽑기
    public const int DEF_AVATAR_SHOP_CATEGORY_COSTUME = 1;  // 의상 뽑기

    /// <summary>
    /// Construct categories run from 0 to 5, six values, which matches
    /// DEF_CONSTRUCT_CATEGORY_COUNT.
    /// </summary>
    public const int DEF_CONSTRUCT_CATEGORY_GATHER = 0;
    public const int DEF_CONSTRUCT_CATEGORY_DEFENCE = 1;
    public const int DEF_CONSTRUCT_CATEGORY_MAGIC = 2;
    public const int DEF_CONSTRUCT_CATEGORY_HIGH_MAGIC = 3;
    public const int DEF_CONSTRUCT_CATEGORY_SUPPORT = 4;
    public const int DEF_CONSTRUCT_CATEGORY_DECO = 5;

    /// <summary>
    /// Upper limits on skill and collect counts.
    /// </summary>
    public const int DEF_MAX_SKILL_COUNT = 6;
    public const int DEF_MAX_COLLECT_COUNT = 20;

    // 각진영별 최대 전투원 유닛 합계
    public const int DEF_MAX_DEFENCEBATTLE_AVATARCNT = 6;
    /// <summary>
    /// Combined with the avatar cap of 6, one side has at most 6 + 24 = 30 units.
    /// </summary>
    public const int DEF_MAX_DEFENCEBATTLE_MINIONCNT = 24;
    public const int DEF_MAX_SKILL_BUFF_COUNT = 4;
    public const int DEF_MAX_BUILDING_BUFF_COUNT = 2;
    /// <summary>
    /// Buildings and minions share a level cap of 20. Avatars go up to 60.
    /// </summary>
    public const int DEF_MAX_BLDG_LEVEL = 20;
    public const int DEF_MAX_UNIT_EXTEND_SUMMON_COUNT = 20;
    public const int DEF_MAX_MINION_DECK_UNIT_COUNT = 5; // 운영할수 있는 최대 미니언 덱 부대 수
    public const int DEF_MAX_MINION_LEVEL = 20;
    public const int DEF_MAX_AVATAR_LEVEL = 60;
    public const int DEF_MAX_AVATAR_BUY_SKILL_POINT_CASH_COUNT = 12; // 아바타는 구매제화로 스킬포인트 살수있는 최대횟수.
    public const int DEF_MAX_MINION_ENCHANT_MULTIPLY_COUNT = 10; // 미니언 초월 100개 완료.
    public const int DEF_MAX_UNIT_COSTUME_ATTRIBUTE_COUNT = 2;
    public const int DEF_MAX_STAGE_PER_ACT = 10;
    /// <summary>
    /// 180 seconds is three minutes. It is a float so it can be compared directly with accumulated
    /// float frame times.
    /// </summary>
    public const float DEF_MAX_PVP_PLAY_TIME_SECOND = 180f; // 공수전 최대 플레이 시간
    public const int DEF_MAX_COMPOSE_MATERIAL = 5;//조합 시 재료 수량이 5개를 넘지 않는다.

    /// <summary>
    /// Camera direction types: 0 and 1.
    /// </summary>
    public const byte DEF_CAMERA_DIRECTION_FIRST_VISIT_TYPE = 0;
    public const byte DEF_CAMERA_DIRECTION_STAGE_RECON_TYPE = 1; 

    /// <summary>
    /// Raid type 0 is NONE. Codes 1 to 3 are the raid kinds.
    /// </summary>
    public const byte DEF_RAID_TYPE_NONE = 0;
    public const byte DEF_RAID_TYPE_RANKING = 1;
    public const byte DEF_RAID_TYPE_CLAN = 2;       // 길드(클랜) 레이드
    public const byte DEF_RAID_TYPE_TREASURE = 3;   // 보물 레이드

    /// <summary>
    /// Raid reward types: 0 and 1.
    /// </summary>
    public const byte DEF_RAID_REWARD_TYPE_PCT = 0;
    public const byte DEF_RAID_REWARD_TYPE_RANKING = 1; 
    #endregion

    #endregion

    #region constructClass

    /// <summary>
    /// Six construct categories, matching codes 0 through 5, so an array of this length has one
    /// slot per category.
    /// </summary>
    public const int DEF_CONSTRUCT_CATEGORY_COUNT = 6;

    public const int DEF_CONSTRUCT_MAGIC_GROUP_INDEX = 1014;
    public const int DEF_CONSTRUCT_HIGH_MAGIC_GROUP_INDEX = 1015;

    #endregion

    #region Clan
    /// <summary>
    /// A clan name is bounded by a minimum of 4 and a limit of 18. The intro, notice, board comment
    /// and chat texts each have their own upper limit.
    /// </summary>
    public const int kClanNameMin = 4;
    public const int kClanNameLimit = 18;
    public const int kClanIntroduceLimit = 60;
    public const int kClanNoticeLimit = 60;
    public const int kClanBoardCommentLimit = 200;

    /// <summary>
    /// Donation limit of 3.
    /// </summary>
    public const int DONATION_MAX_COUNT = 3;
    #endregion

    #region Layer
    /// <summary>
    /// Plain name strings compared by exact, case-sensitive text. The layer pair uses "Offensive"
    /// and "Defensive", while the pool pair uses "Offence" and "Defence".
    /// </summary>
    public const string LayerOffensive = "Offensive";
    public const string LayerDefensive = "Defensive";
    public const string PoolOffence = "Offence";
    public const string PoolDefence = "Defence";
    #endregion


    /// <summary>
    /// Chat limit of 100.
    /// </summary>
    public const int kChatLimit = 100;
    
    // Clan Battle
    public const byte kBattleRevengeMaxCount = 2;
    /// <summary>
    /// These are bytes, so each value must stay within 0 to 255. A ruby value of 100 fits, but a
    /// value above 255 would not compile.
    /// </summary>
    public const byte kBattleRevengeWing = 1;
    public const byte kBattleRevengeRuby = 100;

    public const byte kClanOpenStageClear = 8;

    /// <summary>
    /// Default stat values. Every one is positive except damage reduction, which is 0. Attack speed
    /// 0.1 and the search delay are in the same float units as the other time values in this class.
    /// </summary>
    public const int DEF_STAT_DEFAULT_HP_MAX = 1;
    public const int DEF_STAT_DEFAULT_ATT = 1;
    public const float DEF_STAT_DEFAULT_ATT_SPEED = 0.1f;
    public const float DEF_STAT_DEFAULT_ATT_DISTANCE = 1f;
    public const int DEF_STAT_DEFAULT_REDUCE_DAMAGE = 0;
    public const float DEF_STAT_DEFAULT_MOVE_SPEED = 1f;
    public const float DEF_SEARCH_DELAYTIME = 0.1f;

    public const string DEF_INAPP_RUBY100 = "com.example.cnctest.ruby100";

}

/// <summary>
/// Unity serializes enum fields by their integer value. Reordering or inserting members here
/// changes what saved scenes and prefabs load as.
/// </summary>
public enum SoundPocketType
{
    Additive,
    Subtractive,
}

public enum SoundDuckingSetting
{
    /// <summary>
    /// Members are numbered 0 to 3 in declaration order: DoNotDuck 0, OnlyDuckSFX 1, OnlyDuckMusic
    /// 2, DuckAll 3.
    /// </summary>
    DoNotDuck,
    OnlyDuckSFX,
    OnlyDuckMusic,
    DuckAll,
}

/// <summary>
/// Each member is its own power of two, so several states can be held at once in one value. Combine
/// them with | and test them with &amp; or HasFlag.
/// </summary>
[System.Flags]
public enum PlayingStateList
{
    NONE = 0,			//0000 0000
    PAUSE = 1,			//0000 0001
    CUTIN = 2,			//0000 0010
    PASSIVEDINFO = 4,	//0000 0100
    PLAYING = 8,		//0000 1000
    MINION_STANDBY = 16,//0001 0000
    AVATAR_STANDBY = 32,//0010 0000
    SKILL_STANDBY = 64, //0100 0000
    /// <summary>
    /// 128 is 1000 0000 in binary.
    /// </summary>
    MOVEALL_STANDBY = 128,
    BACKBUTTON = 256,       // 0001 0000 0000
    GAME_OVER_WIN = 512,    // 0010 0000 0000
    GAME_OVER_LOSE = 1024,   // 0100 0000 0000
    MINIONMOVE_STANDBY = 2048,
    /// <summary>
    /// GAME_OVER is 512 | 1024 = 1536. A test like (state &amp; GAME_OVER) != 0 is true for a win
    /// or a loss, while state == GAME_OVER only holds when both bits are set.
    /// </summary>
    GAME_OVER = GAME_OVER_WIN | GAME_OVER_LOSE,
    /// <summary>
    /// RESULT is 4096, Pause_touchDisabled is 8192 and ATAB1_STANDBY is 16384, which are the next
    /// single bits after 2048.
    /// </summary>
    RESULT = 4096,
    Pause_touchDisabled = 8192,
    ATAB1_STANDBY = 16384,
}

/// <summary>
/// Members are numbered 0 to 7. After the two linear modes, the circular modes come in clockwise
/// and counter-clockwise pairs for the XY, XZ and YZ planes.
/// </summary>
public enum eMoveMethod
{
    LeftRight,		            // y축 기준
    UpDown,      	            // z축기준
    CircularXY_Clockwise,       // 시계방향
    CircularXY_CounterClockwise,
    CircularXZ_Clockwise,
    CircularXZ_CounterClockwise,
    CircularYZ_Clockwise,
    CircularYZ_CounterClockwise
};


/// <summary>
/// 파티클 이벤트타입
/// </summary>
public enum ParticleEvent
{
    /// <summary>
    /// Members are numbered 0 to 2 in order, with None at 0 as the default.
    /// </summary>
    None,
    Attack,             //어택
    UI,                 //UI
}



/// <summary>
/// dotTween FromTo 연출에 사용되는 구조체들
/// </summary>
#region NewTweenInfo
[System.Serializable]
public struct nAlphaLoop
{
    /// <summary>
    /// These are structs, so they are value types. Assigning one to a local or passing it by value
    /// copies it, so setting a field such as tween on the copy leaves the original unchanged unless
    /// the copy is written back.
    /// </summary>
    public AnimationCurve curve;
    public bool Enable;

    //PingPong Loop
    public float from;
    public float to;

    public float Time;
    public float Delay; //딜레이뒤에 한번만

    /// <summary>
    /// HideInInspector keeps the field public and serialized but hides it in the Unity inspector.
    /// </summary>
    [HideInInspector]
    public TweenAlpha tween;//collection tween

}

[System.Serializable]
public struct nColorIn
{
    public AnimationCurve curve;
    /// <summary>
    /// beginColor is a Vector3, so it holds three components and no alpha.
    /// </summary>
    public Vector3 beginColor;
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenColor tween;//collection tween

}

[System.Serializable]
public struct nColorLoop
{
    public AnimationCurve curve;
    public bool Enable;

    //PingPong Loop
    public Color from;
    public Color to;

    public float Time;
    public float Delay; //딜레이뒤에 한번만

    [HideInInspector]
    public TweenColor tween;//collection tween

}

[System.Serializable]
public struct nFadeIn
{
    public AnimationCurve curve;
    public bool Enable;

    public float Time;
    public float Delay;
    public float Alpha;

    [HideInInspector]
    public TweenAlpha tween;//collection tween
}

[System.Serializable]
public struct nFadeOut
{
    public AnimationCurve curve;
    public bool Enable;

    public float Time;
    public float Delay;
    public float Alpha;

    [HideInInspector]
    public TweenAlpha tween;//collection tween
}

[System.Serializable]
public struct nMoveIn
{
    public AnimationCurve curve;
    public bool Enable;

    [HideInInspector]
    public Vector3 original;
    public Transform fromPosition;			//from
    public Vector3 fromPositionVec;			//from
    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenPosition tween; //collection tween
}

[System.Serializable]
public struct nMoveOut
{
    public AnimationCurve curve;
    public bool Enable;

    [HideInInspector]
    public Vector3 original;
    public Transform fromPosition;			//from
    public Vector3 fromPositionVec;			//from
    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenPosition tween; //collection tween
}

[System.Serializable]
public struct nPathMove
{
    public AnimationCurve curve;
    /// <summary>
    /// trans holds the Transforms of the path.
    /// </summary>
    public Transform[] trans;
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenPosition tween; //collection tween
}

[System.Serializable]
public struct nRotationIn
{
    public AnimationCurve curve;
    /// <summary>
    /// radian is a float angle used as the starting rotation.
    /// </summary>
    public float radian;			//from
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenRotation tween;//collection tween
}

[System.Serializable]
public struct nRotationLoop
{
    public AnimationCurve curve;
    public bool Enable;

    //PingPong Loop
    public Vector3 from;
    public Vector3 to;
    /// <summary>
    /// isWaitPlay is a plain bool flag shown in the inspector next to the loop endpoints.
    /// </summary>
    public bool isWaitPlay;

    public float Time;
    public float Delay; //딜레이뒤에 한번만

    /// <summary>
    /// style takes its values from the tween library's own Style enum.
    /// </summary>
    public UITweener.Style style;

    [HideInInspector]
    public TweenRotation tween;//collection tween

}

[System.Serializable]
public struct nRotationOut
{
    public AnimationCurve curve;
    public float radian;			//from
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenRotation tween;//collection tween

}

[System.Serializable]
public struct nScaleIn
{
    public AnimationCurve curve;
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenScale tween;//collection tween

}

[System.Serializable]
public struct nScaleLoop
{
    public AnimationCurve curve;
    public bool Enable;

    //PingPong Loop
    public Vector3 from;
    public Vector3 to;

    public float Time;
    public float Delay; //딜레이뒤에 한번만

    [HideInInspector]
    public TweenScale tween;//collection tween

}

[System.Serializable]
public struct nScaleOut
{
    public AnimationCurve curve;
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenScale tween;//collection tween

}

[System.Serializable]
public struct nScaleSetIn
{
    public AnimationCurve curve;
    /// <summary>
    /// scale is a Vector3 with a separate value for each axis.
    /// </summary>
    public Vector3 scale;
    public bool Enable;

    public float Time;
    public float Delay;

    [HideInInspector]
    public TweenScale tween;//collection tween
}
#endregion


/// <summary>
/// Contract for a defence model. It exposes its controller, transform, current target and state,
/// and handles per-update, target, death and animation calls.
/// </summary>
public interface IDefenceModel
{
    DefenceController defenceController { get; }
    Transform tr { get; }
    IUnitTargetInfomation target { get; set; }
    DEFENCE_MODEL_STATE state { get; }

    /// <summary>
    /// ObjectAttribute is passed by ref, so an implementation may modify or reassign the caller's
    /// variable.
    /// </summary>
    void Init(ref ObjectAttribute objectAttribute);

    void SetState(DEFENCE_MODEL_STATE state);
    void UpdateModel();
    void DieUnit(IUnitTargetInfomation trUnit);
    void ForceTarget(IUnitTargetInfomation trUnit);
    void SetAnim(string animName);

    void Release();
}

/// <summary>
/// Each module exposes the model it belongs to, so it can reach the shared transform, target and
/// state through that model.
/// </summary>
public interface IDefenceModule
{
    IDefenceModel model { get; }

    void Init(ref ObjectAttribute objectAttribute);

    void UpdateModule();

    void Release();
}

/// <summary>
/// Adds an animation setter and a read-only needTurn flag to the basic module contract.
/// </summary>
public interface IDefenceAnimModule : IDefenceModule
{
    void SetAnimState(string animName);

    bool needTurn { get; }
}

/// <summary>
/// DieUnit and ForceTarget have the same signatures as on IDefenceModel. This lets a model pass
/// those calls on to its attack module unchanged.
/// </summary>
public interface IDefenceAttackModule : IDefenceModule
{
    void OnShoot(Transform messageReceiver, Transform target);
    void DieUnit(IUnitTargetInfomation trUnit);
    void ForceTarget(IUnitTargetInfomation trUnit);
}

/// <summary>
/// Adds one callback with no arguments on top of the module contract.
/// </summary>
public interface IDefenceDestroyModule : IDefenceModule
{
    void OnDefenceDestroy();
}
/// <summary>
/// Has the same Init, OnShoot, DieUnit and ForceTarget signatures as the attack module, plus its
/// own per-update call.
/// </summary>
public interface IDefenceShoot
{
    Transform tr { get; }

    void Init(ref ObjectAttribute objectAttribute);
    void OnShoot(Transform messageReceiver, Transform target);
    void DieUnit(IUnitTargetInfomation trUnit);
    void ForceTarget(IUnitTargetInfomation trUnit);
    void UpdateShoot();
}

/// <summary>
/// Target contract shared by units and buildings. It reports HP, category, unit type, move type,
/// index, position and reach distance, and accepts hits and animation control.
/// </summary>
public interface IUnitTargetInfomation
{
    string uIdx { get; set; }
    int Get_TargetHP();
    int Get_Category();
    byte Get_UnitType();
    byte Get_MoveType();
    int Get_Idx();
    float Get_EndReachedDistance();

    bool IsTargetable();
    Vector3 GetPosition();
    /// <summary>
    /// attakerCount can be both read and written, so callers can raise or lower it as attackers
    /// change.
    /// </summary>
    int attakerCount { get; set; }

    Transform trs { get; }
    AttributeBase Attribute { get; }
    IConditionInfomation conditionInfo { get; }
    void SetMoveAnimationSpeed(float speed);
    void AnimationPause(bool state);
    /// <summary>
    /// Only damage is required. Callers that omit the rest get a null Transform and false for both
    /// flags.
    /// </summary>
    void OnHit(int damage, Transform trBoomPos = null, bool isMultiBoom = false, bool isForce = false);

    void Release();
}

/// <summary>
/// Each dictionary is keyed by a condition type enum, so it holds at most one condition for each
/// type. Adding a type that is already present with Add throws, while assigning through the indexer
/// replaces the old entry.
/// </summary>
public interface IConditionInfomation
{
    BulletConditionGroup BulletConditionGroup { get; }
    SkillConditionGroup SkillConditionGroup { get; }
    Dictionary<Global.BulletCondition_Type, BulletConditionBase> DicBulletCondition { get; set; }
    Dictionary<Global.SkillCondition_BuffType, SkillConditionBase> DicSkillCondition { get; set; }
	bool IsAction { get; set; }
	IUnitTargetInfomation UnitTargetInfo { get; }
}

/// <summary>
/// Two members: Render takes no arguments, and Set takes a string.
/// </summary>
public interface IStatType
{
    void Render();

    void Set(string text);
}

/// <summary>
/// IModel and IViewer both receive their IController through SetController. The controller in turn
/// hands both back through Model() and Viewer(), so each side reaches the other through the
/// controller.
/// </summary>
public interface IModel
{
    void SetController(IController controller);

    void Release();
}

/// <summary>
/// AddEvent takes an EventData, while RemoveEvent takes nothing.
/// </summary>
public interface IController
{
    IModel Model();
    IViewer Viewer();

    void AddEvent(EventData eventData);
    void RemoveEvent();
}

/// <summary>
/// Has OnClickBack in addition to SetController and Release, the two members it shares with IModel.
/// </summary>
public interface IViewer
{
    void SetController(IController controller);

    void OnClickBack();

    void Release();
}

/// <summary>
/// A single update method with no arguments.
/// </summary>
public interface IUnitAnimationState
{
    void Update_Animation();
}

/// <summary>
/// Every property has both a getter and a setter. trs is typed as Behaviour, so any component
/// deriving from Behaviour can be assigned.
/// </summary>
public interface IUnitMode_Base
{
    Behaviour trs { get; set; }
    Global.DEF_UNIT_TYPE unitType { get; set; }
    Global.Unit_Animation_State unitState { get; set; }
    Global.UNIT_MODE mode { get; set; }

    void ModeUpdate();
    void Release();
}

/// <summary>
/// Get_DieTime is a method, whereas Get_ChangeTime is a read-only property. Both return float.
/// </summary>
public interface IUnit_Animation
{
    void UpdateAnimation(Global.Unit_Animation_State state);
    void SpeedUp(float speed);
    void Paused(bool state);
    void Update_ChangeTime();

    float Get_DieTime();
    float Get_ChangeTime { get; }
    Animator getAnimator { get; }
    Global.Unit_Animation_State Get_State { get; }
}

/// <summary>
/// recordtarget is optional and defaults to null when a caller passes nothing.
/// </summary>
public interface ISearch_Base
{
    IUnitTargetInfomation SearchTarget(IUnitTargetInfomation recordtarget = null);
}

/// <summary>
/// Holds only X and Z. Whatever uses it supplies the Y coordinate.
/// </summary>
public interface ISpawnPostion
{
    float SpawnX { get; set; }
    float SpawnZ { get; set; }
}

/// <summary>
/// Declared internal, so only code in the same assembly can see or implement it.
/// </summary>
internal interface IBoard
{
    void SetText(string str);
    string GetText();
}

/// <summary>
/// A single getter that returns a DragHit_Event.
/// </summary>
public interface IDrag_Hit
{
    DragHit_Event GetDragHit();
}

/// <summary>
/// Battle-wide contract. It covers state, object and target queries, unit and building removal, MP
/// and score changes, and message broadcasting.
/// </summary>
public interface IBattleController
{
    Global.BattleState GetBattleState();
    ObjectBase[] GetAllObjectBase();
    
    List<IUnitTargetInfomation> GetUnitTargetInfomation();

    /// <summary>
    /// One method takes a Transform that identifies a building; the other takes a Transform to
    /// search near for the nearest building.
    /// </summary>
    ObjectBase GetBuildingObjectFromTransform (Transform tr);
    ObjectBase GetNearestObjectBuilding(Transform tr);

    // 각건물 인덱스를 리스트로 출력,
    // 건물 삭제시 리스트에서 삭제.
    List<int> GetSpawnedBuildingIndexList();

    void DieUnit(Transform trUnit);
    /// <summary>
    /// Buildings are identified by an int index, but the town hall is identified by a string uidx.
    /// Both calls also take the layer.
    /// </summary>
    void DestroyBuilding(int layer, int bldg_idx);
    void DestroyTownhall(int layer, string uidx);
    void ChargeMPFromBuilding(Transform trBuilding, int chargeValue);
    void SetPlusMP(int _value);
    void AddScore(int value);

    /// <summary>
    /// Takes the same method-name string and SendMessageOptions that Unity's BroadcastMessage uses.
    /// With RequireReceiver, Unity logs an error when no component has a method of that name.
    /// </summary>
    void SendBroadcastMessage (string methodName, SendMessageOptions options);
}

/// <summary>
/// Lifecycle-style members: Initalize with a BattleType, then Open, Reset, Closed, OnUpdate, a
/// screen-tap handler and OnRelease.
/// </summary>
public interface IBattle_Module
{
    void Initalize(BattleType btype);
    void Open();
    void Reset();
    void Closed();
    void OnUpdate();
    /// <summary>
    /// The tap handler receives the selected Transform and a world-space position.
    /// </summary>
    void OnTabScreen(Transform trSelect, Vector3 worldPosition);
    void OnRelease();
}

/// <summary>
/// Open takes one of UIResult_Manager's Reward_Event values. Next and Closed take no arguments.
/// </summary>
public interface IReward_Mode
{
    void Open(UIResult_Manager.Reward_Event mode);
    void Next();
    void Closed();
}
/// <summary>
/// Idx and Value are strings, and every property here has both a getter and a setter.
/// </summary>
public interface IDefenceBattle_SummonType
{
    Global.DEFENCEBATTLE_SUMMONTYPE SummonType { get; set; }
    string Idx { get; set; }
    string Value { get; set; }
	bool isEnd { get; set; }
}
