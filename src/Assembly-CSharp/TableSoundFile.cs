/*
 * Parses sound rows into two lookups keyed by file name: BGM category rows go to dict, and rows of
 * all other categories go to dicSFX. Volume and delay are stored as the CSV number times 0.001.
 * Looping is on whenever its cell is non-empty. GetBGMData and GetData return null for names they
 * do not hold.
 */
using UnityEngine;

using System.Collections.Generic;

using JalroRio;

public class TableSoundFile : TableBase
{
	public class Data
	{
		public int idx;
		public Global.SOUND_CATEGORY category;
		public string fileName;
		public float volume;
		public float delayTime;
		public bool isLoop;
	}

	public Dictionary<string, Data> dict = new Dictionary<string, Data>();
	public Dictionary<string, Data> dicSFX = new Dictionary<string, Data>();

	/// <summary>
	/// Constructor
	/// </summary>
	public TableSoundFile() : base()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		// Only dict is cleared here; dicSFX keeps entries from earlier reads, and the ContainsKey
		// check below skips names already present.
		dict.Clear();		
		int nColumns = 0;
		string delayTime = string.Empty;
		string volume = string.Empty;
		string soundType = string.Empty;
		string isLoop = string.Empty;

        for (int i = 0; i < csvLoader.Rows; ++i)
        {
			nColumns = 0;

			Data data = new Data();	
			
			csvLoader.ReadValue(nColumns++, i, 0, out data.idx);
			csvLoader.ReadValue(nColumns++, i, string.Empty, out soundType);
			// Enum.Parse throws if the category text is not a member name, including when the cell
			// is empty.
			data.category = (Global.SOUND_CATEGORY)System.Enum.Parse(typeof(Global.SOUND_CATEGORY), soundType);
			csvLoader.ReadValue(nColumns++, i, string.Empty, out data.fileName);
			
			csvLoader.ReadValue(nColumns++, i, string.Empty, out volume);
			// For example, a cell of 500 gives 0.5; float.Parse throws on an empty cell.
			data.volume = float.Parse(volume) * 0.001f;
			
			csvLoader.ReadValue(nColumns++, i, string.Empty, out delayTime);
			data.delayTime = float.Parse(delayTime) * 0.001f;

			csvLoader.ReadValue(nColumns++, i, string.Empty, out isLoop);
			// Any non-empty text, even "N" or "0", turns looping on.
			data.isLoop = isLoop != string.Empty;

			// A duplicate BGM file name throws on Add, while a duplicate SFX name keeps the first
			// row.
			if (data.category == Global.SOUND_CATEGORY.BGM)
				dict.Add(data.fileName, data);
			else
			{
				if( !dicSFX.ContainsKey( data.fileName ) )
					dicSFX.Add( data.fileName, data );
			}
        }
	}

	public bool IsContainsKey(string idx)
	{
		return dict.ContainsKey(idx);
	}

	/// <summary>
	/// 배경음 데이터 반환
	/// </summary>
	/// <param name="bgm">배경음 파일명</param>
	public Data GetBGMData(string bgm)
	{
		if(dict != null && dict.ContainsKey(bgm)) return dict[bgm];
		return null;
	}

	public Data GetData(string filename)
	{
		if( dicSFX != null && dicSFX.ContainsKey( filename ) == true ) return dicSFX[ filename ];
		return null;
	}
}
