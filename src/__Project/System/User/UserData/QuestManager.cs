/*
 * Tracks the player's quest progress against the quest table and keeps it in step with the server.
 * Each Request_ method stores the caller's callback in one shared ReceiveHandler, posts to a
 * /quest endpoint and routes the reply to a matching OnResponse_ handler. Every handler updates
 * local state only on success, then always forwards the raw reply to the stored callback. Progress
 * is cached per quest code in m_dicQuest, one Data per code holding its current inning, count and
 * reward flag, while table rows supply goals and inning order. The list and count queries combine
 * the two to decide which quests are claimable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class QuestManager : JalroRio.SingletonBase<QuestManager>
{
    #region CLASS
    /// <summary>
    /// Holds one cached progress record per quest code. Its inning says which table row of that
    /// code is current, so as a code advances through its NextInning chain, the same Data record is
    /// reused.
    /// </summary>
    public class Data
    {

        private string m_code;
        private byte m_inning;
        private ulong m_cnt;
        private bool m_reward;
        /// <summary> 갱신 시간 </summary>
        private double m_update_time;

        public Data(string code)
        {
            m_code = code;
        }

        /// <summary> 퀘스트 코드 </summary>
        public string Code { get { return m_code; } }
        /// <summary> 모드 </summary>
        public byte Inning { get { return m_inning; } }
        /// <summary> 퀘스트 진행 횟수 </summary>
        public ulong Cnt { get { return m_cnt; } }
        /// <summary> 보상 획득 유무 </summary>
        public bool Reward { get { return m_reward; } }

        public double UpdateTime { get { return m_update_time; } }

        /// <summary>
        /// Both overloads stamp the current server time, and GetQuest_LoadInfo compares that stamp
        /// to decide whether the cache is stale.
        /// </summary>
        public void UpdateData(byte inning, ulong cnt, bool reward)
        {
            m_inning = inning;
            m_cnt = cnt;
            m_reward = reward;
            m_update_time = JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;
        }
        /// <summary>
        /// Changes only the reward flag. Inning and count stay as they were, which on a newly
        /// created record are the type defaults of 0.
        /// </summary>
        public void UpdateData(bool reward)
        {
            m_reward = reward;
            m_update_time = JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;
        }

        /// <summary>
        /// A quest is claimable only when this record matches the row's code and inning, the reward
        /// is not yet taken, and the count has reached the goal. For example, goal 10, cnt 12 and
        /// reward false give true; the same record with reward true, or compared with a row of
        /// another inning, gives false.
        /// </summary>
        public bool IsCanReward(TableQuest.Data questData)
        {
            if (this.Code.Equals(questData.Code))
            {
                if (this.Inning.Equals(questData.Inning))
                {
                    if (this.Reward.Equals(false) && this.Cnt >= questData.GoalCount)
                        return true;
                }
            }
            return false;
        }
    }
    #endregion

    #region Variables
    /// <summary>
    /// Keyed by quest code. Entries are added by UpdateQuestData and OnResponse_QuestCompleteIdx
    /// and are removed only by Release.
    /// </summary>
    private Dictionary<string, Data> m_dicQuest = new Dictionary<string, Data>(2);

    private int m_quest_cnt;    // 완료된 도전과제 개수 (대기중인 도전과제 받기 개수)
    private int m_main_quest_idx;               // 현재 진행 중인 메인퀘스트 인덱스
    private ulong m_main_quest_cnt;             // 메인퀘스트 조건 달성도

    /// <summary>
    /// Set by Request_QuestComplete and Request_QuestCompleteIdx and read back by their response
    /// handlers, so each response resolves against whichever quest index was requested most
    /// recently.
    /// </summary>
    private int m_request_quest_idx;    // 요청한 퀘스트 인덱스

    /// <summary>
    /// Holds the callback from the most recent Request_ call, because every request replaces it
    /// through SetDelegate.
    /// </summary>
    private ReceiveHandler m_receiveHandler;
    #endregion

    #region Property
    /// <summary> 대기중인 퀘스트 개수 (완료된 도전 과제 개수) </summary>
    public int QuestCount { get { return m_quest_cnt; } }

    /// <summary> 현재 진행 중인 메인퀘스트 인덱스 </summary>
    public int MainQuestIDX { get { return m_main_quest_idx; } }
    /// <summary> 메인퀘스트 조건 달성도 </summary>
    public ulong MainQuestCnt { get { return m_main_quest_cnt; } }
    #endregion

    #region Method
    /// <summary> 클래스 초기화 </summary>
    public void Release()
    {
        // Resets cached progress and counters; the receive handler and its callback are kept.
        if (m_dicQuest != null)
        {
            m_dicQuest.Clear();
        }
        m_quest_cnt = 0;
        m_main_quest_idx = 0;
        m_main_quest_cnt = 0;

        m_request_quest_idx = 0;
	}
    #region Get
    /// <summary>
    /// 퀘스트를 받을 수 있는 상황인지 체크
    /// </summary>
    public bool GetQuest_LoadInfo(int quest_idx, System.Action<JsonData, int> del)
    {
        // The return value only says whether a request was sent; the callback receives the server
        // reply later.
        bool result = false, isNewLoad = false;
        TableQuest.Data t_data = null;
        TableQuest t_table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
        t_data = t_table.GetData(quest_idx);

        if (t_data != null && m_dicQuest.ContainsKey(t_data.Code))
        {
            // The cache counts as stale once the server time passes the last update by more than
            // 1. For example, UpdateTime 100 triggers a reload at ServerTime 101.5 but not at
            // 100.5.
            isNewLoad = (m_dicQuest[t_data.Code].UpdateTime + 1) < JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;
        }
        else
        {
            isNewLoad = true;
        }

        // An index missing from the table sets isNewLoad, but nothing is sent and the method
        // returns false.
        if(isNewLoad && t_data != null)
        {
            result = true;
            Request_QuestCompleteIdx(quest_idx, del);
        }

        return result;
    }

    /// <summary> 도전과제 완료 여부 </summary>
    /// <param name="quest_idx">도전과제 인덱스</param>
    public bool GetQuest_IsComplete(int quest_idx)
    {
        // Reports the cached reward flag, so the result is false for an unknown index or for a
        // code not yet loaded.
        bool isReward = false;

        TableQuest t_table_quest = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
        TableQuest.Data quest_data = t_table_quest.GetData(quest_idx);

        if (quest_data != null)
        {
            if (m_dicQuest.ContainsKey(quest_data.Code))
            {
                isReward = m_dicQuest[quest_data.Code].Reward;
            }
        }

        return isReward;
    }
    #endregion
    #region SetAction / OnAction

    public void SetDelegate(System.Action<JsonData, int> del)
    {
        // The handler is created on first use and then reused, with each call handing it the new
        // callback.
        if (m_receiveHandler == null)
        {
            m_receiveHandler = new ReceiveHandler();
        }

        m_receiveHandler.SetDelegate(del);
    }

    public void OnDelegate_Request(JsonData jsonData, int errorCode)
    {
        if (m_receiveHandler != null)
        { m_receiveHandler.OnDelegate_Request(jsonData, errorCode); }
    }
    #endregion

    #region Request
    /// <summary> 도전과제 목록 </summary>
    /// <param name="del">res del</param>
    public void Request_QuestList(System.Action<JsonData, int> del = null)
    {
        SetDelegate(del);

        Dictionary<string, object> t_packet = GlobalFunction.GetBasePackget();
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/quest/list", t_packet, OnResponse_QuestList, true);
    }

    public void Request_QuestComplete(int quest_idx, System.Action<JsonData, int> del = null)
    {
        SetDelegate(del);

        Dictionary<string, object> t_packet = GlobalFunction.GetBasePackget();
        t_packet.Add("quest_idx", quest_idx);
        // Remembered so that OnResponse_QuestComplete can find the table row and clear the main
        // quest when it matches.
        m_request_quest_idx = quest_idx;
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/quest/complete", t_packet, OnResponse_QuestComplete, true);
    }

    /// <summary> 메인퀘스트 확인 </summary>
    /// <param name="del">res del</param>
    public void Request_QuestMain(System.Action<JsonData, int> del = null)
    {
        SetDelegate(del);

        Dictionary<string, object> t_packet = GlobalFunction.GetBasePackget();
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/quest/main", t_packet, OnResponse_QuestMain, true);
    }
    /// <summary> 도전 과제 정보 </summary>
    /// <param name="quest_idx">퀘스트 인덱스</param>
    /// <param name="del">res del</param>
    public void Request_QuestCompleteIdx(int quest_idx, System.Action<JsonData, int> del = null)
    {
        SetDelegate(del);

        Dictionary<string, object> t_packet = GlobalFunction.GetBasePackget();
        t_packet.Add("quest_idx", quest_idx);
        m_request_quest_idx = quest_idx;
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/quest/complete/idx", t_packet, OnResponse_QuestCompleteIdx, true);
    }

    /// <summary> 도전과제 완료 체크 </summary>
    /// <param name="del">res del</param>
    public void Request_QuestCompleteCheck(System.Action<JsonData, int> del = null)
    {
        SetDelegate(del);

        Dictionary<string, object> t_packet = GlobalFunction.GetBasePackget();
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/quest/complete/check", t_packet, OnResponse_QuestCompleteCheck, true);
    }
    #endregion

    #region Response
    /// <summary> 도전과제 목록 수신 </summary>
    /// <param name="jsonData">수신 데이터</param>
    /// <param name="errorCode">에러코드</param>
    private void OnResponse_QuestList(JsonData jsonData, int errorCode)
    {
        // On failure local state is left unchanged, but the caller still receives the reply and
        // error code.
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            UpdateData(jsonData);
            UpdateQuestList(jsonData);
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary> 도전과제 완료 수신 </summary>
    /// <param name="jsonData">수신 데이터</param>
    /// <param name="errorCode">에러코드</param>
    private void OnResponse_QuestComplete(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            // Lowers the pending count locally; if the reply carries quest_cnt, the UpdateData
            // call that follows overwrites it with the server value.
            m_quest_cnt--;

            UpdateData(jsonData);
            UpdateQuestList(jsonData);

            // 메인 퀘스트 처리
            if(m_main_quest_idx.Equals(m_request_quest_idx))
            {
                // -1 records that no main quest is in progress once the completed quest was the
                // main one.
                m_main_quest_idx = -1;
                m_main_quest_cnt = 0;
            }

            // 도감, 퀘스트 처리
            TableQuest t_questTable = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
            TableQuest.Data t_requestQuestData = t_questTable.GetData(m_request_quest_idx);
            Data t_data = GetData(t_requestQuestData);

            // Completing a non-top row of a non-Normal type advances that type's top-view summary
            // quest by one, capped at its goal. For example, a top cnt of 4 with goal 5 becomes 5,
            // and at 5 it stays 5.
            if (t_requestQuestData.TopView.Equals(false) && t_requestQuestData.QuestType != Global.EQuestType.Normal)
            {
                QuestManager.Data topData = GetTopQuestData(t_requestQuestData.QuestType);
                TableQuest.Data tq_topData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>().GetData(topData.Code, topData.Inning);
                topData.UpdateData(topData.Inning, topData.Cnt + 1 <= tq_topData.GoalCount ? topData.Cnt + 1 : tq_topData.GoalCount, topData.Reward);
            }

            // A nonzero NextInning moves the code to its next row, clearing the reward flag and
            // keeping the count; the last row of the chain is instead marked as rewarded.
            if(t_requestQuestData.NextInning != 0)
            {
                t_data.UpdateData(t_requestQuestData.NextInning, t_data.Cnt, false);
            }
            else
            {
                t_data.UpdateData(t_data.Inning, t_data.Cnt, true);
            }

            // 보상 수령
            TableDefineConst t_dConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
            string str_item_type = string.Empty;
            int item_idx = 0, item_cnt = 0;

            if (jsonData.Keys.Contains("reward"))
            {
                ConvertJson.ToString(jsonData["reward"], "item_type", ref str_item_type);
                ConvertJson.ToInt32(jsonData["reward"], "item_idx", ref item_idx);
                ConvertJson.ToInt32(jsonData["reward"], "item_cnt", ref item_cnt);
            }

            // 보상 데이터 Local Update
            Global.EDEF_ITEM_TYPE item_type = (Global.EDEF_ITEM_TYPE)t_dConst.GetValue(str_item_type);
            string t_update_str = GlobalFunction.UpdateUserDataForReward(item_type, item_idx, item_cnt, true);

            //마을의 날개/재화표시 UI 갱신
            UIUserResouce_Manager.instance.UpdateMoney();
            UIUserResouce_Manager.instance.UpdateWing();
            UISystemMessage t_ui_system_message = JalroRio.SingletonBase<UIManager>.Instance.Get<UISystemMessage>();
            if (t_ui_system_message != null)
            { t_ui_system_message.PrintText(t_update_str); }
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary> 메인퀘스트 확인 수신 </summary>
    /// <param name="jsonData">수신 데이터</param>
    /// <param name="errorCode">에러코드</param>
    private void OnResponse_QuestMain(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            UpdateData(jsonData);
            {
                // The lobby's main-quest display is refreshed only while the lobby is active.
                if (JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().IsActivate)
                {
                    JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateMainQuest();
                }
            }

        }

        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary> 도전과제 인덱스 정보 수신 </summary>
    /// <param name="jsonData">수신 데이터</param>
    /// <param name="errorCode">에러코드</param>
    private void OnResponse_QuestCompleteIdx(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            TableQuest t_table_quest = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
            TableQuest.Data quest_data = t_table_quest.GetData(m_request_quest_idx);

            if (quest_data != null)
            {
                // The record may not exist yet when this is the first information received for the
                // code. It is then created with inning and count at 0, and only its reward flag
                // and timestamp are set here.
                if (m_dicQuest.ContainsKey(quest_data.Code) == false)
                {
                    m_dicQuest.Add(quest_data.Code, new Data(quest_data.Code));
                }

                bool isReward = false;
                ConvertJson.To(jsonData, "reward_yn", ref isReward);
                m_dicQuest[quest_data.Code].UpdateData(isReward);
            }
        }
        OnDelegate_Request(jsonData, errorCode);
    }

    /// <summary> 도전과제 완료 확인 수신 </summary>
    /// <param name="jsonData">수신 데이터</param>
    /// <param name="errorCode">에러코드</param>
    private void OnResponse_QuestCompleteCheck(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
			// Kept for comparison with the server count, so the lobby's new mark appears only when
			// the count grew, for example from 2 to 3. An equal or lower count refreshes only the
			// main quest.
			int before_cnt = m_quest_cnt;

            UpdateData(jsonData);

            if(JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().IsActivate)
            {
                if(before_cnt < m_quest_cnt)
                {
                    JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateNewMark();
                }
                JalroRio.SingletonBase<UIManager>.Instance.Get<UILobby>().UpdateMainQuest();
            }            
            
		}

		OnDelegate_Request(jsonData, errorCode);
	}
    #endregion

    public void UpdateData(JsonData jsonUsers)
    {
        // Each field changes only when its key is present, so a reply without these keys leaves
        // the current values.
        if(jsonUsers.Keys.Contains("quest_cnt"))
        {
            m_quest_cnt = ConvertJson.ToInt32(jsonUsers["quest_cnt"]);
        }
        // A main_quest value whose string form is "0" is skipped entirely, leaving the current
        // main-quest index and count unchanged.
        if(jsonUsers.Keys.Contains("main_quest") && jsonUsers["main_quest"].ToString() != "0")
        {
            JsonData main_quest = jsonUsers["main_quest"];

            if (main_quest.Keys.Contains("idx"))
            {
                m_main_quest_idx = ConvertJson.ToInt32(main_quest["idx"]);
            }

            if (main_quest.Keys.Contains("cnt"))
            {
                m_main_quest_cnt = ConvertJson.ToUInt64(main_quest["cnt"]);
            }
        }
    }

    public void UpdateQuestList(JsonData jsonUsers)
    {
		// users_quest may be an array of quest objects or a single object; either way each one is
		// passed to UpdateQuestData.
		if(jsonUsers.Keys.Contains("users_quest"))
		{
			if(jsonUsers["users_quest"].IsArray)
			{
				for(int i = 0; i < jsonUsers["users_quest"].Count; i++)
				{
					UpdateQuestData(jsonUsers["users_quest"][i]);
				}
			}
			else
			{
				UpdateQuestData(jsonUsers["users_quest"]);
			}
		}
	}

    private void UpdateQuestData(JsonData jsonQuest)
    {
        // A quest entry is applied only when idx, cnt and reward_yn are all present; an incomplete
        // entry is dropped without any log.
        bool isComplete = true;

        int idx = 0;
        ulong cnt = 0;
        string reward = string.Empty;

        if (jsonQuest.Keys.Contains("idx"))
        { idx = ConvertJson.ToInt32(jsonQuest["idx"]); }
        else
        { isComplete = false; }

        if (jsonQuest.Keys.Contains("cnt"))
        { cnt = ConvertJson.ToUInt64(jsonQuest["cnt"]); }
        else
        { isComplete = false; }

        if (jsonQuest.Keys.Contains("reward_yn"))
        { reward = ConvertJson.ToString(jsonQuest["reward_yn"]); }
        else
        { isComplete = false; }


        if (isComplete)
        {
            TableQuest table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
            // The idx picks a single table row, so that row's inning becomes the record's current
            // inning. reward_yn counts as true only when it is exactly "Y".
            TableQuest.Data data = table.GetData(idx);

            if (data != null)
            {
                if (m_dicQuest.ContainsKey(data.Code).Equals(false))
                {
                    m_dicQuest.Add(data.Code, new Data(data.Code));
                }

                m_dicQuest[data.Code].UpdateData(data.Inning, cnt, reward.Equals("Y"));
            }
            else
            {
                // An idx missing from the table is logged and otherwise ignored.
                Debug.LogErrorFormat("Data is NULL : {0} {1} {2}", idx, cnt, reward);
            }
        }
    }

    public Data GetTopQuestData(Global.EQuestType questType)
    {
        TableQuest.Data data = null;

        TableQuest table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
        List<TableQuest.Data> quest_list = table.GetDataList(questType);

        // Takes the first top-view row of the type in table order and returns its record through
        // GetData.
        for (int i = 0; i < quest_list.Count; i++)
        {
            if (quest_list[i].TopView.Equals(true))
            {
                data = quest_list[i];
                break;
            }
        }

        return GetData(data);
    }

    /// <summary> 도전과제 UI 데이터를 반환 </summary>
    /// <param name="questType">도전과제 데이터 종류</param>
	public List<Data> GetQuestList(Global.EQuestType questType)
	{
        // The result lists claimable quests first, with later table rows nearer the front because
        // each is inserted at index 0, then unfinished quests in table order, then deferred rows.
        // Only non-top-view rows are considered.
        List<Data> returnList = new List<Data>();

		TableQuest table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
		List<TableQuest.Data> quest_list = table.GetDataList(questType);
        List<TableQuest.Data> new_questTables = new List<TableQuest.Data>(2);

		for (int i = 0; i < quest_list.Count; i++)
		{
			if(quest_list[i].TopView.Equals(false))
            {
                // A cached code is listed only from the row matching its current inning, and its
                // other rows are skipped. Rewarded records and codes with no cache go to the
                // deferred list.
                if(IsContains(quest_list[i].Code))
                {
                    Data t_data = GetData(quest_list[i]);
                    if(t_data.Inning.Equals(quest_list[i].Inning))
                    {
                        if (returnList.Contains(t_data).Equals(false))
                        {
                            if(t_data.Reward.Equals(false))
                            {
                                if (t_data.IsCanReward(quest_list[i]))
                                    returnList.Insert(0, t_data);
                                else
                                    returnList.Add(t_data);
                            }
                            else
                            {
                                new_questTables.Add(quest_list[i]);
                            }
                            
                        }
                    }
                }
                else
                {
                    new_questTables.Add(quest_list[i]);
                }
            }
		}

        // Deferred rows whose code is not cached get a fresh placeholder from GetData. Contains
        // compares references, so these placeholders are never dropped as duplicates.
        for (int i = 0; i < new_questTables.Count; i++)
        {
            Data t_data = GetData(new_questTables[i]);
            if(returnList.Contains(t_data).Equals(false))
            {
                returnList.Add(t_data);
            }
        }

        return returnList;
	}

    /// <summary> 완료처리 되지 않은 도전과제 횟수 </summary>
    public int GetCompleteQuestCount(Global.EQuestType questType)
    {
        // Counts the distinct cached records of the type that IsCanReward accepts; codes without a
        // cached record never count.
        List<Data> returnList = new List<Data>();

        TableQuest table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
        List<TableQuest.Data> quest_list = table.GetDataList(questType);

        for (int i = 0; i < quest_list.Count; i++)
        {
            if(IsContains(quest_list[i].Code))
            {
                Data t_data = GetData(quest_list[i]);
                if (t_data.IsCanReward(quest_list[i]))
                {
                    if (returnList.Contains(t_data).Equals(false))
                    {
                        returnList.Add(t_data);
                    }
                }
            }
        }

        return returnList.Count;
    }

    /// <summary> 완료처리 되지 않은 도전과제 횟수 </summary>
    public void CheckCompleteQuestCount()
    {
        // Computes the same count as GetCompleteQuestCount, but over every quest type, and stores
        // it as the pending quest count before GuideManager.EndCheck runs.
        List<Data> returnList = new List<Data>();
        TableQuest table = JalroRio.SingletonBase<TableManager>.Instance.Get<TableQuest>();
        List<TableQuest.Data> quest_list = table.GetDataList();

        for (int i = 0; i < quest_list.Count; i++)
        {
            if (IsContains(quest_list[i].Code))
            {
                Data t_data = GetData(quest_list[i]);
                if (t_data.IsCanReward(quest_list[i]))
                {
                    if (returnList.Contains(t_data).Equals(false))
                    {
                        returnList.Add(t_data);
                    }
                }
            }
        }

        m_quest_cnt = returnList.Count;
        JalroRio.SingletonBase<GuideManager>.Instance.EndCheck();
    }

    public bool IsContains(string questCode)
    {
        return m_dicQuest.ContainsKey(questCode);
    }

    /// <summary>
    /// For an uncached code this returns a new record that is not stored in m_dicQuest. It is
    /// marked as finished, with the row's inning, a count equal to the goal and reward set to true,
    /// so IsCanReward is false for it and any changes made to it are not kept.
    /// </summary>
    private Data GetData(TableQuest.Data questData)
    {
        if (m_dicQuest.ContainsKey(questData.Code))
        {
            return m_dicQuest[questData.Code];
        }
        else
        {
            Data data = new Data(questData.Code);
            data.UpdateData(questData.Inning, questData.GoalCount, true);
            return data;
        }

    }
    #endregion
}
