using JalroRio;
using LitJson;

namespace UIClan
{
    /// <summary>
    /// 클랜전 - 참가자 선택 정보 리스트
    /// </summary>
    public class UIClan_ClanWar_UsersList : UIListBase<ClanWarUsersData>
    {
    }
}
