/*
 * A screen lists the ranked members of one PVP league, opened with a league idx. Activate shows
 * the league's icon and name from the table, then Request_RankingLeague either reuses the cached
 * list in that league's WaitRequester or asks the server. The reply clears that cache, fills it
 * with a MemberData for each league_ranking entry, and opens the member list from it. MemberData
 * copies one JSON ranking entry into public fields.
 */
using System.Collections.Generic;
using LitJson;
using Monster;
using UI_PVP;

public class UIPVP_LeagueMember : JalroRio.UIBase
{
    private UISprite m_imgIcon = null;
    private UILabel m_lblLeagueName = null;
    private UIPVP_LeagueMemberList m_memberlist = null;
    // 여기에서는 리그 순위 데이터를 리그 별 10초 캐싱한다. 
    private int m_league_idx = 0;
    private const int kWaitTime = 10; 
    /// <summary>
    /// One cache per league idx, created on first use by WaitRequester().
    /// </summary>
    private Dictionary<int, WaitRequester<MemberData>> m_WaitRequester = null;
    WaitRequester<MemberData> WaitRequester(int league_idx)
    {
        if (m_WaitRequester == null)
        {
            m_WaitRequester = new Dictionary<int, WaitRequester<MemberData>>();
        }
        if(m_WaitRequester.ContainsKey(league_idx) == false)
        {
            m_WaitRequester.Add(league_idx, new WaitRequester<MemberData>());
            // WaitTime is passed as a method, so the requester reads the 10-second limit through
            // it.
            m_WaitRequester[league_idx].WaitTime = WaitTime;
        }
        return m_WaitRequester[league_idx];
    }

    int WaitTime()
    { return kWaitTime; }

    protected override void Init()
    {
        if (!IsInit)
        {
            base.Init();

            m_imgIcon = JalroRio.UITool.FindComponent<UISprite>(transform, "Anim/Content/LeagueInfo/imgLeagueIcon");
            m_lblLeagueName = JalroRio.UITool.FindComponent<UILabel>(transform, "Anim/Content/LeagueInfo/lblLeagueName");
            m_memberlist = JalroRio.UITool.FindComponent<UIPVP_LeagueMemberList>(transform, "Anim/Content/ScrollView");
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);
        // args[0] must be an int league idx; the cast throws otherwise.
        m_league_idx = (int)args[0];

        var leagueTable = JalroRio.SingletonBase<TableManager>.Instance.Get<TablePVPLeague>();
        TablePVPLeague.Data leagueInfo =  leagueTable.GetData(m_league_idx);

        m_imgIcon.spriteName = leagueInfo.sprite;
        m_lblLeagueName.text = leagueInfo.name;

        Request_RankingLeague();
    }

    public override void OnClickBack()
    {
        base.OnClickBack();
        this.Close<UIPVP_LeagueMember>(null);
    }

	protected override void CloseAction()
	{
		base.CloseAction();

		// The member list is closed together with the screen.
		if (m_memberlist != null)
			m_memberlist.Close(true);
	}
    void Request_RankingLeague()
    {
        var waitRequester = WaitRequester(m_league_idx);
        // While the cache still blocks a new request, the stored list is shown and nothing is
        // sent.
        if(waitRequester.IsCanRequest == false)
        {
            m_memberlist.SetData(waitRequester.GetData());
            m_memberlist.Open();
            return;
        }

        Dictionary<string, object> package = GlobalFunction.GetBasePackget();
        package.Add("league_idx", m_league_idx);
        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/pvp/ranking/league", package, Response_RankingLeague, true);
    }
    
    void Response_RankingLeague(LitJson.JsonData jdata, int errorCode)
    {
        var waitRequester = WaitRequester(m_league_idx);
        // Cleared before success is checked, so a failed or malformed reply leaves an empty list
        // and the screen opens with no members.
        waitRequester.Clear();
        if (GlobalFunction.IsSuccess(jdata, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true && jdata.Keys.Contains("league_ranking") && jdata["league_ranking"].IsArray == true)
        {
            for (int i = 0; i < jdata["league_ranking"].Count; i++)
            {
                waitRequester.Add (new MemberData(jdata["league_ranking"][i]));
            }
        }

        // The list is opened on both the success and the failure path.
        m_memberlist.SetData(waitRequester.GetData());
        m_memberlist.Open();
    }
}


namespace UI_PVP
{
    public class UIPVP_LeagueMemberList : UIListBase<MemberData>
    { 
    }

    /// <summary>
    /// 리그에 속한 멤버 데이터
    /// </summary>
    public class MemberData
    {
        public int ranking;
        public int rank_point;
        public string u_idx;
        public string user_name;
        public int avatar_idx;

        public int win_cnt;
        public int lose_cnt;
        public string clan_name;
        public int clan_mark;
        /// <summary>
        /// Each field is filled from the JSON key of the same name.
        /// </summary>
        public MemberData(LitJson.JsonData jData)
        {
            ConvertJson.To(jData, "ranking", ref ranking);
            ConvertJson.To(jData, "rank_point", ref rank_point);
            ConvertJson.To(jData, "u_idx", ref u_idx);
            ConvertJson.To(jData, "user_name", ref user_name);
            ConvertJson.To(jData, "avatar_idx", ref avatar_idx);

            ConvertJson.To(jData, "win_cnt", ref win_cnt);
            ConvertJson.To(jData, "lose_cnt", ref lose_cnt);
            ConvertJson.To(jData, "clan_name", ref clan_name);
            ConvertJson.To(jData, "clan_mark", ref clan_mark);
        }
    }
}
