/*
 * Holds the screen's list views and the current costume slot, and sends the server requests behind
 * avatar and costume purchase and change, skill reset and level-up, skill point purchase and shop
 * list refresh. Each Request method except Request_Category sets the manager's IsProcessing flag.
 * Its response handler clears that flag whether or not the call succeeded; on success it first
 * merges the returned data into the user data and refreshes the affected views. Purchase and
 * costume-change confirmations call the private request methods by name through EventDelegate, so
 * those names must not change. Closed leaves the screen for the lobby.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

public class AvatarManagement_Model : MonoBehaviour
{
	public AvatarListView CAvatarListView;
	public CostumeListView CCostumeListView;

	public CostumeSlot currentCostumeSlot;

	// 코스튬 백업 ================================================================================================ //
	int 	backup_custumeIdx;
	/// <summary>
	/// Costume index and prefab name of the selected avatar, captured by Set_BackUpData; they stay
	/// -1 and empty when no owned avatar is marked selected.
	/// </summary>
	string 	backup_custumeName;
	
	AvatarManagement_Manager GetManager
	{
		get
		{
			return AvatarManagement_Manager.instance;
		}
	}

	AvatarManagement_UI Ui
	{
		get
		{
			return GetManager.UI;
		}
	}
	
	/**
	 * 현재 선택한 아바타 레벨
	 */
	public int SelectAvatarIndex
	{
		get
		{
			// Maps the list selection to the avatar's table index: the selected position indexes
			// AvatarList, and that shop entry's IDX is looked up in TableShop. For example,
			// position 2 of three entries returns that entry's table_idx. Any position outside the
			// list, such as -1 for no selection, yields 0.
			if( 0 <= this.CAvatarListView.SelectData && this.CAvatarListView.SelectData < GetManager.AvatarList.Count )
			{
				UserDataManager.Shop data = GetManager.AvatarList[ this.CAvatarListView.SelectData ];
				return JalroRio.SingletonBase<TableManager>.Instance.Get<TableShop>().GetData( data.IDX ).table_idx;
			}
			
			return 0;
		}
	}
	
	/**
	 * 현재 리스트상의 인덱스.
	 */
	public int SelectAvatarData
	{
		// Raw position in the avatar list, as opposed to the table index returned by
		// SelectAvatarIndex.
		get
		{
			return this.CAvatarListView.SelectData;
		}
	}

	public void Set_BackUpData()
	{
		backup_custumeIdx = -1;
		backup_custumeName = string.Empty;

		TableUnitCostume table = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
		string[] prefabNames = table.GetPrefabArray();

		// Stops at the first owned avatar marked as selected and looks up its costume's prefab
		// name.
		foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
		{
			if (item.Value.Select)
			{
				backup_custumeIdx = item.Value.Costume_Idx;
				backup_custumeName = table.GetData(backup_custumeIdx).prefab;
				break;
			}
		}
	}


	public void SkillUpMode( int selectedIdx )
	{
		Ui.OpenSkillPopup( selectedIdx);
	}

	// 스킬 초기화 ================================================================================================ //
	public void OnClickSkillReset( int unit_idx )
	{
		RequestSkillReset( unit_idx );
	}

	// 스킬 등급 업=============================================================================================== //
	public void OnClickSkillLevelUp( int skillIdx)
	{
		RequestSkillUp( skillIdx );
	}

	// 스킬 포인트 구매=========================================================================================== //
	public void OnClickBuySkillPoint()
	{
		RequestAvatarSkillPointBuy();
	}

	// 레벨 업 모드 ============================================================================================== //
	public void LeveUpMode( int avatarIdx )
	{
		// users_avatars is checked with the avatar's table index, so the popup opens only for an
		// owned avatar. Otherwise the IsProcessing flag left set by Push is released here so later
		// input is not blocked.
		if(GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(avatarIdx))
		{
			int avatarLevel = GlobalBase<UserDataManager>.Instance.users_avatars[avatarIdx].Unit_Level;
			Ui.OpenLevelUpPopup(avatarIdx, avatarLevel);
		}
		else 
		{
			GetManager.IsProcessing = false;
		}
	}
	
	public void OnClickLevelUp( int avatarIdx, int level )
	{
		(GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect).OnLevelUp();
	}

	// 닫기 ====================================================================================================== //
	public IEnumerator Closed()
	{
		// Clears the navigation stack so no mode remains open once the scene changes.
		if( GetManager.Stack != null )
		{
			GetManager.Stack.Clear();
		}

		// If the selected avatar or costume differs from the snapshot taken in Activate, the
		// avatar unit is reloaded and a 0.2 second pause follows before the lobby is loaded.
		if (AvatarManagement_Manager.instance.firstUnit != GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX()
			|| AvatarManagement_Manager.instance.firstUnitCostume != GlobalBase<UserDataManager>.Instance.GetSelectedAvatarCostumeIdx())
		{
			yield return StartCoroutine(SingletonBase<UnitPool>.Instance.Load_AvatarUnit(true));
			yield return YieldInsturctionCache.WaitForSeconds(0.2f);
		}

		// Waits one frame before the 3D camera is disabled and the lobby scene is requested.
		yield return null;

		SingletonBase<UI3DCamera>.Instance.SetEnable( false );
		SingletonBase<UI3DCamera>.Instance.Close();

		GlobalBase<GameMain>.Instance.ChangeScene( GameMain.SCENE.LOBBY );
	}

	public bool CheckBuy(UserDataManager.Shop shopData, UIBackgroundControl.EBackground_Type bg_type = UIBackgroundControl.EBackground_Type.COMMON)
	{
		// Casts Cash_Type to the currency enum and passes it, with the price and background type,
		// to the shared resource check, whose result is returned.
		return GlobalFunction.CheckUserResourceAndLinkShopPopup((Global.EDEF_CASH_TYPE)(shopData.Cash_Type), shopData.Price, bg_type);
	}

	public void OpenPopup(UserDataManager.Shop shopData)
	{
		EventDelegate callback = null;
		EventDelegate.Parameter param = new EventDelegate.Parameter();
		// The shop IDX becomes the single argument passed to RequestAvatarBuy or
		// RequestAvatarCostumeBuy when the popup is confirmed.
		param.value = shopData.IDX;

		string title = string.Empty;
		string message = string.Empty; 
		// Starts as the shop entry's table index. For a costume it is replaced by the costume's
		// unit_idx, so the popup receives the index of the avatar that owns the costume.
		int avatarIdx = shopData.ShopData.table_idx;

		switch (shopData.ShopData.item_type)
		{
		case Global.EDEF_ITEM_TYPE.AVATAR:
			// Bound by method name, so the private request method must keep this exact name and a
			// single Int32 parameter.
			callback = new EventDelegate(this, "RequestAvatarBuy");
			callback.parameters[0] = param;
			title = GlobalFunction.GetString(10040206);  //아바타 구매
			message = GlobalFunction.GetString(181039);	//해당 캐릭터는 1회만 구매 가능합니다.
			break;
		case Global.EDEF_ITEM_TYPE.AVATAR_COSTUME:
			callback = new EventDelegate(this, "RequestAvatarCostumeBuy");
			callback.parameters[0] = param;
			title = GlobalFunction.GetString(10060019);  //코스튬 구매
			message = GlobalFunction.GetString(180025); //해당 코스튬을 구매할까요?
			avatarIdx = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData( avatarIdx ).unit_idx;
			break;
		default:
			// Other item types get a popup with no callback.
			title = GlobalFunction.GetString(181001);
			message = GlobalFunction.GetString(181002);
			break;
		}
		
		PopupManager.instance.AddAvatarPopup( title, message, avatarIdx, (Global.EDEF_CASH_TYPE)shopData.Cash_Type, shopData.Price, callback, null, true);
	}

	public void OpenPopup_AvatarUsed()
	{
		// Sends the change request straight away, without a confirmation popup.
		RequestAvatarChange();
	}

	public void OpenPopup_CostumeUsed()
	{
		// Requires currentCostumeSlot to be set. Its costume name is formatted into the
		// confirmation text, and OK invokes RequestAvatarCostumeChange by name.
		EventDelegate callback = new EventDelegate( this, "RequestAvatarCostumeChange" );

		TableUnitCostume costumeTable = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
		TableUnitCostume.Data costumeData = costumeTable.GetData( currentCostumeSlot.costumeIdx );

		string 	title	= JalroRio.ResourceLoader.GetString( "10000003" ); //확인
		string 	message	= string.Format(JalroRio.ResourceLoader.GetString( "10040232"), costumeData.name);
		
		PopupManager.instance.AddPopup( title, message, PopupManager.POPUPTYPE.OK_CANCEL, callback );
	}

	/// <summary>
	/// Hooks for toggling the shared IsProcessing flag around server traffic.
	/// </summary>
	public void onRequestServer()
	{
		GetManager.IsProcessing = true;
	}

	public void onReceiveServer()
	{
		GetManager.IsProcessing = false;
	}

	private void RequestAvatarChange()
	{
		PopupManager.instance.Close();

		// The target is the selected avatar's table index, not its list position.
		int target = this.SelectAvatarIndex;

		GetManager.IsProcessing = true;
		
		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 		GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token );
		body.Add( "unit_idx",	target );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/change", body, OnResponseAvatarChange, true);
	}

	private void OnResponseAvatarChange( LitJson.JsonData jsonData, int errorCode )
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			// 유저 정보 업데이트.
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UILobby uiLobby = JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>();
			if( uiLobby != null )
			{
				uiLobby.UpdateAvatarInfo();
			}

			Mode_AvatarSelect avatarMode = GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect;
			avatarMode.ResetButton( this.SelectAvatarIndex );
		}

		// The list refresh and flag release run even when the call failed, so the view reflects
		// the current user data either way.
		CAvatarListView.Refresh ();

		GetManager.IsProcessing = false;
	}

	private void RequestAvatarBuy( Int32 shopIdx )
	{
		GetManager.IsProcessing = true;

		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 		GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token );
		body.Add( "shop_idx", 	(int)shopIdx );

		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/buy", body, OnResponseAvatarBuy, true);
	}

	private void OnResponseAvatarBuy( LitJson.JsonData jsonData, int errorCode )
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{

			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UIUserResouce_Manager.instance.UpdateRuby();

			// The success popup's OK runs refreshCollection, which refreshes the collection data
			// and closes that popup.
			PopupManager.instance.AddPopup(GlobalFunction.GetString(181001), GlobalFunction.GetString(180026), PopupManager.POPUPTYPE.OK, new EventDelegate(refreshCollection));
			
			Mode_AvatarSelect avatarMode = GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect;
			avatarMode.SetInfo();
			avatarMode.ResetButton( this.SelectAvatarIndex );

			CAvatarListView.Refresh ();

			// The achievement value is the number of owned avatars after the update.
			GlobalBase<AchievementManager>.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.AVATA_COLLECTION, GlobalBase<UserDataManager>.Instance.users_avatars.Count);

			// The purchased entry is taken from the current list selection; its tracking key, when
			// present, is reported to the SDK manager.
			UserDataManager.Shop bugShop = GetManager.AvatarList[CAvatarListView.SelectData];
			if (bugShop != null && bugShop.ShopData != null && !String.IsNullOrEmpty(bugShop.ShopData.tracking))
			{

				SingletonBase<ThirdPartySDKManager>.Instance.RetentionShop(bugShop.ShopData.tracking);
			}
		}

		GetManager.IsProcessing = false;
	}

	void refreshCollection()
	{
		GlobalBase<UserDataManager>.Instance.Collection_Refresh(true);
		PopupManager.instance.Close();
	}

	private void RequestAvatarCostumeChange()
	{
		GetManager.IsProcessing = true;

		PopupManager.instance.Close();

		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 			GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",		GlobalBase<UserDataManager>.Instance.users.User_Token );
		// Both values come from the slot the user picked in costume mode.
		body.Add( "unit_idx",		currentCostumeSlot.unitIdx );
		body.Add( "costume_idx",	currentCostumeSlot.costumeIdx );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/costume/change", body, OnResponseAvatarCostumeChange, true);
	}
	
	private void OnResponseAvatarCostumeChange( LitJson.JsonData jsonData, int errorCode )
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			// The slot is redrawn in place with its own index, then the costume mode buttons are
			// reset for that unit and costume.
			currentCostumeSlot.UpdateSlot( currentCostumeSlot.index );

			Mode_CostumeSelect costumeMode = GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode] as Mode_CostumeSelect;
			costumeMode.ResetButton (currentCostumeSlot.unitIdx, currentCostumeSlot.costumeIdx);
		}

		GetManager.IsProcessing = false;
	}
	
	private void RequestAvatarCostumeBuy( Int32 shopIdx )
	{
		GetManager.IsProcessing = true;

		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 		GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token );
		body.Add( "shop_idx", 	(int)shopIdx );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/costume/buy", body, OnResponseAvatarCostumeBuy, true);
	}
	
	private void OnResponseAvatarCostumeBuy( LitJson.JsonData jsonData, int errorCode )
	{		
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.POPUP))
		{

			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UIUserResouce_Manager.instance.UpdateRuby();

			// Unlike the avatar purchase, this success popup has no callback.
			PopupManager.instance.AddPopup(GlobalFunction.GetString(181001), GlobalFunction.GetString(180026), PopupManager.POPUPTYPE.OK);

			currentCostumeSlot.UpdateSlot( currentCostumeSlot.index );

			Mode_CostumeSelect costumeMode = GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode] as Mode_CostumeSelect;
			costumeMode.ResetButton (currentCostumeSlot.unitIdx, currentCostumeSlot.costumeIdx);
		}

		GetManager.IsProcessing = false;
	}

	// 스킬 초기화 =============================================================================================== //
	private void RequestSkillReset( int unit_idx )
	{
		GetManager.IsProcessing = true;

		// Starts from the shared base body built by GetBasePackget, then adds the unit index
		// passed by the caller.
		Dictionary<string, object> body = GlobalFunction.GetBasePackget();
		body.Add( "unit_idx", unit_idx );

		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/skill/reset", body, OnResponseSkillReset, true);
	}

	private void OnResponseSkillReset( LitJson.JsonData jsonData, int errorCode )
	{	
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UIUserResouce_Manager.instance.UpdateMoney();

			Ui.UpdateSkillPopup();
			UISystemMessage.ShowText( 10040243 );
		}

		GetManager.IsProcessing = false;
	}

	// 스킬 레벨 업 ============================================================================================== //
	private void RequestSkillUp( int skillIdx )
	{
		GetManager.IsProcessing = true;
		
		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 		GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token );
		// Skill and skill point requests use the selected avatar's table index as unit_idx.
		body.Add( "unit_idx", 	this.SelectAvatarIndex );
		body.Add( "skill_idx", 	skillIdx );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/skill/up", body, OnResponseAvatarSkillUp, true);
	}
	
	private void OnResponseAvatarSkillUp( LitJson.JsonData jsonData, int errorCode )
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{

			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UIUserResouce_Manager.instance.UpdateMoney();

			Ui.UpdateSkillPopup();

			UISystemMessage popupManager = JalroRio.SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
			if( popupManager != null )
			{
				// The message shows the skill name, looked up from the response's skill_idx,
				// together with the new skill_level from the same response object.
				TableUnitSkill.Data skillData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitSkill>().GetData((int)jsonData[ "users_avatar_skill" ]["skill_idx"]);  
				popupManager.PrintText( string.Format(GlobalFunction.GetString(10040224), skillData.name,  jsonData["users_avatar_skill"]["skill_level"]) );
			}

			Mode_AvatarSelect avatarMode = GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode] as Mode_AvatarSelect;
			if( avatarMode != null )
			{
				// Re-applies the selected list position with the current slot's costume, or with
				// -1 when no slot is set.
				avatarMode.SetAvatar( this.SelectAvatarData, currentCostumeSlot == null ? -1 : currentCostumeSlot.costumeIdx );
			}

			SingletonBase<GuideManager>.Instance.EndCheck();
			SingletonBase<ThirdPartySDKManager>.Instance.FIrstTime("F_AVA_SK_LVUP");
		}

		GetManager.IsProcessing = false;
	}

	// 스킬 포인트 구매중 ======================================================================================== //
	private void RequestAvatarSkillPointBuy()
	{
		GetManager.IsProcessing = true;

		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add( "u_idx", 		GlobalBase<UserDataManager>.Instance.User_IDX );
		body.Add( "user_token",	GlobalBase<UserDataManager>.Instance.users.User_Token );
		body.Add( "unit_idx", 	this.SelectAvatarIndex );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/avatar/skill_point/buy", body, OnResponseAvatarSkillPointBuy, true);
	}

	private void OnResponseAvatarSkillPointBuy( LitJson.JsonData jsonData, int errorCode )
	{	
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{

			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			UIUserResouce_Manager.instance.UpdateRuby();

			Ui.UpdateSkillPopup();
		}

		GetManager.IsProcessing = false;
	}

	public void Request_Category()
	{
		Dictionary<string, object> body = GlobalFunction.GetBasePackget();
		// Shop type 1, category 1 is the same pair Activate uses for CostumeList, and the response
		// is stored under that pair.
		body.Add( "shop_type", 1 );
		body.Add( "category", 1 );
		
		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/shop/list", body, OnResponseShopList, true);
	}
	
	void OnResponseShopList( LitJson.JsonData jsonData, int errorCode )
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );
			LitJson.JsonData shopJsonData = jsonData[ "shop" ];
			GlobalBase<UserDataManager>.Instance.UpdateShop( shopJsonData, 1, 1 );

			// On success the view switches from avatar select to costume mode directly, without
			// pushing CostumeMode onto the stack; this request never changes IsProcessing.
			StartCoroutine( GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.AvatarSelectMode].Closed() );
			StartCoroutine( GetManager.currentModeDic[AvatarManagement_Manager.Event_Arg.CostumeMode].Open() );
		}
	}
}
