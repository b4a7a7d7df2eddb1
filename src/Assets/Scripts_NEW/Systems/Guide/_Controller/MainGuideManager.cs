/*
 * Tracks the player's main guide step, a TableGuide group index saved in PlayerPrefs per user, and
 * moves it forward when the current group's end condition holds. Reading GuideIdx first loads the
 * saved step (or 1) and runs EndCheck. StartCheck, EndCheck, SetNext and GatherEnd each look up
 * the group's first row and test its start or end CheckData through GuideManager.CheckType. When a
 * step completes, SetNext stores group_next, activates the guide and checks again, so steps that
 * are already satisfied are passed in one chain.
 */
using UnityEngine;
using JalroRio;


namespace Guide
{
	public class MainGuideManager
	{
		private const int kGuideStartIdx	= 1;

		private int guide_idx;

		private bool m_isActivate	= false;

		//=================================================================================================
		private string GuideKey { get { return UserDataManager.Instance.users != null ? "guide" + "_" + UserDataManager.Instance.User_IDX : "guide";} }
		public int GuideIdx
		{
			get { 
				if (UserDataManager.Instance.users == null)
				{
					return 0;
				}
				// A value of 0 or less means the step is not loaded yet. Assigning through the
				// setter writes the loaded or starting value back to PlayerPrefs. The following
				// EndCheck then reads a positive guide_idx, so it does not come back here.
				if (guide_idx <= 0) {
					GuideIdx = !PlayerPrefs.HasKey(GuideKey) ? kGuideStartIdx : PlayerPrefs.GetInt(GuideKey);
					if (guide_idx > 0)
						EndCheck();
				}
				return guide_idx;
			}
			set {
				guide_idx = value;

				PlayerPrefs.SetInt(GuideKey, guide_idx);
				PlayerPrefs.Save();
			}
		}
		public bool IsActivate { get { return m_isActivate;} }

        //=================================================================================================
        public void Stop()
        {
            m_isActivate = false;
        }
        public string GetGuideDescript()
        {
            string desc = string.Empty;

            TableGuide.Data main_guide_data = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupFirstData(GuideIdx);
            if (main_guide_data != null)
            {
                desc = main_guide_data.desc.GetString();
            }

            return desc;
        }
        public void StartCheck()
		{
			TableGuide.Data main_guide_data = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupFirstData(GuideIdx);
			if (main_guide_data != null)
			{
				bool is_guide_on	= CheckSubType(main_guide_data.start_data);

				if (is_guide_on)
				{
					SetGuide();
				}
                else{
                    EndCheck();
                }
			}
			else
			{
                m_isActivate = false;
			}
		}

		public void EndCheck()
		{
			TableGuide.Data main_guide_data = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupFirstData(GuideIdx);
			if (null != main_guide_data)
			{
				bool is_guide_end	= CheckSubType(main_guide_data.end_data);

				if (is_guide_end)
				{
					SetNext();
				}
				else if (!m_isActivate)
				{
					SetGuide();
				}
				else
				{
					CheckAllComponents();
				}
			}
		}

		public void SetNext()
		{
			TableGuide.Data main_guide_data = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupFirstData(GuideIdx);
			if (main_guide_data != null)
			{
				// For example, at group 3 with group_next 4 the step is saved as 4, and EndCheck
				// then tests group 4's end condition, recursing while each next group is already
				// finished.
				GuideIdx	= main_guide_data.group_next;
				SetGuide();

				EndCheck();
			}
		}

		void SetGuide()
		{
            m_isActivate = true;

			RefreshLobby();
			CheckAllComponents();
		}

		public void GatherEnd(int bldg_idx)
		{
            if (!m_isActivate) return;

			TableGuide.Data guide_sub_data = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupFirstData(GuideIdx);
			if (guide_sub_data != null)
			{
				if (guide_sub_data.end_data.check_type == ECheck_Type.BLDG_GatherEnd && guide_sub_data.end_data.target_idx == bldg_idx)
				{
					SetNext();
				}
			}
		}

		void RefreshLobby()
		{
			SingletonBase<GuideManager>.Instance.RefreshLobby();
		}
		void CheckAllComponents()
		{
			SingletonBase<GuideManager>.Instance.CheckAllComponents();
		}
		bool CheckSubType(CheckData t_data)
		{
			return GuideManager.CheckType(t_data.check_type, t_data.target_idx, t_data.check_value);
		}
	}
}
