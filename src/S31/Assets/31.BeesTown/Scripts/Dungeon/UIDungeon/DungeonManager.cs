/*
 * Holds the daily dungeon state the server reports: the week day, entry count, reset count and the
 * time of the last info request. Each OnRequest_ method stores the caller's delegate in one shared
 * ReceiveHandler and sends a request. The matching OnResponse_ handler updates user data and money
 * on success, copies the fields it receives and then forwards the JSON and error code to that
 * delegate whether or not the request succeeded. GetDaily_LoadInfo decides when to refresh, and
 * GetDaily_IsCanFirstPlay reads the cached counts.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class DungeonManager : JalroRio.GlobalBase<DungeonManager>
{
    private System.DayOfWeek m_daily_week_type;
    private byte m_daily_cnt;
    private byte m_daily_reset_cnt;

    private double m_daily_last_info_time;

    private ReceiveHandler m_receiveHandler;

    public System.DayOfWeek GetDaily_WeekType()
    {
        return m_daily_week_type;
    }

    public byte GetDaily_EntryCount()
    {
        return m_daily_cnt;
    }

    public byte GetDaily_ResetCount()
    {
        return m_daily_reset_cnt;
    }

    public double GetDaily_LastInfoTime()
    {
        return m_daily_last_info_time;
    }

    /// <summary>
    /// Sends a daily info request only when the dungeon is unlocked and the cached info is out of
    /// date, and returns true when it did. The unlock test uses today's EASY row. bCheck stays
    /// true, which blocks the request, when there is no row, no building, or a building level below
    /// need_bldg_level. Out of date means either no request was ever made (time 0) or the last
    /// request's local day of the month differs from today's.
    /// </summary>
    public bool GetDaily_LoadInfo(Action<JsonData, int> del)
    {
        bool bRet = false;

        TableDungeonDaily tblDungeonDaily = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>();
        
        TableDungeonDaily.Data tblData = tblDungeonDaily.GetData(DateTime.Today.DayOfWeek, Global.EDIFFICULT.EASY);

        // 건물 레벨 체크
        bool bCheck = true;
        if(tblData != null)
        {
            ObjectBuilding objBuilding = JalroRio.SingletonBase<ObjectManager>.Instance.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE);

            if(objBuilding != null)
            {
                bCheck = objBuilding.Level < tblData.need_bldg_level;
            }
        }

        if (bCheck == false)
        {
            if (m_daily_last_info_time != 0)
            {
                DateTime localtime = JalroRio.GlobalBase<TimeManager>.Instance.GetLocalDateTime(m_daily_last_info_time);

                if (localtime.Day != JalroRio.GlobalBase<TimeManager>.Instance.LocalDateTime.Day)
                {
                    bRet = true;

                    OnRequest_DailyInfo(del);
                }
            }
            else
            {
                bRet = true;

                OnRequest_DailyInfo(del);
            }
        }

        // When this returns false, del was not stored and will not be called.
        return bRet;
    }

    // 첫 사냥터 입장을 할 수 있는가? 
    public bool GetDaily_IsCanFirstPlay()
    {
        bool bRet = false;

        // 건물 레벨 체크
        TableDungeonDaily tblDungeonDaily = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>();

        TableDungeonDaily.Data tblData = tblDungeonDaily.GetData(DateTime.Today.DayOfWeek, Global.EDIFFICULT.EASY);

        bool bCheck = true;
        if (tblData != null)
        {
            ObjectBuilding objBuilding = JalroRio.SingletonBase<ObjectManager>.Instance.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_SEVENGATE);

            if (objBuilding != null)
            {
                bCheck = objBuilding.Level < tblData.need_bldg_level;
            }
        }

        if (bCheck == false)
        {
            // True only when the dungeon is unlocked and both cached counts are 0, as last set by
            // an info, reset or start response.
            bRet = GetDaily_EntryCount() == 0 && GetDaily_ResetCount() == 0;
        }

        return bRet;
    }

    public void OnRequest_DailyInfo(Action<JsonData, int> del)
    {
        Dictionary<string, object> jsonDatas = GlobalFunction.GetBasePackget();

        // Recorded when the request is sent, not when it succeeds; GetDaily_LoadInfo uses it to
        // skip further requests on the same day.
        m_daily_last_info_time = JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;

        SetDelegate(del);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/dungeon/daily/info", jsonDatas, OnResponse_DailyInfo);
    }

    private void OnResponse_DailyInfo(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

            UIUserResouce_Manager.instance.UpdateMoney();

            // week_type arrives as a number and is cast to DayOfWeek, where 0 is Sunday; for
            // example, 3 becomes Wednesday.
            byte week_type = 0;
            ConvertJson.To(jsonData, "week_type", ref week_type);
            m_daily_week_type = (System.DayOfWeek)week_type;
            ConvertJson.To(jsonData, "daily_cnt", ref m_daily_cnt);
            ConvertJson.To(jsonData, "daily_reset_cnt", ref m_daily_reset_cnt);
        }

        // Runs on failure as well, so the caller's delegate receives the error code.
        OnDelegate_Request(jsonData, errorCode);
    }

    public void OnRequest_DailyEntryReset(Action<JsonData, int> del)
    {
        Dictionary<string, object> jsonDatas = GlobalFunction.GetBasePackget();

        SetDelegate(del);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/dungeon/daily/entry.reset", jsonDatas, OnResponse_DailyEntryReset);
    }

    private void OnResponse_DailyEntryReset(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

            UIUserResouce_Manager.instance.UpdateMoney();

            UISystemMessage.ShowText(GlobalFunction.GetString(10180015));

            // Unlike the info response, the counts here are read from the nested dungeon_daily
            // object, and they stay unchanged if that object is absent.
            if(jsonData.Keys.Contains("dungeon_daily"))
            {
                ConvertJson.To(jsonData["dungeon_daily"], "daily_cnt", ref m_daily_cnt);
                ConvertJson.To(jsonData["dungeon_daily"], "daily_reset_cnt", ref m_daily_reset_cnt);
            }
        }

        OnDelegate_Request(jsonData, errorCode);
    }

    public void OnRequest_DailyStart(int dungeon_idx, Action<JsonData, int> del)
    {
        TableDungeonDaily.Data tblData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDungeonDaily>().GetData(dungeon_idx);

        // With no table row for dungeon_idx, no request is sent; the delegate is still called
        // through OnResponse_Cummon with null data and error code 1.
        if(tblData == null)
        {
            SetDelegate(del);

            OnResponse_Cummon(null, 1);

            return;
        }
  
        Dictionary<string, object> jsonDatas = GlobalFunction.GetBasePackget();

        jsonDatas.Add("difficult", tblData.difficult);

        SetDelegate(del);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/dungeon/daily/start", jsonDatas, OnResponse_DailyStart);
    }

    private void OnResponse_DailyStart(JsonData jsonData, int errorCode)
    {
        // On success the cached entry count is raised by one locally; the time stamp below is
        // refreshed either way.
        if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.NONE))
            m_daily_cnt++;

        m_daily_last_info_time = JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;

        OnResponse_Cummon(jsonData, errorCode);
    }

    /// <summary>
    /// One ReceiveHandler is created on first use and shared by all requests, so each request hands
    /// it the delegate for its own reply.
    /// </summary>
    public void SetDelegate(Action<JsonData, int> del)
    {
        if(m_receiveHandler == null)
        {
            m_receiveHandler = new ReceiveHandler();
        }

        m_receiveHandler.SetDelegate(del);
    }

    // 딜리게이트 통합 적용
    public void OnDelegate_Request(JsonData jsonData, int errorCode)
    {
        if(m_receiveHandler != null)
        {
            m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
        }
    }
    
    /// <summary>
    /// Shared ending for responses: on success it updates user data and money, then it forwards the
    /// result to the stored delegate.
    /// </summary>
    private void OnResponse_Cummon(JsonData jsonData, int errorCode)
    {
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
        {
            JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

            UIUserResouce_Manager.instance.UpdateMoney();
        }

        OnDelegate_Request(jsonData, errorCode);
    }


}
