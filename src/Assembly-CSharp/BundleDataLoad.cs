/*
 * At startup, runs the table manager's game-loading coroutine through a queue that finishes each
 * queued coroutine before starting the next. It also draws a test GUI. One column of buttons
 * spawns avatar prefabs fetched by name through PatchManager, keeping only one alive at a time. A
 * second column plays background music by parsing each button label into a sound enum value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JalroRio;
public class BundleDataLoad : MonoBehaviour {

	void Awake()
	{

		
		
	}
	int line = 0;
	int avatarCount = 0;
	int bgmCount = 0;
	int minionCount = 0;
	IEnumerator courutine;
	public enum BUNDLE_TYPE
	{
		NONE,	
		AVATAR,
		MINION,
		BGM
	}
	
	IEnumerator Start()
	{
		StartCoroutine(LoadResourceGame());
		yield return null;
	}
	
	IEnumerator LoadResourceGame()
	{
		// Adding more loaders here keeps them strictly sequential, because each is dequeued only
		// after the previous one has finished.
		Queue<IEnumerator>	queue = new Queue<IEnumerator>();
		queue.Enqueue(SingletonBase<TableManager>.Instance.LoadGame());


		while(queue.Count > 0)
		{
			// Yielding the started coroutine suspends this loop until that coroutine completes.
			yield return StartCoroutine(queue.Dequeue());
		}

		yield return null;
	}
	
	#region test Ui DevGUI
	float btnheight = 60f;
	float btnwidth = 150f;
	string[] avatarGroup = new string[]{
		"unit_avatar_ardor",
		"unit_avatar_blackeyes",
		"unit_avatar_frigee",
		"unit_avatar_ses",
		"unit_avatar_tenebell",
		"unit_avatar_tetrium"
	};
	string[] bgmGroup = new string[]{
		"BGM_BATTLE",
		"BGM_RANKING_RAID_RESULT",
		"BGM_RANKING_RAID_LOBBY",
		"BGM_RANKING_RAID_BATTLE",
		"BGM_dungeon_daily_victory",
		"BGM_dungeon_daily_lobby",
		"BGM_dungeon_daily_fail",
		"BGM_dungeon_daily_battle",
		"BGM_CVC_RESULT_WIN_PLAYER",
		"BGM_CVC_RESULT_WIN_CLAN",
		"BGM_CVC_RESULT_LOSE_PLAYER",
		"BGM_CVC_RESULT_LOSE_CLAN",
		"BGM_CVC_LOBBY",
		"BGM_CVC_BATTLE",
		"BGM_CLAN_LOBBY",
		"BGM_BATTLE_LOBBY",
    };
	string[] minionGroup = new string[]{
	};

	public GameObject unitObject;
	
	void OnGUI()
	{

		for(int i = 0 ; i < avatarGroup.Length; i++){

			if(GUI.Button(new Rect(10, 10 + btnheight * i, btnwidth, btnheight),avatarGroup[i])){
				int count = i;
				// Destroying the previous spawn first means only one avatar exists at a time.
				if(unitObject != null){
					Destroy(unitObject);
				}
				unitObject = null;
				// Load_File_Sync can return the shared cached asset, so it is cloned below rather
				// than used directly.
				unitObject = PatchManager.Instance.Load_File_Sync<GameObject>(avatarGroup[i]);
	
				unitObject = (GameObject)Instantiate(unitObject,Vector3.zero, Quaternion.identity);
				unitObject.transform.name = avatarGroup[count];
			}
		}

		for(int i = 0 ; i < bgmGroup.Length; i++){

			// BGM buttons are 36 px apart and 30 px tall at x 410; for example i = 2 gives y = 10
			// + 60 * 0.6 * 2 = 82.
			if(GUI.Button(new Rect(410, 10 + btnheight * 0.6f * i, btnwidth + 40, btnheight * 0.5f),bgmGroup[i])){
				// Enum.Parse is case-sensitive and throws if a label does not exactly match a
				// SOUND_BGM member name, so the strings in bgmGroup must match the enum.
				Global.SOUND_BGM BGM = (Global.SOUND_BGM)Enum.Parse(typeof(Global.SOUND_BGM),bgmGroup[i]);
				SoundManager.PlayBGM(BGM);


			}
		}
	}
#endregion
}
