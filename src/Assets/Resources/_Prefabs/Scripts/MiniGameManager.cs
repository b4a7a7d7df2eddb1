/*
 * Runs the mini-games played on another user's base: it selects a table entry, talks to the server
 * at start and finish, spawns play objects and keeps the timer and scoring. The normal flow is
 * SetGameIdx, then OnRequest_MinigameStart, whose response calls StartGame. During play, Success
 * counts tries and Update counts the time down; both end through EndPlay. OnRequest_MinigameFinish
 * then reports the stars from StarNum. Spawned objects are children of this transform, so EndPlay
 * can destroy them. isPlaying gates Update and Success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using JalroRio;

public class MiniGameManager : JalroRio.SingletonBase<MiniGameManager>
{
    /// <summary>
    /// When true, start and finish skip the server and drive the UI steps directly.
    /// </summary>
    public bool minigameTest = false;
    Transform tr;

    float m_remainTime;
    int m_successCount;
    int m_tryCount;

    UIMinigameManager m_uiMinigameMng;
    /// <summary>
    /// Looked up from UIManager on first use and cached after that.
    /// </summary>
    UIMinigameManager uiMinigameMng
    {
        get
        {
            if(m_uiMinigameMng == null)
            {
                m_uiMinigameMng = JalroRio.SingletonBase<UIManager>.Instance.Get<UIMinigameManager>();
            }
            return m_uiMinigameMng;
        }
    }

    TableMiniGame.Data targetGameData;
    /// <summary>
    /// True between StartGame and the end of play. WaitEnd clears it early, before its delay, once
    /// the try cap is reached.
    /// </summary>
    bool isPlaying;
    int targetGameToken;

    bool m_isRetire;

    public float RemainTime { get { return m_remainTime; } }
    public int SuccessCount { get { return m_successCount; } }
    public int TryCount { get { return m_tryCount; } }

    public int GameToken { get { return targetGameToken; } }
    public bool IsRetire { get { return m_isRetire; } }

    ReceiveHandler m_receiveHandler;

    void Awake()
	{
		tr = transform;
    }

    /// <summary>
    /// Besides setting isPlaying, it sets the ObjectManager flag and hides the side buttons of
    /// whichever lobby UI is loaded and active while play is on, showing them again when it is off.
    /// </summary>
    void SetEnable(bool pisenable)
    {
        isPlaying = pisenable;

        JalroRio.SingletonBase<ObjectManager>.Instance.IsRockSelectBuilding = pisenable;

        if (JalroRio.SingletonBase<UIManager>.Instance.IsLoaded(typeof(UILobby)) && JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().IsActivate)
        {
            JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().ViewSideButton(!pisenable);
        }

        if (JalroRio.SingletonBase<UIManager>.Instance.IsLoaded(typeof(UILobbyOtherUser)) && JalroRio.SingletonBase<UIManager>.Instance.Get<UILobbyOtherUser>().IsActivate)
        {
            JalroRio.SingletonBase<UIManager>.Instance.Get<UILobbyOtherUser>().ViewSideButton(!pisenable);
        }
    }

    public void SetGameIdx(int minigame_idx)
    {
        targetGameData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableMiniGame>().GetData(minigame_idx);
    }

    public TableMiniGame.Data GetMiniGame()             { return targetGameData; }

    /// <summary>
    /// Requires SetGameIdx to have been called, since it reads playtime, game_type and counts from
    /// targetGameData.
    /// </summary>
    public void StartGame(int token)
    {
        m_successCount = 0;
        m_tryCount = 0;

        targetGameToken = token;
        m_isRetire = false;

        SetEnable(true);

        Vector3 pos = VVector3.GetVec3(0, 0, 0);
        Pathfinding.NNInfo nn;

        UIHUD hudWin = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();
        hudWin.HideGatherSprite();

        m_remainTime = targetGameData.playtime;

        JalroRio.SingletonBase<TouchProcessor>.Instance.SetMinigame(true);

        Global.MiniGameType mgType = (Global.MiniGameType)(targetGameData.game_type);

        switch (mgType)
        {
            case Global.MiniGameType.MINIGAME_SHOWER:
                {
                    // Each cloud goes to a random point within 30 units of the CellManager offset,
                    // snapped to the nearest point on the first A* graph.
                    for(int i=0;i< targetGameData.show_object_cnt;++i)
                    {
                        pos = JalroRio.SingletonBase<CellManager>.Instance.Offset + UnityEngine.Random.insideUnitSphere * 30;
                        nn = AstarPath.active.graphs[0].GetNearestForce(pos, Pathfinding.NNConstraint.Default);
                        pos = nn.clampedPosition;

                        GameObject go = ResourceLoader.GetInstance(ResourceLoader.DATA.MINIGAME, "Cloud");
                        go.transform.position = pos;
                        // Parenting under this transform is what lets EndPlay destroy the clouds.
                        go.transform.parent = tr;

                        MiniGame_CloudObject cmpSeed = go.GetComponent<MiniGame_CloudObject>();
                        cmpSeed.totalValue = targetGameData.condition;
                    }
                }
                break;

            case Global.MiniGameType.MINIGAME_LUCKYBOX:
                {
                    Vector2 luckyboxSize = VVector2.GetVec2(2, 2);
                    int[] cell = new int[2];
                    for (int i = 0; i < targetGameData.show_object_cnt; ++i)
                    {
                        bool canConstruct = false;
                        int tryCount = 0;

                        // Each box gets up to 20 random positions to find a free 2x2 cell area. If
                        // all of them fail, that box is skipped, so fewer than show_object_cnt
                        // boxes can appear.
                        while(tryCount<20)
                        {
                            tryCount++;

                            pos = JalroRio.SingletonBase<CellManager>.Instance.Offset + UnityEngine.Random.insideUnitSphere * 30;
                            nn = AstarPath.active.graphs[0].GetNearestForce(pos, Pathfinding.NNConstraint.Default);
                            pos = nn.clampedPosition;

                            cell = JalroRio.SingletonBase<CellManager>.Instance.GetCellPosXZ(pos);
                            canConstruct = JalroRio.SingletonBase<CellManager>.Instance.CanConstruct(cell[0], cell[1], (int)luckyboxSize.x, (int)luckyboxSize.y);

                            if (canConstruct)
                            {
                                break;
                            }
                        }
                        
                        if(canConstruct)
                        {
                            GameObject goLuckyBox = ResourceLoader.GetInstance(ResourceLoader.DATA.MINIGAME, "LuckyBox");
                            MiniGame_LuckyBoxObject luckyboxObject = goLuckyBox.GetComponent<MiniGame_LuckyBoxObject>();
                            luckyboxObject.Init((int)luckyboxSize.x, (int)luckyboxSize.y, cell[0], cell[1], true);
                            goLuckyBox.transform.parent = tr;
                            goLuckyBox.name = string.Format("LuckyBox_{0}", i.ToString("00"));

                            // Registers the cells taken by the new box with CellManager.
                            JalroRio.SingletonBase<CellManager>.Instance.SetObjectRegion((int)luckyboxObject.CellPosX, (int)luckyboxObject.CellPosZ,
                                                                                        (int)luckyboxObject.CellSizeX, (int)luckyboxObject.CellSizeZ);
                        }
                    }
                }
                break;

            case Global.MiniGameType.MINIGAME_BOMB:
                {
                    // Overrides the true set by SetEnable(true) for this game type.
                    JalroRio.SingletonBase<ObjectManager>.Instance.IsRockSelectBuilding = false;
                    SetBuildingGame();
                }
                break;
        }
    }

    /// <summary>
    /// Cancels any pending WaitEnd and releases the request handler. Unlike FinishGame, it leaves
    /// the TouchProcessor mode and the HUD unchanged.
    /// </summary>
    public void Release()
    {
        SetEnable(false);
        StopAllCoroutines();
        if (m_receiveHandler != null)
        {
            m_receiveHandler.Release();
        }
    }

    public void FinishGame()
    {
        SetEnable(false);
        UIHUD hudWin = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();
        hudWin.InitOtherUserBuilding();

        JalroRio.SingletonBase<TouchProcessor>.Instance.SetMinigame(false);
    }

    /// <summary>
    /// Returns false if play is off or the try cap has been reached. star3_goal_cnt is both the try
    /// cap and the three-star threshold. For example, with a cap of 3, the third call ends play
    /// after waitTime and a fourth call returns false.
    /// </summary>
    public bool Success(float waitTime=0, bool isSuccess = false)
    {
        if(isPlaying==false)
        {
            return false;
        }

        if(m_tryCount>=targetGameData.star3_goal_cnt)
        {
            return false;
        }

        m_tryCount++;

        if(isSuccess)
        {
            m_successCount++;
        }

        // Restarting means only the latest WaitEnd runs, and its delay replaces any earlier one.
        StopAllCoroutines();
        StartCoroutine(WaitEnd(waitTime));

        return true;

    }

    /// <summary>
    /// Clearing isPlaying before the wait stops the timer in Update and rejects further Success
    /// calls while the delay runs.
    /// </summary>
    IEnumerator WaitEnd(float waitTime = 0)
    {
        uiMinigameMng.ContidionSuccess();

        if (m_tryCount >= targetGameData.star3_goal_cnt)
        {
            //목표개수를 달성한 경우 종료

            isPlaying = false;

            yield return YieldInsturctionCache.WaitForSeconds(waitTime);

            EndPlay();
        }
        else
        {

            // In the bomb game, each try that does not end play picks a new target building.
            if ((Global.MiniGameType)targetGameData.game_type == Global.MiniGameType.MINIGAME_BOMB)
            {
                //건물 새로 선정
                SetBuildingGame();
            }
        }
    }

    /// <summary>
    /// Zeroing the counts and passing the retire flag makes StarNum return 0.
    /// </summary>
    public void RetireGame()
    {
        m_successCount = 0;
        m_tryCount = 0;

        EndPlay(true);
    }

    /// <summary>
    /// The timer runs only while playing and under the try cap. EndPlay clears isPlaying, so the
    /// timeout fires only once.
    /// </summary>
    void Update()
    {
        if(isPlaying==false)
        {
            return;
        }

        if (m_tryCount >= targetGameData.star3_goal_cnt)
        {
            return;
        }

        m_remainTime = Mathf.Max(0.0f, m_remainTime - Time.deltaTime);
        if (m_remainTime <= 0)
        {
            EndPlay();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount does not shrink during the loop
    /// and every spawned child is visited.
    /// </summary>
    void EndPlay(bool isRetire=false)
    {
        isPlaying = false;
        m_isRetire = isRetire;

        for(int i=0;i< tr.childCount;++i)
        {
            Destroy(tr.GetChild(i).gameObject);
        }

        UIHUD hudWin = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();
        hudWin.HideGatherSprite();

        uiMinigameMng.EndPlay();
    }

    /// <summary>
    /// A retired game scores 0; any other game scores at least 1. For example, with star2_goal_cnt
    /// 2 and star3_goal_cnt 4, three successes give 2 stars and four give 3.
    /// </summary>
    public byte StarNum()
    {
        if(m_isRetire == true)
        {
            return 0;
        }
        else
        {
            if (targetGameData.star3_goal_cnt <= m_successCount)
            {
                return 3;
            }
            else
            {
                if (targetGameData.star2_goal_cnt <= m_successCount)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }
    }

    /// <summary>
    /// The first try always returns true. After that, the result is false when the draw from
    /// GetRand(0, 10000) is below 3500.
    /// </summary>
    public bool ComputeStar()
    {
        bool result = false;

        int randNumber = GlobalFunction.GetRand(0, 10000);

        if (m_tryCount == 1) result = true;
        else if (randNumber < 3500) result = false;
        else result = true;

        return result;
    }

    /// <summary>
    /// Candidates are every building except barricades and the clan base. Null entries hit by the
    /// random draw are removed and the draw is repeated. Every candidate is then told the chosen
    /// target's index, and the object camera focuses on the target.
    /// </summary>
    void SetBuildingGame()
    {
        ObjectBuilding[] cmpObjectBuildingArray = JalroRio.SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
        List<ObjectBuilding> cmpBuildingList = new List<ObjectBuilding>();

        for (int i = 0; i < cmpObjectBuildingArray.Length; ++i)
        {
            if (cmpObjectBuildingArray[i].Get_Category() != (int)Global.BuildingCategory.BLD_BARRICADE &&
                cmpObjectBuildingArray[i].Get_Category() != (int)Global.BuildingCategory.BLD_CLANBASE)
            {
                cmpBuildingList.Add(cmpObjectBuildingArray[i]);
            }
        }

        int randNumber = GlobalFunction.GetRand(0, cmpBuildingList.Count);

        while (cmpBuildingList[randNumber] == null)
        {
            cmpBuildingList.RemoveAt(randNumber);

            randNumber = GlobalFunction.GetRand(0, cmpBuildingList.Count);
        }

        int userBuildingIdx = cmpBuildingList[randNumber].UsersBldgIdx;
        UIHUD hudWin = JalroRio.SingletonBase<UIManager>.Instance.Get<UIHUD>();

        for (int j = 0; j < cmpBuildingList.Count; ++j)
        {
            hudWin.SetMinigame(cmpBuildingList[j].UsersBldgIdx, userBuildingIdx, targetGameData.idx);
        }

        JalroRio.SingletonBase<JalroRio.UIObjectCamera>.Instance.SetTargetObject(cmpBuildingList[randNumber].gameObject);
    }

    /// <summary>
    /// Returns an empty string for any type not listed.
    /// </summary>
    public string GetMinigameSpriteName(Global.MiniGameType minigame_type)
    {
        string spriteName = string.Empty;
        switch (minigame_type)
        {
            case Global.MiniGameType.MINIGAME_SHOWER:
                spriteName = "Icon_Mgame_Cloud";
                break;
            case Global.MiniGameType.MINIGAME_LUCKYBOX:
                spriteName = "Icon_Mgame_Key";
                break;
            case Global.MiniGameType.MINIGAME_BOMB:
                spriteName = "Icon_boomer";
                break;
        }

        return spriteName;
    }

    /// <summary>
    /// The handler is created once and reused; each request replaces its delegate.
    /// </summary>
    public void SetDelegate(Action<LitJson.JsonData, int> del)
    {
        if (m_receiveHandler == null)
            m_receiveHandler = new ReceiveHandler();

        m_receiveHandler.SetDelegate(del);
    }

    public void OnDelegate_Request(JsonData jsonData, int errorCode)
    {
        if (m_receiveHandler != null)
        {
            m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
        }
    }

    #region Request

    /// <summary>
    /// In test mode, play starts locally with token 0 and no request is sent. Otherwise the target
    /// must be a friend or a clan mate and a game must be selected. A target that is a friend
    /// always uses the friend route, even if also in the same clan.
    /// </summary>
    public void OnRequest_MinigameStart(Action<LitJson.JsonData, int> del)
    {
        if(minigameTest)
        {
            StartGame(0);
            uiMinigameMng.SetMinigameStep(Minigame.Minigame_Step.InGame, true);
            return;
        }

        if (SocialManager.Instance.TargetFriendInfo.IsFriend == false
            && SocialManager.Instance.TargetFriendInfo.SameClan == false)
        {
            return;
        }

        if (GetMiniGame() == null)
        {
            return;
        }

        SetDelegate(del);

        var packet = GlobalFunction.GetBasePackget();
        packet.Add("friend_idx", SocialManager.Instance.TargetFriendInfo.User_ID);
        packet.Add("mini_game_idx", GetMiniGame().idx);

        if (SocialManager.Instance.TargetFriendInfo.IsFriend == false
            && SocialManager.Instance.TargetFriendInfo.SameClan == true)
        {
            // When the user's own clan index is 0, the request is dropped. The delegate was
            // already set, but it is never called.
            if (UserDataManager.Instance.UsersClan.ClanIdx == 0)
            {
                packet.Clear();
                return;
            }

            packet.Add("clan_idx", UserDataManager.Instance.UsersClan.ClanIdx);
            RequestHandler.Instance.Request("/clan/mini_game/start", packet, OnResponse_MinigameStart, true);
        }
        else
        {
            RequestHandler.Instance.Request("/friend/mini_game/start", packet, OnResponse_MinigameStart, true);
        }
    }

    /// <summary>
    /// The token stays 0 if the response lacks users.game_token. The caller's delegate runs on both
    /// success and failure.
    /// </summary>
    void OnResponse_MinigameStart(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            int token = 0;
            if (jsonData.Keys.Contains("users"))
            {
                if (jsonData["users"].Keys.Contains("game_token"))
                {
                    token = ConvertJson.ToInt32(jsonData["users"]["game_token"]);
                }
            }

            SocialManager.Instance.UpdateTargetFriendData(jsonData);

            SingletonBase<MiniGameManager>.Instance.StartGame(token);
        }
        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary>
    /// Sends the token and the star count from StarNum, choosing the route the same way as start.
    /// The clan route here does not check or send the clan index.
    /// </summary>
    public void OnRequest_MinigameFinish(Action<LitJson.JsonData, int> del)
    {
        if(minigameTest)
        {
            uiMinigameMng.SetMinigameStep(Minigame.Minigame_Step.Reward, true);
            return;
        }

        if (GetMiniGame() == null)
        {
            return;
        }

        SetDelegate(del);

        var packet = GlobalFunction.GetBasePackget();
        packet.Add("friend_idx", SocialManager.Instance.TargetFriendInfo.User_ID);
        packet.Add("mini_game_idx", GetMiniGame().idx);
        packet.Add("game_token", GameToken);
        packet.Add("star", StarNum());

        if (SocialManager.Instance.TargetFriendInfo.IsFriend == false
            && SocialManager.Instance.TargetFriendInfo.SameClan == true)
        {
            RequestHandler.Instance.Request("/clan/mini_game/finish", packet, OnResponse_MinigameFinish, true);
        }
        else
        {
            RequestHandler.Instance.Request("/friend/mini_game/finish", packet, OnResponse_MinigameFinish, true);
        }
    }

    void OnResponse_MinigameFinish(LitJson.JsonData jsonData, int errorCode)
    {
        OnDelegate_Request(jsonData, errorCode);
    }
    #endregion

}
