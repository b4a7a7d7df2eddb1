/*
 * Keeps a count of gifts and a cache of gift entries keyed by idx, both filled from the server's
 * JSON replies. Each Request method stores the caller's callback in one shared ReceiveHandler and
 * posts to a gift endpoint through RequestHandler. The matching OnResponse handler updates the
 * count and cache and then passes the reply to that callback. GiftData reads one gift entry,
 * including its item through ItemData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using JalroRio;

public class GiftManager : SingletonBase<GiftManager> 
{
	private int m_giftCount;
	private ReceiveHandler	m_receiveHandler;
	private Dictionary<int, GiftData> m_dicMailData = new Dictionary<int, GiftData>(2);

	#region Getter/Setter
	public int GiftCount { get { return m_giftCount; } }
	/// <summary>
	/// Builds a new list of the cached keys on each call.
	/// </summary>
	public List<int> MailIdxData { get { return m_dicMailData.Keys.ToList(); } }
	#endregion
	
	public void Release()
	{
		m_giftCount = 0;
		m_dicMailData.Clear();
	}

	/// <summary>
	/// Takes the count from the reply's gift_cnt field.
	/// </summary>
	public void UpdateData(JsonData jsonData)
	{
		// 본문 없는 건수
		ConvertJson.ToInt32( jsonData, "gift_cnt", ref m_giftCount );
	}

	public GiftData GetData(int idx)
	{
		if(m_dicMailData.ContainsKey(idx))
			return m_dicMailData[idx];
		return null;
	}

	public void RemoveData(int gift_idx)
	{
		if ( m_dicMailData.ContainsKey( gift_idx ) )
			m_dicMailData.Remove( gift_idx );
	}

	#region REQUEST/RECEIVE
	public void SetDelegate(System.Action<JsonData, int> del)
	{
		// The handler is created the first time a callback is set.
		if(m_receiveHandler == null)
			m_receiveHandler = new ReceiveHandler();
		m_receiveHandler.SetDelegate(del);
	}
	public void OnDelegate_Request(JsonData jsonData, int errorCode)
	{
		if(m_receiveHandler != null)
			m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
	}

	// 우편 선물 받기
	public void RequestGiftReceive(int mailIdx, System.Action<JsonData, int> del = null)
	{
		// On success, gift_cnt from the reply is applied and then lowered by one. For example, a
		// reply with gift_cnt 5 leaves the count at 4. The cached entry is not removed here;
		// RemoveData does that.
		SetDelegate(del);

		Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
		dicParam.Add("gift_idx", mailIdx);
		
		SingletonBase<RequestHandler>.Instance.Request("/gift/receive", dicParam, OnResponseGiftReceive, true);
	}

	/*
	 REQUEST : 
	{
		 "act": "gift",
		 "method": "receive",
		 "user_no":1,
		 "gift_idx":1
	}
	response {
	"api_version": 1,
		"act": "gift",
		"method": "receive",
		"cmd": "UPDATE",
		"error_code": 0,
		"error_message": "Success",
			"error_list": {"3000": "Gift Fail"},
			"wr_mail_check": 0,
		"w_notice_check": 0,
		"user_ep": "150001,150002",
		"item":{
				"item_cnt":30,
				"item_type":0,
				"item_idx":5
			}
				
	}

	*/
	void OnResponseGiftReceive(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			UpdateData(jsonData);
			--m_giftCount;
		}

		OnDelegate_Request(jsonData, errorCode);
	}

	// 우편 선물 전체 받기
	public void RequestGiftReceiveAll(System.Action<JsonData, int> del = null)
	{
		SetDelegate(del);

		Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();

		SingletonBase<RequestHandler>.Instance.Request("/gift/receive/all", dicParam, OnResponseGiftReceiveAll, true);
	}

	void OnResponseGiftReceiveAll(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			UpdateData(jsonData);

			// After receiving everything, the cache is emptied and the count is taken from
			// not_receive_cnt, overriding the gift_cnt read just before.
			m_dicMailData.Clear();

			ConvertJson.ToInt32( jsonData, "not_receive_cnt", ref m_giftCount );
		}

		OnDelegate_Request(jsonData, errorCode);
	}

	// 우편 선물 목록
	public void RequestGiftList(int pageNum = 1, bool force = false, System.Action<JsonData, int> del = null)
	{
		SetDelegate(del);

		// If the cache already holds at least GiftCount entries and force is false, no request is
		// sent and the callback gets null data with code 0, so callbacks must accept null
		// JsonData. For example, with a count of 3 and 3 cached entries, nothing is fetched.
		if (m_dicMailData.Count >= GiftCount && force.Equals(false))
		{
			OnDelegate_Request(null, 0);
			return;
		}
		
		Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
		dicParam.Add( "cur_page", pageNum );
		
		SingletonBase<RequestHandler>.Instance.Request("/gift/list", dicParam, OnResponseGiftList, true);
	}

	/*
	REQUEST : {
		 "act": "gift",
		 "method": "list",
		 "user_no":1,
		 "cur_page":1
	}
	RESPONSE : 
	{
		"api_version": 1,
		"act": "gift",
		"method": "list",
		"cmd": "RESPONSE",
		"error_code": 0,
		"error_message": "Success",
		"error_list": -1,
		"wr_mail_check": 1,
		"w_notice_check": 1,
		"user_ep": "150005,150004",
		"gift":{
				[{	
					"gift_idx":3,
					"gift_code":"level_up",
					"send_time": "2014-10-28 17:44",
					"send_user_name": "admin",
					"title":"Level Up!",
					"item":{
						"item_cnt":0,
								"item_type":0,
								"item_idx":0
					},
					"end_time": "2014-12-31 23:59",
						"receive":"N"
				},{
					"gift_idx":2,
					"gift_code":"level_up",
					"send_time": "2014-10-28 17:44",
					"send_user_name": "admin",
					"title":"Level Up!",
					"item":{
						"item_cnt":0,
								"item_type":0,
								"item_idx":0
					},
					"end_time": "2014-12-31 23:59",
						"receive":"N"
				}]
			},
			"not_receive_cnt":123
	 }
	*/
	private void OnResponseGiftList(JsonData jsonData, int errorCode)
	{
		if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
		{
			UpdateData(jsonData);

			// Entries are merged by idx: new ones are added and existing ones updated in place.
			// Cached entries missing from this reply are kept.
			JsonData subData = jsonData["gift"];
			for (int i = 0; i < subData.Count; ++i)
			{
				JsonData mailInfo = subData[i];

				int idx = 0;
				ConvertJson.ToInt32( mailInfo, "idx",		ref idx ) ;

				if(m_dicMailData.ContainsKey(idx).Equals(false))
				{
					m_dicMailData.Add(idx, new GiftData(mailInfo));
				}
				else
				{
					m_dicMailData[idx].UpdateData(mailInfo);
				}
			}

			// Raises the count to at least the cache size. For example, a count of 2 with 5 cached
			// becomes 5, so a later RequestGiftList without force does not fetch.
			m_giftCount = Mathf.Max(m_giftCount, m_dicMailData.Count);
		}

		OnDelegate_Request(jsonData, errorCode);
	}

	// 우편 선물 갯수
	public void RequestGiftCount()
	{
		Dictionary<string, object> dicParam = GlobalFunction.GetBasePackget();
		
		SingletonBase<RequestHandler>.Instance.Request("/gift/cnt", dicParam, OnResponseGiftCount, true);
	}
	/*
	{
		 "act": "gift",
		 "method": "cnt"
	}*/
	void OnResponseGiftCount(JsonData jsonData, int errorCode)
	{
		// 선물 갯수 얻기
		ConvertJson.ToInt32(jsonData, "cnt", ref m_giftCount);
		// This handler reads cnt directly and calls no stored callback. It then refreshes the
		// lobby's new mark if the lobby is active.
		UILobby uilobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
		if(uilobby != null && uilobby.IsActivate)
		{
			uilobby.UpdateNewMark();
		}
	}

	#endregion
	/// <summary>
	/// Holds one gift. gift_type is read from the gift_code key, and the item fields are read from
	/// the same JSON object through ItemData.
	/// </summary>
	public class GiftData
	{
		public int idx=-1;
		public string send_user_name;
		public string gift_type;
		private ItemData item_data;
		public int end_time;

		public GiftData( JsonData jsonData ) { UpdateData(jsonData); }

		public ItemData ItemData
		{
			// Created on first access, so the item_type, item_idx and item_cnt getters always have
			// an ItemData to read.
			get	{ if(item_data==null) item_data = new ItemData(); return item_data; }
		}
		
		public Global.EDEF_ITEM_TYPE item_type
		{	
			get { return ItemData.ItemType; }
		}
		
		public int item_idx
		{
			get { return ItemData.ItemIdx; }
		}
		public int item_cnt
		{
			get { return ItemData.ItemCount; }
		}
		#region

		/// <summary>
		/// Can be called again on the same object to refresh it in place. The list handler does
		/// this for entries it already holds.
		/// </summary>
		public void UpdateData(JsonData jsonData)
		{
			ConvertJson.ToInt32 ( jsonData, "idx",				ref	this.idx				);
			ConvertJson.ToString( jsonData, "send_user_name",	ref this.send_user_name		);
			ConvertJson.ToString( jsonData, "gift_code",		ref this.gift_type			);
			ItemData.UpdateData(jsonData);
			ConvertJson.ToInt32 ( jsonData, "end_time",			ref this.end_time			);
		}

		#endregion
	}
}
