/*
 * Fills the pre-battle screen for one stage from the stage and act tables and shows the player's
 * deck and earned stars. From here the player can go to the town, back to the stage scene, or into
 * battle. Activate takes the stage index, and SetLobby runs Init once before filling the labels
 * and playing the open animation. isDisableBackButton acts as a one-shot guard: each navigation
 * handler sets it to block repeated taps, and only a failed battle-start response or a new
 * SetLobby clears it.
 */
using JalroRio;
using LitJson;
using System;
using UnityEngine;

public class UIStageRecon : UICommonBase
{
	public Transform m_transGroupWidget;			//좌우로 이동하는 모든 Group이 위치한 Widget
	public Transform m_transStageMessage;			//스테이지 설명
	private UILabel m_lblRewardGoldValue;			//Reward - Gold 获得量
	private UILabel m_lblRewardLimeValue;			//Reward - Lime 获得量
	private UILabel m_lblActNumber;					//난이도, 몇장 몇스테이지
	private UILabel m_lblActName;					//난이도,
	private UILabel m_lblStageName;					//스테이지 이름
	private UILabel m_lblMessage;					//스테이지 설명2
	private UICard.UIItemInfo m_infoNeedWing;		//필요 Wing 개수
	public UIButton btnMyTown;						//마이타운 버튼
	public UIButton btnAttack;						//스테이지 입장 버튼(전투시작)
	public UIDeck m_deckInfo;						//내 부대 정보 들어있는 Deck
	private int stageIdx;

	public UISprite[] stageStars;

	public int StageIdx	{ get { return stageIdx; } }

	/*
	 * args[0] = stage index
	 * */
	internal override void Activate(params object[] args)
	{
		base.Activate(args);
		// args[0] must be a boxed int, or the cast throws.
		stageIdx = (int)args[0];

		SetLobby();
		m_deckInfo.Open(true);
		Camera camera = GameMain.Instance.mainCamera;
		// Zooms the camera fully out to the upper zoom bound before starting its camera direction.
		float max = GameMain.Instance.mainCamera.GetComponent<CameraMove>().zoomMinMax.y;
		GameMain.Instance.mainCamera.orthographicSize = max;
		camera.orthographicSize = max;
		GameMain.Instance.mainCamera.GetComponent<CameraMove>().StartDirection(1, 0);

		CommonLayer.ChangeLayerType(UICommonLayer.Layer_Type.POPUP_LAYER, 170105, false);
		CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.NONE);
		// Routes the shared back button to this screen's OnClickBack.
		CommonLayer.onClickBack = OnClickBack;

		SoundManager.PlayBGM(Global.SOUND_BGM.BGM_BATTLE_LOBBY);

		UIPopupGuideManager.Check(UIPopupGuide.EPopupGuide_Type.StageSearch, stageIdx);
	}

	internal override void Deactivate()
	{
		base.Deactivate();
		
		Release();
	}

	protected override void Init()
	{
		if(IsInit.Equals(false))
		{
			base.Init();

			m_lblActNumber = m_transGroupWidget.FindChild("lblActNumber").GetComponent<UILabel>();
			m_lblActName = m_transGroupWidget.FindChild("lblActName").GetComponent<UILabel>();
			m_lblStageName = m_transGroupWidget.FindChild("lblStageName").GetComponent<UILabel>();
			m_lblRewardGoldValue = m_transGroupWidget.FindChild("Reward/Gold/Label").GetComponent<UILabel>();
			m_lblRewardLimeValue = m_transGroupWidget.FindChild("Reward/Lime/Label").GetComponent<UILabel>();
			m_lblMessage = m_transStageMessage.FindChild("lblMessage").GetComponent<UILabel>();
			m_infoNeedWing = btnAttack.transform.FindChild("Price").GetComponent<UICard.UIItemInfo>();
			// Overwrites any deck assigned in the inspector with a freshly loaded prefab under
			// this transform.
			m_deckInfo = UIDeck.LoadPrefab(transform);

			m_lblRewardGoldValue.text = string.Empty;
			m_lblRewardLimeValue.text = string.Empty;

			EventDelegate.Set(btnMyTown.onClick, new EventDelegate(OnClick_MyTown));
			EventDelegate.Set(btnAttack.onClick, new EventDelegate(OnClick_Battle));
		}
	}

	public override void Release()
	{
		if (IsInit)
		{
			// Skipped before Init, when this screen has not yet loaded its deck.
			m_deckInfo.Release();
			m_deckInfo = null;
		}
		base.Release();
	}

	public override void PlayAnim(bool isActive, bool force = false)
	{
		base.PlayAnim(isActive, force);
        if (m_deckInfo != null)
        {
            m_deckInfo.PlayAnim(isActive, force);
        }
	}
	
	public override float GetAnimTime(bool isActive)
	{
		float time = base.GetAnimTime(isActive);
		// Both this screen and the deck animate, so callers wait for whichever animation is
		// longer.
		time = Mathf.Max(time, m_deckInfo.GetAnimTime(IsActivate));
		return time;
	}

	public void SetLobby()
	{
		Init();

		SetStageInfo();

		SingletonBase<UIManager>.Instance.Get<UIHUD>().SetActive(true);

		PlayAnim(true, true);
		
		isDisableBackButton = false;
	}

	private void SetStageInfo()
	{
		TableStage tableStage = SingletonBase<TableManager>.Instance.Get<TableStage>();
		TableStageAct tableStageAct = SingletonBase<TableManager>.Instance.Get<TableStageAct>();

		TableStage.Data tableStageData = tableStage.GetData(stageIdx);
		TableStageAct.Data tableStageActData = tableStageAct.GetData(tableStageData.act_idx);

		m_lblActNumber.text = string.Format(GlobalFunction.GetString(10080026), tableStageActData.idx);
		m_lblActName.text = tableStageActData.name;
		m_lblStageName.text = string.Format("{0} {1}", string.Format(GlobalFunction.GetString(10080027), tableStageData.stage_num), tableStageData.name);
		m_lblRewardGoldValue.text = tableStageData.reward_gold.ToString("#,0");
		m_lblRewardLimeValue.text = tableStageData.reward_lime.ToString("#,0");

		m_lblMessage.text = string.Format("{0} {1}", tableStageData.name, GlobalFunction.GetString(170262));
		m_infoNeedWing.SetData_Price(Global.EDEF_ITEM_TYPE.WING, tableStageData.need_wing, true);

		if(stageStars != null)
		{
			for(int i = 0 ; i < stageStars.Length ; i++)
			{
				// Every star is first reset to its empty sprite, so a stage with no record shows
				// none.
				stageStars[i].spriteName = "Icon_Star_big_Back";
			}

			if(UserDataManager.Instance.users_stage != null &&
				UserDataManager.Instance.users_stage.Count > 0 &&
				UserDataManager.Instance.users_stage.ContainsKey(stageIdx))
			{
				// Then the first Star entries are filled; a record of 2 stars lights stars 0 and
				// 1.
				for(int i = 0 ; i < UserDataManager.Instance.users_stage[stageIdx].Star ; i++)
				{
					stageStars[i].spriteName = "Icon_Star_big";
				}
			}
		}
	}

	public void OnClick_MyTown()
	{
		if(isDisableBackButton)
			return;

		isDisableBackButton = true;

		ChangeScene(GameMain.SCENE.LOBBY);
	}

	public void OnClick_Battle()
	{
		if(isDisableBackButton)
			return;

		isDisableBackButton = true;

		// The guard stays set while the request is pending; OnResponseBattleStart clears it only
		// on failure.
		BattleManager.Instance.RequestStart(false, stageIdx, OnResponseBattleStart);
	}

	public override void OnClickBack()
	{
		if(isDisableBackButton)
			return;

		// An open deck popup takes the back press first and leaves this screen open.
		if (m_deckInfo.IsOnPopup())
		{
			m_deckInfo.OnClickBack();
			return;
		}

		// Commanders are cleared before returning to the stage scene.
		CommanderManager.instance.RemoveAll();
        isDisableBackButton = true;
        ChangeScene(GameMain.SCENE.STAGE);
	}

	private void OnResponseBattleStart(JsonData jsonData, int errorCode)
	{
		if(GlobalFunction.IsSuccess(jsonData, errorCode, false).Equals(false))
		{
			// Clears the guard so the player can try again; on success it stays set.
			isDisableBackButton = false;
		}
	}
}
