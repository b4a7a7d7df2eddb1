/*
 * Collects items into a batch and reports whether a request may be sent now, based on server time
 * elapsed since the last Clear.
 */
using System;
using System.Collections.Generic;

/* 다수의 데이터를 받아서 대기시킨 후 한번에 요청하려는 도구. */
public class WaitRequester<T> {
    double m_lastTime = 0;
    public Func<int> WaitTime = null;
    List<T> m_lstData = new List<T>();

    public bool IsCanRequest {
        // A request is allowed when the batch is empty or when WaitTime() server-time units have
        // passed since Clear; WaitTime must be assigned before this is read.
        get { return m_lstData.Count <= 0 || (m_lastTime + WaitTime() < JalroRio.GlobalBase<TimeManager>.Instance.ServerTime); } }
    /// <summary>
    /// The remaining time is truncated but never below 1 while waiting: last 100, wait 5 and now
    /// 103.5 gives 1.
    /// </summary>
    public int RemainTime { get { return IsCanRequest.Equals(false) ? Math.Max(1, (int)(m_lastTime + WaitTime() - JalroRio.GlobalBase<TimeManager>.Instance.ServerTime)) : 0; } }
    public void Add(T addData) { m_lstData.Add(addData); }
    public void SetData(List<T> setList) { m_lstData = setList; }
    public List<T> GetData() { return m_lstData; }
    public void Clear()
    {
        // Stamping the time here means calling Clear after sending starts the next wait.
        m_lastTime = JalroRio.GlobalBase<TimeManager>.Instance.ServerTime;
        m_lstData.Clear();
    }
}
