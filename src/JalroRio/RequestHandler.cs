// The game's request layer: sends requests to the game server one at a time over WWW and hands the answer (JsonData, error code) to the caller.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 게임 서버 요청.
/// Request(route, param, callback) : ServerUrl + route 로 POST, 폼 필드 "data" 에 param 의 JSON (cryption 이면 암호화) 을 담는다.
/// 응답 본문 (cryption 이면 복호화) 은 JSON 객체, "error_code" (없으면 0) 가 errorCode 로 함께 넘어간다.
/// 통신 실패는 callback(null, ERROR_NETWORK).
/// 요청은 큐에 쌓여 하나씩 처리된다 (GetQueue : 남은 요청 수).
/// </summary>
public class RequestHandler : JalroRio.SingletonBase<RequestHandler>
{
	#region define

	public enum EERROR_SHOW_TYPE
	{
		NONE,				// 에러를 보여주지 않는다
		SYSTEM_MESSAGE,		// 시스템 메시지로
		POPUP,				// 팝업으로
	}

	public delegate void OnResponse(JsonData jsonData, int errorCode);

	public const int ERROR_NETWORK = -1;

	private const string FIELD_DATA = "data";
	private const string FIELD_ERROR_CODE = "error_code";

	private class RequestData
	{
		public string route;
		public Dictionary<string, object> param;
		public OnResponse callback;
		public bool isWaiting;
	}

	#endregion

	#region variable

	private ObscuredString encodeKey;
	private ObscuredString encodeIV;

	private Queue<RequestData> m_queue = new Queue<RequestData>();
	private bool m_isRunning = false;

	public bool cryption = true;

	public string ServerUrl = string.Empty;
	public string PatchUrl = string.Empty;
	public string PatchVer = string.Empty;

	// Waiting 요청의 시작 / 끝 (대기 표시. 끝은 에러 메시지, 성공이면 null)
	public Action delegateRequestStart;
	public Action<string> delegateRequestEnd;

	#endregion

	#region property

	public string EncodeKey
	{
		set { encodeKey = value; }
		get { return encodeKey; }
	}

	public string EncodeIV
	{
		set { encodeIV = value; }
		get { return encodeIV; }
	}

	/// <summary> 처리 중인 것을 포함한 남은 요청 수 </summary>
	public int GetQueue
	{
		get { return m_queue.Count; }
	}

	#endregion

	#region request

	/// <summary> 버전 목록 (JSON 배열) 을 받아 callback 에 넘긴다. 실패하면 로그만 남긴다. </summary>
	public IEnumerator RequestVersion(string url, Action<JsonData> callback, bool Waiting)
	{
		StartWaiting(Waiting);

		// The version request bypasses the queue and can run alongside queued requests.
		using (WWW www = new WWW(url))
		{
			yield return www;

			JsonData jsonData = null;
			string error = www.error;
			if (string.IsNullOrEmpty(error))
			{
				// The version list is never decrypted, even when cryption is on.
				error = Parse(www.text, false, out jsonData);
			}

			// Waiting ends before the callback and on failure as well, so a started wait indicator
			// is always closed.
			EndWaiting(Waiting, error);

			if (string.IsNullOrEmpty(error) == false)
			{
				Debug.LogError("[RequestHandler] version " + url + " : " + error);
				yield break;
			}

			if (callback != null)
			{
				callback(jsonData);
			}
		}
	}

	public void Request(string route, Dictionary<string, object> param, OnResponse callback, bool Waiting = false)
	{
		RequestData data = new RequestData();
		data.route = route;
		data.param = param;
		data.callback = callback;
		data.isWaiting = Waiting;
		m_queue.Enqueue(data);

		// Only one Process coroutine runs at a time; later calls only enqueue.
		if (m_isRunning == false)
		{
			m_isRunning = true;
			StartCoroutine(Process());
		}
	}

	private IEnumerator Process()
	{
		// A request made from a callback is handled by this same loop, since m_isRunning is still
		// true at that point.
		while (m_queue.Count > 0)
		{
			// Peek rather than Dequeue, so the request in flight still counts in GetQueue until
			// Send removes it.
			yield return StartCoroutine(Send(m_queue.Peek()));
		}
		m_isRunning = false;
	}

	private IEnumerator Send(RequestData data)
	{
		StartWaiting(data.isWaiting);

		// A null param is sent as "{}".
		string json = JsonMapper.ToJson(data.param != null ? data.param : new Dictionary<string, object>());

		WWWForm form = new WWWForm();
		form.AddField(FIELD_DATA, Encode(json));

		using (WWW www = new WWW(ServerUrl.TrimEnd('/') + data.route, form))
		{
			yield return www;

			JsonData jsonData = null;
			string error = www.error;
			if (string.IsNullOrEmpty(error))
			{
				error = Parse(www.text, cryption, out jsonData);
			}

			int errorCode = 0;
			if (string.IsNullOrEmpty(error) == false)
			{
				Debug.LogError("[RequestHandler] " + data.route + " : " + error);
				jsonData = null;
				// Any transport or parse failure reaches the callback as (null, -1), never as a
				// server error code.
				errorCode = ERROR_NETWORK;
			}
			else if (jsonData.IsArray == false && jsonData.Keys.Contains(FIELD_ERROR_CODE))
			{
				errorCode = (int)jsonData[FIELD_ERROR_CODE];
			}

			// 콜백에서 새 요청을 해도 순서가 맞도록 먼저 뺀다
			m_queue.Dequeue();

			EndWaiting(data.isWaiting, error);

			if (data.callback != null)
			{
				data.callback(jsonData, errorCode);
			}
		}
	}

	#endregion

	#region functions

	private string Parse(string text, bool isDecode, out JsonData jsonData)
	{
		jsonData = null;
		try
		{
			if (isDecode)
			{
				// Decode and JSON errors are caught and returned as an error string rather than
				// thrown.
				text = CryptoHandle.Decode(text, EncodeKey, EncodeIV);
			}
			jsonData = JsonMapper.ToObject(text);
		}
		catch (Exception e)
		{
			return "invalid response : " + e.Message;
		}

		if (jsonData == null)
		{
			return "empty response";
		}
		return null;
	}

	private string Encode(string data)
	{
		if (cryption == false)
		{
			return data;
		}
		return CryptoHandle.Encode(data, EncodeKey, EncodeIV);
	}

	private void StartWaiting(bool isWaiting)
	{
		if (isWaiting && delegateRequestStart != null)
		{
			delegateRequestStart();
		}
	}

	private void EndWaiting(bool isWaiting, string error)
	{
		if (isWaiting && delegateRequestEnd != null)
		{
			delegateRequestEnd(error);
		}
	}

	#endregion
}

namespace JalroRio
{
	/// <summary> JalroRio.RequestHandler 로 부르는 곳을 위한 이름. Instance 와 EERROR_SHOW_TYPE 은 위의 RequestHandler 것이다.
	/// 씬의 RequestHandler 오브젝트가 이 컴포넌트를 가지므로 SingletonBase&lt;JalroRio.RequestHandler&gt; 도 같은 오브젝트를 찾는다. </summary>
	public class RequestHandler : global::RequestHandler
	{
	}
}

/// <summary>
/// 매니저가 요청 하나에 걸어두는 응답 딜리게이트. 응답이 오면 한 번 불리고 비워진다.
/// </summary>
public class ReceiveHandler
{
	private static List<ReceiveHandler> s_handlers = new List<ReceiveHandler>();

	private Action<JsonData, int> m_delegate;

	public ReceiveHandler()
	{
		// Every instance registers itself so AllRelease can reach it.
		s_handlers.Add(this);
	}

	public void SetDelegate(Action<JsonData, int> del)
	{
		m_delegate = del;
	}

	public void OnDelegate_Request(JsonData jsonData, int errorCode)
	{
		// The delegate is cleared before the call, so it fires once per set, and a callback that
		// sets a new delegate keeps it.
		Action<JsonData, int> del = m_delegate;
		m_delegate = null;
		if (del != null)
		{
			del(jsonData, errorCode);
		}
	}

	public void Release()
	{
		m_delegate = null;
	}

	/// <summary> 게임 재시작 때 걸려 있는 딜리게이트를 모두 버린다 </summary>
	public static void AllRelease()
	{
		for (int i = 0; i < s_handlers.Count; ++i)
		{
			s_handlers[i].Release();
		}
	}
}

public static class NetworkCheck
{
	public static bool IsNetworkAvailable()
	{
		// This checks only that some network is reachable, not that the server answers.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
