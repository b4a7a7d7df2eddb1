/*
 * Lists the avatar units for one defence building and puts the focus on the avatar that building
 * currently holds. PrevOpen builds the rows from the unit table's GetDataIdxArray(1). Unless
 * m_allView is set, it keeps only the avatars the user owns. SetBaseIndex then finds the
 * building's current avatar, and PostOpen focuses that row. Clicks on any other avatar go to
 * onClickSlot; clicks on the current one are ignored.
 */
namespace UIArmy
{
    using JalroRio;
    using System;
    using System.Collections.Generic;

    public class UIArmy_DefenceAvatarList : UIListBase<int>, IUIArmyList
    {
        /// <summary>
        /// The unit index saved on the building (its Save_Data); it keeps its old value if the
        /// building is not in the user's buildings.
        /// </summary>
        private int m_selectAvatar;
        /// <summary>
        /// Must be set through SetBLDG before Open, since PrevOpen reads it through SetBaseIndex.
        /// </summary>
        private int m_selectBLDG;
        public bool m_allView;
        public Action<int> onClickSlot;

        public UIArmy_DefenceAvatarList()
        {
        }

        private void DataUpdate()
        {
            TableUnit orCreateTable = SingletonBase<TableManager>.Instance.Get<TableUnit>();
            List<int> allList = new List<int>(orCreateTable.GetDataIdxArray(1));
            List<int> viewList = new List<int>(2);
            // With m_allView set, the ownership filter is skipped and every listed unit is shown.
            if (this.m_allView)
            {
                viewList = allList;
            }
            else
            {
                for (int i = 0; i < allList.Count; i++)
                {
                    if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(allList[i]))
                    {
                        viewList.Add(allList[i]);
                    }
                }
            }
            base.SetData(viewList);
            this.SetBaseIndex();
        }

        public int GetBLDG()
        {
            return this.m_selectBLDG;
        }

        /// <summary>
        /// Returns Use for the building's current avatar, Select for any other owned avatar, and
        /// None otherwise.
        /// </summary>
        public EViewType GetViewType(int unitIndex)
        {
            if (this.m_selectAvatar.Equals(unitIndex))
            {
                return EViewType.Use;
            }
            if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(unitIndex))
            {
                return EViewType.Select;
            }
            return EViewType.None;
        }

        public override void OnClickBack()
        {
            base.OnClickBack();
            base.Close(true);
        }

        public void OnClick_AvatarUse(int unitIndex)
        {
            // Only a different avatar triggers the callback, so the current one never causes a
            // request.
            if (!this.m_selectAvatar.Equals(unitIndex) && (this.onClickSlot != null))
            {
                this.onClickSlot(unitIndex);
            }
        }

        public void OnClick_Buy(int unitIndex)
        {
        }

        public void OnClick_Lock(int unitIndex)
        {
        }

        public void OnClick_Select(int unitIndex)
        {
            if (!this.m_selectAvatar.Equals(unitIndex) && (this.onClickSlot != null))
            {
                this.onClickSlot(unitIndex);
            }
        }

        public void OnClick_Use(int unitIndex)
        {
        }

        protected override void PostOpen()
        {
            base.PostOpen();
            base.SetFocus(base.baseSelectIndex, true);
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            this.DataUpdate();
        }

        /// <summary>
        /// Recomputes the current avatar, selects its row, refreshes and focuses it.
        /// </summary>
        public void ReData()
        {
            this.SetBaseIndex();
            base.m_selectIndex = base.baseSelectIndex;
            base.Refresh();
            base.SetFocus(base.baseSelectIndex, false);
        }

        public void SetBLDG(int bldg)
        {
            this.m_selectBLDG = bldg;
        }

        /// <summary>
        /// Defaults to row 0 when the avatar is not found. For example, with rows [A, B, C] and the
        /// building saving B, baseSelectIndex becomes 1.
        /// </summary>
        private void SetBaseIndex()
        {
            base.baseSelectIndex = 0;
            if (GlobalBase<UserDataManager>.Instance.users_bldgs.ContainsKey(this.m_selectBLDG))
            {
                UserDataManager.Users_Bldg userBldg = GlobalBase<UserDataManager>.Instance.users_bldgs[this.m_selectBLDG];
                this.m_selectAvatar = userBldg.Save_Data;
            }
            for (int i = 0; i < base.DataList.Count; i++)
            {
                if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(base.DataList[i]))
                {
                    UserDataManager.Users_Avatar avatar = GlobalBase<UserDataManager>.Instance.users_avatars[base.DataList[i]];
                    // Matches the owned avatar's Unit_IDX against the saved value, not the row
                    // value itself.
                    if (avatar.Unit_IDX.Equals(this.m_selectAvatar))
                    {
                        base.baseSelectIndex = i;
                        break;
                    }
                }
            }
        }
    }
}
