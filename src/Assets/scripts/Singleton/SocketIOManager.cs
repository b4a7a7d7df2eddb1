/*
 * Wraps a socket.io component so the game can exchange named events with a server. Awake fills a
 * table mapping each event enum to its wire name, and Start then creates one CustomSocketIOEvent
 * per named value and registers it with the socket. That order matters, because Start registers
 * only the enums that have a name. Incoming events reach whatever callback SetCallback last stored
 * on that event object, and a connect event triggers a login packet carrying the user index.
 * Outgoing payloads are wrapped as {"data": ...}, and the value is encrypted with the stored key
 * and IV unless cryption is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;


public class SocketIOManager : JalroRio.SingletonBase<SocketIOManager>
{
	#region variable

	/// <summary>
	/// Supplied from outside through EncodeKey/EncodeIV; Encode and Decode pass them to
	/// CryptoHandle on every call.
	/// </summary>
	private ObscuredString	encodeKey;
	private ObscuredString	encodeIV;

	/// <summary>
	/// Engine.IO protocol 4 over the websocket transport; SetURL appends this path to any url that
	/// lacks it.
	/// </summary>
	private const string	urlDefault = "socket.io/?EIO=4&transport=websocket";

	private SocketIO.SocketIOComponent socket;

	// 이벤트 정의
	private Dictionary<Global.SOCKETIO_EVENT, CustomSocketIOEvent>	dictSocketIOEvent;
	/// <summary>
	/// Used both when registering handlers in Start and when emitting in Send, which looks the name
	/// up with the indexer, so every event passed to Send needs an entry here.
	/// </summary>
	private Dictionary<Global.SOCKETIO_EVENT, string>				dictSocketIOEventName;

	/// <summary>
	/// When false, Encode returns the text unchanged and Decode only strips backslashes.
	/// </summary>
	public bool cryption = true;

	#endregion

	#region property

	public ObscuredString EncodeKey
	{
		set	{ encodeKey = value; }
		get	{ return encodeKey; }
	}

	public ObscuredString EncodeIV
	{
		set	{ encodeIV = value; }
		get	{ return encodeIV; }
	}

	/// <summary>
	/// False until Start has fetched the component, as well as while the socket is down.
	/// </summary>
	public bool IsConnected { get { return socket != null && socket.IsConnected; } }

	#endregion


	void Awake()
	{
		dictSocketIOEventName = new Dictionary<Global.SOCKETIO_EVENT, string>(default(FastEnumIntEqualityComparer<Global.SOCKETIO_EVENT>));
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.CONNECT,			"connect");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.DISCONNECT,			"disconnect");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.OPEN,				"open");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.CLOSE,				"close");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.ERROR,				"error");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_NOTICE,			"s2c_notice");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_ERROR,			"s2c_error");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_LOGIN,			"s2c_login");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_DUPLICATE,		"s2c_duplicate");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_LOGOUT,			"s2c_logout");

		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CHAT,			"s2c_chat");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CHAT_CLAN,		"s2c_chat_clan");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_ITEM_GET,		"s2c_item_get");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_ITEM_GET_CLAN,	"s2c_item_get_clan");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_JOIN,		"s2c_clan_join");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_ALLOW,		"s2c_clan_allow");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_WITHDRAW,	"s2c_clan_withdraw");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_BANISH,	"s2c_clan_banish");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_BANISH_ME,	"s2c_clan_banish_me");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_G_CH,		"s2c_clan_g_ch");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_BUFF_EN,	"s2c_clan_buff_en");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.S2C_CLAN_LAB_EN,	"s2c_clan_lab_en");			// 클랜 실험실 활성화

		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_LOGIN,			"c2s_login");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_LOGOUT,			"c2s_logout");

		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CHAT,			"c2s_chat");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CHAT_CLAN,		"c2s_chat_clan");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_ITEM_GET,		"c2s_item_get");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_JOIN,		"c2s_clan_join");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_ALLOW,		"c2s_clan_allow");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_WITHDRAW,	"c2s_clan_withdraw");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_BANISH,	"c2s_clan_banish");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_G_CH,		"c2s_clan_g_ch");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_BUFF_EN,	"c2s_clan_buff_en");
		dictSocketIOEventName.Add(Global.SOCKETIO_EVENT.C2S_CLAN_LAB_EN,	"c2s_clan_lab_en");			// 클랜 실험실 활성화
	}

	void Start()
	{
		socket				= GetComponent<SocketIO.SocketIOComponent>();
		socket.reconnectDelay	= 1000;
		socket.pingInterval		= 20;
		socket.pingTimeout		= 30;

		dictSocketIOEvent = new Dictionary<Global.SOCKETIO_EVENT, CustomSocketIOEvent>(default(FastEnumIntEqualityComparer<Global.SOCKETIO_EVENT>));
		// Walks enum values from CONNECT up to, but not including, SIZE; values with no entry in
		// the name table get no event object and no socket handler.
		for (Global.SOCKETIO_EVENT e = Global.SOCKETIO_EVENT.CONNECT; e < Global.SOCKETIO_EVENT.SIZE; ++e)
		{
			if (dictSocketIOEvent.ContainsKey(e)) { dictSocketIOEvent.Remove(e); }		// 이벤트 중복 방지
			if (dictSocketIOEventName.ContainsKey(e))
			{
				dictSocketIOEvent.Add(e, new CustomSocketIOEvent(e, dictSocketIOEventName[e]));
				// The socket keeps this object's OnCallback, so SetCallback later only swaps
				// eventCallback on the same object and never registers with the socket again.
				socket.On(dictSocketIOEvent[e].eventName, dictSocketIOEvent[e].OnCallback);
			}
		}

		// 접속 후 로그인 처리
		dictSocketIOEvent[Global.SOCKETIO_EVENT.CONNECT].eventCallback = OnConnect;
	}

	/// <summary>
	/// Must run after Start, because SetCallback reads dictSocketIOEvent, which Start creates. Chat
	/// handlers are bound only if the chat UI exists at call time; otherwise those events keep
	/// their previous callback.
	/// </summary>
	public void InitializeEvent()
	{
		// 중복 등록 체크
		SetCallback(Global.SOCKETIO_EVENT.S2C_DUPLICATE, OnDuplicate);
		SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_BANISH_ME, OnBanishMe);

		UIChatting.UIChattingManager uiChatting = JalroRio.SingletonBase<UIManager>.Instance.Get<UIChatting.UIChattingManager>();
		if (uiChatting != null)
		{
			SetCallback(Global.SOCKETIO_EVENT.S2C_NOTICE,           uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CHAT,				uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CHAT_CLAN,		uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_ITEM_GET,			uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_ITEM_GET_CLAN,	uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_JOIN,		uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_ALLOW,		uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_WITHDRAW,	uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_BANISH,		uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_G_CH,		uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_BUFF_EN,	uiChatting.OnChat);
			SetCallback(Global.SOCKETIO_EVENT.S2C_CLAN_LAB_EN,		uiChatting.OnChat);
		}
	}

	/// <summary>
	/// Does nothing when already connected, and uses whatever url the component already holds.
	/// </summary>
	public void Connect()
	{
		if (socket.IsConnected == false)
		{
			socket.Connect();
		}
	}
	/// <summary>
	/// Assigns the url field directly, so unlike SetURL it does not append the default socket.io
	/// path.
	/// </summary>
	public void Connect(string url)
	{
		if (socket.IsConnected == false)
		{
			socket.url = url;
			socket.Connect();
		}
	}

	/// <summary>
	/// A url that already contains urlDefault is passed on unchanged. Otherwise a "/" is added if
	/// the last character (per StringHandle.Right) isn't one, and then urlDefault is appended, so a
	/// base "x" becomes "x/socket.io/?EIO=4&amp;transport=websocket".
	/// </summary>
	public void SetURL(string url)
	{
		if (url.IndexOf(urlDefault) < 0)
		{
			if (StringHandle.Right(url, 1) != "/") { url += "/"; }
			url += urlDefault;
		}
		socket.SetURL(url);
	}

	/// <summary>
	/// Closes only an open socket; calling it while disconnected does nothing.
	/// </summary>
	public void Close()
	{
		if (socket.IsConnected)
		{
			socket.Close();
		}
	}

	/// <summary>
	/// Serializes the object to text first, so the whole JSON is encrypted as one string by the
	/// string overload.
	/// </summary>
	public void Send(Global.SOCKETIO_EVENT e, JSONObject data)
	{
		Send(e, data.ToString());
	}

	/// <summary>
	/// Sends nothing when not connected. Otherwise the encoded payload becomes the single "data"
	/// property, for example {"data":"&lt;encoded text&gt;"}.
	/// </summary>
	public void Send(Global.SOCKETIO_EVENT e, string data)
	{
		if (socket.IsConnected)
		{
			JsonWriter	writer		= new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("data");
			writer.Write(Encode(data));
			writer.WriteObjectEnd();

			// The written text is parsed back into a JSONObject because Emit takes that type.
			JSONObject sendData	= JSONObject.Create(writer.ToString(), -2, false, false);
			socket.Emit(dictSocketIOEventName[e], sendData);
		}
	}

	/// <summary> 서버 접속 on success [로그인 패킷을 보낸다] </summary>
	public void OnConnect(Global.SOCKETIO_EVENT sioEvent, JsonData jsonObj)
	{
		// Builds {"u_idx": <user index>} and sends it as C2S_LOGIN; Send then encrypts it like any
		// other payload.
		JsonWriter writer = new JsonWriter();
		writer.WriteObjectStart();
		writer.WritePropertyName("u_idx");
		writer.Write(JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX);
		writer.WriteObjectEnd();

		Send(Global.SOCKETIO_EVENT.C2S_LOGIN, writer.ToString());
	}

	/// <summary>
	/// Events without an object are ignored. Each event holds one callback, so a new one replaces
	/// the old.
	/// </summary>
	public void SetCallback(Global.SOCKETIO_EVENT e, Action<Global.SOCKETIO_EVENT, JsonData> callback)
	{
		if (dictSocketIOEvent.ContainsKey(e))
		{
			dictSocketIOEvent[e].eventCallback = callback;
		}
	}

	/// <summary> 중복로그인으로 인한 재접속 처리 </summary>
	public void OnDuplicate(Global.SOCKETIO_EVENT sioEvent, JsonData jsonObj)
	{
		// Answers a duplicate-login notice by sending the login packet again.
		OnConnect(sioEvent, jsonObj);
	}

	public void OnBanishMe(Global.SOCKETIO_EVENT sioEvent, JsonData jsonObj)
	{
		// Clears the local clan data first, so it is gone even when the chat UI is not shown.
		JalroRio.GlobalBase<UserDataManager>.Instance.UsersClan = null;

		// 내보내기
		UIChatting.UIChattingManager uiChatting = JalroRio.SingletonBase<UIManager>.Instance.Get<UIChatting.UIChattingManager>();
		// Only an active chat UI gets the message. It is fed a made-up S2C_CLAN_BANISH payload
		// holding the user's own name, so the removal shows the same way as another member's
		// banishment.
		if (uiChatting != null && uiChatting.IsActivate == true)
		{
			JsonWriter	writer		= new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("name");
			writer.Write(JalroRio.GlobalBase<UserDataManager>.Instance.users.User_Name);
			writer.WriteObjectEnd();

			JsonData jData = LitJson.JsonMapper.ToObject(writer.ToString());
			uiChatting.OnChat(Global.SOCKETIO_EVENT.S2C_CLAN_BANISH, jData);
			uiChatting.UpdateTab();
		}
	}

	public string Encode(string data)
	{
		if (cryption == false) { return data; }
		return CryptoHandle.Encode(data, EncodeKey, EncodeIV);
	}

	public string Decode(string data)
	{
		// Plain mode only removes escape backslashes, for example {\"a\":1} becomes {"a":1}.
		if (cryption == false) { return data.Replace("\\", string.Empty); }
		return CryptoHandle.Decode(data, EncodeKey, EncodeIV);
	}

}
