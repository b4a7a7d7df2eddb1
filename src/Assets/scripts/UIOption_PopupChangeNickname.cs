/*
 * A popup lets the player change their nickname, paying either with CCP or with ruby. Open
 * refreshes the prices from the define table, then asks the server for the player's CCP; the reply
 * stores it in ccp and refreshes again, so the CCP button's state follows that value. Both buttons
 * trim the input and run it through the same length and word-filter check before asking
 * UserDataManager to change the name. A successful reply updates the lobby if it is active and
 * leaves through OnClickBack, which also refreshes the option screen. Closing clears the input and
 * resets ccp to 0.
 */
using UnityEngine;
using LitJson;
using Gist;
using System.Collections.Generic;
using Filter;

public class UIOption_PopupChangeNickname : JalroRio.UIObjectBase
{
    #region member variable
    
    private UIBackgroundControl m_bgControl = null;

    private UIInput m_inputNickname         = null;

    private UIButton m_btnChangeCCP         = null;
    private UIButton m_btnChangeRuby        = null;

    private UICard.UIItemInfo m_priceCCP    = null;
    private UICard.UIItemInfo m_priceRuby   = null;

	/// <summary>
	/// CCP balance filled by OnResponseCCP. It is 0 until the reply arrives and is reset to 0 on
	/// close, so Refresh treats the CCP option as unaffordable in the meantime, unless its price is
	/// 0.
	/// </summary>
	private int ccp					        = 0;

	#endregion

	#region implementation of UIObjectBase

	protected override void Init()
	{
		if ( IsInit == false )
		{
			base.Init();

			Transform _trsObject = transform;

			// AddComponent attaches a new component on each call, so this must stay inside the
			// IsInit guard.
			m_bgControl = JalroRio.UITool.FindGameObject( _trsObject, "Background" ).AddComponent< UIBackgroundControl >();
			m_bgControl.SetBackground( UIBackgroundControl.EBackground_Type.CHAR, false );

			// The input and both buttons are looked up under the Anim child, not under the popup
			// root.
			_trsObject = transform.FindChild( "Anim" );

			m_inputNickname = JalroRio.UITool.FindComponent< UIInput >( _trsObject, "input" );
			m_inputNickname.defaultText = GlobalFunction.GetString( 10170005 );

			m_btnChangeCCP = JalroRio.UITool.FindComponent<UIButton>(_trsObject, "Buttons/btnChangeCCP");
			EventDelegate.Add(m_btnChangeCCP.onClick, OnClickChangeCCP);

			m_priceCCP = JalroRio.UITool.FindComponent<UICard.UIItemInfo>( _trsObject, "Buttons/btnChangeCCP/Price" );
			m_priceCCP.SetDefault();

			m_btnChangeRuby = JalroRio.UITool.FindComponent<UIButton>(_trsObject, "Buttons/btnChangeRuby");
			EventDelegate.Add(m_btnChangeRuby.onClick, OnClickChangeRuby);

			m_priceRuby = JalroRio.UITool.FindComponent<UICard.UIItemInfo>( _trsObject, "Buttons/btnChangeRuby/Price" );
			m_priceRuby.SetDefault();
		}
	}

	public override void Open(bool waitAnim = true)
	{
		base.Open( waitAnim );

		Refresh();

		RequestCCP();
	}
    
	public override void Refresh()
	{
		base.Refresh();

		var tableDefine = JalroRio.SingletonBase<TableManager>.Instance.Get< TableDefineConst >();
		int priceCCP    = tableDefine.GetValue( "NICK_CHANGE_CCP" );
		m_priceCCP.SetData_Price( Global.EDEF_ITEM_TYPE.CCP, priceCCP, false );
		// Example: with a price of 100 and ccp still 0 before the reply, the label turns red and
		// the button is disabled. Once the reply sets ccp to 150, the next Refresh turns it white
		// and enables the button.
		if(ccp < priceCCP)
		{
			m_priceCCP.m_lblPrice.color = Color.red;
			JalroRio.UITool.SetButtonEnable( m_btnChangeCCP, false, true );
		}
		else 
		{
			m_priceCCP.m_lblPrice.color = Color.white;
			JalroRio.UITool.SetButtonEnable( m_btnChangeCCP, true, true );
		}

		int priceRuby = tableDefine.GetValue( "NICK_CHANGE_RUBY" );
		// Ruby affordability uses the balance already held in UserDataManager, so no request is
		// needed. Unlike CCP, the price label colour is not changed.
		m_priceRuby.SetData_Price( Global.EDEF_ITEM_TYPE.RUBY, priceRuby, true );
		if(JalroRio.GlobalBase<UserDataManager>.Instance.users.Ruby < priceRuby) 
			JalroRio.UITool.SetButtonEnable( m_btnChangeRuby, false, true );
		else 
			JalroRio.UITool.SetButtonEnable( m_btnChangeRuby, true, true );
    }

	protected override void PrevClose()
	{
		base.PrevClose();

		m_inputNickname.value = string.Empty;

		ccp = 0;
	}

	#endregion

	#region virtual function of EventDelegate

	public override void OnClickBack()
	{
		base.OnClickBack();

		// The option screen underneath is refreshed before this popup closes.
		JalroRio.SingletonBase<UIManager>.Instance.Get< UIOption >().Refresh();

        Close( true );
	}
	#endregion

    #region EventDelegate_function

    //^ [ 닉네임 변경 : CCP 결제 ]
	private void OnClickChangeCCP()
	{
		// The trimmed text is written back, so the field shows exactly what is sent.
		m_inputNickname.value = m_inputNickname.value.Trim();

		// 0 selects CCP payment; OnClickChangeRuby passes 1 for ruby.
		RequestChangeNickname( 0, m_inputNickname.value );
    }

	//^ [ 닉네임 변경 : 루비 결제 ]
	private void OnClickChangeRuby()
	{
		m_inputNickname.value = m_inputNickname.value.Trim();

		RequestChangeNickname( 1, m_inputNickname.value );
    }

	/// <summary>
	/// Accepts a name of 2 to 8 characters after trimming that the word filter does not flag;
	/// CheckFilterWord returning true rejects it. Example: "  ab " trims to "ab", which has length
	/// 2 and passes the length test.
	/// </summary>
	bool CheckNickname(string nickname)
	{
		nickname = nickname.Trim();

		if (nickname.Length < 2 || nickname.Length > 8)
			return (false);

		if (StringFilter.Instance.CheckFilterWord(nickname, true))
			return (false);

		return (true);
	}

    void RequestChangeNickname(int cashType, string nickname) 
	{
		if(!CheckNickname(nickname))
		{
			// A rejected name never reaches the server; only a system message is shown.
			UISystemMessage.ShowText(90000205);
			return;
		}
		JalroRio.GlobalBase<UserDataManager>.Instance.RequestNickNameChange( cashType, nickname, OnResponseChangeNickname );
	}

    void OnResponseChangeNickname(LitJson.JsonData jsonData, int errorCode) 
	{
		// On failure nothing is done here, so the popup stays open with the typed name.
		if( GlobalFunction.IsSuccess( jsonData, errorCode, false ) == true )
		{
			UILobby lobby = JalroRio.SingletonBase<UIManager>.Instance.Get< UILobby >();
			if(lobby != null && lobby.IsActivate)
				lobby.UpdateUserInfo();

			OnClickBack();
		}
	}
    
	public void RequestCCP()
	{
		Dictionary<string, object> package = GlobalFunction.GetBasePackget();

		// The CCP balance is read from the clan user endpoint; the base package is sent with
		// nothing added.
		JalroRio.SingletonBase<RequestHandler>.Instance.Request ("/user/clan", package, OnResponseCCP, true);
	}

	void OnResponseCCP(LitJson.JsonData jsonData, int errorCode)
	{
		if( GlobalFunction.IsSuccess( jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE ) == true )
		{
			// Each level is checked before it is indexed, and any missing key falls back to ccp 0,
			// which keeps the CCP button disabled.
			if( jsonData.Keys.Contains( "clan" ) == true && jsonData[ "clan" ].Keys.Contains( "users" ) == true && jsonData[ "clan" ][ "users" ].Keys.Contains( "ccp" ) )
				ccp = ( int ) jsonData[ "clan" ][ "users" ][ "ccp" ];
			else
				ccp = 0;
		}

		// Refresh runs even when the request fails, so the buttons are re-evaluated with the
		// current ccp.
		Refresh();
	}

	#endregion
}
