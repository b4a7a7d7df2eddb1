/*
 * Runs the friend features: list, search, request, accept, delete, cancel, sending and claiming
 * friend points, and visiting another user's town, plus the lobby balloon that shows unclaimed
 * points. Each request method first registers the caller's callback on the one shared
 * ReceiveHandler through SetDelegate, then posts to the server through RequestHandler. The
 * matching OnResponse_ method passes successful data to UserDataManager, stores list results in
 * that category's WaitRequester, and finally fires OnDelegate_Request so the caller sees the
 * result. The balloon cycle runs BallonEntrance, BallonArrived, BallonLeave, then BallonLeaved,
 * driven by the fp_cnt and fp_cnt_me counts. SetPortTransform must run before the balloon is
 * shown.
 */
using System;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;
using LitJson;
using Global;
using Friend;

public class SocialManager : GlobalBase<SocialManager> {

    #region Type Declarations : Enum

    /// <summary>
    /// Picks the cached list and server endpoint for a list request. FRIEND_LIST and
    /// FRIEND_MANAGE_LIST share one requester and one endpoint. NONE maps to no requester, so list
    /// calls with it report (null, 0).
    /// </summary>
    public enum Category_Type
    {
        FRIEND_LIST,
        SEND_REQUEST_LIST,
        RECEIVE_REQUEST_LIST,
        RECOMMEND,
        FRIEND_MANAGE_LIST, ///< 친구 관리 리스트
        NONE
    }

    #endregion

    #region Public : Variables

    // portpositon to balloon offset
    public Vector3 entranceOffset = new Vector3(100, 0, 0);
    // balloon movement duration
    public float entranceTime = 6f;

    #endregion

    #region Private : Variables

    /// <summary>
    /// Set in Awake, and used as the parent of every spawned balloon.
    /// </summary>
    private Transform tr;
    /// <summary>
    /// The balloon currently taken from UnitPool, or null when none is out.
    /// </summary>
    private Transform balloonTransform;
    /// <summary>
    /// The "PortPosition" child found by SetPortTransform, where the balloon stops. BallonEntrance
    /// reads its position with no null check.
    /// </summary>
    private Transform portTransform;

    /// <summary>
    /// Friend point counts set by UpdateData from the server. While either count is above zero the
    /// balloon stays in the lobby. A successful claim sets the matching count to 0 locally.
    /// </summary>
    private int fp_cnt;
    private int fp_cnt_me;
    private int friend_receive_cnt;

    /// <summary>
    /// Created lazily by TargetFriendInfo. The Request_ methods read this field directly, not
    /// through the property.
    /// </summary>
    private Friend.FriendInfo targetFriendInfo;

    /// <summary>
    /// Wait values for the requesters: the friend list gets 1, and the send, receive and recommend
    /// lists get 10. The WaitTime setters receive the wrapper methods below, not these numbers.
    /// </summary>
    private const int kWaitTime_FriendListRecommend = 1;
    private const int kWaitTime_FriendRecommend = 10;

    /// <summary>
    /// One cache per list category. Each is created on first use by its property, so go through the
    /// properties rather than these fields.
    /// </summary>
    private WaitRequester<Friend.FriendData> m_waitRequester_Friend;
    private WaitRequester<Friend.FriendData> m_waitRequester_FriendSend;
    private WaitRequester<Friend.FriendData> m_waitRequester_FriendReceive;
    private WaitRequester<Friend.FriendData> m_waitRequester_FriendRecommend;

    /// <summary>
    /// Shared by every request in this class. It is created by SetDelegate and fired by
    /// OnDelegate_Request.
    /// </summary>
    private ReceiveHandler m_receiveHandler;

    #endregion

    #region Public : Properties

    public int FP_Cnt
    {
        get { return fp_cnt; }
    }

    public int FP_Cnt_Me
    {
        get { return fp_cnt_me; }
    }

    public int Friend_Receive_Cnt
    {
        get { return friend_receive_cnt; }
        set { friend_receive_cnt = value; }
    }

    /// <summary>
    /// Read again from the constant table on every access, so nothing is cached here.
    /// </summary>
    public static int FriendMaxCount
    {
        get { return GlobalFunction.GetConstValue("DEF_FRIEND_CNT"); }
    }

    public static int FriendDailyDelCount
    {
        get { return GlobalFunction.GetConstValue("DEF_FRIEND_DAILY_DEL_CNT"); }
    }

    /// <summary>
    /// Never returns null, because it creates an empty FriendInfo on first access.
    /// </summary>
    public Friend.FriendInfo TargetFriendInfo
    {
        get
        {
            if (targetFriendInfo == null)
            {
                targetFriendInfo = new Friend.FriendInfo();
            }

            return targetFriendInfo;
        }
    }

    /// <summary>
    /// 친구 목록 요청 Requester
    /// </summary>
    public WaitRequester<Friend.FriendData> WaitRequester_Friend
    {
        get
        {
            if (m_waitRequester_Friend == null)
            {
                m_waitRequester_Friend = new WaitRequester<Friend.FriendData>();
                // Assigned only once, when the requester is created. Later changes to the
                // constants would not reach an existing requester.
                m_waitRequester_Friend.WaitTime = WaitTimeFriendListRecommend;
            }

            return m_waitRequester_Friend;
        }
    }

    /// <summary>
    /// 친구 요청(보낸) 목록 요청 Requester
    /// </summary>
    public WaitRequester<Friend.FriendData> WaitRequester_FriendSend
    {
        get
        {
            if (m_waitRequester_FriendSend == null)
            {
                m_waitRequester_FriendSend = new WaitRequester<Friend.FriendData>();
                m_waitRequester_FriendSend.WaitTime = WaitTimeFriendRecommend;
            }

            return m_waitRequester_FriendSend;
        }
    }

    /// <summary>
    /// 친구 요청(받은) 목록 요청 Requester
    /// </summary>
    public WaitRequester<Friend.FriendData> WaitRequester_FriendReceive
    {
        get
        {
            if (m_waitRequester_FriendReceive == null)
            {
                m_waitRequester_FriendReceive = new WaitRequester<Friend.FriendData>();
                m_waitRequester_FriendReceive.WaitTime = WaitTimeFriendRecommend;
            }

            return m_waitRequester_FriendReceive;
        }
    }

    /// <summary>
    /// 친구 추천 목록 요청 Requester
    /// </summary>
    public WaitRequester<Friend.FriendData> WaitRequester_FriendRecommend
    {
        get
        {
            if (m_waitRequester_FriendRecommend == null)
            {
                m_waitRequester_FriendRecommend = new WaitRequester<Friend.FriendData>();
                m_waitRequester_FriendRecommend.WaitTime = WaitTimeFriendRecommend;
            }

            return m_waitRequester_FriendRecommend;
        }
    }
    
    #endregion

    /// <summary>
    /// Maps a category to its requester. FRIEND_MANAGE_LIST reuses the friend list cache, and NONE
    /// or any unlisted value gives null.
    /// </summary>
    private WaitRequester<Friend.FriendData> GetRequester(Category_Type category_type)
    {
        switch (category_type)
        {
            case Category_Type.FRIEND_LIST:
            case Category_Type.FRIEND_MANAGE_LIST:
                return WaitRequester_Friend;
            case Category_Type.SEND_REQUEST_LIST:
                return WaitRequester_FriendSend;
            case Category_Type.RECEIVE_REQUEST_LIST:
                return WaitRequester_FriendReceive;
            case Category_Type.RECOMMEND:
                return WaitRequester_FriendRecommend;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the list cached by the last response for this category, or null for NONE.
    /// </summary>
    public List<Friend.FriendData> GetDataList(SocialManager.Category_Type category_type)
    {
        WaitRequester<Friend.FriendData> requester = GetRequester(category_type);
        if (requester != null)
        {
            return requester.GetData();
        }

        return null;
    }

    private int WaitTimeFriendListRecommend()
    {
        return kWaitTime_FriendListRecommend;
    }

    private int WaitTimeFriendRecommend()
    {
        return kWaitTime_FriendRecommend;
    }

    void Awake()
    {
        tr = transform;
    }

    /// <summary>
    /// Searches the whole hierarchy under worldTransform for a child named "PortPosition".
    /// </summary>
    public void SetPortTransform(Transform worldTransform)
    {
        portTransform = GlobalFunction.RecursiveFindChildTransform(worldTransform, "PortPosition");
    }

    /// <summary>
    /// Does nothing when both counts are 0. If the balloon already sits at the port, it only fires
    /// the arrival step again. Otherwise it replaces any old balloon with a new pooled one, starts
    /// it at port + entranceOffset and tweens it in. Example: with the port at (0,0,0) and the
    /// default offset, the balloon starts at (100,0,0) and reaches the port after 6 seconds.
    /// </summary>
    public void BallonEntrance()
    {
        if (FP_Cnt > 0 || FP_Cnt_Me > 0)
        {
            if (balloonTransform != null && balloonTransform.position == portTransform.position)
            {
                BallonArrived();
            }
            else
            {
                if (balloonTransform != null)
                {
                    UnitPool.Instance.ReturnSpawned(balloonTransform);
                }

                balloonTransform = UnitPool.Instance.RequestSpawn("unit_balloon", tr);
                // Local values are reset first because the pooled object's earlier use may have
                // left a transform on it. The world position is then set from the port.
                balloonTransform.localPosition = Vector3.zero;
                balloonTransform.localRotation = Quaternion.identity;
                balloonTransform.localScale = Vector3.one;

                balloonTransform.position = portTransform.position + entranceOffset;
                LeanTween.move(balloonTransform.gameObject, portTransform.position, entranceTime).setOnComplete(BallonArrived);
            }
        }
    }

    /// <summary>
    /// Gives the balloon to the HUD so it can show the points waiting to be gathered. This is
    /// skipped when no UIHUD is found.
    /// </summary>
    void BallonArrived()
    {
        UIHUD UIHUD = UIManager.Instance.Get<UIHUD>();
        if (UIHUD != null)
        {
            UIHUD.AddLobbyGatherFp(balloonTransform);
        }
    }

    /// <summary>
    /// Moves the balloon out by entranceOffset from where it is now, over entranceTime. Does
    /// nothing when no balloon is out.
    /// </summary>
    public void BallonLeave()
    {
        if (balloonTransform == null)
        {
            return;
        }

        LeanTween.move(balloonTransform.gameObject, balloonTransform.position + entranceOffset, entranceTime)
            .setOnComplete(BallonLeaved);
    }

    /// <summary>
    /// Runs when the leave tween ends. If a count is still positive, for example fp_cnt_me after
    /// fp_cnt was claimed, the balloon comes back in. Otherwise it goes back to the pool.
    /// </summary>
    void BallonLeaved()
    {
        if (FP_Cnt > 0 || FP_Cnt_Me > 0)
        {
            BallonEntrance();
        }
        else
        {
            UnitPool.Instance.ReturnSpawned(balloonTransform);
            balloonTransform = null;
        }
    }

    /// <summary>
    /// Returns the balloon and clears the field without checking whether one is out.
    /// </summary>
    public void Reset()
    {
        UnitPool.Instance.ReturnSpawned(balloonTransform);
        balloonTransform = null;
    }

    /// <summary>
    /// The callback is registered before any check, so the early exits still reach it with (null,
    /// 0). Callers can treat that as "use the cached list from GetDataList". When the requester
    /// allows a request, the endpoint for the category is called, and its response handler
    /// refreshes the cache.
    /// </summary>
    public void Request_FriendList(Category_Type category_type, Action<JsonData, int> del)
    {
        WaitRequester<Friend.FriendData> requester = GetRequester(category_type);
        SetDelegate(del);

        if (requester != null)
        {
            bool isCanRequest = requester.IsCanRequest;

            if (isCanRequest.Equals(false))
            {
                OnDelegate_Request(null, 0);
                return;
            }
        }
        else
        {
            OnDelegate_Request(null, 0);
            return;
        }

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();

        switch (category_type)
        {
            case Category_Type.FRIEND_LIST:
            case Category_Type.FRIEND_MANAGE_LIST:
                JalroRio.RequestHandler.Instance.Request("/friend/list", dicParam, OnResponse_FriendList, true);
                break;
            case Category_Type.SEND_REQUEST_LIST:
                JalroRio.RequestHandler.Instance.Request("/friend/send/list", dicParam, OnResponse_SendRequestList, true);
                break;
            case Category_Type.RECEIVE_REQUEST_LIST:
                JalroRio.RequestHandler.Instance.Request("/friend/receive/list", dicParam, OnResponse_ReceiveRequestList, true);
                break;
            case Category_Type.RECOMMEND:
                JalroRio.RequestHandler.Instance.Request("/friend/recommend/list", dicParam, OnResponse_RecommendList, true);
                break;
        }
    }

    public void Request_FriendSearch(string search_string, Action<JsonData, int> del)
    {
        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("search_string", search_string);

        JalroRio.RequestHandler.Instance.Request("/friend/search", dicParam, OnResponse_FriendSearch, true);
    }
    
    private void OnResponse_FriendList(JsonData jsonData, int errorCode)
    {
        // The cache is cleared before the result is checked, so a failed response leaves an empty
        // list, not stale data.
        WaitRequester_Friend.Clear();

        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            // On success the callback gets only the "friend" array when that key is present. On
            // failure it gets the raw response.
            if (jsonData.Keys.Contains("friend"))
            {
                jsonData = jsonData["friend"];
            }

            WaitRequester_Friend.SetData(ConvertFriendList(jsonData));
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    private void OnResponse_SendRequestList(JsonData jsonData, int errorCode)
    {
        WaitRequester_FriendSend.Clear();

        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            if (jsonData.Keys.Contains("send"))
            {
                jsonData = jsonData["send"];
            }

            WaitRequester_FriendSend.SetData(ConvertFriendList(jsonData));
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    private void OnResponse_ReceiveRequestList(JsonData jsonData, int errorCode)
    {
        WaitRequester_FriendReceive.Clear();

        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            if (jsonData.Keys.Contains("receive"))
            {
                jsonData = jsonData["receive"];
            }

            WaitRequester_FriendReceive.SetData(ConvertFriendList(jsonData));
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    private void OnResponse_RecommendList(JsonData jsonData, int errorCode)
    {
        WaitRequester_FriendRecommend.Clear();

        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            // The recommend response is read from the "search" key, the same key the search
            // response uses.
            if (jsonData.Keys.Contains("search"))
            {
                jsonData = jsonData["search"];
            }

            WaitRequester_FriendRecommend.SetData(ConvertFriendList(jsonData));
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary>
    /// Search results are not cached. They only go through to the callback, narrowed to "search" on
    /// success.
    /// </summary>
    private void OnResponse_FriendSearch(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);

            if (jsonData.Keys.Contains("search"))
            {
                jsonData = jsonData["search"];
            }
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary>
    /// Gives an empty list for null or non-array JSON, otherwise one FriendData per element. For
    /// example, an array of 3 objects gives 3 entries, and a single object gives 0.
    /// </summary>
    public static List<Friend.FriendData> ConvertFriendList(JsonData jsonData)
    {
        List<Friend.FriendData> ret = new List<Friend.FriendData>();

        if (jsonData != null && jsonData.IsArray)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                ret.Add(new Friend.FriendData(jsonData[i]));
            }
        }

        return ret;
    }

    // request Friend
    public void Request_FriendRequest(string request_id, Action<JsonData, int> del)
    {
        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        // When the other-user panel is open on this same user, the panel's handler is chained onto
        // del so the panel also reacts to the result.
        if (UIFriendInfo.IsActivate == true && targetFriendInfo.User_ID == request_id)
        {
            del += UIFriendInfo.OnResponse_FriendRequest;
        }

        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("request_idx", request_id);
        JalroRio.RequestHandler.Instance.Request("/friend/request", dicParam, OnResponse_FriendRequest, true);
    }

    // request Friend
    public void Request_FriendReceiveAllow(string request_id, Action<JsonData, int> del)
    {
        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        if (UIFriendInfo.IsActivate == true && targetFriendInfo.User_ID == request_id)
        {
            del += UIFriendInfo.OnResponse_ReceiveAllow;
        }

        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("request_idx", request_id);
        JalroRio.RequestHandler.Instance.Request("/friend/receive/allow", dicParam, OnResponse_FriendReceiveAllow, true);
    }

    // request Friend delete
    public void Request_FriendDelete(string request_id, Action<JsonData, int> del)
    {
        // 친구 정보 페이지에서 해당 친구의 정보 페이지인 경우 호출
        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        if (UIFriendInfo.IsActivate == true && targetFriendInfo.User_ID == request_id)
        {
            del += UIFriendInfo.OnResponse_Delete;
        }

        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("request_idx", request_id);
        JalroRio.RequestHandler.Instance.Request("/friend/delete", dicParam, OnResponse_FriendDelete, true);
    }

    // request Friend cancel
    public void Request_RequestCancel(string request_id, Action<JsonData, int> del)
    {
        // 친구 정보 페이지에서 해당 친구의 정보 페이지인 경우 호출
        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        if (UIFriendInfo.IsActivate == true && targetFriendInfo.User_ID == request_id)
        {
            del += UIFriendInfo.OnResponse_Delete;
        }
        
        SetDelegate(del);
        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("request_idx", request_id);
        JalroRio.RequestHandler.Instance.Request("/friend/cancel", dicParam, OnResponse_RequestCancel, true);
    }

    // request Friend point send once
    public void Request_FriendPointSend(string friend_id, Action<JsonData, int> del)
    {
        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        if (UIFriendInfo.IsActivate == true && targetFriendInfo.User_ID == friend_id)
        {
            del += UIFriendInfo.OnResponse_FriendPointSend;
        }

        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("friend_idx", friend_id);
        JalroRio.RequestHandler.Instance.Request("/friend/fp/send", dicParam, OnResponse_FriendPointSend, true);
    }

    // request Friend point send to All
    public void Request_FriendPointSendAll(Action<JsonData, int> del)
    {

        UILobbyOtherUser UIFriendInfo = UIManager.Instance.Get<UILobbyOtherUser>();
        // Unlike the single send, this chains the panel handler whenever the panel is open,
        // whatever user it shows.
        if (UIFriendInfo.IsActivate == true )
        {
            del += UIFriendInfo.OnResponse_FriendPointSend;
        }

        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        JalroRio.RequestHandler.Instance.Request("/friend/fp/send.all", dicParam, OnResponse_FriendPointSendAll, true);
    }

    /// <summary>
    /// Claims the points in fp_cnt first. The fp_cnt_me points are claimed only when fp_cnt is 0.
    /// When both are 0, no request is sent and del is never called.
    /// </summary>
    public void Request_FriendPoint(Action<JsonData, int> del)
    {
        if (FP_Cnt > 0)
        {
            Request_FriendPointReceive(del);
        }
        else if (FP_Cnt_Me > 0)
        {
            Request_FriendPointReceiveByMe(del);
        }
    }

    // request Friend point receive
    public void Request_FriendPointReceive(Action<JsonData, int> del)
    {
        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        JalroRio.RequestHandler.Instance.Request("/friend/fp/receive", dicParam, OnResponse_FriendPointReceive, true);
    }

    // request Friend point receive
    public void Request_FriendPointReceiveByMe(Action<JsonData, int> del)
    {
        SetDelegate(del);

        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        JalroRio.RequestHandler.Instance.Request("/friend/fp/receive.me", dicParam, OnResponse_FriendPointReceiveByMe, true);
    }

    // request Target User Town
    public void Request_VisitTown(string request_id, Action<JsonData, int> del, bool isClan=false)
    {
        // 타운에 방문한 유저의 정보 페이지가 활성화된 경우 리턴
        if (UIManager.Instance.Get<UILobbyOtherUser>().IsActivate && request_id == TargetFriendInfo.User_ID)
        {
            // Returns without registering or calling del when the panel already shows this user.
            return;
        }

        SetDelegate(del);

        // The target is cleared and given only its id now. The rest is filled by
        // UpdateTargetFriendData when the response arrives.
        TargetFriendInfo.Clear();
        TargetFriendInfo.SetTargetIDX( request_id ); // 타겟 IDX만 먼저 저장
        
        Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
        dicParam.Add("target_idx", request_id);
        // clan_idx is sent only when asked for and the user belongs to a clan, meaning ClanIdx is
        // not 0.
        if (isClan && UserDataManager.Instance.UsersClan.ClanIdx != 0)
        {
            dicParam.Add("clan_idx", UserDataManager.Instance.UsersClan.ClanIdx);
        }

        JalroRio.RequestHandler.Instance.Request("/user/target/town", dicParam, OnResponse_VisitTown, true);
    }

    // convert json data
    public void UpdateData(JsonData jsonUsers)
    {
        // Only keys present in the payload are read, so a partial update leaves the other counts
        // as they were.
        if (jsonUsers.Keys.Contains("fp_cnt"))
        {
            fp_cnt = ConvertJson.ToInt32(jsonUsers["fp_cnt"]);
        }

        if (jsonUsers.Keys.Contains("fp_cnt_me"))
        {
            fp_cnt_me = ConvertJson.ToInt32(jsonUsers["fp_cnt_me"]);
        }

        if (jsonUsers.Keys.Contains("friend_receive_cnt"))
        {
            friend_receive_cnt = ConvertJson.ToInt32(jsonUsers["friend_receive_cnt"]);
        }

        // In the lobby every update runs the balloon entrance again. That either re-fires the
        // arrival step or spawns a new balloon.
        if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            BallonEntrance();
        }

        GuideManager.Instance.EndCheck();
    }

    #region Response

    // request Friend
    private void OnResponse_FriendRequest(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    // request recive friend
    private void OnResponse_FriendReceiveAllow(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    // request Friend delete
    private void OnResponse_FriendDelete(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData( jsonData );
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    // request Friend cancle
    private void OnResponse_RequestCancel(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    // request Friend point send
    private void OnResponse_FriendPointSend(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary>
    /// Reads fp.cnt, fp.fp_send and fp.fp_send_receive, each defaulting to 0 when missing, and
    /// fills them into the popup text in that order. Example: cnt 5, fp_send 3, fp_send_receive 2
    /// gives format arguments {0}=5, {1}=3, {2}=2.
    /// </summary>
    private void OnResponse_FriendPointSendAll( JsonData jsonData, int errorCode )
    {
        if( GlobalFunction.IsSuccess( jsonData, errorCode ) )
        {
            UserDataManager.Instance.UpdateData( jsonData );

            int get_cnt = 0;
            int send_cnt = 0;
            int send_receive_cnt = 0;

            if( jsonData.Keys.Contains( "fp" ) )
            {
                if( jsonData["fp"].Keys.Contains( "cnt" ) )
                    get_cnt = ConvertJson.ToInt32( jsonData["fp"]["cnt"] );
                if( jsonData["fp"].Keys.Contains( "fp_send" ) )
                    send_cnt = ConvertJson.ToInt32( jsonData["fp"]["fp_send"] );
                if( jsonData["fp"].Keys.Contains( "fp_send_receive" ) )
                    send_receive_cnt = ConvertJson.ToInt32( jsonData["fp"]["fp_send_receive"] );
            }
            string title = GlobalFunction.GetString( 10100031 );
            string msg = string.Format( GlobalFunction.GetString( 10100033 ), get_cnt, send_cnt, send_receive_cnt );
            PopupManager.instance.AddPopup( title, msg );
        }

        OnDelegate_Request( jsonData, errorCode );
    }

    // request Friend point receive
    private void OnResponse_FriendPointReceive(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            UIUserResouce_Manager.instance.UpdateMoney();

            UISystemMessage UISystemMessage = UIManager.Instance.Get<UISystemMessage>();

            if (UISystemMessage != null)
            {
                // get_cnt is read without a key check. fp_cnt is set to 0 here, before
                // BallonLeave, so BallonLeaved sees the new count when the tween ends.
                int get_cnt = ConvertJson.ToInt32( jsonData[ "get_cnt" ] );

                fp_cnt = 0;

                string text = string.Format( GlobalFunction.GetString( 170184 ), get_cnt, GlobalFunction.GetItemString( Global.EDEF_ITEM_TYPE.FRIEND_POINT ) );

                UISystemMessage.PrintText(text);
            }
        }

        // The balloon leaves even on failure. When the tween ends, it returns if a count is still
        // positive.
        BallonLeave();
        OnDelegate_Request(jsonData, errorCode);
    }

    // request Friend point receive
    private void OnResponse_FriendPointReceiveByMe(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            UIUserResouce_Manager.instance.UpdateMoney();

            UISystemMessage UISystemMessage = UIManager.Instance.Get<UISystemMessage>();

            if (UISystemMessage != null)
            {
                int get_cnt = ConvertJson.ToInt32( jsonData[ "get_cnt" ] );

                // Clearing fp_cnt_me here, together with an fp_cnt already at 0, lets BallonLeaved
                // send the balloon back to the pool.
                fp_cnt_me = 0;

                string text = string.Format( GlobalFunction.GetString( 170184 ), get_cnt, GlobalFunction.GetItemString( Global.EDEF_ITEM_TYPE.FRIEND_POINT ) );

                UISystemMessage.PrintText(text);
            }
        }

        BallonLeave();
        OnDelegate_Request(jsonData, errorCode);
    }

    // request Target User Town
    private void OnResponse_VisitTown(JsonData jsonData, int errorCode)
    {
        // On success it fills the target info, copies the target id into UserDataManager.target so
        // the lobby view can build that user's town, and closes all popups.
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            UserDataManager.Instance.UpdateData(jsonData);
            UpdateTargetFriendData(jsonData);

            //아래 DATA세팅 해주지 않으면 UILOBBY_VIEW에서 타겟의 유저의 타운 세팅 못해줌
            UserDataManager.Instance.target.Target_IDX = TargetFriendInfo.User_ID;
            UIManager.Instance.DeactivateByType(JalroRio.UIBase.TYPE.Popup);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    #endregion

    #region ReceiveHandler : Default Functions

    /// <summary>
    /// Creates the shared handler on first use, then passes del to it.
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
    /// Does nothing until SetDelegate has run at least once.
    /// </summary>
    public void OnDelegate_Request(JsonData jsonData, int errorCode)
    {
        if (m_receiveHandler != null)
        {
            m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
        }
    }

    #endregion

    #region Public : Functions

    /// <summary>
    /// Passes the JSON to TargetFriendInfo, which creates the target info first if needed.
    /// </summary>
    public void UpdateTargetFriendData(JsonData jsonData)
    {
        TargetFriendInfo.UpdateData(jsonData);
    }

    #endregion
}
