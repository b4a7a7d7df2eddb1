/*
 * Plays two logo animations in turn, then loads the "Game" scene additively while a progress label
 * counts up, and finally runs the table manager's local string load. Awake looks up the child
 * objects by path. Start chains the logos through NguiAnim callbacks: each finished move-in starts
 * the same logo's move-out, and each finished move-out starts the next step, ending in AsyncLoad.
 * CI_ViewDone is set only at the end of that chain, and the load loop waits on it as well as on
 * the scene load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using JalroRio;

public class Splash_Other : MonoBehaviour 
{
	
	public NguiAnim OTHER_CI;
	public NguiAnim JALRORIO_CI;
	
	bool CI_ViewDone = false;
	
	public GameObject loadingImg;
	public UILabel lblProgress;
	
	void Awake()
	{
		OTHER_CI = this.transform.FindChild("Other").GetComponent<NguiAnim>();
		JALRORIO_CI = this.transform.FindChild("Jalrorio").GetComponent<NguiAnim>();
		
		loadingImg = this.transform.FindChild("Loading").gameObject;
		lblProgress = loadingImg.transform.FindChild("Anchor/ProgressLabel").GetComponent<UILabel>();
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
		loadingImg.SetActive(false);
		GC.Collect();
		
		// The move-in callback fires 0.3 s after the fade-in time, so each logo stays fully shown
		// for a moment before MoveOut starts.
		OTHER_CI.set_MovinCallBack(OTHER_CI.nGUIFadeIn.Time + 0.3f, new EventDelegate(Other_MoveInDone));
		OTHER_CI.set_MoveoutCallBack(OTHER_CI.nGUIFadeOut.Time, new EventDelegate(Other_MoveOutDone));
		
		JALRORIO_CI.set_MovinCallBack(JALRORIO_CI.nGUIFadeIn.Time + 0.3f, new EventDelegate(JALRORIO_MoveInDone));
		JALRORIO_CI.set_MoveoutCallBack(JALRORIO_CI.nGUIFadeOut.Time, new EventDelegate(JALRORIO_MoveOutDone));
		
		// A 0.4 s pause comes before the first logo, after the loading image is hidden and garbage
		// collection runs.
		yield return YieldInsturctionCache.WaitForSeconds(0.4f);
		
		OTHER_CI.MoveIn();
	}
	
	void Other_MoveInDone()
	{
		OTHER_CI.MoveOut();
	}
	
	void Other_MoveOutDone()
	{
		JALRORIO_CI.MoveIn();
	}

	void JALRORIO_MoveInDone()
	{
		JALRORIO_CI.MoveOut();
	}
	
	void JALRORIO_MoveOutDone()
	{
		// The flag is set before AsyncLoad starts, so the while loop below ends as soon as the
		// scene load reports done.
		CI_ViewDone = true;
		
		loadingImg.SetActive(true);
		
		StartCoroutine(AsyncLoad());
	}
	
	IEnumerator AsyncLoad()
	{
		lblProgress.text = "0";

		yield return new WaitForEndOfFrame();

		AsyncOperation async = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
		
		lblProgress.text = (Mathf.FloorToInt(async.progress * 100)).ToString();
		
		while(!async.isDone || !CI_ViewDone)
		{	
			// Progress is divided by 0.9 before scaling, so a reported 0.45 shows as 50 and 0.9
			// shows as 100.
			lblProgress.text = (Mathf.FloorToInt(async.progress / 0.9f * 100)).ToString();
			yield return null;
		}
		
		lblProgress.text = "100";
		
		yield return new WaitForEndOfFrame();

		// The string load runs as a nested coroutine, and AsyncLoad resumes only after it
		// finishes.
		yield return StartCoroutine(TableManager.Instance.LoadStringLocal());
		
		async.allowSceneActivation = true;
	}
}
