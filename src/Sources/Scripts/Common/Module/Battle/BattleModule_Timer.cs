/*
 * Counts down a battle's time limit every frame, shows it on a label as minutes and seconds, tints
 * the label by how little time is left, and drains three star sprites in PVE battles. The owning
 * battle manager finds or creates it through LoadPrefab, calls Initalize, then drives OnUpdate
 * from its own Update. Initalize writes the limit into BattleManager and, for PVP, REVENGE and
 * RECORD, registers the timer with CommanderManager. When the count reaches zero and the town hall
 * still stands, OnUpdate sets the matching battle manager's PlayingState to a game-over state.
 */
using UnityEngine;
using JalroRio;
using System.Text;

// 전투씬에서 쓰는 타이머 모듈
public class BattleModule_Timer : BattleModule_Base, IBattle_Module 
{	//inherited from BattleModule_Base
	#region variable
	public float movement = 0f;
	#endregion

	#region private
	UILabel Label;
	UILabel timeLabel;
	
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat remainTime;		// 남은 시간
	CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat flowTime;		// 흐른 시간
	Transform starTrans;		// 별 트랜스폼
	UISprite[] starSprite;		// 별 스프라이트
	StringBuilder builder;
	/// <summary>
	/// Set once the countdown has raised game over, so later OnUpdate calls return at once;
	/// Initalize and OnRelease clear it.
	/// </summary>
	private bool IsEnd = false;
	#endregion
	#region property
	public float GetFlowTime
	{
		get{return flowTime;}
	}
	public float GetRemainTime
	{
		get{return remainTime;}
	}
	#endregion
	/// <summary>
	/// Returns the first timer found on a direct child of parent, otherwise instantiates the UI
	/// prefab under parent with a zeroed local position and rotation and unit scale; a null parent
	/// yields null.
	/// </summary>
	public static BattleModule_Timer LoadPrefab(Transform parent)
	{
		if(parent == null){return null;}

		BattleModule_Timer ret = null;
		
		// 스크립트를 찾아본다(없으면 만든다)
		GameObject loaded_obj;
		Transform trObj;
		
		//find script
		for(int i=0; i<parent.childCount; ++i)
		{
			trObj = parent.GetChild(i);
			ret = trObj.GetComponent<BattleModule_Timer>();
			
			if(ret != null) return ret;
		}
		
		if(ret != null) return ret;
		
		loaded_obj = ResourceLoader.GetInstance(
			ResourceLoader.DATA.UI, "Battle/BattleTimer");
		
		loaded_obj.transform.parent = parent;
		loaded_obj.transform.localPosition = Vector3.zero;
		loaded_obj.transform.localRotation = Quaternion.identity;
		loaded_obj.transform.localScale = Vector3.one;
		
		ret = loaded_obj.GetComponent<BattleModule_Timer>();
		
		return ret;
	}	
	
	/// <summary>
	/// Empties the reused builder and places the panel at its hidden offset, so Open has a resting
	/// point to slide up from.
	/// </summary>
	void OnEnable()
	{
		if(builder == null)
		{
			builder = new StringBuilder();
		}
		builder = builder.Remove(0,builder.Length);
		SetPosY(movement);
	}
	
	/// <summary>
	/// Starts from the 180-second default and replaces it only when a table supplies a stage or
	/// defence play time, then caches the child labels and star sprites.
	/// </summary>
	public void Initalize(BattleType btype)
	{
		IsEnd = false;

		Battletype = btype;
		Reset();

		#region static Battletype
		// The stage play time is used only when the previous scene was RECON and the recon UI is
		// still available.
		if (GlobalBase<GameMain>.Instance.PreviousScene == GameMain.SCENE.RECON)
		{
			UIStageRecon stageRecon = SingletonBase<UIManager>.Instance.Get<UIStageRecon>();
			if (stageRecon != null)
			{
				TableStage tbl_Stage = SingletonBase<TableManager>.Instance.Get<TableStage>();
				TableStage.Data stage_Data = tbl_Stage.GetData(stageRecon.StageIdx);
				SetRemainTime(stage_Data.play_time / 1000); // 스테이지 플레이시간은 ms을 초로 환산해서 받아옴	
			}
		}

		if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
		{
			float time = SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData(UIBattleDefence_Manager.instance.tableIndex).playTime;
			SetRemainTime(time);
		}
		
		#endregion
		
		if (timeLabel == null) { timeLabel = Trans.FindChild("TimeLabel").GetComponent<UILabel>(); }
		// Rounds up so a partial second still shows, for example 125.3 becomes 126, which gives
		// 126 / 60 = 2 and 126 % 60 = 6, shown as "02 : 06".
		timeLabel.text = string.Format("{0:D2} : {1:D2}", Mathf.CeilToInt(remainTime) % 3600 / 60, Mathf.CeilToInt(remainTime) % 3600 % 60);
		timeLabel.color = Color.white;

		if (Label == null) { Label = Trans.FindChild 	("Label").GetComponent<UILabel>(); }
		Label = Trans.FindChild("Label").GetComponent<UILabel>();
		Label.text=string.Format(GlobalFunction.GetString(170153));
		starTrans = Trans.FindChild("PVE Stars").transform;
		starSprite = new UISprite[] 
		{ 
			starTrans.FindChild("1").GetComponent<UISprite>(),
			starTrans.FindChild("2").GetComponent<UISprite>(),
			starTrans.FindChild("3").GetComponent<UISprite>()
		};

		if (btype == BattleType.PVE)
		{
			for (int i = 0; i < starSprite.Length; i++)
			{
				starSprite[i].fillAmount = 1f;
			}
			starTrans.gameObject.SetActive(true);
		}
		else
		{
			starTrans.gameObject.SetActive(false);
		}

		// 모듈에서 배틀에 적용해야 할 것!!!
		switch (btype)
		{
			case BattleType.PVP:
				CommanderManager.instance.BattleTimer = this;
				break;
			case BattleType.REVENGE:
				CommanderManager.instance.BattleTimer = this;
				break;
			case BattleType.RECORD:
				CommanderManager.instance.BattleTimer = this;
				break;
		}
		
	}
	
	/// <summary>
	/// Open slides the panel to local Y 0 over half a second, and Closed slides it back to the
	/// movement offset.
	/// </summary>
	public void Open()
	{
		LeanTweenY(0f, 0.5f, LeanTweenType.easeOutCubic);
	}
	
	public void Reset()
	{
		SetRemainTime(180f);
		flowTime = 0;
	}
	
	/// <summary>
	/// Clears BattleManager's remainTime and stores the new limit as its playLimitTime, so the
	/// manager and this timer start from the same limit.
	/// </summary>
	private void SetRemainTime(float time)
	{
		GlobalBase<BattleManager>.Instance.remainTime = 0.0f;
		GlobalBase<BattleManager>.Instance.playLimitTime = time;

		remainTime = time;
	}
	
	public void Closed()
	{
		LeanTweenY(movement, 0.5f, LeanTweenType.easeOutCubic);
	}
	
	public void OnUpdate()
	{
		if (GlobalFunction.IsTutorial) { return ;}

		if (remainTime < 0f || IsEnd) { return ; }
		// curr is taken before this frame's subtraction, so the label and the star values show the
		// time as it was at the start of the frame.
		int curr = Mathf.CeilToInt(remainTime);
		builder.AppendFormat("{0:D2} : {1:D2}", (int)(curr % 3600 / 60), (int)(curr % 3600 % 60));
		timeLabel.text = builder.ToString();
		// Resetting the length lets the one builder be reused on every frame.
		builder.Length = 0;
		//================================
		// 수치 계산
		remainTime = Mathf.Max(0f, remainTime - Time.deltaTime);
		flowTime += Time.deltaTime;

		//==================================
		// 수치 표현
		if (remainTime < 10f)
		{
			timeLabel.color = CColor.red; 
		}
		else if (remainTime < 30f)
		{
			timeLabel.color = CColor.yellow; 
		}
		else
		{
			timeLabel.color = CColor.whilte;
		}

		// Each star covers one band of time and eases toward its target. At 135 seconds, star 3
		// aims for (135 - 90) / 90 = 0.5. At 75 seconds, star 2 aims for (75 - 60) / 30 = 0.5. At
		// 30 seconds, star 1 aims for 30 / 60 = 0.5.
		if (remainTime > 90f)
		{
			float revisionTime = (curr % 3600 - 90);
			float value = revisionTime / 90;
			starSprite[2].fillAmount = Mathf.Lerp(starSprite[2].fillAmount, value,Time.deltaTime);
		}
		else if (remainTime < 90f && remainTime > 60f)
		{
			float revisionTime = (curr % 3600 - 60);
			float value = revisionTime / 30;
			starSprite[1].fillAmount = Mathf.Lerp(starSprite[1].fillAmount, value,Time.deltaTime);
		}
		else if (remainTime < 60f && remainTime > 0f)
		{
			float revisionTime = (curr % 3600);
			float value = revisionTime / 60;
			starSprite[0].fillAmount = Mathf.Lerp(starSprite[0].fillAmount, value,Time.deltaTime);
		}
		//GameOver
		if (remainTime <= 0 && !GlobalBase<BattleManager>.Instance.IsTownHallDestroy)
		{
			IsEnd = true;
			switch (Battletype)
			{
			case BattleType.PVE:
			case BattleType.PVP:
			case BattleType.REVENGE:
				UIBattlePVEP_Manager.instance.PlayingState &= ~PlayingStateList.GAME_OVER;
				UIBattlePVEP_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
				break;
			case BattleType.CLAN:
				UIBattleClan_Manager.instance.PlayingState &= ~PlayingStateList.GAME_OVER;
				UIBattleClan_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
				break;
			case BattleType.DAILY:
				UIBattleDaily_Manager.instance.PlayingState &= ~PlayingStateList.GAME_OVER;
				UIBattleDaily_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_LOSE;
				break;

			// In a DEFENCE battle, running out the clock sets GAME_OVER_WIN, while every other
			// listed type gets GAME_OVER_LOSE.
			case BattleType.DEFENCE:
				UIBattleDefence_Manager.instance.PlayingState &= ~PlayingStateList.GAME_OVER;
				UIBattleDefence_Manager.instance.PlayingState = PlayingStateList.GAME_OVER_WIN;
				break;
			}
		}
	}
	
	public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
	}
	
	/// <summary>
	/// Drops the cached time label and snaps the panel back to its hidden offset with a zero-length
	/// tween.
	/// </summary>
	public void OnRelease()
	{
		IsEnd = false;
		timeLabel = null;
		flowTime = 0;
		remainTime = 0;

		LeanTweenY(movement, 0f, LeanTweenType.easeOutCubic);
	}
}
