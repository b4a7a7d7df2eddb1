/*
 * Loads asset bundles from the documents folder by asset name, using a patch table reached through
 * the PatchdownLoad component. That table maps each file name to a subfolder and a category
 * string. The category selects one of seven per-category caches that hold loaded main assets. The
 * sync loaders return a cached asset, or load the bundle, take its main asset, cache it and unload
 * the bundle while keeping the asset alive. The async helpers wrap LoadFromFileAsync or WWW and
 * pass the result to a callback. The class also builds sound folder paths and reads and writes
 * JSON files.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using JalroRio;

/// <summary>
/// One patch entry. filename is its key in MyPatchTable, dirpath is the folder prefix used by
/// Get_Path, and manage is the category string that Get_DicBundle maps to a cache.
/// </summary>
[System.Serializable]
public struct PatchHeader
{
	public int id;
	public string dirpath;
	public string filename;
	public string manage;
	public string ver;
	public string desc;
	public long size;
	
	/// <summary>
	/// The parameter order puts manage before filename, unlike the field order, so callers must
	/// pass the category third.
	/// </summary>
	public PatchHeader(int id, string dirpath,string manage, string filename, string ver, string desc,long size)
	{
		this.id = id;
		this.dirpath = dirpath;
		this.filename = filename;
		this.ver = ver;
		this.desc = desc;
		this.size = size;
		this.manage = manage;
	}
}

[System.Serializable]
public class MyPatchTable
{
	public string Version;
	public IDictionary<string, PatchHeader> dicHeader;
	
	
	public MyPatchTable()
	{
		this.Version = string.Empty;
		this.dicHeader = new Dictionary<string,PatchHeader>();
	}
	
	public MyPatchTable(string version, IDictionary<string,PatchHeader> dicfilename)
	{
		this.Version = version;
		this.dicHeader = dicfilename;
	}
	
	/// <summary>
	/// Inserts or replaces by filename, so the last header added for a file wins. If OnRelease has
	/// nulled the dictionary, it is recreated. The header is only read here.
	/// </summary>
	public void Add_Header(ref PatchHeader header)
	{
		if(this.dicHeader == null)
		{
			this.dicHeader = new Dictionary<string, PatchHeader>();
		}
		if(this.dicHeader.ContainsKey(header.filename))
		{
			this.dicHeader[header.filename] = header;
		}
		else if(!this.dicHeader.ContainsKey(header.filename))
		{
			this.dicHeader.Add(header.filename, header);
		}
		else
		{
			this.dicHeader[header.filename] = header;
		}

	}
	
	
	/// <summary>
	/// Determines if is contains key the specified filename.
	/// </summary>
	/// <returns><c>true</c> if is contains key the specified filename; otherwise, <c>false</c>.</returns>
	/// <param name="filename">Filename.</param>
	public bool IsContainsKey(string filename)
	{
		if(this.dicHeader != null && this.dicHeader.ContainsKey(filename))
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Gives the bundle path without extension. For example, dirpath "unit" and filename "hero"
	/// give "unit/hero", and an empty dirpath gives "hero". An unknown filename is returned
	/// unchanged, so the loaders then look in the documents root.
	/// </summary>
	public string Get_Path(string filename)
	{
		if(this.dicHeader != null && this.dicHeader.ContainsKey(filename))
		{
			PatchHeader header = this.dicHeader[filename];
			string dirpath = header.dirpath;
			string totalpath = string.Empty;
			if(dirpath == string.Empty) 
			{
				totalpath =  filename;
			}
			else
			{
				totalpath = this.dicHeader[filename].dirpath + "/" + filename;
			}
			
			return totalpath;
		}
		
		
		return filename;
	}
	
	/// <summary>
	/// Get_s the bundle type.
	/// </summary>
	/// <returns>The bundle type.</returns>
	/// <param name="filename">Filename.</param>
	public string Get_BundleFileType(string filename)
	{
		if(this.dicHeader != null && this.dicHeader.ContainsKey(filename))
		{
			return this.dicHeader[filename].manage;
		}
		return string.Empty;
	}
	
	
	
	/// <summary>
	/// After this, lookups report no keys and Get_Path returns names unchanged until Add_Header
	/// rebuilds the dictionary.
	/// </summary>
	public void OnRelease()
	{
		if(this.dicHeader != null)
		{
			this.dicHeader.Clear();
		}
		
		this.dicHeader = null;
		this.Version = string.Empty;
	}
	
}
public class PatchManager : GlobalBaseDontDestroy<PatchManager>
{

	private PatchdownLoad _Patchload;
	/// <summary>
	/// Finds or adds a PatchdownLoad on this GameObject on first read, so the getter does not
	/// return null unless a null value was assigned.
	/// </summary>
	public PatchdownLoad patchload
	{
		get
		{
			if(_Patchload == null)
				_Patchload = base.gameObject.GetComponent<PatchdownLoad>();
			if(_Patchload == null)
				_Patchload = base.gameObject.AddComponent<PatchdownLoad>();
			return _Patchload;
		}
		set
		{
			_Patchload = value;
		}
				
	}
	/// <summary>
	/// Each category cache is created lazily by its getter. It maps an asset name to the loaded,
	/// uninstantiated main asset, and both sync loaders share it.
	/// </summary>
	private IDictionary<string, Object> dicbattleeffectAssetBundle;
	public IDictionary<string, Object> DicbattleeffectAssetBundle
	{
		get 
		{
			if(dicbattleeffectAssetBundle == null)
			{
				dicbattleeffectAssetBundle = new Dictionary<string, Object>();
			}
			return dicbattleeffectAssetBundle;
		}
		set 
		{ 
			dicbattleeffectAssetBundle = value;
		}
	}
	
	private IDictionary<string, Object> dicuieffectAssetBundle;
	public IDictionary<string, Object> DicUIeffectAssetBundle
	{
		get 
		{
			if(dicuieffectAssetBundle == null)
			{
				dicuieffectAssetBundle = new Dictionary<string, Object>();
			}
			return dicuieffectAssetBundle;
		}
		set 
		{ 
			dicuieffectAssetBundle = value;
		}
	}

	private IDictionary<string, Object> dicunitAssetBundle;
	public IDictionary<string, Object> DicunitAssetBundle
	{
		get 
		{
			if(dicunitAssetBundle == null)
			{
				dicunitAssetBundle = new Dictionary<string, Object>();
			}
			return dicunitAssetBundle;
		}
		set 
		{
			dicunitAssetBundle = value;
		}
	}

	private IDictionary<string, Object> dicbulletAssetBundle;
	public IDictionary<string, Object> DicbulletAssetBundle
	{
		get 
		{
			if(dicbulletAssetBundle == null)
			{
				dicbulletAssetBundle = new Dictionary<string, Object>();
			}
			return dicbulletAssetBundle;
		}
		set 
		{ 
			dicbulletAssetBundle = value;
		}
	}
	
	private IDictionary<string, Object> dicbldgAssetBundle;
	public IDictionary<string, Object> DicBldgtAssetBundle
	{
		get 
		{
			if(dicbldgAssetBundle == null)
			{
				dicbldgAssetBundle = new Dictionary<string, Object>();
			}
			return dicbldgAssetBundle;
		}
		set 
		{ 
			dicbldgAssetBundle = value;
		}
	}

	private IDictionary<string, Object> dictableAssetBundle;
	public IDictionary<string, Object> DicTableAssetBundle
	{
		get 
		{
			if(dictableAssetBundle == null)
			{
				dictableAssetBundle = new Dictionary<string, Object>();
			}
			return dictableAssetBundle;
		}
		set 
		{ 
			dictableAssetBundle = value;
		}
	}
	
	private IDictionary<string, Object> dicmanagebldgAssetBundle;
	public IDictionary<string, Object> DicManageBldgtAssetBundle
	{
		get 
		{
			if(dicmanagebldgAssetBundle == null)
			{
				dicmanagebldgAssetBundle = new Dictionary<string, Object>();
			}
			return dicmanagebldgAssetBundle;
		}
		set 
		{ 
			dicmanagebldgAssetBundle = value;
		}
	}

	private IDictionary<string, Object> dicAssetBundle;
	public IDictionary<string, Object> DicAssetBundle
	{
		get 
		{
			if(dicAssetBundle == null)
			{
				dicAssetBundle = new Dictionary<string, Object>();
			}
			return dicAssetBundle;
		}
		set 
		{ 
			dicAssetBundle = value;
		}
	}

	/// <summary>
	/// Built once on the first Get_DicBundle call and shared by all instances because it is static.
	/// </summary>
	private static Dictionary<string, int> dicBundleTypeIndex;

	public bool isContainKey(string name)
	{

		if(this.patchload.myPatchTable == null)
		{
			return false;
		}


		return this.patchload.myPatchTable.dicHeader.ContainsKey(name);
	}
	void Start()
	{
		patchload = base.GetComponent<PatchdownLoad>();
		if(patchload == null)
		{
			patchload = base.gameObject.AddComponent<PatchdownLoad>();
		}
	}

	/// <summary>
	/// Returns a fresh instance on every call, while the original stays in the category cache.
	/// Assets with no known category are loaded from file on every call and never cached. On iOS
	/// each instance gets a ReApplyShaders component if it lacks one.
	/// </summary>
	public T Load_File_Sync_Inst<T>(string assetname) where T : UnityEngine.Object
	{
		IDictionary<string, Object> dic = null;
		dic = Get_DicBundle(assetname);
		if(dic != null)
		{
			if(dic.ContainsKey(assetname))
			{
				T result = default(T);
				result = dic[assetname] as T;
				
				result = (T)Object.Instantiate(result);
				
				if(Application.platform == RuntimePlatform.IPhonePlayer && result != null)
				{
					//shader가 깨지지 않게 추가해주는 컴포넌트
					if(((result as GameObject).GetComponent<ReApplyShaders>() == null))
						(result as GameObject).AddComponent<ReApplyShaders>();
				}

				return result;
			}
			else
			{
				string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
				string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
				T temp = default(T);
				AssetBundle bundle = AssetBundle.LoadFromFile(path);
				temp = bundle.mainAsset as T;
				// This branch is reached only when the key is absent, so Add cannot hit a
				// duplicate.
				dic.Add(assetname,temp);
				temp = (T)Object.Instantiate(temp);
				
				// Unloading with false frees the bundle but keeps the loaded asset, so both the
				// cached original and the instance stay valid.
				bundle.Unload(false);
				
				if(Application.platform == RuntimePlatform.IPhonePlayer && temp != null)
				{
					//shader가 깨지지 않게 추가해주는 컴포넌트
					if(((temp as GameObject).GetComponent<ReApplyShaders>() == null))
						(temp as GameObject).AddComponent<ReApplyShaders>();
				}
				return temp;
			}
		}
		else
		{
			string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
			string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
			T temp = default(T);
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			

			temp = bundle.mainAsset as T;
			temp = (T)Object.Instantiate(temp);
			bundle.Unload(false);

			if(Application.platform == RuntimePlatform.IPhonePlayer && temp != null)
			{
				//shader가 깨지지 않게 추가해주는 컴포넌트
				if(((temp as GameObject).GetComponent<ReApplyShaders>() == null))
					(temp as GameObject).AddComponent<ReApplyShaders>();
			}
			return temp;
		}

	}
	
	/// <summary>
	/// Returns the shared cached asset itself rather than a copy, so callers must instantiate it
	/// before changing it. A cached null is treated as missing, reloaded and overwritten.
	/// </summary>
	public T Load_File_Sync<T>(string assetname)where T : UnityEngine.Object
	{
		
		IDictionary<string, Object> dic = null;
		dic = Get_DicBundle(assetname);
		
		if(dic != null)
		{
			if(dic.ContainsKey(assetname) && dic[assetname] != null)
			{
				return dic[assetname] as T;
			}
			else
			{
				string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
				string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
				T temp = default(T);
				AssetBundle bundle = AssetBundle.LoadFromFile(path);
				temp = bundle.mainAsset as T;
				if(!dic.ContainsKey(assetname))
				{
					dic.Add(assetname,temp);
				}
				else
				{
					dic[assetname] = temp;
				}
				bundle.Unload(false);
				return temp;
			}
		}
		else
		{
			string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
			string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
			T temp = default(T);
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			temp = bundle.mainAsset as T;
			
			bundle.Unload(false);
			return temp;
		}
		
		
	}
	
	/// <summary>
	/// The callback runs before Unload(false), so it must take everything it needs from the bundle
	/// during that call. Loaded assets survive, but the bundle cannot be used afterwards.
	/// </summary>
	public IEnumerator Load_Bundle_Async(string assetname, System.Action<AssetBundleCreateRequest> asset)
	{
		string sdir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
		string path = GlobalFunction.getPathForDocumentsFile(sdir + ".assetBundle");
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(path);
		while(!bundleLoadRequest.isDone)
			yield return null;
		asset(bundleLoadRequest);
		bundleLoadRequest.assetBundle.Unload(false);
	}
	
	/// <summary>
	/// Starts loading without waiting. The caller owns the resulting bundle and must unload it.
	/// WaitLoadBundel can be used to yield until it is done.
	/// </summary>
	public AssetBundleCreateRequest Load_Bundle(string assetname)
	{
		string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
		string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
		return AssetBundle.LoadFromFileAsync(path);
	}
	public IEnumerator WaitLoadBundel(AssetBundleCreateRequest req)
	{
		if(req == null)
		{
			yield break;
		}
		while(!req.isDone)
			yield return null;
	}
	
	public IEnumerator LoadBundle(string assetname, System.Action<AssetBundle> bundle)
	{
		string sdir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
		string url = GlobalFunction.getPathForDocumentsFile(sdir + ".assetBundle");
		url = "file://" + url;
		AssetBundle assetbundle = null;
		while(!Caching.ready) 
		{
			yield return null;
		}

		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			yield break;
		}
		bundle(www.assetBundle);

		if(www.assetBundle != null)
		{
			www.assetBundle.Unload(false);
		}

	}
	
	/// <summary>
	/// Maps the asset's category string to its cache. For example, "battle" gives index 1, which
	/// returns DicbattleeffectAssetBundle. An unknown or empty category returns null, which makes
	/// the loaders skip caching.
	/// </summary>
	public IDictionary<string, Object> Get_DicBundle(string assetname)
	{
		string dirpath = PatchManager.Instance.patchload.myPatchTable.Get_BundleFileType(assetname);
		if(dirpath != null)
		{
			int count;
			if (dicBundleTypeIndex == null)
			{
				Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
				dictionary.Add("unit", 0);
				dictionary.Add("battle", 1);
				dictionary.Add("ui", 2);
				dictionary.Add("bullet", 3);
				dictionary.Add("bldg", 4);
				dictionary.Add("managebldg", 5);
				dictionary.Add("table", 6);
				dicBundleTypeIndex = dictionary;
			}
			if (dicBundleTypeIndex.TryGetValue(dirpath, out count))
			{
				switch (count)
				{
					case 0:
					{
						return DicunitAssetBundle;
					}
					case 1:
					{
						return DicbattleeffectAssetBundle;
					}
					case 2:
					{
						return DicUIeffectAssetBundle;
					}
					case 3:
					{
						return DicbulletAssetBundle;
					}
					case 4:
					{
						return DicBldgtAssetBundle;
					}
					case 5:
					{
						return DicManageBldgtAssetBundle;
					}
					case 6:
					{
						return DicTableAssetBundle;
					}
				}
			}
		}
		
		
		return null;

	}
	/// <summary>
	/// Clears the cache entries only; objects already in the scene are left alone. The next load of
	/// a cleared name reads the bundle from file again.
	/// </summary>
	public void OnRelease_UIEffectDic(bool unloadtype = false)
	{
		if(DicUIeffectAssetBundle != null)
		{
			DicUIeffectAssetBundle.Clear();
		}
	}
	public void OnRelease_UIBullettDic(bool unloadtype = false)
	{

		if(DicbulletAssetBundle != null)
		{
			DicbulletAssetBundle.Clear();
		}
	}
	public void OnRelease_UnitDic(bool unloadtype = false)
	{
		if(DicunitAssetBundle != null)
		{
			DicunitAssetBundle.Clear();
		}

	}
	public void OnRelease_BldgDic(bool unloadtype = false)
	{
		if(DicBldgtAssetBundle != null)
		{
			DicBldgtAssetBundle.Clear();
		}
	}
	/// <summary>
	/// Blocks the calling thread until the request finishes. It returns the WWW on success, or
	/// disposes it and returns null on error.
	/// </summary>
	public WWW GetWWW(string assetname)
	{
		string dir = PatchManager.Instance.patchload.myPatchTable.Get_Path(assetname);
		string path = GlobalFunction.getPathForDocumentsFile(dir + ".assetBundle");
		path = "file://" + path;
		WWW temp = null;
		temp = new WWW(path);
		while(!temp.isDone)
		{
		}
		if(temp.error == null)
		{
			return temp;
		}
		temp.Dispose();
		return null;
		
	}
	private IEnumerator LoadBundle_Other(string assetname, System.Action<AssetBundle> bundle)
	{
		string url = GlobalFunction.getPathForDocumentsFile(assetname + ".assetBundle");
		
		using (WWW www = new WWW(url))
		{
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				bundle(www.assetBundle);


			}
		}

	}

	/// <summary>
	/// Gets the sFX path., 해당 캐테고리에 따른 경로 수정
	/// </summary>
	/// <returns>The sFX path.</returns>
	/// <param name="catetory">Catetory.</param>
	public string Get_SFXPath(Global.SOUND_CATEGORY catetory)
	{
		string rootdir = "Sound/";
		string subdir = string.Empty;
		switch(catetory)
		{
			case Global.SOUND_CATEGORY.AVATAR_VOICE:
				subdir = "AVATAR_VOICE/";
				break;
			case Global.SOUND_CATEGORY.BLDG:
				subdir = "BLDG/";
				break;
			case Global.SOUND_CATEGORY.ETC:
				subdir = "ETC/";
				break;
			case Global.SOUND_CATEGORY.FX_MINION:
				subdir = "FX_MINION/";
				break;
			case Global.SOUND_CATEGORY.MAGIC_TOWER:
				subdir = "MAGIC_TOWER/";
				break;
			case Global.SOUND_CATEGORY.MINION_SUMMON:
				subdir = "MINION_SUMMON/";
				break;
			case Global.SOUND_CATEGORY.MINI_GAME:
				subdir = "MINI_GAME/";
				break;
			case Global.SOUND_CATEGORY.UI_SOUND:
				subdir = "UI_SOUND/";
				break;
		}
		return rootdir + subdir;
	}
	
	/// <summary>
	/// Writes compact JSON to the path, replacing any existing file. It then returns a separate
	/// indented serialization, so the returned text and the file differ in formatting.
	/// </summary>
	public string JsonSerialize<T>(T _data, string path)
	{
		using (StreamWriter writer = File.CreateText(path))
		{
			JsonSerializer serializer = new JsonSerializer();
			serializer.Serialize(writer,_data);
		}
		return JsonConvert.SerializeObject(_data,Newtonsoft.Json.Formatting.Indented);
	}
	
	
	/// <summary>
	/// Reads the whole file as UTF-8. A missing file or invalid JSON throws to the caller.
	/// </summary>
	public T JsonDeserializeObject<T>(string path)
	{
		T temp;
		
		string jsonlocal = string.Empty;
		jsonlocal = File.ReadAllText(path, new System.Text.UTF8Encoding());
		return temp = JsonConvert.DeserializeObject<T>(jsonlocal);
	}
}
