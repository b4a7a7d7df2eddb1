using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// 리소스 로더 : 종류(DATA)별 폴더에서 프리팹/텍스트를 읽는다.
	/// 패치로 받은 번들(PatchManager)에 있으면 번들에서, 없으면 Resources 에서 읽는다.
	/// </summary>
	public static class ResourceLoader
	{
		/// <summary>리소스 종류 : Resources 아래 폴더 하나씩</summary>
		public enum DATA
		{
			UI,
			EFFECT,
			UNIT,
			BUILDING,
			BULLET,
			MAP,
			PLACE,
			PREFAB,
			TABLE,
			TEXTURE,
			ATLAS,
			MINIGAME,
			DEFENCE_BATTLE,
		}

		/// <summary>
		/// 언어 : 문자열 테이블의 열 번호 (0 이 첫 언어 열). NONE 은 고를 수 없는 끝 값.
		/// </summary>
		public enum LANGUAGE
		{
			KR = 0,
			EN,
			NONE,
		}

		private static readonly Dictionary<DATA, string> s_folders = new Dictionary<DATA, string>
		{
			{ DATA.UI, "UI/" },
			{ DATA.EFFECT, "Effect/" },
			{ DATA.UNIT, "Unit/" },
			{ DATA.BUILDING, "Building/" },
			{ DATA.BULLET, "Bullet/" },
			{ DATA.MAP, "Map/" },
			{ DATA.PLACE, "Place/" },
			{ DATA.PREFAB, "Prefab/" },
			{ DATA.TABLE, "Table/" },
			{ DATA.TEXTURE, "Texture/" },
			{ DATA.ATLAS, "Atlas/" },
			{ DATA.MINIGAME, "MiniGame/" },
			{ DATA.DEFENCE_BATTLE, "DefenceBattle/" },
		};

		/// <summary>지금 언어 (AppInitializer 의 기본값과 같은 EN 으로 시작)</summary>
		public static LANGUAGE language = LANGUAGE.EN;

		public static string GetPath(DATA data, string name)
		{
			// A DATA value missing from s_folders throws KeyNotFoundException. GetPath(DATA.UI,
			// "CommonLayer") gives "UI/CommonLayer".
			return s_folders[data] + name;
		}

		/// <summary>
		/// 프리팹(또는 텍스트 등 에셋)을 읽는다. 만들지는 않는다.
		/// </summary>
		public static UnityEngine.Object GetPrefab(DATA data, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			// The bundle is looked up by bare name without the folder, so a bundled asset replaces
			// the Resources one whatever DATA is passed.
			if (IsInBundle(name))
			{
				return PatchManager.Instance.Load_File_Sync<UnityEngine.Object>(name);
			}
			return Resources.Load(GetPath(data, name));
		}

		/// <summary>
		/// 비동기로 읽는다 (Resources 에서만).
		/// </summary>
		public static ResourceRequest GetPrefabAsync(DATA data, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			// Bundles are not checked here, so this always loads the Resources copy even when a
			// patched one exists.
			return Resources.LoadAsync(GetPath(data, name));
		}

		/// <summary>
		/// 프리팹을 읽어서 하나 만든다. 없으면 null.
		/// </summary>
		public static GameObject GetInstance(DATA data, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			if (IsInBundle(name))
			{
				// The bundle path logs nothing when the load fails; only the Resources path below
				// does.
				return PatchManager.Instance.Load_File_Sync_Inst<GameObject>(name);
			}

			GameObject prefab = Resources.Load(GetPath(data, name), typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				Debugger.LogError("ResourceLoader : no prefab {0}", GetPath(data, name));
				return null;
			}

			return GetInstance(prefab);
		}

		/// <summary>
		/// 이미 읽은 프리팹(비동기 로드나 번들에서 받은 것)을 하나 만든다.
		/// </summary>
		public static GameObject GetInstance(UnityEngine.Object prefab)
		{
			GameObject source = prefab as GameObject;
			if (source == null)
			{
				return null;
			}

			GameObject obj = UnityEngine.Object.Instantiate(source) as GameObject;
			// Instantiate adds "(Clone)" to the name; restoring the prefab name keeps lookups by
			// name working.
			obj.name = source.name;
			return obj;
		}

		/// <summary>
		/// 문자열 테이블의 글 (키는 문자열 번호)
		/// </summary>
		public static string GetString(string key)
		{
			return GlobalFunction.GetString(key);
		}

		/// <summary>
		/// 언어를 바꾼 뒤 글꼴을 그 언어로 맞춘다. 글꼴은 라벨 프리팹에 들어 있어서 언어만 바꿔 두면
		/// 다음에 읽는 화면(로그아웃 후 다시 읽는다)부터 그 언어로 나온다.
		/// </summary>
		public static void ReloadFont(LANGUAGE lang)
		{
			// Only the setting changes; nothing already loaded is refreshed.
			language = lang;
		}

		private static bool IsInBundle(string name)
		{
			return PatchManager.Instance.isContainKey(name);
		}
	}
}

/// <summary>
/// 붙어 있는 오브젝트 아래에 리소스(주로 이펙트)를 읽어 붙인다.
/// targetActivate 가 false 면 붙인 것을 꺼 둔 채로 두고, SetActive / Reactive 로 켠다.
/// </summary>
public class ResourceAttacher : MonoBehaviour
{
	[Serializable]
	public class ResourceData
	{
		public JalroRio.ResourceLoader.DATA data = JalroRio.ResourceLoader.DATA.EFFECT;
		public string prefabName = string.Empty;
	}

	public ResourceData[] loadData = new ResourceData[0];
	public bool targetActivate = true;

	private List<GameObject> m_targets = null;

	/// <summary>붙인 것 중 첫 번째</summary>
	public GameObject Target
	{
		get
		{
			Load();
			// Load on demand, so Target works even before Start has run.
			return m_targets.Count > 0 ? m_targets[0] : null;
		}
	}

	/// <summary>붙인 것이 켜져 있는지</summary>
	public bool Activate
	{
		get
		{
			GameObject target = Target;
			return target != null && target.activeSelf;
		}
	}

	private void Start()
	{
		Load();
	}

	public void SetActive(bool isActive)
	{
		Load();
		for (int i = 0; i < m_targets.Count; ++i)
		{
			if (m_targets[i] != null)
			{
				m_targets[i].SetActive(isActive);
			}
		}
	}

	/// <summary>껐다 다시 켜서 처음부터 재생한다.</summary>
	public void Reactive()
	{
		SetActive(false);
		SetActive(true);
	}

	private void Load()
	{
		// Loading happens once. Start, SetActive and Target all share the first result, and later
		// changes to loadData are ignored.
		if (m_targets != null)
		{
			return;
		}

		m_targets = new List<GameObject>();
		if (loadData == null)
		{
			return;
		}

		for (int i = 0; i < loadData.Length; ++i)
		{
			if (loadData[i] == null)
			{
				continue;
			}

			// Null entries and prefabs that fail to load are skipped, so Target is the first one
			// that loaded, not loadData[0].
			GameObject obj = JalroRio.ResourceLoader.GetInstance(loadData[i].data, loadData[i].prefabName);
			if (obj == null)
			{
				continue;
			}

			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			// Match the owner's layer so the attached object is drawn by the same layer-culled
			// cameras.
			obj.layer = gameObject.layer;
			obj.SetActive(targetActivate);
			m_targets.Add(obj);
		}
	}
}
