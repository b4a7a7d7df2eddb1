/*
 * Drives the top resource bar. Gold, lime and ruby are refreshed on every mode change, while at
 * most one secondary slider (wing, honor, FP, CCP, SP, mileage or attack ticket) is shown for the
 * requested mode. Modes are kept on a stack: ChangeUI pushes a mode and BackUI pops back to the
 * earlier one. Each change that differs from the current mode runs a coroutine that slides the bar
 * out, swaps sliders through Get, then slides it back in. Each Update method copies a value from
 * UserDataManager into its slider and fires the onUpdateResource listeners. The SkillPoint region
 * buys skill points with ruby for the avatar given to SetSPData and reports back through a
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Global;
using JalroRio;
using JalroRio.Components;

public class UIUserResouce_Manager : MonoBehaviour {
	/// <summary>
	/// DO_NOTHING makes ChangeUI a no-op and is what CurrentType returns on an empty history. HIDE
	/// slides the bar out without bringing it back. NONE has no case in Get's switch, so the bar
	/// returns with only gold, lime and ruby. Every later value shows one extra slider.
	/// </summary>
	public enum AddResourceType : int
	{
		DO_NOTHING		= 0,
		HIDE			,
		NONE			,
		WING			,
		HONOR			,
		FP				,
		CLAN			,
		SP				,
		MILEAGE			,
		ATT_TICKET		,
	}
	
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken instance.
	/// </summary>
	public	static	UIUserResouce_Manager	instance;
	
	private Animation goldIconAnimation;
	private Animation limeIconAnimation;
	
	public	Transform				transTop;
			Transform				iconGold;
			Transform				iconLime;
			UISliderInfo			sliderWing;
			UITimer					timerWing;
			UISliderInfo			sliderHonor;
			UISliderInfo			sliderFP;
			UISliderInfo			sliderCCP;
			UISliderInfo			sliderSP;
			UISliderInfo			sliderMileage;
			UISliderInfo			sliderAttTicket;
			UISliderInfo			sliderGold;
			UISliderInfo			sliderLime;
			UISliderInfo			sliderRuby;
			UIChatting.UIChatting_Message		chattingMessage;
	

		[HideInInspector]
	public	NguiAnim				NguiAnimation;
			/// <summary>
			/// The top entry is the mode most recently requested; it is created in Awake, so
			/// ChangeUI, BackUI and CurrentType need Awake to have run first.
			/// </summary>
			Stack<AddResourceType> resTypeHistory;
	
	/// <summary>
	/// Filled in Awake with the children Effect/1 to Effect/5; an inactive entry counts as a free
	/// slot for get_EffectTransform.
	/// </summary>
	public List<Transform> effectList = new List<Transform>(5);
	public List<EventDelegate> onUpdateResource;
	
	/// <summary>
	/// Kept so StartTopCoroutine can stop a running transition before starting a new one.
	/// </summary>
	IEnumerator			top_UI_Coroutine;
	
	void Awake()
	{
		instance	= this;
		resTypeHistory = new Stack<AddResourceType>();
		
		// sliderWing doubles as the flag that the children were already looked up; every lookup
		// below assumes the named child exists under transTop.
		if(sliderWing == null)
		{
			sliderWing		= transTop.FindComponent<UISliderInfo>("Grid/Change/Wing");
			// The wing timer lives under the wing slider and calls WingTimerEnd when its countdown
			// finishes.
			timerWing		= sliderWing.FindComponent<UITimer>("Timer");
			timerWing.SetDefualt();
			timerWing.SetFinished(WingTimerEnd);
			sliderHonor		= transTop.FindComponent<UISliderInfo>("Grid/Change/Honor");
			sliderFP		= transTop.FindComponent<UISliderInfo>("Grid/Change/FP");
			sliderCCP		= transTop.FindComponent<UISliderInfo>("Grid/Change/CCP");
			sliderSP		= transTop.FindComponent<UISliderInfo>("Grid/Change/SP");
			sliderMileage	= transTop.FindComponent<UISliderInfo>("Grid/Change/Mileage");
			sliderAttTicket = transTop.FindComponent<UISliderInfo>("Grid/Change/Att_Ticket");
			
			sliderGold		= transTop.FindComponent<UISliderInfo>("Grid/Gold");
			iconGold		= sliderGold.FindGameObject("group/icon").transform;
			
			sliderLime		= transTop.FindComponent<UISliderInfo>("Grid/Lime");
			iconLime		= sliderLime.FindGameObject("group/icon").transform;
			
			sliderRuby		= transTop.FindComponent<UISliderInfo>("Grid/Ruby");
			
			chattingMessage = transTop.FindComponent<UIChatting.UIChatting_Message>("Chatting/Message");
			NguiAnimation = transTop.GetComponent<NguiAnim>();
			transTop.FindChild("Effect").localPosition = Vector3.zero;
			// Collects the five children named "1" to "5" and hides them, so get_EffectTransform
			// sees all of them as free.
			for (int i=1; i <= 5; ++i)
			{
				Transform t = transTop.FindChild("Effect/" + i.ToString());
				t.gameObject.SetActive(false);
				effectList.Add(t);
			}

			// Read after iconGold and iconLime are set above; play_IconAnimation plays these.
			goldIconAnimation = get_GoldTransform().GetComponent<Animation>();
			limeIconAnimation = get_LimeTransform().GetComponent<Animation>();
		}
	}

	/// <summary>
	/// Refreshes the three currencies, hides every secondary slider, then refreshes and shows only
	/// the one matching addResource; with NONE, HIDE or DO_NOTHING all stay hidden.
	/// </summary>
	void Get(AddResourceType addResource = AddResourceType.NONE)
	{
		UpdateGold();
		UpdateLime();
		UpdateRuby();

		sliderWing.gameObject.SetActive(false);
		sliderHonor.gameObject.SetActive(false);
		sliderFP.gameObject.SetActive(false);
		sliderCCP.gameObject.SetActive(false);
		sliderSP.gameObject.SetActive(false);
		sliderMileage.gameObject.SetActive(false);
		sliderAttTicket.gameObject.SetActive(false);

		switch (addResource)
		{
			case AddResourceType.WING:			UpdateWing(); sliderWing.gameObject.SetActive(true);					break;
			case AddResourceType.HONOR:			UpdateHonor(); sliderHonor.gameObject.SetActive(true);					break;
			case AddResourceType.FP:			UpdateFP(); sliderFP.gameObject.SetActive(true);						break;
			case AddResourceType.CLAN:			UpdateCCP(); sliderCCP.gameObject.SetActive(true);						break;
			case AddResourceType.SP:			UpdateSP(); sliderSP.gameObject.SetActive(true);						break;
			case AddResourceType.MILEAGE:		UpdateMileage(); sliderMileage.gameObject.SetActive(true);				break;
			case AddResourceType.ATT_TICKET:	UpdateAttTicket(); sliderAttTicket.gameObject.SetActive(true);			break;
		}
	}

	/// <summary>
	/// Each call below fires onUpdateResource on its own, so listeners can run up to nine times
	/// here. Wing is not refreshed here.
	/// </summary>
	public void UpdateMoney()
	{
		UpdateGold();
		UpdateLime();
		UpdateRuby();
		UpdateHonor();
		UpdateFP();
		UpdateCCP();
		UpdateSP();
		UpdateMileage();
		UpdateAttTicket();
		
		UILobby manager = UIManager.Instance.Get< UILobby >( );
		if ( manager != null && manager.IsActivate )
		{
			manager.UpdateUserInfo();
		}
		
		ObjectManager.Instance.ShowUpgradeFlag(true);
	}

	/// <summary>
	/// Like the other Update methods, it quietly does nothing until the slider is resolved and user
	/// data is loaded.
	/// </summary>
	public void UpdateGold()
	{
		if (sliderGold != null && UserDataManager.Instance.users != null)
		{
			sliderGold.Set(UserDataManager.Instance.users.Gold, UserDataManager.Instance.users.Gold_Max);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	/// <summary>
	/// Applies a delta to the shown value instead of rereading user data. A positive amount goes to
	/// AddValue, while zero or a negative amount goes to MinusValue with the same signed number.
	/// Gold_Max is passed as the cap.
	/// </summary>
	public void UpdateGold(int gold)
	{
		if (sliderGold != null && UserDataManager.Instance.users != null)
		{
			if (gold > 0)
			{
				sliderGold.AddValue(gold, UserDataManager.Instance.users.Gold_Max);
			}
			else
			{
				sliderGold.MinusValue(gold, UserDataManager.Instance.users.Gold_Max);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateLime()
	{
		if (sliderLime != null && UserDataManager.Instance.users != null)
		{
			sliderLime.Set(UserDataManager.Instance.users.Lime, UserDataManager.Instance.users.Lime_Max);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	/// <summary>
	/// Same delta split as UpdateGold(int), capped by Lime_Max.
	/// </summary>
	public void UpdateLime(int lime)
	{
		if (sliderLime != null && UserDataManager.Instance.users != null)
		{
			if (lime > 0)
			{
				sliderLime.AddValue(lime, UserDataManager.Instance.users.Lime_Max);
			}
			else
			{
				sliderLime.MinusValue(lime, UserDataManager.Instance.users.Lime_Max);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateRuby()
	{
		if (sliderRuby != null && UserDataManager.Instance.users != null)
		{
			// 0 is passed as the max argument here, as it is for honor, FP, CCP, SP, mileage and
			// attack tickets.
			sliderRuby.Set(UserDataManager.Instance.users.Ruby, 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}
	
	/// <summary>
	/// Runs when timerWing finishes. It adds one wing to local user data, then UpdateWing redraws
	/// the slider and either restarts or resets the timer.
	/// </summary>
	public void WingTimerEnd()
	{
		if ( UserDataManager.Instance.users != null )
		{
			UserDataManager.Instance.users.AddItemCount( EDEF_ITEM_TYPE.WING, 1, true );
		}
		
		UpdateWing();
	}

	public void UpdateWing()
	{
		if (UserDataManager.Instance.users != null)
		{
			if (sliderWing != null)
			{
				sliderWing.Set(UserDataManager.Instance.users.Wing, UserDataManager.Instance.users.Wing_Max);
			}
			if (timerWing != null)
			{
				// The countdown runs only while wing is below its max; at or above max the timer
				// returns to its default.
				if (UserDataManager.Instance.users.Wing_Max > UserDataManager.Instance.users.Wing)
				{
					if (UserDataManager.Instance.users.Wing_Create_Time <= TimeManager.Instance.ServerTime)
					{
						// 회복시간은 지났는데, Wing 최대값이 아닌 경우에는, WindCreateTime 을 초기화
						UserDataManager.Instance.users.UpdateWindCreateTime();
					}
					
					// Called after the reset above, so the timer receives the refreshed creation
					// time.
					timerWing.SetRemainTime(UserDataManager.Instance.users.Wing_Create_Time);
				}
				else
				{
					timerWing.SetDefualt();
				}
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateWing(int wing)
	{
		if (sliderWing != null && UserDataManager.Instance.users != null)
		{
			if (wing > 0)
			{
				sliderWing.AddValue(wing, UserDataManager.Instance.users.Wing_Max);
			}
			else
			{
				sliderWing.MinusValue(wing, UserDataManager.Instance.users.Wing_Max);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateHonor()
	{
		if (sliderHonor != null && UserDataManager.Instance.users != null)
		{
			// Honor, FP, mileage and attack tickets are all read as item counts by item type.
			sliderHonor.Set(UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.HONOR_POINT), 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateFP()
	{
		if (sliderFP != null && UserDataManager.Instance.users != null)
		{
			sliderFP.Set(UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.FRIEND_POINT), 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateCCP()
	{
		if (sliderCCP != null && UserDataManager.Instance.users != null)
		{
			sliderCCP.Set(UserDataManager.Instance.UsersClan.CCP, 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateFP(int fp)
	{
		if (sliderFP != null && UserDataManager.Instance.users != null)
		{
			if (fp > 0)
			{
				sliderFP.AddValue(fp, 0);
			}
			else
			{
				sliderFP.MinusValue(fp, 0);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	/// <summary>
	/// Shows the skill points of the avatar chosen by SetSPData. With no avatar chosen (index 0,
	/// which ChangeUI and BackUI restore) or an avatar missing from users_avatars, it shows 0.
	/// </summary>
	public void UpdateSP()
	{
		if (sliderSP != null)
		{
			if (skillAvatarIndex > 0 && UserDataManager.Instance.users_avatars != null && UserDataManager.Instance.users_avatars.ContainsKey(skillAvatarIndex))
			{
				sliderSP.Set(UserDataManager.Instance.users_avatars[skillAvatarIndex].Skill_Point, 0);
			}
			else
			{
				sliderSP.Set(0, 0);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}
	/// <summary>
	/// An index of 0 or below means no avatar is chosen, and OnClick_SkillPoint then ignores
	/// clicks.
	/// </summary>
	int skillAvatarIndex = 0;
	/// <summary>
	/// Invoked after every skill point purchase response, whether it succeeded or failed.
	/// </summary>
	Action buySkillPointCallback = null;
	/// <summary>
	/// ChangeUI and BackUI clear both fields, so call this after the mode change that shows the SP
	/// slider, or the choice is lost.
	/// </summary>
	public void SetSPData(int avatarIndex, Action buySkillPointCallback = null)
	{
		skillAvatarIndex = avatarIndex;
		this.buySkillPointCallback = buySkillPointCallback;
		
		if (sliderSP != null)
		{
			if (UserDataManager.Instance.users_avatars != null && UserDataManager.Instance.users_avatars.ContainsKey(avatarIndex))
			{
				sliderSP.Set(UserDataManager.Instance.users_avatars[avatarIndex].Skill_Point, 0);
			}
			else
			{
				sliderSP.Set(0, 0);
			}
			EventDelegate.Execute(onUpdateResource);
		}
	}

	/// <summary>
	/// Reads back what the slider last displayed, not user data; returns 0 until Awake has resolved
	/// the slider.
	/// </summary>
	public int GetSPData()
	{
		if (sliderSP != null)
		{
			return sliderSP.Value;
		}
		return 0;
	}

	public void UpdateMileage()
	{
		if (sliderMileage != null && UserDataManager.Instance.users != null)
		{
			sliderMileage.Set(UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.MILEAGE), 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	public void UpdateAttTicket()
	{
		if (sliderAttTicket != null && UserDataManager.Instance.users != null)
		{
			sliderAttTicket.Set(UserDataManager.Instance.users.GetItemCount(EDEF_ITEM_TYPE.ATT_TICKET), 0);
			EventDelegate.Execute(onUpdateResource);
		}
	}

	/// <summary>
	/// Peeks without popping; an empty history gives DO_NOTHING.
	/// </summary>
	public AddResourceType CurrentType() {
		AddResourceType ret = AddResourceType.DO_NOTHING;
		if(resTypeHistory.Count > 0)
			ret = resTypeHistory.Peek();
		return ret;
	}

	void StartTopCoroutine(AddResourceType addResource)
	{
		StopTopCoroutine();
		top_UI_Coroutine = ChangeUICoroutine(addResource);
		StartCoroutine(top_UI_Coroutine);
	}

	void StopTopCoroutine() {
		if(top_UI_Coroutine != null)
		{
			StopCoroutine(top_UI_Coroutine);
			top_UI_Coroutine = null;
		}
	}
	
	/// <summary>
	/// If the bar is shown, it first slides out and waits MoveOutTime. HIDE ends there with the bar
	/// out of view. Any other mode swaps sliders through Get while hidden, then slides the bar in.
	/// </summary>
	IEnumerator ChangeUICoroutine(AddResourceType addResource) {
		
		if(addResource == AddResourceType.DO_NOTHING)
		{
			yield break;
		}
		else if(NguiAnimation.isState)
		{
			NguiAnimation.MoveOut();
			yield return YieldInsturctionCache.WaitForSeconds (NguiAnimation.MoveOutTime());
		}
		
		if(addResource == AddResourceType.HIDE)
		{
			yield break;
		}
		else
		{
			Get(addResource);
			NguiAnimation.MoveIn();
		}
		
		// The handle is cleared only on the path that shows the bar.
		top_UI_Coroutine = null;
		yield break;
	}

	/// <summary>
	/// After this the next ChangeUI compares against DO_NOTHING, so it always animates.
	/// </summary>
	public void ClearIUHistory()
	{
		if (resTypeHistory != null) {
			resTypeHistory.Clear();
		}
		StopTopCoroutine();
	}
    
	/// <summary>
	/// Example: history [WING], then ChangeUI(HONOR) pushes to [WING, HONOR] and animates. A second
	/// ChangeUI(HONOR) still pushes, giving [WING, HONOR, HONOR], but does not animate. With
	/// historyChange true the top is replaced: ChangeUI(FP, true) on [WING, HONOR] pops HONOR and
	/// gives [WING, FP].
	/// </summary>
	public void ChangeUI(AddResourceType addResource = AddResourceType.NONE, bool historyChange = false) {
		
		if (addResource == AddResourceType.DO_NOTHING) {
			return;
		}

		skillAvatarIndex = 0;
		buySkillPointCallback = null;

		AddResourceType curType = AddResourceType.DO_NOTHING;
		if(!historyChange)
		{
			if(resTypeHistory.Count > 0)
				curType = resTypeHistory.Peek();
		}
		else
		{
			if(resTypeHistory.Count > 0)
				curType = resTypeHistory.Pop();
		}

		resTypeHistory.Push(addResource);
		if(curType == addResource)
			return; 
		StartTopCoroutine(addResource);
	}

	/// <summary>
	/// The bottom entry is never popped. Example: [WING, HONOR] pops HONOR and animates to WING.
	/// [WING] alone pops nothing, and because curType stays DO_NOTHING it replays WING's
	/// transition. An empty history returns at once.
	/// </summary>
	public void BackUI()
	{
		AddResourceType curType = AddResourceType.DO_NOTHING;

		skillAvatarIndex = 0;
		buySkillPointCallback = null;
		
		if(resTypeHistory.Count > 1)
			curType = resTypeHistory.Pop();
		if(resTypeHistory.Count <= 0)
			return;
		if(curType != resTypeHistory.Peek())
		{
			StartTopCoroutine(resTypeHistory.Peek());
		}
	}

	public void SetChattingMessage( string msg)
	{
		chattingMessage.SetMessage(msg);
	}

	public Transform get_GoldTransform() {
		return iconGold;
	}

	public Transform get_LimeTransform() {
		return iconLime;
	}

	/// <summary>
	/// Returns the first inactive slot, moved onto the gold or lime icon; any other type leaves it
	/// where it is. The slot is not activated here, so the same slot is handed out again until the
	/// caller activates it. Returns null when all slots are active.
	/// </summary>
	public Transform get_EffectTransform(GoldLime_Direction.TYPE _type)
	{
		for (int i=0; i < effectList.Count; ++i)
		{
			if (effectList[i].gameObject.activeInHierarchy == false)
			{
				if (_type == GoldLime_Direction.TYPE.GOLD) {
					effectList[i].position = get_GoldTransform().position;
				} else if (_type == GoldLime_Direction.TYPE.LIME) {
					effectList[i].position = get_LimeTransform().position;
				}
				return effectList[i];
			}
		}
		return null;
	}
	
	public void play_IconAnimation(GoldLime_Direction.TYPE _type)
	{
		if (_type == GoldLime_Direction.TYPE.GOLD) {
			goldIconAnimation.Play ();
		} else if (_type == GoldLime_Direction.TYPE.LIME) {
			limeIconAnimation.Play ();
		}
	}

	public void OnMoveShopWing()
	{
		UIShop_Manager.instance.MoveShop( DEF_SHOP_CATEGORY.WING );
	}

	public void OnMoveShopRuby()
	{
		UIShop_Manager.instance.MoveShop( DEF_SHOP_CATEGORY.RUBY );
	}

	public void OnClick_ViewMaxValue()
	{
		sliderGold.ViewMaxValue();
		sliderLime.ViewMaxValue();
	}
	
	public void OnChatting()
	{
		UIChatting.UIChattingManager scene = SingletonBase< UIManager >.Instance.Get< UIChatting.UIChattingManager >( );
		if ( scene != null && scene.IsActivate )
		{
			// chatting 이 열려있는 상태라면 back 버튼 기능 실행
			scene.OnClickBack( );
		}
		else
		{
			// chatting 이 활성화 되지 않았다면 chatting 요청
			SingletonBase< UIManager >.Instance.Activate< UIChatting.UIChattingManager >( );
		}
	}
	
	#region SkillPoint
	/// <summary>
	/// Needs a chosen avatar. The ruby cost per point comes from the define-const table, and a
	/// false result from CheckUserResourceAndLinkShopPopup stops here. Confirming the popup runs
	/// OnClickBuySkillPointConfirm.
	/// </summary>
	public void OnClick_SkillPoint()
	{
		if(skillAvatarIndex <= 0)
			return;
		TableDefineConst defineConstTable = TableManager.Instance.Get<TableDefineConst>();
		int needRuby = defineConstTable.GetValue("RUBY_PER_SKILL_POINT");
		if (GlobalFunction.CheckUserResourceAndLinkShopPopup(EDEF_ITEM_TYPE.RUBY, needRuby, UIBackgroundControl.EBackground_Type.CHAR) == false)
		{
			return;
		}
		
		if(UserDataManager.Instance.users_avatars.ContainsKey(skillAvatarIndex))
		{
			UserDataManager.Users_Avatar avatarData = UserDataManager.Instance.users_avatars[skillAvatarIndex];
			TableUnit.Data unitdata = TableManager.Instance.Get<TableUnit>().GetData(avatarData.Unit_IDX);
			
			string title  = GlobalFunction.GetString(170021);
			// With Skill_Point_Buy 2 and buyable_skill_point 5, the second line reads "(2/5)"
			// inside NGUI color tags.
			string prompt = string.Format("{0}\n[0DFF49]({1}/{2})[-]", GlobalFunction.GetString(180025), avatarData.Skill_Point_Buy.ToString(), unitdata.buyable_skill_point.ToString());
			
	 		PopupManager.instance.AddResourceBuyPopup(title, 
	 		                                          prompt, 
	 		                                          needRuby, 
	 		                                          EDEF_CASH_TYPE.SKILL_POINT, 1, 
	 		                                          EDEF_CASH_TYPE.GOLD, 0,
	 		                                          new EventDelegate(OnClickBuySkillPointConfirm), 
	 		                                          null, 
	 		                                          true, 
	 		                                          UIBackgroundControl.EBackground_Type.CHAR);
		}
	}
	
	private void OnClickBuySkillPointConfirm( )
	{
		PopupManager.instance.Close( false );
		RequestAvatarSkillPointBuy();
	}

	private void RequestAvatarSkillPointBuy( )
	{
		// Read when the user confirms, not when they clicked, so a ChangeUI or BackUI in between
		// sends 0.
		int unitIdx = skillAvatarIndex;
		var parameters = new Dictionary< string, object > ( );

		parameters.Add("u_idx", UserDataManager.Instance.User_IDX );
		parameters.Add("user_token", UserDataManager.Instance.users.User_Token );
		parameters.Add("unit_idx", unitIdx );
		RequestHandler.Instance.Request( "/avatar/skill_point/buy", parameters , OnResponseAvatarSkillPointBuy, true );
	}

	private void OnResponseAvatarSkillPointBuy(LitJson.JsonData jsonData, int errorCode)
	{
		// On success the server JSON is merged into user data before ruby and SP are redrawn from
		// it.
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) )
		{
			UserDataManager.Instance.UpdateData( jsonData );
			UpdateRuby();
			UpdateSP( );
		}
		if(buySkillPointCallback != null)
			buySkillPointCallback();
	}
	#endregion SkillPoint
}
