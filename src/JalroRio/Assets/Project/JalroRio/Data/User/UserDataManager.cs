/*
 * Holds the signed-in player's client-side state. A few identity values are kept in ObscuredPrefs;
 * everything else lives in memory: dictionaries of buildings, avatars, skills, costumes, minions,
 * decks, acts, stages, league, clan, shop listings and the current battle opponent. Server replies
 * arrive as LitJson JsonData through UpdateData, which checks for known top-level keys and passes
 * each section to an Update method. Each Update method creates its dictionary on first use and
 * merges rows by their index key, so a partial reply changes only what it names. Request methods
 * register the caller's callback with SetDelegate, send the call through RequestHandler, and their
 * OnResponse handlers merge the reply before forwarding it through OnDelegate_Request. Query
 * helpers read these dictionaries together with TableManager tables, so most of them need a
 * successful login reply to have filled users, users_bldgs, users_avatars and users_minions first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using JalroRio;
using GooglePlayGames;
using LitJson;
using UnityEngine;

public class UserDataManager : GlobalBase<UserDataManager>
{
	/// <summary>
	/// Lazily loaded account id. An empty cached value counts as not loaded, so each get re-reads
	/// ObscuredPrefs under "userId" plus GameMain's PREFS_STRING until a non-empty value exists.
	/// The setter updates both the cache and the pref, so the id survives restarts. It also forms
	/// part of the key used by Platform.
	/// </summary>
	public string User_ID
	{
		get
		{
			if (string.IsNullOrEmpty(user_id))
			{
				string key = "userId" + GlobalBase<GameMain>.Instance.PREFS_STRING;
				user_id = ObscuredPrefs.GetString(key);
			}
			return user_id;
		}
		set
		{
			user_id = value;
			string key = "userId" + GlobalBase<GameMain>.Instance.PREFS_STRING;
			ObscuredPrefs.SetString(key, value);
		}
	}

	/// <summary>
	/// Server-side account index, sent as "u_idx" by most requests. It uses the same lazy load and
	/// write-through rule as User_ID, under the "userIdx" pref key. It is overwritten by join,
	/// login, platform-link replies and by any "u_idx" inside a users section.
	/// </summary>
	public string User_IDX
	{
		get
		{
			if (string.IsNullOrEmpty(user_idx))
			{
				string key = "userIdx" + GlobalBase<GameMain>.Instance.PREFS_STRING;
				user_idx = ObscuredPrefs.GetString(key);
			}
			return user_idx;
		}
		set
		{
			user_idx = value;
			string key = "userIdx" + GlobalBase<GameMain>.Instance.PREFS_STRING;
			ObscuredPrefs.SetString(key, value);
		}
	}

	/// <summary>
	/// Single-letter platform code sent to the server as "os". It is computed once and cached in
	/// the obscured field. Every platform other than iPhone, including the editor, reports "A".
	/// </summary>
	public string OS
	{
		get
		{
			if (string.IsNullOrEmpty(os))
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					os = "A";
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					os = "I";
				}
				else
				{
					os = "A";
				}
			}
			return os;
		}
	}

	/// <summary>
	/// Last value resolved by Platform. It keeps its previous value when the stored text fails to
	/// parse, so the getter can still return something instead of throwing.
	/// </summary>
	private Global.LOGIN_PLATFORM platform;

	/// <summary>
	/// The login platform is stored per account: the pref key is the current User_ID, then "/",
	/// then PREFS_STRING. Changing User_ID therefore changes which stored platform is read. Every
	/// get re-reads the pref. Missing text yields Guest; otherwise the text goes through
	/// Enum.Parse, which is case-sensitive, so only exact enum names written by the setter parse
	/// back.
	/// </summary>
	public Global.LOGIN_PLATFORM Platform
	{
		get
		{
			string key = User_ID + "/" + GlobalBase<GameMain>.Instance.PREFS_STRING;
			string text = ObscuredPrefs.GetString(key);
			try
			{
				if (string.IsNullOrEmpty(text))
				{
					platform = Global.LOGIN_PLATFORM.Guest;
				}
				else
				{
					platform = (Global.LOGIN_PLATFORM)Enum.Parse(typeof(Global.LOGIN_PLATFORM), text);
				}
			}
			catch (ArgumentException ex)
			{
				// Enum.Parse throws ArgumentException for a name the enum does not have. That case
				// is only written to the console, and the getter falls through to return whatever
				// the platform field held before.
				Console.WriteLine(ex);
			}
			return platform;
		}
		// Stores the enum's name, the exact form the getter parses back, under the key for the
		// User_ID current at the time of the call.
		set
		{
			platform = value;
			string key = User_ID + "/" + GlobalBase<GameMain>.Instance.PREFS_STRING;
			ObscuredPrefs.SetString(key, platform.ToString());
		}
	}

	public bool IsGuest
	{
		get
		{
			// Treats Unknown the same as Guest. Each Platform read goes back to ObscuredPrefs, so
			// this performs up to two pref lookups.
			return Platform == Global.LOGIN_PLATFORM.Unknown || Platform == Global.LOGIN_PLATFORM.Guest;
		}
	}

	public string Language
	{
		// Recomputed from the device language on every read, and written to the "language" pref
		// each time. Only the four listed SystemLanguage values get their own code; all others,
		// including the separate Chinese simplified and traditional values, fall to "US".
		get
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				language = "KR";
				break;
			case SystemLanguage.Japanese:
				language = "JP";
				break;
			case SystemLanguage.Chinese:
				language = "CN";
				break;
			case SystemLanguage.Vietnamese:
				language = "VN";
				break;
			default:
				language = "US";
				break;
			}
			ObscuredPrefs.SetString("language", language);
			return language;
		}
	}

	/// <summary>
	/// Root account record. It is null before the first users section arrives and again after
	/// ResetUserData. Helpers such as IsEnableConstruct, the deck queries and CheckAddableResource
	/// read it directly, so they must run after login.
	/// </summary>
	public Users users;

	/// <summary>
	/// Keyed by users_bldg_idx, one entry per placed building, not per building type. Several
	/// entries can share a Bldg_IDX, which is why the lookup helpers below scan the values.
	/// </summary>
	public Dictionary<int, Users_Bldg> users_bldgs;

	public Dictionary<int, Users_Avatar> users_avatars;

	/// <summary>
	/// Outer key unit_idx, inner key skill_idx. An inner dictionary is created the first time a
	/// skill for that unit arrives.
	/// </summary>
	public Dictionary<int, Dictionary<int, Users_Avatar_Skill>> users_avatar_skills;

	/// <summary>
	/// Outer key unit_idx, inner key costume_idx, filled the same way as the skill dictionary.
	/// </summary>
	public Dictionary<int, Dictionary<int, Users_Avatar_Costume>> users_avatar_costumes;

	public Dictionary<int, Users_Minion> users_minions;

	/// <summary>
	/// Outer key deck_num, inner key slot_num. users.Unit_Deck_Select_Num picks which outer entry
	/// the selected-deck helpers read.
	/// </summary>
	public Dictionary<int, Dictionary<int, Users_Minion_Deck>> users_minion_decks;

	public Dictionary<int, Users_Act> users_acts;

	public Dictionary<int, Users_Stage> users_stage;

	/// <summary>
	/// Reached through UsersClan, which creates an empty instance on demand. ResetUserData releases
	/// and nulls it.
	/// </summary>
	private Users_Clan users_clan;

	public Users_League users_league;

	/// <summary>
	/// The current opponent's summary. Together with the target_* fields below it describes the
	/// opponent's base. ResetTarget clears all of them as a group.
	/// </summary>
	public Target target;

	/// <summary>
	/// Keyed by each barrack's Pos. It is created eagerly so ResetTarget and UpdateTargetBarrack
	/// can Clear it without a null check.
	/// </summary>
	public Dictionary<int, Target_Barrack> targetBarracks = new Dictionary<int, Target_Barrack>();

	/// <summary>
	/// Opponent decks, shaped like users_minion_decks. UpdateData creates and empties it before
	/// UpdateTargetMinionDeck fills it, so each "target_deck" reply replaces it wholesale.
	/// </summary>
	public Dictionary<int, Dictionary<int, Users_Minion_Deck>> target_minion_deck;

	public List<Target_Bldg> target_bldgs;
    
	/// <summary>
	/// Set from opponent data by UpdateTargetAvatar. SetUserBldg also sets it from the save_data of
	/// the player's own building with index 1005. GetLoadEnemyPrefabNames reads it.
	/// </summary>
	public int targetAvatarIdx;

	public int targetAvatarLevel;

	/// <summary>
	/// Condition data for the opponent avatar's skills of type 3. It is rebuilt by every
	/// UpdateTargetAvatarSkill call.
	/// </summary>
	public List<SkillConditionBase.ConditionData> targetAvatarSkill;

	/// <summary>
	/// Copied from the top-level "start_end_time" value in UpdateData and exposed read-only through
	/// Start_End_Time.
	/// </summary>
	public ObscuredInt start_end_time = 0;

	/// <summary>
	/// Shop type, then category, then the ordered list of listings. UpdateShop fills it, SortShop
	/// reorders it, and GetShopList returns its lists directly.
	/// </summary>
	private Dictionary<int, Dictionary<int, List<Shop>>> ShopCateroy;

	/// <summary>
	/// Construction shop entries keyed by their shop idx. UpdateShopBldg rebuilds it from scratch
	/// on each reply.
	/// </summary>
	public Dictionary<int, ConstructItemData> ShopBldgList;

	/// <summary>
	/// Building group idx mapped to owned and allowed counts. GetBuildingCount rebuilds it for a
	/// given town hall level, and UpdateShopBldgCount reads it afterwards.
	/// </summary>
	public Dictionary<int, GroupBldgCount> ShopBldgGroupCountList;

	/// <summary>
	/// One login method linked to the account: the platform and the id the server holds for it. It
	/// is built from each element of a reply's "platform" array.
	/// </summary>
	public class LoginPlatformData
	{
		public Global.LOGIN_PLATFORM platform;

		public string user_id;

		public LoginPlatformData()
		{
		}

		public LoginPlatformData(JsonData json)
		{
			UpdateData(json);
		}

		/// <summary>
		/// user_id is copied as given. The platform text is matched against each enum name, either
		/// exactly or in lower case, and the first match wins; for example "google" matches Google
		/// through its lower-case form. The requests in this class send lower-case names. Text that
		/// matches nothing leaves platform as it was, which for a new instance is the enum's zero
		/// value.
		/// </summary>
		public void UpdateData(JsonData json)
		{
			ConvertJson.To(json, "user_id", ref user_id);
			string text = string.Empty;
			ConvertJson.To(json, "platform", ref text);
			foreach (Global.LOGIN_PLATFORM lOGIN_PLATFORM in Enum.GetValues(typeof(Global.LOGIN_PLATFORM)))
			{
				if (text.Equals(lOGIN_PLATFORM.ToString()) || text.Equals(lOGIN_PLATFORM.ToString().ToLower()))
				{
					platform = lOGIN_PLATFORM;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Proxy for users.Tutorial. It reads 0 and ignores writes while no users record exists.
	/// </summary>
	public int tutorial_step
	{
		get
		{
			if (users != null)
			{
				return users.Tutorial;
			}
			return 0;
		}
		set
		{
			if (users != null)
			{
				users.Tutorial = value;
			}
		}
	}

	/// <summary>
	/// Linked platforms keyed by LOGIN_PLATFORM. ResetUserData clears it but keeps the instance, so
	/// UpdatePlatforms' null branch only matters if the field is set to null elsewhere.
	/// </summary>
	public Dictionary<Global.LOGIN_PLATFORM, LoginPlatformData> platforms = new Dictionary<Global.LOGIN_PLATFORM, LoginPlatformData>(default(FastEnumIntEqualityComparer<Global.LOGIN_PLATFORM>));

	/// <summary>
	/// Never returns null: an empty Users_Clan is created on first access. CheckUserResource and
	/// the clan update path can therefore use it before any clan data arrives.
	/// </summary>
	public Users_Clan UsersClan
	{
		get
		{
			if (users_clan == null)
			{
				users_clan = new Users_Clan();
			}
			return users_clan;
		}
		set
		{
			users_clan = value;
		}
	}

	public Users_Event UsersEvent
	{
		// Null until a users record exists. After that it is the record's own lazily created
		// Users_Event.
		get
		{
			if (users != null)
			{
				return users.UsersEvent;
			}
			return null;
		}
	}

	/// <summary>
	/// Summed collection bonuses per buff type for minions. Set_Collection rebuilds this and
	/// dicAvatarCollectionData from users.Collection.
	/// </summary>
	public Dictionary<Global.COLLECTIONTYPE, ObscuredInt> dicMinionCollectionData { get; set; }

	public Dictionary<Global.COLLECTIONTYPE, ObscuredInt> dicAvatarCollectionData { get; set; }

	private ObscuredString user_idx = string.Empty;

	private ObscuredString user_id = string.Empty;

	private ObscuredString os = string.Empty;

	private ObscuredString language = string.Empty;

	private ObscuredString bundleURL = string.Empty;

	private ObscuredFloat resourceVer = float.MinValue;

	private ObscuredBool isNewMinion = false;

	/// <summary>
	/// Raised by GetGoogleID and lowered inside the authenticate callback. It is a single field, so
	/// two GetGoogleID coroutines running at once poll the same flag.
	/// </summary>
	private bool m_googleLoading;

	/// <summary>
	/// Created on the first SetDelegate. Every Request method passes its caller's callback here
	/// before sending, and every response handler ends by calling OnDelegate_Request.
	/// </summary>
	private ReceiveHandler m_receiveHandler;

	public int Start_End_Time
	{
		get
		{
			return start_end_time;
		}
	}

	/// <summary>
	/// Platform is written first, while User_ID still holds the old id, so the Guest value lands
	/// under that account's key. The two ids are cleared afterwards.
	/// </summary>
	public void ResetUserSaveData()
	{
		GlobalBase<UserDataManager>.Instance.Platform = Global.LOGIN_PLATFORM.Guest;
		GlobalBase<UserDataManager>.Instance.User_ID = string.Empty;
		GlobalBase<UserDataManager>.Instance.User_IDX = string.Empty;
	}

	/// <summary>
	/// Clears every user dictionary in place before dropping the reference, so any code still
	/// holding one of these dictionaries sees it empty. The clan is released through
	/// Users_Clan.Release. platforms is cleared but kept. ResetTarget finishes by dropping opponent
	/// data. Saved identity in prefs is erased only when clearSaveData is true.
	/// </summary>
	public void ResetUserData(bool clearSaveData)
	{
		if (clearSaveData)
		{
			ResetUserSaveData();
		}
		if (users != null)
		{
			users = null;
		}
		if (users_bldgs != null)
		{
			users_bldgs.Clear();
			users_bldgs = null;
		}
		if (users_avatars != null)
		{
			users_avatars.Clear();
			users_avatars = null;
		}
		if (users_avatar_skills != null)
		{
			users_avatar_skills.Clear();
			users_avatar_skills = null;
		}
		if (users_avatar_costumes != null)
		{
			users_avatar_costumes.Clear();
			users_avatar_costumes = null;
		}
		if (users_minions != null)
		{
			users_minions.Clear();
			users_minions = null;
		}
		if (users_minion_decks != null)
		{
			users_minion_decks.Clear();
			users_minion_decks = null;
		}
		if (users_acts != null)
		{
			users_acts.Clear();
			users_acts = null;
		}
		if (users_stage != null)
		{
			users_stage.Clear();
			users_stage = null;
		}
		if (users_clan != null)
		{
			users_clan.Release();
			users_clan = null;
		}
		if (users_league != null)
		{
			users_league = null;
		}
		if (platforms != null)
		{
			platforms.Clear();
		}
		ResetTarget();
	}

	/// <summary>
	/// Dispatches one server reply by its top-level keys. Only sections present are touched; for
	/// example {"users":{...,"server_time":...},"users_bldg":[...]} updates the clock, the users
	/// record and buildings, and leaves avatars, minions and shop untouched. The clock update runs
	/// before UpdateUsers because Users.UpdateData_UserData compares minion_free_end_time against
	/// TimeManager's ServerTime. "target" takes precedence over "target_user". Clan data is taken
	/// from the top level here, and UpdateUsers also accepts it nested inside users.
	/// </summary>
	public void UpdateData(JsonData jsonData)
	{
		global::System.Collections.IDictionary dictionary = jsonData;
		if (dictionary.Contains( "users") && jsonData["users"].Keys.Contains("server_time"))
		{
			GlobalBase<TimeManager>.Instance.UpdateData(jsonData["users"]);
		}
		if (dictionary.Contains( "users"))
		{
			UpdateUsers(jsonData["users"]);
		}
		if (dictionary.Contains( "users_bldg"))
		{
			UpdateUsersBldg(jsonData["users_bldg"]);
		}
		if (dictionary.Contains( "users_avatar"))
		{
			UpdateUsersAvatar(jsonData["users_avatar"]);
		}
		if (dictionary.Contains( "users_avatar_skill"))
		{
			UpdateUsersAvatarSkill(jsonData["users_avatar_skill"]);
		}
		if (dictionary.Contains( "users_avatar_costume"))
		{
			UpdateUsersAvatarCostume(jsonData["users_avatar_costume"]);
		}
		if (dictionary.Contains( "users_minion"))
		{
			UpdateUsersMinion(jsonData["users_minion"]);
		}
		if (dictionary.Contains( "users_minion_deck"))
		{
			UpdateUsersMinionDeck(jsonData["users_minion_deck"]);
		}
		if (dictionary.Contains( "users_act"))
		{
			UpdateUsersAct(jsonData["users_act"]);
		}
		if (dictionary.Contains( "users_stage"))
		{
			UpdateUsersStage(jsonData["users_stage"]);
		}
		if (dictionary.Contains( "users_league"))
		{
			UpdateUsersLeague(jsonData["users_league"]);
		}
		if (dictionary.Contains( "target"))
		{
			UpdateTarget(jsonData["target"]);
		}
		else if (dictionary.Contains( "target_user"))
		{
			UpdateTarget(jsonData["target_user"]);
		}
		if (dictionary.Contains( "target_bldg"))
		{
			UpdateTargetBldg(jsonData["target_bldg"]);
		}
		if (dictionary.Contains( "target_avatar"))
		{
			UpdateTargetAvatar(jsonData["target_avatar"]);
		}
		if (dictionary.Contains( "target_avatar_skill"))
		{
			UpdateTargetAvatarSkill(jsonData["target_avatar_skill"]);
		}
		if (dictionary.Contains( "target_barrack"))
		{
			UpdateTargetBarrack(jsonData["target_barrack"]);
		}
		// Unlike the player's own decks, which are merged, the opponent deck is emptied first.
		// Slots missing from this reply therefore disappear.
		if (dictionary.Contains( "target_deck"))
		{
			if (target_minion_deck == null)
			{
				target_minion_deck = new Dictionary<int, Dictionary<int, Users_Minion_Deck>>();
			}
			target_minion_deck.Clear();
			UpdateTargetMinionDeck(jsonData["target_deck"]);
		}
		if (dictionary.Contains( "start_end_time"))
		{
			start_end_time = (int)jsonData["start_end_time"];
		}
		if (dictionary.Contains( "shop_bldg"))
		{
			UpdateShopBldg(jsonData["shop_bldg"]);
		}
		// The whole reply is passed, not a sub-object, because Users_Clan.UpdateData looks up
		// "clan" or "clan_join" itself.
		if (dictionary.Contains( "clan") || dictionary.Contains( "clan_join"))
		{
			UpdateUsersClan(jsonData);
		}
		if (dictionary.Contains( "platform"))
		{
			UpdatePlatforms(jsonData);
		}
	}

	/// <summary>
	/// Creates the record through the parameterless constructor on first use, then merges.
	/// Users.UpdateData also writes u_idx and time-dependent fields, so TimeManager should already
	/// hold the server time, as UpdateData arranges.
	/// </summary>
	public void UpdateUsers(JsonData jsonUsers)
	{
		if (users == null)
		{
			users = new Users();
		}
		users.UpdateData(jsonUsers);
		if (jsonUsers.Keys.Contains("clan") || jsonUsers.Keys.Contains("clan_join"))
		{
			UpdateUsersClan(jsonUsers);
		}
	}

	public void UpdateUsersClan(JsonData jsonClan)
	{
		UsersClan.UpdateData(jsonClan);
	}

	/// <summary>
	/// Accepts either an array of building rows or one row. After merging, it asks
	/// ThirdPartySDKManager to reschedule the barracks local push, since building timers may have
	/// changed.
	/// </summary>
	public void UpdateUsersBldg(JsonData jsonUsersBldg)
	{
		if (users_bldgs == null)
		{
			users_bldgs = new Dictionary<int, Users_Bldg>();
		}
		if (jsonUsersBldg.IsArray)
		{
			for (int i = 0; i < jsonUsersBldg.Count; i++)
			{
				SetUserBldg(jsonUsersBldg[i]);
			}
		}
		else
		{
			SetUserBldg(jsonUsersBldg);
		}
		SingletonBase<ThirdPartySDKManager>.Instance.SetLocalPushBarracks();
	}

	/// <summary>
	/// Merges one building row keyed by users_bldg_idx. A missing bldg_level counts as 1, so
	/// partial rows never delete anything. A negative level deletes an existing entry and is
	/// ignored for an unknown one; for example {"users_bldg_idx":12,"bldg_level":-1} removes
	/// building 12 only if it is already stored. For building index 1005, save_data is also copied
	/// into targetAvatarIdx.
	/// </summary>
	private void SetUserBldg(JsonData jsonUsersBldg)
	{
		int num = (int)jsonUsersBldg["users_bldg_idx"];
		int num2 = 1;
		if (jsonUsersBldg.Keys.Contains("bldg_level"))
		{
			num2 = (int)jsonUsersBldg["bldg_level"];
		}
		if (users_bldgs.ContainsKey(num))
		{
			if (num2 < 0)
			{
				users_bldgs.Remove(num);
				return;
			}
			users_bldgs[num].UpdateData(jsonUsersBldg);
			// Checked after UpdateData, so a bldg_idx carried in this same row is already applied
			// to the stored building.
			if (users_bldgs[num].Bldg_IDX == 1005)
			{
				if (jsonUsersBldg.Keys.Contains("save_data"))
				{
					// save_data is parsed from its text form, which accepts both a JSON number and
					// a numeric string. A non-numeric value makes int.Parse throw.
					targetAvatarIdx = int.Parse(jsonUsersBldg["save_data"].ToString());
				}
			}
			else if (jsonUsersBldg.Keys.Contains("bldg_idx") && (int)jsonUsersBldg["bldg_idx"] == 1005 && jsonUsersBldg.Keys.Contains("save_data"))
			{
				targetAvatarIdx = int.Parse(jsonUsersBldg["save_data"].ToString());
			}
		}
		else if (num2 >= 0)
		{
			// New buildings are created empty and then filled through UpdateData. That way the
			// ObjectManager timer refresh inside Users_Bldg.UpdateData runs for them too.
			users_bldgs.Add(num, new Users_Bldg());
			users_bldgs[num].UpdateData(jsonUsersBldg);
			if (jsonUsersBldg.Keys.Contains("bldg_idx") && (int)jsonUsersBldg["bldg_idx"] == 1005 && jsonUsersBldg.Keys.Contains("save_data"))
			{
				targetAvatarIdx = int.Parse(jsonUsersBldg["save_data"].ToString());
			}
		}
	}

	/// <summary>
	/// Merges avatars keyed by unit_idx, for an array or a single object. Existing Users_Avatar
	/// instances are updated in place, so references held by UI or battle code stay current.
	/// </summary>
	public void UpdateUsersAvatar(JsonData jsonUsersAvatar)
	{
		if (users_avatars == null)
		{
			users_avatars = new Dictionary<int, Users_Avatar>();
		}
		if (jsonUsersAvatar.IsArray)
		{
			for (int i = 0; i < jsonUsersAvatar.Count; i++)
			{
				int num = (int)jsonUsersAvatar[i]["unit_idx"];
				if (users_avatars.ContainsKey(num))
				{
					users_avatars[num].UpdateData(jsonUsersAvatar[i]);
				}
				else
				{
					users_avatars.Add(num, new Users_Avatar(jsonUsersAvatar[i]));
				}
			}
			return;
		}
		int num2 = (int)jsonUsersAvatar["unit_idx"];
		if (users_avatars.ContainsKey(num2))
		{
			users_avatars[num2].UpdateData(jsonUsersAvatar);
		}
		else
		{
			users_avatars.Add(num2, new Users_Avatar(jsonUsersAvatar));
		}
	}

	/// <summary>
	/// Merges avatar skills under unit_idx and then skill_idx. Both ids must be present in every
	/// row because they are read by direct cast. Existing skill objects are updated in place.
	/// </summary>
	public void UpdateUsersAvatarSkill(JsonData jsonUsersAvatarSkill)
	{
		if (users_avatar_skills == null)
		{
			users_avatar_skills = new Dictionary<int, Dictionary<int, Users_Avatar_Skill>>();
		}
		if (jsonUsersAvatarSkill.IsArray)
		{
			for (int i = 0; i < jsonUsersAvatarSkill.Count; i++)
			{
				int num = (int)jsonUsersAvatarSkill[i]["unit_idx"];
				if (!users_avatar_skills.ContainsKey(num))
				{
					users_avatar_skills.Add(num, new Dictionary<int, Users_Avatar_Skill>());
				}
				int num2 = (int)jsonUsersAvatarSkill[i]["skill_idx"];
				if (users_avatar_skills[num].ContainsKey(num2))
				{
					users_avatar_skills[num][num2].UpdateData(jsonUsersAvatarSkill[i]);
				}
				else
				{
					users_avatar_skills[num].Add(num2, new Users_Avatar_Skill(jsonUsersAvatarSkill[i]));
				}
			}
			return;
		}
		int num3 = (int)jsonUsersAvatarSkill["unit_idx"];
		if (!users_avatar_skills.ContainsKey(num3))
		{
			users_avatar_skills.Add(num3, new Dictionary<int, Users_Avatar_Skill>());
		}
		int num4 = (int)jsonUsersAvatarSkill["skill_idx"];
		if (users_avatar_skills[num3].ContainsKey(num4))
		{
			users_avatar_skills[num3][num4].UpdateData(jsonUsersAvatarSkill);
		}
		else
		{
			users_avatar_skills[num3].Add(num4, new Users_Avatar_Skill(jsonUsersAvatarSkill));
		}
	}

	/// <summary>
	/// Same two-level merge as skills, with costume_idx as the inner key.
	/// </summary>
	public void UpdateUsersAvatarCostume(JsonData jsonUsersAvatarCostume)
	{
		if (users_avatar_costumes == null)
		{
			users_avatar_costumes = new Dictionary<int, Dictionary<int, Users_Avatar_Costume>>();
		}
		if (jsonUsersAvatarCostume.IsArray)
		{
			for (int i = 0; i < jsonUsersAvatarCostume.Count; i++)
			{
				int num = (int)jsonUsersAvatarCostume[i]["unit_idx"];
				if (!users_avatar_costumes.ContainsKey(num))
				{
					users_avatar_costumes.Add(num, new Dictionary<int, Users_Avatar_Costume>());
				}
				int num2 = (int)jsonUsersAvatarCostume[i]["costume_idx"];
				if (users_avatar_costumes[num].ContainsKey(num2))
				{
					users_avatar_costumes[num][num2].UpdateData(jsonUsersAvatarCostume[i]);
				}
				else
				{
					users_avatar_costumes[num].Add(num2, new Users_Avatar_Costume(jsonUsersAvatarCostume[i]));
				}
			}
			return;
		}
		int num3 = (int)jsonUsersAvatarCostume["unit_idx"];
		if (!users_avatar_costumes.ContainsKey(num3))
		{
			users_avatar_costumes.Add(num3, new Dictionary<int, Users_Avatar_Costume>());
		}
		int num4 = (int)jsonUsersAvatarCostume["costume_idx"];
		if (users_avatar_costumes[num3].ContainsKey(num4))
		{
			users_avatar_costumes[num3][num4].UpdateData(jsonUsersAvatarCostume);
		}
		else
		{
			users_avatar_costumes[num3].Add(num4, new Users_Avatar_Costume(jsonUsersAvatarCostume));
		}
	}

	/// <summary>
	/// Merges minions keyed by unit_idx, updating existing Users_Minion objects in place. Stamina,
	/// lab attributes and the new flag are kept on those same instances between replies.
	/// </summary>
	public void UpdateUsersMinion(JsonData jsonUserMinion)
	{
		if (users_minions == null)
		{
			users_minions = new Dictionary<int, Users_Minion>();
		}
		if (jsonUserMinion.IsArray)
		{
			for (int i = 0; i < jsonUserMinion.Count; i++)
			{
				int num = (int)jsonUserMinion[i]["unit_idx"];
				if (users_minions.ContainsKey(num))
				{
					users_minions[num].UpdateData(jsonUserMinion[i]);
				}
				else
				{
					users_minions.Add(num, new Users_Minion(jsonUserMinion[i]));
				}
			}
			return;
		}
		int num2 = (int)jsonUserMinion["unit_idx"];
		if (users_minions.ContainsKey(num2))
		{
			users_minions[num2].UpdateData(jsonUserMinion);
		}
		else
		{
			users_minions.Add(num2, new Users_Minion(jsonUserMinion));
		}
	}

	/// <summary>
	/// Merges deck slots under deck_num and then slot_num. A row whose unit_idx is JSON null means
	/// the slot was emptied, and that slot is removed. Any other row creates or updates the slot
	/// entry.
	/// </summary>
	public void UpdateUsersMinionDeck(JsonData jsonUsersMinionDeck)
	{
		if (users_minion_decks == null)
		{
			users_minion_decks = new Dictionary<int, Dictionary<int, Users_Minion_Deck>>();
		}
		if (jsonUsersMinionDeck.IsArray)
		{
			for (int i = 0; i < jsonUsersMinionDeck.Count; i++)
			{
				int num = (int)jsonUsersMinionDeck[i]["deck_num"];
				int num2 = (int)jsonUsersMinionDeck[i]["slot_num"];
				if (jsonUsersMinionDeck[i]["unit_idx"] == null)
				{
					users_minion_decks[num].Remove(num2);
					continue;
				}
				if (!users_minion_decks.ContainsKey(num))
				{
					users_minion_decks.Add(num, new Dictionary<int, Users_Minion_Deck>());
				}
				if (users_minion_decks[num].ContainsKey(num2))
				{
					users_minion_decks[num][num2].UpdateData(jsonUsersMinionDeck[i]);
				}
				else
				{
					users_minion_decks[num].Add(num2, new Users_Minion_Deck(jsonUsersMinionDeck[i]));
				}
			}
			return;
		}
		int num3 = (int)jsonUsersMinionDeck["deck_num"];
		int num4 = (int)jsonUsersMinionDeck["slot_num"];
		if (jsonUsersMinionDeck["unit_idx"] == null)
		{
			users_minion_decks[num3].Remove(num4);
			return;
		}
		if (!users_minion_decks.ContainsKey(num3))
		{
			users_minion_decks.Add(num3, new Dictionary<int, Users_Minion_Deck>());
		}
		if (users_minion_decks[num3].ContainsKey(num4))
		{
			users_minion_decks[num3][num4].UpdateData(jsonUsersMinionDeck);
		}
		else
		{
			users_minion_decks[num3].Add(num4, new Users_Minion_Deck(jsonUsersMinionDeck));
		}
	}

	/// <summary>
	/// Merges act progress keyed by act_idx. A row updates an existing Users_Act or adds a new one.
	/// </summary>
	public void UpdateUsersAct(JsonData jsonUsersAct)
	{
		if (users_acts == null)
		{
			users_acts = new Dictionary<int, Users_Act>();
		}
		if (jsonUsersAct.IsArray)
		{
			for (int i = 0; i < jsonUsersAct.Count; i++)
			{
				int num = (int)jsonUsersAct[i]["act_idx"];
				if (users_acts.ContainsKey(num))
				{
					users_acts[num].UpdateData(jsonUsersAct[i]);
				}
				else
				{
					users_acts.Add(num, new Users_Act(jsonUsersAct[i]));
				}
			}
			return;
		}
		int num2 = (int)jsonUsersAct["act_idx"];
		if (users_acts.ContainsKey(num2))
		{
			users_acts[num2].UpdateData(jsonUsersAct);
		}
		else
		{
			users_acts.Add(num2, new Users_Act(jsonUsersAct));
		}
	}

	/// <summary>
	/// Merges stage results keyed by stage_idx in the same way.
	/// </summary>
	public void UpdateUsersStage(JsonData jsonUsersStage)
	{
		if (users_stage == null)
		{
			users_stage = new Dictionary<int, Users_Stage>();
		}
		if (jsonUsersStage.IsArray)
		{
			for (int i = 0; i < jsonUsersStage.Count; i++)
			{
				int num = (int)jsonUsersStage[i]["stage_idx"];
				if (users_stage.ContainsKey(num))
				{
					users_stage[num].UpdateData(jsonUsersStage[i]);
				}
				else
				{
					users_stage.Add(num, new Users_Stage(jsonUsersStage[i]));
				}
			}
			return;
		}
		int num2 = (int)jsonUsersStage["stage_idx"];
		if (users_stage.ContainsKey(num2))
		{
			users_stage[num2].UpdateData(jsonUsersStage);
		}
		else
		{
			users_stage.Add(num2, new Users_Stage(jsonUsersStage));
		}
	}

	/// <summary>
	/// A single league record: it is created from the first section and merged in place afterwards.
	/// Users_League only changes fields whose keys are present.
	/// </summary>
	public void UpdateUsersLeague(JsonData jsonUsersLeague)
	{
		if (users_league == null)
		{
			users_league = new Users_League(jsonUsersLeague);
		}
		else
		{
			users_league.UpdateData(jsonUsersLeague);
		}
	}

	/// <summary>
	/// Drops all opponent state. Lists and dictionaries are cleared before being nulled so other
	/// holders see them empty. targetBarracks is only cleared because it is never expected to be
	/// null.
	/// </summary>
	public void ResetTarget()
	{
		target = null;
		if (target_minion_deck != null)
		{
			target_minion_deck.Clear();
			target_minion_deck = null;
		}
		if (target_bldgs != null)
		{
			target_bldgs.Clear();
			target_bldgs = null;
		}
		targetAvatarIdx = 0;
		targetAvatarLevel = 0;
		if (targetAvatarSkill != null)
		{
			targetAvatarSkill.Clear();
			targetAvatarSkill = null;
		}
		targetBarracks.Clear();
	}

	/// <summary>
	/// Reuses the existing Target through UpdateData when one exists. ResetTarget is what discards
	/// a previous opponent's object.
	/// </summary>
	public void UpdateTarget(JsonData jsonTarget)
	{
		if (target == null)
		{
			target = new Target(jsonTarget);
		}
		else
		{
			target.UpdateData(jsonTarget);
		}
	}

	/// <summary>
	/// Same slot merge and null-unit removal as UpdateUsersMinionDeck, applied to
	/// target_minion_deck. It relies on UpdateData having created that dictionary, since it has no
	/// null check of its own.
	/// </summary>
	public void UpdateTargetMinionDeck(JsonData jsonTargetMinionDeck)
	{
		if (jsonTargetMinionDeck.IsArray)
		{
			for (int i = 0; i < jsonTargetMinionDeck.Count; i++)
			{
				int num = (int)jsonTargetMinionDeck[i]["deck_num"];
				int num2 = (int)jsonTargetMinionDeck[i]["slot_num"];
				if (jsonTargetMinionDeck[i]["unit_idx"] == null)
				{
					target_minion_deck[num].Remove(num2);
					continue;
				}
				if (!target_minion_deck.ContainsKey(num))
				{
					target_minion_deck.Add(num, new Dictionary<int, Users_Minion_Deck>());
				}
				if (target_minion_deck[num].ContainsKey(num2))
				{
					target_minion_deck[num][num2].UpdateData(jsonTargetMinionDeck[i]);
				}
				else
				{
					target_minion_deck[num].Add(num2, new Users_Minion_Deck(jsonTargetMinionDeck[i]));
				}
			}
			return;
		}
		int num3 = (int)jsonTargetMinionDeck["deck_num"];
		int num4 = (int)jsonTargetMinionDeck["slot_num"];
		if (jsonTargetMinionDeck["unit_idx"] == null)
		{
			target_minion_deck[num3].Remove(num4);
			return;
		}
		if (!target_minion_deck.ContainsKey(num3))
		{
			target_minion_deck.Add(num3, new Dictionary<int, Users_Minion_Deck>());
		}
		if (target_minion_deck[num3].ContainsKey(num4))
		{
			target_minion_deck[num3][num4].UpdateData(jsonTargetMinionDeck);
		}
		else
		{
			target_minion_deck[num3].Add(num4, new Users_Minion_Deck(jsonTargetMinionDeck));
		}
	}

	/// <summary>
	/// Full replace: the list is emptied first. A non-array value is logged as an error and leaves
	/// the opponent with no buildings.
	/// </summary>
	public void UpdateTargetBldg(JsonData jsonTargetBldg)
	{
		if (target_bldgs == null)
		{
			target_bldgs = new List<Target_Bldg>();
		}
		target_bldgs.Clear();
		if (!jsonTargetBldg.IsArray)
		{
			Debugger.LogError("Target Bldg must be array");
			return;
		}
		for (int i = 0; i < jsonTargetBldg.Count; i++)
		{
			target_bldgs.Add(new Target_Bldg(jsonTargetBldg[i]));
		}
	}

	/// <summary>
	/// Both values are zeroed first, so a key missing from this reply reads as 0 rather than
	/// keeping the previous opponent's value.
	/// </summary>
	public void UpdateTargetAvatar(JsonData jsonTargetAvatar)
	{
		targetAvatarIdx = 0;
		targetAvatarLevel = 0;
		if (jsonTargetAvatar.Keys.Contains("unit_idx"))
		{
			targetAvatarIdx = (int)jsonTargetAvatar["unit_idx"];
		}
		if (jsonTargetAvatar.Keys.Contains("unit_level"))
		{
			targetAvatarLevel = (int)jsonTargetAvatar["unit_level"];
		}
	}

	/// <summary>
	/// Always replaces targetAvatarSkill with a new list, which stays empty for null or non-array
	/// input. Rows whose skill index or level is not positive are skipped. Only table rows with
	/// skill_type 3 are kept, and each is turned into condition data from the row's first buff
	/// index at the given level. For example, skill 5 at level 2 whose row lists buff X adds
	/// GetSkillConditionData(X, 2).
	/// </summary>
	public void UpdateTargetAvatarSkill(JsonData jsonTargetAvatar)
	{
		targetAvatarSkill = new List<SkillConditionBase.ConditionData>();
		if (jsonTargetAvatar != null)
		{
		    if (jsonTargetAvatar.IsArray)
		    {
		        TableUnitSkill tableUnitSkill = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
		        TableConditionList tableConditionList = SingletonBase<TableManager>.Instance.Get<TableConditionList>();
		        for (int i = 0; i < jsonTargetAvatar.Count; i++)
		        {
		            int num = ConvertJson.ToInt32(jsonTargetAvatar[i]["skill_idx"]);
		            int num2 = ConvertJson.ToInt32(jsonTargetAvatar[i]["skill_level"]);
		            if (num > 0 && num2 > 0)
		            {
		                TableUnitSkill.Data data = tableUnitSkill.GetData(num);
		                if (data != null && data.skill_type == 3)
		                {
		                    int skillCondition = data.unit_skill_buff_idx[0];
		                    targetAvatarSkill.Add(tableConditionList.GetSkillConditionData(skillCondition, num2));
		                }
		            }
		        }
		    }
		}
	}

	/// <summary>
	/// Full replace keyed by Pos. A non-array value is logged and leaves the dictionary empty. Two
	/// barracks with the same Pos in one reply make Dictionary.Add throw.
	/// </summary>
	public void UpdateTargetBarrack(JsonData jsonTargetBarrack)
	{
		if (targetBarracks == null)
		{
			targetBarracks = new Dictionary<int, Target_Barrack>();
		}
		targetBarracks.Clear();
		if (!jsonTargetBarrack.IsArray)
		{
			Debugger.LogError("Target Barrack must be array");
			return;
		}
		for (int i = 0; i < jsonTargetBarrack.Count; i++)
		{
			Target_Barrack target_Barrack = new Target_Barrack(jsonTargetBarrack[i]);
			targetBarracks.Add(target_Barrack.Pos, target_Barrack);
		}
	}

	/// <summary>
	/// With category -1, the reply covers a whole shop type: every category of that type is
	/// cleared, and each listing is regrouped by the category in its TableShop row; listings
	/// without a row are dropped. With a specific category, only that list is replaced, and
	/// listings are stored without a table check. SortShop then reorders the affected list.
	/// </summary>
	public void UpdateShop(JsonData jsonshop, int shopType, int category)
	{
		if (ShopCateroy == null)
		{
			ShopCateroy = new Dictionary<int, Dictionary<int, List<Shop>>>();
		}
		if (!ShopCateroy.ContainsKey(shopType))
		{
			ShopCateroy[shopType] = new Dictionary<int, List<Shop>>();
		}
		if (category == -1)
		{
			ShopCateroy[shopType].Clear();
			TableShop tableShop = SingletonBase<TableManager>.Instance.Get<TableShop>();
			for (int i = 0; i < jsonshop.Count; i++)
			{
				Shop shop = new Shop(jsonshop[i]);
				TableShop.Data data = tableShop.GetData(shop.IDX);
				if (data != null)
				{
					if (!ShopCateroy[shopType].ContainsKey(data.category))
					{
						ShopCateroy[shopType][data.category] = new List<Shop>();
					}
					ShopCateroy[shopType][data.category].Add(shop);
				}
			}
		}
		else
		{
			if (ShopCateroy[shopType].ContainsKey(category))
			{
				ShopCateroy[shopType][category].Clear();
			}
			else
			{
				ShopCateroy[shopType][category] = new List<Shop>();
			}
			for (int j = 0; j < jsonshop.Count; j++)
			{
				ShopCateroy[shopType][category].Add(new Shop(jsonshop[j]));
			}
		}
		SortShop(shopType, category);
	}

	/// <summary>
	/// Moves sold-out listings to the end, keeping their relative order and the order of the rest.
	/// A listing is sold out when its sale type is BUY_LIMIT or BUY_LIMIT_RESET and BuyCNT has
	/// reached etc_num_2. num counts items already moved, so each new one is inserted just before
	/// them. Trace: [A,B,C,D] with B and D sold out gives D reinserted at 3, then B at 2, so
	/// [A,C,B,D].
	/// </summary>
	public void SortShop(int shopType, int category)
	{
		if (!ShopCateroy.ContainsKey(shopType) || !ShopCateroy[shopType].ContainsKey(category))
		{
			return;
		}
		int num = 0;
		for (int num2 = ShopCateroy[shopType][category].Count - 1; num2 >= 0; num2--)
		{
			Shop shop = ShopCateroy[shopType][category][num2];
			if (shop.ShopData != null && (shop.ShopData.sale_type == Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT || shop.ShopData.sale_type == Global.EDEF_SHOP_SALE_TYPE.BUY_LIMIT_RESET) && shop.BuyCNT >= shop.ShopData.etc_num_2)
			{
				ShopCateroy[shopType][category].RemoveAt(num2);
				ShopCateroy[shopType][category].Insert(ShopCateroy[shopType][category].Count - num, shop);
				num++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the construction shop from an array reply. cash_type arrives as a name that
	/// TableDefineConst maps to its numeric value, and sale_yn "Y" sets isSale.
	/// ConstructItemData.UpdateData fills the rest from the shop and building tables. Counts are
	/// refreshed only when the reply was an array.
	/// </summary>
	public void UpdateShopBldg(JsonData jsShopBldg)
	{
		if (ShopBldgList == null)
		{
			ShopBldgList = new Dictionary<int, ConstructItemData>();
		}
		else
		{
			ShopBldgList.Clear();
		}
		TableShop tableShop = SingletonBase<TableManager>.Instance.Get<TableShop>();
		TableBuilding tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
		TableBuildingLevel tableBuildingLevel = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>();
		TableBuildingCnt tableBuildingCnt = SingletonBase<TableManager>.Instance.Get<TableBuildingCnt>();
		TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
		if (jsShopBldg.IsArray)
		{
			for (int i = 0; i < jsShopBldg.Count; i++)
			{
				ConstructItemData constructItemData = new ConstructItemData();
				constructItemData.idx = (int)jsShopBldg[i]["idx"];
				constructItemData.cash_type = (Global.EDEF_CASH_TYPE)tableDefineConst.GetValue((string)jsShopBldg[i]["cash_type"]);
				constructItemData.price = (int)jsShopBldg[i]["price"];
				constructItemData.isSale = (string)jsShopBldg[i]["sale_yn"] == "Y";
				constructItemData.UpdateData(ref tableShop, ref tableBuilding, ref tableBuildingLevel);
				ShopBldgList.Add(constructItemData.idx, constructItemData);
			}
			UpdateShopBldgCount();
		}
	}

	/// <summary>
	/// Fills the count fields of every construction shop entry. The town hall level comes from the
	/// first owned building whose type is TOWNHALL, or 0 if there is none. GetBuildingCount then
	/// rebuilds the group limits for that level and returns how many of each building index the
	/// player owns. Finally the lobby's construct counter is refreshed if the lobby UI exists.
	/// </summary>
	public void UpdateShopBldgCount()
	{
		TableBuilding tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
		TableBuildingCnt tableBuildingCnt = SingletonBase<TableManager>.Instance.Get<TableBuildingCnt>();
		int num = 0;
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (tableBuilding.GetData(users_bldg.Value.Bldg_IDX).bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL)
			{
				num = users_bldg.Value.Bldg_Level;
				break;
			}
		}
		Dictionary<int, int> buildingCount = GetBuildingCount(num);
		foreach (KeyValuePair<int, ConstructItemData> shopBldg in ShopBldgList)
		{
			ConstructItemData value = shopBldg.Value;
			if (buildingCount.ContainsKey(value.buildingData.idx))
			{
				value.nowCnt = buildingCount[value.buildingData.idx];
			}
			else
			{
				value.nowCnt = 0;
			}
			bool flag = false;
			// Groups 1014 and 1015 are capped at 2 and 1 for display. flag records that the cap
			// cut the table value, so the search below compares against the uncapped table limit
			// instead.
			if (ShopBldgGroupCountList.ContainsKey(value.buildingData.group_idx))
			{
				int num2 = ShopBldgGroupCountList[value.buildingData.group_idx].maxCnt;
				if (value.buildingData.group_idx == 1014 && num2 > 2)
				{
					flag = true;
					num2 = 2;
				}
				else if (value.buildingData.group_idx == 1015 && num2 > 1)
				{
					flag = true;
					num2 = 1;
				}
				value.maxCnt = num2;
			}
			else
			{
				value.maxCnt = 0;
			}
			if (value.buildingData.need_bldg_idx > 0 && buildingCount.ContainsKey(value.buildingData.need_bldg_idx))
			{
				value.needBldgNowCnt = buildingCount[value.buildingData.need_bldg_idx];
			}
			else
			{
				value.needBldgNowCnt = 0;
			}
			// Searches upward from the current town hall level for the first level whose table
			// limit for this group exceeds the current one, giving 0 if the table runs out or
			// lacks the group. Example: town hall 3 with limit 2, level 4 allowing 2 and level 5
			// allowing 3, gives 5. For group 1014 capped from 3 to 2, level 6 allowing 3 is passed
			// over and level 7 allowing 4 is returned.
			value.nextMaxCntTownhallLevel = num;
			while (true)
			{
				value.nextMaxCntTownhallLevel++;
				Dictionary<int, int> data = tableBuildingCnt.GetData(value.nextMaxCntTownhallLevel);
				if (data == null || !data.ContainsKey(value.buildingData.group_idx))
				{
					value.nextMaxCntTownhallLevel = 0;
					break;
				}
				if (flag)
				{
					if (ShopBldgGroupCountList[value.buildingData.group_idx].maxCnt < data[value.buildingData.group_idx])
					{
						break;
					}
				}
				else if (value.maxCnt < data[value.buildingData.group_idx])
				{
					break;
				}
			}
		}
		UILobby uILobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
		if (uILobby != null)
		{
			uILobby.UpdateConstructCount();
		}
	}

	/// <summary>
	/// Expects the whole reply, since it reads the "platform" array itself. Each element replaces
	/// any entry for the same platform. Platforms not mentioned keep their old entries until
	/// ResetUserData clears the dictionary. Missing or non-array data changes nothing.
	/// </summary>
	public void UpdatePlatforms(JsonData jsonData)
	{
		if (platforms == null)
		{
			platforms = new Dictionary<Global.LOGIN_PLATFORM, LoginPlatformData>();
		}
		if (!jsonData.Keys.Contains("platform") || !jsonData["platform"].IsArray)
		{
			return;
		}
		for (int i = 0; i < jsonData["platform"].Count; i++)
		{
			LoginPlatformData loginPlatformData = new LoginPlatformData(jsonData["platform"][i]);
			if (platforms.ContainsKey(loginPlatformData.platform))
			{
				platforms[loginPlatformData.platform] = loginPlatformData;
			}
			else
			{
				platforms.Add(loginPlatformData.platform, loginPlatformData);
			}
		}
	}

	/// <summary>
	/// Has a side effect: ShopBldgGroupCountList is rebuilt, with maxCnt taken from the
	/// building-count table row for townHallLevel and nowCnt counted from owned buildings. Groups
	/// the player owns but the row omits get maxCnt 0. The return value counts owned buildings per
	/// Bldg_IDX. Example: buildings of index 2001, 2001 and 2002, all in group 7, return {2001:2,
	/// 2002:1} and set group 7's nowCnt to 3.
	/// </summary>
	public Dictionary<int, int> GetBuildingCount(int townHallLevel)
	{
		TableBuilding tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
		TableBuildingCnt tableBuildingCnt = SingletonBase<TableManager>.Instance.Get<TableBuildingCnt>();
		if (ShopBldgGroupCountList == null)
		{
			ShopBldgGroupCountList = new Dictionary<int, GroupBldgCount>();
		}
		else
		{
			ShopBldgGroupCountList.Clear();
		}
		foreach (KeyValuePair<int, int> item in tableBuildingCnt.GetData(townHallLevel))
		{
			int key = item.Key;
			if (!ShopBldgGroupCountList.ContainsKey(key))
			{
				ShopBldgGroupCountList.Add(key, new GroupBldgCount());
			}
			ShopBldgGroupCountList[key].maxCnt = item.Value;
		}
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (!dictionary.ContainsKey(users_bldg.Value.Bldg_IDX))
			{
				dictionary.Add(users_bldg.Value.Bldg_IDX, 1);
			}
			else
			{
				Dictionary<int, int> dictionary2 = dictionary;
				int key2 = users_bldg.Value.Bldg_IDX;
				dictionary2[key2]++;
			}
			TableBuilding.Data data = tableBuilding.GetData(users_bldg.Value.Bldg_IDX);
			if (!ShopBldgGroupCountList.ContainsKey(data.group_idx))
			{
				ShopBldgGroupCountList.Add(data.group_idx, new GroupBldgCount());
			}
			ShopBldgGroupCountList[data.group_idx].nowCnt++;
		}
		return dictionary;
	}

	/// <summary>
	/// Returns the key of the first avatar whose select_yn is exactly "Y", or -1. Dictionary order
	/// is not defined, so if several avatars were marked, which one comes back is not fixed.
	/// </summary>
	public int GetSelectedAvatarIDX()
	{
		foreach (KeyValuePair<int, Users_Avatar> users_avatar in users_avatars)
		{
			if (string.Compare(users_avatar.Value.Select_YN, "Y") == 0)
			{
				return users_avatar.Key;
			}
		}
		return -1;
	}

	/// <summary>
	/// Same search as GetSelectedAvatarIDX using the Select property, returning the avatar object
	/// or null.
	/// </summary>
	public Users_Avatar GetSelectedAvatar()
	{
		foreach (KeyValuePair<int, Users_Avatar> users_avatar in users_avatars)
		{
			if (users_avatar.Value.Select)
			{
				return users_avatar.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// The selected avatar's costume index, or 0 when no avatar is selected.
	/// </summary>
	public int GetSelectedAvatarCostumeIdx()
	{
		foreach (KeyValuePair<int, Users_Avatar> users_avatar in users_avatars)
		{
			if (users_avatar.Value.Select)
			{
				return users_avatar.Value.Costume_Idx;
			}
		}
		return 0;
	}

	/// <summary>
	/// Null for an avatar the player does not own.
	/// </summary>
	public Users_Avatar GetAvatar(int unit_idx)
	{
		if (!users_avatars.ContainsKey(unit_idx))
		{
			return null;
		}
		return users_avatars[unit_idx];
	}

	public bool IsGetAvatar(int unit_idx)
	{
		return users_avatars.ContainsKey(unit_idx);
	}

	public Users_Minion GetMinion(int unit_idx)
	{
		if (!users_minions.ContainsKey(unit_idx))
		{
			return null;
		}
		return users_minions[unit_idx];
	}

	public bool IsGetMinion(int unit_idx)
	{
		return users_minions.ContainsKey(unit_idx);
	}

	/// <summary>
	/// True if the index belongs to an owned avatar or an owned minion.
	/// </summary>
	public bool IsGetUnit(int unit_idx)
	{
		return IsGetAvatar(unit_idx) || IsGetMinion(unit_idx);
	}

	/// <summary>
	/// Returns the cached list itself, so changes made by the caller alter the shop cache. Needs
	/// UpdateShop to have created ShopCateroy first. Returns null for an unknown type or category.
	/// </summary>
	public List<Shop> GetShopList(int shopType, int category)
	{
		if (ShopCateroy.ContainsKey(shopType) && ShopCateroy[shopType].ContainsKey(category))
		{
			return ShopCateroy[shopType][category];
		}
		return null;
	}

	/// <summary>
	/// Linear search over every type and category, returning the first listing with that idx. The
	/// break checks stop both outer loops once a match is found. Returns null when nothing matches.
	/// </summary>
	public Shop GetShopData(int shopIdx)
	{
		Shop shop = null;
		foreach (KeyValuePair<int, Dictionary<int, List<Shop>>> shopType in ShopCateroy)
		{
			if (shop != null)
			{
				break;
			}
			foreach (KeyValuePair<int, List<Shop>> category in shopType.Value)
			{
				if (shop != null)
				{
					break;
				}
				for (int i = 0; i < category.Value.Count && shop == null; i++)
				{
					if (category.Value[i].IDX == shopIdx)
					{
						shop = category.Value[i];
					}
				}
			}
		}
		return shop;
	}

	/// <summary>
	/// Returns the position of the unit in the selected deck's enumeration order, not its slot_num
	/// key; GetEquitSlotNum returns the key. Returns -1 when the deck or unit is absent.
	/// </summary>
	public int Get_SelectDeckMinionSlotNum(int idx)
	{
		int num = 0;
		if (users_minion_decks.ContainsKey(users.Unit_Deck_Select_Num))
		{
			foreach (KeyValuePair<int, Users_Minion_Deck> item in users_minion_decks[users.Unit_Deck_Select_Num])
			{
				if (item.Value.Unit_IDX == idx)
				{
					return num;
				}
				num++;
			}
		}
		return -1;
	}

	/// <summary>
	/// One entry per filled slot of the selected deck, in enumeration order. A deck unit missing
	/// from users_minions yields a null element, because GetMinion returns null. A missing deck
	/// gives an empty array.
	/// </summary>
	public Users_Minion[] Get_SelectDeckMinions()
	{
		List<Users_Minion> list = new List<Users_Minion>();
		if (users_minion_decks.ContainsKey(users.Unit_Deck_Select_Num))
		{
			foreach (KeyValuePair<int, Users_Minion_Deck> item in users_minion_decks[users.Unit_Deck_Select_Num])
			{
				list.Add(GetMinion(item.Value.Unit_IDX));
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Unit index in the given slot of the selected deck, or 0 when the deck or slot is empty.
	/// </summary>
	public int GetUnitIdxInSelectedDeck(int slotNum)
	{
		if (users_minion_decks.ContainsKey(users.Unit_Deck_Select_Num) && users_minion_decks[users.Unit_Deck_Select_Num].ContainsKey(slotNum))
		{
			return users_minion_decks[users.Unit_Deck_Select_Num][slotNum].Unit_IDX;
		}
		return 0;
	}

	/// <summary>
	/// Same slot lookup, resolved to the owned minion. It is null when the slot is empty or the
	/// minion is not owned.
	/// </summary>
	public Users_Minion GetUnitDataInSelectedDeck(int slotNum)
	{
		if (users_minion_decks.ContainsKey(users.Unit_Deck_Select_Num) && users_minion_decks[users.Unit_Deck_Select_Num].ContainsKey(slotNum))
		{
			return GetMinion(users_minion_decks[users.Unit_Deck_Select_Num][slotNum].Unit_IDX);
		}
		return null;
	}

	/// <summary>
	/// First owned building with the given type index. Returns null if none is owned.
	/// </summary>
	public Users_Bldg GetUserBuildingData(int bldg_idx)
	{
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Bldg_IDX == bldg_idx)
			{
				return users_bldg.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// All owned buildings of one type index. The result is a new list, so callers may change it
	/// freely.
	/// </summary>
	public List<Users_Bldg> GetUserBuildingDatas(int bldg_idx)
	{
		List<Users_Bldg> list = new List<Users_Bldg>();
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Bldg_IDX == bldg_idx)
			{
				list.Add(users_bldg.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// Resolves the building type to its TableBuilding row and collects every owned building with
	/// that row's idx.
	/// </summary>
	public List<Users_Bldg> GetUserBuildingDatas(Global.DEF_BLDG_TYPE bldgType)
	{
		List<Users_Bldg> list = new List<Users_Bldg>();
		TableBuilding.Data data = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(bldgType);
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Bldg_IDX == data.idx)
			{
				list.Add(users_bldg.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// Like the list overload, but returns the first match. It returns null both when the type has
	/// no table row and when no building of that type is owned.
	/// </summary>
	public Users_Bldg GetUserBuildingData(Global.DEF_BLDG_TYPE bldgType)
	{
		TableBuilding.Data data = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(bldgType);
		if (data == null)
		{
			return null;
		}
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Bldg_IDX == data.idx)
			{
				return users_bldg.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks for an owned building whose table row names bldg_idx as its needed building. If one is
	/// found and the player owns no more of bldg_idx than that row's need_bldg_cnt, the row is
	/// returned; otherwise null. Example: a row needing one of building 30, with the player owning
	/// one, returns the row; owning two returns null.
	/// </summary>
	public TableBuilding.Data CheckUserBuildingDependency(int bldg_idx)
	{
		TableBuilding tableBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
		TableBuilding.Data data = null;
		bool flag = false;
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			data = tableBuilding.GetData(users_bldg.Value.Bldg_IDX);
			if (data.need_bldg_idx == bldg_idx)
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			List<Users_Bldg> userBuildingDatas = GetUserBuildingDatas(bldg_idx);
			if (userBuildingDatas.Count <= data.need_bldg_cnt)
			{
				return data;
			}
		}
		return null;
	}

	public bool IsEnableConstruct
	{
		// Busy builders are buildings in CONSTRUCT or UPGRADE status. BuilderCount includes the
		// extra temporary builder while BuilderEndTime is in the future. Example: Builder 2 with
		// an active extra gives 3, so two busy buildings still allow construction.
		get
		{
			return GetConstructBldgsCount() < users.BuilderCount;
		}
	}

	/// <summary>
	/// Counts buildings under construction or upgrade, the same status test GetConstructBldgs uses.
	/// </summary>
	public int GetConstructBldgsCount()
	{
		int num = 0;
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT || users_bldg.Value.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE)
			{
				num++;
			}
		}
		return num;
	}

	public List<Users_Bldg> GetConstructBldgs()
	{
		List<Users_Bldg> list = new List<Users_Bldg>();
		foreach (KeyValuePair<int, Users_Bldg> users_bldg in users_bldgs)
		{
			if (users_bldg.Value.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT || users_bldg.Value.Status == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE)
			{
				list.Add(users_bldg.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// True when any slot of the given deck holds the unit. A missing deck gives false.
	/// </summary>
	public bool IsEquitSelectedDeck(int selectDeckIndex, int unitIndex)
	{
		if (users_minion_decks.ContainsKey(selectDeckIndex))
		{
			foreach (KeyValuePair<int, Users_Minion_Deck> item in users_minion_decks[selectDeckIndex])
			{
				if (unitIndex == item.Value.Unit_IDX)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Slot key holding the unit in the given deck, or -1. The deck is scanned twice: once by
	/// IsEquitSelectedDeck, then to find the key.
	/// </summary>
	public int GetEquitSlotNum(int selectDeckIndex, int unitIndex)
	{
		if (IsEquitSelectedDeck(selectDeckIndex, unitIndex))
		{
			foreach (KeyValuePair<int, Users_Minion_Deck> item in users_minion_decks[selectDeckIndex])
			{
				if (unitIndex == item.Value.Unit_IDX)
				{
					return item.Key;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Cost scales with the fraction of HP lost, a base of 700 plus 10 times the triangular number
	/// of the level below, and 1.037 to the power of level minus one, rounded up. Trace: level 3
	/// missing 100 of 200 HP gives 0.5 × (700 + 30) × 1.075369 ≈ 392.5, so 393. At full HP the
	/// result is 0. An avatar that is not owned gives -1.
	/// </summary>
	public int GetLimeRecoveryHP(int unitIndex)
	{
		if (!users_avatars.ContainsKey(unitIndex))
		{
			return -1;
		}
		Users_Avatar users_Avatar = users_avatars[unitIndex];
		double num = (double)users_Avatar.HP_Decrease / (double)users_Avatar.MaxHP * (700.0 + users_Avatar.Unit_Level * 10.0 * (users_Avatar.Unit_Level - 1.0) / 2.0) * Math.Pow(1.037, users_Avatar.Unit_Level - 1.0);
		return Mathf.CeilToInt((float)num);
	}

	/// <summary>
	/// Only GOLD and LIME are limited: the result is false with a string-table message once the
	/// current amount is at or above its maximum. Every other type returns true with an empty
	/// message. With showErrorMsg set, the message is also printed through UISystemMessage if that
	/// UI exists.
	/// </summary>
	public bool CheckAddableResource(Global.EDEF_ITEM_TYPE itemType, out string message, bool showErrorMsg = false)
	{
		bool result = true;
		message = string.Empty;
		if (itemType == Global.EDEF_ITEM_TYPE.GOLD)
		{
			if (users.Gold >= users.Gold_Max)
			{
				message = GlobalFunction.GetString(10000001);
				result = false;
			}
		}
		else if (itemType == Global.EDEF_ITEM_TYPE.LIME && users.Lime >= users.Lime_Max)
		{
			message = GlobalFunction.GetString(10000002);
			result = false;
		}
		if (showErrorMsg && !string.IsNullOrEmpty(message))
		{
			UISystemMessage uISystemMessage = SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
			if (uISystemMessage != null)
			{
				uISystemMessage.PrintText(message);
			}
		}
		return result;
	}

	/// <summary>
	/// Checks whether the player holds at least value of the item. Clan points come from UsersClan,
	/// skill points from UIUserResouce_Manager, and UNKNOWN always passes. Every other type is read
	/// from the users inventory, where RUBY_BUY and RUBY_FREE count as RUBY.
	/// </summary>
	public bool CheckUserResource(Global.EDEF_ITEM_TYPE itemType, int value)
	{
		bool result = true;
		switch (itemType)
		{
		case Global.EDEF_ITEM_TYPE.CCP:
			if (UsersClan.CCP < value)
			{
				result = false;
			}
			break;
		case Global.EDEF_ITEM_TYPE.CAP:
			if (UsersClan.CAP < value)
			{
				result = false;
			}
			break;
		case Global.EDEF_ITEM_TYPE.UNKNOWN:
			break;
		case Global.EDEF_ITEM_TYPE.SKILL_POINT:
			if (UIUserResouce_Manager.instance.GetSPData() < value)
			{
				result = false;
			}
			break;
		default:
			if (users.GetItemCount(itemType) < value)
			{
				result = false;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Skill indices of the selected avatar, skill_type 2 first, then skill_type 3; other types are
	/// left out. Get_Avatarskill_Level walks the same dictionary with the same split, so element i
	/// of the two arrays describes the same skill. Both need the selected avatar to have an entry
	/// in users_avatar_skills.
	/// </summary>
	public int[] Get_Avatarskill_Idx()
	{
		List<int> list = new List<int>();
		List<int> activeList = new List<int>();
		List<int> passiveList = new List<int>();
		int selectedAvatarIDX = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
		foreach (KeyValuePair<int, Users_Avatar_Skill> item in GlobalBase<UserDataManager>.Instance.users_avatar_skills[selectedAvatarIDX])
		{
			Users_Avatar_Skill skill = item.Value;
			TableUnitSkill.Data data = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(skill.Skill_IDX);
			if (data.skill_type == 2)
			{
				activeList.Add(skill.Skill_IDX);
			}
			else if (data.skill_type == 3)
			{
				passiveList.Add(skill.Skill_IDX);
			}
		}
		list.AddRange(activeList);
		list.AddRange(passiveList);
		return list.ToArray();
	}

	/// <summary>
	/// Levels paired index-for-index with Get_Avatarskill_Idx. If either method's ordering changes,
	/// the other must change to match.
	/// </summary>
	public int[] Get_Avatarskill_Level()
	{
		List<int> list = new List<int>();
		List<int> activeList = new List<int>();
		List<int> passiveList = new List<int>();
		int selectedAvatarIDX = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
		foreach (KeyValuePair<int, Users_Avatar_Skill> item in GlobalBase<UserDataManager>.Instance.users_avatar_skills[selectedAvatarIDX])
		{
			Users_Avatar_Skill skill = item.Value;
			TableUnitSkill.Data data = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData(skill.Skill_IDX);
			if (data.skill_type == 2)
			{
				activeList.Add(skill.Skill_Level);
			}
			else if (data.skill_type == 3)
			{
				passiveList.Add(skill.Skill_Level);
			}
		}
		list.AddRange(activeList);
		list.AddRange(passiveList);
		return list.ToArray();
	}

	/// <summary>
	/// Prefab names to load for a battle: the opponent avatar first, then one per barrack unit.
	/// Duplicates are kept and unknown units are skipped. Returns null rather than an empty array
	/// when nothing resolves.
	/// </summary>
	public string[] GetLoadEnemyPrefabNames()
	{
		List<string> list = new List<string>();
		TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
		TableUnit.Data data = tableUnit.GetData(targetAvatarIdx);
		if (data != null)
		{
			list.Add(data.prefab);
		}
		foreach (KeyValuePair<int, Target_Barrack> targetBarrack in targetBarracks)
		{
			data = tableUnit.GetData(targetBarrack.Value.UnitIndex);
			if (data != null)
			{
				list.Add(data.prefab);
			}
		}
		if (list.Count > 0)
		{
			return list.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Copies the obscured collection ids into a plain int array. Returns null when the collection
	/// is missing or empty.
	/// </summary>
	public int[] Get_Collection()
	{
		if (users.Collection != null && users.Collection.Count > 0)
		{
			int[] array = new int[users.Collection.Count];
			for (int i = 0; i < users.Collection.Count; i++)
			{
				array[i] = users.Collection[i];
			}
			return array;
		}
		return null;
	}

	/// <summary>
	/// Linear membership test over users.Collection. It is false when the collection is missing or
	/// empty.
	/// </summary>
	public bool IsGetCollection(int data_idx)
	{
		if (users.Collection != null && users.Collection.Count > 0)
		{
			for (int i = 0; i < users.Collection.Count; i++)
			{
				if (users.Collection[i] == data_idx)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds every collection row whose units are all owned. The unit list is read up to its first
	/// entry of 0 or less; indices below 10001 are checked against avatars, the rest against
	/// minions. Example: [3, 10020, 0] needs avatar 3 and minion 10020. A row whose first entry is
	/// 0 or less is never complete. Ids are only added, never removed. Set_Collection then
	/// recomputes the bonus totals.
	/// </summary>
	public void Collection_Refresh(bool addrefresh = false)
	{
		if (users.Collection == null)
		{
			users.Collection = new List<ObscuredInt>();
		}
		TableCollection tableCollection = SingletonBase<TableManager>.Instance.Get<TableCollection>();
		if (tableCollection == null)
		{
			return;
		}
		foreach (KeyValuePair<int, TableCollection.Data> item in tableCollection.dict)
		{
			TableCollection.Data data = item.Value;
			bool flag = false;
			for (int i = 0; i < data.unit_idx.Count; i++)
			{
				if (data.unit_idx[i] <= 0)
				{
					break;
				}
				if (data.unit_idx[i] < 10001)
				{
					if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(data.unit_idx[i]))
					{
						flag = true;
						continue;
					}
					flag = false;
					break;
				}
				if (GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(data.unit_idx[i]))
				{
					flag = true;
					continue;
				}
				flag = false;
				break;
			}
			if (!flag)
			{
				continue;
			}
			List<ObscuredInt> collection = GlobalBase<UserDataManager>.Instance.users.Collection;
			// The silent path, used after login, just records completions. With addrefresh, each
			// newly completed row also shows a message, sets NewCollection and refreshes the
			// lobby's new mark when the lobby is active.
			if (!addrefresh)
			{
				if (!collection.Contains(data.idx))
				{
					collection.Add(data.idx);
				}
			}
			else if (!collection.Contains(data.idx))
			{
				collection.Add(data.idx);
				string text = GlobalFunction.GetString(100005041);
				string text2 = GlobalFunction.GetString(data.desc_idx);
				if ((int)data.value > 0)
				{
					UISystemMessage.ShowText(text + " " + text2, new object[] { (int)data.value });
				}
				else
				{
					// The cast binds to value_pct before the multiply, so a value_pct of 150 is
					// shown as 1.5.
					UISystemMessage.ShowText(text + " " + text2, new object[] { (int)data.value_pct * 0.01f });
				}
				GlobalBase<UserDataManager>.Instance.users.NewCollection = true;
				if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.LOBBY)
				{
					UILobby uILobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
					if (uILobby.IsActivate)
					{
						uILobby.UpdateNewMark();
					}
				}
			}
		}
		Set_Collection();
	}

	/// <summary>
	/// Resets both bonus dictionaries to the eleven listed buff types at 0, then sums every
	/// collected row. Buff types whose enum name contains "Pct" add value_pct; the others add
	/// value. Rows aimed at targets other than minion or avatar add nothing. Example: two minion
	/// UCol_AtkPct rows with 5 and 3 give 8. A buff type outside the eleven preset keys makes the
	/// indexer read throw.
	/// </summary>
	public void Set_Collection()
	{
		List<ObscuredInt> collection = GlobalBase<UserDataManager>.Instance.users.Collection;
		if (collection == null)
		{
			return;
		}
		if (dicMinionCollectionData == null)
		{
			dicMinionCollectionData = new Dictionary<Global.COLLECTIONTYPE, ObscuredInt>(default(FastEnumIntEqualityComparer<Global.COLLECTIONTYPE>));
		}
		dicMinionCollectionData.Clear();
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_Atk, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkPct, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkSpd, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkSpdPct, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_HP, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_HPPct, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_Move, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_MovePct, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkRanPct, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_Heal, 0);
		dicMinionCollectionData.Add(Global.COLLECTIONTYPE.UCol_HealPct, 0);
		if (dicAvatarCollectionData == null)
		{
			dicAvatarCollectionData = new Dictionary<Global.COLLECTIONTYPE, ObscuredInt>(default(FastEnumIntEqualityComparer<Global.COLLECTIONTYPE>));
		}
		dicAvatarCollectionData.Clear();
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_Atk, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkPct, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkSpd, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkSpdPct, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_HP, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_HPPct, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_Move, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_MovePct, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_AtkRanPct, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_Heal, 0);
		dicAvatarCollectionData.Add(Global.COLLECTIONTYPE.UCol_HealPct, 0);
		for (int i = 0; i < collection.Count; i++)
		{
			TableCollection.Data data = SingletonBase<TableManager>.Instance.Get<TableCollection>().GetData(collection[i]);
			if (data.buff_type.ToString().Contains("Pct"))
			{
				if (data.buff_target == Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_MINION)
				{
					dicMinionCollectionData[data.buff_type] = (int)dicMinionCollectionData[data.buff_type] + (int)data.value_pct;
				}
				else if (data.buff_target == Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_AVATAR)
				{
					dicAvatarCollectionData[data.buff_type] = (int)dicAvatarCollectionData[data.buff_type] + (int)data.value_pct;
				}
			}
			else if (data.buff_target == Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_MINION)
			{
				dicMinionCollectionData[data.buff_type] = (int)dicMinionCollectionData[data.buff_type] + (int)data.value;
			}
			else if (data.buff_target == Global.COLLECTIONTARGET.UCOL_BUFF_TARGET_AVATAR)
			{
				dicAvatarCollectionData[data.buff_type] = (int)dicAvatarCollectionData[data.buff_type] + (int)data.value;
			}
		}
	}

	/// <summary>
	/// Shows the loading indicator, then obtains the id for the chosen platform. Unknown, Guest and
	/// Device use the device identifier synchronously; Google and Facebook run coroutines. Each of
	/// those paths ends in OnDelGetID, which hides the indicator and then calls delReturn with the
	/// success flag and id.
	/// </summary>
	public void GetPlatformID(Global.LOGIN_PLATFORM platform, Action<bool, string> delReturn)
	{
		SingletonBase<UIManager>.Instance.ShowIndicator(true, false, 0f);
		switch (platform)
		{
		case Global.LOGIN_PLATFORM.Unknown:
		case Global.LOGIN_PLATFORM.Guest:
		case Global.LOGIN_PLATFORM.Device:
		{
			string guestID = GetGuestID();
			// An empty device identifier is reported as failure.
			OnDelGetID(!string.IsNullOrEmpty(guestID), guestID, delReturn);
			break;
		}
		case Global.LOGIN_PLATFORM.Google:
			StartCoroutine(GetGoogleID(delReturn, OnDelGetID));
			break;
		case Global.LOGIN_PLATFORM.FaceBook:
			StartCoroutine(GetFacebookID(delReturn, OnDelGetID));
			break;
		}
	}

	/// <summary>
	/// Hiding the indicator happens before the callback, so the callback may open its own indicator
	/// or popup without having it hidden afterwards.
	/// </summary>
	private void OnDelGetID(bool isSuccess, string user_id, Action<bool, string> delReturn)
	{
		SingletonBase<UIManager>.Instance.ShowIndicator(false, false, 0f);
		if (delReturn != null)
		{
			delReturn(isSuccess, user_id);
		}
	}

	/// <summary>
	/// Unity's per-device identifier, used as the guest account's user id.
	/// </summary>
	public string GetGuestID()
	{
		return SystemInfo.deviceUniqueIdentifier.ToString();
	}

	/// <summary>
	/// Polls once per frame until the Play Games authenticate callback lowers m_googleLoading, then
	/// waits one more second before reading the local user's id. The id is read whether or not
	/// authentication succeeded, so callers must check the success flag. It also sets the "GPGS"
	/// pref to true, which OnResponseLogin checks before re-verifying the Google link.
	/// </summary>
	public IEnumerator GetGoogleID(Action<bool, string> delReturn, Action<bool, string, Action<bool, string>> delGetID)
	{
		bool isSucccess = false;
		m_googleLoading = true;
		string userId = string.Empty;
		PlayGamesPlatform.Instance.Authenticate(delegate(bool success)
		{
			Debug.LogFormat("Authenticate | {0}", success);
			isSucccess = success;
			m_googleLoading = false;
		});
		while (m_googleLoading)
		{
			yield return null;
		}
		yield return YieldInsturctionCache.WaitForSeconds(1f);
		userId = ((PlayGamesLocalUser)Social.localUser).id;
		ObscuredPrefs.SetBool("GPGS", true);
		Debug.LogFormat("GetGoogleID {0}", isSucccess);
		yield return null;
		if (delGetID != null)
		{
			delGetID(isSucccess, userId, delReturn);
		}
	}

	private void GoogleSignIn()
	{
	}

	/// <summary>
	/// Initializes the Facebook SDK if needed, with empty callbacks, and polls until it reports
	/// initialized. It then logs in with three read permissions unless already logged in with a
	/// current token. Success is judged only by FB.IsLoggedIn after the login callback, and the id
	/// comes from the current access token. One extra second passes before delGetID runs.
	/// </summary>
	public IEnumerator GetFacebookID(Action<bool, string> delReturn, Action<bool, string, Action<bool, string>> delGetID)
	{
		bool isSucccess = false;
		bool isLoginLoading = true;
		string userId = string.Empty;
		if (!FB.IsInitialized)
		{
			FB.Init(delegate
			{
			}, delegate(bool isGameShown)
			{
			}, null);
		}
		while (!FB.IsInitialized)
		{
			yield return null;
		}
		if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
		{
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			FB.LogInWithReadPermissions(permissions, delegate(ILoginResult result)
			{
				isLoginLoading = false;
			});
		}
		else
		{
			isLoginLoading = false;
		}
		while (isLoginLoading)
		{
			yield return null;
		}
		if (FB.IsLoggedIn)
		{
			isSucccess = true;
			userId = AccessToken.CurrentAccessToken.UserId;
		}
		yield return YieldInsturctionCache.WaitForSeconds(1f);
		if (delGetID != null)
		{
			delGetID(isSucccess, userId, delReturn);
		}
		yield return null;
	}

	/// <summary>
	/// Registers the caller's callback with a shared ReceiveHandler. Because the handler is shared,
	/// each request registers its callback just before sending.
	/// </summary>
	public void SetDelegate(Action<JsonData, int> del)
	{
		if (m_receiveHandler == null)
		{
			m_receiveHandler = new ReceiveHandler();
		}
		m_receiveHandler.SetDelegate(del);
	}

	/// <summary>
	/// Forwards a reply to the callback registered by the most recent SetDelegate. It does nothing
	/// before any SetDelegate.
	/// </summary>
	public void OnDelegate_Request(JsonData jsonData, int errorCode)
	{
		if (m_receiveHandler != null)
		{
			m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
		}
	}

	/// <summary>
	/// Asks the server about an id on a platform, sending the platform name in lower case. The
	/// reply shows a popup on error and is forwarded to del either way.
	/// </summary>
	public void RequestJoinCheck(string userid, Global.LOGIN_PLATFORM platform, Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("user_id", userid);
		dictionary.Add("platform", platform.ToString().ToLower());
		SingletonBase<RequestHandler>.Instance.Request("/user/join/check", dictionary, OnResponseJoinCheck, true);
	}

	private void OnResponseJoinCheck(JsonData jsonData, int errorCode)
	{
		GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP);
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// An Unknown platform is saved as Guest before joining, so the change persists in prefs for
	/// the current User_ID. The join request itself sends the stored User_ID and Platform.
	/// </summary>
	public void RequestJoin(string nickname, int avataridx, Action<JsonData, int> del)
	{
		if (Platform == Global.LOGIN_PLATFORM.Unknown)
		{
			Platform = Global.LOGIN_PLATFORM.Guest;
		}
		RequestJoin(User_ID, Platform, nickname, avataridx, del);
	}

	public void RequestJoin(string userid, Global.LOGIN_PLATFORM platform, string nickname, int avataridx, Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("user_id", GlobalBase<UserDataManager>.Instance.User_ID);
		dictionary.Add("platform", GlobalBase<UserDataManager>.Instance.Platform.ToString().ToLower());
		dictionary.Add("user_name", nickname);
		dictionary.Add("avatar_idx", avataridx);
		dictionary.Add("lang", ResourceLoader.language.ToString());
		dictionary.Add("os", GlobalBase<UserDataManager>.Instance.OS);
		dictionary.Add("market_code", (int)GlobalBase<GameMain>.Instance.store);
		SingletonBase<RequestHandler>.Instance.Request("/user/join", dictionary, OnResponseJoin, true);
	}

	/// <summary>
	/// On success, stores the server's u_idx so a later RequestLogin can send it, and triggers
	/// first-time tracking events. The reply reaches the caller whether or not it succeeded.
	/// </summary>
	private void OnResponseJoin(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			if (jsonData.Keys.Contains("u_idx"))
			{
				GlobalBase<UserDataManager>.Instance.User_IDX = jsonData["u_idx"].ToString();
			}
			SingletonBase<ThirdPartySDKManager>.Instance.DeleteTrackingPrefs();
			SingletonBase<ThirdPartySDKManager>.Instance.FIrstTime("F_AVA_SELECT");
		}
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// Needs a logged-in users record for its token. A successful reply is merged through
	/// UpdateData, so the policy flag is refreshed from the server.
	/// </summary>
	public void RequestPolicy(Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		dictionary.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		SingletonBase<RequestHandler>.Instance.Request("/user/policy/yes", dictionary, OnResponsePolicy, true);
	}

	private void OnResponsePolicy(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
		}
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// Normalizes an Unknown platform to Guest, then logs in with the stored account index.
	/// </summary>
	public void RequestLogin(Action<JsonData, int> del)
	{
		if (GlobalBase<UserDataManager>.Instance.Platform == Global.LOGIN_PLATFORM.Unknown)
		{
			Platform = Global.LOGIN_PLATFORM.Guest;
		}
		RequestLogin(GlobalBase<UserDataManager>.Instance.User_IDX, del);
	}

	/// <summary>
	/// Stores p_user_idx as User_IDX before sending, so the same index is reused on the next start
	/// even if this attempt fails.
	/// </summary>
	public void RequestLogin(string p_user_idx, Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		GlobalBase<UserDataManager>.Instance.User_IDX = p_user_idx;
		dictionary.Add("u_idx", p_user_idx);
		dictionary.Add("os", GlobalBase<UserDataManager>.Instance.OS);
		dictionary.Add("lang", ResourceLoader.language.ToString());
		dictionary.Add("push_token", SingletonBase<ThirdPartySDKManager>.Instance.PushToken);
		dictionary.Add("market_code", (int)GlobalBase<GameMain>.Instance.store);
		SingletonBase<RequestHandler>.Instance.Request("/user/login", dictionary, OnResponseLogin, true);
		SingletonBase<ThirdPartySDKManager>.Instance.FIrstTime("F_LOG_IN_TRY");
	}

	/// <summary>
	/// On success the reply is merged first, because everything after it reads the merged state:
	/// push flags from users, collections from owned units, and the linked platforms.
	/// Collection_Refresh runs silently, so existing completions show no messages. Socket, ads and
	/// billing inventory start only after that merge. The caller is notified whether or not login
	/// succeeded.
	/// </summary>
	private void OnResponseLogin(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			SingletonBase<ObjectManager>.Instance.UpdateCompleteList(jsonData);
			SingletonBase<UI_Lobby.LobbyPopup.UILobbyPopupManager>.Instance.UpdateData(jsonData);
			SingletonBase<ThirdPartySDKManager>.Instance.SetUserId(User_IDX);
			SingletonBase<ThirdPartySDKManager>.Instance.SetPushEnable(users.Push_Yn);
			SingletonBase<ThirdPartySDKManager>.Instance.SetPushNightEnable(users.Push_Night_Yn);
			SingletonBase<ThirdPartySDKManager>.Instance.FIrstTime("F_LOG_IN");
			SingletonBase<ThirdPartySDKManager>.Instance.Retention("R_LOGIN");
			GlobalBase<UserDataManager>.Instance.Collection_Refresh(false);
			SingletonBase<SocketIOManager>.Instance.InitializeEvent();
			SingletonBase<SocketIOManager>.Instance.Connect();
			SingletonBase<AdsSDKManager>.Instance.LoginAfterInit();
			// Re-verifies Google only for an account logged in through Google that has a linked
			// Google id, and only while the "GPGS" pref is true, which it is by default. In the
			// callback, a failed sign-in whose id differs from the linked one signs out of Play
			// Games, while a successful sign-in with the matching id syncs all achievements.
			if (Platform == Global.LOGIN_PLATFORM.Google && platforms.ContainsKey(Global.LOGIN_PLATFORM.Google) && ObscuredPrefs.GetBool("GPGS", true))
			{
				StartCoroutine(GetGoogleID(delegate(bool isSuccess, string pUserId)
				{
					if (!isSuccess && !platforms[Global.LOGIN_PLATFORM.Google].user_id.Equals(pUserId))
					{
						if (PlayGamesPlatform.Instance.IsAuthenticated())
						{
							PlayGamesPlatform.Instance.SignOut();
						}
					}
					else if (isSuccess && platforms[Global.LOGIN_PLATFORM.Google].user_id.Equals(pUserId))
					{
						GlobalBase<AchievementManager>.Instance.AllUpdateAchievement();
					}
				}, OnDelGetID));
			}
			SingletonBase<Billing.BillingManager>.Instance.RequestQueryInven();
		}
		// For one store setting, the caller is notified only after that store's billing manager
		// has loaded its product list. If that manager is missing, or for any other store, the
		// caller is notified immediately.
		if (GlobalBase<GameMain>.Instance.store == AppInitializer.Store.PAYLETTER)
		{
			PayletterBillingManager payletterBillingManager = SingletonBase<Billing.BillingManager>.Instance.GetStoreManager<PayletterBillingManager>();
			if (payletterBillingManager != null)
			{
				payletterBillingManager.RequestProductList(delegate
				{
					OnDelegate_Request(jsonData, errorCode);
				}, -1);
			}
			else
			{
				OnDelegate_Request(jsonData, errorCode);
			}
		}
		else
		{
			OnDelegate_Request(jsonData, errorCode);
		}
	}

	/// <summary>
	/// Clears user and opponent state, signs out of Play Games and, when logged in, Facebook, then
	/// restarts the game flow through GameMain.StartGame.
	/// </summary>
	public void Logout(bool clearSaveData)
	{
		ResetUserData(clearSaveData);
		PlayGamesPlatform.Instance.SignOut();
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		StartCoroutine(GlobalBase<GameMain>.Instance.StartGame());
	}

	/// <summary>
	/// Uses the shared base packet from GlobalFunction, unlike the other requests, which build
	/// their own dictionaries.
	/// </summary>
	public void RequestWithDraw(Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> basePackget = GlobalFunction.GetBasePackget();
		SingletonBase<RequestHandler>.Instance.Request("/user/withdraw", basePackget, OnResponseWithDraw, true);
	}

	/// <summary>
	/// On success, cancels every local push event. Only when the reply's "result" reads "success",
	/// in any case, does it log out and erase the saved identity. The reply is forwarded either
	/// way.
	/// </summary>
	private void OnResponseWithDraw(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			foreach (ThirdPartySDKManager.PUSH_EVENT_ID pushEventId in Enum.GetValues(typeof(ThirdPartySDKManager.PUSH_EVENT_ID)))
			{
				SingletonBase<ThirdPartySDKManager>.Instance.CancelLocalPush(pushEventId);
			}
			string text = jsonData["result"].ToString();
			if (text.ToLower().Equals("success"))
			{
				Logout(true);
			}
		}
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// Links the given platform id to the current account, authenticated by u_idx and user_token.
	/// </summary>
	public void RequestPlatformLink(string id, Global.LOGIN_PLATFORM platform, Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		dictionary.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		dictionary.Add("user_id", id);
		dictionary.Add("platform", platform.ToString().ToLower());
		SingletonBase<RequestHandler>.Instance.Request("/user/platform/link", dictionary, OnResponsePlatformLink, true);
	}

	/// <summary>
	/// On success the server's u_idx replaces the stored User_IDX, since linking can switch which
	/// account this device uses.
	/// </summary>
	private void OnResponsePlatformLink(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{
			GlobalBase<UserDataManager>.Instance.User_IDX = jsonData["u_idx"].ToString();
		}
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// Pays with the given cash type to rename the account.
	/// </summary>
	public void RequestNickNameChange(int cashtype, string changename, Action<JsonData, int> del)
	{
		SetDelegate(del);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
		dictionary.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
		dictionary.Add("cash_type", cashtype);
		dictionary.Add("change_name", changename);
		SingletonBase<RequestHandler>.Instance.Request("/user/name/change", dictionary, OnResponseNickNameChange, true);
	}

	/// <summary>
	/// A successful reply is merged, which updates the name and spent currency, and the money
	/// display is redrawn.
	/// </summary>
	private void OnResponseNickNameChange(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
			UIUserResouce_Manager.instance.UpdateMoney();
		}
		OnDelegate_Request(jsonData, errorCode);
	}

	/// <summary>
	/// Registers no caller callback. The reply is merged directly by OnResponse_UserResourceInfo.
	/// </summary>
	public void Request_UserResourceInfo()
	{
		Dictionary<string, object> basePackget = GlobalFunction.GetBasePackget();
		SingletonBase<RequestHandler>.Instance.Request("/user/resource/info", basePackget, OnResponse_UserResourceInfo, true);
	}

	/// <summary>
	/// Merges the reply and redraws the money display without checking the error code first.
	/// </summary>
	private void OnResponse_UserResourceInfo(JsonData jsonData, int errorCode)
	{
		UpdateData(jsonData);
		UIUserResouce_Manager.instance.UpdateMoney();
	}

	/// <summary>
	/// With a unit index, clears that minion's new flag if owned. With 0, clears the flag on every
	/// owned minion.
	/// </summary>
	public void Minion_View(int unit_idx = 0)
	{
		if (unit_idx != 0)
		{
			Users_Minion minion = GetMinion(unit_idx);
			if (minion != null)
			{
				minion.New_Yn = false;
			}
			return;
		}
		foreach (KeyValuePair<int, Users_Minion> users_minion in users_minions)
		{
			if (users_minion.Value != null)
			{
				users_minion.Value.New_Yn = false;
			}
		}
	}

	/// <summary>
	/// With a unit index, reports that minion's new flag. With 0, reports whether any owned minion
	/// is still flagged, stopping at the first.
	/// </summary>
	public bool CheckMinion_NewColleck(int unit_idx = 0)
	{
		bool flag = false;
		if (unit_idx != 0)
		{
			Users_Minion minion = GetMinion(unit_idx);
			if (minion != null)
			{
				flag = minion.New_Yn;
			}
		}
		else
		{
			foreach (KeyValuePair<int, Users_Minion> users_minion in users_minions)
			{
				if (users_minion.Value != null)
				{
					flag = users_minion.Value.New_Yn;
				}
				if (flag)
				{
					break;
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// A compose recipe lists five material minions. A material passes when it is owned, its level
	/// has reached the resulting unit's unit_level_max, and its Unit_EXP is at least the matching
	/// unit_cnt. materialIdx -1 checks all five and fails at the first miss; 0 to 4 checks only
	/// that material; anything else returns false.
	/// </summary>
	public bool CheckCompose(TableUnitCompose.Data unitComposeData, int materialIdx = -1)
	{
		bool result = true;
		TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
		TableUnit.Data data = tableUnit.GetData(unitComposeData.compose_unit_idx);
		if (materialIdx == -1)
		{
			for (int i = 0; i < 5; i++)
			{
				Users_Minion minion = GetMinion(unitComposeData.unit_idx[i]);
				if (minion == null || minion.Unit_Level < data.unit_level_max || minion.Unit_EXP < unitComposeData.unit_cnt[i])
				{
					result = false;
					break;
				}
			}
		}
		else if (materialIdx < 0 || materialIdx >= 5)
		{
			result = false;
		}
		else
		{
			Users_Minion minion2 = GetMinion(unitComposeData.unit_idx[materialIdx]);
			if (minion2 == null || minion2.Unit_Level < data.unit_level_max || minion2.Unit_EXP < unitComposeData.unit_cnt[materialIdx])
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// True as soon as any recipe in the compose table passes the full five-material check.
	/// </summary>
	public bool CheckComposable()
	{
		bool flag = false;
		TableUnitCompose tableUnitCompose = SingletonBase<TableManager>.Instance.Get<TableUnitCompose>();
		foreach (KeyValuePair<int, TableUnitCompose.Data> item in tableUnitCompose.dict)
		{
			flag = CheckCompose(item.Value, -1);
			if (flag)
			{
				break;
			}
		}
		return flag;
	}

	/// <summary>
	/// Owned and allowed building counts for one building group.
	/// </summary>
	public class GroupBldgCount
	{
		public int nowCnt;

		public int maxCnt;

		/// <summary>
		/// Can be negative when the player owns more than the current limit allows.
		/// </summary>
		public int GetBuyableCount()
		{
			return maxCnt - nowCnt;
		}
	}

	/// <summary>
	/// One shop listing as sent by the server. Fields are filled through ConvertJson, and the
	/// matching TableShop row is looked up once, on first access to ShopData.
	/// </summary>
	public class Shop
	{
		private int idx;

		private Global.EDEF_SHOP_SALE_TYPE sale_type;

		private Global.EDEF_CASH_TYPE cash_type;

		private int price;

		private int cnt;

		private int bonus_cnt;

		private bool new_yn;

		private bool sale_yn;

		private int buy_cnt;

		private double end_time;

		private int mileage;

		private TableShop.Data _shopData;

		public int IDX
		{
			get
			{
				return idx;
			}
		}

		public Global.EDEF_CASH_TYPE Cash_Type
		{
			get
			{
				return cash_type;
			}
		}

		public int Price
		{
			get
			{
				return price;
			}
		}

		public int CNT
		{
			get
			{
				return cnt;
			}
		}

		public int Bonus_cnt
		{
			get
			{
				return bonus_cnt;
			}
		}

		public bool New
		{
			get
			{
				return new_yn;
			}
		}

		public bool Sale
		{
			get
			{
				return sale_yn;
			}
		}

		public int BuyCNT
		{
			get
			{
				return buy_cnt;
			}
		}

		public double EndTime
		{
			get
			{
				return end_time;
			}
		}

		public int Mileage
		{
			get
			{
				return mileage;
			}
		}

		public TableShop.Data ShopData
		{
			get
			{
				if (_shopData == null)
				{
					_shopData = SingletonBase<TableManager>.Instance.Get<TableShop>().GetData(IDX);
				}
				return _shopData;
			}
		}

		public Shop(JsonData jsonShop)
		{
			UpdateData(jsonShop);
		}

		/// <summary>
		/// sale_type and cash_type change only when their keys are present. cash_type arrives as a
		/// name and is mapped to its numeric value through TableDefineConst.
		/// </summary>
		public void UpdateData(JsonData jsonShop)
		{
			TableDefineConst tableDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
			ConvertJson.To(jsonShop, "idx", ref idx);
			if (jsonShop.Keys.Contains("sale_type"))
			{
				int value = 0;
				ConvertJson.To(jsonShop, "sale_type", ref value);
				sale_type = (Global.EDEF_SHOP_SALE_TYPE)value;
			}
			if (jsonShop.Keys.Contains("cash_type"))
			{
				string value2 = string.Empty;
				ConvertJson.To(jsonShop, "cash_type", ref value2);
				cash_type = (Global.EDEF_CASH_TYPE)tableDefineConst.GetValue(value2);
			}
			ConvertJson.To(jsonShop, "price", ref price);
			ConvertJson.To(jsonShop, "cnt", ref cnt);
			ConvertJson.To(jsonShop, "bonus_cnt", ref bonus_cnt);
			ConvertJson.To(jsonShop, "new_yn", ref new_yn);
			ConvertJson.To(jsonShop, "sale_yn", ref sale_yn);
			ConvertJson.To(jsonShop, "buy_cnt", ref buy_cnt);
			ConvertJson.To(jsonShop, "end_time", ref end_time);
			ConvertJson.To(jsonShop, "mileage", ref mileage);
		}
	}

	/// <summary>
	/// Summary of the current battle opponent, filled from the "target" or "target_user" section of
	/// a reply.
	/// </summary>
	public class Target
	{
		private string target_idx;

		private string user_name;

		private int town_map_level;

		private int plunder_gold;

		private int plunder_lime;

		private int rank_point;

		private int win_rank_point;

		private int lose_rank_point;

		private int plunder_gold_save;

		private int plunder_lime_save;

		private int league_idx;

		private int pre_league_idx;

		private int pre_total_ranking;

		private string clan_name;

		private int clan_mark;

		private int target_token;

		public string Target_IDX
		{
			get
			{
				return target_idx;
			}
			set
			{
				target_idx = value;
			}
		}

		public string User_Name
		{
			get
			{
				return user_name;
			}
		}

		public int Town_Map_Level
		{
			get
			{
				return town_map_level;
			}
		}

		public int Plunder_Gold
		{
			get
			{
				return plunder_gold;
			}
		}

		public int Plunder_Lime
		{
			get
			{
				return plunder_lime;
			}
		}

		public int Rank_Point
		{
			get
			{
				return rank_point;
			}
		}

		public int Win_Rank_Point
		{
			get
			{
				return win_rank_point;
			}
		}

		public int Lose_Rank_Point
		{
			get
			{
				return lose_rank_point;
			}
		}

		public int Plunder_Gold_Save
		{
			get
			{
				return plunder_gold_save;
			}
		}

		public int Plunder_Lime_Save
		{
			get
			{
				return plunder_lime_save;
			}
		}

		public int League_IDX
		{
			get
			{
				return league_idx;
			}
		}

		public int Pre_League_IDX
		{
			get
			{
				return pre_league_idx;
			}
		}

		public int Pre_Total_Ranking
		{
			get
			{
				return pre_total_ranking;
			}
		}

		public int Clan_Mark
		{
			get
			{
				return clan_mark;
			}
		}

		public string Clan_Name
		{
			get
			{
				return clan_name;
			}
		}

		public int Target_Token
		{
			get
			{
				return target_token;
			}
		}

		/// <summary>
		/// Builds a target from only its index and token. Every other field keeps its default
		/// value.
		/// </summary>
		public Target(string _idx, int _token)
		{
			target_idx = _idx;
			target_token = _token;
		}

		public Target(JsonData jsonTarget)
		{
			UpdateData(jsonTarget);
		}

		public void UpdateData(JsonData jsonTarget)
		{
			ConvertJson.To(jsonTarget, "target_idx", ref target_idx);
			ConvertJson.To(jsonTarget, "user_name", ref user_name);
			ConvertJson.To(jsonTarget, "town_map_level", ref town_map_level);
			ConvertJson.To(jsonTarget, "plunder_gold", ref plunder_gold);
			ConvertJson.To(jsonTarget, "plunder_lime", ref plunder_lime);
			ConvertJson.To(jsonTarget, "plunder_gold_save", ref plunder_gold_save);
			ConvertJson.To(jsonTarget, "plunder_lime_save", ref plunder_lime_save);
			ConvertJson.To(jsonTarget, "rank_point", ref rank_point);
			ConvertJson.To(jsonTarget, "league_idx", ref league_idx);
			ConvertJson.To(jsonTarget, "clan_mark", ref clan_mark);
			ConvertJson.To(jsonTarget, "clan_name", ref clan_name);
			ConvertJson.To(jsonTarget, "win_rank_point", ref win_rank_point);
			ConvertJson.To(jsonTarget, "lose_rank_point", ref lose_rank_point);
			ConvertJson.To(jsonTarget, "pre_league_idx", ref pre_league_idx);
			ConvertJson.To(jsonTarget, "pre_total_ranking", ref pre_total_ranking);
		}
	}

	/// <summary>
	/// One opponent barrack: its position, the unit it holds, the unit's level and three attribute
	/// indices.
	/// </summary>
	[Serializable]
	public class Target_Barrack
	{
		private ObscuredInt pos;

		private ObscuredInt unit_idx;

		private ObscuredInt unit_level;

		private ObscuredInt[] attr_1;

		public int Pos
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
			}
		}

		public int UnitIndex
		{
			get
			{
				return unit_idx;
			}
			set
			{
				unit_idx = value;
			}
		}

		public int UnitLevel
		{
			get
			{
				return unit_level;
			}
			set
			{
				unit_level = value;
			}
		}

		public ObscuredInt[] AttrIdx
		{
			get
			{
				return attr_1;
			}
			set
			{
				attr_1 = value;
			}
		}

		public Target_Barrack()
		{
		}

		public Target_Barrack(JsonData jsonTargetBldg)
		{
			UpdateData(jsonTargetBldg);
		}

		/// <summary>
		/// Only fields whose keys are present change. attr_1 must provide at least three values: if
		/// ConvertJson yields fewer, the array is parsed again from the raw JSON text with
		/// JsonMapper. Only the first three values are kept.
		/// </summary>
		public virtual void UpdateData(JsonData jsonTargetBarrack)
		{
			global::System.Collections.IDictionary dictionary = jsonTargetBarrack;
			if (dictionary.Contains("pos"))
			{
				pos = (int)jsonTargetBarrack["pos"];
			}
			if (dictionary.Contains("unit_idx"))
			{
				unit_idx = (int)jsonTargetBarrack["unit_idx"];
			}
			if (dictionary.Contains("unit_level"))
			{
				unit_level = (int)jsonTargetBarrack["unit_level"];
			}
			if (dictionary.Contains("attr_1") && dictionary["attr_1"] != null)
			{
				int[] value = null;
				ConvertJson.To(jsonTargetBarrack, "attr_1", ref value);
				if (value.Length < 3)
				{
					value = JsonMapper.ToObject<int[]>(jsonTargetBarrack["attr_1"].ToJson());
				}
				AttrIdx = new ObscuredInt[3]
				{
					value[0],
					value[1],
					value[2]
				};
			}
		}
	}

	/// <summary>
	/// One building in an opponent base. Users_Bldg extends it for the player's own buildings.
	/// </summary>
	[Serializable]
	public class Target_Bldg
	{
		protected ObscuredInt bldg_idx;

		protected ObscuredInt bldg_level;

		protected Global.DEF_BLDG_STATUS status;

		protected ObscuredInt pos;

		/// <summary>
		/// Defaults to 1 so buildings whose data carries no scale keep their normal size.
		/// </summary>
		protected ObscuredFloat scale = 1f;

		public int Bldg_IDX
		{
			get
			{
				return bldg_idx;
			}
		}

		public int Bldg_Level
		{
			get
			{
				return bldg_level;
			}
		}

		public Global.DEF_BLDG_STATUS Status
		{
			get
			{
				return status;
			}
		}

		public int Pos
		{
			get
			{
				return pos;
			}
		}

		public float Scale
		{
			get
			{
				return scale;
			}
		}

		public Target_Bldg()
		{
		}

		public Target_Bldg(JsonData jsonTargetBldg)
		{
			UpdateData(jsonTargetBldg);
		}

		public Target_Bldg(int bldg_idx, int bldg_level, Global.DEF_BLDG_STATUS status, int pos, float scale)
		{
			this.bldg_idx = bldg_idx;
			this.bldg_level = bldg_level;
			this.status = status;
			this.pos = pos;
			this.scale = scale;
		}

		/// <summary>
		/// Virtual so Users_Bldg can add its own fields after these. status passes through byte on
		/// its way to the enum. Keys that are absent leave the field unchanged.
		/// </summary>
		public virtual void UpdateData(JsonData jsonTargetBldg)
		{
			global::System.Collections.IDictionary dictionary = jsonTargetBldg;
			if (dictionary.Contains("bldg_idx"))
			{
				bldg_idx = (int)jsonTargetBldg["bldg_idx"];
			}
			if (dictionary.Contains("bldg_level"))
			{
				bldg_level = (int)jsonTargetBldg["bldg_level"];
			}
			if (dictionary.Contains("status"))
			{
				status = (Global.DEF_BLDG_STATUS)(byte)(int)jsonTargetBldg["status"];
			}
			if (dictionary.Contains("pos"))
			{
				pos = (int)jsonTargetBldg["pos"];
			}
			if (dictionary.Contains("scale"))
			{
				scale = (float)(double)jsonTargetBldg["scale"];
			}
		}
	}

	/// <summary>
	/// The player's account record: identity, tokens, resources with their maxima, progress, timers
	/// and event data. It is filled section by section from the users object of server replies.
	/// </summary>
	public class Users
	{
		private ObscuredString user_name;

		private ObscuredInt user_token;

		private ObscuredInt game_token;

		private ObscuredInt town_map_level;

		private ObscuredInt tutorial;

		private ObscuredInt league_idx;

		private ObscuredInt stage_idx;

		private ObscuredInt unit_recall_cnt;

		private ObscuredInt unit_deck_max_num;

		private ObscuredInt unit_deck_select_num;

		private ObscuredInt builder = 1;

		private ObscuredDouble builder_end_time = 0.0;

		private ObscuredDouble minion_free_end_time;

		private ObscuredBool free_10_yn = false;

		private ObscuredDouble protect_end_time;

		private ObscuredBool pvp_yn;

		private ObscuredBool push_yn;

		private ObscuredBool push_night_yn;

		private ObscuredBool policy_yn;

		private Global.USER_STATUS status;

		private Global.USER_CLAN_STATUE clan_status;

		private ObscuredDouble clan_re_join_time;

		private ObscuredInt defence_idx = 0;

		private Users_Event users_event;

		/// <summary>
		/// Built once from kSavePrevValue through ListSavePrevValue. ReadResource checks membership
		/// in this list.
		/// </summary>
		private List<Global.EDEF_ITEM_TYPE> m_lstSavePrevValue;

		private Dictionary<Global.EDEF_ITEM_TYPE, int> inventory_pre;

		private Dictionary<Global.EDEF_ITEM_TYPE, int> inventory;

		private Dictionary<Global.EDEF_ITEM_TYPE, int> inventory_max_count;

		private ObscuredDouble wing_create_time;

		private ObscuredInt fp_del_cnt;

		/// <summary>
		/// Item types whose previous count is saved in Inventory_Pre whenever the server sends a
		/// new count, so GetItemPreCount returns the value from before the latest update.
		/// </summary>
		private Global.EDEF_ITEM_TYPE[] kSavePrevValue;

		public Users_Event UsersEvent
		{
			get
			{
				if (users_event == null)
				{
					users_event = new Users_Event();
				}
				return users_event;
			}
		}

		public string User_Name
		{
			get
			{
				return user_name;
			}
		}

		public int User_Token
		{
			get
			{
				return user_token;
			}
		}

		/// <summary>
		/// Reported as 0 while the tutorial is running, whatever token the server sent.
		/// </summary>
		public int Game_Token
		{
			get
			{
				if (GlobalFunction.IsTutorial)
				{
					return 0;
				}
				return game_token;
			}
		}

		public List<ObscuredInt> Collection { get; set; }

		public bool NewCollection { get; set; }

		public void Set_Token(int token)
		{
			game_token = token;
		}

		private List<Global.EDEF_ITEM_TYPE> ListSavePrevValue
		{
			get
			{
				if (m_lstSavePrevValue == null)
				{
					m_lstSavePrevValue = new List<Global.EDEF_ITEM_TYPE>(kSavePrevValue);
				}
				return m_lstSavePrevValue;
			}
		}

		public Dictionary<Global.EDEF_ITEM_TYPE, int> Inventory_Pre
		{
			get
			{
				if (inventory_pre == null)
				{
					inventory_pre = new Dictionary<Global.EDEF_ITEM_TYPE, int>(default(FastEnumIntEqualityComparer<Global.EDEF_ITEM_TYPE>));
				}
				return inventory_pre;
			}
		}

		public Dictionary<Global.EDEF_ITEM_TYPE, int> Inventory
		{
			get
			{
				if (inventory == null)
				{
					inventory = new Dictionary<Global.EDEF_ITEM_TYPE, int>(default(FastEnumIntEqualityComparer<Global.EDEF_ITEM_TYPE>));
				}
				return inventory;
			}
		}

		public Dictionary<Global.EDEF_ITEM_TYPE, int> InventoryMaxCount
		{
			get
			{
				if (inventory_max_count == null)
				{
					inventory_max_count = new Dictionary<Global.EDEF_ITEM_TYPE, int>(default(FastEnumIntEqualityComparer<Global.EDEF_ITEM_TYPE>));
				}
				return inventory_max_count;
			}
		}

		/// <summary>
		/// RUBY_BUY and RUBY_FREE are counted as RUBY. Reading a type that has never been set
		/// inserts a 0 entry, so even this getter can grow Inventory.
		/// </summary>
		public int GetItemCount(Global.EDEF_ITEM_TYPE item_type)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (!Inventory.ContainsKey(item_type))
			{
				Inventory.Add(item_type, 0);
			}
			return Inventory[item_type];
		}

		private void SetItemCount(Global.EDEF_ITEM_TYPE item_type, int value)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (!Inventory.ContainsKey(item_type))
			{
				Inventory.Add(item_type, 0);
			}
			Inventory[item_type] = value;
		}

		/// <summary>
		/// GOLD_OVER and LIME_OVER add to GOLD and LIME without a cap. Otherwise, with checkMax, a
		/// count already at or over its maximum is left unchanged, and below it the sum is clamped.
		/// Example: gold 900 of 1000 plus 200 gives 1000; gold 1100 after an OVER gain plus 50
		/// stays 1100. At or over the maximum, a negative value also leaves the count unchanged.
		/// </summary>
		public void AddItemCount(Global.EDEF_ITEM_TYPE item_type, int value, bool checkMax = true)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			else if (item_type == Global.EDEF_ITEM_TYPE.GOLD_OVER)
			{
				item_type = Global.EDEF_ITEM_TYPE.GOLD;
				checkMax = false;
			}
			else if (item_type == Global.EDEF_ITEM_TYPE.LIME_OVER)
			{
				item_type = Global.EDEF_ITEM_TYPE.LIME;
				checkMax = false;
			}
			if (!Inventory.ContainsKey(item_type))
			{
				Inventory.Add(item_type, 0);
			}
			int value2 = 0;
			if (checkMax)
			{
				if (item_type.ToString().Contains("OVER"))
				{
					value2 = inventory[item_type] + value;
				}
				else if (Inventory[item_type] >= GetItemMaxCount(item_type))
				{
					value2 = inventory[item_type];
				}
				else
				{
					value2 = Mathf.Min(inventory[item_type] + value, GetItemMaxCount(item_type));
				}
			}
			else
			{
				value2 = Inventory[item_type] + value;
			}
			SetItemCount(item_type, value2);
		}

		private void SetItemPreCount(Global.EDEF_ITEM_TYPE item_type, int value)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (!Inventory_Pre.ContainsKey(item_type))
			{
				Inventory_Pre.Add(item_type, 0);
			}
			Inventory_Pre[item_type] = value;
		}

		public int GetItemPreCount(Global.EDEF_ITEM_TYPE item_type)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (Inventory_Pre.ContainsKey(item_type))
			{
				return Inventory_Pre[item_type];
			}
			return 0;
		}

		private void SetItemMaxCount(Global.EDEF_ITEM_TYPE item_type, int value)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (!InventoryMaxCount.ContainsKey(item_type))
			{
				InventoryMaxCount.Add(item_type, 0);
			}
			InventoryMaxCount[item_type] = value;
		}

		/// <summary>
		/// A maximum sent by the server wins. Without one, WING defaults to 20 and every other type
		/// to int.MaxValue.
		/// </summary>
		public int GetItemMaxCount(Global.EDEF_ITEM_TYPE item_type)
		{
			if (item_type == Global.EDEF_ITEM_TYPE.RUBY_BUY || item_type == Global.EDEF_ITEM_TYPE.RUBY_FREE)
			{
				item_type = Global.EDEF_ITEM_TYPE.RUBY;
			}
			if (InventoryMaxCount.ContainsKey(item_type))
			{
				return InventoryMaxCount[item_type];
			}
			if (item_type == Global.EDEF_ITEM_TYPE.WING)
			{
				return 20;
			}
			return int.MaxValue;
		}

		public int Ruby
		{
			get
			{
				return GetItemCount(Global.EDEF_ITEM_TYPE.RUBY);
			}
		}

		public int Gold
		{
			get
			{
				return GetItemCount(Global.EDEF_ITEM_TYPE.GOLD);
			}
		}

		public int Gold_Max
		{
			get
			{
				return GetItemMaxCount(Global.EDEF_ITEM_TYPE.GOLD);
			}
		}

		public int Lime
		{
			get
			{
				return GetItemCount(Global.EDEF_ITEM_TYPE.LIME);
			}
		}

		public int Lime_Max
		{
			get
			{
				return GetItemMaxCount(Global.EDEF_ITEM_TYPE.LIME);
			}
		}

		public int Wing
		{
			get
			{
				return GetItemCount(Global.EDEF_ITEM_TYPE.WING);
			}
		}

		public int Wing_Pre
		{
			get
			{
				return GetItemPreCount(Global.EDEF_ITEM_TYPE.WING);
			}
		}

		public int Wing_Max
		{
			get
			{
				return GetItemMaxCount(Global.EDEF_ITEM_TYPE.WING);
			}
		}

		public double Wing_Create_Time
		{
			get
			{
				return wing_create_time;
			}
		}

		public int FP_Del_Cnt
		{
			get
			{
				return fp_del_cnt;
			}
		}

		public int Town_Map_Level
		{
			get
			{
				return town_map_level;
			}
		}

		public int Tutorial
		{
			get
			{
				return tutorial;
			}
			set
			{
				tutorial = value;
			}
		}

		public int League_idx
		{
			get
			{
				return league_idx;
			}
		}

		public int Stage_IDX
		{
			get
			{
				return stage_idx;
			}
		}

		public int Unit_Recall_CNT
		{
			get
			{
				return unit_recall_cnt;
			}
		}

		public int Unit_Deck_Max_Num
		{
			get
			{
				return unit_deck_max_num;
			}
		}

		public int Unit_Deck_Select_Num
		{
			get
			{
				return unit_deck_select_num;
			}
		}

		public bool Pvp_Yn
		{
			get
			{
				return pvp_yn;
			}
		}

		public bool Push_Yn
		{
			get
			{
				return push_yn;
			}
		}

		public bool Push_Night_Yn
		{
			get
			{
				return push_night_yn;
			}
		}

		public bool IsPolicy
		{
			get
			{
				return policy_yn;
			}
		}

		public double Minion_Free_End_Time
		{
			get
			{
				return minion_free_end_time;
			}
		}

		public double Protect_End_Time
		{
			get
			{
				return protect_end_time;
			}
		}

		/// <summary>
		/// Adds hours of protection. An active protection is extended from its end time; an expired
		/// one restarts from the current UTC time. Example: protection ending in 2 hours plus 3
		/// ends in 5; an expired one ends 3 hours from now.
		/// </summary>
		public int SetProtectEndtime
		{
			set
			{
				if (protect_end_time > GlobalBase<TimeManager>.Instance.ServerTime)
				{
					protect_end_time = GlobalBase<TimeManager>.Instance.GetTimeStamp(GlobalBase<TimeManager>.Instance.GetDateTime(protect_end_time).AddHours(value));
				}
				else
				{
					protect_end_time = GlobalBase<TimeManager>.Instance.GetTimeStamp(GlobalBase<TimeManager>.Instance.UTCDateTime.AddHours(value));
				}
			}
		}

		public Global.USER_STATUS Status
		{
			get
			{
				return status;
			}
		}

		public Global.USER_CLAN_STATUE Clan_Status
		{
			get
			{
				return clan_status;
			}
		}

		public double Clan_Re_Join_Time
		{
			get
			{
				return clan_re_join_time;
			}
		}

		/// <summary>
		/// Clears a DEFENCE_FAIL status back to NORMAL. Any other status is left as it is.
		/// </summary>
		public void ViewEnd()
		{
			if (status == Global.USER_STATUS.DEFENCE_FAIL)
			{
				status = Global.USER_STATUS.NORMAL;
			}
		}

		/// <summary>
		/// The base builders plus one while the extra builder's end time is still in the future.
		/// </summary>
		public int BuilderCount
		{
			get
			{
				if (BuilderEndTime > GlobalBase<TimeManager>.Instance.ServerTime)
				{
					return Builder + 1;
				}
				return Builder;
			}
		}

		public int Builder
		{
			get
			{
				return builder;
			}
			set
			{
				builder = value;
			}
		}

		public double BuilderEndTime
		{
			get
			{
				return builder_end_time;
			}
		}

		public bool TutorialMinionGacha
		{
			get
			{
				return free_10_yn;
			}
		}

		public int DefenceIdx
		{
			get
			{
				return defence_idx;
			}
		}

		/// <summary>
		/// Extends the extra builder's end time by the given hours, with the same rule as
		/// SetProtectEndtime: continue from an active end time, else start from now.
		/// </summary>
		public int SetBuilderEndTime
		{
			set
			{
				if (builder_end_time > GlobalBase<TimeManager>.Instance.ServerTime)
				{
					builder_end_time = GlobalBase<TimeManager>.Instance.GetTimeStamp(GlobalBase<TimeManager>.Instance.GetDateTime(builder_end_time).AddHours(value));
				}
				else
				{
					builder_end_time = GlobalBase<TimeManager>.Instance.GetTimeStamp(GlobalBase<TimeManager>.Instance.UTCDateTime.AddHours(value));
				}
			}
		}

		/// <summary>
		/// Both constructors set up the same prev-value type list. This one leaves every field at
		/// its default until UpdateData runs.
		/// </summary>
		public Users()
		{
			kSavePrevValue = new Global.EDEF_ITEM_TYPE[10]
			{
				Global.EDEF_ITEM_TYPE.RUBY,
				Global.EDEF_ITEM_TYPE.RUBY_BUY,
				Global.EDEF_ITEM_TYPE.RUBY_FREE,
				Global.EDEF_ITEM_TYPE.GOLD,
				Global.EDEF_ITEM_TYPE.LIME,
				Global.EDEF_ITEM_TYPE.WING,
				Global.EDEF_ITEM_TYPE.FRIEND_POINT,
				Global.EDEF_ITEM_TYPE.HONOR_POINT,
				Global.EDEF_ITEM_TYPE.RANK_POINT,
				Global.EDEF_ITEM_TYPE.RAID_POINT
			};
		}

		public Users(JsonData jsonUsers)
		{
			NewCollection = false;
			kSavePrevValue = new Global.EDEF_ITEM_TYPE[10]
			{
				Global.EDEF_ITEM_TYPE.RUBY,
				Global.EDEF_ITEM_TYPE.RUBY_BUY,
				Global.EDEF_ITEM_TYPE.RUBY_FREE,
				Global.EDEF_ITEM_TYPE.GOLD,
				Global.EDEF_ITEM_TYPE.LIME,
				Global.EDEF_ITEM_TYPE.WING,
				Global.EDEF_ITEM_TYPE.FRIEND_POINT,
				Global.EDEF_ITEM_TYPE.HONOR_POINT,
				Global.EDEF_ITEM_TYPE.RANK_POINT,
				Global.EDEF_ITEM_TYPE.RAID_POINT
			};
			UpdateData(jsonUsers);
		}

		/// <summary>
		/// Reads the reply in fixed stages: identity and flags, resources, battle fields, clan
		/// status, then event data. Each stage only applies keys present in the reply.
		/// </summary>
		public void UpdateData(JsonData jsonUsers)
		{
			UpdateData_UserData(jsonUsers);
			UpdateData_Resource(jsonUsers);
			UpdateData_BattleData(jsonUsers);
			UpdateData_Clan(jsonUsers);
			UsersEvent.UpdateData(jsonUsers);
		}

		private void UpdateData_UserData(JsonData jsonUsers)
		{
			// Writing u_idx here updates the manager's stored User_IDX whenever a users section
			// carries it, not only after login.
			if (jsonUsers.Keys.Contains("u_idx"))
			{
				GlobalBase<UserDataManager>.Instance.User_IDX = jsonUsers["u_idx"].ToString();
			}
			ConvertJson.To(jsonUsers, "policy_yn", ref policy_yn);
			ConvertJson.To(jsonUsers, "user_name", ref user_name);
			ConvertJson.To(jsonUsers, "user_token", ref user_token);
			ConvertJson.To(jsonUsers, "push_yn", ref push_yn);
			ConvertJson.To(jsonUsers, "push_night_yn", ref push_night_yn);
			ConvertJson.To(jsonUsers, "builder", ref builder);
			ConvertJson.To(jsonUsers, "builder_end_time", ref builder_end_time);
			ConvertJson.To(jsonUsers, "free_10_yn", ref free_10_yn);
			ConvertJson.To(jsonUsers, "defence_idx", ref defence_idx);
			ConvertJson.To(jsonUsers, "town_map_level", ref town_map_level);
			ConvertJson.To(jsonUsers, "tutorial", ref tutorial);
			ConvertJson.To(jsonUsers, "league_idx", ref league_idx);
			ConvertJson.To(jsonUsers, "minion_free_end_time", ref minion_free_end_time);
			// A free minion end time already in the past is raised to the current server time.
			// That comparison is why TimeManager must be updated before this runs. The free gacha
			// push is rescheduled on every users update.
			if (minion_free_end_time <= GlobalBase<TimeManager>.Instance.ServerTime)
			{
				minion_free_end_time = GlobalBase<TimeManager>.Instance.ServerTime;
			}
			SingletonBase<ThirdPartySDKManager>.Instance.SetLocalPushFreeGacha();
		}

		/// <summary>
		/// Counts change only for keys present in the reply. Maxima for gold, lime and wing are set
		/// only when their "_max" keys come with the data, so earlier maxima are kept otherwise.
		/// </summary>
		private void UpdateData_Resource(JsonData jsonUsers)
		{
			ReadResource(jsonUsers, "ruby", Global.EDEF_ITEM_TYPE.RUBY);
			ReadResource(jsonUsers, "gold", Global.EDEF_ITEM_TYPE.GOLD);
			if (jsonUsers.Keys.Contains("gold_max"))
			{
				SetItemMaxCount(Global.EDEF_ITEM_TYPE.GOLD, ConvertJson.ToInt32(jsonUsers["gold_max"]));
			}
			ReadResource(jsonUsers, "lime", Global.EDEF_ITEM_TYPE.LIME);
			if (jsonUsers.Keys.Contains("lime_max"))
			{
				SetItemMaxCount(Global.EDEF_ITEM_TYPE.LIME, ConvertJson.ToInt32(jsonUsers["lime_max"]));
			}
			ReadResource(jsonUsers, "wing", Global.EDEF_ITEM_TYPE.WING);
			if (jsonUsers.Keys.Contains("wing_max"))
			{
				SetItemMaxCount(Global.EDEF_ITEM_TYPE.WING, ConvertJson.ToInt32(jsonUsers["wing_max"]));
			}
			if (jsonUsers.Keys.Contains("wing_create_time"))
			{
				ConvertJson.To(jsonUsers, "wing_create_time", ref wing_create_time);
				SingletonBase<ThirdPartySDKManager>.Instance.SetLocalPushWing();
			}
			ReadResource(jsonUsers, "fp", Global.EDEF_ITEM_TYPE.FRIEND_POINT);
			ConvertJson.To(jsonUsers, "fp_del_cnt", ref fp_del_cnt);
			ReadResource(jsonUsers, "honor_point", Global.EDEF_ITEM_TYPE.HONOR_POINT);
			ReadResource(jsonUsers, "rank_point", Global.EDEF_ITEM_TYPE.RANK_POINT);
			ReadResource(jsonUsers, "raid_point", Global.EDEF_ITEM_TYPE.RAID_POINT);
			ReadResource(jsonUsers, "enchant_stone_0", Global.EDEF_ITEM_TYPE.ENCHANT_STONE_0);
			ReadResource(jsonUsers, "enchant_stone_1", Global.EDEF_ITEM_TYPE.ENCHANT_STONE_1);
			ReadResource(jsonUsers, "enchant_stone_2", Global.EDEF_ITEM_TYPE.ENCHANT_STONE_2);
			ReadResource(jsonUsers, "enchant_stone_3", Global.EDEF_ITEM_TYPE.ENCHANT_STONE_3);
			ReadResource(jsonUsers, "potion_0", Global.EDEF_ITEM_TYPE.POTION_0);
			ReadResource(jsonUsers, "potion_1", Global.EDEF_ITEM_TYPE.POTION_1);
			ReadResource(jsonUsers, "potion_2", Global.EDEF_ITEM_TYPE.POTION_2);
			ReadResource(jsonUsers, "rc_point", Global.EDEF_ITEM_TYPE.RC_POINT);
			ReadResource(jsonUsers, "att_ticket", Global.EDEF_ITEM_TYPE.ATT_TICKET);
			ReadResource(jsonUsers, "mileage", Global.EDEF_ITEM_TYPE.MILEAGE);
		}

		/// <summary>
		/// For types in the prev-value list, the current count is saved as the previous count
		/// before the server's value replaces it.
		/// </summary>
		private void ReadResource(JsonData jsonUsers, string key, Global.EDEF_ITEM_TYPE item_type)
		{
			if (jsonUsers.Keys.Contains(key))
			{
				if (ListSavePrevValue.Contains(item_type))
				{
					SetItemPreCount(item_type, GetItemCount(item_type));
				}
				SetItemCount(item_type, ConvertJson.ToInt32(jsonUsers[key]));
			}
		}

		private void UpdateData_BattleData(JsonData jsonUsers)
		{
			if (jsonUsers.Keys.Contains("status"))
			{
				status = (Global.USER_STATUS)(int)jsonUsers["status"];
			}
			ConvertJson.To(jsonUsers, "game_token", ref game_token);
			ConvertJson.To(jsonUsers, "stage_idx", ref stage_idx);
			ConvertJson.To(jsonUsers, "unit_recall_cnt", ref unit_recall_cnt);
			ConvertJson.To(jsonUsers, "unit_deck_max_num", ref unit_deck_max_num);
			ConvertJson.To(jsonUsers, "unit_deck_select_num", ref unit_deck_select_num);
			ConvertJson.To(jsonUsers, "protect_end_time", ref protect_end_time);
			ConvertJson.To(jsonUsers, "pvp_yn", ref pvp_yn);
		}

		private void UpdateData_Clan(JsonData jsonUsers)
		{
			if (jsonUsers.Keys.Contains("clan_status"))
			{
				clan_status = (Global.USER_CLAN_STATUE)(int)jsonUsers["clan_status"];
			}
			ConvertJson.To(jsonUsers, "clan_re_join_time", ref clan_re_join_time);
		}

		/// <summary>
		/// When wings are below their maximum, the next creation time is advanced in steps of
		/// WING_CREATE_SEC until it lies after the server time. Example: time 100, server time 250,
		/// step 60 moves it to 160, 220, then 280.
		/// </summary>
		public void UpdateWindCreateTime()
		{
			if (Wing_Max > Wing)
			{
				while (Wing_Create_Time <= GlobalBase<TimeManager>.Instance.ServerTime)
				{
					wing_create_time = (double)wing_create_time + SingletonBase<TableManager>.Instance.Get<TableDefineConst>().GetValue("WING_CREATE_SEC");
				}
			}
		}
	}

	/// <summary>
	/// Per-act progress with four reward-claimed flags, filled through ConvertJson from rows keyed
	/// by act_idx.
	/// </summary>
	public class Users_Act
	{
		private ObscuredInt act_idx;

		private ObscuredBool reward_1_yn;

		private ObscuredBool reward_2_yn;

		private ObscuredBool reward_3_yn;

		private ObscuredBool reward_4_yn;

		public int Act_IDX
		{
			get
			{
				return act_idx;
			}
		}

		public bool IsReward1
		{
			get
			{
				return reward_1_yn;
			}
		}

		public bool IsReward2
		{
			get
			{
				return reward_2_yn;
			}
		}

		public bool IsReward3
		{
			get
			{
				return reward_3_yn;
			}
		}

		public bool IsReward4
		{
			get
			{
				return reward_4_yn;
			}
		}

		public Users_Act(JsonData Users_Act)
		{
			UpdateData(Users_Act);
		}

		public void UpdateData(JsonData Users_Act)
		{
			ConvertJson.To(Users_Act, "act_idx", ref act_idx);
			ConvertJson.To(Users_Act, "reward_1_yn", ref reward_1_yn);
			ConvertJson.To(Users_Act, "reward_2_yn", ref reward_2_yn);
			ConvertJson.To(Users_Act, "reward_3_yn", ref reward_3_yn);
			ConvertJson.To(Users_Act, "reward_4_yn", ref reward_4_yn);
		}
	}

	/// <summary>
	/// One owned avatar with its level, experience, skill points, costume, damage taken and whether
	/// it is the selected one.
	/// </summary>
	public class Users_Avatar
	{
		private ObscuredInt unit_idx;

		private ObscuredInt unit_level;

		private ObscuredInt unit_exp;

		private ObscuredInt skill_point;

		private ObscuredInt skill_point_buy;

		private ObscuredInt costume_idx;

		private ObscuredInt hp_decrease;

		private ObscuredString select_yn;

		private ObscuredInt reg_time;

		private Global.SearchType[] m_searchList;

		public int Unit_IDX
		{
			get
			{
				return unit_idx;
			}
			set
			{
				unit_idx = value;
			}
		}

		public int Unit_Level
		{
			get
			{
				return unit_level;
			}
			set
			{
				unit_level = value;
			}
		}

		public int Unit_EXP
		{
			get
			{
				return unit_exp;
			}
			set
			{
				unit_exp = value;
			}
		}

		public int Skill_Point
		{
			get
			{
				return skill_point;
			}
			set
			{
				skill_point = value;
			}
		}

		public int Skill_Point_Buy
		{
			get
			{
				return skill_point_buy;
			}
			set
			{
				skill_point_buy = value;
			}
		}

		public int Costume_Idx
		{
			get
			{
				return costume_idx;
			}
			set
			{
				costume_idx = value;
			}
		}

		public int HP_Decrease
		{
			get
			{
				return hp_decrease;
			}
			set
			{
				hp_decrease = value;
			}
		}

		public string Select_YN
		{
			get
			{
				return select_yn;
			}
			set
			{
				select_yn = value;
			}
		}

		/// <summary>
		/// True only for select_yn exactly "Y".
		/// </summary>
		public bool Select
		{
			get
			{
				return string.Compare(select_yn, "Y") == 0;
			}
		}

		public int REG_Time
		{
			get
			{
				return reg_time;
			}
			set
			{
				reg_time = value;
			}
		}

		/// <summary>
		/// Built once with four entries: the first three search types from the unit's AI row and
		/// the AI row's last one. For example, AI search types [a,b,c,d,e] give [a,b,c,e]. Entries
		/// stay at the default value when the unit has no table row.
		/// </summary>
		public Global.SearchType[] SearchList
		{
			get
			{
				if (m_searchList == null)
				{
					m_searchList = new Global.SearchType[4];
					TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(Unit_IDX);
					if (data != null)
					{
						TableAI.Data data2 = SingletonBase<TableManager>.Instance.Get<TableAI>().GetData(data.ai_idx);
						for (byte b = 0; b < 3; b++)
						{
							m_searchList[b] = data2.search_1[b];
						}
						m_searchList[3] = data2.search_1[data2.search_1.Length - 1];
					}
				}
				return m_searchList;
			}
		}

		public Users_Avatar()
		{
		}

		public Users_Avatar(JsonData jsonUsersAvatar)
		{
			UpdateData(jsonUsersAvatar);
		}

		/// <summary>
		/// Only keys present are applied. An "s_1" array then overwrites SearchList element by
		/// element, starting from index 0.
		/// </summary>
		public void UpdateData(JsonData jsonUsersAvatar)
		{
			ConvertJson.To(jsonUsersAvatar, "unit_idx", ref unit_idx);
			ConvertJson.To(jsonUsersAvatar, "unit_level", ref unit_level);
			ConvertJson.To(jsonUsersAvatar, "unit_exp", ref unit_exp);
			ConvertJson.To(jsonUsersAvatar, "skill_point", ref skill_point);
			ConvertJson.To(jsonUsersAvatar, "skill_point_buy", ref skill_point_buy);
			ConvertJson.To(jsonUsersAvatar, "costume_idx", ref costume_idx);
			ConvertJson.To(jsonUsersAvatar, "hp_decrease", ref hp_decrease);
			ConvertJson.To(jsonUsersAvatar, "select_yn", ref select_yn);
			ConvertJson.To(jsonUsersAvatar, "reg_time", ref reg_time);
			if (jsonUsersAvatar.Keys.Contains("s_1"))
			{
				int[] value = null;
				ConvertJson.To(jsonUsersAvatar, "s_1", ref value);
				for (int i = 0; i < value.Length; i++)
				{
					SearchList[i] = (Global.SearchType)value[i];
				}
			}
		}

		/// <summary>
		/// Looked up from the unit table for the current level on every read. NowHP below subtracts
		/// HP_Decrease from it.
		/// </summary>
		public int MaxHP
		{
			get
			{
				TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();
				return tableUnit.GetMaxHP(Unit_IDX, Unit_Level);
			}
		}

		public int NowHP
		{
			get
			{
				return MaxHP - HP_Decrease;
			}
		}
	}

	/// <summary>
	/// One costume owned by an avatar, keyed by unit_idx and costume_idx in users_avatar_costumes.
	/// </summary>
	public class Users_Avatar_Costume
	{
		private ObscuredInt unit_idx;

		private ObscuredInt costume_idx;

		public int Unit_IDX
		{
			get
			{
				return unit_idx;
			}
			set
			{
				unit_idx = value;
			}
		}

		public int Costume_IDX
		{
			get
			{
				return costume_idx;
			}
			set
			{
				costume_idx = value;
			}
		}

		public Users_Avatar_Costume()
		{
		}

		public Users_Avatar_Costume(JsonData jsonUsersAvatarSkill)
		{
			UpdateData(jsonUsersAvatarSkill);
		}

		/// <summary>
		/// Only keys present are applied, each read by direct int cast.
		/// </summary>
		public void UpdateData(JsonData jsonUsersAvatarSkill)
		{
			global::System.Collections.IDictionary dictionary = jsonUsersAvatarSkill;
			if (dictionary.Contains("unit_idx"))
			{
				unit_idx = (int)jsonUsersAvatarSkill["unit_idx"];
			}
			if (dictionary.Contains("costume_idx"))
			{
				costume_idx = (int)jsonUsersAvatarSkill["costume_idx"];
			}
		}
	}

	/// <summary>
	/// One learned avatar skill and its level. Get_Avatarskill_Idx and Get_Avatarskill_Level read
	/// these.
	/// </summary>
	public class Users_Avatar_Skill
	{
		private ObscuredInt unit_idx;

		private ObscuredInt skill_idx;

		private ObscuredInt skill_level;

		public int Unit_IDX
		{
			get
			{
				return unit_idx;
			}
			set
			{
				unit_idx = value;
			}
		}

		public int Skill_IDX
		{
			get
			{
				return skill_idx;
			}
			set
			{
				skill_idx = value;
			}
		}

		public int Skill_Level
		{
			get
			{
				return skill_level;
			}
			set
			{
				skill_level = value;
			}
		}

		public Users_Avatar_Skill()
		{
		}

		public Users_Avatar_Skill(JsonData jsonUsersAvatarSkill)
		{
			UpdateData(jsonUsersAvatarSkill);
		}

		/// <summary>
		/// Only keys present are applied. Existing instances are updated in place by
		/// UpdateUsersAvatarSkill.
		/// </summary>
		public void UpdateData(JsonData jsonUsersAvatarSkill)
		{
			global::System.Collections.IDictionary dictionary = jsonUsersAvatarSkill;
			if (dictionary.Contains("unit_idx"))
			{
				unit_idx = (int)jsonUsersAvatarSkill["unit_idx"];
			}
			if (dictionary.Contains("skill_idx"))
			{
				skill_idx = (int)jsonUsersAvatarSkill["skill_idx"];
			}
			if (dictionary.Contains("skill_level"))
			{
				skill_level = (int)jsonUsersAvatarSkill["skill_level"];
			}
		}
	}

	/// <summary>
	/// A building the player owns. It adds its per-instance index, stored resource value, gather
	/// time, status timer, speed-up count and previous status to the base fields.
	/// </summary>
	public class Users_Bldg : Target_Bldg
	{
		private ObscuredInt users_bldg_idx;

		private ObscuredInt save_data;

		private ObscuredDouble get_time;

		private ObscuredDouble status_end_time;

		private ObscuredInt speed_up_cnt;

		private ObscuredByte pre_status;

		public int Users_Bldg_IDX
		{
			get
			{
				return users_bldg_idx;
			}
		}

		public int Save_Data
		{
			get
			{
				return save_data;
			}
			set
			{
				save_data = value;
			}
		}

		public double Get_Time
		{
			get
			{
				return get_time;
			}
		}

		public double Status_End_Time
		{
			get
			{
				return status_end_time;
			}
		}

		public int Speed_Up_Cnt
		{
			get
			{
				return speed_up_cnt;
			}
		}

		public byte PRE_Status
		{
			get
			{
				return pre_status;
			}
		}

		public Users_Bldg()
		{
		}

		public Users_Bldg(JsonData jsonUsersBldg)
		{
			UpdateData(jsonUsersBldg);
		}

		/// <summary>
		/// Base fields are applied first. updateGetTime and updateEndTime record which timers the
		/// reply touched, and ObjectManager refreshes only those timers for this building. The
		/// refresh runs on every update, including the first fill of a new building.
		/// </summary>
		public override void UpdateData(JsonData jsonUsersBldg)
		{
			base.UpdateData(jsonUsersBldg);
			bool updateGetTime = false;
			bool updateEndTime = false;
			if (jsonUsersBldg.Keys.Contains("users_bldg_idx"))
			{
				users_bldg_idx = (int)jsonUsersBldg["users_bldg_idx"];
			}
			if (jsonUsersBldg.Keys.Contains("save_data"))
			{
				save_data = ConvertJson.ToInt32(jsonUsersBldg["save_data"]);
			}
			if (jsonUsersBldg.Keys.Contains("get_time"))
			{
				get_time = (double)(int)jsonUsersBldg["get_time"];
				updateGetTime = true;
			}
			if (jsonUsersBldg.Keys.Contains("status_end_time"))
			{
				status_end_time = (double)(int)jsonUsersBldg["status_end_time"];
				updateEndTime = true;
			}
			if (jsonUsersBldg.Keys.Contains("speed_up_cnt"))
			{
				speed_up_cnt = (int)jsonUsersBldg["speed_up_cnt"];
			}
			if (jsonUsersBldg.Keys.Contains("pre_status"))
			{
				pre_status = (byte)(int)jsonUsersBldg["pre_status"];
			}
			SingletonBase<ObjectManager>.Instance.UpdateBuildingTimer((int)users_bldg_idx, updateGetTime, updateEndTime);
		}

		/// <summary>
		/// Resets the gather timer and the stored amount, leaving the building's other fields as
		/// they are.
		/// </summary>
		public void ClearAboutGather()
		{
			get_time = 0.0;
			save_data = 0;
		}
	}

	/// <summary>
	/// The player's clan state: membership data while in a clan, or a pending join request
	/// otherwise, plus the clan war reward.
	/// </summary>
	public class Users_Clan
	{
		private UsersClanData.ClanData m_clanData;

		private UsersClanData.ClanJoin m_clanJoin;

		private UsersClanData.ClanWarReward m_clanWarReward;

		public bool IsOpenClan
		{
			get
			{
				// Clans unlock once the account's Stage_IDX is above 8.
				return GlobalBase<UserDataManager>.Instance.users != null && GlobalBase<UserDataManager>.Instance.users.Stage_IDX > 8;
			}
		}

		public bool IsGetClan
		{
			get
			{
				if (m_clanData != null && m_clanData.m_clanInfo != null)
				{
					return m_clanData.m_clanInfo.ClanIdx != 0;
				}
				return false;
			}
		}

		/// <summary>
		/// A pending request needs clans unlocked, no current clan, join status 0 and a non-zero
		/// clan index.
		/// </summary>
		public bool IsHaveRequestJoin
		{
			get
			{
				if (IsOpenClan && !IsGetClan && m_clanJoin != null)
				{
					return (int)m_clanJoin.Status == 0 && m_clanJoin.ClanIdx != 0;
				}
				return false;
			}
		}

		public UsersClanData.ClanJoin JoinData
		{
			get
			{
				return m_clanJoin;
			}
		}

		public string ClanJoinName
		{
			get
			{
				if (m_clanJoin != null)
				{
					return m_clanJoin.ClanName;
				}
				return string.Empty;
			}
		}

		public UsersClanData.ClanData ClanData
		{
			get
			{
				return m_clanData;
			}
		}

		public int ClanIdx
		{
			get
			{
				if (IsGetClan)
				{
					return ClanData.m_clanInfo.ClanIdx;
				}
				return 0;
			}
		}

		public string ClanName
		{
			get
			{
				if (IsGetClan)
				{
					return ClanData.m_clanInfo.ClanName;
				}
				return string.Empty;
			}
		}

		public int ClanLevel
		{
			get
			{
				if (IsGetClan)
				{
					return ClanData.m_clanInfo.ClanLevel;
				}
				return 0;
			}
		}

		public int CCP
		{
			get
			{
				if (IsGetClan && ClanData.m_clanUsers != null)
				{
					return ClanData.m_clanUsers.ClanContributePoint;
				}
				return 0;
			}
		}

		/// <summary>
		/// Unlike the other clan getters, CAP only needs clan info to be present, not a non-zero
		/// clan index.
		/// </summary>
		public int CAP
		{
			get
			{
				if (ClanData != null && ClanData.m_clanInfo != null)
				{
					return ClanData.m_clanInfo.ClanActionPoint;
				}
				return 0;
			}
		}

		public UsersClanData.ClanBuff GetClanBuffData(Global.ECLAN_BUFF_TYPE buff_type)
		{
			if (IsGetClan && ClanData.m_clanBuff != null && ClanData.m_clanBuff.ContainsKey(buff_type))
			{
				return ClanData.m_clanBuff[buff_type];
			}
			return null;
		}

		/// <summary>
		/// Indices of clan buffs whose end time has not passed yet. The list is empty without a
		/// clan.
		/// </summary>
		public List<int> GetClanBuffList()
		{
			List<int> list = new List<int>();
			if (IsGetClan && ClanData.m_clanBuff != null)
			{
				foreach (KeyValuePair<Global.ECLAN_BUFF_TYPE, UsersClanData.ClanBuff> item in ClanData.m_clanBuff)
				{
					if (JalroRio.GlobalBase<TimeManager>.Instance.ServerTime <= item.Value.EndTime)
					{
						list.Add(item.Value.Idx);
					}
				}
			}
			return list;
		}

		public int ClanMark
		{
			get
			{
				if (IsGetClan)
				{
					return ClanData.m_clanInfo.ClanMark;
				}
				return 0;
			}
		}

		public Global.USER_CLAN_GRADE ClanGrade
		{
			get
			{
				if (IsGetClan)
				{
					return ClanData.m_clanUsers.Grade;
				}
				return Global.USER_CLAN_GRADE.NONE;
			}
		}

		public UsersClanData.ClanWarReward ClanWarReward
		{
			get
			{
				if (m_clanWarReward == null)
				{
					m_clanWarReward = new UsersClanData.ClanWarReward();
				}
				return m_clanWarReward;
			}
		}

		/// <summary>
		/// Keeps at most one of the two states: "clan" fills the membership data and drops any join
		/// request, while "clan_join" does the reverse. "clan" wins when both keys are present. The
		/// lobby's clan mark is refreshed whenever the lobby is active.
		/// </summary>
		public void UpdateData(JsonData jsonClan)
		{
			global::System.Collections.IDictionary dictionary = jsonClan;
			if (dictionary.Contains("clan"))
			{
				if (m_clanData == null)
				{
					m_clanData = new UsersClanData.ClanData();
				}
				m_clanData.UpdateData(jsonClan["clan"]);
				if (m_clanJoin != null)
				{
					m_clanJoin = null;
				}
			}
			else if (dictionary.Contains("clan_join"))
			{
				if (m_clanJoin == null)
				{
					m_clanJoin = new UsersClanData.ClanJoin();
				}
				m_clanJoin.UpdateData(jsonClan["clan_join"]);
				if (m_clanData != null)
				{
					m_clanData = null;
				}
			}
			if (SingletonBase<UIManager>.Instance.Get<UILobby>().IsActivate)
			{
				SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateClanMark();
			}
		}

		/// <summary>
		/// Drops all clan state. Membership data gets its own Release call first.
		/// </summary>
		public void Release()
		{
			if (m_clanData != null)
			{
				m_clanData.Release();
				m_clanData = null;
			}
			if (m_clanJoin != null)
			{
				m_clanJoin = null;
			}
			if (m_clanWarReward != null)
			{
				m_clanWarReward = null;
			}
		}
	}

	/// <summary>
	/// Event data carried inside the users object: packages, several attendance counters and active
	/// global buffs.
	/// </summary>
	public class Users_Event
	{
		private ObscuredBool pkg_ruby_yn;

		private ObscuredInt pkg_level_up = -1;

		private ObscuredInt attendance_cnt;

		private ObscuredBool attendance_yn;

		private ObscuredBool attendance_3_yn;

		private ObscuredInt attendance_3_cnt;

		private ObscuredInt attendance_3_cnt_con;

		private ObscuredBool attendance_7_yn;

		private ObscuredInt attendance_7_cnt;

		private ObscuredDouble attendance_new_last_time;

		private ObscuredBool attendance_new_yn;

		private ObscuredInt attendance_new_cnt;

		private Dictionary<HotTimeEvent.EHotTimeEventType, HotTimeEvent.HotTimeEventData> dicHotTimeEvent;

		public bool PkgRuby_Yn
		{
			get
			{
				return pkg_ruby_yn;
			}
		}

		public int PkgLevelUp
		{
			get
			{
				return pkg_level_up;
			}
		}

		public int AttendanceCount
		{
			get
			{
				return attendance_cnt;
			}
		}

		public bool AttendanceYN
		{
			get
			{
				return attendance_yn;
			}
		}

		public bool Attendance3YN
		{
			get
			{
				return attendance_3_yn;
			}
		}

		public int Attendance3Count
		{
			get
			{
				return attendance_3_cnt;
			}
		}

		public int Attendance3CountConst
		{
			get
			{
				return attendance_3_cnt_con;
			}
		}

		public bool Attendance7YN
		{
			get
			{
				return attendance_7_yn;
			}
		}

		public int Attendance7Count
		{
			get
			{
				return attendance_7_cnt;
			}
		}

		public double AttendanceNewLastTime
		{
			get
			{
				return attendance_new_last_time;
			}
		}

		public bool AttendanceNewYN
		{
			get
			{
				return attendance_new_yn;
			}
		}

		public int AttendanceNewCount
		{
			get
			{
				return attendance_new_cnt;
			}
		}

		public Dictionary<HotTimeEvent.EHotTimeEventType, HotTimeEvent.HotTimeEventData> HotTimeEvent
		{
			get
			{
				if (dicHotTimeEvent == null)
				{
					dicHotTimeEvent = new Dictionary<HotTimeEvent.EHotTimeEventType, HotTimeEvent.HotTimeEventData>(default(FastEnumIntEqualityComparer<HotTimeEvent.EHotTimeEventType>));
				}
				return dicHotTimeEvent;
			}
		}

		public void UpdateData(JsonData jsonUsers)
		{
			ConvertJson.To(jsonUsers, "pkg_ruby_yn", ref pkg_ruby_yn);
			ConvertJson.To(jsonUsers, "pkg_level_up", ref pkg_level_up);
			ConvertJson.To(jsonUsers, "attendance_cnt", ref attendance_cnt);
			ConvertJson.To(jsonUsers, "attendance_yn", ref attendance_yn);
			ConvertJson.To(jsonUsers, "attendance_3_yn", ref attendance_3_yn);
			ConvertJson.To(jsonUsers, "attendance_3_cnt", ref attendance_3_cnt);
			ConvertJson.To(jsonUsers, "attendance_3_cnt_con", ref attendance_3_cnt_con);
			ConvertJson.To(jsonUsers, "attendance_7_yn", ref attendance_7_yn);
			ConvertJson.To(jsonUsers, "attendance_7_cnt", ref attendance_7_cnt);
			ConvertJson.To(jsonUsers, "attendance_new_last_time", ref attendance_new_last_time);
			// When the server sends the last attendance time, it is shifted forward by 86400
			// seconds, one day, so the stored value is the next time attendance opens.
			if (jsonUsers.Keys.Contains("attendance_new_last_time"))
			{
				attendance_new_last_time = (double)attendance_new_last_time + 86400.0;
			}
			ConvertJson.To(jsonUsers, "attendance_new_yn", ref attendance_new_yn);
			ConvertJson.To(jsonUsers, "attendance_new_cnt", ref attendance_new_cnt);
			// Without "gb_buff" the existing buffs are kept. With it, the buff dictionary is
			// replaced by the entries sent, whether as an array or a single object.
			if (!jsonUsers.Keys.Contains("gb_buff"))
			{
				return;
			}
			HotTimeEvent.Clear();
			if (jsonUsers["gb_buff"].IsArray)
			{
				for (int i = 0; i < jsonUsers["gb_buff"].Count; i++)
				{
					HotTimeEvent.HotTimeEventData addData = new HotTimeEvent.HotTimeEventData(jsonUsers["gb_buff"][i]);
					AddGlobalData(addData);
				}
			}
			else
			{
				HotTimeEvent.HotTimeEventData addData2 = new HotTimeEvent.HotTimeEventData(jsonUsers["gb_buff"]);
				AddGlobalData(addData2);
			}
		}

		/// <summary>
		/// Entries whose BuffType is 0 are ignored. A repeated type replaces the earlier entry, so
		/// the last one in the reply wins.
		/// </summary>
		private void AddGlobalData(HotTimeEvent.HotTimeEventData addData)
		{
			if (addData.BuffType != 0)
			{
				if (HotTimeEvent.ContainsKey(addData.BuffType))
				{
					HotTimeEvent.Remove(addData.BuffType);
				}
				HotTimeEvent.Add(addData.BuffType, addData);
			}
		}
	}

	/// <summary>
	/// League standing and season data for the player.
	/// </summary>
	public class Users_League
	{
		private ObscuredInt win_cnt;

		private ObscuredInt lose_cnt;

		private ObscuredInt best_rank_point;

		private ObscuredInt daily_plunder_cnt;

		private ObscuredInt daily_plunder_cnt_max;

		private ObscuredString daily_plunder_reward_yn;

		private ObscuredInt league_idx;

		private ObscuredInt rank_point_min;

		private ObscuredInt rank_point_max;

		private ObscuredInt search_gold;

		private ObscuredInt ranking;

		private ObscuredDouble season_end_time;

		public int Win_Cnt
		{
			get
			{
				return win_cnt;
			}
		}

		public int Lose_Cnt
		{
			get
			{
				return lose_cnt;
			}
		}

		public int Best_Rank_Point
		{
			get
			{
				return best_rank_point;
			}
		}

		public int Daily_Plunder_Cnt
		{
			get
			{
				return daily_plunder_cnt;
			}
		}

		public int Daily_Plunder_Cnt_Max
		{
			get
			{
				return daily_plunder_cnt_max;
			}
		}

		public string Daily_Plunder_Reward_YN
		{
			get
			{
				return daily_plunder_reward_yn;
			}
			set
			{
				daily_plunder_reward_yn = value;
			}
		}

		public bool Daily_Plunder_Reward
		{
			get
			{
				return string.Compare(daily_plunder_reward_yn, "Y") == 0;
			}
		}

		public int League_IDX
		{
			get
			{
				return league_idx;
			}
		}

		public int Rank_Point_Min
		{
			get
			{
				return rank_point_min;
			}
		}

		public int Rank_Point_Max
		{
			get
			{
				return rank_point_max;
			}
		}

		public int Search_Gold
		{
			get
			{
				return search_gold;
			}
		}

		public int Ranking
		{
			get
			{
				return ranking;
			}
		}

		public double SeasonEndTime
		{
			get
			{
				return season_end_time;
			}
		}

		public Users_League(JsonData jsonUsersLeague)
		{
			UpdateData(jsonUsersLeague);
		}

		/// <summary>
		/// Only keys present are applied. ranking and season_end_time may arrive as JSON null,
		/// which is stored as 0.
		/// </summary>
		public void UpdateData(JsonData jsonUsersLeague)
		{
			global::System.Collections.IDictionary dictionary = jsonUsersLeague;
			if (dictionary.Contains("win_cnt"))
			{
				win_cnt = (int)jsonUsersLeague["win_cnt"];
			}
			if (dictionary.Contains("lose_cnt"))
			{
				lose_cnt = (int)jsonUsersLeague["lose_cnt"];
			}
			if (dictionary.Contains("best_rank_point"))
			{
				best_rank_point = (int)jsonUsersLeague["best_rank_point"];
			}
			if (dictionary.Contains("daily_plunder_cnt"))
			{
				daily_plunder_cnt = (int)jsonUsersLeague["daily_plunder_cnt"];
			}
			if (dictionary.Contains("daily_plunder_cnt_max"))
			{
				daily_plunder_cnt_max = (int)jsonUsersLeague["daily_plunder_cnt_max"];
			}
			if (dictionary.Contains("daily_plunder_reward_yn"))
			{
				daily_plunder_reward_yn = jsonUsersLeague["daily_plunder_reward_yn"].ToString();
			}
			if (dictionary.Contains("league_idx"))
			{
				league_idx = (int)jsonUsersLeague["league_idx"];
			}
			if (dictionary.Contains("rank_point_min"))
			{
				rank_point_min = (int)jsonUsersLeague["rank_point_min"];
			}
			if (dictionary.Contains("rank_point_max"))
			{
				rank_point_max = (int)jsonUsersLeague["rank_point_max"];
			}
			if (dictionary.Contains("search_gold"))
			{
				search_gold = (int)jsonUsersLeague["search_gold"];
			}
			if (dictionary.Contains("ranking"))
			{
				ranking = ((jsonUsersLeague["ranking"] != null) ? ((int)jsonUsersLeague["ranking"]) : 0);
			}
			if (dictionary.Contains("season_end_time"))
			{
				int num = ((jsonUsersLeague["season_end_time"] != null) ? ((int)jsonUsersLeague["season_end_time"]) : 0);
				season_end_time = (double)num;
			}
		}
	}

	/// <summary>
	/// One owned minion with its level, experience, new flag, stamina use, expert values, lab
	/// attributes and AI search list.
	/// </summary>
	public class Users_Minion
	{
		/// <summary>
		/// One lab attribute row of an index and two values. newAttr holds a proposed replacement
		/// that has not been applied yet.
		/// </summary>
		public class LabAttribute
		{
			private ObscuredInt m_idx;

			private ObscuredInt m_value1;

			private ObscuredInt m_value2;

			private LabAttribute newAttr;

			public int Idx
			{
				get
				{
					return m_idx;
				}
			}

			public int Value1
			{
				get
				{
					return m_value1;
				}
			}

			public int Value2
			{
				get
				{
					return m_value2;
				}
			}

			public LabAttribute NewAttr
			{
				get
				{
					return newAttr;
				}
			}

			/// <summary>
			/// Resets every value and any pending replacement first, then copies up to three
			/// leading values. A null array leaves everything reset; a shorter array leaves the
			/// remaining values at 0.
			/// </summary>
			public void SetData(int[] value)
			{
				Release();
				if (value == null)
				{
					return;
				}
				if (value.Length > 0)
				{
					m_idx = value[0];
				}
				if (value.Length > 1)
				{
					m_value1 = value[1];
				}
				if (value.Length > 2)
				{
					m_value2 = value[2];
				}
			}

			/// <summary>
			/// Null clears the pending replacement. Otherwise it is created if needed and filled
			/// through SetData.
			/// </summary>
			public void SetNewData(int[] value)
			{
				if (value == null)
				{
					newAttr = null;
					return;
				}
				if (newAttr == null)
				{
					newAttr = new LabAttribute();
				}
				newAttr.SetData(value);
			}

			public void Release()
			{
				m_idx = 0;
				m_value1 = 0;
				m_value2 = 0;
				newAttr = null;
			}
		}

		private ObscuredInt unit_idx;

		private ObscuredInt unit_level = 1;

		private ObscuredInt unit_exp;

		private ObscuredBool new_yn;

		private ObscuredInt reg_time;

		private ObscuredInt st_use;

		private ObscuredDouble st_end_time;

		private ObscuredInt expertIdx;

		private ObscuredFloat expertValue_1;

		private ObscuredFloat expertValue_2;

		private List<LabAttribute> m_lstLabAttribute;

		private Global.SearchType[] m_searchList;

		public int Unit_IDX
		{
			get
			{
				return unit_idx;
			}
			set
			{
				unit_idx = value;
			}
		}

		public int Unit_Level
		{
			get
			{
				return unit_level;
			}
			set
			{
				unit_level = value;
			}
		}

		public int Unit_EXP
		{
			get
			{
				return unit_exp;
			}
			set
			{
				unit_exp = value;
			}
		}

		public bool New_Yn
		{
			get
			{
				return new_yn;
			}
			set
			{
				new_yn = value;
			}
		}

		public int REG_Time
		{
			get
			{
				return reg_time;
			}
			set
			{
				reg_time = value;
			}
		}

		/// <summary>
		/// Refills before reading, so an expired stamina timer reports 0 uses.
		/// </summary>
		public int Stemina_Use_Count
		{
			get
			{
				CheckSteminaRefill();
				return st_use;
			}
		}

		/// <summary>
		/// Table stamina minus current uses. Example: stamina 5 with 3 uses gives 2, or 5 once the
		/// refill time has passed. It is 0 when the unit has no table row.
		/// </summary>
		public int Stemina_Current_Count
		{
			get
			{
				int result = 0;
				TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(Unit_IDX);
				if (data != null)
				{
					result = data.stemina - Stemina_Use_Count;
				}
				return result;
			}
		}

		public double Stemina_End_Time
		{
			get
			{
				CheckSteminaRefill();
				return st_end_time;
			}
		}

		public bool IsStemina_Refill
		{
			get
			{
				CheckSteminaRefill();
				return Stemina_End_Time > GlobalBase<TimeManager>.Instance.ServerTime;
			}
		}

		public List<LabAttribute> LstLabAttribute
		{
			get
			{
				return m_lstLabAttribute;
			}
		}

		public Global.SearchType[] SearchList
		{
			get
			{
				if (m_searchList == null)
				{
					m_searchList = new Global.SearchType[4];
					TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(Unit_IDX);
					if (data != null)
					{
						TableAI.Data data2 = SingletonBase<TableManager>.Instance.Get<TableAI>().GetData(data.ai_idx);
						for (byte b = 0; b < 3; b++)
						{
							m_searchList[b] = data2.search_1[b];
						}
						m_searchList[3] = data2.search_1[data2.search_1.Length - 1];
					}
				}
				return m_searchList;
			}
		}

		public Users_Minion()
		{
		}

		public Users_Minion(JsonData jsonUsersMinion)
		{
			UpdateData(jsonUsersMinion);
		}

		/// <summary>
		/// An end time of 0 means no refill is pending. Once a non-zero end time passes, uses and
		/// end time are both reset.
		/// </summary>
		public void CheckSteminaRefill()
		{
			if (st_end_time != 0.0 && st_end_time <= GlobalBase<TimeManager>.Instance.ServerTime)
			{
				st_use = 0;
				st_end_time = 0.0;
			}
		}

		/// <summary>
		/// Scalar fields are applied through ConvertJson. "attr_1" creates the first lab attribute
		/// slot if needed and fills it. Once that slot exists, a reply without "attr_1_n" clears
		/// its pending new attribute, so every update must resend a pending one to keep it. "s_1"
		/// overwrites the search list from index 0.
		/// </summary>
		public void UpdateData(JsonData jsonUsersMinion)
		{
			ConvertJson.To(jsonUsersMinion, "unit_idx", ref unit_idx);
			ConvertJson.To(jsonUsersMinion, "unit_level", ref unit_level);
			ConvertJson.To(jsonUsersMinion, "unit_exp", ref unit_exp);
			ConvertJson.To(jsonUsersMinion, "new_yn", ref new_yn);
			ConvertJson.To(jsonUsersMinion, "reg_time", ref reg_time);
			ConvertJson.To(jsonUsersMinion, "st_use", ref st_use);
			ConvertJson.To(jsonUsersMinion, "st_end_time", ref st_end_time);
			ConvertJson.To(jsonUsersMinion, "expertidx", ref expertIdx);
			ConvertJson.To(jsonUsersMinion, "expertvalue1", ref expertValue_1);
			ConvertJson.To(jsonUsersMinion, "expertvalue2", ref expertValue_2);
			if (m_lstLabAttribute == null)
			{
				m_lstLabAttribute = new List<LabAttribute>();
			}
			if (jsonUsersMinion.Keys.Contains("attr_1"))
			{
				if (m_lstLabAttribute.Count < 1)
				{
					m_lstLabAttribute.Add(new LabAttribute());
				}
				int[] value = null;
				ConvertJson.To(jsonUsersMinion, "attr_1", ref value);
				m_lstLabAttribute[0].SetData(value);
			}
			if (m_lstLabAttribute.Count >= 1)
			{
				if (jsonUsersMinion.Keys.Contains("attr_1_n"))
				{
					int[] value2 = null;
					ConvertJson.To(jsonUsersMinion, "attr_1_n", ref value2);
					m_lstLabAttribute[0].SetNewData(value2);
				}
				else
				{
					m_lstLabAttribute[0].SetNewData(null);
				}
			}
			if (jsonUsersMinion.Keys.Contains("s_1"))
			{
				int[] value3 = null;
				ConvertJson.To(jsonUsersMinion, "s_1", ref value3);
				if (value3 != null)
				{
					for (int i = 0; i < value3.Length; i++)
					{
						SearchList[i] = (Global.SearchType)value3[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// One deck slot: the deck number, the slot number and the unit placed in it.
	/// </summary>
	public class Users_Minion_Deck
	{
		private ObscuredInt deck_num;

		private ObscuredInt unit_idx;

		private ObscuredInt slot_num;

		public int Deck_NUM
		{
			get
			{
				return deck_num;
			}
		}

		public int Unit_IDX
		{
			get
			{
				return unit_idx;
			}
		}

		public int Slot_NUM
		{
			get
			{
				return slot_num;
			}
		}

		public Users_Minion_Deck(JsonData jsonUsersMinionDeck)
		{
			UpdateData(jsonUsersMinionDeck);
		}

		/// <summary>
		/// Only keys present are applied. A slot emptied on the server is removed by the deck merge
		/// methods, not here.
		/// </summary>
		public void UpdateData(JsonData jsonUsersMinionDeck)
		{
			global::System.Collections.IDictionary dictionary = jsonUsersMinionDeck;
			if (dictionary.Contains("deck_num"))
			{
				deck_num = (int)jsonUsersMinionDeck["deck_num"];
			}
			if (dictionary.Contains("unit_idx"))
			{
				unit_idx = (int)jsonUsersMinionDeck["unit_idx"];
			}
			if (dictionary.Contains("slot_num"))
			{
				slot_num = (int)jsonUsersMinionDeck["slot_num"];
			}
		}
	}

	/// <summary>
	/// Result for one cleared stage: its index and star count.
	/// </summary>
	public class Users_Stage
	{
		private ObscuredInt stage_idx;

		private ObscuredInt star;

		public int Stage_Idx
		{
			get
			{
				return stage_idx;
			}
			set
			{
				stage_idx = value;
			}
		}

		public int Star
		{
			get
			{
				return star;
			}
			set
			{
				star = value;
			}
		}

		public Users_Stage()
		{
		}

		public Users_Stage(JsonData Users_Stage)
		{
			UpdateData(Users_Stage);
		}

		/// <summary>
		/// Only keys present are applied, each read by direct int cast.
		/// </summary>
		public void UpdateData(JsonData Users_Stage)
		{
			global::System.Collections.IDictionary dictionary = Users_Stage;
			if (dictionary.Contains("stage_idx"))
			{
				stage_idx = (int)Users_Stage["stage_idx"];
			}
			if (dictionary.Contains("star"))
			{
				star = (int)Users_Stage["star"];
			}
		}
	}
}
