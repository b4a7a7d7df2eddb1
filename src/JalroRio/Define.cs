// The game's small constant holders: cell kinds, unit kinds, text ids, pool names, and the error logger.
namespace JalroRio
{
	public static class Define
	{
		/// <summary>Kind of a town cell; CellManager stores kind * 10 + material in one int.</summary>
		public enum CELLTYPE : int
		{
			NONE = 0,
			NORMAL = 1,
			OBJECT = 2,
		}

		/// <summary>Index into CellManager.cellMaterials (4 of them); below 10, as the cell int packs it.</summary>
		public enum CELLMATERIAL : int
		{
			GREEN = 0,
			RED = 1,
			YELLOW = 2,
			/// <summary>
			/// Materials must stay below 10 so kind * 10 + material can be split back apart; OBJECT
			/// with ORANGE packs as 23.
			/// </summary>
			ORANGE = 3,
		}
	}

	/// <summary>
	/// Ids of the define string table (GlobalFunction.GetString). The numbers are the ones other scripts pass
	/// for the same texts (UIConstruct_Info, UILobbyDetail_Upgrade); the last four are not found in the code and
	/// follow on from 10070044.
	/// </summary>
	public enum ETEXTID : int
	{
		BUILDING_HP = 10070017,
		GATHER_GOLD = 10070018,
		GATHER_LIME = 10070019,
		STORAGE_GOLD = 10070020,
		STORAGE_LIME = 10070021,
		GOLD_STORAGE = 10070022,
		LIME_STORAGE = 10070023,
		DPS = 10070024,
		DAMAGE = 10040226,
		LABEL_UNLOCK_ATPOWER = 10070042,
		LABEL_ARMY_PUSH = 10070044,
		BUILDING_SPECIAL_DEFAULT = 10070045,
		/// <summary>
		/// Members without a value count on from the previous one: 10070046, then 10070047 and
		/// 10070048 below.
		/// </summary>
		SEVENGATE_UNLOCK_INFO,
		BARRACK_SUMMON_COUNT,
		BARRACK_SUMMON_TIME,
	}

	/// <summary>Text ids of common pop-up messages; ints, as PopupManager takes the message id.</summary>
	public static class DefineCommonMessage
	{
		public static class IDX
		{
			/// <summary>"Your shield ends if you attack"; the id is not found in the code.</summary>
			public const int PVP_SHIELD_PROTECT = 0;
		}
	}

	/// <summary>Names of the unit pools of the two sides (UnitPool names them "Offence" and "Defence").</summary>
	public static class TagMask
	{
		/// <summary>
		/// These are the literal pool names, so changing the text renames the pool for every user
		/// of the constant.
		/// </summary>
		public const string Offence = "Offence";
		public const string Defence = "Defence";
	}

	/// <summary>The game's error log: forwards to UnityEngine.Debug.</summary>
	public static class Debugger
	{
		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void LogError(string format, params object[] args)
		{
			// If the format names a placeholder past the end of args, string.Format throws and
			// nothing is logged.
			UnityEngine.Debug.LogError(string.Format(format, args));
		}
	}
}

/// <summary>Unit kinds and sizes as the unit table numbers them (DEF_UNIT_TYPE: 1 avatar, 2 minion; DEF_UNIT_SIZE_TYPE: 0, 1, 2).</summary>
public static class EGlobal
{
	public enum UnitType : int
	{
		COMMANDER = 0,
		AVATAR = 1,
		MINION = 2,
	}

	public enum UnitSize : int
	{
		SMALL = 0,
		MEDIUM = 1,
		LARGE = 2,
	}
}
