/*
 * Loads clan join conditions from CSV into dict, keyed by Idx. Each row holds only an index and a
 * string table key. Desc builds its text on each access by formatting the looked-up string with
 * Idx. ClanOpenLevel returns the smallest key that fits in a byte.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class TableClanJoinCondition : JalroRio.TableBase
{
  #region Data Classes
  public class Data
  {
    #region Variable
    private int m_idx;
    /// <summary>
    /// 클랜 가입 조건 : 설명
    /// </summary>
    private int m_descStringKey;
    #endregion

    #region Property
    /// <summary>
    /// 인덱스
    /// </summary>
    public int Idx
    {
      get
      {
        return this.m_idx;
      }
    }
    /// <summary>
    /// 클랜 가입 조건 설명
    /// </summary>
    public string Desc
    {
      get
      {
        // Idx fills the {0} placeholder; for example, a string "Level {0}" with Idx 5 gives "Level
        // 5". A string with no placeholder is returned unchanged.
        return string.Format( GlobalFunction.GetString( this.m_descStringKey ), this.Idx );
      }
    }
    #endregion

    #region Function
    public void UpdateData(JalroRio.CSVLoader csvLoader, int row)
    {
      int col = 0;

      csvLoader.ReadValue(col++, row, 0, out this.m_idx);
      csvLoader.ReadValue(col++, row, 0, out this.m_descStringKey);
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
      // Add throws if two rows share an idx.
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

  public List<Data> GetDataList()
  {
    List<Data> lret = new List<Data>();

    Dictionary<int, Data>.Enumerator Iter = this.dict.GetEnumerator();
    while (Iter.MoveNext())
			lret.Add(Iter.Current.Value);

    return lret;
  }

  /// <summary>
  /// The result starts at byte.MaxValue, so an empty table returns 255, and keys of 255 or more are
  /// skipped. For example, keys 3, 7 and 10 give 3.
  /// </summary>
  public byte ClanOpenLevel()
  {
    List<int> keys = new List<int>(dict.Keys);
    byte lret = byte.MaxValue;
    for (int iter = 0; iter < keys.Count; ++iter)
    {
			if (keys[iter] >= lret)
				continue;

			lret = (byte)keys[iter];
    }

    return lret;
  }
  #endregion
}
