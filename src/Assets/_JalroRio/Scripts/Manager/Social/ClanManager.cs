/*
 * Sends the client's clan requests to the server and routes each reply back to the caller. Each
 * public Request method first registers the caller's callback through SetDelegate, builds a base
 * packet, adds fields such as the player's own clan index, and sends it with a response handler.
 * The handlers either refresh user data and the money display, or just pass the reply through;
 * every handler ends by calling OnDelegate_Request. A per-clan cache and three timed lists
 * (ranking, recommendations, board posts) let repeated requests be answered from memory instead of
 * the server.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using JalroRio;


public class ClanManager : GlobalBase<ClanManager>
{
	/// <summary>
	/// Single handler shared by every request in this class; it is created lazily by SetDelegate
	/// and is what OnDelegate_Request forwards replies to.
	/// </summary>
	private ReceiveHandler	m_receiveHandler;

	//==================================================================================================
	class Data
	{
		/// <summary>
		/// Created on the first UpdateData call, so it is never null for an entry that came through
		/// UpdateClanInfo.
		/// </summary>
		UsersClanData.ClanInfoBase	m_clanInfo;
		int							m_ranking;

		/// <summary>
		/// Local time of the last UpdateData call; only IsRequestData reads it.
		/// </summary>
		System.DateTime		m_receiveTime;
		/// <summary>
		/// Sticky flag: once a detailed reply has been stored it stays true, even if later list
		/// replies pass false.
		/// </summary>
		bool				m_isDetail;

		public UsersClanData.ClanInfoBase ClanInfoData{ get{ return m_clanInfo; } }
		public int Ranking{ get{ return m_ranking; } }

		/// <summary>
		/// Tells RequestClanSearchInfo whether it must ask the server again instead of reusing this
		/// entry.
		/// </summary>
		public bool IsRequestData
		{
			get
			{
				// Entries filled only from ranking, search or recommend lists never count as
				// detailed, so they always trigger a request.
				if( m_isDetail.Equals( false ) )
					return true;

				// The offset added is zero minutes, so a detailed entry counts as current only
				// while the local clock has not moved past the stored receive time.
				return ( m_receiveTime.AddMinutes( 0 ).Ticks < System.DateTime.Now.Ticks );
			}
		}

		//--------------------------------------------------------------------------------------------------
		public Data()
		{
		}
		//--------------------------------------------------------------------------------------------------
		public void UpdateData( JsonData jsonData, bool isDetailInfo )
		{
			if( m_clanInfo == null )
				m_clanInfo = new UsersClanData.ClanInfoBase();

			// Keeps a true flag true; for example, a detailed reply followed by a ranking-list
			// reply leaves m_isDetail true.
			m_isDetail		= ( m_isDetail )? true : isDetailInfo;
			m_receiveTime	= System.DateTime.Now;

			// The same JSON object supplies both the ranking and the clan info fields.
			ConvertJson.ToInt32( jsonData, "ranking", ref m_ranking );
			
			m_clanInfo.UpdateData( jsonData );
		}
	}
	//==================================================================================================
	Dictionary<int, Data> m_dicClanInfo = new Dictionary<int, Data>();

	//--------------------------------------------------------------------------------------------------
	public UsersClanData.ClanInfoBase GetClanInfo( int clan_idx )
	{
		// Returns null for any clan that no list or detail reply has cached yet.
		if( m_dicClanInfo.ContainsKey( clan_idx ) )
			return m_dicClanInfo[ clan_idx ].ClanInfoData;

		return null;
	}

	//--------------------------------------------------------------------------------------------------
	public int GetClanRanking( int clan_idx )
	{
		if( m_dicClanInfo.ContainsKey( clan_idx ) )
			return m_dicClanInfo[ clan_idx ].Ranking;

		// Zero stands for both a clan that is not cached and a cached ranking of zero.
		return 0;
	}

	//--------------------------------------------------------------------------------------------------
	public void	SetDelegate( System.Action<JsonData, int> del )
	{
		if( m_receiveHandler == null )
		{
			m_receiveHandler = new ReceiveHandler();
		}

		m_receiveHandler.SetDelegate( del );
	}

	/// <summary>
	/// Does nothing until SetDelegate has created the handler.
	/// </summary>
	public void OnDelegate_Request( JsonData jsonData, int errorCode )
	{
		if( m_receiveHandler != null )
		{
			m_receiveHandler.OnDelegate_Request( jsonData, errorCode );
		}
	}


	//--------------------------------------------------------------------------------------------------
	// 길드 공지 수정
	public void RequestClanNoticeEdit( string notice, System.Action<JsonData, int> del )
	{
		// Replies go through OnResponse_Cummon, which refreshes user data and the money display on
		// success.
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "notice", notice );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/notice/edit", packet, OnResponse_Cummon );
	}

	//--------------------------------------------------------------------------------------------------
	// 길드 적치물 얻기
	public void RequestClanResourceGet( int slot_num, System.Action<JsonData, int> del )
	{
		// Uses the pass-through handler, so the caller must apply any changes in the reply itself.
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "slot_num", slot_num );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/resource/get", packet, OnResponse_CummonJustCallBack );
	}

	//--------------------------------------------------------------------------------------------------
	// 길드 버프 발동
	public void RequestClanBuffEnable( int slot_num, System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "slot_num", slot_num );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/buff/enable", packet, OnResponse_Cummon );
	}


	//--------------------------------------------------------------------------------------------------
	// 길드 정보 요청
	public void RequestClanInfo( System.Action<JsonData, int> del )
	{
		// The delegate is set before the check so the no-clan case below can still report to the
		// caller.
		SetDelegate( del );
		
		// A clan index of 0 means the player has no clan; the caller gets a null reply with error
		// code -1 and no request is sent.
		if( 0 == GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx )
		{
			OnDelegate_Request( null, -1 );
			return;
		}

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/info", packet, OnResponse_Cummon );
	}

	/// <summary>
	/// Unlike most requests here, this one takes the clan index from the caller rather than from
	/// the player's own clan.
	/// </summary>
	public void RequestClanUserList( int clan_idx, System.Action<JsonData, int> del )
	{
		SetDelegate( del );
		
		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", clan_idx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/user", packet, OnResponse_Cummon );
	}




	//--------------------------------------------------------------------------------------------------
	// 길드 가입
	public void RequestClanJoin( int clan_idx, bool overwrite, System.Action<JsonData, int> del )
	{
		// Blocks joining while the rejoin cooldown is still running; SetDelegate is never reached,
		// so the caller's callback is not invoked.
		if( GlobalBase<UserDataManager>.Instance.users.Clan_Re_Join_Time > GlobalBase<TimeManager>.Instance.ServerTime )
		{
			// Remaining seconds shown in the message; for example, a rejoin time of 1000 against a
			// server time of 940 gives 60.
			int remainTime = ( int )( GlobalBase<UserDataManager>.Instance.users.Clan_Re_Join_Time - GlobalBase<TimeManager>.Instance.ServerTime );
			UISystemMessage.ShowText( 90002011, remainTime );
			return;
		}


		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", clan_idx );
		// The server expects the flag as "Y" or "N" rather than a boolean.
		packet.Add( "overwrite_yn", ( ( overwrite )? "Y" : "N" ) );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/join", packet, OnResponse_CummonJustCallBack );
	}

	//--------------------------------------------------------------------------------------------------
	// 인기마을 리스트에 표시되고 클릭해서 들어가는 마을방문 처리
	public void RequestClanVisit( string target_idx, System.Action<JsonData, int> del )
	{
		// Handled entirely by SocialManager, so this class's ReceiveHandler is not involved.
		GlobalBase<SocialManager>.Instance.Request_VisitTown( target_idx, del );
	}

	//--------------------------------------------------------------------------------------------------
	// 길드생성
	public void RequestClanCreate( string clanName, string clanNotice, int joinCondition, int joinType, int clanMark, int needRuby, System.Action<JsonData, int> del )
	{
		// Same rejoin cooldown check as RequestClanJoin: creating a clan is blocked until it ends.
		if( GlobalBase<UserDataManager>.Instance.users.Clan_Re_Join_Time > GlobalBase<TimeManager>.Instance.ServerTime )
		{
			int remainTime = ( int )( GlobalBase<UserDataManager>.Instance.users.Clan_Re_Join_Time - GlobalBase<TimeManager>.Instance.ServerTime );
			UISystemMessage.ShowText( 90002011, remainTime );
			return;
		}


		SetDelegate( del );
		
		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_name",            clanName );
		packet.Add( "introduce",            clanNotice );
		packet.Add( "condition",            joinCondition );
		// Only a join type of exactly 1 sends "Y"; any other value sends "N".
		packet.Add( "auto_join_yn",         ( ( joinType == 1 )? "Y" : "N" ) );
		packet.Add( "mark",                 clanMark );
		// The flag follows the cost: a needRuby of 0 or less sends "N", while 50 sends "Y";
		// need_ruby itself is sent unchanged.
		packet.Add( "cash_yn",              ( ( needRuby <= 0 )? "N" : "Y" ) );
		packet.Add( "need_ruby",            needRuby );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/create", packet, OnResponse_CummonJustCallBack );
	}



	////////////////////////////////////////////////////////////////////////////////////////////////////////

	//--------------------------------------------------------------------------------------------------
	// 길드 순위 검색
	const int				kWaitTime_ClanSearchRank = 10;
	/// <summary>
	/// Holds the clan indexes from the last ranking reply in server order; it is created lazily by
	/// the property below with a 10-unit wait.
	/// </summary>
	WaitRequester<int>		m_waitRequester_ClanSearchRank;
	public WaitRequester<int> WaitRequester_ClanSearchRank{ get { 
		if( null == m_waitRequester_ClanSearchRank )
		{
			m_waitRequester_ClanSearchRank = new WaitRequester<int>();
			// The wait time is supplied as a method rather than a value, so this field is assigned
			// a method group.
			m_waitRequester_ClanSearchRank.WaitTime = WaitTimeClanSearchRank;
		}
		return m_waitRequester_ClanSearchRank; 
	} }
	//--------------------------------------------------------------------------------------------------
	int WaitTimeClanSearchRank()
	{
		return kWaitTime_ClanSearchRank;
	}
	/// <summary>
	/// Returns the indexes stored by OnResponseClanRanking; look up each one's details with
	/// GetClanInfo and GetClanRanking.
	/// </summary>
	public List<int> GetClanSearchRank()
	{
		return WaitRequester_ClanSearchRank.GetData();
	}

	//--------------------------------------------------------------------------------------------------
	// 길드 추천마을 리스트
	const int				kWaitTime_ClanSearchRecommend = 10;
	/// <summary>
	/// Same pattern as the ranking requester, but it holds the clan indexes from the last
	/// recommendation reply.
	/// </summary>
	WaitRequester<int>		m_waitRequester_ClanSearchRecommend;
	public WaitRequester<int> WaitRequester_ClanSearchRecommend{ get { 
		if( null == m_waitRequester_ClanSearchRecommend )
		{
			m_waitRequester_ClanSearchRecommend = new WaitRequester<int>();
			m_waitRequester_ClanSearchRecommend.WaitTime = WaitTimeClanSearchRecommend;
		}
		return m_waitRequester_ClanSearchRecommend; 
	} }
	//--------------------------------------------------------------------------------------------------
	int WaitTimeClanSearchRecommend()
	{
		return kWaitTime_ClanSearchRecommend;
	}
	public List<int> GetClanSearchRecommend()
	{
		return WaitRequester_ClanSearchRecommend.GetData();
	}




	//--------------------------------------------------------------------------------------------------
	// 길드 순위 검색
	public void RequestClanRanking( System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		// While the wait period runs, the caller gets a null reply with error code 0 and should
		// read the stored list via GetClanSearchRank.
		if( WaitRequester_ClanSearchRank.IsCanRequest.Equals( false ) )
		{
			OnDelegate_Request( null, 0 );
			return;
		}
		
		
		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		SingletonBase<RequestHandler>.Instance.Request( "/clan/ranking", packet, OnResponseClanRanking );

	}
	//--------------------------------------------------------------------------------------------------
	void OnResponseClanRanking( JsonData jsonData, int errorCode )
	{
		// The list is cleared before the success check, so a failed reply leaves it empty.
		WaitRequester_ClanSearchRank.Clear();

		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) &&
			jsonData.Keys.Contains( "clan_list" ) )
		{
			for( int i = 0; i < jsonData[ "clan_list" ].Count; i ++ )
			{
				// Cached as non-detailed, so a later RequestClanSearchInfo for these clans still
				// goes to the server.
				UpdateClanInfo( jsonData[ "clan_list" ][ i ], false );



				// The index is parsed again here so the timed list keeps the server's order next
				// to the cache keyed by index.
				int clan_idx = 0;
				ConvertJson.ToInt32( jsonData[ "clan_list" ][ i ], "clan_idx", ref clan_idx ); 
				WaitRequester_ClanSearchRank.Add( clan_idx );
			}
		}

		OnDelegate_Request( jsonData, errorCode );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드 검색
	public void RequestClanSearch( string clanName, int page, System.Action<JsonData, int> del )
	{
		SetDelegate( del );
		
		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_name", clanName );
		packet.Add( "cur_page", page );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/search", packet, OnResponseClanSearch );

	}
	//--------------------------------------------------------------------------------------------------
	void OnResponseClanSearch( JsonData jsonData, int errorCode )
	{
		// Search results only fill the clan cache; no index list is kept, so the caller reads the
		// order from the reply itself.
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) &&
			jsonData.Keys.Contains( "clan_list" ) )
		{
			for( int i = 0; i < jsonData[ "clan_list" ].Count; i ++ )
			{
				UpdateClanInfo( jsonData[ "clan_list" ][ i ], false );
			}
		}

		OnDelegate_Request( jsonData, errorCode );
	}


	//--------------------------------------------------------------------------------------------------
	// 길드 추천마을 리스트
	public void RequestClanRecommend( System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		// A null reply with error code 0 tells the caller to use GetClanSearchRecommend instead of
		// the reply.
		bool isRequest = WaitRequester_ClanSearchRecommend.IsCanRequest;
		if( isRequest.Equals( false ) )
		{
			OnDelegate_Request( null, 0 );
			return;
		}




		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
		// The town hall level is sent with the request; the town hall object is read from
		// ObjectManager at send time.
		ObjectBuilding townHall = SingletonBase<ObjectManager>.Instance.Get_TownHall();

		packet.Add( "townhall_level", townHall.Level );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/recommend", packet, OnResponseClanRecommend );

	}
	//--------------------------------------------------------------------------------------------------
	void OnResponseClanRecommend( JsonData jsonData, int errorCode )
	{
		// As with ranking, clearing happens before the success check, so a failed reply empties
		// the list.
		WaitRequester_ClanSearchRecommend.Clear();

		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) &&
			jsonData.Keys.Contains( "clan_list" ) )
		{
			for( int i = 0; i < jsonData[ "clan_list" ].Count; i ++ )
			{
				UpdateClanInfo( jsonData[ "clan_list" ][ i ], false );


				int clan_idx = 0;
				ConvertJson.ToInt32( jsonData[ "clan_list" ][ i ], "clan_idx", ref clan_idx ); 
				WaitRequester_ClanSearchRecommend.Add( clan_idx );
			}
		}

		OnDelegate_Request( jsonData, errorCode );
	}


	//--------------------------------------------------------------------------------------------------
	// 길드 정보 열람
	public void RequestClanSearchInfo( int clan_idx, System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		// A clan that is not cached yet is always requested; a cached one is skipped only while
		// IsRequestData is false.
		if( m_dicClanInfo.ContainsKey( clan_idx ) )
		{
			if( m_dicClanInfo[ clan_idx ].IsRequestData.Equals( false ) )
			{
				// A null reply with error code 0 means the caller should read GetClanInfo for this
				// clan.
				OnDelegate_Request( null, 0 );
				return;
			}
		}

	
		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", clan_idx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/search/info", packet, OnResponseClanSearchInfo );
	}
	//--------------------------------------------------------------------------------------------------
	void OnResponseClanSearchInfo( JsonData jsonData, int errorCode )
	{
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) &&
			jsonData.Keys.Contains( "clan_detail" ) )
		{
			// Stored as detailed, which marks the entry so IsRequestData can later report it as
			// current.
			UpdateClanInfo( jsonData[ "clan_detail" ], true );
		}

		OnDelegate_Request( jsonData, errorCode );
	}



	//--------------------------------------------------------------------------------------------------
	public void RequestClanLab( System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/lab", packet, OnResponse_Cummon );
	}

	//--------------------------------------------------------------------------------------------------
	public void RequestClanLabEnable( int slot_num, System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "slot_num", slot_num );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/lab/enable", packet, OnResponse_Cummon );
	}

	//--------------------------------------------------------------------------------------------------
	public void RequestClanLabUpgrade( int slot_num, System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "slot_num", slot_num );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/lab/upgrade", packet, OnResponse_Cummon );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드 게시판 요청
	const int				kWaitTime_Board = 10;
	/// <summary>
	/// Holds the board posts from the last select or write reply; it uses the same lazy creation
	/// and 10-unit wait as the other requesters.
	/// </summary>
	WaitRequester<ClanBoardData>	m_waitRequester_ClanBoard;
	public WaitRequester<ClanBoardData> WaitRequester_ClanBoard{ get { 
		if( null == m_waitRequester_ClanBoard )
		{
			m_waitRequester_ClanBoard = new WaitRequester<ClanBoardData>();
			m_waitRequester_ClanBoard.WaitTime = WaitTimeBoard;
		}
		return m_waitRequester_ClanBoard; 
	} }
	//--------------------------------------------------------------------------------------------------
	int WaitTimeBoard()
	{
		return kWaitTime_Board;
	}
	public List<ClanBoardData> GetClanBoard()
	{
		return WaitRequester_ClanBoard.GetData();
	}


	//--------------------------------------------------------------------------------------------------
	public class ClanBoardData
	{
		//------------------------------
		public int				idx;
		/// <summary>
		/// Kept as a string, matching the quoted value in the sample.
		/// </summary>
		public string			u_idx;
		public string			user_name;
		public string			comment;
		/// <summary>
		/// A whole-number timestamp taken straight from the JSON.
		/// </summary>
		public int				reg_time;
		// [
		//     {
		//         "idx": 1,
		//         "u_idx": "0000",
		//         "user_name": "test_name",
		//         "comment": "ads",
		//         "reg_time": 1580895483
		//     }
		// ]
		//------------------------------

		//--------------------------------------------------------------------------------------------------
		public void UpdateData( JsonData jsonClanBoardData )
		{
			ConvertJson.ToInt32( jsonClanBoardData, "idx", ref idx );
			ConvertJson.ToString( jsonClanBoardData, "u_idx", ref u_idx );
			ConvertJson.ToString( jsonClanBoardData, "user_name", ref user_name );
			ConvertJson.ToString( jsonClanBoardData, "comment", ref comment );
			ConvertJson.ToInt32( jsonClanBoardData, "reg_time", ref reg_time );
		}
	}

	//--------------------------------------------------------------------------------------------------
	public void Request_ClanBoardSelect( System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		// While the wait period runs, the board is not fetched again and the caller gets a null
		// reply with error code 0; read GetClanBoard instead.
		if( WaitRequester_ClanBoard.IsCanRequest.Equals( false ) )
		{
			OnDelegate_Request( null, 0 );
			return;
		}


		

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );


		SingletonBase<RequestHandler>.Instance.Request( "/clan/bbs/select", packet, OnResponse_ClanBoardSelect );
	}
	//--------------------------------------------------------------------------------------------------
	void OnResponse_ClanBoardSelect( JsonData jsonData, int errorCode )
	{
		// Cleared even when the reply fails, so an error leaves the board list empty.
		WaitRequester_ClanBoard.Clear();

		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
		{
			// User data is refreshed from the whole reply before the posts are parsed.
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			if( jsonData != null &&
				jsonData.Keys.Contains( "bbs_list" ) )
			{
				JsonData jsonBoard = jsonData[ "bbs_list" ];
				for( int i = 0; i < jsonBoard.Count; i++ )
				{
					// A new object is built for each post, so stored entries are never shared
					// between replies.
					ClanBoardData data = new ClanBoardData();
					data.UpdateData( jsonBoard[ i ] );
					WaitRequester_ClanBoard.Add( data );
				}
			}
		}

		OnDelegate_Request( jsonData, errorCode );
	}

	//--------------------------------------------------------------------------------------------------
	// 길드 게시판 담장하기
	public void Request_ClanBoardWrite( string comment, System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "comment", comment );


		// Writing has its own response handler because the reply also carries the updated board.
		SingletonBase<RequestHandler>.Instance.Request( "/clan/bbs/write", packet, OnResponse_ClanBoardWrite );
	}
	//--------------------------------------------------------------------------------------------------
	void OnResponse_ClanBoardWrite( JsonData jsonData, int errorCode )
	{
		// The board is rebuilt from the write reply; if that reply has no "bbs_list", the list
		// stays empty.
		WaitRequester_ClanBoard.Clear();

		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
		{
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );

			if( jsonData != null &&
				jsonData.Keys.Contains( "bbs_list" ) )
			{
				JsonData jsonBoard = jsonData[ "bbs_list" ];
				for( int i = 0; i < jsonBoard.Count; i++ )
				{
					ClanBoardData data = new ClanBoardData();
					data.UpdateData( jsonBoard[ i ] );
					WaitRequester_ClanBoard.Add( data );
				}
			}
		}

		OnDelegate_Request( jsonData, errorCode );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드 자원 기부 하기
	public void RequestClanDonationResource( int donation_idx, System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "donation_idx", donation_idx );


		SingletonBase<RequestHandler>.Instance.Request( "/clan/donation/resource", packet, OnResponse_Cummon );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드 특수 유닛 기부 하기
	public void RequestClanDonationMinion( List<int> minions, System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		// The list object is put into the packet as it is; turning it into the request body is
		// left to RequestHandler.
		packet.Add( "minions", minions );


		SingletonBase<RequestHandler>.Instance.Request( "/clan/donation/minion", packet, OnResponse_Cummon );
	}





	//--------------------------------------------------------------------------------------------------
	public void RequestClanBattleLobby( System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/war/lobby", packet, OnResponse_Cummon );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드공성 : 새로운 길드 찾기
	public void RequestClanWarTargetMatch( System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/war/target_match", packet, OnResponse_CummonJustCallBack );
	}



	//--------------------------------------------------------------------------------------------------
	// 길드공성 : 전투시작
	public void RequestClanWarStart( System.Action<JsonData, int> del )
	{
		// The request is dropped silently unless a war stage is in progress; no callback is
		// registered or called.
		bool isStageing = Clan.ClanFunction.GetWar_Stageing();

		if( isStageing.Equals( false ) )
			return;


		int currentStageNum = Clan.ClanFunction.GetWar_ClearStage();

		// Twenty cleared stages is the last stage, so nothing more is sent at that point.
		if( 20 <= currentStageNum )
			return;


		SetDelegate( del );

		// Requests the stage after the last cleared one; for example, 3 cleared sends stage_num 4,
		// and 19 cleared sends 20.
		currentStageNum ++ ;

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );
		packet.Add( "stage_num", currentStageNum );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/war/start", packet, OnResponse_ClanWarStart );
	}


	//--------------------------------------------------------------------------------------------------
	// 길드공성 : 재도전
	public void RequestClanWarRetry( System.Action<JsonData, int> del )
	{
		SetDelegate( del );

		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );

		SingletonBase<RequestHandler>.Instance.Request( "/clan/war/retry", packet, OnResponse_Cummon );
	}

	//--------------------------------------------------------------------------------------------------
	void OnResponse_ClanWarStart( JsonData jsonData, int errorCode )
	{
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
		{
			// On success the user data and money display are refreshed before the scene change, so
			// the battle scene starts with current values.
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );
			UIUserResouce_Manager.instance.UpdateMoney();


			JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.Retention( "R_BAT_CLAN" );
			// The scene change happens before the caller's callback runs.
			GlobalBase<GameMain>.Instance.ChangeScene( GameMain.SCENE.BATTLE_CLAN_RECON );
		}
		
		OnDelegate_Request( jsonData, errorCode );
	}




	//--------------------------------------------------------------------------------------------------
	// 길드공성 : 보상 수령
	public void RequestClanWarReward( System.Action<JsonData, int> del )
	{
		SetDelegate( del );


		Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

		packet.Add( "clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx );


		SingletonBase<RequestHandler>.Instance.Request( "/clan/war/reward", packet, OnResponse_Cummon );
	}



	//--------------------------------------------------------------------------------------------------
	void OnResponse_Cummon( JsonData jsonData, int errorCode )
	{
		// On success the reply's user data is applied and the money display refreshed; the caller
		// is notified whether or not it succeeded.
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
		{
			GlobalBase<UserDataManager>.Instance.UpdateData( jsonData );
			UIUserResouce_Manager.instance.UpdateMoney();
		}

		OnDelegate_Request( jsonData, errorCode );
	}

	//--------------------------------------------------------------------------------------------------
	void OnResponse_CummonJustCallBack( JsonData jsonData, int errorCode )
	{
		OnDelegate_Request( jsonData, errorCode );
	}

	/// <summary>
	/// Adds or updates the cache entry keyed by the clan index read from the given JSON object.
	/// </summary>
	void UpdateClanInfo( JsonData jsonData, bool isDetail )
	{
		int clan_idx = 0;
		ConvertJson.ToInt32( jsonData, "clan_idx", ref clan_idx );

		if( m_dicClanInfo.ContainsKey( clan_idx ).Equals( false ) )
		{
			// A new entry is made on first sight; later replies for the same index update that
			// entry, so a detailed flag carries over.
			m_dicClanInfo.Add( clan_idx, new Data() );
		}

		m_dicClanInfo[ clan_idx ].UpdateData( jsonData, isDetail );
	}
}
