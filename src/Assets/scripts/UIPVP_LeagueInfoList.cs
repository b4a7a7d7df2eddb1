/*
 * A list of league table rows that uses the generic list base with nothing added.
 */
using Monster;

public class UIPVP_LeagueInfoList : UIListBase<TablePVPLeague.Data>
{
}
