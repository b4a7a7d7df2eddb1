/*
 * Drives the defence-battle timeline strip and the two scrolling message logs. Initalize reads the
 * stage row, fixes the scroll speed, builds the icon pools once and loads the spawn schedule. Each
 * OnUpdate brings entries within three seconds of their spawn time onto the strip and slides them
 * toward the right edge. When an entry's time passes, OnUpdate spawns its unit or applies its item
 * heal, logs a note, returns the icon to its pool and drops the entry. The record callbacks
 * (SpawnUnit, DeathUnit, DestroyBuilding) add coloured lines to the offence or defence log.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleModule_DefenceNote : BattleModule_Base,IBattle_Module
{
	/// <summary>
	/// Total battle duration from the table row; it is only used to derive the scroll speed in
	/// ValueSetting.
	/// </summary>
	private float PlayTime = 0;
	/// <summary>
	/// Set in ValueSetting: the width of the visible strip, the distance covered over the whole
	/// battle, and the resulting speed in strip units per second.
	/// </summary>
	private float startendDistance = 0.0f;
	private float fullDistance = 0.0f;
	private float secondDistance = 0.0f;
	
	/// <summary>
	/// The strip runs in local X from -490 on the left, where an icon appears, to 490 on the right,
	/// where its spawn fires. screenviewSecond is how many seconds before its spawn an entry
	/// becomes visible.
	/// </summary>
	private readonly float screenStartPos = -490.0f;
	private readonly float screenEndPos = 490.0f;
	private readonly float screenviewSecond = 3.0f;

	/// <summary>
	/// Templates that Set_Pooling clones to fill each pool.
	/// </summary>
	private Transform avatarIcon;
	private Transform minionIcon;
	private Transform itemIcon;



	/// <summary>
	/// Spawn slots from the table row; FileLoad resolves an entry's slotnumber against these to get
	/// its unit index and level.
	/// </summary>
	public List<TableDefenceBattle.Data.SpawnUnit> AvatarSlotList = new List<TableDefenceBattle.Data.SpawnUnit>();
	public List<TableDefenceBattle.Data.SpawnUnit> MinionSlotList = new List<TableDefenceBattle.Data.SpawnUnit>();
	// IconList
	private int avatariconViewCnt = 0;
	private int minioniconViewCnt = 0;
	private int itemiconViewCnt = 0;
	//-------------------------------------------------------------------------------------------------
	// Pooling
	private DefObject[] avatarIconPool = null;
	private DefObject[] minionIconPool = null;
	private DefObject[] itemIconPool = null;
	private Transform trsNoteList;
	private Transform trsPooling;
	//-------------------------------------------------------------------------------------------------
	// Note
	private float movement = -300f;
	/// <summary>
	/// Wraps one log panel: a flip toggle that shows or hides it, and a text list that holds the
	/// lines.
	/// </summary>
	private class DeffenceNoteList
	{
		private UINguiFlip m_flip = null;
		private UITextList m_lblNoteList = null;

		public DeffenceNoteList()
		{

		}
		/// <summary>
		/// Looks up the flip and the first child text list under target, then clears the list.
		/// Either may be missing, so every other member checks for null.
		/// </summary>
		public void Init(Transform target)
		{
			m_flip = JalroRio.UITool.FindComponent<UINguiFlip>(target);
			m_lblNoteList = target.GetComponentInChildren<UITextList>();
			Reset();
		}
		public void Reset()
		{
			if(m_lblNoteList != null)
				m_lblNoteList.Clear();
		}

		/// <summary>
		/// Clicks the flip only when its State is false, so calling Open twice leaves the panel
		/// open; Close mirrors this.
		/// </summary>
		public void Open()
		{
			if (m_flip != null && !m_flip.State)
				m_flip.OnClick();
		}
		public void Close()
		{
			if(m_flip != null && m_flip.State)
				m_flip.OnClick();
		}

		public void AddString(string note)
		{
			if (m_lblNoteList != null)
				m_lblNoteList.Add(note);
		}
	}

	/// <summary>
	/// Live schedule of pending entries. It is null until FileLoad parses a file, and null again
	/// after OnRelease.
	/// </summary>
	public List<DefenceBattle_Info> GetlistDefenceNote
	{
		get { return listDefenceNote; }
	}
	/// <summary>
	/// The offence log gets scheduled spawns and unit deaths; the defence log gets unit spawns and
	/// destroyed buildings.
	/// </summary>
	private DeffenceNoteList m_noteOffence = null;
	private DeffenceNoteList m_noteDefence = null;

	List<DefenceBattle_Info> listDefenceNote = null;
	/// <summary>
	/// Finds the child transforms by fixed paths and builds both log wrappers; this must run before
	/// Initalize and Set_Pooling use them.
	/// </summary>
	void Awake ()
	{
		avatarIcon		= transform.FindChild("iconlist/avataricon");
		minionIcon		= transform.FindChild("iconlist/minionicon");
		itemIcon		= transform.FindChild("iconlist/itemicon");
		trsNoteList		= transform.FindChild("Anchor/Anim/notelist");
		trsPooling		= transform.FindChild("pooling");

		m_noteOffence = new DeffenceNoteList();
		m_noteOffence.Init(transform.FindChild("OffenceNote"));

		m_noteDefence = new DeffenceNoteList();
		m_noteDefence.Init(transform.FindChild("DefenceNote"));

	}

	# region IBattle
	/// <summary>
	/// Does nothing outside the defence-battle scene. The order of steps matters. The slot lists
	/// must be set before FileLoad indexes them. ValueSetting must run before FileLoad, because
	/// entries due within four seconds are positioned at once. Set_Pooling must also run before
	/// FileLoad so that icons can be taken.
	/// </summary>
	public void Initalize(BattleType btype)
	{
		Battletype = btype;
		if(JalroRio.GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.BATTLE_DEFENCE)
		{
			avatariconViewCnt = minioniconViewCnt = itemiconViewCnt = 0;
			int tableIdx = UIBattleDefence_Manager.instance.tableIndex;
			TableDefenceBattle.Data data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableDefenceBattle>().GetData(tableIdx);
			PlayTime			= data.playTime;
			AvatarSlotList		= data.AvatarList;
			MinionSlotList		= data.MinionList;
			ValueSetting();
			Set_Pooling();
			FileLoad(data.spawnFile);
			m_noteOffence.Reset();
			m_noteDefence.Reset();
		}
	}
	/// <summary>
	/// Returns the first direct child of parent that already carries this component. Otherwise it
	/// instantiates the BattleNote UI prefab under parent with a reset local transform.
	/// </summary>
	public static BattleModule_DefenceNote LoadPrefab(Transform parent)
	{
		if(parent == null)
			return null;
		
		BattleModule_DefenceNote module = null;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform tr = parent.GetChild(i);
			module = tr.GetComponent<BattleModule_DefenceNote>();
			if(module != null)
				return module;
		}
		if(module != null)
			return module;
		
		GameObject goObject = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Battle/BattleNote");	
		goObject.transform.parent = parent;
		goObject.transform.localPosition = Vector3.zero;
		goObject.transform.localRotation = Quaternion.identity;
		goObject.transform.localScale = Vector3.one;
		module = goObject.GetComponent<BattleModule_DefenceNote>();
		return module;
	}

	public void ValueSetting()
	{
		// Speed = 980 * (PlayTime / 3) / PlayTime = 980 / 3, about 326.7 units per second for any
		// nonzero PlayTime, so an icon crosses the strip in three seconds.
		float temp = PlayTime / screenviewSecond;
		startendDistance		= Mathf.Abs(screenStartPos) +  Mathf.Abs(screenEndPos);
		fullDistance			= startendDistance * temp;
		secondDistance			= fullDistance / PlayTime;
	}


	/// <summary>
	/// Runs once: a non-null avatar pool means the pools exist, and only OnRelease clears it. It
	/// creates 5 avatar, 60 minion and 10 item icons as inactive clones parked under trsPooling,
	/// each with a DefObject added.
	/// </summary>
	private void Set_Pooling()
	{
		if( avatarIconPool != null )
			return;
		int avatarLength = 5;
		int minionLength = 60;
		int itemLength = 10;
		avatarIconPool = new DefObject[avatarLength];
		minionIconPool = new DefObject[minionLength];
		itemIconPool = new DefObject[itemLength];
		for (int i = 0; i < avatarLength; i++)
		{
			GameObject go = Instantiate(avatarIcon).gameObject;
			go.transform.localPosition = Vector3.zero;
			go.transform.parent = trsPooling;
			go.transform.localScale = Vector3.one;
			go.SetActive(false);
			avatarIconPool[i] = go.AddComponent<DefObject>();
		}
		for (int i = 0; i < minionLength; i++)
		{
			GameObject go = Instantiate(minionIcon).gameObject;
			go.transform.localPosition = Vector3.zero;
			go.transform.parent = trsPooling;
			go.transform.localScale = Vector3.one;
			go.SetActive(false);
			minionIconPool[i] = go.AddComponent<DefObject>();
		}
		for (int i = 0; i < itemLength; i++)
		{
			GameObject go = Instantiate(itemIcon).gameObject;
			go.transform.localPosition = Vector3.zero;
			go.transform.parent = trsPooling;
			go.transform.localScale = Vector3.one;
			go.SetActive(false);
			itemIconPool[i] = go.AddComponent<DefObject>();
		}
	}

	
	/// <summary>
	/// Returns the first inactive icon of the matching pool, activates it and bumps that type's
	/// count. It returns null when every icon of that type is in use or the type is none of the
	/// three.
	/// </summary>
	private DefObject Get_Pooling(Global.DEFENCEBATTLE_SUMMONTYPE sType)
	{

		switch(sType)
		{
		case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
			for (int i = 0; i < avatarIconPool.Length; i++)
			{
				if(!avatarIconPool[i].gameObject.activeInHierarchy)
				{
					avatariconViewCnt++;
					avatarIconPool[i].gameObject.SetActive(true);
					return avatarIconPool[i];	
				}
			}
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
			for (int i = 0; i < minionIconPool.Length; i++)
			{
				if(!minionIconPool[i].gameObject.activeInHierarchy)
				{
					minioniconViewCnt++;
					minionIconPool[i].gameObject.SetActive(true);
					return minionIconPool[i];	
				}
			}
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.ITEM:
			for (int i = 0; i < itemIconPool.Length; i++)
			{
				if(!itemIconPool[i].gameObject.activeInHierarchy)
				{
					itemiconViewCnt++;
					itemIconPool[i].gameObject.SetActive(true);
					return itemIconPool[i];	
				}
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Takes a pooled icon for the entry, stores it on the entry, moves it under the note list and
	/// places it as if the clock were 0. It then looks up the sprite in the unit or item table by
	/// the entry's Idx and initialises the icon, labelled with the spawn time. Only minions pass
	/// their table rarity; avatars and items pass -1.
	/// </summary>
	public void Add_DefObject(ref DefenceBattle_Info info)
	{
		DefObject defObject = Get_Pooling(info.SummonType );
		if(defObject == null)
			Debug.Log("Error");
		info.Defobject = defObject;
		if(info == null)
			Debug.Log("info Error");
		info.Defobject.transform.parent = trsNoteList;
		info.Defobject.transform.localScale = Vector3.one;
		SetPosition(info,0);
		
		string icon_File = string.Empty;
		
		
		switch(info.SummonType)
		{
		case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
			icon_File = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(int.Parse(info.Idx)).sprite_name;
			info.Defobject.Init(ref info,icon_File,info.SpawnTime.ToString(),-1,1);
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
			icon_File = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(int.Parse(info.Idx)).sprite_name;
			info.Defobject.Init(ref info,icon_File,info.SpawnTime.ToString(),JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(int.Parse(info.Idx)).rarity,1);
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.ITEM:
			icon_File = JalroRio.SingletonBase<TableManager>.Instance.Get<TableItem>().GetData(int.Parse(info.Idx)).sprite_name;
			info.Defobject.Init(ref info,icon_File,info.SpawnTime.ToString(),-1,1);
			break;
		}
	}

	/// <summary>
	/// Slides the panel to Y 0 over half a second and opens both logs.
	/// </summary>
	public void Open()
	{
		LeanTweenY(0f, 0.5f, LeanTweenType.easeOutCubic);


		if(m_noteOffence != null)
			m_noteOffence.Open();

		if(m_noteDefence != null)
			m_noteDefence.Open();
	}

	public void Reset()
	{
	}

	public void Closed()
	{
		LeanTweenY(movement, 0.5f, LeanTweenType.easeOutCubic);

		if(m_noteOffence != null)
			m_noteOffence.Close();

		if(m_noteDefence != null)
			m_noteDefence.Close();
	}


	/// <summary>
	/// x = 490 - speed * (seconds until spawn). Example: with a spawn at 10 and the clock at 8.5, x
	/// = 490 - 326.7 * 1.5 = 0, the middle. Three seconds before the spawn x is -490, and at the
	/// spawn x is 490.
	/// </summary>
	private void SetPosition(DefenceBattle_Info info, float time)
	{
		info.Defobject.transform.localPosition = VVector3.GetVec3(screenEndPos - (secondDistance * (info.SpawnTime - time)), 0, 0);
	}

	public void OnUpdate()
	{
		float time = GetTimer.GetFlowTime;
		// Walks the list backwards so that RemoveAt does not shift entries still to be visited.
		for (int i = listDefenceNote.Count - 1; i > -1; i--)
		{
			// Entries within screenviewSecond of their spawn get an icon if they do not have one
			// yet.
			if(listDefenceNote[i].SpawnTime - time < screenviewSecond)
			{
				if(listDefenceNote[i].Defobject == null)
				{
					DefenceBattle_Info temp = listDefenceNote[i];
					Add_DefObject(ref temp);
					
				}
			}
			
			if(listDefenceNote[i].SpawnTime - time >= 0.0f)
			{
				if(listDefenceNote[i].Defobject != null)
				{
					SetPosition(listDefenceNote[i],time);
				}
			}
			else if(listDefenceNote[i].SpawnTime - time <= 0)
			{
				// Reached once the spawn time has passed, that is, when the remaining time is
				// below zero.
				DefenceBattle_Info temp = listDefenceNote[i];
				Global.DEFENCEBATTLE_SUMMONTYPE _type = listDefenceNote[i].SummonType;
				switch(_type)
				{
				// Avatars and minions spawn through UnitManager on the Offensive layer at the
				// entry's X/Z, with Idx as the unit index and Value as the level.
				case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
					avatariconViewCnt--;
					avatariconViewCnt = avatariconViewCnt >=0 ? avatariconViewCnt : 0;
					JalroRio.SingletonBase<UnitManager>.Instance.Defence_NPCUnit(
						int.Parse(temp.Idx),
						int.Parse(temp.Value),
						LayerMask.NameToLayer("Offensive"),
						VVector3.GetVec3(temp.SpawnX,0,temp.SpawnZ));
					break;
				case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
					minioniconViewCnt--;
					minioniconViewCnt = minioniconViewCnt >=0 ? minioniconViewCnt : 0;
					JalroRio.SingletonBase<UnitManager>.Instance.Defence_NPCUnit(
						int.Parse(temp.Idx),
						int.Parse(temp.Value),
						LayerMask.NameToLayer("Offensive"),
						VVector3.GetVec3(temp.SpawnX,0,temp.SpawnZ));
					break;
				case Global.DEFENCEBATTLE_SUMMONTYPE.ITEM:
					itemiconViewCnt--;
					itemiconViewCnt = itemiconViewCnt >=0 ? itemiconViewCnt : 0;

					// Items heal each offensive unit that is still alive (HP truncated to int
					// above 0) by the item's apply_cnt.
					int recover = JalroRio.SingletonBase<TableManager>.Instance.Get<TableItem>().GetData(int.Parse(listDefenceNote[i].Idx)).apply_cnt;
					if(CommanderManager.instance.OffensivePlayer != null && CommanderManager.instance.OffensivePlayer.Units != null)
					{
						List<Sample_Unit> units = CommanderManager.instance.OffensivePlayer.Units;
						int cnt = units==null?0:units.Count;

						for (int j = cnt-1; j >-1 ; j--)
						{
							if(units[j] != null && units[j].gameObject != null && (int)units[j].GetAttribute.HP.NowValue > 0)
							{
								units[j].GetAttribute.OnHeal(recover);
							}
						}
					}
					break;
				}

				// After the effect, logs the note and deactivates the icon. It then parks the icon
				// back under trsPooling so Get_Pooling can reuse it, clears the entry's reference
				// and drops the entry.
				SpawnData(temp);
				listDefenceNote[i].Defobject.gameObject.SetActive(false);
				listDefenceNote[i].Defobject.transform.parent = trsPooling;
				listDefenceNote[i].Defobject.transform.localPosition = Vector3.zero;
				listDefenceNote[i].Defobject = null;
				listDefenceNote.RemoveAt(i);
			}
		}
	}

	public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
	}

	
	# endregion
	/// <summary>
	/// The asset text is a JSON-encoded string. It is decrypted with the table manager's key and
	/// IV, then parsed as the entry list. A missing name or asset leaves listDefenceNote unchanged.
	/// </summary>
	private void FileLoad(string filename)
	{
		if(string.IsNullOrEmpty(filename))
			return;

		TextAsset text = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.DEFENCE_BATTLE, filename) as TextAsset;
		if(text == null)
			return;
		
		string data = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(text.text);
		data = CryptoHandle.Decode(data, JalroRio.SingletonBase<TableManager>.Instance.EncodeKey, JalroRio.SingletonBase<TableManager>.Instance.EncodeIV);
		
		listDefenceNote = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DefenceBattle_Info>>(data);

		for (int i = 0; i < listDefenceNote.Count; i++)
		{
			DefenceBattle_Info info = listDefenceNote[i];
			// A slotnumber of -1 or less keeps the Idx and Value from the file. Otherwise avatar
			// and minion entries take the unit index and the level (as text) from the matching
			// slot list. Items are never remapped.
			if(info.slotnumber > -1)
			{
				switch(info.SummonType)
				{
				case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
					info.Idx = AvatarSlotList[info.slotnumber].Idx;
					DefenceBattle_Info _list = info;
					_list.Value = AvatarSlotList[info.slotnumber].Lv.ToString();
					break;
				case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
					info.Idx = MinionSlotList[info.slotnumber].Idx;
					DefenceBattle_Info list = info;
					list.Value = MinionSlotList[info.slotnumber].Lv.ToString();
					break;
				}
			}
			
			// Entries due within the first four seconds get their icon now; OnUpdate picks up
			// later ones.
			if(info.SpawnTime < screenviewSecond + 1)
				Add_DefObject(ref info);
		}
	}
	/// <summary>
	/// Destroys every pooled icon and nulls the pools so that the next Initalize rebuilds them,
	/// then clears and drops the schedule.
	/// </summary>
	public void OnRelease()
	{
		if(avatarIconPool != null)
		{
			for (int i = 0; i < avatarIconPool.Length; i++)
				Destroy(avatarIconPool[i].gameObject);
		}
		avatarIconPool = null;
		if(minionIconPool != null)
		{
			for (int i = 0; i < minionIconPool.Length; i++)
				Destroy(minionIconPool[i].gameObject);
		}
		minionIconPool = null;
		if(itemIconPool != null)
		{
			for (int i = 0; i < itemIconPool.Length; i++)
				Destroy(itemIconPool[i].gameObject);
		}
		itemIconPool = null;
		
		listDefenceNote.Clear();
		listDefenceNote = null;
	}

	/// <summary>
	/// Builds the offence-log line for a fired entry. Items produce no line, and an unknown unit
	/// gives an empty note, which is skipped.
	/// </summary>
	private void SpawnData(DefenceBattle_Info info)
	{
		string note = string.Empty;
		switch(info.SummonType)
		{
		case Global.DEFENCEBATTLE_SUMMONTYPE.AVATAR:
			note = SetUnitMessage(10000081, int.Parse(info.Idx) );	
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.MINION:
			note = SetUnitMessage(10000083, int.Parse(info.Idx) );
			break;
		case Global.DEFENCEBATTLE_SUMMONTYPE.ITEM:

			break;

		}
		
		if(!string.IsNullOrEmpty(note))
			m_noteOffence.AddString(note);
	}

	#region BattleDefenceRecord
	/// <summary>
	/// Logs a unit appearing to the defence log; the string key depends on whether the unit's table
	/// unit_type is 1.
	/// </summary>
	public void SpawnUnit(Transform trUnit)
	{
		UnitAttribute attr = trUnit.GetComponent<UnitAttribute>();
		
		string note = string.Empty;
		
		if(attr != null)
		{
			TableUnit.Data data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(attr.ID);
			if(data != null)
			{
				if(data.unit_type == 1)
				{
					note = SetUnitMessage(10000087, data.idx );
				}
				else
				{
					note = SetUnitMessage(10000086, data.idx );
				}
			}
		}
		
		if(!string.IsNullOrEmpty(note))
			m_noteDefence.AddString(note);
	}
	/// <summary>
	/// Uses the same lookup as SpawnUnit with other string keys, but the line goes to the offence
	/// log.
	/// </summary>
	public void DeathUnit(Transform trUnit)
	{
		UnitAttribute attr = trUnit.GetComponent<UnitAttribute>();
		string note = string.Empty;
		if(attr != null)
		{
			TableUnit.Data data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(attr.ID);
			if(data != null)
			{
				if(data.unit_type == 1)
				{
					note = SetUnitMessage(10000082, data.idx );
				}
				else
				{
					note = SetUnitMessage(10000084, data.idx );
				}

			}
		}
		if(!string.IsNullOrEmpty(note))
			m_noteOffence.AddString(note);
	}


	/// <summary>
	/// Logs the destroyed building's name to the defence log; an unknown index adds nothing.
	/// </summary>
	public void DestroyBuilding(int bldg_idx)
	{
		TableBuilding.Data data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(bldg_idx);
		if(data != null)
			m_noteDefence.AddString(string.Format(GlobalFunction.GetString(10000085), data.name));
	}


	/// <summary>
	/// Fills the localized template with the unit's name, then wraps it in an NGUI colour tag: one
	/// fixed tag for avatars, and one per rarity for minions. Other unit types or rarities stay
	/// uncoloured, and an unknown unit returns an empty string.
	/// </summary>
	private string SetUnitMessage(int string_key, int unit_idx)
	{
		TableUnit.Data data = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unit_idx);
		string resultString = string.Empty;
		if(data != null)
		{
			resultString = string.Format( GlobalFunction.GetString(string_key), data.name);
			switch((Global.DEF_UNIT_TYPE)data.unit_type)
			{
			case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR:
				resultString = string.Format("[FF3333]{0}[-]", resultString);
				break;
			case Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_MINION:
				switch((Global.DEF_UNIT_RARITY_TYPE)data.rarity)
				{
				case Global.DEF_UNIT_RARITY_TYPE.NORMAL:
					resultString = string.Format("[FFFFFF]{0}[-]", resultString);
					break;
				case Global.DEF_UNIT_RARITY_TYPE.RARE:
					resultString = string.Format("[3366FF]{0}[-]", resultString);
					break;
				case Global.DEF_UNIT_RARITY_TYPE.HERO:
					resultString = string.Format("[9933FF]{0}[-]", resultString);
					break;
				case Global.DEF_UNIT_RARITY_TYPE.LEGEND:
					resultString = string.Format("[FFCC00]{0}[-]", resultString);
					break;

				}
				break;
			}
		}
		return resultString;
	}
	#endregion

}
