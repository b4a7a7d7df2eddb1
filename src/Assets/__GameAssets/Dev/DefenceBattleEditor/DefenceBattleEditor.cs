/*
 * Singleton editor controller that holds the edit mode and the tutorial and defence note lists,
 * and turns clicks on the terrain into cell selections. Start waits for the model to load tables
 * and the map. Update then raycasts against the Terrain layer and hands the hit point to the model
 * once per press, until the mouse button is released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Newtonsoft.Json;
using JalroRio;
using TUIOsharp;
using TUIOsharp.Entities;

public class DefenceBattleEditor : SingletonBase<DefenceBattleEditor>
{
	public enum EDITMODE
	{
		TUTORIAL,
		DEFENCE
	}

	public DefenceBattleEditor_Model Model;
	public DefenceBattleEditor_UI UI;
	EDITMODE editmode;
	public EDITMODE editMode
	{
		get { return editmode; }
		// Setting the mode shows only the matching panel; without a UI or outside play mode only
		// the field changes.
		set{ 
			editmode = value; 
			switch (value) { 
					case EDITMODE.TUTORIAL: 
					if(UI!=null && Application.isPlaying)
					{
						UI.trsTutorialBattle.gameObject.SetActive (true);
						UI.trsDefenceBattle.gameObject.SetActive (false);
					}
					break;
					case EDITMODE.DEFENCE: 
					if(UI!=null && Application.isPlaying)
					{
						UI.trsTutorialBattle.gameObject.SetActive (false);
						UI.trsDefenceBattle.gameObject.SetActive (true);
					}
					break;
			} 
		}
	}


	List<DefenceBattle_Info> listdefencenote;
	public List<DefenceBattle_Info> listDefenceNote
	{
		get{ if (listdefencenote == null)
				listdefencenote = new List<DefenceBattle_Info> ();
			return listdefencenote; }

		set{ listdefencenote = value; }
	}

		List<DefenceBattle_Info> listtutorialunit;
		public List<DefenceBattle_Info> listTutorialUnit
		{
			get{ if (listtutorialunit == null)
					listtutorialunit = new List<DefenceBattle_Info> ();
				return listtutorialunit; }

			set{ listtutorialunit = value; }
		}

		public int WEIGHT = 32;//그리드 크기
		public int HEIGHT = 10;//그리드 크기

		TouchProcessor.MODE touchMode = TouchProcessor.MODE.NONE;
		public bool isClicked=false;
		float touchtime=0f;

		void Awake()
		{}

		IEnumerator Start()
		{
			yield return Model.LoadResourceGame ();
		}
		void Update()
		{
			touchtime += Time.deltaTime;
			// && binds before ||, so once touchMode is PRESS this block runs every frame and
			// resets touchtime. isClicked keeps it to one cell update per press, and a fresh press
			// needs 0.4 seconds since the last run.
			if (touchtime > 0.4f && Input.GetMouseButtonDown (0)
				|| touchMode == TouchProcessor.MODE.PRESS)
			{
				touchtime = 0f;
				touchMode = TouchProcessor.MODE.PRESS;
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer ("Terrain")))
				{
						if (!isClicked) {
							isClicked = true;
							Model.UpdateClickedCell (hit.point);
						}
				}
			}

			// Release ends the press so the next click can select a cell again.
			if (Input.GetMouseButtonUp (0))
			{
				touchMode = TouchProcessor.MODE.NONE;
				isClicked = false;
			}
	
		}
}
