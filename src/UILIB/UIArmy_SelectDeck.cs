/*
 * Shows the player's minion decks as toggles, lets the player pick one, and keeps the unit spawn
 * pool in step with the chosen deck. Opening reads the stored selected deck and the unlocked deck
 * count from UserDataManager. It marks locked tabs with the building level they need, fills the
 * five minion slots and records the prefab names of the stored deck. Switching tabs either redraws
 * locally or sends a deck-change request to the server, whose reply updates UserDataManager and
 * redraws. Closing compares the deck against the recorded prefab names and, if they differ,
 * rebuilds the spawn pool before the base close runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalroRio;

namespace UIArmy
{
  public class UIArmy_SelectDeck : UIArmy_MainBase
  {
    /// <summary>
    /// Invoked after every deck-change reply from the server, success or not, and when Select is
    /// pressed on the deck already stored.
    /// </summary>
    public System.Action onUseSelectDeck;
    /// <summary>
    /// Invoked when a tab change only redraws the view and sends no request to the server.
    /// </summary>
    public System.Action onViewChangeDeck;

    public Transform				m_transToggle;
    public Transform				m_transDeck;
    public Transform				m_transDeckCost;
    public Transform				m_transDeckLock;

    public UIButton					m_btnSelect;

    /// <summary>
    /// When true, picking an open tab commits the change to the server at once. When false, tab
    /// changes only preview a deck until Select is pressed.
    /// </summary>
    public bool m_TabSelect;

    private UIToggle[]			m_tglDeck;
    private GameObject[]			    m_objLock;
    private UIMinionSlot[]	        m_slotMinion;
    /// <summary>
    /// Holds the unit index per deck slot for the deck on screen, with 0 meaning empty. Its fixed
    /// length of five bounds the slot positions read from user deck data.
    /// </summary>
    private int[]					m_minionIndex = new int[5];
    private UILabel                 m_lblDeckName;
    private UILabel					m_lblSummonTotal;
    private UILabel					m_lblMaxSummonValue;
    /// <summary>
    /// Set while Check_UnitPooling rebuilds the pool, so a second run started meanwhile ends at
    /// once.
    /// </summary>
    private bool m_reloading;
    public bool Reloading { get { return m_reloading; } }

    // 예전 덱을 추출하는 변수
    private List<string> backup_Deck_Units = new List<string>();

    protected override void Init()
    {
      if (IsInit.Equals(false) == true)
      { // 초기화
        base.Init();

        // Toggle i stands for deck i. Each toggle gets OnChange_Deck bound by method name with i
        // as its argument, so the method name and this string must match.
        m_tglDeck = UITool.GetComponentsInChildren<UIToggle>(m_transToggle, true);
        if (m_tglDeck != null)
        {
          // m_objLock is sized to the toggle count, so PrevOpen can index both arrays with the
          // same deck index.
          m_objLock = new GameObject[m_tglDeck.Length];

          for (int i = 0; i < m_tglDeck.Length; i++)
          {
            m_tglDeck[i].value = false;
            EventDelegate eventDelegate = new EventDelegate(this, "OnChange_Deck");
            eventDelegate.parameters[0] = new EventDelegate.Parameter(i);
            EventDelegate.Add(m_tglDeck[i].onChange, eventDelegate);

            m_objLock[i] = UITool.FindGameObject(m_tglDeck[i], "Lock");
          }
        }

        // Refresh indexes these slots in step with the five entries of m_minionIndex, so the
        // hierarchy under m_transDeck needs at least five of them.
        m_slotMinion = UITool.GetComponentsInChildren<UIMinionSlot>(m_transDeck, true);
        if (m_slotMinion != null)
        {
          for (int i = 0; i < m_slotMinion.Length; i++)
          {
            m_slotMinion[i].Init();
          }
        }

        m_lblDeckName = UITool.FindComponent<UILabel>(m_transDeckCost, "lblDeckName");
        m_lblSummonTotal = UITool.FindComponent<UILabel>(m_transDeckCost, "lblDeckCost");
        m_lblMaxSummonValue = UITool.FindComponent<UILabel>(m_transDeckCost, "lblDeckMax");

        if (m_btnSelect != null)
        {
          // Set replaces any earlier click handlers on the button rather than adding to them.
          EventDelegate.Set(m_btnSelect.onClick, new EventDelegate(OnClick_Select));
        }
      }
    }

    public override void Release()
    {
      if (IsInit == true)
      {
        m_tglDeck = null;
        m_objLock = null;
        m_lblDeckName = null;
        m_lblSummonTotal = null;
        m_lblMaxSummonValue = null;
        if (m_slotMinion != null)
        {
          for (int i = 0; i < m_slotMinion.Length; i++)
          {
            m_slotMinion[i].OnRelease();
          }
        }

        m_slotMinion = null;
      }

      // Slots are released before their references are dropped. The GameObject is destroyed after
      // the base release, so the panel is not reused after Release.
      base.Release();
      Destroy(gameObject);
    }

    protected override void PrevOpen()
    {
      base.PrevOpen();
      // Reset on every open, so a pooling run that never reached its end cannot block the next
      // Close.
      m_reloading = false;

      int selectDeckIdx = GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
      if (m_tglDeck != null)
      {
        // Turns on the toggle of the deck stored in user data, so SelectDeckIndex starts from the
        // saved choice.
        m_tglDeck[selectDeckIdx].Set(true, true);
      }

      int openDeckCount = this.OpenDeckCount();
      // The level rows of the army building are used below to tell which level unlocks each locked
      // deck.
      TableBuilding.Data bldgTableData = TableManager.Instance.Get<TableBuilding>().GetData(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
      TableBuildingLevel.Data[] bldgLvTableDatas = TableManager.Instance.Get<TableBuildingLevel>().GetData(bldgTableData.idx);
      if (m_objLock != null)
      {
        for (int i = 0; i < m_objLock.Length; i++)
        {
          // Decks below Unit_Deck_Max_Num are open. With a value of 3, decks 0 to 2 are enabled
          // and decks 3 and 4 show their lock.
          bool isOpenDeck = i < openDeckCount;
          if (m_tglDeck != null)
          {
            m_tglDeck[i].SetButtonEnable(isOpenDeck);
          }
          m_objLock[i].SetActive(!isOpenDeck);

          if (false == isOpenDeck)
          {
            // Takes the first level row whose resource_keep reaches the deck's 1-based number.
            // With resource_keep values 2, 3, 3, 4 and deck index 3 (number 4), the first row at
            // or above 4 is j = 3, which is shown as the needed level. If no row qualifies, the
            // label shows 0.
            int needBldgLv = 0;
            for (int j = 0; j < bldgLvTableDatas.Length; ++j)
            {
              // 값이 크면 다시 비교할 필요는 없음, 인덱스는 0부터 시작인데 레벨이 1부터 시작이므로 1을 보정해준다.
              if ((i + 1) <= bldgLvTableDatas[j].resource_keep)
              {
                needBldgLv = j;
                break;
              }
            }

            // The need label is optional, so a lock object without it is left as is.
            Transform trsNeedLv = m_objLock[i].transform.FindChild("lblNeedDesc");
            if (trsNeedLv != null)
            {
              UILabel needDescLabel = m_objLock[i].transform.FindChild("lblNeedDesc").GetComponent<UILabel>();
              needDescLabel.text = string.Format(GlobalFunction.GetString(10040122), needBldgLv);
            }
          }
        }
      }

      // Refresh must come after the toggle is set so it reads the selected deck. Set_BackUpData
      // records the deck stored at open, which Check_UnitPooling compares against on close.
      this.Refresh();
      Set_BackUpData();

      if (m_lblMaxSummonValue != null)
      {
        // The "#,0" format groups thousands, so 1234 shows as 1,234.
        m_lblMaxSummonValue.text = GlobalBase<UserDataManager>.Instance.users.Unit_Recall_CNT.ToString("#,0");
      }
    }

    public override void Close(bool waitAnim = true)
    {
      if (IsActive)
      {
        // While the panel is active, the base close runs inside the callback, after any pool
        // rebuild has finished. The callback's result is ignored here.
        StartCoroutine(Check_UnitPooling((isResult) =>
                       {
                         base.Close(waitAnim);
                       }));
      }
      else
      {
        base.Close(waitAnim);
      }
    }

    public override void Refresh()
    {
      // A locked deck hides the slot and cost areas and shows m_transDeckLock instead.
      bool isOpenDeck = this.IsOpenDeck(this.SelectDeckIndex());

      m_transDeck.gameObject.SetActive(isOpenDeck);
      m_transDeckCost.gameObject.SetActive(isOpenDeck);
      if (m_transDeckLock != null)
      {
        m_transDeckLock.gameObject.SetActive(!isOpenDeck);
      }

      if (isOpenDeck == true)
      {
        TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
        SetDeckMinionIndex();

        // The average summon cost counts only slots whose unit has a table row. For example, costs
        // 3, 4 and 4 in three filled slots give 11 / 3, shown as 3.67 by "0.##".
        int totalSum = 0;
        int totalCnt = 0;
        // 슬롯 갱신
        for (int i = 0; i < m_minionIndex.Length; i++)
        {
          TableUnit.Data tableData = tableUnit.GetData(m_minionIndex[i]);
          if (m_objLock != null)
          {
            // The slot display and its drag item both get the unit index, so dragging from a slot
            // carries that unit.
            m_slotMinion[i].SetData(m_minionIndex[i]);

            UIDragItem dragItem = m_slotMinion[i].GetComponent<UIDragItem>();
            if (dragItem != null)
            {
              dragItem.SetData(m_minionIndex[i]);
            }
          }

          if (tableData != null)
          {
            totalSum += tableData.recall_cost;
            ++totalCnt;
          }
        }

        // 덱 갱신
        int textIndex = 0;
        // Deck index 0 to 4 picks the string id of the deck's name. Any other index leaves
        // textIndex at 0.
        switch (SelectDeckIndex())
        {
          case 0: textIndex = 10040305; break;
          case 1: textIndex = 10040306; break;
          case 2: textIndex = 10040307; break;
          case 3: textIndex = 10040118; break; // 추가 덱
          case 4: textIndex = 10040119; break; // 추가 덱
        }

        // 여기서 덱 갱신
        if (m_lblDeckName != null)
        {
          // The deck name string is inserted into a format string fetched by its own id.
          m_lblDeckName.text = string.Format(GlobalFunction.GetString(10040144), GlobalFunction.GetString(textIndex));
        }

        if (m_lblSummonTotal != null)
        {
          if (0 < totalCnt)
          {
            m_lblSummonTotal.text = (totalSum / (float)totalCnt).ToString("0.##");
          }
          else
          {
            // With no filled slots the average shows as 0 instead of dividing by zero.
            m_lblSummonTotal.text = "0";
          }
        }
      }
    }

    public void ChangeViewStemina(bool viewStemina)
    {
      // Init runs first so the slot array exists even when this is called before the panel opens.
      Init();

      for (int i = 0; i < m_slotMinion.Length; i++)
      {
        m_slotMinion[i].m_viewStemina = viewStemina;
        m_slotMinion[i].ResetSetting();
      }
    }

    private void SetDeckMinionIndex()
    {
      // Every slot is zeroed first, so slots absent from the deck data show as empty.
      for (int i = 0; i < m_minionIndex.Length; i++)
      {
        m_minionIndex[i] = 0;
      }

      if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(this.SelectDeckIndex()))
      {
        var etor = GlobalBase<UserDataManager>.Instance.users_minion_decks[this.SelectDeckIndex()].GetEnumerator();
        while (etor.MoveNext())
        {
          // The dictionary key is the slot position and is used directly as an array index, so it
          // must lie in 0 to 4.
          m_minionIndex[etor.Current.Key] = etor.Current.Value.Unit_IDX;
        }
      }
    }

    // 선택된 덱 인덱스
    public int SelectDeckIndex()
    {
      // The first toggle that is on wins. If none is on, or there are no toggles, the stored deck
      // number is returned.
      if (m_tglDeck != null)
      {
        for (int i = 0; i < m_tglDeck.Length; i++)
        {
          if (m_tglDeck[i].value == true)
          {
            return i;
          }
        }
      }

      return GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
    }

    /// <summary>
    /// 선택 슬롯 번호를 반환한다.
    /// </summary>
    public int GetEquitSlot(int unitIndex)
    {
      // The unit is matched through its table row's idx. Returns -1 when the unit has no row or
      // sits in none of the five slots.
      TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
      TableUnit.Data tableData = tableUnit.GetData(unitIndex);
      if (tableData != null)
      {
        for (int i = 0; i < m_minionIndex.Length; i++)
        {
          if (m_minionIndex[i] == tableData.idx)
            return i;
        }
      }

      return -1;
    }

    public bool IsEquitSelectDeck(int slotNum)
    {
      // Out-of-range slot numbers, and slots holding 0 or a negative id, count as not equipped.
      if (slotNum < 0 || m_minionIndex.Length <= slotNum)
      {
        return false;
      }

      // 장착한 유닛이 없으니 돌아가라
      if (m_minionIndex[slotNum] <= 0)
      {
        return false;
      }

      return true;
    }

    public int GetEquitUnitIndex(int slotNum)
    {
      // Returns 0 for empty or out-of-range slots.
      if (IsEquitSelectDeck(slotNum) == true)
      {
        return m_minionIndex[slotNum];
      }

      return 0;
    }
    private int OpenDeckCount()
    {
      return GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Max_Num;
    }

    private bool IsOpenDeck(int deckIndex)
    {
      // With 3 open decks, deck index 2 is open and deck index 3 is not.
      return (this.OpenDeckCount() > deckIndex);
    }
    public void SetViewStemina(bool viewStemina)
    {
      // Makes sure Init ran, then sets each slot's flag and resets the slot so it redraws with it.
      this.Init();

      for (int i = 0; i < m_slotMinion.Length; ++i)
      {
        m_slotMinion[i].m_viewStemina = viewStemina;
        m_slotMinion[i].ResetSetting();
      }
    }

    void OnChange_Deck(int deckIndex)
    {
      // Toggles report both turning on and turning off, and only the toggle turning on is handled.
      if (m_tglDeck != null && false == m_tglDeck[deckIndex].value)
      {
        return;
      }
      // Closes any open minion popup and leaves drag mode, so the deck manager does not act on the
      // previous deck.
      if (DeckManager.IsActivate)
      {
        if ( DeckManager.m_popupMinion.IsActive )
        {
          DeckManager.m_popupMinion.OnClickBack();
        }
        DeckManager.SetUnitChangeMode( UIArmy_UnitChange.ChangeMode.NONE );
      }
      bool isOpenDeck = this.IsOpenDeck(this.SelectDeckIndex());
      // With m_TabSelect on and an open deck, a deck that differs from the stored one is sent to
      // the server. Otherwise, including for locked decks, the view is only redrawn and
      // onViewChangeDeck fires.
      if (isOpenDeck == true && m_TabSelect == true)
      {
        // 기존에 선택한 덱과 다른 덱 일때만 호출
        if (deckIndex != GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num)
        {
          RequestMinionDeckChange(this.SelectDeckIndex());
        }
        else
        {
          if (onViewChangeDeck != null)
          {
            onViewChangeDeck();
          }

          this.Refresh();
        }
      }
      else
      {
        if (onViewChangeDeck != null)
        {
          onViewChangeDeck();
        }

        this.Refresh();
      }
    }

    void OnClick_Select()
    {
      // Select commits the previewed deck to the server when it differs from the stored one. When
      // they match, no request is sent and onUseSelectDeck fires directly.
      int selectDeckIdx = this.SelectDeckIndex();
      // 기존에 선택한 덱과 다른 덱 일때만 호출
      if (selectDeckIdx != GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num)
      {
        RequestMinionDeckChange(this.SelectDeckIndex());
      }
      // 기존과 선택한 덱이 같으니 초기화만 하자
      else
      {
        if (onUseSelectDeck != null)
        {
          onUseSelectDeck();
        }
      }
    }

    public override void OnClickBack()
    {
      base.OnClickBack();

      this.Close();
    }

    // 덱 변경 요청
    void RequestMinionDeckChange(int deckIndex)
    {
      // The body carries the user index, the token and the deck number, and the reply goes to
      // OnRequestMinionDeckChange.
      Dictionary<string, object> body = new Dictionary<string, object>();
      body.Add("u_idx", GlobalBase<UserDataManager>.Instance.User_IDX);
      body.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
      body.Add("deck_num", deckIndex);

      RequestHandler.Instance.Request("/minion/deck/change", body, OnRequestMinionDeckChange);
    }

    void OnRequestMinionDeckChange(LitJson.JsonData jsonData, int errorCode)
    {
      // On success, the returned data updates UserDataManager, including the stored deck, and the
      // panel redraws from it.
      if (GlobalFunction.IsSuccess(jsonData, errorCode) == true)
      {
        GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
        this.Refresh();
      }

      if (onUseSelectDeck != null)
      {
        onUseSelectDeck();
      }
    }

    /// <summary>
    /// Records one prefab name per entry of the deck stored in user data. Check_UnitPooling later
    /// compares this list with the deck at close time.
    /// </summary>
    private void Set_BackUpData()
    {
      backup_Deck_Units.Clear();
      if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
      {
        TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();

        var etorOld = GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num].GetEnumerator();
        while (etorOld.MoveNext())
        {
          backup_Deck_Units.Add(tableUnit.GetData(etorOld.Current.Value.Unit_IDX).prefab);
        }
      }
    }

    IEnumerator Check_UnitPooling(Action<bool> isReload)
    {

      bool isReloadResult = true;
      // A run started while another is in progress ends here without calling isReload.
      if (true == m_reloading) yield break;

      m_reloading = true;
      // The loading indicator stays up for the whole run and is hidden at the end.
      GlobalBase<UIManager>.Instance.ShowIndicator(true, false);
      // 1. 재 생성이 필요한지 체크하기
      List<string> nowDeckUnits = new List<string>();
      // Collects the prefab names of the deck stored now, after any change made while the panel
      // was open.
      TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
      if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
      {
        var etorNew = GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num].GetEnumerator();
        while (etorNew.MoveNext())
        {
          string unitName = tableUnit.GetData(etorNew.Current.Value.Unit_IDX).prefab;
          nowDeckUnits.Add(unitName);
        }
        etorNew.Dispose();
      }

      // A reload is needed if the counts differ or a recorded prefab is missing from the current
      // list. For example, recorded A, B and current A, C triggers a reload because B is missing.
      bool isReloadDeck = false;
      if (backup_Deck_Units.Count != nowDeckUnits.Count)
      {
        isReloadDeck = true;
      }
      else
      {
        for (int i = 0; i < backup_Deck_Units.Count; i++)
        {
          if (nowDeckUnits.Contains(backup_Deck_Units[i]) == false)
          {
            isReloadDeck = true;
            break;
          }
        }
      }

      // 새로 공간을 생성해야 한다면
      if (true == isReloadDeck)
      {
        // Uses the SpawnPool on UnitPool, or creates an "Offence" pool on this object if there is
        // none.
        PathologicalGames.SpawnPool spawnPool = UnitPool.Instance.GetComponent<PathologicalGames.SpawnPool>();
        if (spawnPool == null)
        {
          spawnPool = PathologicalGames.PoolManager.Pools.Create("Offence", this.gameObject);
        }

        // 미니언 코드 지워봄.
        spawnPool.RemoveUnit("Minion");

        // Spawned "Minion" units are removed, and each old deck prefab is removed from the pool's
        // prefab set, before the new deck is loaded.
        for (int i = 0; i < backup_Deck_Units.Count; ++i)
        {
          spawnPool.prefabs._Remove(backup_Deck_Units[i]);
        }

        // Waits for load_deck to finish and then 0.1 seconds before any spawning.
        yield return StartCoroutine(load_deck());
        yield return YieldInsturctionCache.WaitForSeconds(0.1f);

        // 로비일때만 로드하도록 변경
        if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.LOBBY && GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
        {
          // Only in the lobby scene, one unit per deck entry is spawned through UnitManager.
          foreach (var deck in GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num])
          {
            UnitManager.Instance.Spawn(deck.Value.Unit_IDX, false);
          }
        }
      }

      yield return null;
      if (isReload != null)
      {
        // Passes true when the pool was rebuilt and false when no rebuild was needed.
        isReload(isReloadDeck == isReloadResult);
      }

      m_reloading = false;
      GlobalBase<UIManager>.Instance.ShowIndicator(false, false);
    }

    IEnumerator load_deck()
    {
      // load_deck takes its pool from UnitPool.GetSpawnPool with an empty name.
      PathologicalGames.SpawnPool spawnPool = UnitPool.Instance.GetSpawnPool(string.Empty);
      // 1. 기존 데이터 로드하기
      if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num))
      {
        TableUnit tableUnit = TableManager.Instance.Get<TableUnit>();
        foreach (var deck in GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num])
        {
          string prefabName = tableUnit.GetData(deck.Value.Unit_IDX).prefab;

          // 딕셔너리에서 먼저 체크 : true -> 동기, false -> 비동기
          if (PatchManager.Instance.isContainKey(prefabName))
          {
            // Prefabs known to PatchManager load synchronously and are renamed to the prefab name
            // before a prefab pool is made for them.
            GameObject taskPrefab = PatchManager.Instance.Load_File_Sync<GameObject>(prefabName);
            taskPrefab.name = prefabName;

            var prefabPool = new PathologicalGames.PrefabPool(taskPrefab.transform);
            spawnPool.CreatePrefabPool(prefabPool);
          }
          else
          {
            // Other prefabs load asynchronously from resources. A null request skips that unit.
            ResourceRequest prefabRequest = ResourceLoader.GetPrefabAsync(ResourceLoader.DATA.UNIT, prefabName);
            if (prefabRequest == null)
            {
              continue;
            }

            // Polls once per frame end until the load completes.
            while (!prefabRequest.isDone)
            {
              yield return YieldInsturctionCache.WaitForEndOfFrame;
            }

            // 유닛 프리팹 가져오기
            GameObject goPrefab = prefabRequest.asset as GameObject;
            // An asset that is not a GameObject gets no prefab pool.
            if (goPrefab != null)
            {
              // 유닛 프리팹 설정
              var prefabPool = new PathologicalGames.PrefabPool(goPrefab.transform);
              spawnPool.CreatePrefabPool(prefabPool);
            }
          }
        }
      }

      yield return null;
    }

  }
}
