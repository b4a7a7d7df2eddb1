/*
 * Lays out one act's map. SetData records the act and stage to show and works out the user's own
 * act and stage number from saved progress. PrevOpen then loads the map texture, places the stage
 * buttons and sets each button's clear state and stars. Selecting a stage moves the finder marker
 * and raises onSelectStage, while clicking the already selected stage raises onStageRecon. The
 * owning manager supplies these delegates and reads ClearActStarCount after the states are set.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

namespace UIAct
{
    public class UIAct : JalroRio.UIObjectBase
    {
        public System.Action<int>						onChangeActName;
        public System.Action<Vector3, int, int>			onSelectStage;
        public System.Action<int>						onStageRecon;
        
        private UITexture								m_imgActMap;
        private UIAct_Stage[]							m_stageBtns;
		private GameObject								m_objFinder;
        
		/// <summary>
		/// currentStageIndex is a table idx. userActIdx and userStageNum hold the user's progress
		/// as an act and an in-act stage number, and SetStageState compares against them.
		/// </summary>
		private int                                     currentActIndex;
        private int                                     currentStageIndex;
        private UIAct_Stage                             clickedStage;

		private int										userActIdx;
        private int                                     userStageNum;

        private TableStage.Data                         dataUserStage;
        
        /// <summary>
        /// Sum of stars over the shown act's stages; reset in Init and added to in SetStageState.
        /// </summary>
        public int ClearActStarCount = 0;
        
        /// <summary>
        /// 초기화 함수
        /// </summary>
        protected override void Init()
        {
            // m_imgActMap doubles as the once-only flag for the lookups and the button wiring.
            if ( m_imgActMap == null )
            {
                base.Init();

                //Param Set
                Transform tr = this.transform;
                {
                    m_imgActMap                                 = tr.FindChild("imgMap").GetComponent<UITexture>();
                    m_stageBtns                                 = tr.FindChild("StageGroup").GetComponentsInChildren<UIAct_Stage>();
                    m_objFinder                                 = tr.FindChild("StageGroup/Finder").gameObject;
                }

                float fDelayTime = 0.0f;

                //스테이지 버튼에 이벤트 
                for (int i = 0; i < m_stageBtns.Length; i++)
                {
                    // Button i waits 0.1 s times i, so the fourth button waits 0.3 s.
                    m_stageBtns[i].Set_DelayTime(fDelayTime + (0.1f * i));
                    m_stageBtns[i].onClickStage = OnClick_Stage;
                }
            }

            ClearActStarCount = 0;
        }
        
        /// <summary>
        /// 활성화전 함수
        /// </summary>
        protected override void PrevOpen()
        {
            base.PrevOpen();

            //UI 설정
            SetInfo();
        }
        
        /// <summary>
        /// 시작시 타겟 스테이지 데이터 얻기
        /// </summary>
        /// <param name="actIdx"> 입장할 막 인덱스</param> 
        /// <param name="stageIdx"> 입장할 스테이지 인덱스</param> 
        public void SetData(int actIdx, int stageIdx)
        {
            currentActIndex			= actIdx;
            currentStageIndex       = stageIdx;
            
            TableStage tableStage	= JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>();
            dataUserStage = tableStage.GetData(stageIdx);

            if(dataUserStage == null)
			{
				TableStageAct tableStageAct	= JalroRio.SingletonBase<TableManager>.Instance.Get<TableStageAct>();
				currentActIndex			= tableStageAct.MaxActIndex();
				userStageNum			= 100;	//액트의 100번
			}
			
			int stageCount = tableStage.GetStageCount();
			// When progress runs past the last stage, the user is placed on the final stage's act
			// with userStageNum of stageCount + 1 (for example, 61 for 60 stages), and
			// SetStageState compares this with each stage_num.
			if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX > stageCount)
			{
				userActIdx				= tableStage.GetData(stageCount).act_idx;
				userStageNum			= stageCount + 1;
			}
			else
			{
				userActIdx				= tableStage.GetData(JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX).act_idx;
				userStageNum			= tableStage.GetData(JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX).stage_num;
			}
        }
        
        /// <summary>
        /// UI 전체 세팅함수
        /// </summary>
        private void SetInfo()
        {
			// The finder is parked at a fixed offset and hidden until MoveToFinder shows it.
			m_objFinder.transform.localPosition	= VVector3.GetVec3(-700.0f, -400.0f, 0.0f); 
            m_objFinder.SetActive( false );
            clickedStage		= null;
            
            SetMap();
            SetStageState();
        }

        /// <summary>
        /// 지도 정보 초기화
        /// </summary>
        private void SetMap()
        {
            Made_ActTable act = Resources.Load<Made_ActTable>("Table/actData");
            Act_Set actData = null;
            // act_Data is zero based, so act 1 reads entry 0.
            if(act.act_Data.Count > currentActIndex - 1)
            {
                actData = act.act_Data[currentActIndex - 1];
            }
            m_imgActMap.mainTexture		= actData.texture;
            
            // 타이틀 이미지 변경 이벤트 실행
            if (onChangeActName != null)
            {
                onChangeActName.Invoke(currentActIndex);
            }

            SetStagePosition(actData);
        }

        /// <summary>
        /// 스테이지 상태 설정
        /// </summary>
        private void SetStageState()
        {
            TableStage tableStage			= JalroRio.SingletonBase<TableManager>.Instance.Get<TableStage>();
            List<TableStage.Data> dataList	= tableStage.GetDataList(currentActIndex);

            UIAct_Stage.ClearState clearState = UIAct_Stage.ClearState.NONE;
            bool isFind = false;

            // Button i shows row i of the act. Acts before the user's act are CLEAR and later acts
            // are NONE. In the user's act, stage numbers below userStageNum are CLEAR, equal is
            // PROGRESS and above is LOCK. For a user at act 2 stage 4: stage 3 is CLEAR, stage 4
            // PROGRESS, stage 5 LOCK.
            for (int i = 0; i < dataList.Count; i++)
            {
                //스테이지 상태 확인
                if(userActIdx > currentActIndex)
                {
                    clearState = UIAct_Stage.ClearState.CLEAR;
                }
                else if(userActIdx == currentActIndex)
                {
                    if(userStageNum > dataList[i].stage_num)
                    {
                        clearState = UIAct_Stage.ClearState.CLEAR;
                    }
                    else if(userStageNum == dataList[i].stage_num)
                    {
                        clearState = UIAct_Stage.ClearState.PROGRESS;
                    }
                    else if(userStageNum < dataList[i].stage_num)
                    {
                        clearState = UIAct_Stage.ClearState.LOCK;
                    }
                }
                else
                {
                    clearState = UIAct_Stage.ClearState.NONE;
                }
                
                // 지정된 스테이지 클릭
                if(currentStageIndex == dataList[i].idx)
                {
                    MoveToFinder(m_stageBtns[i]);
                    isFind					= true;
                    ForceClickedStage(m_stageBtns[i]);
                }
                
                int star = 0;
                // Stages with no user record show 0 stars.
                if (JalroRio.GlobalBase<UserDataManager>.Instance.users_stage.ContainsKey(dataList[i].idx))
                {
                     star = JalroRio.GlobalBase<UserDataManager>.Instance.users_stage[dataList[i].idx].Star;
                }

                // 정보 적용
                m_stageBtns[i].Set_Button(dataList[i].idx, dataList[i].act_idx, dataList[i].stage_num, clearState, star );

                ClearActStarCount += star;

            }
            
            // When the requested stage is not in this act, the last button is selected instead.
            if(isFind == false)
            {
                MoveToFinder(m_stageBtns[m_stageBtns.Length - 1]);
                ForceClickedStage(m_stageBtns[m_stageBtns.Length - 1]);
            }
        }
        
        /// <summary>
        /// 각 스테이지의 위치 설정
        /// </summary>
        /// <param name="actData">스테이지 위치값</param>
        private void SetStagePosition(Act_Set actData)
        {
            if(actData != null)
            {
                List<Vector2> stagePos = actData.stagepos;
                for(int i = 0; i < stagePos.Count; i++)
                {
                    m_stageBtns[i].transform.localPosition = (Vector3)StagePosCalc(stagePos[i]);
                }
            }
        }
        
        /// <summary>
        /// 스테이지 위치 값 변환 함수
        /// </summary>
        /// <param name="orgPos">원본 위치값</param>
        /// <returns>변환 처리된 값</returns>
        private Vector2 StagePosCalc(Vector2 orgPos)
        {
            Vector2 result = Vector2.zero;

            // Positions are authored for a 1280×720 map and scaled to the texture's size; for
            // example, (640, 360) on a 2560×1440 map becomes (1280, 720).
            result.x = (m_imgActMap.localSize.x / 1280) * orgPos.x;
            result.y = (m_imgActMap.localSize.y / 720) * orgPos.y;

            return result;
        }
        
        /// <summary>
        /// 스테이지 선택
        /// </summary>
        /// <param name="targetStage">선택된 스테이지</param>
        private void ForceClickedStage(UIAct_Stage targetStage)
        {
            // Keeps at most one stage in state ONE by resetting the previous selection before
            // marking the new one.
            if(clickedStage != null)
            {
                clickedStage.clickedState	= UIAct_Stage.ClickState.NONE;
            }

            clickedStage						= targetStage;

            if(clickedStage != null)
            {
                clickedStage.clickedState		= UIAct_Stage.ClickState.ONE;
            }
        }
        
        /// <summary>
        /// 클릭된 스테이지 실행 이벤트
        /// </summary>
        /// <param name="targetStage">선택된 스테이지</param>
        private void OnClick_Stage(UIAct_Stage targetStage)
        {
            if(clickedStage != null)
            {
                // 같은 아이콘을 두번 클릭시 재도전 씬으로 이동 
                if(clickedStage.Equals(targetStage))
                { 
                    // A second click on the selected stage raises onStageRecon with its idx and
                    // clears the selection. MoveToFinder then returns early and onSelectStage is
                    // skipped.
                    if(clickedStage.clickedState == UIAct_Stage.ClickState.ONE)
                    {
                        onClickedEvent_Recon(clickedStage.m_Idx);
                        clickedStage.clickedState = UIAct_Stage.ClickState.NONE;
                        clickedStage = null;
                    }
                }
                else
                {
                    // 처음 한번 클릭시 피스커만 이동
                    clickedStage.clickedState	= UIAct_Stage.ClickState.NONE;
                    // Clicking a different stage only moves the selection to it.
                    clickedStage				= targetStage;
                    clickedStage.clickedState	= UIAct_Stage.ClickState.ONE;
                }
            }
            else
            {
                // 클릭한 스테이지가 없을시
                clickedStage                = targetStage;
                clickedStage.clickedState   = UIAct_Stage.ClickState.ONE;
            }

            MoveToFinder(clickedStage);
            if (onSelectStage != null 
            && clickedStage != null)
            {
                onSelectStage(clickedStage.transform.position, clickedStage.m_actIdx, clickedStage.m_stageIdx);

                //움직인 위치만큼 스크롤 위치 조정
                JalroRio.SingletonBase<UIManager>.Instance.Get<UIActManager>().m_uiActReward.m_gridSlot.Reposition();
                JalroRio.SingletonBase<UIManager>.Instance.Get<UIActManager>().m_uiActReward.m_gridSlot.transform.GetComponentInParent<UIScrollView>().ResetPosition();
            }
        }

        public void onClickedEvent_Recon(int idx)
        {
            if (onStageRecon != null)
            {
                onStageRecon(idx);
            }
		}
        
        /// <summary>
        /// 선택된 오브젝트로 피섹커 이동
        /// </summary>
        /// <param name="clickedStage">선택된 스테이지</param>
        public void MoveToFinder(UIAct_Stage clickedStage)
        {
            if(clickedStage == null) { return; }
            // Cancels every running LeanTween tween, not only the finder's, before the 0.2 s move
            // to the stage.
            LeanTween.cancelAll();
            m_objFinder.gameObject.SetActive(true);
            LeanTween.move(m_objFinder.gameObject, clickedStage.transform, 0.2f);
        }
        
		/// <summary>
		/// UIAct_Stage 겟트
		/// </summary>
		/// <param name="stagenum"> 스테이지 번호 </param>
		/// <returns></returns>
		public UIAct_Stage Get_Stage(int stagenum)
		{
			// stagenum is used as a zero-based index into the buttons.
			return m_stageBtns[stagenum];
        }
    }
}
