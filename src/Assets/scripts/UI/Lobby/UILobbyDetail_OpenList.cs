/*
 * Builds and draws the list of buildings that open up when a normal building goes from one level
 * to the next. DataUpdate compares the per-group building counts of the current and next level in
 * the count table. Each group whose count rises becomes one OpenListData per building in that
 * group, and the list is handed to the base list. OnUpdateItem then fills each item object from
 * that data.
 */
namespace LobbyDetail
{
    using System.Collections.Generic;
    using UnityEngine;

    public class UILobbyDetail_OpenList : UIListBase<OpenListData>
    {
        #region Mono
        void OnEnable() { SetFocus(0); }
        #endregion Mono


        #region Public
        /// <summary>
        /// The list is cleared (SetData null) when the user building at index user_bldg is not
        /// NORMAL or the count table has no row for bldg_level + 1. Example: current {5:0, 7:2} and
        /// next {5:1, 7:2, 9:1} give entries only for group 5, marked new with an added count of 1.
        /// Group 7 is unchanged, and group 9 is skipped because only keys of the current row are
        /// walked.
        /// </summary>
        public void DataUpdate(int user_bldg, int bldg_level)
        {
            TableBuilding a_tBuilding = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuilding>();
            TableBuildingCnt a_tBuildingCnt = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuildingCnt>();

            UserDataManager.Users_Bldg a_target = JalroRio.GlobalBase<UserDataManager>.Instance.users_bldgs[user_bldg];
            TableBuilding.Data a_data = a_tBuilding.GetData(a_target.Bldg_IDX);
            if (GlobalFunction.EBUILDING_TYPE.NORMAL != a_data.bldg_type)
            {
                SetData(null);
                return;
            }

            if (a_tBuildingCnt.IsContainsKey(bldg_level + 1) == false)
            {
                SetData(null);
                return;
            }

            Dictionary<int, int> a_dcurBldgCnt = a_tBuildingCnt.GetData(bldg_level);
            Dictionary<int, int> a_dnextBldgCnt = a_tBuildingCnt.GetData(bldg_level + 1);

            List<OpenListData> a_list = new List<OpenListData>(2);
            foreach (KeyValuePair<int, int> a_group in a_dcurBldgCnt)
            {
                if (a_dnextBldgCnt.ContainsKey(a_group.Key) == false)
                {
                    continue;
                }

                // Only groups whose count grows get entries, and every building of such a group
                // gets one with the same new flag and difference.
                if (a_group.Value < a_dnextBldgCnt[a_group.Key])
                {
                    List<TableBuilding.Data> a_listBuildingData = a_tBuilding.GetDataByGroupIdx(a_group.Key);

                    for (int i = 0; i < a_listBuildingData.Count; ++i)
                    {
                        OpenListData a_data2 = new OpenListData(a_listBuildingData[i].atlas, a_listBuildingData[i].sprite_name, a_group.Value == 0, (byte)(a_dnextBldgCnt[a_group.Key] - a_group.Value));

                        a_list.Add(a_data2);
                    }
                }
            }

            SetData(a_list);
        }
        #endregion Public


        #region Private implementation
        protected override void OnUpdateItem(int index, GameObject go)
        {
            // The icon sprite is used without a null check, so each item object needs an
            // IconSprite child; the new badge and count label are optional.
            OpenListData a_data = GetData(index);

            Transform a_tr = go.transform;

            UISprite a_sprIcon = JalroRio.UITool.FindComponent<UISprite>(a_tr.FindChild("IconSprite"));
            UISprite a_sprNew = JalroRio.UITool.FindComponent<UISprite>(a_tr.FindChild("iconNew"));
            UILabel a_lblCount = JalroRio.UITool.FindComponent<UILabel>(a_tr.FindChild("lblCount"));

            a_sprIcon.atlas = JalroRio.SingletonBase<AtlasManager>.Instance.GetAtlas(a_data.Atlas);          
            a_sprIcon.spriteName = a_data.SpriteName;

            if (null != a_sprNew)
            {
                a_sprNew.gameObject.SetActive(a_data.IsNew);
            }

            if (null != a_lblCount)
            {
                // The custom format "x#" puts a literal x before the count, so 3 is shown as x3.
                a_lblCount.text = a_data.AddCount.ToString("x#");
            }
        }
        #endregion Private implementation
    }
}
