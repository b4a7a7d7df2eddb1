/*
 * Loads clan donation options from CSV into dict, keyed by Idx. Each Data keeps its fields
 * private, fills them in UpdateData, and exposes them only through read-only properties. The item
 * type text is mapped through TableDefineConst, which must already be loaded in TableManager. The
 * table can be queried by idx, as a full list, as a list filtered by item type, or for the exact
 * pair of item type and count.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableClanDonation : JalroRio.TableBase
{
  #region Data Classes
  public class Data
  {
    #region Variable
    private int m_idx;
    /// <summary>
    /// 아이템 타입 : 골드, 라임 등
    /// </summary>
    private Global.EDEF_ITEM_TYPE m_item_type;
    /// <summary>
    /// 아이템의 갯수
    /// </summary>
    private int m_item_cnt;
    /// <summary>
    /// 얻게되는 클랜 코인(CCP)의 양
    /// </summary>
    private int m_get_ccp;
    /// <summary>
    /// 얻게 되는 클랜 경험치(CAP)의 양
    /// </summary>
    private int m_get_cap;
    private string m_atlas;
    private string m_sprite_name;
    /// <summary>
    /// This is a string table key, not display text; Name resolves it on each access.
    /// </summary>
    private int m_name_idx;
    #endregion

    #region Property
    /// <summary>
    /// 인덱스 : 테이블에 삽입된 순서
    /// </summary>
    public int Idx
    {
      get
      {
        return this.m_idx;
      }
    }
    /// <summary>
    /// 아이템  타입 : 골드, 복숭아, 등등... (m_item_cnt)개
    /// </summary>
    public Global.EDEF_ITEM_TYPE ItemType
    {
      get
      {
        return this.m_item_type;
      }
    }
    /// <summary>
    /// 아이템 타입 : 골드, 복숭아 등등... (m_item_cnt) 개
    /// </summary>
    public int ItemCount
    {
      get
      {
        return this.m_item_cnt;
      }
    }

    /// <summary>
    /// 기부를 통해 얻게 되는 클랜 코인의 양
    /// </summary>
    public int GetCCP
    {
      get
      {
        return this.m_get_ccp;
      }
    }

    /// <summary>
    /// 기부를 통해 얻게 되는 클랜 경험치의 양
    /// </summary>
    public int GetCAP
    {
      get
      {
        return this.m_get_cap;
      }
    }

    public string Atlas
    {
	    get {	return this.m_atlas;  }
    }
    public string SpriteName
    {
	    get { return this.m_sprite_name; }
    }

    public string Name
    {
      get
      {
        // The lookup runs on every read of Name, so a change to the string table shows up here
        // without reloading this table.
        return GlobalFunction.GetString(this.m_name_idx);
      }
    }
    #endregion

    #region Function
    public void UpdateData(JalroRio.CSVLoader csvLoader, int row)
    {
      // The const table is fetched once per row, because each Data loads itself.
      TableDefineConst tableConst = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefineConst>();

      // Columns are read in this fixed order: idx, item type, count, CCP, CAP, atlas, sprite, and
      // name key.
      int col = 0;

      csvLoader.ReadValue(col++, row, 0, out this.m_idx);

      string strBuffer = string.Empty;
      csvLoader.ReadValue(col++, row, string.Empty, out strBuffer);
      // The cast does not check that the constant's value is a defined EDEF_ITEM_TYPE member.
      this.m_item_type = (Global.EDEF_ITEM_TYPE)tableConst.GetValue(strBuffer);

      csvLoader.ReadValue(col++, row, 0, out this.m_item_cnt);
      csvLoader.ReadValue(col++, row, 0, out this.m_get_ccp);
      csvLoader.ReadValue(col++, row, 0, out this.m_get_cap);
      csvLoader.ReadValue(col++, row, string.Empty, out this.m_atlas);
      csvLoader.ReadValue(col++, row, string.Empty, out this.m_sprite_name);
      csvLoader.ReadValue(col++, row, 0, out this.m_name_idx);
    }
    #endregion
  }
  #endregion

  #region Variables
  public Dictionary<int, Data> dict = new Dictionary<int, Data>();
  #endregion

  #region Read
  public override void Read(JalroRio.CSVLoader csvLoader)
	{
    this.dict.Clear();

    for (int row = 0; row < csvLoader.Rows; ++row)
		{
      Data data = new Data();
      data.UpdateData( csvLoader, row );
      // The key comes from the row's own idx, so a repeated idx makes Add throw.
      this.dict.Add( data.Idx, data );
    }
	}
	#endregion
	
  #region Function
	public bool IsContainsKey(int idx) 
	{
    return this.dict.ContainsKey( idx );
	}

	public Data GetData(int idx)
	{
    if( this.IsContainsKey( idx ) == false ) 
      return null;

    return this.dict[idx];
	}

  /// <summary>
  /// Returns the dictionary's struct enumerator. Changing dict while it is in use makes MoveNext
  /// throw.
  /// </summary>
  public Dictionary<int, Data>.Enumerator GetDataEnumerator()
  {
    return this.dict.GetEnumerator();
  }

  /// <summary>
  /// Returns a new list each time, so callers can change it without affecting dict.
  /// </summary>
  public List<Data> GetDataList()
  {
    List<Data> lret = new List<Data>();

    Dictionary<int, Data>.Enumerator Iter = this.GetDataEnumerator();
    while (Iter.MoveNext())
			lret.Add(Iter.Current.Value);

    return lret;
  }

  /// <summary>
  /// The result is an empty list when no entry has this item type.
  /// </summary>
  public List<Data> GetDataList(Global.EDEF_ITEM_TYPE itemType)
  {
    List<Data> lret = new List<Data>();

    Dictionary<int, Data>.Enumerator Iter = this.GetDataEnumerator();
    while (Iter.MoveNext())
    {
      KeyValuePair<int, Data> pData = Iter.Current;
			if (pData.Value.ItemType == itemType)
				lret.Add(Iter.Current.Value);
    }

    return lret;
  }

  /// <summary>
  /// Returns the first entry in enumeration order whose type and count both match, or null if none
  /// does. For example, a call with count 100 matches only a row of that item type with exactly
  /// 100, not one with 50 or 200.
  /// </summary>
  public Data GetData( Global.EDEF_ITEM_TYPE itemType, int itemCnt )
  {
    Data lret = null;

    Dictionary<int, Data>.Enumerator Iter = this.GetDataEnumerator();
    while (Iter.MoveNext())
    {
      KeyValuePair<int, Data> pData = Iter.Current;
			if (pData.Value.ItemType != itemType)
				continue;

      KeyValuePair<int, Data> node = Iter.Current;
			if (node.Value.ItemCount == itemCnt)
      {
        lret = Iter.Current.Value;
        break;
      }
    }

    return lret;
  }
  #endregion
}
