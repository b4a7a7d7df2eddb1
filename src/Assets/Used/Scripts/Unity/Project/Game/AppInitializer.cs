/*
 * Sets up the app once at startup and then removes itself. Awake sets screen and frame-rate
 * options and passes the cryption flag to the request and socket managers. It then finds the
 * ClientData for the chosen versionServer and hands its keys to ObscuredPrefs, the request, table
 * and socket managers, and GameMain. Finally it restores saved volumes, starts the SDKs and Google
 * Play Games, and destroys its GameObject. If the server has no entry, nothing key-related is set.
 */
using UnityEngine;
using System;
using JalroRio;
using System.Collections.Generic;
using Serialize;

public class AppInitializer : MonoBehaviour
{
	[Serializable]
	public class AccountData
	{
		/// <summary>
		/// One remembered login: a nick and cryptionId together with the server they belong to.
		/// </summary>
		public struct Data
		{
			public VersionServer server;
			public string nick;
			public string cryptionId;

			public Data(VersionServer _server, string _nick, string _cryptionId)
			{
				server = _server;
				nick = _nick;
				cryptionId = _cryptionId;
			}
		}

		/// <summary>
		/// Groups saved Data entries by server; it stays null until Add_Account first runs.
		/// </summary>
		public Dictionary<VersionServer, List<Data>> dataList;

		public void Add_Account(VersionServer _server, string _nick, string _cryptionId)
		{
			if(null == dataList)
			{
				dataList = new Dictionary<VersionServer, List<Data>>();
			}
		}
	}

	public enum BUNDLETYPE
	{
		NONE = 0,
		avatar,
		minions,
		bldg,
		effect,
		bullet,
		table,
		bgm,
		map,
		atlas,
		place,
		ui,
		texture,
	}

	public enum Store
	{
		UNKNOWN = -1,
		GOOGLE = 1,
		APPLE = 2,
		ONESTORE = 3,
		BAZAAR = 4,
		PAYLETTER = 5,
	}

	/// <summary>
	/// Values are grouped by tens per region or store; REAL has no explicit value, so it takes 42,
	/// one past OBVIRIA_PAYLETTER.
	/// </summary>
	public enum VersionServer
	{
		JALRORIO_GOOGLE = 0,
		JALRORIO_ONESTORE = 1,
		JALRORIO_APPLE = 2,
		IDC_TEST = 10,
		CYRIVEX_TEST = 11,
		DORVIREN_GOOGLE = 20,
		DORVIREN_ONESTORE = 21,
		IRAN_BAZAAR = 30,
		OBVIRIA_GOOGLE = 40,
		OBVIRIA_PAYLETTER = 41,
		REAL,
	}

	/// <summary>
	/// A closed subclass of the generic TableBase, so the per-server table can be marked
	/// serializable and edited as a field; Awake reads it through GetTable().
	/// </summary>
	[Serializable]
	public class ClientDataDictionary : TableBase<VersionServer, ClientData, ClientDataKeyAndValue> { }

	[Serializable]
	public class ClientDataKeyAndValue : KeyAndValue<VersionServer, ClientData>
	{
		public ClientDataKeyAndValue( VersionServer key, ClientData value ) : base( key , value ) { }
	}

	/// <summary>
	/// Per-server settings: pKey becomes the ObscuredPrefs crypto key, while rKey and rIV are
	/// shared by the request, table and socket managers.
	/// </summary>
	[Serializable]
	public class ClientData
	{
		public string versionUrl;
		public string tableUrl;
		public Store store = Store.GOOGLE;
		public string pKey = string.Empty;
		public string rKey = string.Empty;
		public string rIV = string.Empty;
	}
#pragma warning disable
	/// <summary>
	/// Awake dereferences this without a null check, so it must be assigned before the object
	/// wakes.
	/// </summary>
	public ClientDataDictionary versionDict = null;
	/// <summary>
	/// Selects which ClientData entry Awake applies; it is copied to GameMain only when an entry is
	/// found.
	/// </summary>
	public VersionServer versionServer = VersionServer.JALRORIO_GOOGLE;
	public ResourceLoader.LANGUAGE langcode = ResourceLoader.LANGUAGE.EN;

	[SerializeField] public bool cryption = true;
	/// <summary>
	/// Guards GoogleConfiguration so Play Games is configured at most once per instance.
	/// </summary>
	bool m_googleInit = false;

#pragma warning restore

	void Awake()
	{

		// Keeps the display awake and caps rendering at 30 frames per second.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 30;

		SingletonBase<RequestHandler>.Instance.cryption		= cryption;
		SingletonBase<SocketIOManager>.Instance.cryption	= cryption;

		// 앱 버젼별 값 설정
		if (versionDict.GetTable().ContainsKey(versionServer) == true)
		{
			ClientData clientData = versionDict.GetTable()[versionServer];

			// Runs before the volume reads below, so those ObscuredPrefs reads use this server's
			// key.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetNewCryptoKey(clientData.pKey);

			// All three managers get the same key and IV, so requests, tables and socket traffic
			// share one cipher setup.
			SingletonBase<RequestHandler>.Instance.EncodeKey = clientData.rKey;
			SingletonBase<RequestHandler>.Instance.EncodeIV = clientData.rIV;
            SingletonBase<TableManager>.Instance.EncodeKey = clientData.rKey;
			SingletonBase<TableManager>.Instance.EncodeIV = clientData.rIV;
			SingletonBase<SocketIOManager>.Instance.EncodeKey = clientData.rKey;
			SingletonBase<SocketIOManager>.Instance.EncodeIV = clientData.rIV;

			GlobalBase<GameMain>.Instance.versionServer = versionServer;
			GlobalBase<GameMain>.Instance.clientData = clientData;
		}

		Camera.main.backgroundColor = Color.black;

		// A missing pref falls back to 1 (full volume); the same BGM value goes to both
		// SoundManager and GameMain.
		SoundManager.SetVolumeMusic(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("Opt_VolumeBGM", 1f));
        GlobalBase<GameMain>.Instance.SetBGMVolume(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("Opt_VolumeBGM", 1f));

		// SFX volume goes both to SoundManager and to NGUI's own UI sound volume.
		SoundManager.SetVolumeSFX(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("Opt_VolumeSFX", 1f));
		NGUITools.soundVolume = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("Opt_VolumeSFX", 1f);

        SingletonBase<ThirdPartySDKManager>.Instance.Init();
        SingletonBase<AdsSDKManager>.Instance.Init();

        // 최초로 Time- 관련 메소드를 사용할 떄 기기의 서버와 타이밍 sync를 맞추는 과정에서 랜덤한 부하가 생기는 문제를 피하기 위해 앱 시작과 동시에 강제 호출
        TimeManager timeMagne = GlobalBase<TimeManager>.Instance;

        GoogleConfiguration();

        // Everything configured above lives in singletons or statics, so this one-shot object can
        // be destroyed.
        Destroy(gameObject);
	}

	/// <summary>
	/// Wipes all ObscuredPrefs, including saved volumes, so the next Awake falls back to the 1f
	/// defaults.
	/// </summary>
	public void DeletePrefs()
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
	}

    private void GoogleConfiguration()
    {
        if (m_googleInit == true)
            return;

        m_googleInit = true;

        // Requests the email scope; InitializeInstance must come before Activate, which makes Play
        // Games the active Social platform.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().RequestEmail().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
	}
}
