using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;
using JalroRio;

/// <summary>
/// 게임 전체에서 쓰는 도우미 함수.
/// 문자열/상수 테이블, 서버 응답 확인, 자원 확인, 아이템 글자/그림, 보상 반영, 오브젝트 계층 도우미.
/// </summary>
public static class GlobalFunction
{
	/// <summary>코드에서 이름으로 부르는 문자열 번호 (번호는 코드에 없다)</summary>
	public enum ENSTRING_KEY : int
	{
		ENSTRING_KEY_PVP_LOBBY_RECOMMEND_COLLECTION_TITLE = 0,
	}

	/// <summary>
	/// 건물 종류. NORMAL 은 마을회관 : 다음 레벨에 열리는 건물 목록(UILobbyDetail_OpenList)은 마을회관 레벨로 센다.
	/// </summary>
	public static class EBUILDING_TYPE
	{
		public const Global.DEF_BLDG_TYPE NORMAL = Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL;
	}

	private const int kTitleNotice = 181001;				// 알림
	private const int kTextNotEnoughTitle = 10060020;		// {0} 부족
	private const int kTextNotEnough = 10060023;			// {0} 이(가) 부족합니다

	/// <summary>미니언 랜덤 합성에서 고른 등급 (-1 : 고르지 않음). 이 등급의 미니언만 재료로 고를 수 있다.</summary>
	public static sbyte RegComposeRandom = -1;

	#region String / Const table
	/// <summary>
	/// 문자열 테이블의 글. 게임 테이블에 없으면 패치 전에 읽는 로컬 테이블에서, 둘 다 없으면 빈 글.
	/// </summary>
	public static string GetString(this int key)
	{
		return GetString(key.ToString());
	}

	public static string GetString(string key)
	{
		TableDefineString table = Get_TableDefineSting();
		if (table != null && table.IsContainsKey(key))
		{
			return table.GetValue(key);
		}

		TableDefineStringLocal tableLocal = SingletonBase<TableManager>.Instance.Get<TableDefineStringLocal>();
		if (tableLocal != null && tableLocal.IsContainsKey(key))
		{
			return tableLocal.GetValue(key);
		}
		return string.Empty;
	}

	public static string GetString(ENSTRING_KEY key)
	{
		return GetString((int)key);
	}

	/// <summary>문자열 테이블에 그 글이 있는지</summary>
	public static bool IsGetString(int key)
	{
		TableDefineString table = Get_TableDefineSting();
		if (table != null && table.IsContainsKey(key))
		{
			return true;
		}
		TableDefineStringLocal tableLocal = SingletonBase<TableManager>.Instance.Get<TableDefineStringLocal>();
		return tableLocal != null && tableLocal.IsContainsKey(key);
	}

	public static TableDefineString Get_TableDefineSting()
	{
		return SingletonBase<TableManager>.Instance.Get<TableDefineString>();
	}

	public static TableDefineConst Get_TableDefineConst()
	{
		return SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
	}

	/// <summary>상수 테이블의 값 (없으면 0)</summary>
	public static int GetConstValue(string key)
	{
		TableDefineConst table = Get_TableDefineConst();
		return table != null ? table.GetValue(key) : 0;
	}

	/// <summary>상수 테이블의 설명 글</summary>
	public static string GetConstDesc(string key)
	{
		TableDefineConst table = Get_TableDefineConst();
		return table != null ? table.GetDesc(key) : string.Empty;
	}

	/// <summary>스킬 설명 : {0} 에 그 레벨의 공격력 배율(%)을 넣는다.</summary>
	public static string GetSkillDesc(int skillIdx, int level)
	{
		TableUnitSkill table = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
		if (table == null || table.IsContainsKey(skillIdx) == false)
		{
			return string.Empty;
		}

		TableUnitSkill.Data data = table.GetData(skillIdx);
		if (string.IsNullOrEmpty(data.desc))
		{
			return string.Empty;
		}

		int value = data.ap_multiple + data.ap_multiple_increase * Mathf.Max(0, level - 1);
		return data.desc.Replace("{0}", value.ToString("#,0"));
	}

	/// <summary>난이도 이름</summary>
	public static string GetDifficultString(Global.EDIFFICULT difficult)
	{
		if (difficult == Global.EDIFFICULT.NONE)
		{
			return string.Empty;
		}
		return ToDisplayName(difficult.ToString());
	}

	/// <summary>난이도 버튼 그림</summary>
	public static string GetDifficultImage(Global.EDIFFICULT difficult)
	{
		return "Btn_Difficult_" + ToDisplayName(difficult.ToString()).Replace(" ", string.Empty);
	}

	/// <summary>"{0} 이(가) 부족합니다"</summary>
	public static string GetNotEnoughString(Global.EDEF_ITEM_TYPE itemType)
	{
		return string.Format(GetString(kTextNotEnough), GetItemString(itemType));
	}

	/// <summary>숫자 글자</summary>
	public static string valueToString(int value)
	{
		return value.ToString("#,0");
	}

	/// <summary>"ENUM_NAME" 를 "Enum Name" 으로</summary>
	private static string ToDisplayName(string name)
	{
		string[] words = name.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < words.Length; ++i)
		{
			words[i] = words[i].Substring(0, 1).ToUpperInvariant() + words[i].Substring(1).ToLowerInvariant();
		}
		return string.Join(" ", words);
	}
	#endregion

	#region Server
	/// <summary>모든 요청에 들어가는 값 : 사용자 번호와 토큰</summary>
	public static Dictionary<string, object> GetBasePackget()
	{
		UserDataManager user = GlobalBase<UserDataManager>.Instance;
		Dictionary<string, object> packet = new Dictionary<string, object>();
		packet.Add("u_idx", user.User_IDX);
		packet.Add("user_token", user.users != null ? user.users.User_Token : 0);
		return packet;
	}

	/// <summary>
	/// 서버 응답이 성공인지 (errorCode 0 이고 응답이 있다). 실패면 showType 대로 오류를 보여준다.
	/// 오류 글은 문자열 테이블의 errorCode 번 글, 없으면 응답의 "error_message", 그것도 없으면 번호.
	/// </summary>
	public static bool IsSuccess(JsonData jsonData, int errorCode, RequestHandler.EERROR_SHOW_TYPE showType = RequestHandler.EERROR_SHOW_TYPE.POPUP)
	{
		if (errorCode == 0 && jsonData != null)
		{
			return true;
		}

		switch (showType)
		{
			case RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE:
				UISystemMessage.ShowText(GetErrorMessage(jsonData, errorCode));
				break;
			case RequestHandler.EERROR_SHOW_TYPE.POPUP:
				PopupManager.instance.AddPopup(GetString(kTitleNotice), GetErrorMessage(jsonData, errorCode), PopupManager.POPUPTYPE.OK);
				break;
		}
		return false;
	}

	/// <summary>isShowError 면 팝업으로, 아니면 보여주지 않는다 (부르는 쪽이 직접 처리).</summary>
	public static bool IsSuccess(JsonData jsonData, int errorCode, bool isShowError)
	{
		return IsSuccess(jsonData, errorCode, isShowError ? RequestHandler.EERROR_SHOW_TYPE.POPUP : RequestHandler.EERROR_SHOW_TYPE.NONE);
	}

	private static string GetErrorMessage(JsonData jsonData, int errorCode)
	{
		if (errorCode != 0 && IsGetString(errorCode))
		{
			return GetString(errorCode);
		}
		if (jsonData != null && jsonData.IsObject && jsonData.Keys.Contains("error_message") && jsonData["error_message"] != null)
		{
			return jsonData["error_message"].ToString();
		}
		return string.Format("Error ({0})", errorCode);
	}

	/// <summary>전투 메모(UnitManager.rMemo : 부순 양, 쓴 양, 비용)를 JSON 으로 만들어 base64 로</summary>
	public static string MemoBase64()
	{
		Memo memo = UnitManager.Instance.rMemo;
		string json = string.Format("{{\"a\":{0},\"b\":{1},\"c\":{2}}}", memo.a, memo.b, memo.c);
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}
	#endregion

	#region User state
	/// <summary>튜토리얼이 진행 중인지 (튜토리얼 화면이 켜져 있다)</summary>
	public static bool IsTutorial
	{
		get
		{
			if (SingletonBase<UIManager>.Instantiated == false)
			{
				return false;
			}
			UITutorialManager tutorial = SingletonBase<UIManager>.Instance.Get<UITutorialManager>();
			return tutorial != null && tutorial.IsActivate;
		}
	}

	/// <summary>미니언 스태미나를 보여주는지 (튜토리얼 중에는 보여주지 않는다)</summary>
	public static bool IsViewStemina()
	{
		return IsTutorial == false;
	}

	public static TableUnit.Data GetTableUnit(int unitIdx)
	{
		TableUnit table = SingletonBase<TableManager>.Instance.Get<TableUnit>();
		if (table == null || table.dict.ContainsKey(unitIdx) == false)
		{
			return null;
		}
		return table.dict[unitIdx];
	}

	public static UserDataManager.Users_Minion GetUserMinionInfo(int unitIdx)
	{
		return GlobalBase<UserDataManager>.Instance.GetMinion(unitIdx);
	}

	/// <summary>그 미니언 카드를 이미 가지고 있는지</summary>
	public static bool IsOwnMinionCard(int unitIdx)
	{
		return GlobalBase<UserDataManager>.Instance.IsGetMinion(unitIdx);
	}

	/// <summary>사용자 미니언의 첫 연구 속성과 그 테이블 데이터 (없으면 null)</summary>
	public static void GetMinionAttributeData(int unitIdx, ref UserDataManager.Users_Minion.LabAttribute labAttribute, ref TableUnitLabAttr.Data data)
	{
		labAttribute = null;
		data = null;

		UserDataManager.Users_Minion minion = GetUserMinionInfo(unitIdx);
		if (minion == null || minion.LstLabAttribute == null || minion.LstLabAttribute.Count == 0)
		{
			return;
		}

		labAttribute = minion.LstLabAttribute[0];
		TableUnitLabAttr table = SingletonBase<TableManager>.Instance.Get<TableUnitLabAttr>();
		if (labAttribute != null && table != null && table.IsContainsKey(labAttribute.Idx))
		{
			data = table.GetData(labAttribute.Idx);
		}
	}

	/// <summary>미니언 연구 속성 아이콘</summary>
	public static string GetMinionAttributeSprite(Global.MINION_ATTR_TYPE type)
	{
		return "Icon_Attr_" + type.ToString();
	}

	/// <summary>미니언 연구 속성 이름 (NONE 은 빈 칸)</summary>
	public static string GetMinionAttributeTitle(Global.MINION_ATTR_TYPE type)
	{
		if (type == Global.MINION_ATTR_TYPE.NONE)
		{
			return string.Empty;
		}
		return ToDisplayName(type.ToString());
	}

	/// <summary>미니언 등급 테두리 그림</summary>
	public static string GetMinionRaritySprite(Global.DEF_UNIT_RARITY_TYPE rarity)
	{
		return "Frame_Card_" + ToDisplayName(rarity.ToString());
	}

	/// <summary>
	/// 아바타 속성이 이 전투 방식에서 그 아이템에 붙는지와 그 값 (공격측 속성은 더하고 방어측 감소 속성은 뺀다)
	/// </summary>
	public static bool GetAvatarAttributeValue(UIResult_Manager.BattleMode battleMode, Global.EDEF_ITEM_TYPE itemType, UIBattleSlot_Module.attributeGroup attr, ref double value)
	{
		value = 0;
		if (attr == null)
		{
			return false;
		}

		bool isApply = false;
		if (attr.a != null && IsAttributeFor(battleMode, itemType, attr.a.Attr_Type))
		{
			value += attr.a.val;
			isApply = true;
		}
		if (attr.d != null && IsAttributeFor(battleMode, itemType, attr.d.Attr_Type))
		{
			value += IsDecreaseAttribute(attr.d.Attr_Type) ? -attr.d.val : attr.d.val;
			isApply = true;
		}
		return isApply;
	}

	/// <summary>그 레벨 아바타(unitIdx)의 속성 값이 그 아이템에 붙으면 그 값, 아니면 0</summary>
	public static double GetAvatarAttributeValue(UIResult_Manager.BattleMode battleMode, Global.EDEF_ITEM_TYPE itemType, int unitIdx, int unitLevel)
	{
		TableUnit.Data data = GetTableUnit(unitIdx);
		if (data == null || IsAttributeFor(battleMode, itemType, data.attr_type) == false)
		{
			return 0;
		}

		double value = data.attr_val + data.attr_val_inc * Mathf.Max(0, unitLevel - 1);
		return IsDecreaseAttribute(data.attr_type) ? -value : value;
	}

	private static bool IsDecreaseAttribute(Global.AVATAR_ATTR_TYPE type)
	{
		return type == Global.AVATAR_ATTR_TYPE.PLD_RES_DEC || type == Global.AVATAR_ATTR_TYPE.PLD_GOLD_DEC || type == Global.AVATAR_ATTR_TYPE.PLD_LIME_DEC;
	}

	/// <summary>PLD_ 는 약탈전(PVP, 복수), STG_ 는 스테이지(PVE, 일일 던전) 보상에 붙는다.</summary>
	private static bool IsAttributeFor(UIResult_Manager.BattleMode battleMode, Global.EDEF_ITEM_TYPE itemType, Global.AVATAR_ATTR_TYPE type)
	{
		bool isPlunder = battleMode == UIResult_Manager.BattleMode.PVP || battleMode == UIResult_Manager.BattleMode.REVENGE;
		bool isStage = battleMode == UIResult_Manager.BattleMode.PVE || battleMode == UIResult_Manager.BattleMode.DAILY;
		bool isGold = itemType == Global.EDEF_ITEM_TYPE.GOLD;
		bool isLime = itemType == Global.EDEF_ITEM_TYPE.LIME;

		switch (type)
		{
			case Global.AVATAR_ATTR_TYPE.PLD_RES_INC:
			case Global.AVATAR_ATTR_TYPE.PLD_RES_DEC:
				return isPlunder && (isGold || isLime);
			case Global.AVATAR_ATTR_TYPE.PLD_GOLD_INC:
			case Global.AVATAR_ATTR_TYPE.PLD_GOLD_DEC:
				return isPlunder && isGold;
			case Global.AVATAR_ATTR_TYPE.PLD_LIME_INC:
			case Global.AVATAR_ATTR_TYPE.PLD_LIME_DEC:
				return isPlunder && isLime;
			case Global.AVATAR_ATTR_TYPE.PLD_PNT_INC:
				return isPlunder && (itemType == Global.EDEF_ITEM_TYPE.RANK_POINT || itemType == Global.EDEF_ITEM_TYPE.HONOR_POINT);
			case Global.AVATAR_ATTR_TYPE.PLD_RPNT_INC:
				return isPlunder && itemType == Global.EDEF_ITEM_TYPE.RANK_POINT;
			case Global.AVATAR_ATTR_TYPE.PLD_HPNT_INC:
				return isPlunder && itemType == Global.EDEF_ITEM_TYPE.HONOR_POINT;
			case Global.AVATAR_ATTR_TYPE.STG_RES_INC:
			case Global.AVATAR_ATTR_TYPE.BAT_RES_INC:
				return (isStage || type == Global.AVATAR_ATTR_TYPE.BAT_RES_INC) && (isGold || isLime);
			case Global.AVATAR_ATTR_TYPE.STG_GOLD_INC:
				return isStage && isGold;
			case Global.AVATAR_ATTR_TYPE.STG_LIME_INC:
				return isStage && isLime;
		}
		return false;
	}
	#endregion

	#region Resource check
	/// <summary>자원(재화) 종류 → 아이템 종류 (이름이 같은 것끼리, 없으면 UNKNOWN)</summary>
	public static Global.EDEF_ITEM_TYPE ConvertItemType_ToCashType(Global.EDEF_CASH_TYPE cashType)
	{
		Global.EDEF_ITEM_TYPE itemType;
		if (Enum.TryParse(cashType.ToString(), out itemType))
		{
			return itemType;
		}
		return Global.EDEF_ITEM_TYPE.UNKNOWN;
	}

	/// <summary>아이템 종류 → 자원(재화) 종류 (이름이 같은 것끼리, 없으면 NONE)</summary>
	public static Global.EDEF_CASH_TYPE ConvertCashType_ToItemType(Global.EDEF_ITEM_TYPE itemType)
	{
		if (itemType == Global.EDEF_ITEM_TYPE.RUBY_BUY || itemType == Global.EDEF_ITEM_TYPE.RUBY_FREE)
		{
			return Global.EDEF_CASH_TYPE.RUBY;
		}

		Global.EDEF_CASH_TYPE cashType;
		if (Enum.TryParse(itemType.ToString(), out cashType))
		{
			return cashType;
		}
		return Global.EDEF_CASH_TYPE.NONE;
	}

	/// <summary>
	/// 그 자원이 있는지. 모자라면 "부족합니다" 팝업을 띄우고 확인하면 callback 을 부른다.
	/// </summary>
	public static bool CheckUserResource(Global.EDEF_ITEM_TYPE itemType, int value, EventDelegate callback)
	{
		if (GlobalBase<UserDataManager>.Instance.CheckUserResource(itemType, value))
		{
			return true;
		}

		PopupManager.instance.AddPopup(GetNotEnoughTitle(itemType), GetNotEnoughString(itemType), PopupManager.POPUPTYPE.OK, callback);
		return false;
	}

	/// <summary>
	/// 그 자원이 있는지. 모자라면 상점으로 가는 팝업(루비, 날개) 또는 "부족합니다" 팝업을 띄운다 (UIShop_Manager 와 같다).
	/// </summary>
	public static bool CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE itemType, int value, UIBackgroundControl.EBackground_Type bgType = UIBackgroundControl.EBackground_Type.COMMON)
	{
		if (UIShop_Manager.instance != null)
		{
			return UIShop_Manager.instance.CheckUserResourceAndLinkShopPopup(itemType, value, bgType);
		}

		if (GlobalBase<UserDataManager>.Instance.CheckUserResource(itemType, value))
		{
			return true;
		}

		PopupManager.instance.AddPopup(GetNotEnoughTitle(itemType), GetNotEnoughString(itemType), PopupManager.POPUPTYPE.OK, null, null, true, bgType);
		return false;
	}

	/// <summary>재화 종류로 부르는 형태 : 같은 이름의 아이템 종류로 확인한다 (MONEY 처럼 없는 것은 확인하지 않는다)</summary>
	public static bool CheckUserResourceAndLinkShopPopup(Global.EDEF_CASH_TYPE cashType, int value, UIBackgroundControl.EBackground_Type bgType = UIBackgroundControl.EBackground_Type.COMMON)
	{
		return CheckUserResourceAndLinkShopPopup(ConvertItemType_ToCashType(cashType), value, bgType);
	}

	/// <summary>
	/// 골드/라임이 모자라면 채우는 데 드는 루비를 돌려준다 (충분하면 0).
	/// isBuyPopup 이면 모자란 만큼을 루비로 사는 팝업을 띄우고, 확인하면 onBuy 를 (첫 인자에 필요 루비를 넣어) 부른다.
	/// 아니면 "부족합니다" 팝업을 띄우고, 확인하면 onBuy 를 부른다.
	/// </summary>
	public static int CheckUserResource_GoldLime(int needGold, int needLime, bool isBuyPopup = false, EventDelegate onBuy = null, EventDelegate onCancel = null)
	{
		UserDataManager.Users users = GlobalBase<UserDataManager>.Instance.users;
		int lackGold = Mathf.Max(0, needGold - (users != null ? users.Gold : 0));
		int lackLime = Mathf.Max(0, needLime - (users != null ? users.Lime : 0));

		if (lackGold == 0 && lackLime == 0)
		{
			return 0;
		}

		int needRuby = GetNeedRubyFromResource(lackGold) + GetNeedRubyFromResource(lackLime);
		Global.EDEF_ITEM_TYPE lackType = lackGold > 0 ? Global.EDEF_ITEM_TYPE.GOLD : Global.EDEF_ITEM_TYPE.LIME;

		if (isBuyPopup)
		{
			if (onBuy != null && onBuy.parameters != null && onBuy.parameters.Length > 0)
			{
				onBuy.parameters[0] = new EventDelegate.Parameter(needRuby);
			}

			Global.EDEF_CASH_TYPE firstType = lackGold > 0 ? Global.EDEF_CASH_TYPE.GOLD : Global.EDEF_CASH_TYPE.LIME;
			int firstValue = lackGold > 0 ? lackGold : lackLime;
			int secondValue = lackGold > 0 ? lackLime : 0;

			PopupManager.instance.AddResourceBuyPopup(GetNotEnoughTitle(lackType), GetNotEnoughString(lackType), needRuby
				, firstType, firstValue, Global.EDEF_CASH_TYPE.LIME, secondValue, onBuy, onCancel);
		}
		else
		{
			PopupManager.instance.AddPopup(GetNotEnoughTitle(lackType), GetNotEnoughString(lackType), PopupManager.POPUPTYPE.OK, onBuy, onCancel);
		}
		return needRuby;
	}

	/// <summary>
	/// 모자란 자원을 사는 루비 : 상수 "DEF_RESOURCE_PER_RUBY"(루비 1개당 자원, 없으면 100) 로 나누어 올림.
	/// </summary>
	public static int GetNeedRubyFromResource(int resource)
	{
		if (resource <= 0)
		{
			return 0;
		}
		int perRuby = GetConstValue("DEF_RESOURCE_PER_RUBY");
		if (perRuby <= 0)
		{
			perRuby = 100;
		}
		return Mathf.CeilToInt(resource / (float)perRuby);
	}

	private static string GetNotEnoughTitle(Global.EDEF_ITEM_TYPE itemType)
	{
		return string.Format(GetString(kTextNotEnoughTitle), GetItemString(itemType));
	}
	#endregion

	#region Item
	private static bool IsUnitItem(Global.EDEF_ITEM_TYPE itemType)
	{
		return itemType == Global.EDEF_ITEM_TYPE.AVATAR || itemType == Global.EDEF_ITEM_TYPE.MINION;
	}

	/// <summary>
	/// 아이템 이름 : 아바타/미니언은 유닛 테이블, 코스튬은 코스튬 테이블, 아이템 번호가 있으면 아이템 테이블, 그 밖은 종류 이름.
	/// </summary>
	public static string GetItemString(Global.EDEF_ITEM_TYPE itemType, int itemIdx = 0)
	{
		if (IsUnitItem(itemType))
		{
			TableUnit.Data unit = GetTableUnit(itemIdx);
			if (unit != null)
			{
				return unit.name;
			}
		}
		else if (itemType == Global.EDEF_ITEM_TYPE.AVATAR_COSTUME)
		{
			TableUnitCostume.Data costume = GetCostumeData(itemIdx);
			if (costume != null)
			{
				return costume.name;
			}
		}
		else
		{
			TableItem.Data item = GetItemData(itemIdx);
			if (item != null)
			{
				return item.name;
			}
		}
		return ToDisplayName(itemType.ToString());
	}

	/// <summary>아이템 설명</summary>
	public static string GetItemDescription(Global.EDEF_ITEM_TYPE itemType, int itemIdx)
	{
		if (IsUnitItem(itemType))
		{
			TableUnit.Data unit = GetTableUnit(itemIdx);
			return unit != null ? unit.desc : string.Empty;
		}
		if (itemType == Global.EDEF_ITEM_TYPE.AVATAR_COSTUME)
		{
			TableUnitCostume.Data costume = GetCostumeData(itemIdx);
			return costume != null ? costume.desc : string.Empty;
		}
		TableItem.Data item = GetItemData(itemIdx);
		return item != null ? item.desc : string.Empty;
	}

	/// <summary>
	/// 아이템 그림 이름과 아틀라스 : 유닛/코스튬/아이템 테이블의 것, 그 밖의 재화는 "Icon" 아틀라스의 "Icon_종류" (큰 것은 "_big").
	/// </summary>
	public static string GetItemSpriteName(Global.EDEF_ITEM_TYPE itemType, int itemIdx, ref string atlasName, bool isBig = false)
	{
		if (IsUnitItem(itemType))
		{
			TableUnit.Data unit = GetTableUnit(itemIdx);
			if (unit != null)
			{
				atlasName = unit.atlas;
				return unit.sprite_name;
			}
		}
		else if (itemType == Global.EDEF_ITEM_TYPE.AVATAR_COSTUME)
		{
			TableUnitCostume.Data costume = GetCostumeData(itemIdx);
			if (costume != null)
			{
				atlasName = costume.atlas;
				return costume.sprite_name;
			}
		}
		else
		{
			TableItem.Data item = GetItemData(itemIdx);
			if (item != null)
			{
				atlasName = item.atlas;
				return item.sprite_name;
			}
		}

		atlasName = "Icon";
		string spriteName = "Icon_" + ToDisplayName(itemType.ToString()).Replace(" ", "_");
		return isBig ? spriteName + "_big" : spriteName;
	}

	public static string GetItemSpriteName(Global.EDEF_ITEM_TYPE itemType)
	{
		string atlasName = string.Empty;
		return GetItemSpriteName(itemType, 0, ref atlasName);
	}

	/// <summary>선물함 아이콘 (Global.EDEF_GIFT_TYPE)</summary>
	public static string GetGiftSpriteName(int giftType)
	{
		return "Icon_Gift_" + ToDisplayName(((Global.EDEF_GIFT_TYPE)giftType).ToString()).Replace(" ", "_");
	}

	private static TableItem.Data GetItemData(int itemIdx)
	{
		TableItem table = SingletonBase<TableManager>.Instance.Get<TableItem>();
		if (itemIdx == 0 || table == null || table.IsContainsKey(itemIdx) == false)
		{
			return null;
		}
		return table.GetData(itemIdx);
	}

	private static TableUnitCostume.Data GetCostumeData(int costumeIdx)
	{
		TableUnitCostume table = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
		if (table == null || table.IsContainsKey(costumeIdx) == false)
		{
			return null;
		}
		return table.GetData(costumeIdx);
	}

	/// <summary>
	/// 보상 하나의 글("이름 x개수")을 만들고, isApply 면 사용자 인벤토리에 더한다.
	/// 유닛, 코스튬, 건물, 패키지, 클랜 포인트는 서버 응답의 사용자 정보로 갱신되므로 더하지 않는다.
	/// </summary>
	public static string UpdateUserDataForReward(Global.EDEF_ITEM_TYPE itemType, int itemIdx, int itemCount, bool isApply)
	{
		if (isApply && IsInventoryItem(itemType))
		{
			UserDataManager user = GlobalBase<UserDataManager>.Instance;
			if (user.users != null)
			{
				user.users.AddItemCount(itemType, itemCount);
			}
		}
		return string.Format("{0} x{1}", GetItemString(itemType, itemIdx), itemCount.ToString("#,0"));
	}

	public static string UpdateUserDataForReward(ItemData item, bool isApply = true)
	{
		if (item == null)
		{
			return string.Empty;
		}
		return UpdateUserDataForReward(item.ItemType, item.ItemIdx, item.ItemCount, isApply);
	}

	/// <summary>보상 JSON (하나 또는 배열)을 반영한다. 글은 줄바꿈으로 잇는다.</summary>
	public static string UpdateUserDataForReward(JsonData jsonReward)
	{
		if (jsonReward == null)
		{
			return string.Empty;
		}
		if (jsonReward.IsArray == false)
		{
			return UpdateUserDataForReward(new ItemData(jsonReward), true);
		}

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < jsonReward.Count; ++i)
		{
			if (sb.Length > 0)
			{
				sb.Append('\n');
			}
			sb.Append(UpdateUserDataForReward(new ItemData(jsonReward[i]), true));
		}
		return sb.ToString();
	}

	private static bool IsInventoryItem(Global.EDEF_ITEM_TYPE itemType)
	{
		switch (itemType)
		{
			case Global.EDEF_ITEM_TYPE.UNKNOWN:
			case Global.EDEF_ITEM_TYPE.AVATAR:
			case Global.EDEF_ITEM_TYPE.AVATAR_COSTUME:
			case Global.EDEF_ITEM_TYPE.MINION:
			case Global.EDEF_ITEM_TYPE.BLDG:
			case Global.EDEF_ITEM_TYPE.PACKAGE:
			case Global.EDEF_ITEM_TYPE.PACKAGE_LEVEL_UP:
			case Global.EDEF_ITEM_TYPE.CCP:
			case Global.EDEF_ITEM_TYPE.CAP:
			case Global.EDEF_ITEM_TYPE.CLAN_RANK_POINT:
				return false;
		}
		return true;
	}
	#endregion

	#region UI
	/// <summary>정렬 방향 그림 : 오름차순 ▲(icon_triangle01), 내림차순 ▼(icon_triangle02)</summary>
	public static void SetSortIncreaseSprite(UISprite sprite, bool isIncrease)
	{
		if (sprite == null)
		{
			return;
		}
		sprite.spriteName = isIncrease ? "icon_triangle01" : "icon_triangle02";
	}

	/// <summary>아바타(unitIdx) 속성 툴팁 : 속성 이름과 설명</summary>
	public static void ShowToolTip_Attribute(UIWidget.Pivot pivot, GameObject target, Vector3 addPos, int unitIdx)
	{
		TableUnit.Data data = GetTableUnit(unitIdx);
		if (data == null)
		{
			return;
		}
		SingletonBase<UIManager>.Instance.ShowToolTip(true, pivot, target, addPos, GetString(data.attr_name_idx), GetString(data.attr_desc_idx));
	}

	/// <summary>스킬 툴팁 : 스킬 이름과 1 레벨 설명</summary>
	public static void ShowToolTip_Skill(UIWidget.Pivot pivot, GameObject target, Vector3 addPos, int skillIdx)
	{
		TableUnitSkill table = SingletonBase<TableManager>.Instance.Get<TableUnitSkill>();
		if (table == null || table.IsContainsKey(skillIdx) == false)
		{
			return;
		}
		SingletonBase<UIManager>.Instance.ShowToolTip(true, pivot, target, addPos, table.GetData(skillIdx).name, GetSkillDesc(skillIdx, 1));
	}
	#endregion

	#region Object
	/// <summary>root 와 그 아래에서 이름이 name 인 첫 Transform (깊이 우선)</summary>
	public static Transform RecursiveFindChildTransform(this Transform root, string name)
	{
		if (root == null)
		{
			return null;
		}
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform found = RecursiveFindChildTransform(root.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>root 와 그 아래에서 이름이 name 인 Transform 모두</summary>
	public static List<Transform> RecursiveFindChildTransforms(Transform root, string name)
	{
		List<Transform> result = new List<Transform>();
		CollectChildTransforms(root, name, result);
		return result;
	}

	private static void CollectChildTransforms(Transform root, string name, List<Transform> result)
	{
		if (root == null)
		{
			return;
		}
		if (root.name == name)
		{
			result.Add(root);
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			CollectChildTransforms(root.GetChild(i), name, result);
		}
	}

	/// <summary>root 와 그 아래 모두의 레이어</summary>
	public static void RecursiveSetLayer(Transform root, int layer)
	{
		if (root == null)
		{
			return;
		}
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; ++i)
		{
			RecursiveSetLayer(root.GetChild(i), layer);
		}
	}

	/// <summary>root 와 그 아래 모두의 태그</summary>
	public static void RecursiveSetTag(Transform root, string tag)
	{
		if (root == null)
		{
			return;
		}
		root.gameObject.tag = tag;
		for (int i = 0; i < root.childCount; ++i)
		{
			RecursiveSetTag(root.GetChild(i), tag);
		}
	}

	public static int GetLayer(string layerName)
	{
		return LayerMask.NameToLayer(layerName);
	}

	/// <summary>맞은 콜라이더에서 같은 오브젝트의 것이 여럿이면 하나만 남긴다.</summary>
	public static Collider[] OverlapHitObject(Collider[] hitColliders)
	{
		if (hitColliders == null)
		{
			return new Collider[0];
		}

		List<Collider> result = new List<Collider>(hitColliders.Length);
		HashSet<GameObject> objects = new HashSet<GameObject>();
		for (int i = 0; i < hitColliders.Length; ++i)
		{
			if (hitColliders[i] != null && objects.Add(hitColliders[i].gameObject))
			{
				result.Add(hitColliders[i]);
			}
		}
		return result.ToArray();
	}
	#endregion

	#region System
	/// <summary>min 이상 max 미만의 정수</summary>
	public static int GetRand(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>모델이 대기 동작을 유지하는 시간 (2~5초)</summary>
	public static float GetModelIdleHoldTime()
	{
		return UnityEngine.Random.Range(2f, 5f);
	}

	/// <summary>기기의 저장 폴더(Application.persistentDataPath) 안의 파일 경로</summary>
	public static string getPathForDocumentsFile(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	public static void ApplicationQuit()
	{
		Application.Quit();
	}
	#endregion
}
