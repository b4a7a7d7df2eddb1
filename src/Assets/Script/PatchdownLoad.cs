/*
 * Downloads a CSV patch table, parses it into PatchHeader rows and compares them with the record
 * saved in patch.txt. From this it builds the list of new or newer files, then shows a popup with
 * the total size. On confirmation, DownLoadNextRes, downLoad and WriteFile form a chain that
 * fetches one file at a time. Each written file advances _patchCount, saves the record and starts
 * the next download. DownloadFinished then replaces the record with the whole server table and
 * sets IsComplete. Update pauses this chain when the network drops and restarts it at
 * requestPatch[_patchCount].
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;
using Newtonsoft.Json;

using Debug = UnityEngine.Debug;

using JalroRio;

/*
 새로운 패치 방식을 처리하기 위하여 만든 클래스.
 패치 리소스는 캐싱 방식이 아닌 PersistentDataPath 방식으로 저장한다.
 */
public class PatchdownLoad : MonoBehaviour
{
	// PatchTable관련
	private MyPatchTable mypatchtable = null;
	/// <summary>
	/// Rows from the server CSV, in file order.
	/// </summary>
	private List<PatchHeader> serverpatchtable = null;

	/// <summary>
	/// Files still to fetch this session, indexed by _patchCount. It may be the same list object as
	/// serverpatchtable.
	/// </summary>
	private List<PatchHeader> requestpatch = null;

	private float timer = 0f;
	/// <summary>
	/// True from the first queued download until the queue runs out, and gates the pause logic in
	/// Update.
	/// </summary>
	private bool _isDownload;

	public MyPatchTable myPatchTable
	{
		get
		{
			return this.mypatchtable;
		}

		set
		{
			this.mypatchtable = value;
		}
	}

	private List<PatchHeader> serverPatchTable
	{
		get
		{
			return this.serverpatchtable;
		}

		set
		{
			this.serverpatchtable = value;
		}
	}

	private List<PatchHeader> requestPatch
	{
		get
		{
			return this.requestpatch;
		}

		set
		{
			this.requestpatch = value;
		}
	}

	/// <summary>
	/// Count of files handled this session; it is both the next index into requestPatch and the
	/// gauge base.
	/// </summary>
	private int _patchCount;
	private UIPatch _uiPatch;
	private UIPatch m_uiPatch
	{
		get
		{
			if(_uiPatch == null)
			{
				_uiPatch = UIManager.Instance.Get<UIPatch>();
			}
			return _uiPatch;
		}
	}
	
	/// <summary>
	/// Reset only by downCSV and set by DownloadFinished.
	/// </summary>
	public bool IsComplete = false;

	/// <summary>
	/// Splits on CRLF and drops the header row. For example, "id,url\r\n1,a\r\n" gives ["1,a", ""],
	/// and the trailing empty row later stops parsing. Text with only LF line breaks yields no
	/// rows.
	/// </summary>
	public string[] SplitCsvRow(string csvtext)
	{
		string[] splitTarget = new string[] {"\r\n"};
		List<string> list = csvtext.Split(splitTarget, StringSplitOptions.None).ToList();

		list.RemoveRange(0, 1);
		return list.ToArray();
	}
	
	/// <summary>
	/// Variant that waits for Caching.ready and ends silently on a request error, without a popup.
	/// </summary>
	public IEnumerator downCSVCasing()
	{
		while(!Caching.ready)
		{
			yield return null;
		}
		
		string url = RequestHandler.Instance.PatchUrl + "CnC_PatchTable_" + GameMain.Instance.store + ".csv";

		WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null && www.error.Length > 0)
		{
			yield break;
		}
		
		serverPatchTable = new List<PatchHeader>();
		string []lines = SplitCsvRow(www.text);
		
		foreach(var sline in lines)
		{
			// Columns are index, url, dir, version, filename, size. The first row whose index is
			// not an integer ends the table. An empty size becomes 0, and a non-numeric size
			// throws.
			string[] csvValues = sline.Split(',');
			int idx1 = 0;
			if (int.TryParse(csvValues[0], out idx1) == false)
				break;

			var sFileUrl = csvValues[1];
			var sDirPath = csvValues[2];
			var sVer = csvValues[3];
			var sFileName = csvValues[4];

			long iSize = 0;
			if (csvValues[5].IsNullOrEmpty() == false)
				iSize = long.Parse(csvValues[5]);
			
			string sCnC_Compression = string.Empty;
				
			serverPatchTable.Add(new PatchHeader(idx1, sDirPath, sFileName, sFileUrl, sVer, sCnC_Compression, iSize ));	
		}
		
		string filepath = GlobalFunction.getPathForDocumentsFile("patch.txt");
		if (File.Exists(filepath))
		{
			myPatchTable =  PatchManager.Instance.JsonDeserializeObject<MyPatchTable>(filepath);
			
			// If the saved record's first key differs from its header's filename, the whole
			// dictionary is rekeyed by filename, which is what Get_PatchCount looks up. Only the
			// first entry is checked, and duplicate filenames would throw.
			if( myPatchTable.dicHeader != null && myPatchTable.dicHeader.Count > 0 )
			{
				var dictType = myPatchTable.dicHeader;
				var dictFirstKey = dictType.GetEnumerator();
				dictFirstKey.MoveNext();
				var firstPair = dictFirstKey.Current;
				
				if( firstPair.Key.Equals(  dictFirstKey.Current.Value.filename ) == false )
				{
					var dict = new Dictionary<string, PatchHeader>();
					do{ dict.Add( dictFirstKey.Current.Value.filename, dictFirstKey.Current.Value ); }
					while( dictFirstKey.MoveNext() );
					
					myPatchTable.dicHeader = dict;
				}
			}
			
			// Fills requestPatch as a side effect, and Get_PatchSize depends on it.
			int cnt = Get_PatchCount();
			m_uiPatch.LoadCountPatch( cnt );
		}
		else
		{
			myPatchTable = new MyPatchTable();
			int cnt = Get_PatchCount();
			m_uiPatch.LoadCountPatch( cnt );
		}

		long sizetmp = Get_PatchSize();
		// Bytes to MiB. For example, 5,767,168 bytes is 5.5 and shows "5" (floored), while 524,288
		// bytes is 0.5 and shows "0.5".
		float psize = sizetmp / 1024f / 1024f;

		string sizeStr;
		if( psize >= 1 )
		{
		    sizeStr = Mathf.FloorToInt(psize).ToString("0");
		}
        else
        {
		    sizeStr = psize.ToString("0.##");
        }
		string msg = string.Format(GlobalFunction.GetString(10170015), sizeStr);
		
		PopupManager.instance.AddPopup(GlobalFunction.GetString(181001), msg, PopupManager.POPUPTYPE.OK_CANCEL_NO_BG_TOUCH, new EventDelegate(this.OnOkPatch), new EventDelegate(this.OnCancelPatch), true, UIBackgroundControl.EBackground_Type.COMMON );
	}
	
	/// <summary>
	/// Same flow as downCSVCasing, but a request error is thrown out of the coroutine, and the WWW
	/// is disposed when the block ends.
	/// </summary>
	public IEnumerator downCSV()
	{
		IsComplete = false;

		string url = RequestHandler.Instance.PatchUrl + "CnC_PatchTable_" + GameMain.Instance.store + ".csv";
		using (WWW www = new WWW(url))
		{
			yield return www;

			if (www.error != null && www.error.Length > 0)
			{
				throw new Exception(www.error);
			}
			
			serverPatchTable = new List<PatchHeader>();

			string []lines = SplitCsvRow(www.text);
			foreach(var sline in lines)
			{
				string[] csvValues = sline.Split(',');
				int idx1 = 0;
				if (int.TryParse(csvValues[0], out idx1) == false)
					break;

				var sFileUrl = csvValues[1];
				var sDirPath = csvValues[2];
				var sVer = csvValues[3];
				var sFileName = csvValues[4];

				long iSize = 0;
				if (csvValues[5].IsNullOrEmpty() == false)
					iSize = long.Parse(csvValues[5]);
				
				string sCnC_Compression = string.Empty;
					
				serverPatchTable.Add(new PatchHeader(idx1, sDirPath, sFileName, sFileUrl, sVer, sCnC_Compression, iSize ));
			}

			string filepath = GlobalFunction.getPathForDocumentsFile("patch.txt");
			if (File.Exists(filepath))
			{
				myPatchTable =  PatchManager.Instance.JsonDeserializeObject<MyPatchTable>(filepath);
				
				if( myPatchTable.dicHeader != null && myPatchTable.dicHeader.Count > 0 )
				{
					var dictType = myPatchTable.dicHeader;
					var dictFirstKey = dictType.GetEnumerator();
					dictFirstKey.MoveNext();
					var firstPair = dictFirstKey.Current;
					
					if( firstPair.Key.Equals(  dictFirstKey.Current.Value.filename ) == false )
					{	
						var dict = new Dictionary<string, PatchHeader>();
						do{ dict.Add( dictFirstKey.Current.Value.filename, dictFirstKey.Current.Value ); }
						while( dictFirstKey.MoveNext() );
						
						myPatchTable.dicHeader = dict;
					}
				}
				
				int cnt = Get_PatchCount();
				m_uiPatch.LoadCountPatch( cnt );
			}
			else
			{
				myPatchTable = new MyPatchTable();
				int cnt = Get_PatchCount();
				m_uiPatch.LoadCountPatch( cnt );
			}

			long sizetmp = Get_PatchSize();
			float psize = sizetmp / 1024f / 1024f;
			string sizeStr;
			if( psize >= 1 )
			{
			    sizeStr = Mathf.FloorToInt(psize).ToString("0");
			}
	        else
	        {
			    sizeStr = psize.ToString("0.##");
	        }

			string msg = string.Format(GlobalFunction.GetString(10170015), sizeStr);

			PopupManager.instance.AddPopup(GlobalFunction.GetString(181001), msg, PopupManager.POPUPTYPE.OK_CANCEL_NO_BG_TOUCH, new EventDelegate(this.OnOkPatch), new EventDelegate(this.OnCancelPatch), true, UIBackgroundControl.EBackground_Type.COMMON);
		}
	}
	
	/// <summary>
	/// Downloads start by coroutine name so Update can stop them by name. On platforms other than
	/// the Windows editor and online Android, nothing is started.
	/// </summary>
	private void OnOkPatch()
	{
		PopupManager.instance.Close(false);
		
		StartCoroutine( m_uiPatch.LoadGageShowPatch(0) );
		
		if( Application.platform == RuntimePlatform.WindowsEditor ) 
		{
			StartCoroutine("DownLoadNextRes");
		}
		else if( Application.platform == RuntimePlatform.Android 
		         && Application.internetReachability != NetworkReachability.NotReachable )
		{
			StartCoroutine("DownLoadNextRes");			
		}
	}
	
	private void OnCancelPatch()
	{
		GlobalFunction.ApplicationQuit();
	}
	
	/// <summary>
	/// Writes the bundle and records its header whether or not the path passed validation, so a
	/// rejected file still counts as done. Saving patch.txt after every file lets an interrupted
	/// session skip finished files on the next run.
	/// </summary>
	private IEnumerator WriteFile(WWW getWWW, PatchHeader header)
	{
		if( getWWW.bytes.Length == 0 )
		{
		}
		
		if( IsRelativeSubPath(header.dirpath) && IsRelativeSubPath(header.filename) )
		{
			string sDir = string.Empty;
			if( Application.platform == RuntimePlatform.Android ) 
			{
				sDir = GlobalFunction.getPathForDocumentsFile(header.dirpath );
			}
			else if( Application.platform == RuntimePlatform.WindowsEditor )
			{
				// In the editor this targets a project-level folder. For example, a dataPath of
				// "C:/Proj/Assets" becomes "C:/Proj/AssetBundle/Android/<dir>".
				sDir = UnityEngine.Application.dataPath + "/"+ "AssetBundle/Android/" + header.dirpath;
				
				sDir = sDir.Replace("/Assets", string.Empty);
			}

			
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sDir);
			if( di.Exists == false && ( header.dirpath != string.Empty ) )
			{
				di.Create();
			}

			if( sDir != string.Empty )
			{
				using (var file = System.IO.File.Create( sDir + "/" +  header.filename + ".assetBundle" ) )
				{
					file.Write(getWWW.bytes, 0, getWWW.bytes.Length);
				}

			}
			else
			{
				// With no directory chosen (platforms other than Android or the editor), the path
				// is relative to the process's working directory.
				using (var file = System.IO.File.Create(  header.filename + ".assetBundle" ) )
				{
					file.Write(getWWW.bytes, 0, getWWW.bytes.Length);
				}
			}
		}
		else
		{
			Debug.LogError( "Invalid patch path: " + header.dirpath + "/" + header.filename );
		}
		_patchCount++;

		if (myPatchTable == null)
		{
			myPatchTable = new MyPatchTable();
		}

		myPatchTable.Add_Header(ref header);
		
		string savepath = GlobalFunction.getPathForDocumentsFile("patch.txt");
		PatchManager.Instance.JsonSerialize<MyPatchTable>( myPatchTable, savepath );

		getWWW.Dispose();
		Debug.Log( header.filename );

		// The gauge is updated before chaining, and the next file starts only after it.
		yield return StartCoroutine( m_uiPatch.LoadGageShowPatch(_patchCount) );
		
		if (_patchCount < requestPatch.Count)
		{
			StartCoroutine("DownLoadNextRes");
		}
		else
		{
			DownloadFinished();
		}
	}
	

	/// <summary>
	/// Fetches through Unity's cache with version 0 and then also writes the bytes out.
	/// Unload(false) frees the bundle and keeps any assets already loaded from it.
	/// </summary>
	public IEnumerator downLoadCashing( PatchHeader header )
	{
		while(!Caching.ready)
		{
			yield return null;
		}
		
		string path = RequestHandler.Instance.PatchUrl + header.ver + "/" + header.dirpath + "/" + header.filename + ".assetBundle";
		
		WWW www = WWW.LoadFromCacheOrDownload(path, 0);
		yield return www;

		if (www.error != null && www.error.Length > 0)
		{
			yield break;
		}
		
		yield return StartCoroutine( WriteFile( www, header ) );
		
		// unload previous AssetBundle
		if (www.assetBundle != null)
		{
			www.assetBundle.Unload(false);
		}	
	}
	
	/// <summary>
	/// When the connection returns, DownLoadNextRes resumes at the unfinished file because
	/// _patchCount only advances after a write.
	/// </summary>
	void Update()
	{
		if( _isDownload )
		{
			if( !NetworkCheck.IsNetworkAvailable() )
			{
				StopCoroutine("downLoad");

				StopCoroutine("DownLoadNextRes");

				StopCoroutine("WriteFile");

				isPaused = true;
			}
		}
		
		if( _isDownload && isPaused )
		{
			if( NetworkCheck.IsNetworkAvailable() )
			{
				isPaused = false;

				StartCoroutine("DownLoadNextRes");	
			}
		}
	}


	/// <summary>
	/// The gauge shows files done plus the current file's fraction; for example, the third file
	/// half-downloaded shows 2.5. On error another named downLoad for the same header is started
	/// and awaited.
	/// </summary>
	public IEnumerator downLoad(PatchHeader header)
	{
		using (WWW www = new WWW(RequestHandler.Instance.PatchUrl + header.ver + "/" + header.dirpath + "/" + header.filename + ".assetBundle"))
		{
			while (www.isDone == false)
			{
				StartCoroutine( m_uiPatch.LoadGageShowPatch(_patchCount + www.progress) );

				yield return null;
			}
				
			if (www.error != null)
			{
				StopCoroutine("downLoad");
				yield return StartCoroutine("downLoad", header ); //Retry..
			}
				
			if (www.isDone && www.error == null)
			{
				yield return StartCoroutine( WriteFile( www, header ) );
			}
		}
	}


	private bool isPaused;


	/// <summary>
	/// Called again after each write until _patchCount reaches requestPatch.Count.
	/// </summary>
	IEnumerator DownLoadNextRes()
	{
		if (requestPatch != null && _patchCount < requestPatch.Count)
		{
			_isDownload = true;
			PatchHeader data = requestPatch[_patchCount];
			
			yield return StartCoroutine("downLoad", data );
		}
		else
		{
			_isDownload = false;

			DownloadFinished();
		}
	}
	
	/// <summary>
	/// With no record or an empty one, every server row is requested. Otherwise a row is requested
	/// when its filename is unknown or its saved version is lower. For example, saved "1.2" and
	/// server "1.10" compare 2 &lt; 10, so the file is fetched.
	/// </summary>
	private int Get_PatchCount()
	{
		requestPatch = new List<PatchHeader>();

		if( myPatchTable == null )
		{
			requestPatch = serverPatchTable;	
			return requestPatch.Count;
		}
		else
		{
			if (myPatchTable.dicHeader == null || myPatchTable.dicHeader.Count == 0)
			{
				requestPatch = serverPatchTable;
				return requestPatch.Count;
			}
			
			for (int i = 0; i < serverPatchTable.Count; i++)
			{
				if (!myPatchTable.dicHeader.ContainsKey(serverPatchTable[i].filename))
				{
					requestPatch.Add(serverPatchTable[i]);
				}
				else
				{
					if (!myPatchTable.dicHeader.ContainsKey(serverPatchTable[i].filename)
					    || CompareVer(myPatchTable.dicHeader[serverPatchTable[i].filename].ver, serverPatchTable[i].ver) < 0 )
					{
						requestPatch.Add(serverPatchTable[i]);
					}
				}
			}
			
			return requestPatch.Count;
		}
	}

	private long Get_PatchSize()
	{
		long iUpdateBytes = 0;
		for (int i = 0; i < requestPatch.Count; i++)
		{
			iUpdateBytes = iUpdateBytes + requestPatch[i].size;
		}

		return iUpdateBytes;

	}

	/// <summary>
	/// The record is rebuilt from the full server table, not from what was written, and stamped
	/// with the request handler's patch version. Duplicate server filenames would throw on Add.
	/// </summary>
	private void DownloadFinished()
	{
		// patch컴플리트
		GameMain.Instance.needPatch = false;

		string savepath = GlobalFunction.getPathForDocumentsFile("patch.txt");
		FileInfo file = new FileInfo( savepath );
		if (file.Exists)
		{
			file.Delete();
		}
		
		myPatchTable.Version = RequestHandler.Instance.PatchVer;

		if( myPatchTable.dicHeader == null )
		myPatchTable.dicHeader = new Dictionary<string, PatchHeader>();
		myPatchTable.dicHeader.Clear();
		
		for (int i = 0; i < serverPatchTable.Count; i++)
		{
			myPatchTable.dicHeader.Add(serverPatchTable[i].filename, serverPatchTable[i]);
		}

		PatchManager.Instance.JsonSerialize<MyPatchTable>(myPatchTable, savepath);
		
		GC.Collect(0);
		GC.WaitForPendingFinalizers();

		IsComplete = true;
	}

	/// <summary>
	/// Compares dot-separated integers, padding missing parts with 0, so "1.2" equals "1.2.0". A
	/// non-numeric part throws FormatException.
	/// </summary>
	private static int CompareVer(string a, string b)
	{
		string[] pa = a.Split('.');
		string[] pb = b.Split('.');
		int n = Math.Max(pa.Length, pb.Length);
		for (int i = 0; i < n; i++)
		{
			int va = i < pa.Length ? int.Parse(pa[i]) : 0;
			int vb = i < pb.Length ? int.Parse(pb[i]) : 0;
			if (va != vb)
				return va.CompareTo(vb);
		}
		return 0;
	}

	/// <summary>
	/// Empty means the base folder and is allowed. Rooted paths, invalid characters and any ".."
	/// segment are rejected; for example, "a/../b" is false.
	/// </summary>
	private static bool IsRelativeSubPath(string path)
	{
		if (string.IsNullOrEmpty(path))
			return true;
		if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(path))
			return false;
		foreach (var part in path.Split('/', '\\'))
		{
			if (part == "..")
				return false;
		}
		return true;
	}

	String ByteArrayToString(byte[] bytes)
	{
		return System.Text.Encoding.UTF8.GetString(bytes);
	}

	byte[] StringToByteArray(string text)
	{
		return System.Text.Encoding.UTF8.GetBytes (text);
	}

	byte[] ObjectToByteArray(System.Object obj)
	{
		if(obj == null)
			return null;
		
		string json = JsonConvert.SerializeObject(obj);
		
		return StringToByteArray(json);
	}

	/// <summary>
	/// Without a target type, Json.NET returns a generic token or primitive.
	/// </summary>
	System.Object ByteArrayToObject(byte[] arrBytes)
	{
		string json = ByteArrayToString(arrBytes);
		System.Object obj = JsonConvert.DeserializeObject(json);
		
		return obj;
	}

	/// <summary>
	/// Expects both lists to have been built. When requestPatch is the server list itself, the
	/// first Clear empties both.
	/// </summary>
	public void OnRelease()
	{
		if( myPatchTable != null )
		myPatchTable.OnRelease();
		myPatchTable = null;

		serverPatchTable.Clear();
		serverPatchTable = null;

		requestPatch.Clear();
		requestPatch = null;
	}
	
}
