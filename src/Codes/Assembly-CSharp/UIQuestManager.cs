/*
 * Quest window with one toggle per category, one list panel per category and a Google Play Games
 * achievements button. Activate requests the quest list, and the callback fills every list, opens
 * a category, updates the tab marks and plays the open animation. Deactivate may request the main
 * quest, updates the lobby marks and releases every list. The achievements button shows the Play
 * Games UI when signed in. Otherwise it fetches the Google ID, checks it against linked platforms
 * or the server, and links it first if needed.
 */
using UnityEngine;
using JalroRio;
using UIQuest;

public class UIQuestManager : UIBase
{	
	UIToggle[] m_toggleList;
	UISprite[] m_toggleNew;
	
	/// <summary>
	/// Every UIQuestListBase under Content, inactive ones included; each is matched to a category
	/// through its categoryType.
	/// </summary>
	UIQuestListBase[] m_friendList;
	UIQuestListBase m_currentList = null;
	UIButton m_btnGPGSAchievement;

	string tryID;

	protected override void Init()
	{
		// m_toggleList doubles as the "already set up" flag, so the lookups and event wiring run
		// only once.
		if (m_toggleList == null)
		{
			base.Init();

			m_toggleList = transform.FindChild( "Anim/Content/Top/Buttons" ).GetComponentsInChildren<UIToggle>();
			m_friendList = transform.FindChild( "Anim/Content" ).GetComponentsInChildren<UIQuestListBase>( true );
			
			m_toggleNew = new UISprite[m_toggleList.Length];

			for( int i = 0; i < m_toggleList.Length; ++i ) {
				EventDelegate ed = new EventDelegate( this, "onClicked_Category" );
				// Each button passes its index, which onClicked_Category casts to EQuestType, so
				// the toggle order must match the enum order.
				ed.parameters[ 0 ] = new EventDelegate.Parameter( i );
				m_toggleList[ i ].GetComponent<UIButton>().onClick.Add( ed );
				m_toggleNew[i] = m_toggleList[i].transform.FindChild( "iconNew" ).GetComponent<UISprite>();
			}
			
			for( int i = 0; i < m_friendList.Length; ++i ) {
				m_friendList[ i ].Close();
			}

			m_btnGPGSAchievement = UITool.FindComponent<UIButton>( transform, "Anim/Base/btnGPGSAchievement" );
			EventDelegate.Add( m_btnGPGSAchievement.onClick, OnClickGPGSAchievement );
			m_btnGPGSAchievement.gameObject.SetActive( true );

		}
	}

	override internal void Activate( params object[] args )
	{
		base.Activate( args );

		// 퀘스트 가져오기
		SingletonBase<QuestManager>.Instance.Request_QuestList( WaitNetworkFinish );

		SingletonBase<GuideManager>.Instance.EndCheck();
	}

	protected override void CloseAction()
	{
		base.CloseAction();
		for( int i = 0; i < m_friendList.Length; ++i ) {
			m_friendList[ i ].Close();
		}
	}

	override internal void Deactivate()
	{
		if( IsActivate ) {
			// When MainQuestIDX is -1, a main quest request is sent before the window leaves.
			if( SingletonBase<QuestManager>.Instance.MainQuestIDX.Equals( -1 ) ) {
				SingletonBase<QuestManager>.Instance.Request_QuestMain();
			}

			SingletonBase<QuestManager>.Instance.CheckCompleteQuestCount();
			SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateNewMark();
		}

		base.Deactivate();
		// Calling Init here means m_friendList exists even if the window is deactivated before it
		// was ever set up.
		Init();

		for( int i = 0; i < m_friendList.Length; ++i ) {
			m_friendList[ i ].Release();
		}
	}

	public override void	OnClickBack()
	{
		if( isDisableBackButton ) {
			return;
		}
		isDisableBackButton = true;

		Close<UIQuestManager>();
	}

	public void	UpdateNewMark()
	{
		for( int i = 0; i < m_toggleNew.Length; ++i ) {
			// Tab i maps to EQuestType i, and its iconNew sprite shows when that type has at least
			// one completed quest.
			if( SingletonBase<QuestManager>.Instance.GetCompleteQuestCount( (Global.EQuestType)i ) > 0 ) {
				m_toggleNew[i].enabled = true;
			} else {
				m_toggleNew[i].enabled = false;
			}
			
		}
	}

	//---------------------------------------------------
	// private
	//---------------------------------------------------
	void WaitNetworkFinish( LitJson.JsonData jsonData, int errorCode )
	{
		// 초기화.
		for (int i = 0; i < m_friendList.Length; ++i)
		{
			m_friendList[i].SetList();
		}

		// The first load selects the first toggle and the daily list; later loads only reopen the
		// list that was already current.
		if( m_currentList == null) {
			m_toggleList[ 0 ].Set( true, true );
			SetCategory( Global.EQuestType.Daily );
		} else {
			OpenCurrentCategory();
		}

		UpdateNewMark();

		PlayAnim(true);
	}

	void	onClicked_Category( int _category )
	{
		SetCategory( (Global.EQuestType)_category );
	}

	void	SetCategory( Global.EQuestType type )
	{
		// Choosing the category that is already open does nothing. Otherwise the old list closes
		// before the new one opens.
		if( m_currentList == null || m_currentList.categoryType != type ) {
			UIQuestListBase ql = GetCategoryList( type );

			if( m_currentList != null ) {
				m_currentList.Close();
			}

			m_currentList = ql;
			OpenCurrentCategory();
		}
	}

	void OpenCurrentCategory()
	{
		if( m_currentList != null ) {
			m_currentList.Open();
		}
	}

	UIQuestListBase GetCategoryList( Global.EQuestType type )
	{
		// Returns the first list whose category matches, or null if none does, in which case
		// OpenCurrentCategory opens nothing.
		UIQuestListBase ql = null;
		for( int i = 0; i < m_friendList.Length; ++i ) {
			if( m_friendList[ i ].categoryType== type ) {
				ql = m_friendList[ i ];
				break;
			}
		}

		return ql;
	}

	void	OnClickGPGSAchievement()
	{
		if( GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() ) {
			GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
		} else {
			JalroRio.GlobalBase<UserDataManager>.Instance.GetPlatformID( Global.LOGIN_PLATFORM.Google , ResponseGetIdPlayServices );
		}
	}

	void ResponseGetIdPlayServices( bool isSuccess , string pUserID )
	{
		if(isSuccess)
		{
			// When a Google account is already linked, achievements show only if the signed-in ID
			// matches it; otherwise the player is signed out and a popup appears.
			if( UserDataManager.Instance.platforms.ContainsKey( Global.LOGIN_PLATFORM.Google ) )
			{
				if(!UserDataManager.Instance.platforms[Global.LOGIN_PLATFORM.Google].user_id.Equals(pUserID))
				{
					GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
					PopupManager.instance.AddPopup( 181001 , 10170048 , PopupManager.POPUPTYPE.OK , null , null , true , UIBackgroundControl.EBackground_Type.COMMON );
				}
				else
				{
					GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
				}
			}
			else
			{
				// Stored so that the join-check and link callbacks, which receive only the server
				// reply, can still use the ID.
				tryID = pUserID;
				JalroRio.GlobalBase<UserDataManager>.Instance.RequestJoinCheck( tryID , Global.LOGIN_PLATFORM.Google , OnRequestJoinCheckPlayService );
			}
		}
	}
	
	void OnRequestJoinCheckPlayService( LitJson.JsonData jsonData , int errorCode )
	{
		if( GlobalFunction.IsSuccess( jsonData, errorCode ) ) {
			string u_idx = string.Empty;
			ConvertJson.To( jsonData, "u_idx" , ref u_idx );

			// An empty u_idx means no account owns this Google ID, so it gets linked to this one.
			// This account's own index just records the ID, and any other index signs out and
			// shows a popup.
			if( string.IsNullOrEmpty( u_idx ) ) { //데이타가 없다 = 처음아이디
				JalroRio.GlobalBase<UserDataManager>.Instance.RequestPlatformLink( tryID , Global.LOGIN_PLATFORM.Google , OnRequestPlatformLink );
			} else if( UserDataManager.Instance.User_IDX.Equals( u_idx ) ) {
				UserDataManager.Instance.User_ID = tryID;
				UserDataManager.Instance.Platform = Global.LOGIN_PLATFORM.Google;
			} else {
				GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
				PopupManager.instance.AddPopup( 181001 , 10170047 , PopupManager.POPUPTYPE.OK , null , null , true , UIBackgroundControl.EBackground_Type.COMMON );
			}
		}
	}
	


	void OnRequestPlatformLink( LitJson.JsonData jsonData , int errorCode )
	{
		if( GlobalFunction.IsSuccess( jsonData, errorCode ) )  {
			UserDataManager.Instance.UpdatePlatforms( jsonData );
			UISystemMessage.ShowText( 30000312 );

			UserDataManager.Instance.User_ID = tryID;
			UserDataManager.Instance.Platform = Global.LOGIN_PLATFORM.Google;
			GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
	}

}
