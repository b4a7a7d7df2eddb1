/*
 * Runs the sub guide, a chain of TableGuideSub groups whose position is held only in memory and
 * goes back to group 1 after Stop. SetStart, SetEnd and SetNext look up the group's first row and
 * pass its CheckData to GuideManager.CheckType with the CheckStart, CheckEnd or CheckNext
 * callback. Only one check may be pending at a time, and a Restart asked for meanwhile is carried
 * out by that check's callback. A passing start or next check activates the guide, a failing one
 * moves to group_next, and a failing end check restarts from the first group.
 */
using UnityEngine;
using JalroRio;

using System;

namespace Guide
{
    public class SubGuideManager
    {
        private const int kGuideStartIdx	= 1;

        private int guide_idx;

        private bool m_isActivate	= false;

        //=================================================================================================
		public int GuideIdx
		{
			get {
                if (UserDataManager.Instance.users == null)
				{
					return 0;
				}
				// 0 marks an unset position, so the first read after Stop yields group 1.
				if (guide_idx == 0)
				{
					guide_idx = kGuideStartIdx;
				}
				return guide_idx;
			}

			set {
				guide_idx = value;
			}
		}
        public bool IsActivate { get { return m_isActivate;} }

        //=================================================================================================
        public void Stop()
        {
            m_isActivate = false;
			// Resetting to 0 makes the next SetStart begin again from kGuideStartIdx.
			guide_idx = 0;
        }

        public string GetGuideDescript()
        {
            string desc	= string.Empty;

            if (IsActivate)
            {
                TableGuideSub.Data sub_guide_data = SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
                if (sub_guide_data != null)
                {
                    desc = sub_guide_data.desc.GetString();
                }
            }

            return desc;
        }

		/// <summary>
		/// Non-null while a check request waits for its callback; CheckSubType drops new requests
		/// until the callback clears it.
		/// </summary>
		private Action<bool>		checkrequest_Delegate;
		/// <summary>
		/// Set when Restart arrives during a pending check; each callback tests it first and
		/// restarts instead of acting on its result.
		/// </summary>
		private bool				restart_try;

		public void Restart()
		{
			// 진행 중에만 중단 시키는 것이 다른 메시지에 의해 밀려서 부정확하게 되는 것을 막을 수 있다.
			// 중첩 처리도 같이 처리 되야 한다.
			if (checkrequest_Delegate == null)
			{
				restart_try		= false;
				Stop();
				
				SetStart();
			}
			else
			{
				restart_try		= true;
			}
		}

        public void SetStart()
        {
			PrintState("SetStart", GuideIdx);

            TableGuideSub.Data subtable_data		= SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
            if (subtable_data != null)
            {
                CheckSubType(CheckStart, subtable_data.check_data);
            }
            else
            {
                Stop();
            }
        }

        public void SetEnd()
        {
			PrintState("SetEnd", GuideIdx);

			TableGuideSub.Data subtable_data		= SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
            if (subtable_data != null)
            {
                CheckSubType(CheckEnd, subtable_data.check_data);
            }
            else
            {
                Stop();
            }
        }
        public void SetNext(int next_group)
        {
			PrintState("SetNext", GuideIdx);

			// The new group is set before the lookup; if the table has no such group, the chain
			// ends in Stop, which also resets the position.
			GuideIdx				= next_group;
            TableGuideSub.Data subtable_data		= SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
            if (subtable_data != null)
            {
                CheckSubType(CheckNext, subtable_data.check_data);
            }
            else
            {
                Stop();
            }
           
        }

        void SetGuide()
        {
            m_isActivate = true;

            RefreshLobby();
        }

		void PrintState(string function_name, int pGuide_idx)
		{
		}

        void RefreshLobby()
        {
            SingletonBase<GuideManager>.Instance.RefreshLobby();
        }

        void CheckStart(bool checkOn)
        {
			PrintState("CheckStart", GuideIdx);
			checkrequest_Delegate	= null;

			// The result is discarded when a restart was requested, since it belongs to the chain
			// being replaced.
			if (restart_try)
			{
				Restart();
				return;
			}

            if (checkOn)
            {

                SetGuide();
			}
            else
            {
				TableGuideSub.Data subtable_data		= SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
				// A failed start condition skips to group_next; for example, group 2 with
				// group_next 5 checks group 5 next through CheckNext.
				SetNext(subtable_data.group_next);
            }
        }
        void CheckEnd(bool checkOn)
        {
			PrintState("CheckEnd", GuideIdx);
			checkrequest_Delegate	= null;

			if (restart_try)
			{
				Restart();
				return;
			}

			// A passing end check leaves the guide as it is; a failing one drops back to group 1.
			if (!checkOn)
			{
				Restart();
			}
        }
        void CheckNext(bool checkOn)
        {
			PrintState("CheckNext", GuideIdx);
			checkrequest_Delegate	= null;

			if (restart_try)
			{
				Restart();
				return;
			}

			if (checkOn)
            {
                SetGuide();
			}
            else
            {
				TableGuideSub.Data subtable_data		= SingletonBase<TableManager>.Instance.Get<TableGuideSub>().GetGroupFirstData(GuideIdx);
				SetNext(subtable_data.group_next);
            }
        }
        void CheckSubType(Action<bool> del, CheckData t_data)
        {
			if (checkrequest_Delegate != null)
			{
				return;
			}

			// The callback is stored before the request is sent, so a callback coming back from
			// CheckType finds and clears it.
			checkrequest_Delegate	= del;
			SingletonBase<GuideManager>.Instance.CheckType(del, t_data);
        }
    }
}
