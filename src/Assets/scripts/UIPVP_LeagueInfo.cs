/*
 * A PVP league info screen fills a scrolling list from the league table each time it is activated.
 */
using System.Linq;
using System.Collections.Generic;
using Monster;

public class UIPVP_LeagueInfo : JalroRio.UIBase
{
    private UIPVP_LeagueInfoList m_infoList = null;

    #region implement of IUI
    protected override void Init()
    {
        if (IsInit.Equals(false))
        {
            base.Init();
            m_infoList = JalroRio.UITool.FindComponent<UIPVP_LeagueInfoList>(transform, "Anim/Content/ScrollView");
        }
    }

    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        var leageuTable = JalroRio.SingletonBase<TableManager>.Instance.Get<TablePVPLeague>();
		// League 1 is left out and the rest are sorted from the highest idx down. For example, idx
		// 1 to 5 give 5, 4, 3, 2.
		List<TablePVPLeague.Data> list = leageuTable.dict.Values.Where(data => data.idx > 1).OrderByDescending(data => data.idx).ToList();
        m_infoList.SetData(list);

        m_infoList.Open();

        PlayAnim(true, true);
    }
    #endregion

    #region ui event
    public override void OnClickBack()
    {
        base.OnClickBack();
        this.Close<UIPVP_LeagueInfo>(null);
	}
	#endregion
}
