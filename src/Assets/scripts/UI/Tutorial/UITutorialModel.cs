/*
 * Runs a table-driven tutorial one step at a time, where each step is a TableTutorial row keyed by
 * server step and client step, and NowTutorial holds the active row. StartTutorial and
 * SetNextTutorial choose a row. SetTutorial(int, int) reports rows that advance server progress
 * before applying them, and the parameterless SetTutorial then acts on the row's condition type:
 * it acts at once, starts a timed coroutine, or shows the viewer pointed at a target. The UI and
 * gameplay hooks in the event region check the active row against what just happened and post a
 * Next event to the controller when it matches. Most hooks first call CheckSubTypeAndNext, which
 * can jump to an alternative client step when the row's secondary condition already holds.
 * SetController must be called before any step runs, because nearly every path goes through
 * Controller and its viewer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using JalroRio;

namespace UITutorial
{
    /// <summary>
    /// Model half of the tutorial controller pair, holding the active step and the rules for moving
    /// past it.
    /// </summary>
    public class UITutorialModel : UIObjectBase, IModel
    {
        #region singleton

        public UITutorialModel() { }

        #endregion

        #region field

        /// <summary>
        /// Cached table reference, filled on first use by the tableTutorial property.
        /// </summary>
        TableTutorial m_tableTutorial = null;
        /// <summary>
        /// Fetches the table from TableManager on first access and reuses it afterwards, so the
        /// model can be built before tables are loaded.
        /// </summary>
        TableTutorial tableTutorial
        {
            get
            {
                if (m_tableTutorial == null) {
                    m_tableTutorial = SingletonBase<TableManager>.Instance.Get<TableTutorial>();
                }
                return m_tableTutorial;
            }
        }

        /// <summary>
        /// Row currently being played, or null when no tutorial step is active; most methods below
        /// return early on null.
        /// </summary>
        TableTutorial.Data m_nowTutorial = null;
        public TableTutorial.Data NowTutorial
        {
            get { return m_nowTutorial; }
            set { m_nowTutorial = value; }
        }

        /// <summary>
        /// Set only through SetController; every event post and viewer call depends on it.
        /// </summary>
        IController m_controller = null;
        IController Controller
        {
            get { return m_controller; }
        }

        /// <summary>
        /// Requires the controller to be a UITutorialManager, since the cast throws otherwise; in
        /// test mode server requests are bypassed.
        /// </summary>
        bool IsTest
        {
            get
            {
                return ((UITutorialManager)Controller).IsTest;
            }
        }

        #endregion

        /// <summary>
        /// Must run before StartTutorial or any hook, or Controller dereferences will fail.
        /// </summary>
        public void SetController(IController controller)
        {
            m_controller = controller;
        }

        /// <summary>
        /// Clears the active row so later hooks see no tutorial and return early.
        /// </summary>
        public override void Release()
        {
            NowTutorial = null;
        }

        #region Public

        /// <summary>
        /// Read live from user data, so it reflects the server after UpdateData runs in the
        /// response handlers.
        /// </summary>
        public int TutorialStep
        {
            get { return GlobalBase<UserDataManager>.Instance.tutorial_step; }
        }

        /// <summary>
        /// A group is playable only if it is not behind the user's saved progress and exists in the
        /// table; for example, with TutorialStep 3, group 5 passes if present and group 2 fails.
        /// </summary>
        public bool CheckTutorial(int group)
        {
            return group >= TutorialStep && tableTutorial.IsContainsKey(group);
        }

        /// <summary>
        /// Enters a group at its first row; a group with no rows ends the tutorial through
        /// EndTutorial, which may chain to another group.
        /// </summary>
        public void StartTutorial(int group)
        {
            TableTutorial.Data first_data = tableTutorial.GetGroupFirstData(group);
            if (first_data == null) {
                EndTutorial();
            }
            else {
                SetTutorial(first_data.server_step, first_data.client_step);
            }
        }

        /// <summary>
        /// Moves to the row named by client_step_next within the same server step; with no active
        /// row it ends the tutorial instead.
        /// </summary>
        public void SetNextTutorial()
        {
            if (NowTutorial == null) {
                EndTutorial();
            }
            else {
                SetTutorial(NowTutorial.server_step, NowTutorial.client_step_next);
            }
        }

        /// <summary>
        /// Looks up a row, and a missing row ends the tutorial, so a table step pointing nowhere
        /// acts as the end of the group. A row whose server_step differs from server_step_next
        /// marks a progress checkpoint: it logs a first-time event tagged with the server step and
        /// must be confirmed by the server, or set locally in test mode, before it plays. Other
        /// rows play immediately.
        /// </summary>
        void SetTutorial(int server_step, int client_step)
        {
            TableTutorial.Data data = tableTutorial.GetData(server_step, client_step);
            if (data == null) {
                EndTutorial();
            }
            else {
                NowTutorial = data;
                if (NowTutorial.server_step != NowTutorial.server_step_next) {
                    ThirdPartySDKManager.Instance.FIrstTime(string.Format("F_TUTORIAL_{0}", data.server_step));
                    RequestTutorialUpdate(data.idx);
                }
                else {
                    SetTutorial();
                }
            }
        }

        /// <summary>
        /// Closes the viewer first so no highlight lingers. If the last row's server_step_next
        /// names a valid group, play continues there; otherwise the whole tutorial is broken off.
        /// </summary>
        void EndTutorial()
        {
            ((UITutorialViewer)Controller.Viewer()).UIClose();

            if (NowTutorial != null && CheckTutorial(NowTutorial.server_step_next)) {
                StartTutorial(NowTutorial.server_step_next);
            }
            else {
                UITutorialManager.BreakTutorial();
            }
        }

        /// <summary>
        /// Applies the active row, and requires NowTutorial to be set. Pending coroutines from the
        /// previous row are stopped so a late Next from a wait or spawn cannot skip this row. Cases
        /// that return handle the row without showing the viewer; cases that break fall through to
        /// targeting the viewer and clearing the pending event.
        /// </summary>
        void SetTutorial()
        {
            if (NowTutorial == null) {
                return;
            }

            StopAllCoroutines();
            ((UITutorialViewer)Controller.Viewer()).UIClose();
            // A row flagged t_time_stop pauses game time with timeScale 0; every other row
            // restores normal speed.
            Time.timeScale = NowTutorial.t_data.t_time_stop ? 0 : 1;

            // Jumps straight to the alternative client step if its condition already holds, so
            // nothing from this row runs.
            if (CheckSubTypeAndNext()) {
                return;
            }

            switch (NowTutorial.t_data.t_type)
            {
                case TableTutorial.ConditionData.T_Type.BREAK_TUTORIAL:
                    {
                        UITutorialManager.BreakTutorial();
                        return;
                    }

                // ConvertScene returns PATCH for unknown names, so an unmapped sub type skips this
                // block and falls through to showing the viewer. When the scene is already
                // current, EndLoadScene runs directly, because no scene load will arrive to
                // trigger it.
                case TableTutorial.ConditionData.T_Type.SCENE:
                    {
                        GameMain.SCENE scene = ConvertScene(NowTutorial.t_data.t_sub_type);
                        if (scene != GameMain.SCENE.PATCH) {
                            Controller.RemoveEvent();
                            if (GlobalBase<GameMain>.Instance.CurrentScene != scene) {
                                // The PVP sub type maps to the world map scene and needs the
                                // battle type passed as a scene argument.
                                if (NowTutorial.t_data.t_sub_type == "PVP") {
                                    GlobalBase<GameMain>.Instance.ChangeScene(scene, new object[]{ Global.EBATTLE_TYPE.PVP });
                                }
                                else {
                                    GlobalBase<GameMain>.Instance.ChangeScene(scene);
                                }
                            }
                            else {
                                EndLoadScene();
                            }
                            return;
                        }
                    }
                    break;

                // Checks, rather than changes, the scene: being in any other scene aborts the
                // whole tutorial.
                case TableTutorial.ConditionData.T_Type.SCENE_CHECK:
                    {
                        GameMain.SCENE scene = ConvertScene(NowTutorial.t_data.t_sub_type);
                        if (scene != GameMain.SCENE.PATCH) {
                            if (GlobalBase<GameMain>.Instance.CurrentScene != scene) {
                                UITutorialManager.BreakTutorial();
                            }
                            else {
                                Controller.RemoveEvent();
                                EndLoadScene();
                            }
                            return;
                        }
                    }
                    break;

                // If the page named by the sub type is already open, the step proceeds at once
                // through EndLoadPage. Otherwise, "Cloud" opens the loading UI itself, and other
                // pages with an alternative client step jump there. In every remaining case the
                // viewer is shown and waits for EndLoadPage.
                case TableTutorial.ConditionData.T_Type.LOAD:
                    {
                        if (CheckPageOpen(NowTutorial.t_data)) {
                            Controller.RemoveEvent();
                            EndLoadPage();
                            return;
                        }
                        if (NowTutorial.t_data.t_sub_type == "Cloud") {
                            SingletonBase<UIManager>.Instance.Activate<UILoading>(true);
                        }
                        else if (NowTutorial.t_data.t_check_client_step_next != 0) {
                            SetTutorial(NowTutorial.server_step, NowTutorial.t_data.t_check_client_step_next);
                        }
                    }
                    break;

                // The condition is in milliseconds; for example, "1500" waits 1.5 seconds. A
                // missing or unparsable value gives a zero wait, and the coroutine still posts
                // Next. The viewer is also shown during the wait.
                case TableTutorial.ConditionData.T_Type.WAIT_TIME:
                    {
                        int time = 0;
                        if (!string.IsNullOrEmpty(NowTutorial.t_data.t_sub_type_condition)) {
                            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out time);
                        }
                        StartCoroutine(Coroutine_WaitTime(time * 0.001f));
                    }
                    break;

                // When the condition holds, play jumps to the row's alternative client step.
                // Otherwise, a row with a following client step posts Next straight away, and a
                // row without one falls through to show the viewer.
                case TableTutorial.ConditionData.T_Type.CHECK:
                    {
                        bool check = CheckSubType(NowTutorial.t_data);
                        if (check) {
                            SetTutorial(NowTutorial.server_step, NowTutorial.t_data.t_check_client_step_next);
                            return;
                        }
                        if (NowTutorial.client_step_next > 0) {
                            Controller.RemoveEvent();
                            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                            return;
                        }
                    }
                    break;

                // "All" spawns every listed tutorial unit through a coroutine that posts Next when
                // done. Any other sub type spawns the single listed unit at the index given by the
                // condition, if that index is in range, and posts Next immediately even when
                // nothing was spawned.
                case TableTutorial.ConditionData.T_Type.AUTO_SPAWN:
                    {
                        bool next = true;
                        if (NowTutorial.t_data.t_sub_type == "All") {
                            next = false;
                            int wait_time = 0;
                            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out wait_time);
                            StartCoroutine(Coroutine_AutoSpawnAll(wait_time * 0.001f));
                        }
                        else {
                            int index = 0;
                            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out index);
                            if (SingletonBase<UnitManager>.Instance.listTutorialUnit.Count > 0 &&
                                SingletonBase<UnitManager>.Instance.listTutorialUnit.Count > index) {
                                DefenceBattle_Info info = SingletonBase<UnitManager>.Instance.listTutorialUnit[index];
                                SingletonBase<UnitManager>.Instance.Record_NPCUnit(int.Parse(info.Idx), int.Parse(info.Value),
                                    LayerMask.NameToLayer("Offensive"), VVector3.GetVec3(info.SpawnX, 0, info.SpawnZ), null);
                            }
                        }
                        if (next) {
                            Controller.RemoveEvent();
                            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                            return;
                        }
                    }
                    break;

                // Marks every building whose Idx equals the condition as invulnerable, then always
                // advances; an unparsable condition matches Idx 0.
                case TableTutorial.ConditionData.T_Type.INVINCIBLE:
                    {
                        int idx = 0;
                        int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == idx) {
                                array_bldg[i].godMode = true;
                            }
                        }
                        Controller.RemoveEvent();
                        Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                    }
                    return;

                // Turns invulnerability off before the hit so the 999999 damage applies, then
                // always advances.
                case TableTutorial.ConditionData.T_Type.DESTROY:
                    {
                        int idx = 0;
                        int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == idx) {
                                array_bldg[i].godMode = false;
                                array_bldg[i].OnHit(999999, null);
                            }
                        }
                        Controller.RemoveEvent();
                        Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                    }
                    return;

                // If the battle has already stopped, GameFinish runs now, because the finish
                // callback will not come again. Otherwise the viewer is shown until GameFinish is
                // called.
                case TableTutorial.ConditionData.T_Type.GAME_FINISH:
                    {
                        if (GlobalBase<BattleManager>.Instance.isPlayingBattle == false) {
                            Controller.RemoveEvent();
                            GameFinish();
                            return;
                        }
                    }
                    break;
            }

            // GetTarget may return null, in which case the viewer gets no target. Any exception
            // from the viewer is swallowed so that RemoveEvent below still runs.
            Transform target = GetTarget();
            try {
                ((UITutorialViewer)Controller.Viewer()).SetTutorial(target);
            }
            catch { }

            Controller.RemoveEvent();
        }
        #endregion
        
        /// <summary>
        /// Picks what the viewer should point at for the active row, and returns null for row types
        /// with no target.
        /// </summary>
        Transform GetTarget()
        {
            Transform target = null;

            switch (NowTutorial.t_data.t_type)
            {
                case TableTutorial.ConditionData.T_Type.BLDG:
                    {
                        int idx = 0;
                        int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
                        target = GetBLDGTransform(idx);
                    }
                    break;

                case TableTutorial.ConditionData.T_Type.CHECK:
                    {
                        if (NowTutorial.t_data.t_sub_type == "BLDG_Get") {
                            int idx = 0;
                            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
                            target = GetBLDGTransform(idx);
                        }
                        if (NowTutorial.t_data.t_sub_type == "BLDG_Counting") {
                            int idx = 0;
                            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
                            // The condition packs building type and count as type*100+count, so
                            // for example 1203 selects type 12; here the first building of that
                            // type not in the removed state is highlighted.
                            int bldg_type = Mathf.FloorToInt(idx / 100f);
                            ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                            for (byte i = 0; i < array_bldg.Length; i++) {
                                if (array_bldg[i].Get_Idx() == bldg_type && array_bldg[i].State != Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_REMOVE) {
                                    target = array_bldg[i].transform;
                                    break;
                                }
                            }
                        }
                    }
                    break;

                // Every other row type can target a UI slot, numbered by the condition, when the
                // sub type names one; a slot that is not found leaves the target null.
                default:
                    {
                        if (!string.IsNullOrEmpty(NowTutorial.t_data.t_sub_type)) {
                            if (NowTutorial.t_data.t_sub_type == "MINION_Slot") {
                                int slot_number = 0;
                                if (int.TryParse(NowTutorial.t_data.t_sub_type_condition, out slot_number)) {
                                    UIDeckManager ui_deck = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                                    GameObject mslot_obj = ui_deck.m_armyMinion.GetSlotObject(slot_number);
                                    if (mslot_obj != null) {
                                        target = mslot_obj.transform;
                                    }
                                }
                            }
                            else if (NowTutorial.t_data.t_sub_type == "AVATAR_DefenceSlot") {
                                int slot_number = 0;
                                if (int.TryParse(NowTutorial.t_data.t_sub_type_condition, out slot_number)) {
                                    UIArmy_DefenceAvatar ui_avatar = SingletonBase<UIManager>.Instance.Get<UIArmy_DefenceAvatar>();
                                    if (ui_avatar != null) {
                                        GameObject slot = ui_avatar.GetSlot(slot_number);
                                        if (slot != null) {
                                            target = slot.transform;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return target;
        }

        /// <summary>
        /// Prefers the building currently under construction when it matches target_idx, because it
        /// may not be found in the building array; otherwise returns the first matching building in
        /// the array, or null.
        /// </summary>
        public static Transform GetBLDGTransform(int target_idx)
        {
            Transform target = null;
            if (SingletonBase<ObjectManager>.Instance.IsConstruct) {
                ObjectBuilding cons_bldg = JalroRio.UITool.FindComponent<ObjectBuilding>(SingletonBase<ObjectManager>.Instance.ConstructBuilding);
                if (cons_bldg != null && cons_bldg.Get_Idx() == target_idx) {
                    target = cons_bldg.transform;
                }
            }

            if (target == null) {
                ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                for (int i = 0; i < array_bldg.Length; i++) {
                    if (array_bldg[i].Get_Idx() == target_idx) {
                        target = array_bldg[i].transform;
                        break;
                    }
                }                    
            }
            return target;
        }

        #region page_check

        /// <summary>
        /// Reports whether the UI page named by the row's sub type is open and, for some pages, in
        /// the required sub-state. An unknown sub type or a missing UI returns false.
        /// </summary>
        bool CheckPageOpen(TableTutorial.ConditionData t_data)
        {
            switch (t_data.t_sub_type)
            {
                case "Lobby":
                    {
                        UILobby ui_lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
                        if (ui_lobby != null) {
                            return ui_lobby.IsActivate;
                        }
                    }
                    break;

                // Never reports open. When the recon UI is active, it restarts the wait coroutine
                // for the recon animation's length so Next is posted after the animation,
                // cancelling any earlier coroutine.
                case "Scout":
                    {
                        UITutorialRecon ui_recon = SingletonBase<UIManager>.Instance.Get<UITutorialRecon>();
                        if (ui_recon != null && ui_recon.IsActivate) {
                            StopAllCoroutines();
                            StartCoroutine(Coroutine_WaitTime(ui_recon.GetAnimTime(true)));
                        }
                    }
                    break;

                case "Battle":
                    {
                        UIBattlePVEP_Manager ui_battle = SingletonBase<UIManager>.Instance.Get<UIBattlePVEP_Manager>();
                        if (ui_battle != null) {
                            return ui_battle.IsActivate;
                        }
                    }
                    break;

                // A condition of -1 accepts any category; otherwise the selected category must
                // equal the parsed value, for example "2" needs category 2.
                case "Construct":
                    {
                        UIConstruct_Manager ui = SingletonBase<UIManager>.Instance.Get<UIConstruct_Manager>();
                        if (ui != null) {
                            if (ui.IsActivate) {
                                int category = 0;
                                int.TryParse(t_data.t_sub_type_condition, out category);
                                if (category.Equals(-1)) {
                                    return true;
                                }
                                int ui_category = ui.SelectCategory();
                                return category == ui_category;
                            }
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "LobbyBLDGInfo":
                    {
                        UILobbyDetail_Manager ui = SingletonBase<UIManager>.Instance.Get<UILobbyDetail_Manager>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "MinionManagement":
                    {
                        UIDeckManager ui = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                // Open only when the deck UI is active and on its edit page.
                case "Minion_DeckSetting":
                    {
                        UIDeckManager ui = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                        if (ui != null && ui.IsActivate) {
                            return ui.currPage == UIDeckManager.DeckPage.EDIT;
                        }
                    }
                    break;

                case "Minion_Info":
                    {
                        UIDeckManager ui = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                        if (ui != null && ui.IsActivate) {
                            return ui.m_popupMinion.IsActive;
                        }
                    }
                    break;

                case "Cloud":
                    {
                        UILoading ui = SingletonBase<UIManager>.Instance.Get<UILoading>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "BattleResult":
                    {
                        UIBase ui = SingletonBase<UIManager>.Instance.Get<UIResult_Manager>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "Gacha":
                    {
                        UIBase ui = SingletonBase<UIManager>.Instance.Get<UIGachaShop_Manager>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                // Requires the gacha UI to be active and all of its results to be open.
                case "Gacha_OpenAll":
                    {
                        UIGachaShop_Manager ui = SingletonBase<UIManager>.Instance.Get<UIGachaShop_Manager>();
                        if (ui != null && ui.IsActivate) {
                            return ui.UI.IsAllOpen();
                        }
                    }
                    break;

                case "Clan":
                    {
                        UIBase ui = SingletonBase<UIManager>.Instance.Get<UIClanManager>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "PVP":
                    {
                        UIBase ui = SingletonBase<UIManager>.Instance.Get<UIPVP_Lobby>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;

                case "DefenceAvatar":
                    {
                        UIBase ui = SingletonBase<UIManager>.Instance.Get<UIArmy_DefenceAvatar>();
                        if (ui != null) {
                            return ui.IsActivate;
                        }
                    }
                    break;
            }
            return false;
        }

        #endregion

        #region event

        /// <summary>
        /// Hook for the end of a scene load. It advances only while a scene or scene-check row is
        /// active and the current scene matches the row's target. It is also called directly from
        /// SetTutorial when no load is needed.
        /// </summary>
        public void EndLoadScene()
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.SCENE && 
                NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.SCENE_CHECK) {
                return;
            }

            GameMain.SCENE scene = ConvertScene(NowTutorial.t_data.t_sub_type);
            if (scene == GlobalBase<GameMain>.Instance.CurrentScene) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            }
        }

        /// <summary>
        /// Hook for the end of a page load. It advances only for LOAD rows whose page CheckPageOpen
        /// now reports as open.
        /// </summary>
        public void EndLoadPage()
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.LOAD) {
                return;
            }

            if (CheckPageOpen(NowTutorial.t_data)) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            }
        }

        /// <summary>
        /// Advances when an explanation ends, but only for LOAD rows whose sub type is exactly
        /// "PAGE".
        /// </summary>
        public void EndExplain()
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }

            if (NowTutorial.t_data.t_type == TableTutorial.ConditionData.T_Type.LOAD && 
                NowTutorial.t_data.t_sub_type.Equals("PAGE")) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            }
        }

        /// <summary>
        /// Returns true when there is no tutorial, when the row jumped to its alternative step, or
        /// when a UI_BUTTON row was advanced; it returns false while another kind of row is
        /// waiting.
        /// </summary>
        public bool ClickUIButton()
        {
            if (NowTutorial == null) {
                return true;
            }

            if (CheckSubTypeAndNext()) {
                return true;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.UI_BUTTON) {
                return false;
            }

            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            return true;
        }

        /// <summary>
        /// The row's sub type is a constant name resolved through TableDefineConst into a unit
        /// type. Only a spawn of that type advances the row and returns true. Returns true when no
        /// tutorial is active.
        /// </summary>
        public bool UnitSpwan(Global.DEF_UNIT_TYPE unit_type)
        {
            if (NowTutorial == null) {
                return true;
            }

            if (CheckSubTypeAndNext()) {
                return true;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.SUMMON) {
                return false;
            }

            TableDefineConst tDefineConst = SingletonBase<TableManager>.Instance.Get<TableDefineConst>();
            Global.DEF_UNIT_TYPE type = (Global.DEF_UNIT_TYPE)tDefineConst.GetValue(NowTutorial.t_data.t_sub_type);
            if (type == unit_type) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances a SUMMON_GAUGE row once the reported gauge reaches the parsed threshold; for
        /// example, with "50", values of 50 or more pass, and an unparsable threshold of 0 passes
        /// any non-negative value.
        /// </summary>
        public void SummonValue(int summon_value)
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.SUMMON_GAUGE) {
                return;
            }

            int value = 0;
            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out value);
            if (summon_value >= value) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            }
        }

        /// <summary>
        /// Unlike the other bool hooks, this returns false when no tutorial is active; it returns
        /// true after a jump or after advancing a USE_SKILL row.
        /// </summary>
        public bool UseSkill()
        {
            if (NowTutorial == null) {
                return false;
            }

            if (CheckSubTypeAndNext()) {
                return true;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.USE_SKILL) {
                return false;
            }

            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
            return true;
        }

        /// <summary>
        /// State changes only re-evaluate the alternative-step condition; they never advance the
        /// row by themselves.
        /// </summary>
        public void ChangeBLDGState(ObjectBuilding objectBLDG)
        {
            if (NowTutorial == null) {
                return;
            }

            if (objectBLDG == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }
        }

        /// <summary>
        /// With a null building, it returns whether the active row is a server checkpoint.
        /// Otherwise it advances a BLDG row only when the clicked building's Idx equals the parsed
        /// condition.
        /// </summary>
        public bool ClickBLDG(ObjectBuilding objectBLDG)
        {
            if (NowTutorial == null) {
                return false;
            }

            if (objectBLDG == null) {
                return NowTutorial.server_step != NowTutorial.server_step_next;
            }

            if (CheckSubTypeAndNext()) {
                return true;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.BLDG) {
                return false;
            }

            int idx = 0;
            int.TryParse(NowTutorial.t_data.t_sub_type_condition, out idx);
            if (idx == objectBLDG.Get_Idx()) {
                Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only re-evaluates the alternative-step condition after the minion slots change.
        /// </summary>
        public void ChangeMinionSlot()
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }
        }

        /// <summary>
        /// Advances only GAME_FINISH rows, either from SetTutorial when the battle has already
        /// ended or from the battle-end callback.
        /// </summary>
        public void GameFinish()
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }

            if (NowTutorial.t_data.t_type != TableTutorial.ConditionData.T_Type.GAME_FINISH) {
                return;
            }

            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
        }

        /// <summary>
        /// Only re-evaluates the alternative-step condition after a defence avatar is set.
        /// </summary>
        public void SetDefenceAvatar() 
        {
            if (NowTutorial == null) {
                return;
            }

            if (CheckSubTypeAndNext()) {
                return;
            }
        }

        #endregion

        #region check_func

        /// <summary>
        /// Requires NowTutorial to be non-null, and every caller checks that first. A zero
        /// t_check_client_step_next means the row has no alternative step, so the condition is not
        /// tested.
        /// </summary>
        bool CheckSubTypeAndNext()
        {
            if(NowTutorial.t_data.t_check_client_step_next != 0) {
                bool check = CheckSubType(NowTutorial.t_data);
                if (check) {
                    SetTutorial(NowTutorial.server_step, NowTutorial.t_data.t_check_client_step_next);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates the sub-type condition against current game and user state. The condition
        /// string is parsed once into value, which defaults to 0 when unparsable, and unknown sub
        /// types give false.
        /// </summary>
        bool CheckSubType(TableTutorial.ConditionData t_data)
        {
            bool check = false;
            int value = 0;
            int.TryParse(t_data.t_sub_type_condition, out value);
            switch (t_data.t_sub_type)
            {
                case "BLDG_Get":
                    {
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == value) {
                                check = true;
                                break;
                            }
                        }
                    } break;

                // Decodes type*100+count: for example, 1203 needs at least 3 buildings of type 12
                // in the removed state, and 1200 is always satisfied.
                case "BLDG_Counting":
                    {
                        int bldg_type = Mathf.FloorToInt(value / 100f);
                        byte count = (byte)(value % 100);
                        byte check_count = 0;
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (byte i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == bldg_type && array_bldg[i].State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_REMOVE) {
                                check_count++;
                            }
                        }
                        check = count <= check_count;
                    } break;

                case "BLDG_LevelOver":
                    {
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == value && array_bldg[i].Level > 1) {
                                check = true;
                                break;
                            }
                        }
                    } break;

                case "BLDG_Upgrading":
                    {
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == value && array_bldg[i].State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_UPGRADE) {
                                check = true;
                                break;
                            }
                        }
                    } break;

                // Uses the building selected in the lobby and succeeds only while the lobby is
                // active and that building's Idx equals value.
                case "BLDG_Select":
                    {
                        UILobby ui_lobby = SingletonBase<UIManager>.Instance.Get<UILobby>();
                        if (ui_lobby != null && ui_lobby.IsActivate) {
                            int Idx = ui_lobby.selectedUsersBldgIdx;
                            ObjectBuilding objBuilding = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(Idx);
                            if (objBuilding != null && objBuilding.Get_Idx() == value) {
                                check = true;
                                break;
                            }
                        }
                    } break;

                case "BLDG_Destroy":
                    {
                        ObjectBuilding[] array_bldg = SingletonBase<ObjectManager>.Instance.ObjectBuildingArray;
                        for (int i = 0; i < array_bldg.Length; i++) {
                            if (array_bldg[i].Get_Idx() == value && array_bldg[i].State == Global.DEF_BLDG_STATUS.DEF_BLDG_STATUS_DESTROY) {
                                check = true;
                                break;
                            }
                        }
                    }
                    break;

                // Strictly more selected-deck minions than value, while the Under case below
                // requires strictly fewer.
                case "MINION_EquipCountOver":
                    {
                        UserDataManager.Users_Minion[] arry_Minion = GlobalBase<UserDataManager>.Instance.Get_SelectDeckMinions();
                        check = arry_Minion.Length > value;
                    } break;

                case "MINION_EquipCountUnder":
                    {
                        UserDataManager.Users_Minion[] arry_Minion = GlobalBase<UserDataManager>.Instance.Get_SelectDeckMinions();
                        check = arry_Minion.Length < value;
                    } break;

                // GetUnitIdxInSelectedDeck returning a non-zero result counts as the unit being in
                // the selected deck.
                case "MINION_Equip":
                    {
                        int sort_idx = GlobalBase<UserDataManager>.Instance.GetUnitIdxInSelectedDeck(value);
                        check = sort_idx != 0;
                    } break;

                // Strict comparison, so a value of 5 needs Stage_IDX of 6 or higher.
                case "STAGE_Clear":
                    {
                        check = GlobalBase<UserDataManager>.Instance.users.Stage_IDX > value;
                    } break;

                case "MinionGacha":
                    {
                        check = GlobalBase<UserDataManager>.Instance.users.TutorialMinionGacha;
                    } break;

                // Succeeds when the army building's saved data resolves to a row in the unit
                // table, meaning an avatar has been assigned there.
                case "DefenceAvatar":
                    {
                        ObjectBuilding bldg = SingletonBase<ObjectManager>.Instance.GetObjectBuilding(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_ARMY);
                        if (bldg != null) {
                            UserDataManager.Users_Bldg user_bldg = GlobalBase<UserDataManager>.Instance.users_bldgs[bldg.UsersBldgIdx];
                            int save_data = user_bldg.Save_Data;
                            TableUnit.Data data = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(save_data);
                            if (data != null) {
                                check = true;
                            }
                        }
                    } break;
            }

            return check;
        }

        #endregion

        #region request

        /// <summary>
        /// In test mode the server is skipped: the selection is cleared, the local step is set to
        /// server_step_next, and the row plays at once. Otherwise the row's idx is sent with a busy
        /// indicator, and play resumes in the response.
        /// </summary>
        void RequestTutorialUpdate(int tutorial_idx)
        {
            if (IsTest) {
                TouchProcessor.Instance.Selected(null, Vector3.zero);
                GlobalBase<UserDataManager>.Instance.tutorial_step = NowTutorial.server_step_next;
                SetTutorial();
            }
            else {
                Dictionary<string, object> packet = GlobalFunction.GetBasePackget();
                packet.Add("tutorial_idx", tutorial_idx);
                SingletonBase<UIManager>.Instance.ShowIndicator(true);
                SingletonBase<RequestHandler>.Instance.Request("/user/tutorial/update", packet, OnResponseTutorialUpdate, true);
            }
        }

        /// <summary>
        /// On success the server data and any rewards are applied before the row plays, so checks
        /// inside the row see updated progress. On failure the tutorial is broken off rather than
        /// retried.
        /// </summary>
        void OnResponseTutorialUpdate(JsonData jsonData, int errorCode)
        {
            SingletonBase<UIManager>.Instance.ShowIndicator(false);
            if (GlobalFunction.IsSuccess(jsonData, errorCode)) {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

                if (jsonData.Keys.Contains("reward")) {
                    JsonData arry_reward = jsonData["reward"];
                    for (int i = 0; i < arry_reward.Count; i++) {
                        GlobalFunction.UpdateUserDataForReward(arry_reward[i]);
                    }
                    UIUserResouce_Manager.instance.UpdateMoney();
                }

                TouchProcessor.Instance.Selected(null, Vector3.zero);
                SetTutorial();
            }
            else {
                UITutorialManager.BreakTutorial();
            }
        }

        #endregion




        /// <summary>
        /// Stops coroutines, closes the viewer, and restores timeScale before the request, so the
        /// game is not left paused or highlighted whatever the response is.
        /// </summary>
        public void RequestTutorialSkip()
        {
            Dictionary<string, object> packet = GlobalFunction.GetBasePackget();

            StopAllCoroutines();
            ((UITutorialViewer)Controller.Viewer()).UIClose();
            Time.timeScale = 1;

            SingletonBase<RequestHandler>.Instance.Request("/user/tutorial/skip", packet, OnResponseTutorialSkip, true);
        }

        /// <summary>
        /// On success, play resumes at whatever group the server-updated TutorialStep now points
        /// to, if that group is valid. The skip event uses NowTutorial, so a row must still be
        /// active when the response arrives.
        /// </summary>
        void OnResponseTutorialSkip(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode)) {
                GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);

                if (jsonData.Keys.Contains("reward")) {
                    JsonData arry_reward = jsonData["reward"];
                    for (int i = 0; i < arry_reward.Count; i++) {
                        GlobalFunction.UpdateUserDataForReward(arry_reward[i]);
                    }
                    UIUserResouce_Manager.instance.UpdateMoney();
                }

                ThirdPartySDKManager.Instance.FIrstTime(string.Format("F_TUTORIAL_SKIP_{0}", NowTutorial.server_step));
                TouchProcessor.Instance.Selected(null, Vector3.zero);
                if (CheckTutorial(TutorialStep)) {
                    StartTutorial(TutorialStep);
                }
                else {
                    UITutorialManager.BreakTutorial();
                    if (GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.LOBBY) {
                        // 모든 씬 튜토리얼 진행중 종료시, 로비로 이동
                        GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                    }
                }
            }
            else {
                UITutorialManager.BreakTutorial();
                if (GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.LOBBY) {
                    // 모든 씬 튜토리얼 진행중 종료시, 로비로 이동
                    GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.LOBBY);
                }
            }
        }


        /// <summary>
        /// Maps a tutorial sub type to a scene; PATCH is the no-match result that callers test for,
        /// and "PVP" maps to the world map.
        /// </summary>
        GameMain.SCENE ConvertScene(string scene_name)
        {
            switch (scene_name)
            {
                case "Scout":
                    return GameMain.SCENE.TUTORIAL_RECON;
                case "Battle":
                    return GameMain.SCENE.TUTORIAL_BATTLE;
                case "Lobby":
                    return GameMain.SCENE.LOBBY;
                case "Gacha":
                    return GameMain.SCENE.GACHA_SHOP;
                case "Clan":
                    return GameMain.SCENE.CLAN;
                case "PVP":
                    return GameMain.SCENE.WORLD_MAP;
            }
            return GameMain.SCENE.PATCH;
        }

        #region coroutine
        /// <summary>
        /// Posts Next after the given delay; SetTutorial and CheckPageOpen stop it when they
        /// restart coroutines.
        /// </summary>
        IEnumerator Coroutine_WaitTime(float time)
        {
            yield return YieldInsturctionCache.WaitForSeconds(time);
            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
        }

        /// <summary>
        /// Spawns listed units in order with wait_time between spawns, including after the last
        /// one. Count is read on each loop, so units added meanwhile are also spawned. It then
        /// clears any pending event before posting Next.
        /// </summary>
        IEnumerator Coroutine_AutoSpawnAll(float wait_time)
        {
            int i = 0;
            while (i < SingletonBase<UnitManager>.Instance.listTutorialUnit.Count) {
                DefenceBattle_Info info = SingletonBase<UnitManager>.Instance.listTutorialUnit[i];
                SingletonBase<UnitManager>.Instance.Record_NPCUnit(int.Parse(info.Idx), int.Parse(info.Value),
                    LayerMask.NameToLayer("Offensive"), VVector3.GetVec3(info.SpawnX, 0, info.SpawnZ), null);
                yield return YieldInsturctionCache.WaitForSeconds(wait_time);
                i++;
            }
            Controller.RemoveEvent();
            Controller.AddEvent(new EventData((int)UITutorialManager.EVENT_TYPE.Next));
        }
        #endregion
    }
}
