using CodeStage.AntiCheat.ObscuredTypes;
using JalroRio;
using LitJson;
using Global;

/// <summary>
/// 아이템 데이터 클래스
/// 해당 클래스는 아이템 데이터의 정보를 가지고 있다.
/// </summary>
public class ItemData
{
	#region Member Variable - Instance
	private EDEF_ITEM_TYPE		item_type;	// 아이템 타입 
	private int					item_idx;	// 아이템 IDX
	private int					item_cnt;	// 아이템 수량
	#endregion
	#region Constructor
	/// <summary>
	/// ItemData 생성자
	/// </summary>
	public ItemData()
	{
		this.Release();
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="baseData">아이템 데이터</param>
	public ItemData(ItemData baseData)
	{
		this.Release();
		this.item_type	= baseData.ItemType;
		this.item_idx	= baseData.ItemIdx;
		this.item_cnt	= baseData.ItemCount;
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="p_item_type">데이터 타입</param>
	public ItemData(EDEF_ITEM_TYPE p_item_type)
	{
		this.Release();
		
		this.item_type = p_item_type;
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="p_item_type">아이템 타입</param>
	/// <param name="p_item_idx">아이템 인덱스</param>
	/// <param name="p_item_cnt">아이템 카운트</param>
	public ItemData(EDEF_ITEM_TYPE p_item_type, int p_item_idx, int p_item_cnt)
	{
		this.Release();
		this.SetData(p_item_type, p_item_idx, p_item_cnt);
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="csvLoader">CSV 로더 참조 객체</param>
	/// <param name="nRows">현재 열 위치</param>
	/// <param name="nCols">현재 행 위치</param>
	public ItemData(CSVLoader csvLoader, int nRows, ref int nCols)
	{
		this.Release();
		this.UpdateData(csvLoader, nRows, ref nCols);
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="jsonData">JsonData Object의 복사본</param>
	public ItemData(JsonData jsonData)
	{
		this.Release();
		this.UpdateData(jsonData);
	}

	/// <summary>
	/// ItemData 생성자
	/// </summary>
	/// <param name="jsonData">JsonData Object의 복사본</param>
	public ItemData(JsonData jsonData, string key)
	{
		this.Release();
		if( null != jsonData && jsonData.Keys.Contains(key) )
			this.UpdateData(jsonData[key]);
	}
	#endregion

	#region Member Variable - Property
	/// <summary>
	/// 아이템 타입 프로퍼티
	/// </summary>
	public EDEF_ITEM_TYPE	ItemType
	{
		get
		{
			return this.item_type;
		}
	}

	/// <summary>
	/// 아이템 인덱스 프로퍼티
	/// </summary>
	public int				ItemIdx
	{
		get
		{
			return this.item_idx;
		}
	}

	/// <summary>
	/// 아이템 카운트 프로퍼티
	/// </summary>
	public int				ItemCount
	{
		get
		{
			return this.item_cnt;
		}
	}

	/// <summary>
	/// 미니언 상자 반환(bool)
	/// </summary>
	public bool				IsMinionBox
	{
		// True for the minion box and each listed MINION_CARD type. A new card type counts only if
		// it is added here.
		get
		{
			if (this.ItemType == EDEF_ITEM_TYPE.MINION_BOX
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_0
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_1
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_2
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_3
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_0_3
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_1_2
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_1_3
			    || this.ItemType == EDEF_ITEM_TYPE.MINION_CARD_2_3)
			{
				return true;
			}
			return false;
		}
	}
	#endregion

	#region Property Update Function
	/// <summary>
	/// 아이템 데이터를 갱신한다.(Json 기반)
	/// </summary>
	/// <param name="jsonData">JsonData Object의 복사본</param>
	public void		UpdateData(JsonData jsonData)
	{
		this.Release();
		
		if( null == jsonData )
			return;
		
		// item_type arrives as a name and is mapped through TableDefineConst, not read as a
		// number. An empty name gives UNKNOWN without touching the table.
		if( jsonData.Keys.Contains("item_type") )
		{
			string item_type_name = string.Empty;
			ConvertJson.To(jsonData, "item_type", ref item_type_name);
			if (string.IsNullOrEmpty(item_type_name))
			{
				this.item_type = EDEF_ITEM_TYPE.UNKNOWN;
			}
			else
			{
				TableDefineConst	tableDefine		= TableManager.Instance.Get<TableDefineConst>();
				this.item_type 	= (EDEF_ITEM_TYPE)tableDefine.GetValue(item_type_name);
			}
		}

		ConvertJson.To(jsonData, "item_idx", ref this.item_idx);
		ConvertJson.To(jsonData, "item_cnt", ref this.item_cnt);
	}

	/// <summary>
	/// 아이템 데이터를 갱신한다.(CSV 기반)
	/// </summary>
	/// <param name="csvLoader">CSV 로더 참조 객체</param>
	/// <param name="nRows">현재 열 위치</param>
	/// <param name="nCols">현재 행 위치</param>
	public void		UpdateData(CSVLoader csvLoader, int nRows, ref int nCols)
	{
		TableDefineConst	tableDefine		= TableManager.Instance.Get<TableDefineConst>();

		string item_type_name = string.Empty;
		csvLoader.ReadValue(nCols++, nRows, string.Empty, out item_type_name);
		// Unlike the JSON path, an empty name is not mapped to UNKNOWN here; the table lookup
		// decides the result.
		this.item_type = (EDEF_ITEM_TYPE)tableDefine.GetValue(item_type_name);

		csvLoader.ReadValue(nCols++, nRows, 0, out this.item_idx);
		csvLoader.ReadValue(nCols++, nRows, 0, out this.item_cnt);
	}

	/// <summary>
	/// 아이템 데이터를 갱신한다.
	/// </summary>
	/// <param name="item_data">갱신시킬 아이템 데이터 객체</param>
	public void		SetData(ItemData item_data)
	{
		this.item_type = item_data.ItemType;
		this.item_idx = item_data.ItemIdx;
		this.item_cnt = item_data.ItemCount;
	}

	/// <summary>
	/// 아이템 데이터를 갱신한다.
	/// </summary>	
	/// <param name="p_item_type">아이템 타입</param>
	/// <param name="p_item_idx">아이템 인덱스</param>
	/// <param name="p_item_cnt">아이템 카운트</param>
	public void		SetData(EDEF_ITEM_TYPE p_item_type, int p_item_idx, int p_item_cnt)
	{
		this.item_type = p_item_type;
		this.item_idx = p_item_idx;
		this.item_cnt = p_item_cnt;
	}

	/// <summary>
	/// 아이템 정보를 갱신한다.
	/// </summary>	
	/// <param name="p_item_type">아이템 타입</param>
	/// <param name="p_item_idx">아이템 인덱스</param>
	public void		SetData_ItemInfo(EDEF_ITEM_TYPE p_item_type, int p_item_idx)
	{
		this.item_type = p_item_type;
		this.item_idx = p_item_idx;
	}

	/// <summary>
	/// 갱신시킬 아이템 데이터를 갱신한다.
	/// </summary>	
	/// <param name="p_item_cnt">아이템 수량</param>
	public void		SetData_Count(int p_item_cnt)
	{
		this.item_cnt = p_item_cnt;
	}
	#endregion

	#region Release Function
	/// <summary>
	/// 아이템 인스턴스 초기화
	/// </summary>
	public void		Release()
	{
		this.item_type = EDEF_ITEM_TYPE.UNKNOWN;
		this.item_idx = 0;
		this.item_cnt = 0;
	}
	#endregion
}
