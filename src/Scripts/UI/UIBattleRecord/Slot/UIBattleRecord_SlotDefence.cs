/*
 * Defence record row that adds the attacker's deck, a new-record icon and the revenge button to
 * the shared row. UpdateUI casts Data to RECORD_DEFENCE, so this slot must only receive defence
 * records. It also picks the revenge click handler from battle_mode: "N" rows show the remaining
 * revenge tries and can send a revenge event, while other rows show the revenge mark and only
 * display a message. The revenge limit of 2 appears in both UpdateUI and delPlayRevenge.
 */
namespace UIBattleRecord.List
{
	using UnityEngine;

    public class UIBattleRecord_SlotDefence : UIBattleRecord_SlotBase
	{
		private UIBattleSlot_Module.DECKINFO_MODULE 	deckInfo_Module;
		private UISprite				m_imgNew;

		private GameObject				revengeMark;
		private UIButton				revangeButton;
		private GameObject				objData;
		private UILabel					revengeCount;

		private System.Action			onRevenge;

		public override void Init ()
	    {
	        if(IsInit.Equals(false))
	        {
				base.Init();
				
				deckInfo_Module = new UIBattleSlot_Module.DECKINFO_MODULE(this.transform.FindChild("data/Deck").transform);
				m_imgNew = JalroRio.UITool.FindComponent<UISprite>(transform, "data/iconNew");

				revengeMark = JalroRio.UITool.FindGameObject(transform, "data/Revenge");

				revangeButton = JalroRio.UITool.FindComponent<UIButton>(transform, "data/Buttons/btnRevenge");
				revangeButton.onClick.Clear();
				revangeButton.onClick.Add(new EventDelegate(onClicked_Revenge));

				// The count label sits under the "Data" child of the revenge button, so it is
				// shown or hidden along with that child.
				objData = JalroRio.UITool.FindGameObject((MonoBehaviour)revangeButton, "Data");
				revengeCount = JalroRio.UITool.FindComponent<UILabel>(objData, "Count/lblCount");

				isDefence = true;
			}
	    }

	    protected override void UpdateUI ()
	    {
			base.UpdateUI();

			UIBattleSlot_Module.RECORD_DEFENCE data = (UIBattleSlot_Module.RECORD_DEFENCE)Data;

            // The new icon is shown when new_yn is "Y" in either case.
            m_imgNew.enabled = data.new_yn.ToUpper().Equals("Y");
			deckInfo_Module.Set_Data(data.avatar, data.deck);

			// The button state is reset to Normal on each refresh.
			revangeButton.SetState(UIButtonColor.State.Normal, true);

			if (data.battle_mode.Equals("N"))
			{
				objData.SetActive(true);
				revengeMark.SetActive(false);

				int maxRevengeCount = 2;

				// Shows remaining and maximum tries; with revenge_cnt 1 the template receives 1
				// and 2.
				revengeCount.text = string.Format(GlobalFunction.GetString(10080024), maxRevengeCount - data.revenge_cnt, maxRevengeCount);

				onRevenge = delPlayRevenge;
			}
			else
			{
				objData.SetActive(false);
				revengeMark.SetActive(true);
				
				onRevenge = delRevengeByRevenge;
			}
	    }
	    
		public override void Release()
		{
	        base.Release();
	    
	        if(deckInfo_Module != null)
	        {
	            deckInfo_Module.OnRelease();
	        }

			m_imgNew = null;

			revangeButton = null;
		}

		private void onClicked_Revenge()
		{
			// Until UpdateUI has run, no handler is set and the click does nothing.
			if( onRevenge != null )
			{
				onRevenge();
			}
		}

		private void delPlayRevenge()
		{
			if( Data == null )
				return;

			UIBattleSlot_Module.RECORD_DEFENCE data = (UIBattleSlot_Module.RECORD_DEFENCE)Data;

			int maxRevengeCount = 2;

			// The limit is checked before protection, so a row at the limit shows the limit
			// message even when protected. Only if both checks pass is the revenge event sent with
			// the token, the target and the current count.
			if (data.revenge_cnt >= maxRevengeCount)
			{
				UISystemMessage.ShowText(10120030);
			}
			else if (data.IsProtect == true)
			{
				UISystemMessage.ShowText(10120017);
			}
			else
			{
				(this.m_controller as UIBattleRecord_ListBase).AddEvent(UIBattleRecord_Manager.EVENT_TYPE.REVENGE_CLICK, data.revenge_game_token, data.target_idx, data.revenge_cnt);
			}
		}

		private void delPlayRevengeCountOver()
		{
			UISystemMessage.ShowText(10120030);
		}

		private void delRevengeByRevenge()
		{
			UISystemMessage.ShowText(10120029);
		}
	}
}
