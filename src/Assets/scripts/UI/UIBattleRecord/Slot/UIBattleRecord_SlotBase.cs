/*
 * Abstract base for one battle record row: it fills the result, opponent and lost-resource modules
 * and handles the replay button. Init builds the modules once, guarded by IsInit. UpdateUI calls
 * Init itself, fills the modules from Data and enables replay only for records that have an id.
 * Subclasses set isDefence in their Init and it is passed to the result module together with
 * success_yn, while clicks reach the owning list as controller events.
 */
namespace UIBattleRecord.List
{
	using UnityEngine;

	/// <summary>
	/// 결과 슬롯 Base
	/// </summary>
	public abstract class UIBattleRecord_SlotBase : UIListSlotBase<UIBattleSlot_Module.RECORD_MODULE>
	{
		private UIBattleSlot_Module.RESULTINFO_MODULE 	resultInfo_Module;
		private UIBattleSlot_Module.USERINFO_MODULE 		attackerInfo_Module;
		private UIBattleSlot_Module.LOSTRES_MODULE 		lostRes_Module;
		private UIButton									replayBtn;

		/// <summary>
		/// Set by subclasses in Init; true for defence rows.
		/// </summary>
		protected bool										isDefence;

		public override void Init ()
        {
            if(IsInit.Equals(false))
            {
                base.Init();

				resultInfo_Module = new UIBattleSlot_Module.RESULTINFO_MODULE(this.transform.FindChild("data/Result").transform);
				attackerInfo_Module = new UIBattleSlot_Module.USERINFO_MODULE(this.transform.FindChild("data/User").transform);
				lostRes_Module = new UIBattleSlot_Module.LOSTRES_MODULE(this.transform.FindChild("data/LostRes").transform);

                // Clearing first leaves the replay handler as the only click handler on this
                // button.
                replayBtn = this.transform.FindChild("data/Buttons/btnReplay").GetComponent<UIButton>();
				replayBtn.onClick.Clear();
				replayBtn.onClick.Add(new EventDelegate(onClicked_Replay));
            }
        }

		protected override void UpdateUI ()
        {
			this.Init();

            resultInfo_Module.Set_Data(Data.success_yn, isDefence);
			// Elapsed time is server time minus battle_time, so 5000 and 4400 give 600. That value
			// goes through UIBattleRecord_Model.SetLastLoginTime before reaching the user module
			// with the clan and rank point.
			attackerInfo_Module.Set_Data(UIBattleRecord_Model.SetLastLoginTime((int)( JalroRio.GlobalBase<TimeManager>.Instance.ServerTime - Data.battle_time)), Data.clan_name, Data.clan_mark, Data.target_name, (int)Data.rank_point);
            lostRes_Module.Set_Data(Data.plunder_rank_point, Data.plunder_gold, Data.plunder_lime, Data.plunder_honor_point, Data.attr, true);

            // Rows without record_idx get a disabled replay button, and onClicked_Replay checks
            // the same condition.
            if(string.IsNullOrEmpty(Data.record_idx))
            {
                JalroRio.UITool.SetButtonEnable(replayBtn, false, true);
            }
            else
            {
                JalroRio.UITool.SetButtonEnable(replayBtn, true, true);
            }
        }

		/// <summary>
		/// The base release runs first, then each module is released and dropped.
		/// </summary>
		public override void Release()
		{
            base.Release();

            if(resultInfo_Module != null)
            {
                resultInfo_Module.OnRelease();
            }
            resultInfo_Module = null;

            if(attackerInfo_Module != null)
            {
                attackerInfo_Module.OnRelease();
            }
            attackerInfo_Module = null;

            if(lostRes_Module != null)
            {
                lostRes_Module.OnRelease();
            }
            lostRes_Module = null;

            replayBtn = null;
        }

		/// <summary>
		/// 리플레이 버튼 클릭
		/// </summary>
		private void onClicked_Replay()
		{
			// A missing record id shows an OK popup built from two string IDs instead of starting
			// a replay.
			if( string.IsNullOrEmpty(Data.record_idx) )
			{
				PopupManager.instance.AddPopup(
					10000010,
					10000011,
					PopupManager.POPUPTYPE.OK,
					null, null, true,
					UIBackgroundControl.EBackground_Type.COMMON);
			}
			else
			{
				// The replay event carrying record_idx goes to the owning list through
				// m_controller, but only while RequestHandler's queue count is 0; otherwise the
				// click is ignored.
				if( JalroRio.SingletonBase<RequestHandler>.Instance.GetQueue == 0 )
				{
					(this.m_controller as UIBattleRecord_ListBase).AddEvent(UIBattleRecord_Manager.EVENT_TYPE.REPLAY_CLICK, Data.record_idx );
				}
			}
		}
	}
}
