/*
 * Shows the reward panel for one stage. reward_Open shows the panel and hides every item slot;
 * Reward_Update fills the title, gold and lime amounts, item slots and sweep button from the stage
 * and reward tables. The sweep and retry buttons call back into UIActManager, either sending a
 * sweep request or changing to the RECON scene for the stage idx last set by Reward_Update. Init
 * runs lazily from reward_Open and reward_Closed.
 */
using UnityEngine;
using UI_WorldMap;
using LitJson;

namespace UIAct
{
	/// <summary>
	/// UI 보상
	/// </summary>
    public class UIAct_Reward : MonoBehaviour
    {
		private const int			rewardMax = 5;


		private Transform				m_Trans;
		private System.Collections.Generic.List<UICard.UIItemInfo>		rewardItems;
		public UIGrid					m_gridSlot;
		
		private UILabel					stageTitleLabel;
		private UILabel					rewardGoldValue;
		private UILabel					rewardLimeValue;
		
		public UIButton				BtnSweep;
		public UIButton				BtnRecon;

		private UICard.UIItemInfo		wingsItemInfo;

		/// <summary>
		/// Stage idx derived in Reward_Update; it is -1 until then.
		/// </summary>
		private int						stageIdx = -1;
		/// <summary>
		/// Blocks repeated retry clicks. Init clears it, so each reward_Open or reward_Closed
		/// re-arms the button.
		/// </summary>
		private bool					isRecon;

		private void Init()
		{
			// m_Trans doubles as the once-only flag for the lookups and the button wiring.
			if( m_Trans == null )
			{
				#region 변수 생성
				m_Trans		= this.transform;
				
				Transform	trLeft		= m_Trans.FindChild("Left/GroupWidget");

				rewardItems = new System.Collections.Generic.List<UICard.UIItemInfo>();

				rewardItems.Add(			trLeft.FindChild("Reward/Item/Scroll View/Grid/0").GetComponent<UICard.UIItemInfo>() );
				rewardItems.Add(			trLeft.FindChild("Reward/Item/Scroll View/Grid/1").GetComponent<UICard.UIItemInfo>() );
				rewardItems.Add(			trLeft.FindChild("Reward/Item/Scroll View/Grid/2").GetComponent<UICard.UIItemInfo>() );
				rewardItems.Add(			trLeft.FindChild("Reward/Item/Scroll View/Grid/3").GetComponent<UICard.UIItemInfo>() );
				rewardItems.Add(			trLeft.FindChild("Reward/Item/Scroll View/Grid/4").GetComponent<UICard.UIItemInfo>() );
				m_gridSlot					= trLeft.FindChild("Reward/Item/Scroll View/Grid").GetComponent<UIGrid>() as UIGrid;

				stageTitleLabel				= trLeft.FindChild("Title Label").GetComponent<UILabel>();
				rewardGoldValue				= JalroRio.UITool.FindComponent<UILabel>(trLeft, "Reward/Gold/Label");
				rewardLimeValue				= JalroRio.UITool.FindComponent<UILabel>(trLeft, "Reward/Lime/Label");

				BtnSweep					= trLeft.FindChild("BtnSweep").GetComponent<UIButton>();
				// Listeners are cleared before adding, so each button holds a single handler.
				BtnSweep.onClick.Clear();
				BtnSweep.onClick.Add( new EventDelegate( onClicked_Sweep ) );
				// The sweep button starts disabled, and Reward_Update decides when to enable it.
				BtnSweep.isEnabled			= false;
				wingsItemInfo				= BtnSweep.transform.FindChild("wings").GetComponent<UICard.UIItemInfo>();
				
				BtnRecon					= trLeft.FindChild("BtnRecon").GetComponent<UIButton>();
				BtnRecon.onClick.Clear();
				BtnRecon.onClick.Add( new EventDelegate( onClicked_Recon ) );
				#endregion
			}

			isRecon						= false;
		}
		
		public void reward_Open(Vector3 pos, int wing = -1)
		{
			Init();
			
			m_Trans.gameObject.SetActive(true);
			
			for(int i = 0 ; i < rewardItems.Count; i++)
			{
				rewardItems[i].gameObject.SetActive(false);
			}
			
			m_gridSlot.enabled	= true;
			m_gridSlot.Reposition();
			
            // A wing of -1, the default, leaves the sweep cost display unchanged.
            if(wingsItemInfo != null && wing > -1)
			{
				wingsItemInfo.SetData_Wing(wing);
			}
		}

		public void reward_Closed()
		{
			Init();
			
			m_Trans.gameObject.SetActive(false);
		}
		
		public UICard.UIItemInfo rewardslot_Transform( int index )
		{
			return rewardItems[index];
		}

		/// <summary>
		/// 선택된 스테이지 정보
		/// </summary>
		/// <param name="actIndex"> 모험 인덱스 </param>
		/// <param name="stagenum"> 스테이지 번호 </param>
		public void Reward_Update(int actIndex, int stagenum)
        {
			TableStage				tableStage		= JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>();
			TableReward				tableReward		= JalroRio.SingletonBase<TableManager>.Instance.Get<TableReward>();
			TableStage.Data			dataStage		= tableStage.GetData(actIndex, stagenum);
			TableReward.Data		dataReward		= tableReward.GetData(dataStage.reward_idx);
            
			stageTitleLabel.text	= string.Format("{0} {1}", string.Format(GlobalFunction.GetString(10080027), dataStage.stage_num) , dataStage.name) ;
			rewardGoldValue.text	= dataStage.reward_gold.ToString("#,0");
			rewardLimeValue.text	= dataStage.reward_lime.ToString("#,0");


			// Maps the act and stage number to a stage idx at ten per act; for example, act 2,
			// stage 3 gives 20 + 3 - 10 = 13.
			stageIdx = ((actIndex * 10) + stagenum) - 10;

            // Item i goes into slot i. Minion and avatar rewards show the unit's recall_cnt as the
            // count, other non-NONE types show a count of 0, and NONE leaves the slot hidden.
            for(int i = 0; i < dataReward.item_type.Count; ++i)
            {
				if( dataReward.item_type[i] == Global.EDEF_ITEM_TYPE.MINION ||
					dataReward.item_type[i] == Global.EDEF_ITEM_TYPE.AVATAR )
				{
					TableUnit					tableUnit	= JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>();
					TableUnit.Data				dataUnit	= tableUnit.GetData(dataReward.item_idx[i]);

					UICard.UIItemInfo			info		= rewardslot_Transform(i);
					info.SetData(dataReward.item_type[i], dataUnit.idx, dataUnit.recall_cnt);
					info.gameObject.SetActive(true);
				}
				else if( dataReward.item_type[i] != Global.EDEF_ITEM_TYPE.NONE )
				{
					UICard.UIItemInfo			info		= rewardslot_Transform(i);
					info.SetData(dataReward.item_type[i], dataReward.item_idx[i], 0);
					info.gameObject.SetActive(true);
				}
            }
			
			//소탕하기 버튼 활성
            if (JalroRio.GlobalBase<UserDataManager>.Instance.users_stage != null && JalroRio.GlobalBase<UserDataManager>.Instance.users_stage.Count > 0)
            {
                if(JalroRio.GlobalBase<UserDataManager>.Instance.users_stage.ContainsKey( stageIdx ))
                {
					if(JalroRio.GlobalBase<UserDataManager>.Instance.users_stage[stageIdx].Star < 3)
					{
						BtnSweep.isEnabled = false;
                    }
                    else
                    {
                        BtnSweep.isEnabled = true;
                    }
                }
                else
                {
                    BtnSweep.isEnabled = false;
                }
            }

			m_gridSlot.Reposition();
        }

		/// <summary>
		/// 소탕버튼 클릭
		/// </summary>
		private void onClicked_Sweep()
		{
			// Ignored while the reward popup is showing.
			if( JalroRio.SingletonBase<UIManager>.Instance.Get<UIActManager>().rewardPopup.gameObject.activeInHierarchy)
			{
				return;
			}

			int idx = JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>().GetData(stageIdx).need_wing_sweep;

			// need_wing_sweep is checked against both the stage's stars and the user's wings. With
			// enough wings the sweep request is sent, and with too few a wing shop link opens; in
			// every other case nothing happens.
			if( JalroRio.GlobalBase<UserDataManager>.Instance.users_stage.ContainsKey(stageIdx) )
			{
				if( JalroRio.GlobalBase<UserDataManager>.Instance.users_stage[stageIdx].Star >= idx &&
					JalroRio.GlobalBase<UserDataManager>.Instance.users.Wing >= idx )
				{
					JalroRio.SingletonBase<UIManager>.Instance.Get<UIActManager>().Request_StageSweepReward(stageIdx);
				}
				else if( JalroRio.GlobalBase<UserDataManager>.Instance.users_stage[stageIdx].Star >= idx &&
						 JalroRio.GlobalBase<UserDataManager>.Instance.users.Wing < idx )
				{
					// 날개 상점으로 링크
					GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.WING, idx, UIBackgroundControl.EBackground_Type.COMMON );
				}
			}
		}

		/// <summary>
		/// 재도전버튼 클릭
		/// </summary>
		private void onClicked_Recon()
		{
			// isRecon prevents repeated scene changes until Init resets it.
			if(isRecon == false)
			{
				 JalroRio.SingletonBase<UIManager>.Instance.Get<UIActManager>().OnDelegate_StageRecon(stageIdx);
				isRecon					= true;
			}
		}
    }
}
