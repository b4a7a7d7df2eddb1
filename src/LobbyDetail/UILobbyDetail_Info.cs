/*
 * Shows the description text of the user's selected building, looked up in the building table. Set
 * runs the guarded Init before writing the label, and Refresh simply calls Set again.
 */
using UnityEngine;

using JalroRio;

namespace LobbyDetail
{
    public class UILobbyDetail_Info : UILobbyDetail_PartBase
    {
        GameObject m_objInfo;
        UILabel m_lblInfo;

        protected override void Init()
        {
            if (IsInit == true)
            {
                return;
            }

            base.Init();

            Transform _trBase = transform;
            // The label is looked up once under the child "lblDesc" and reused on every Set.
            m_lblInfo = UITool.FindComponent<UILabel>(_trBase.FindChild("lblDesc"));
        }

        public override void Set()
        {
            Init();

            UserDataManager.Users_Bldg _usersBLDG = GlobalBase<UserDataManager>.Instance.users_bldgs[lobbyDetail.GetUsersBLDGIndex()];
            TableBuilding.Data _dataBuilding = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(_usersBLDG.Bldg_IDX);

            m_lblInfo.text = _dataBuilding.desc;
        }

        public override void Refresh()
        {
            base.Refresh();
            Set();
        }
    }
}
