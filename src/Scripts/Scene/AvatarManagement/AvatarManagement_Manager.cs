/*
 * Runs the avatar management screen. Activate builds the avatar list from shop data, records which
 * avatar and costume were selected on entry, and pushes the opening modes. Screen modes are kept
 * on a stack of Event_Arg values: Push opens a mode, and Event_Pop closes the top one. Back input
 * is routed to Event_Pop. The IsProcessing flag is shared with the model and mode objects, and
 * while it is set Push and Event_Pop do nothing, so each transition or server request has to clear
 * it before the next can run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AvatarManagement_Manager : JalroRio.UICommonBase
{
	/// <summary>
	/// Set in Awake and read by the model, UI and mode objects to reach this screen.
	/// </summary>
	public static AvatarManagement_Manager instance;

	private AvatarManagement_Model _model = null;
	/// <summary>
	/// Found on first use under the child object named Model and then cached; a value assigned
	/// through the setter replaces the lookup.
	/// </summary>
	public AvatarManagement_Model Model
	{
		get
		{
			if (_model == null)
			{
				_model = this.transform.FindChild("Model").GetComponent<AvatarManagement_Model>();
			}
			
			return _model;
		}
		set { _model = value; }
	}
	
	private AvatarManagement_UI _ui = null;
	public AvatarManagement_UI UI
	{
		get
		{
			if (_ui == null)
			{
				_ui = this.transform.FindChild("UI").GetComponent<AvatarManagement_UI>();
			}
			
			return _ui;
		}
		set { _ui = value; }
	}

	public enum Event_Arg
	{
		None					= 0,

		AvatarBase				= 1,
		AvatarSelectMode		= 2,

		LevelUpMode				= 3,
		CostumeMode				= 4,

		SkillUpMode_1			= 5,
		SkillUpMode_2			= 6,
		SkillUpMode_3			= 7,
		SkillUpMode_4			= 8,

		SkillPointBuyMode		= 9,
	}
	/// <summary>
	/// Filled once in Activate with only the AvatarBase, AvatarSelectMode and CostumeMode entries;
	/// the other values are handled in Event_Push without a lookup here.
	/// </summary>
	public Dictionary<Event_Arg, ModeBase> currentModeDic;

	/// <summary>
	/// Navigation stack of open modes. Push refuses a value already on it, so each mode appears at
	/// most once.
	/// </summary>
	private Stack<Event_Arg> _stack = null;
	public Stack<Event_Arg> Stack
	{
		get
		{
			if (_stack == null)
				_stack = new Stack<Event_Arg>();
			
			return _stack;
		}
		set	{ _stack = value; }
	}

	public int SelectAvatarNumber
	{
		get { return Model.CAvatarListView.SelectIndex; }
	}

	public bool IsProcessing { get; set; }

	public List<UserDataManager.Shop> AvatarList;
	public List<AvatarManagement_Data> AvatarManagementDatas;

	public List<UserDataManager.Shop> CostumeList;
	public List<TableUnitCostume.Data> CostumeDatas;

	/// <summary>
	/// Selected avatar and costume at the time of Activate. Model.Closed compares them with the
	/// current selection to decide whether the avatar unit must be reloaded.
	/// </summary>
	public int firstUnit = -1;
	public int firstUnitCostume = -1;

	void Awake()
	{
		instance = this;
	}

	internal override void Activate( params object[] args )
	{
		// Held while the lists are rebuilt and released before the first Push, which would
		// otherwise be ignored.
		IsProcessing = true;

		base.Activate( args );

		this.Stack.Clear();
		UI.CloseLevelUpPopup( false );
		UI.CloseSkillPopup( false );

		Model.Set_BackUpData();

		// 캐릭터 리스트 작업.
		AvatarList = JalroRio.GlobalBase<UserDataManager>.Instance.GetShopList( 1, 0 );
		if( AvatarManagementDatas == null )
			AvatarManagementDatas = new List<AvatarManagement_Data>();

		AvatarManagementDatas.Clear();

		List<int> indexList = new List<int>( 2 );
		int table_Idx = 0;		
		int firstIdx = 0;
		// AvatarManagementDatas is built in AvatarList order, so one list position indexes both.
		// firstIdx keeps the position of the currently selected avatar. For example, with three
		// entries where the second maps to the selected table index, firstIdx is 1 and indexList
		// is 0, 1, 2; with no match firstIdx stays 0.
		for( int i = 0; i < AvatarList.Count; i++ )
		{
			table_Idx = JalroRio.SingletonBase<TableManager>.Instance.Get<TableShop>().GetData( AvatarList[i].IDX ).table_idx;

			if( table_Idx == JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX() )
				firstIdx = i;

			AvatarManagementDatas.Add(new AvatarManagement_Data(table_Idx));

			indexList.Add( i );
		}
		Model.CAvatarListView.SetData( indexList );

		Model.CAvatarListView.baseSelectIndex = firstIdx;		

		Model.CAvatarListView.Open( true );
	
		// 코스튬 리스트 작업.
		CostumeList = JalroRio.GlobalBase<UserDataManager>.Instance.GetShopList( 1, 1 );

		firstUnit			= JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
		firstUnitCostume	= JalroRio.GlobalBase<UserDataManager>.Instance.GetSelectedAvatarCostumeIdx();

		CommonLayer.ChangeLayerType( UICommonLayer.Layer_Type.POPUP_LAYER, 11000006, false );
		CommonLayer.SetBackground(UIBackgroundControl.EBackground_Type.CHAR);
		CommonLayer.onClickBack = null;

		IsProcessing = false;

		// 모드 셋팅.
		if( currentModeDic == null )
		{
			currentModeDic = new Dictionary<Event_Arg, ModeBase>(new FastEnumIntEqualityComparer<Event_Arg>());
			currentModeDic.Add( Event_Arg.AvatarBase, this.transform.FindChild("UI/AvatarBase Mode").GetComponent<Mode_AvatarBase>() );
			currentModeDic.Add( Event_Arg.AvatarSelectMode, this.transform.FindChild("UI/AvatarSelect Mode").GetComponent<Mode_AvatarSelect>() );
			currentModeDic.Add( Event_Arg.CostumeMode, this.transform.FindChild("UI/CostumeSelect Mode").GetComponent<Mode_CostumeSelect>() );
		}

		// Pushing AvatarBase also pushes AvatarSelectMode, which leaves IsProcessing set;
		// StarSelect clears it at the end of the frame.
		this.Push( Event_Arg.AvatarBase );
		StartCoroutine( StarSelect(firstIdx) );
	}
	
	IEnumerator StarSelect(int selectIdx)
	{
		yield return YieldInsturctionCache.WaitForEndOfFrame;

		IsProcessing = false;
	}

	public void UpdateCostumeList( int unitIdx )
	{
		CostumeDatas = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetDataByUnitIdx( unitIdx );

		Model.CCostumeListView.Reset( CostumeDatas.Count, -1 );
	}

	internal override void Deactivate()
	{
		base.Deactivate();

		this.Stack.Clear();
		UI.CloseLevelUpPopup();
		UI.CloseSkillPopup();
	}

	public void Push( Event_Arg arg )
	{
		// Both checks drop the request without effect, so a mode already on the stack is not
		// opened a second time.
		if (IsProcessing) return;
		if (Stack.Contains(arg)) return;

		IsProcessing = true;
		Stack.Push( arg );

		Event_Push( arg );
	}

	private void Event_Push( Event_Arg arg )
	{
		switch( arg )
		{
		case Event_Arg.AvatarBase:
			// Cleared before the nested Push so that AvatarSelectMode is stacked on top of
			// AvatarBase within the same call.
			IsProcessing = false;
			StartCoroutine( currentModeDic[arg].Open() );
			Push( Event_Arg.AvatarSelectMode );
			break;

		case Event_Arg.AvatarSelectMode:
			StartCoroutine( currentModeDic[arg].Open() );
			break;

		case Event_Arg.LevelUpMode:
			Model.LeveUpMode( Model.SelectAvatarIndex );
			break;

		case Event_Arg.CostumeMode:
			UpdateCostumeList( Model.SelectAvatarIndex );
			StartCoroutine( currentModeDic[Event_Arg.AvatarSelectMode].Closed() );
			StartCoroutine( currentModeDic[Event_Arg.CostumeMode].Open() );
			break;

		case Event_Arg.SkillUpMode_1:
			Model.SkillUpMode( 0 );
			break;
		case Event_Arg.SkillUpMode_2:
			Model.SkillUpMode( 1 );
			break;
		case Event_Arg.SkillUpMode_3:
			Model.SkillUpMode( 2 );
			break;
		case Event_Arg.SkillUpMode_4:
			Model.SkillUpMode( 3 );
			break;
		case Event_Arg.SkillPointBuyMode:
			break;
		}
	}

	public void Event_Pop()
	{
		if (IsProcessing) return;

		IsProcessing = true;

		// Expects a non-empty stack. Popping AvatarSelectMode, AvatarBase or any value without its
		// own case leaves the screen through Model.Closed.
		switch( Stack.Pop() )
		{
		case Event_Arg.AvatarSelectMode:
			StartCoroutine( Model.Closed() );
			break;

		case Event_Arg.LevelUpMode:
			UI.CloseLevelUpPopup();
			break;

		case Event_Arg.CostumeMode:
			StartCoroutine (currentModeDic [Event_Arg.CostumeMode].Closed () );
			StartCoroutine (currentModeDic [Event_Arg.AvatarSelectMode].Open () );

			break;

		case Event_Arg.SkillUpMode_1:
		case Event_Arg.SkillUpMode_2:
		case Event_Arg.SkillUpMode_3:
		case Event_Arg.SkillUpMode_4:
			UI.CloseSkillPopup();
			(currentModeDic[Event_Arg.AvatarSelectMode] as Mode_AvatarSelect).SetInfo();
			break;

		case Event_Arg.SkillPointBuyMode:
			break;
		default:
			{
				StartCoroutine( Model.Closed() );
			}
			break;
		}

		// IsProcessing is cleared here only when an open popup is closed; otherwise it remains set
		// after this method returns.
		if (PopupManager.instance != null && PopupManager.instance.IsActivatedPopup())
		{
			PopupManager.instance.Close(false);
			IsProcessing = false;
		}
	}

	public override void OnClickBack()
	{
		Event_Pop();
	}
}
