/*
 * Lets the player view and reorder a unit's attack target order and pay to save it. SetData picks
 * a unit from the unit table. Refresh then rebuilds two parallel lists of search types:
 * lstUnSaveSearchList keeps the order as loaded, and lstSearchList is handed to the attack
 * sequence list control. Whenever that control reports a change, OnChangeData relabels the
 * sequence and enables the save button only if one of the first three entries differs. Saving
 * confirms through a popup and checks the ruby cost; for minions it sends the first three entries
 * to the server, and Refresh then reloads from user data.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

using JalroRio;

using UIArmy.AttackSequence;
using UICard;

public class UISelectAttackSequence : UIObjectBase
{
	UILabel							m_lblSequence;

	UIArmy_AttackSequenceList		m_lstAttackSequence;

	UIButton						m_btnSave;
	UIItemInfo						m_infoSavePrice;

	int								m_unitIndex;
	TableUnit.Data					m_unit_data		= null;


	List<Global.SearchType>			lstUnSaveSearchList;
	List<Global.SearchType>			lstSearchList;

	protected override void Init()
	{
		if( IsInit.Equals( false ) )
		{
			base.Init();

			m_lblSequence		= JalroRio.UITool.FindComponent<UILabel>( this , "Content/lblSequence" );

		
			m_lstAttackSequence	= JalroRio.UITool.FindComponent<UIArmy_AttackSequenceList>( this , "Content/List"		);

			m_lstAttackSequence.onIsCanSelectAI	= TargetCanSelectAI;

			m_lstAttackSequence.onChangeData = OnChangeData;



			m_btnSave			= JalroRio.UITool.FindComponent<UIButton>(				this , "Content/btnSave"	);
			m_infoSavePrice		= JalroRio.UITool.FindComponent<UICard.UIItemInfo>(	m_btnSave , "Price"	);

			EventDelegate.Set( m_btnSave.onClick , new EventDelegate( OnClickSave ) );

			m_infoSavePrice.SetDefault();
		}
	}
	public override void Open( bool waitAnim = true )
	{
		base.Open( waitAnim );

		m_lstAttackSequence.Open( true );

		Refresh();
	}

	public void SetData( int unit_idx )
	{
		m_unitIndex = unit_idx;

		m_unit_data = JalroRio.SingletonBase< TableManager >.Instance.Get< TableUnit >().GetData( m_unitIndex );

		Refresh();
	}
	public override void Refresh()
	{
		base.Refresh();		
		
		if( lstUnSaveSearchList == null )
		{
			lstUnSaveSearchList = new List< Global.SearchType >();
		}

		if( lstSearchList == null )
		{
			lstSearchList = new List< Global.SearchType >();
		}

		// Both lists are reused and cleared, so a rebuild never keeps entries from the previous
		// unit.
		lstUnSaveSearchList.Clear();
		lstSearchList.Clear();



		//. 저장버튼 셋팅.
		SetSaveButton();


		// SetSaveButton above ran with both lists empty, so IsChanged was false and the button is
		// disabled; on this null path it stays disabled, otherwise OnChangeData at the end
		// re-checks it.
		if( m_unit_data == null )
		{
			m_lblSequence.text = string.Empty;

			m_lstAttackSequence.SetData( null );			

			m_lstAttackSequence.Reset();

			return;
		}


		TableAI.Data unit_aidata		= JalroRio.SingletonBase< TableManager >.Instance.Get< TableAI >().GetData( m_unit_data.ai_idx );
		// Owned avatars take their order from the AI table, owned minions from the order stored on
		// the user's minion, and units not owned fall back to the AI table.
		Global.SearchType[] unit_search = null;
		
		//. 플레이어 유저일경우.
		if( JalroRio.GlobalBase< UserDataManager >.Instance.IsGetUnit( m_unitIndex ) )
		{
			Global.DEF_UNIT_TYPE unit_type = (Global.DEF_UNIT_TYPE)m_unit_data.unit_type;

			//. 미니언은 따로 가져온다.
			switch( unit_type )
			{
			case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR:
				unit_search = unit_aidata.search_1;
				break;

			case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION:
				UserDataManager.Users_Minion unit_minion = JalroRio.GlobalBase< UserDataManager >.Instance.GetMinion( m_unitIndex );
				unit_search = unit_minion.SearchList;
				break;
			}
		}
		else
		{
			unit_search = unit_aidata.search_1;
		}

		//. 순서를 저장해서 넣는다.
		for( byte i = 0; i < 3 && i < unit_search.Length; ++i )
		{
			// Only the first three entries form the active order, and both lists get the same
			// values so they start out equal.
			lstUnSaveSearchList.Add( unit_search[i] );
			lstSearchList.Add( unit_search[i] );
		}
		
		//. 선택이 가능하면 나머지도 리스트에 넣어준다.
		if( TargetCanSelectAI() )
		{
			// Worked example: with a current order of B, A, C and search_1 of A, B, C, D, E, i
			// runs from 0 to 3 and only D is new, so the editable list becomes B, A, C, D.
			for( byte i = 0; i < unit_aidata.search_1.Length-1; ++i )
			{
				if( lstSearchList.Contains( unit_aidata.search_1[i] ) == false )
				{
					lstUnSaveSearchList.Add( unit_aidata.search_1[i] );
					lstSearchList.Add( unit_aidata.search_1[i] );
				}
			}
		}
	
		m_lstAttackSequence.SetData( lstSearchList );

		m_lstAttackSequence.Reset();

		// Called directly so the label and save button reflect the freshly built list before any
		// edit.
		OnChangeData();
	}
	void SetSaveButton()
	{
		//. 저장비용.
		int save_price = GlobalFunction.GetConstValue("ATTACK_SEQUENCE_RUBY");

		//. 세팅.
		m_infoSavePrice.SetData_Price( Global.EDEF_ITEM_TYPE.RUBY , save_price , true );

		JalroRio.UITool.SetButtonEnable( m_btnSave , IsChanged() );
	}

	TableUnit.Data TargetUnitData()
	{
		return m_unit_data;
	}
	/// <summary>
	/// True only for an owned unit whose table row has ai_select_yn set; the list control receives
	/// it as onIsCanSelectAI, and Refresh uses it to append the remaining search types.
	/// </summary>
	bool TargetCanSelectAI()
	{
		return (TargetUnitData()!=null && JalroRio.GlobalBase<UserDataManager>.Instance.IsGetUnit(TargetUnitData().idx) && TargetUnitData().ai_select_yn );
	}

	void OnChangeData()
	{
		if( lstSearchList != null )
		{
			m_lblSequence.text = JalroRio.UITool.GetTargetAIString( lstSearchList.ToArray() );
		}
		
		SetSaveButton();
	}


	bool IsChanged()
	{
		bool change = false;

		// Only positions 0 to 2 are compared: loaded A, B, C, D, E against A, B, C, E, D gives
		// false, while B, A, C, D, E gives true.
		for( byte i = 0; i < lstUnSaveSearchList.Count && i < 3; ++ i )
		{
			if( lstUnSaveSearchList[i] != lstSearchList[i] )
			{
				change = true;
			}
		}

		return change;
	}

	void OnClickSave()
	{
		// Save is passed as the callback of this OK/cancel confirmation.
		PopupManager.instance.AddPopup( 181001 ,
								  10040252 ,
				                  PopupManager.POPUPTYPE.OK_CANCEL , 
				                  new EventDelegate( Save ) ,
				                  null ,
				                  true ,
				                  UIBackgroundControl.EBackground_Type.COMMON
				                  );
	}
	public void Save()
	{
		PopupManager.instance.Close( false );

		if( m_unit_data != null && IsChanged() )
		{
			//. 저장비용.
			int save_price = GlobalFunction.GetConstValue("ATTACK_SEQUENCE_RUBY");
			
			bool isOk = GlobalFunction.CheckUserResourceAndLinkShopPopup( Global.EDEF_ITEM_TYPE.RUBY , save_price, UIBackgroundControl.EBackground_Type.COMMON );
			// Stops here when the ruby check fails, so no request is sent.
			if( isOk == false ) return;


			Global.DEF_UNIT_TYPE unit_type = ( Global.DEF_UNIT_TYPE )m_unit_data.unit_type;


			// Only minion orders are sent; other unit types reach no request.
			switch( unit_type )
			{
			case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION:
				RequestMinionSearchChange();
				break;
			}
		}
	}

	void RequestMinionSearchChange()
	{
		Dictionary< string , object > info = GlobalFunction.GetBasePackget();
		
		info.Add("unit_idx" , m_unitIndex );
		// Needs at least three entries in lstSearchList; each is sent as its enum's integer value,
		// joined by semicolons, so values 2, 0 and 1 become "2;0;1".
		info.Add("s_1" , string.Format( "{0};{1};{2}" , (int)lstSearchList[0] , (int)lstSearchList[1] , (int)lstSearchList[2]) );
		
		JalroRio.SingletonBase< RequestHandler >.Instance.Request("/minion/search/change" , info , OnResponseMinionSearchChange , true );
	}
	void OnResponseMinionSearchChange( LitJson.JsonData jsonData , int errorCode )
	{
		if( GlobalFunction.IsSuccess( jsonData , errorCode ) )
		{
			JalroRio.GlobalBase< UserDataManager >.Instance.UpdateData( jsonData );

			// UI 업데이트
			UIUserResouce_Manager.instance.UpdateMoney();
		}
		
		// Runs on success and on failure, so the lists are always rebuilt from user data and
		// unsaved edits are dropped after a failure.
		Refresh();
	}




}
