/*
 * A single quest row. Init caches the child widgets once and wires the receive button, and
 * UpdateUI shows the completion state of the bound data. Clicking receive first checks that the
 * reward item type can be added, then asks QuestManager to complete the quest. On success the
 * button collider is turned off, the quest window's new marks refresh, and AnimChangeSlot runs.
 * That coroutine either animates to the quest's next inning or shows the completed marker, then
 * refreshes the owning list's top slot and redraws this row.
 */
using System.Collections;
using UnityEngine;
using JalroRio;
using UIQuest;

namespace UIQuest
{
	public class	UIQuestSlot : UIListSlotBase<QuestManager.Data>
	{
		TweenerStep.NguiAnimStepBase m_anim = null;
		UIQuestInfo	m_questInfo;
		UIButton	m_btnReceive;

		Transform	m_objComplete;
		Transform	m_objCompleted;

		Transform	m_objEffect = null;

		public override void Init()
		{
			if( m_questInfo == null ) {
				Transform trans = transform;
				m_questInfo = trans.FindChild( "QuestInfo" ).GetComponent<UIQuestInfo>();
				m_btnReceive = trans.FindChild( "btnReceive" ).GetComponent<UIButton>();
				m_objComplete = trans.FindChild( "Complete" );
				m_objCompleted = trans.FindChild( "Completed" );
				
				m_objEffect = trans.FindChild( "Effect" );
				EventDelegate.Set( m_btnReceive.onClick, new EventDelegate( OnClick_Receive ) );
				
				m_anim = GetComponent<TweenerStep.NguiAnimStepBase>();
			}
		}
		/// <summary>
		/// Set by OnClick_Receive and read later by AnimChangeSlot, after the server reply arrives.
		/// </summary>
		TableQuest.Data questData;
		void	UpdateData()
		{
			Init();

			m_questInfo.UpdateQuestData( Data);

			bool isComplete = m_questInfo.UpdateQuestData( Data );
			UITool.SetButtonEnable( m_btnReceive, isComplete && Data.Reward.Equals( false ), true );
		}

		protected override void UpdateUI()
		{
			Init();

			bool isComplete = m_questInfo.UpdateQuestData( Data );
			// The button is enabled only for a completed quest whose reward has not been taken
			// yet.
			UITool.SetButtonEnable( m_btnReceive, isComplete && Data.Reward.Equals( false ), true );

			if( m_objComplete != null ) {
				m_objComplete.gameObject.SetActive( isComplete && Data.Reward.Equals( false ) );
			}

			if( m_objCompleted != null ) {
				m_objCompleted.gameObject.SetActive( isComplete && Data.Reward.Equals( true ));
			}

			if( m_objEffect != null ) {
				m_objEffect.gameObject.SetActive( false );
			}
		}

		
		void OnClick_Receive()
		{
			questData = SingletonBase<TableManager>.Instance.Get<TableQuest>().GetData( Data.Code, Data.Inning );

			string sMessage = string.Empty;
			if(GlobalBase<UserDataManager>.Instance.CheckAddableResource(questData.ItemType, out sMessage, true))
			{
				SingletonBase<QuestManager>.Instance.Request_QuestComplete( questData.IDX, OnResponse_QuestComplete );
			}
		}


		void OnResponse_QuestComplete( LitJson.JsonData jsonData, int errorCode )
		{
			if( GlobalFunction.IsSuccess( jsonData, errorCode ) ) {
				(m_btnReceive).GetComponent<Collider>().enabled = false;
				SingletonBase<UIManager>.Instance.Get<UIQuestManager>().UpdateNewMark();

				// Stops any earlier run of the slot animation so that two runs can't interleave.
				StopAllCoroutines();
				StartCoroutine( AnimChangeSlot() );
			}
		}

		IEnumerator AnimChangeSlot()
		{
			// A non-zero next inning means the quest goes on. The animation and effect play, the
			// data is swapped after 0.25 s, and a second 0.25 s wait follows before the redraw.
			if( questData.NextInning != 0 ) {
				if( m_anim != null ) {
					m_anim.PlayForward();
				}

				if( m_objEffect != null ) {
					m_objEffect.gameObject.SetActive( true );
				}

				yield return YieldInsturctionCache.WaitForSeconds( 0.25f );
				UpdateData();
				yield return YieldInsturctionCache.WaitForSeconds( 0.25f );
			
			} else {
				if( m_objComplete != null ) {
					m_objComplete.gameObject.SetActive( false );
				}

				if( m_objCompleted != null ) {
					m_objCompleted.gameObject.SetActive( true );
					m_objCompleted.GetComponent<NguiAnimSystem>().PlayForward();
				}
			}

			if( m_controller != null ) {
				(m_controller as UIQuestListBase).RefreshTopData();
			}

			UpdateUI();
		}


	} // class UIQuestSlot
} // namespace UIQuest
