/*
 * Runs the act screen. On activation it picks the act and stage to show, either from the arguments
 * or from saved progress, and passes them to the UIAct map. It then opens the reward panel and the
 * clear-reward widget. UIAct reports stage selections and repeat clicks through delegates wired in
 * Init, and this class turns them into reward-panel updates or a scene change to RECON. The sweep
 * button and the clear-reward widget call the two server requests here; their responses update
 * user data, refresh the panel and fill rewardPopup. The back button closes open popups one layer
 * at a time before it returns to the world map.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class UIActManager : JalroRio.UICommonBase
{
    public UIAct.UIAct              m_uiAct;
    public UIAct.UIAct_Reward       m_uiActReward;

    public Transform                m_ActData;
	private UILabel					m_lblActNumber;
	private UILabel					m_lblActName;
	private UIDeck					m_deckInfo;

	public UIWorldMap.UIClearReward_PVE	m_clearReward;

	[HideInInspector]
	public UIAct_RewardPopup rewardPopup;

    /// <summary>
    /// Act and stage chosen in Activate. The stage value is a table idx, and both values are reused
    /// when the act reward response refreshes the panel.
    /// </summary>
    private int						m_currentActIndex;
    private int						m_currentStageIndex;


    /// <summary>
    /// 스테이지 버튼 생성
    /// </summary>
    private void Load()
    {
        // Clones stage button "01" to fill StageGroup and extends nguiAnimGroup.nguiAnim so each
        // clone's "group" animation plays with the rest. With 5 existing entries and iSwollowCount
        // 10, the array grows to 14 and i runs from 5 to 13, which makes 9 clones.
        int iSwollowCount = 10;
        UIAct_Stage prev = transform.FindChild("Anim/Anchor_Center/Act/StageGroup/01").GetComponent<UIAct_Stage>();
        Transform pos = transform.FindChild("Anim/Anchor_Center/Act/StageGroup");
        NguiAnimGroup nguiAnimGroup = transform.FindChild("Anim").GetComponent<NguiAnimGroup>();
        int preArrayCount = nguiAnimGroup.nguiAnim.Length;
        int SwollowCount = preArrayCount + iSwollowCount - 1;
        
        // The array is resized before the loop because the clones are written into the new tail
        // slots by index.
        System.Array.Resize(ref nguiAnimGroup.nguiAnim , nguiAnimGroup.nguiAnim.Length + iSwollowCount - 1);

        for ( int i = preArrayCount; i < SwollowCount; i++ )
        {
            GameObject obj = Instantiate(prev.gameObject);
            obj.transform.parent = pos;
            obj.transform.localScale = Vector3.one;
            // The name is the animation slot index plus one, zero padded to two digits; for
            // example, slot 5 becomes "06".
            obj.transform.name = (i + 1).ToString("D2");
            nguiAnimGroup.nguiAnim[i] = obj.transform.FindChild("group").GetComponent<NguiAnim>();
        }
    }
    
    /// <summary>
    /// 활성화 후처리
    /// </summary>
    /// <param name="args">옵션 데이터</param>
	internal override void Activate(params object[] args)
    {
        // UI 카메라 이벤트 타입을 3D로 변경
        JalroRio.SingletonBase<UIManager>.Instance.uiCamera.eventType = UICamera.EventType.UI_3D;
        
        // Load adds nine children, so after the first call the count is at least nine and later
        // activations skip it.
        if(transform.FindChild("Anim/Anchor_Center/Act/StageGroup").childCount < 9)
        {
            Load();
        }

		//UI 상태 변경(활성화 함수 대체)
		base.Activate( args );

		//입장할 맵 인덱스 확인
		TableStage tableStage	= JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>();
		// With zero arguments, the stage comes from BattleManager.stageIdx when it is positive,
		// otherwise from the user's saved Stage_IDX, and the act is looked up from that stage.
		if(args.Length == 0)
        {
            // 막을 넘겨받지 못 하면 강제로 맵 재설정
            if (JalroRio.GlobalBase<BattleManager>.Instance.stageIdx > 0)
            {
                m_currentStageIndex = JalroRio.GlobalBase<BattleManager>.Instance.stageIdx;
            }
            else
            {
                m_currentStageIndex = JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX;
            }
            m_currentActIndex = tableStage.GetData(m_currentStageIndex).act_idx;
        }
		else if(args.Length == 1)
		{
			// One argument is the act. The stage is the user's progress, capped at the idx of the
			// last entry in the act's list: with last idx 20, Stage_IDX 25 gives 20 and Stage_IDX
			// 14 gives 14.
			m_currentActIndex		= (int)args[0];

			List<TableStage.Data> listTable	= tableStage.GetDataList(m_currentActIndex);

			int iActMaxStageIndex	= listTable[listTable.Count - 1].idx;

			if(iActMaxStageIndex < JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX)
			{
				m_currentStageIndex	= iActMaxStageIndex;
			}
            else
            {
                m_currentStageIndex	= JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX;
			}
        }
        else
        {
            // Two or more arguments give the act and stage directly; both casts need boxed int
            // values.
            m_currentActIndex   = (int)args[0];
            m_currentStageIndex = (int)args[1];
		}

		// 최대 스테이지를 넘어서는 경우 마지막 스테이지로 설정
		int iStageCount = tableStage.GetStageCount();
		// Caps the stage at the table's total stage count. A stage of zero is then raised to 1,
		// while other values pass through unchanged.
		if(m_currentStageIndex > iStageCount)
		{
			m_currentStageIndex = iStageCount;
		}
		
		if(m_currentStageIndex == 0)
		{
			m_currentStageIndex = 1;
		}

		//UI등장
		m_uiAct.SetData(m_currentActIndex, m_currentStageIndex);
        // SetRewardInfo below reads m_uiAct.ClearActStarCount, so it runs after SetData and Open.
        m_uiAct.Open();

		//변경사항: 스테이지 오픈시 보상창은 언제나 닫힌 상태
		m_uiActReward.reward_Closed();
		SetRewardInfo( m_currentActIndex, m_currentStageIndex );

		m_clearReward.Open();
		if(m_deckInfo != null)
		{
			m_deckInfo.Open();
		}
		
		CommonLayer.ChangeLayerType( UICommonLayer.Layer_Type.POPUP_LAYER, 170105 );
		CommonLayer.SetBackground( UIBackgroundControl.EBackground_Type.BLACK );
		
		// Routes the common back action to OnClickBack on every activation.
		CommonLayer.onClickBack		= OnClickBack;
		
		PlayAnim( true, true );
        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);

		UIPopupGuideManager.Check( UIPopupGuide.EPopupGuide_Type.Act, m_currentActIndex );
	}

    /// <summary>
    /// 비활성화 후처리
    /// </summary>
	internal override void Deactivate()
	{
		// 비활성화 함수
		base.Deactivate();

		m_clearReward.Close( false );

		// Release runs after base.Deactivate, so the deck info is dropped on each deactivation.
		Release();
	}
	
    /// <summary>
    /// 초기화 함수
    /// </summary>
	protected override void Init()
	{
		// Lookups and delegate wiring run once. Closing the reward popup and refreshing money run
		// on every Init.
		if(IsInit.Equals( false ))
		{
			base.Init();

			Transform trThis					= this.transform;
			{
				m_lblActNumber					= JalroRio.UITool.FindComponent<UILabel>(m_ActData, "lblActNumber");
				m_lblActName					= JalroRio.UITool.FindComponent<UILabel>(m_ActData, "lblActName");

                // UIAct raises these on an act name change, a single-click selection and a repeat
                // click on the selected stage.
                m_uiAct.onChangeActName = ChangeActLabel;
                m_uiAct.onSelectStage			= OnDelegate_SelectStage;
                m_uiAct.onStageRecon            = OnDelegate_StageRecon;

				m_clearReward.SetInfoString( GlobalFunction.GetString( 170240 ), GlobalFunction.GetString( 170238 ) );
				// Receiving the clear reward sends Request_StageActReward with the default
				// reward_num of 0.
				m_clearReward.onDelReceive		= OnDelegate_ClearReward;

				rewardPopup						= trThis.FindChild("Anim/Anchor_Center/RewardPopup").GetComponent<UIAct_RewardPopup>();
			}
		}

		rewardPopup.Close( false );

		UIUserResouce_Manager.instance.UpdateMoney();
    }

    /// <summary>
    /// 매니저가 들고있는 객체 릴리즈
    /// </summary>
    public override void Release()
    {
        // Deck info is released only when initialized. The field is then cleared, so PlayAnim,
        // GetAnimTime, OnClickBack and Activate skip it afterwards.
        if(IsInit)
        {
			if(m_deckInfo != null)
			{
				m_deckInfo.Release();
			}
			m_deckInfo = null;
		}

		base.Release();
	}

    /// <summary>
    /// 보상창 활성화 함수
    /// </summary>
    /// <param name="actIdx">막 인덱스</param>
    /// <param name="stageIndex">스테이지 인덱스</param>
    private void SetRewardInfo(int actIdx, int stageIndex)
    {
		// The star total passed here was accumulated by UIAct.SetStageState.
		m_clearReward.SetActData(actIdx, m_uiAct.ClearActStarCount );

		//로컬 테이블 시트 불러오기
		Made_ActTable act = Resources.Load<Made_ActTable>("Table/actData");
		//맵의 인덱스
		Act_Set actData = null;
        // act_Data is zero based, so act 1 reads entry 0. When the list is too short, actData
        // stays null and the reward panel is not reopened.
        if(act.act_Data.Count > actIdx - 1)
        {
            actData = act.act_Data[actIdx - 1];
		}

		if(actData != null)
		{
			TableStage.Data dataStage = JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>().GetData(stageIndex);

            int needWing = dataStage.need_wing_sweep;
            // stage_num is clamped to 0–9 for the position list and to 1–10 for Reward_Update; for
            // example, stage_num 12 reads stagepos[9] and updates stage 10.
            Vector3 wingPosition = actData.stagepos[Mathf.Clamp(dataStage.stage_num, 0, 9)];
            m_uiActReward.reward_Open(wingPosition, needWing);
            m_uiActReward.Reward_Update( actIdx, Mathf.Clamp(dataStage.stage_num, 1, 10) );

        }
    }

    public override void PlayAnim(bool isActive, bool force = false)
    {
        base.PlayAnim(isActive, force);

        if(m_deckInfo != null)
        {
            m_deckInfo.PlayAnim(isActive, force);
        }
    }

    public override float GetAnimTime(bool isActive)
    {
        // Returns the longer of this UI's animation time and the deck info's, so callers wait for
        // both.
        float maxtime = base.GetAnimTime(isActive);

        if(m_deckInfo != null)
        {
            maxtime = Mathf.Max(maxtime, m_deckInfo.GetAnimTime(isActive));
        }

        return maxtime;
    }

    /// <summary>
    /// 액트 썸네일 네임 변경함수
    /// </summary>
    /// <param name="actIndex">액트 번호</param>
    private void ChangeActLabel(int actIndex)
    {
		// Returns when the name label was not found in Init; the number label is not checked.
		if( m_lblActName == null ) { return; }

		TableStageAct tableStageAct = JalroRio.SingletonBase<TableManager>.Instance.Get<TableStageAct>();
		TableStageAct.Data actData  = tableStageAct.GetData(actIndex);
        // The act idx is formatted into a localized string template.
        m_lblActNumber.text			= string.Format( GlobalFunction.GetString(10080026), actData.idx ); ;
        m_lblActName.text			= actData.name;
    }

    /// <summary>
    /// 백버튼 클릭 함수
    /// </summary>
    public override void OnClickBack()
    {
		// Handles one layer per press, in this order: deck popup, reward popup, reward manager.
		// Only when none of these is open does it leave for the world map.
		if( isDisableBackButton ) { return; }
		
		if(m_deckInfo != null && m_deckInfo.IsOnPopup())
		{
			m_deckInfo.OnClickBack();
		}
		else if( rewardPopup.IsActive )
		{
			rewardPopup.OnClickBack();
		}
        else if (JalroRio.SingletonBase<UIManager>.Instance.Get<UIRewardManager>().IsActivate)
        {
            JalroRio.SingletonBase<UIManager>.Instance.Get<UIRewardManager>().OnClickBack();
        }
        else
        {
            // Set before the scene change so that further back presses return early.
            isDisableBackButton = true;
            ChangeScene(GameMain.SCENE.WORLD_MAP);
        }
    }

    /// <summary>
    /// 막 클리어 이벤트
    /// </summary>
    private void OnDelegate_ClearReward()
    {
        Request_StageActReward();
    }

	/// <summary>
    /// 스테이지 선택 함수
    /// </summary>
    /// <param name="position">피스커 이동값</param>
    /// <param name="actIndex">막 인덱스</param>
    /// <param name="stageIndex">스테이지 번호</param>
    private void OnDelegate_SelectStage(Vector3 position, int actIndex, int stageIndex)
    {
        // No wing argument is passed, so reward_Open leaves the wing cost display unchanged.
        m_uiActReward.reward_Open(position);
		m_uiActReward.Reward_Update( actIndex, stageIndex );
    }
    
    /// <summary>
    /// 스테이지 재도전 요청 함수
    /// </summary>
    /// <param name="idx"> 스테이지 번호 </param>
    public void OnDelegate_StageRecon(int idx)
    {
        ChangeScene(GameMain.SCENE.RECON, idx) ;
	}
    #region▶ REQUEST & RESPONSE

    /// <summary>
    /// 스테이지 액트 리워드 요청 함수
    /// </summary>
    /// <param name="rewardnum"></param>
    public void Request_StageActReward(int rewardnum = 0)
	{
		// The request body holds the user id, the token, the act chosen in Activate and the reward
		// number; the response goes to the overload below.
		Dictionary<string, object> paramDic = new Dictionary<string, object>();
		paramDic.Add( "u_idx", JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX );
		paramDic.Add( "user_token", JalroRio.GlobalBase<UserDataManager>.Instance.users.User_Token );
		paramDic.Add( "act_idx", m_currentActIndex );
		paramDic.Add( "reward_num", rewardnum );

		JalroRio.SingletonBase<RequestHandler>.Instance.Request( "/stage/act/reward", paramDic, Request_StageActReward );
	}

    /// <summary>
    /// 스테이지 액트 리워드 응답 함수
    /// </summary>
    /// <param name="jsonData">json 응답 데이터</param>
    /// <param name="errorCode">오류 코드</param>
    private void Request_StageActReward(JsonData jsonData, int errorCode)
	{
		if( GlobalFunction.IsSuccess(jsonData, errorCode) )
		{
			// User data is updated first so that SetRewardInfo rebuilds the panel, including the
			// sweep button, from the new values.
			JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

			// 갱신
			SetRewardInfo( m_currentActIndex, m_currentStageIndex );

			if( jsonData.Keys.Contains("reward") )
			{
                JsonData rewardGetJson = jsonData["reward"];
				GlobalFunction.UpdateUserDataForReward(rewardGetJson);

				string	itemType	= rewardGetJson["item_type"].ToString();
				int		itemCount	= (int.Parse(rewardGetJson["item_cnt"].ToString()));
                int itemIndex;

                // An empty item_idx string becomes 0; any other value must parse as an integer.
                string wwtemIndex = Convert.ToString(rewardGetJson["item_idx"]);
                if (string.IsNullOrEmpty(wwtemIndex))
                {
                    itemIndex = 0;
                }
                else
                {
                    itemIndex = Convert.ToInt32(wwtemIndex);
                }
                
				// The item_type string is mapped through the define table. Currency types and
				// MINION fill the popup, and MINION also refreshes the collection. Other types
				// open the popup without SetItem.
				Global.EDEF_ITEM_TYPE eItemType = (Global.EDEF_ITEM_TYPE)GlobalFunction.Get_TableDefineConst().GetValue(itemType);
				switch ( eItemType )
				{
				case Global.EDEF_ITEM_TYPE.GOLD:
				case Global.EDEF_ITEM_TYPE.RUBY:
				case Global.EDEF_ITEM_TYPE.LIME:
				case Global.EDEF_ITEM_TYPE.RUBY_BUY:
				case Global.EDEF_ITEM_TYPE.RUBY_FREE:
					rewardPopup.SetItem(eItemType, itemIndex, itemCount);
					break;
				case Global.EDEF_ITEM_TYPE.MINION:
                    rewardPopup.SetItem(eItemType, itemIndex, itemCount);
					JalroRio.GlobalBase<UserDataManager>.Instance.Collection_Refresh(true);
					break;
				}

				rewardPopup.Open();
			}

            // The money display refreshes on any success, with or without a reward.
            UIUserResouce_Manager.instance.UpdateMoney();
		}
	}

    /// <summary>
    /// 스테이지 소탕 요청 함수
    /// </summary>
    /// <param name="stageidx"> 스테이지 번호 </param>
    public void Request_StageSweepReward(int stageidx)
    {
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("u_idx", JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX);
        paramDic.Add("user_token", JalroRio.GlobalBase<UserDataManager>.Instance.users.User_Token);
        paramDic.Add("stage_idx", stageidx);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/stage/sweep", paramDic, Request_StageSweepReward);
    }

    /// <summary>
    /// 스테이지 소탕 응답 함수
    /// </summary>
    /// <param name="jsonData">Json데이터</param>
    /// <param name="errorCode"> 오류 코드 </param>
    private void Request_StageSweepReward(JsonData jsonData, int errorCode)
    {
        if(GlobalFunction.IsSuccess(jsonData, errorCode))
		{
			JalroRio.GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

			int rewardGold = 0;
			int rewardLime = 0;
			// Fixed gold and lime stay 0 when reward_fixed is absent.
			if(jsonData.Keys.Contains("reward_fixed"))
			{
				JsonData rewardFixedJson				= jsonData["reward_fixed"];
				rewardGold								= (int)rewardFixedJson["reward_gold"];
				rewardLime								= (int)rewardFixedJson["reward_lime"];
			}

			if(jsonData.Keys.Contains("reward"))
			{
				JsonData rewardGetJson					= jsonData["reward"];

				for(int i = 0; i < rewardGetJson.Count; ++i)
				{
					var reward	= new ItemData( rewardGetJson[i] );

					// Gold, lime and wing entries are skipped here; every other item is added to
					// user data with the second argument true.
					if(	reward.ItemType != Global.EDEF_ITEM_TYPE.GOLD &&
						reward.ItemType != Global.EDEF_ITEM_TYPE.LIME &&
						reward.ItemType != Global.EDEF_ITEM_TYPE.WING )
					{
						GlobalFunction.UpdateUserDataForReward( reward, true );
					}

					// Called once per reward entry, so an empty reward array leaves the popup
					// closed.
					rewardPopup.SetSweepResources(rewardGold, rewardLime, reward);
					rewardPopup.Open();
				}
			}

			UIUserResouce_Manager.instance.UpdateWing();
            UIUserResouce_Manager.instance.UpdateMoney();
		}
	}
	#endregion

    /// <summary>
    /// 스크린 탭 함수
    /// </summary>
    /// <param name="trSelect">선택된 트랜스폼</param>
    /// <param name="worldPosition">선택된 월드 포지션</param>
    internal override void OnTabScreen(Transform trSelect, Vector3 worldPosition)
    {
        // A screen tap closes the reward popup only while it is active in the hierarchy.
        if(rewardPopup.gameObject.activeInHierarchy)
        {
            rewardPopup.Close( true );
        }
    }
}
