/*
 * Decides whether guide marks on registered UI components should be lit. It combines the state of
 * a main and a sub guide manager with rows of the guide table and a set of condition checks
 * against player, building, unit and UI state. Components register through AddGuideComponent and
 * are re-evaluated when added, when Stop runs, or when CheckAllComponents is called. Each
 * evaluation reads the main manager's guide index, fetches that guide group's rows, and lights a
 * component when a row's start condition passes and one of its two marks matches the component.
 * Condition checks come in a synchronous static form and an instance form that may first ask the
 * dungeon or quest manager to load data, then answers through a stored callback. StartCheck needs
 * loaded user data and no tutorial before either manager starts, and it restarts the sub manager
 * only when the main one stays inactive.
 */
using System;
using System.Collections.Generic;

using JalroRio;
using NETWORK;
using Global;

public class GuideManager : SingletonBase<GuideManager>
{
    /// <summary>
    /// Registered guide components. AddGuideComponent checks membership first, so the list holds no
    /// duplicates, and CheckAllComponents re-evaluates every entry.
    /// </summary>
    List<UI_Guide.IGuide> m_lstGuideComponent = new List<UI_Guide.IGuide>();

    /// <summary>
    /// Created lazily by the MainMng and SubMng properties, so code in this class should go through
    /// those properties, since these fields may still be null.
    /// </summary>
    Guide.MainGuideManager m_mainMng;
    Guide.SubGuideManager m_subMng;

    /// <summary>
    /// Single pending-request slot for the instance CheckType. A second call before the first
    /// response arrives replaces both the callback and the data, so only the latest caller is
    /// answered.
    /// </summary>
    System.Action<bool> callbackCheckType;
    Guide.CheckData callbackCheckData;

    public bool MainActivate
    {
        get { return MainMng.IsActivate; }
    }

    /// <summary>
    /// True while either manager is running. When it is false, every component is hidden and
    /// GatherEnd does nothing.
    /// </summary>
    public bool IsActivate
    {
        get { return MainMng.IsActivate || SubMng.IsActivate; }
    }

    Guide.MainGuideManager MainMng
    {
        get
        {
            if (m_mainMng == null) { m_mainMng = new Guide.MainGuideManager(); }

            return m_mainMng;
        }
    }

    Guide.SubGuideManager SubMng
    {
        get
        {
            if (m_subMng == null) { m_subMng = new Guide.SubGuideManager(); }

            return m_subMng;
        }
    }

    /// <summary>
    /// Ignores a component that is already registered. A new one is evaluated right away, so its
    /// mark matches the current guide without waiting for the next CheckAllComponents.
    /// </summary>
    public void AddGuideComponent(UI_Guide.IGuide add)
    {
        if (m_lstGuideComponent.Contains(add) == true)
        {
            return;
        }

        m_lstGuideComponent.Add(add);

        CheckGuideComponent(add);
    }

    /// <summary>
    /// Removing a component that was never registered changes nothing.
    /// </summary>
    public void RemoveGuideComponent(UI_Guide.IGuide remove)
    {
        if (m_lstGuideComponent.Contains(remove) == true)
        {
            m_lstGuideComponent.Remove(remove);
        }
    }

    /// <summary>
    /// Falls back in order: main guide text, then sub guide text, then a fixed entry from the
    /// global string table.
    /// </summary>
    public string GetGuideDescript()
    {
        string descript = MainMng.GetGuideDescript();
        if (string.IsNullOrEmpty(descript) == true)
        {
            descript = SubMng.GetGuideDescript();
        }
        if (string.IsNullOrEmpty(descript) == true)
        {
            descript = GlobalFunction.GetString(GlobalFunction.ENSTRING_KEY.ENSTRING_KEY_PVP_LOBBY_RECOMMEND_COLLECTION_TITLE);
        }

        return descript;
    }

    public void Refresh()
    {
        // Stop runs first so both managers are stopped and the components re-evaluated. StartCheck
        // may then return early, which leaves the guide stopped.
        Stop();
        StartCheck();
    }

    public void Stop()
    {
        MainMng.Stop();
        SubMng.Stop();

        // Re-evaluates every registered component against the managers' state as it is after both
        // Stop calls.
        CheckAllComponents();
    }

    public void StartCheck()
    {
        // The condition checks read users, so nothing starts before user data is loaded; the guide
        // also stays off during the tutorial.
        if(GlobalBase<UserDataManager>.Instance.users == null) { return; }
        if(GlobalFunction.IsTutorial) { return; }
        
        MainMng.StartCheck();

        // The sub guide is restarted only when starting the main guide left it inactive.
        if (MainMng.IsActivate == false)
        {
            SubMng.Restart();
        }
    }

    public void EndCheck()
    {
        // The main guide takes precedence: while it is active, the sub guide is not ended here
        // even if it is also running.
        if (MainMng.IsActivate == true)
        {
            // The main guide can end only in these five scenes; in any other scene this call
            // leaves it running.
            switch (GlobalBase<GameMain>.Instance.CurrentScene)
            {
                case GameMain.SCENE.LOBBY:
                case GameMain.SCENE.AVATARMANAGEMENT:
                case GameMain.SCENE.DECK:
                case GameMain.SCENE.GACHA_SHOP:
                case GameMain.SCENE.WORLD_MAP:
                    {
                        MainMng.EndCheck();
                    }
                    break;
            }
        }
        else if (SubMng.IsActivate == true)
        {
            // The sub guide ends only from the lobby scene.
            if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.LOBBY)
            {
                SubMng.SetEnd();
            }
        }
    }

    public void GatherEnd(int bldg_idx)
    {
        // Gated on either manager being active, but the event is forwarded only to the main
        // manager.
        if (IsActivate == false)
        {
            return;
        }

        MainMng.GatherEnd(bldg_idx);
    }

    #region Lime
    public void RefreshLobby()
    {
        // The main quest display is refreshed only when the lobby UI exists and is active;
        // otherwise nothing happens.
        UILobby lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
        if (lobby != null && lobby.IsActivate == true)
        {
            lobby.UpdateMainQuest();
        }
    }
    #endregion

    public void CheckAllComponents()
    {
        // Applies CheckGuideComponent to each registered component in registration order.
        for (int i = 0; i < m_lstGuideComponent.Count; i++)
        {
            CheckGuideComponent(m_lstGuideComponent[i]);
        }
    }

    public void CheckGuideComponent(UI_Guide.IGuide component)
    {
        // With no guide running, every component is hidden.
        if (IsActivate == false)
        {
            component.SetActive(false);
            return;
        }

        TableGuide.Data[] table_datas = null;

        // Only the main guide supplies table rows. When just the sub guide is active, table_datas
        // stays null and the component is hidden.
        if (MainMng.IsActivate == true)
        {
            table_datas = SingletonBase<TableManager>.Instance.Get<TableGuide>().GetGroupData(MainMng.GuideIdx);
        }
        
        bool on = false;
        if (table_datas != null)
        {
            // on is reassigned for every row whose start condition passes, so the outcome comes
            // from the last such row. Example: rows A and B both pass, A's marks match and B's do
            // not, so the component ends up off.
            for (int i = 0; i < table_datas.Length; i++)
            {
                // Uses the synchronous static check, so types that can need a network load are
                // judged on whatever data is already cached.
                bool check = CheckType(table_datas[i].start_data);

                if (check == true)
                {
                    // mark_2 is tried only when mark_1 gives false, because || short-circuits.
                    // This matters because ENTER and CLOSE marks write their value into the
                    // component.
                    on = IsOn(table_datas[i].mark_1, component) || IsOn(table_datas[i].mark_2, component);
                }
            }
        }

        component.SetActive(on);
    }

    /// <summary>
    /// A mark lights a component only when its mark type equals the component's. NONE never lights.
    /// ENTER and CLOSE always light and push the table's mark value into the component. Any other
    /// type lights only when the table value equals the component's current value.
    /// </summary>
    bool IsOn(TableGuide.MarkData mark_data, UI_Guide.IGuide component)
    {
        bool on = false;
        if (mark_data.mark_type == component.GetMarkType())
        {
            switch (mark_data.mark_type)
            {
                case TableGuide.MarkData.EMark_Type.NONE:
                    {

                    }
                    break;
                case TableGuide.MarkData.EMark_Type.ENTER:
                case TableGuide.MarkData.EMark_Type.CLOSE:
                    {
                        component.SetMarkValue(mark_data.mark_value);
                        on = true;
                    }
                    break;
                default:
                    {
                        if (mark_data.mark_value == component.GetMarkValue())
                        {
                            on = true;
                        }
                    }
                    break;
            }

        }

        return on;
    }

    public void CheckType(Action<bool> callback, Guide.ECheck_Type check_type, params object[] args)
    {
        int target_idx = 0, num = 0;
        // args[0] becomes target_idx and args[1] the value passed as the third CheckData argument.
        // Both default to 0 when missing, and each must be a boxed int or the cast throws
        // InvalidCastException; further args are ignored.
        if(args.Length > 0) { target_idx = (int)args[0]; }
        if (args.Length > 1) { num = (int)args[1]; }

        CheckType(callback, new Guide.CheckData(check_type, target_idx, num));
    }

    public void CheckType(Action<bool> callback, Guide.CheckData check_data)
    {
        // Stored before the load check because Response_CheckType reads these fields instead of
        // receiving the request.
        callbackCheckType = callback;
        callbackCheckData = check_data;

        // When a load was started, Response_CheckType was handed over as its callback and runs
        // later. Otherwise the answer is produced now by calling the handler directly with no JSON
        // and error code 0.
        bool wait = CheckType_NeedNetwork(callbackCheckData);

        if (wait == false)
        {
            Response_CheckType(null, 0);
        }
    }

    bool CheckType_NeedNetwork(Guide.CheckData t_data)
    {
        bool result = false;
        // Only DAILY_Play and QUEST_CompleteCheck may ask for a load, and every other type returns
        // false. The returned flag comes from the manager call and decides whether CheckType
        // waits.
        switch (t_data.check_type)
        {
            case Guide.ECheck_Type.DAILY_Play:
                {
                    result = GlobalBase<DungeonManager>.Instance.GetDaily_LoadInfo(Response_CheckType);
                }
                break;
            case Guide.ECheck_Type.QUEST_CompleteCheck:
                {
                    result = SingletonBase<QuestManager>.Instance.GetQuest_LoadInfo(t_data.target_idx, Response_CheckType);
                }
                break;
        }

        return result;
    }

    void Response_CheckType(LitJson.JsonData jsonData, int errorCode)
    {
        // jsonData and errorCode are not read; the answer is recomputed from the stored check data
        // through the static CheckType. With no stored callback, nobody is answered.
        if (callbackCheckType != null)
        {
            callbackCheckType(CheckType(callbackCheckData));
        }
    }

    public static bool CheckType(Guide.ECheck_Type check_type, params object[] args)
    {
        // Same argument unpacking as the callback overload, but evaluates at once and returns the
        // result.
        int target_idx = 0, num = 0;
        if (args.Length > 0) { target_idx = (int)args[0]; }
        if (args.Length > 1) { num = (int)args[1]; }

        return CheckType(new Guide.CheckData(check_type, target_idx, num));
    }

    public static bool CheckType(Guide.CheckData t_data)
    {
        // Each case leaves check false unless its condition passes. Under cases test that a level
        // or count is at most value, and Over cases that it is at least value, so both are true on
        // equality. target_idx names the subject; in several unit cases 0 and -1 carry special
        // meanings.
        bool check = false;

        Guide.ECheck_Type check_type = t_data.check_type;
        int target_idx = t_data.target_idx;
        int value = t_data.check_value;

        switch (check_type)
        {
            case Guide.ECheck_Type.USER_MapLevelUnder:
                {
                    // Example: value 5 with map level 3 gives true, and map level 6 gives false.
                    check = value >= GlobalBase<UserDataManager>.Instance.users.Town_Map_Level;
                }
                break;
            case Guide.ECheck_Type.USER_MapLevelOver:
                {
                    check = value <= GlobalBase<UserDataManager>.Instance.users.Town_Map_Level;
                }
                break;
            case Guide.ECheck_Type.STAGE_Clear:
                {
                    // Here value holds the stage key, not a threshold. A stage counts as cleared
                    // when it has at least one star, and an unknown stage stays false.
                    if (GlobalBase<UserDataManager>.Instance.users_stage.ContainsKey(value) == true)
                    {
                        check = GlobalBase<UserDataManager>.Instance.users_stage[value].Star > 0;
                    }
                }
                break;
			case Guide.ECheck_Type.STAGE_ClearNot:
				{
					// Opposite of STAGE_Clear, except that a stage with no record counts as not
					// cleared and gives true.
					if (GlobalBase<UserDataManager>.Instance.users_stage.ContainsKey(value) == true)
					{ check = GlobalBase<UserDataManager>.Instance.users_stage[value].Star == 0; }
					else
					{ check = true; }
				}
				break;
			case Guide.ECheck_Type.BLDG_CanLevelUp:
                {
                    // True when any owned building of type target_idx can be upgraded now;
                    // target_idx 0 gives false. The level table is indexed by current level, so a
                    // building at level 2 reads the row at index 2 as its next step.
                    if (target_idx != 0)
                    {
                        List<UserDataManager.Users_Bldg> bldg_list = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(target_idx);
                        TableBuildingLevel.Data[] tb_bldg_level = SingletonBase<TableManager>.Instance.Get<TableBuildingLevel>().GetData(target_idx);
                        TableBuildingLevel.Data tb_level_next = null;

                        for (int i = 0; i < bldg_list.Count; i++)
                        {
                            tb_level_next = null;

                            int build_lv = bldg_list[i].Bldg_Level;
                            if (tb_bldg_level.Length > build_lv)
                            {
                                tb_level_next = tb_bldg_level[build_lv];
                            }

                            //다음 레벨이 없거나.
                            if (tb_level_next == null) { continue; }
                            if (tb_level_next.bldg_level_next <= 0) { continue; }

                            //업그레이드 중이거나.
                            if (bldg_list[i].Status != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_IDLE) { continue; }

                            //재화가 모자라거나.
                            if (tb_level_next.need_gold > GlobalBase<UserDataManager>.Instance.users.Gold ||
                                tb_level_next.need_lime > GlobalBase<UserDataManager>.Instance.users.Lime) { continue; }

                            //조건을 만족하지 않은 경우.
                            TableBuilding.Data need_condition = SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(tb_level_next.need_bldg_idx);
                            // A null lookup means the next level needs no other building.
                            // Otherwise, any owned building of the needed type at or above
                            // need_bldg_level satisfies the requirement.
                            if (need_condition == null) { check = true; }
                            else
                            {
                                List<UserDataManager.Users_Bldg> condition_bldg = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(tb_level_next.need_bldg_idx);

                                for (int condition_i = 0; condition_i < condition_bldg.Count; condition_i++)
                                {
                                    if (tb_level_next.need_bldg_level <= condition_bldg[condition_i].Bldg_Level) { check = true; }

                                    if (check == true) { break; }
                                }
                            }

                            // check is not reset between buildings, so once one building passes
                            // the search ends with true.
                            if (check == true) { break; }
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.BLDG_LevelUnder:
                {
                    // Passes when at least one building of type target_idx is at level value or
                    // lower; target_idx 0 gives false.
                    if (target_idx != 0)
                    {
                        List<UserDataManager.Users_Bldg> bldg_list = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(target_idx);
                        for (int i = 0; i < bldg_list.Count; i++)
                        {
                            if (value >= bldg_list[i].Bldg_Level)
                            {
                                check = true;
                                break;
                            }
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.BLDG_LevelOver:
                {
                    // Passes when at least one building of type target_idx is at level value or
                    // higher; target_idx 0 gives false.
                    if (target_idx != 0)
                    {
                        List<UserDataManager.Users_Bldg> bldg_list = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(target_idx);
                        for (int i = 0; i < bldg_list.Count; i++)
                        {
                            if (value <= bldg_list[i].Bldg_Level)
                            {
                                check = true;
                                break;
                            }
                        }
                    }
                }

                break;
            case Guide.ECheck_Type.BLDG_CountUnder:
                {
                    // Counts every entry of the type, including level 0 ones. Example: value 2
                    // with three entries gives false.
                    List<UserDataManager.Users_Bldg> bldg_list = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(target_idx);
                    check = value >= bldg_list.Count;
                }
                break;
            case Guide.ECheck_Type.BLDG_CountOver:
                {
                    // Unlike CountUnder, only entries above level 0 are counted. Example: levels
                    // 0, 1 and 3 count as 2, so value 2 gives true.
                    int build_cnt = 0;
                    List<UserDataManager.Users_Bldg> bldg_list = GlobalBase<UserDataManager>.Instance.GetUserBuildingDatas(target_idx);
                    for (int i = 0; i < bldg_list.Count; i++)
                    {
                        if (bldg_list[i].Bldg_Level > 0)
                        {
                            build_cnt++;
                        }
                    }
                    check = value <= build_cnt;
                }
                break;
            case Guide.ECheck_Type.BLDG_GroupCountUnder:
                {
                    // Counts owned buildings whose table row has group_idx equal to target_idx,
                    // over a copy of the building dictionary's values. data is used without a null
                    // test, so every owned Bldg_IDX needs a table row.
                    int build_cnt = 0;
                    TableBuilding tb_bldg = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
                    TableBuilding.Data data;
                    List<UserDataManager.Users_Bldg> bldg_list = new List<UserDataManager.Users_Bldg>(GlobalBase<UserDataManager>.Instance.users_bldgs.Values);
                    for (int i = 0; i < bldg_list.Count; i++)
                    {
                        data = tb_bldg.GetData(bldg_list[i].Bldg_IDX);
                        if (target_idx == data.group_idx)
                        {
                            build_cnt++;
                        }
                    }
                    check = value >= build_cnt;
                }
                break;
            case Guide.ECheck_Type.BLDG_GroupCountOver:
                {
                    // Same count as GroupCountUnder, compared the other way.
                    int build_cnt = 0;
                    TableBuilding tb_bldg = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
                    TableBuilding.Data data;
                    List<UserDataManager.Users_Bldg> bldg_list = new List<UserDataManager.Users_Bldg>(GlobalBase<UserDataManager>.Instance.users_bldgs.Values);
                    for (int i = 0; i < bldg_list.Count; i++)
                    {
                        data = tb_bldg.GetData(bldg_list[i].Bldg_IDX);
                        if (target_idx == data.group_idx)
                        {
                            build_cnt++;
                        }
                    }
                    check = value <= build_cnt;
                }
                break;
            case Guide.ECheck_Type.BLDG_Select:
                {
                    // True only when the lobby is active and the building object selected in it
                    // reports target_idx from Get_Idx.
                    UILobby lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
                    if (lobby != null && lobby.IsActivate == true)
                    {
                        int select_idx = lobby.selectedUsersBldgIdx;
                        ObjectBuilding obj_building = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(select_idx);
                        if (obj_building != null)
                        {
                            if (obj_building.Get_Idx() == target_idx)
                            {
                                check = true;
                            }
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.BLDG_Construct:
                {
					// Scans the live building objects rather than user data, looking for one whose
					// Get_Idx equals target_idx and whose state is construct.
					ObjectBuilding[] objArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
					for (int i = 0; i < objArray.Length; i++)
					{
						if (objArray[i].Get_Idx() == target_idx
							&& objArray[i].State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_CONSTRUCT)
						{
							check = true;
							break;
						}
					}
                }
                break;
            case Guide.ECheck_Type.BLDG_Upgrading:
                {
					// Same scan as BLDG_Construct, but for the upgrade state.
					ObjectBuilding[] objArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
					for (int i = 0; i < objArray.Length; i++)
					{
						if (objArray[i].Get_Idx() == target_idx
							&& objArray[i].State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE)
						{
							check = true;
							break;
						}
					}
                }
                break;
            case Guide.ECheck_Type.BLDG_Gather:
                {
                    // Same scan, but passes when the matching object's gather indicator is shown.
                    ObjectBuilding[] objArray = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                    for (int i = 0; i < objArray.Length; i++)
                    {
                        if (objArray[i].Get_Idx() == target_idx
                            && objArray[i].IsShowGather() == true)
                        {
                            check = true;
                            break;
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.AVATAR_CanLevelUp:
                {
                    // target_idx -1 checks every owned avatar, any other non-zero value checks the
                    // avatar with that key, and 0 checks the selected avatar. Each passes when the
                    // Lime cost in the level row for the avatar's current level is within the
                    // player's Lime.
                    if (target_idx == -1)
                    {
                        TableLevel tb_level = SingletonBase<TableManager>.Instance.Get<TableLevel>();
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
						{
							TableLevel.Data level_now = tb_level.GetData(item.Value.Unit_Level);

							if (level_now.avatar_need_lime <= GlobalBase<UserDataManager>.Instance.users.Lime)
                            {
                                check = true;
                            }

                            if (check == true)
                            {
                                break;
                            }
                        }
                    }
                    else if (target_idx != 0)
                    {
                        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(target_idx) == true)
                        {
                            UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.users_avatars[target_idx];
                            if (users_avatar != null)
                            {
                                TableLevel.Data level_now = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(users_avatar.Unit_Level);
                                check = level_now.avatar_need_lime <= GlobalBase<UserDataManager>.Instance.users.Lime;
                            }
                        }
                    }
                    else
                    {
                        UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
                        if (users_avatar != null)
                        {
                            TableLevel.Data level_now = SingletonBase<TableManager>.Instance.Get<TableLevel>().GetData(users_avatar.Unit_Level);

                            check = level_now.avatar_need_lime <= GlobalBase<UserDataManager>.Instance.users.Lime;
                        }
                    }
                }
                break;
			case Guide.ECheck_Type.AVATAR_LevelUnder:
				{
					TableUnit tb_avatar = SingletonBase<TableManager>.Instance.Get<TableUnit>();

					// A non-zero target_idx checks that avatar, and a missing avatar gives false.
					// With 0, the case passes when any owned avatar is at level value or lower.
					if (target_idx != 0)
					{
						UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.GetAvatar(target_idx);
						if (users_avatar != null)
						{
							check = value >= users_avatar.Unit_Level;
						}
					}
					else
					{
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
						{
							UserDataManager.Users_Avatar users_avatar = item.Value;
							if (users_avatar != null)
							{
								check = value >= users_avatar.Unit_Level;
							}

							if (check == true)
							{
								break;
							}
						}
					}
				}
				break;
			case Guide.ECheck_Type.AVATAR_LevelOver:
				{
					TableUnit tb_avatar = SingletonBase<TableManager>.Instance.Get<TableUnit>();

					// A non-zero target_idx checks that avatar. With 0, the case passes when any
					// owned avatar is at level value or higher.
					if (target_idx != 0)
					{
						UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.GetAvatar(target_idx);
						if (users_avatar != null)
						{
							check = value <= users_avatar.Unit_Level;
						}
					}
					else
					{
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
						{
							UserDataManager.Users_Avatar users_avatar = item.Value;
							if (users_avatar != null)
							{
								check = value <= users_avatar.Unit_Level;
							}

							if (check == true)
							{
								break;
							}
						}
					}
				}
				break;
			case Guide.ECheck_Type.AVATAR_SkillLevelUnder:
                {
                    // users_avatar_skills is a nested dictionary. With a non-zero target_idx, the
                    // first inner entry whose key equals target_idx decides and returns at once,
                    // and no match leaves false. With 0, any skill at level value or lower returns
                    // true.
                    if (target_idx != 0)
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatar_skills)
                        {
                            foreach (var item2 in item.Value)
                            {
                                if (item2.Key == target_idx)
                                {
                                    return value >= item2.Value.Skill_Level;

                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatar_skills)
                        {
                            foreach (var item2 in item.Value)
                            {
                                check = value >= item2.Value.Skill_Level;

                                if (check == true) { return check; }
                            }
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.AVATAR_SkillLevelOver:
                {
                    // Mirror of the Under case: the first inner key matching target_idx decides,
                    // or with 0, any skill at level value or higher returns true.
                    if (target_idx != 0)
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatar_skills)
                        {
                            foreach (var item2 in item.Value)
                            {
                                if (item2.Key == target_idx)
                                {
                                    return value <= item2.Value.Skill_Level;

                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatar_skills)
                        {
                            foreach (var item2 in item.Value)
                            {
                                check = value <= item2.Value.Skill_Level;

                                if (check == true) { return check; }

                            }
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.AVATAR_SetDefence:
                {
                    TableBuilding tb_building = SingletonBase<TableManager>.Instance.Get<TableBuilding>();
					// Only the first ARMY-type building met in dictionary order decides: true when
					// its Save_Data is non-zero. With no such building, the result is false.
					foreach (var item in GlobalBase<UserDataManager>.Instance.users_bldgs)
					{
						TableBuilding.Data building_data = tb_building.GetData(item.Value.Bldg_IDX);
						if (building_data.bldg_type == Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY)
						{
							check = item.Value.Save_Data != 0;
							break;
						}
					}
                }
                break;
            case Guide.ECheck_Type.AVATAR_Skill_CanLevelUp:
                {
                    // Same target_idx convention as AVATAR_CanLevelUp; an avatar passes when it
                    // has at least one skill point.
                    if (target_idx == -1)
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
                        {
                            check = item.Value.Skill_Point > 0;
                            if (check == true)
                            {
                                break;
                            }
                        }
                    }
                    else if (target_idx != 0)
                    {
                        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(target_idx) == true)
                        {
                            UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.users_avatars[target_idx];
                            if (users_avatar != null)
                            {
                                check = users_avatar.Skill_Point > 0;
                            }
                        }
                    }
                    else
                    {
                        UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
                        if (users_avatar != null)
                        {
                            check = users_avatar.Skill_Point > 0;
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.AVATAR_NeedHeal:
                {
                    // Same target_idx convention; an avatar passes when its current HP is below
                    // its maximum.
                    if (target_idx == -1)
                    {
                        foreach (var item in GlobalBase<UserDataManager>.Instance.users_avatars)
                        {
                            check = item.Value.NowHP < item.Value.MaxHP;
                            if (check == true)
                            {
                                break;
                            }
                        }
                    }
                    else if (target_idx != 0)
                    {
                        if (GlobalBase<UserDataManager>.Instance.users_avatars.ContainsKey(target_idx) == true)
                        {
                            UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.users_avatars[target_idx];
                            if (users_avatar != null)
                            {
                                check = users_avatar.NowHP < users_avatar.MaxHP;
                            }
                        }
                    }
                    else
                    {
                        UserDataManager.Users_Avatar users_avatar = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar();
                        if (users_avatar != null)
                        {
                            check = users_avatar.NowHP < users_avatar.MaxHP;
                        }
                    }
                }
                break;
            case Guide.ECheck_Type.MINION_CanLevelUp:
                {
                    TableUnit tb_minion = SingletonBase<TableManager>.Instance.Get<TableUnit>();
                    TableLevel tb_level = SingletonBase<TableManager>.Instance.Get<TableLevel>();
                    // A minion passes when it is below its table's unit_level_max and its Unit_EXP
                    // reaches the requirement from minion_need_cnt, at its rarity index, in the
                    // level row for its current level. Example: rarity index 2 with counts {5, 8,
                    // 12} needs 12. target_idx 0 checks every minion.
                    if (target_idx != 0)
                    {
                        UserDataManager.Users_Minion users_minion = GlobalBase<UserDataManager>.Instance.GetMinion(target_idx);

                        if (users_minion != null)
                        {
                            TableUnit.Data minion_data = tb_minion.GetData(users_minion.Unit_IDX);

                            if (minion_data != null && users_minion.Unit_Level < minion_data.unit_level_max)
                            {
                                TableLevel.Data level_data = tb_level.GetData(users_minion.Unit_Level);

                                int u_exp = users_minion.Unit_EXP;
                                int need_exp = level_data.minion_need_cnt[(int)minion_data.rarity];

                                check = u_exp >= need_exp;
                            }
                        }
                    }
                    else
                    {
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_minions)
						{
							UserDataManager.Users_Minion users_minion = item.Value;
							if (users_minion != null)
							{
								TableUnit.Data minion_data = tb_minion.GetData(users_minion.Unit_IDX);

								if (minion_data != null && users_minion.Unit_Level < minion_data.unit_level_max)
								{
									TableLevel.Data level_data = tb_level.GetData(users_minion.Unit_Level);

									int u_exp = users_minion.Unit_EXP;
									int need_exp = level_data.minion_need_cnt[(int)minion_data.rarity];

									check = u_exp >= need_exp;
								}
							}

							if (check == true)
							{
								break;
							}
						}
                    }
                }
                break;
			case Guide.ECheck_Type.MINION_LevelUnder:
				{
					TableUnit tb_minion = SingletonBase<TableManager>.Instance.Get<TableUnit>();
					// A non-zero target_idx checks that minion. With 0, the case passes when any
					// minion is at level value or lower.
					if (target_idx != 0)
					{
						UserDataManager.Users_Minion users_minion = GlobalBase<UserDataManager>.Instance.GetMinion(target_idx);

						if (users_minion != null)
						{
							check = value >= users_minion.Unit_Level;
						}
					}
					else
					{
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_minions)
						{
							UserDataManager.Users_Minion users_minion = item.Value;
							if (users_minion != null)
							{
								check = value >= users_minion.Unit_Level;
							}

							if (check == true)
							{
								break;
							}
						}
					}
				}
				break;
			case Guide.ECheck_Type.MINION_LevelOver:
				{
					TableUnit tb_minion = SingletonBase<TableManager>.Instance.Get<TableUnit>();
					// A non-zero target_idx checks that minion. With 0, the case passes when any
					// minion is at level value or higher.
					if (target_idx != 0)
					{
						UserDataManager.Users_Minion users_minion = GlobalBase<UserDataManager>.Instance.GetMinion(target_idx);

						if (users_minion != null)
						{
							check = value <= users_minion.Unit_Level;
						}
					}
					else
					{
						foreach (var item in GlobalBase<UserDataManager>.Instance.users_minions)
						{
							UserDataManager.Users_Minion users_minion = item.Value;
							if (users_minion != null)
							{
								check = value <= users_minion.Unit_Level;
							}

							if (check == true)
							{
								break;
							}
						}
					}
				}
				break;
			case Guide.ECheck_Type.MINION_NewCollect:
                {
                    check = GlobalBase<UserDataManager>.Instance.CheckMinion_NewColleck(target_idx);
                }
                break;
            case Guide.ECheck_Type.MINION_CanCompose:
                {
                    check = GlobalBase<UserDataManager>.Instance.CheckComposable();
                }
                break;
            case Guide.ECheck_Type.WORLDMAP_PVP_Open:
                {
                    // These _Open cases are true only while the named UI exists and is active; a
                    // missing UI gives false.
                    UIBase pvp_lobby = SingletonBase<UIManager>.Instance.Get<UIPVP_Lobby>();
                    if (pvp_lobby != null)
                    {
                        check = pvp_lobby.IsActivate;
                    }
                }
                break;
            case Guide.ECheck_Type.DAILY_Play:
                {
                    // Reads cached daily data. The instance CheckType asks DungeonManager to load
                    // it first, and answers once that load reports back.
                    check = GlobalBase<DungeonManager>.Instance.GetDaily_IsCanFirstPlay();
                }
                break;
            case Guide.ECheck_Type.CLAN_Open:
                {
                    check = GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.CLAN;
                }
                break;
            case Guide.ECheck_Type.MAIL_Open:
                {
                    UIBase mail_box = SingletonBase<UIManager>.Instance.Get<UIMailBox>();
                    if (mail_box != null)
                    {
                        check = mail_box.IsActivate;
                    }
                }
                break;
            case Guide.ECheck_Type.MAIL_GetReward:
                {
                    check = SingletonBase<GiftManager>.Instance.GiftCount > 0;
                }
                break;
            case Guide.ECheck_Type.QUEST_Open:
                {
                    UIBase quest_manager = SingletonBase<UIManager>.Instance.Get<UIQuestManager>();
                    if (quest_manager != null)
                    {
                        check = quest_manager.IsActivate;
                    }
                }
                break;
            case Guide.ECheck_Type.QUEST_GetReward:
                {
                    check = SingletonBase<QuestManager>.Instance.QuestCount > 0;
                }
                break;
            case Guide.ECheck_Type.QUEST_CompleteCheck:
                {
                    // Inverted: true while quest target_idx is not yet complete.
                    check = !SingletonBase<QuestManager>.Instance.GetQuest_IsComplete(target_idx);
                }
                break;
            case Guide.ECheck_Type.FRIEND_Open:
                {
                    UIBase friend_manager = SingletonBase<UIManager>.Instance.Get<UIFriendManager>();
                    if (friend_manager != null)
                    {
                        check = friend_manager.IsActivate;
                    }
                }
                break;
            case Guide.ECheck_Type.FRIEND_Request:
                {
                    check = GlobalBase<SocialManager>.Instance.Friend_Receive_Cnt > 0;
                }
                break;
            case Guide.ECheck_Type.BATTLERECORD_Open:
                {
                    UIBase record_manager = SingletonBase<UIManager>.Instance.Get<UIBattleRecord_Manager>();
                    if (record_manager != null)
                    {
                        check = record_manager.IsActivate;
                    }
                }
                break;
            case Guide.ECheck_Type.BATTLERECORD_NewRecord:
                {
                    // Reads the record count straight from the battle record UI.
                    check = SingletonBase<UIManager>.Instance.Get<UIBattleRecord_Manager>().RecordCount > 0;
                }
                break;
            case Guide.ECheck_Type.GACHA_Free:
                {
                    // Free gacha counts as available once the free end time is at or before server
                    // time; GACHA_FreeOff is its exact complement.
                    check = GlobalBase<UserDataManager>.Instance.users.Minion_Free_End_Time <= GlobalBase<TimeManager>.Instance.ServerTime;
                }
                break;
            case Guide.ECheck_Type.GACHA_FreeOff:
                {
                    check = GlobalBase<UserDataManager>.Instance.users.Minion_Free_End_Time > GlobalBase<TimeManager>.Instance.ServerTime;
                }
                break;
        }

        // Check types without a case here fall through to false.
        return check;
    }
}
