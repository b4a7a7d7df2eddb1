/*
 * BattleManager is a singleton that runs the server round trips for starting and finishing battles
 * in several modes: PVE stages, raid ranking, PVP, revenge, clan war (CVC), daily dungeon and
 * defence. Each request method builds a packet dictionary, either by hand or from
 * GlobalFunction.GetBasePackget, and passes it to RequestHandler.Instance.Request with an endpoint
 * and a response callback. Each callback checks GlobalFunction.IsSuccess, reads the values it
 * needs before UserDataManager.UpdateData replaces them, and then changes scene through GameMain.
 * Start calls store battleMode, stageIdx and isPlayingBattle, and RequestFinish later reads them
 * to choose the finish request, so starts and finishes must be paired. A view callback registered
 * through SetDelegate is invoked by several start responses whether or not the request succeeded.
 */
using ClanXLSchema;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;
using Clan;
using CodeStage.AntiCheat.Common;
using Com.TaltevanGames.XLSchema;
using System;
using System.Linq;
using JalroRio;
using PathologicalGames;
using LitJson;
using CodeStage.AntiCheat.Detectors;
using static RecordHeader;

/// <summary>
/// 배틀 매니저
/// </summary>
public class BattleManager : GlobalBase<BattleManager>
{
   public bool IsTownHallDestroy;
   /// <summary>
   /// 사용자 마을 건물 정보, 디펜스
   /// </summary>
   private UnitBuilding offensiveInfo;
   /// <summary>
   /// 적 마을 건물 정보, 다펜스
   /// </summary>
   private RecordHeader.UnitBuilding defensiveInfo;
   /// <summary>
   /// 서버에게 데이터 요청 중인지 체크. 배틀 결과 반환할 때까지 요청 중으로 간주.
   /// </summary>
   public bool isPlayingBattle;
   /// <summary>
   /// 현재 PVP 인가 체크
   /// </summary>
   private bool isPVP;
   /// <summary>
   /// 현재 배틀 별 갯수
   /// </summary>
   public int resultStars;

   /// <summary>
   /// Stage or defence index for the current battle, with -1 until set. RequestStart (PVE only) and
   /// RequestDefenceStart write it; RequestStageFinish, RequestDefenceFinish and the defence scene
   /// change read it.
   /// </summary>
   public int stageIdx = -1;
   public int playidx = -1;
   /// <summary>
   /// 전투가 끝난 후, 남은 시간
   /// </summary>
   public float remainTime;
   public float playLimitTime;
   /// <summary>
   /// Cap for bulletCnt. Because AddBulletHit checks count + 1 &lt; bulletMax, the count never goes
   /// above 19 through that method.
   /// </summary>
   private int bulletMax = 20;
   public int bulletCnt;
   /// <summary>
   /// Cap for meleehitCnt, checked the same way as bulletMax, so AddMeleeHit stops at 19.
   /// </summary>
   private int meleeMax = 20;
   public int meleehitCnt;
   /// <summary>
   /// Selects the branch in RequestFinish. It is written by RequestStart, by the stage, PVP and
   /// defence start responses, and by the defence load callback.
   /// </summary>
   public UIResult_Manager.BattleMode battleMode { get; set; }
   public RecordHeader.UnitBuilding OffensiveInfo
   {
      // Creates an empty UnitBuilding on the first read, so the getter never returns null. Setting
      // null is allowed; the next read creates a fresh instance.
      get { if(offensiveInfo == null) { offensiveInfo = new RecordHeader.UnitBuilding(); } return offensiveInfo; }
      set { offensiveInfo = value; }
   }
   public RecordHeader.UnitBuilding DefensiveInfo
   {
      // Same lazy creation as OffensiveInfo, applied to the defensive side.
      get { if(defensiveInfo == null) { defensiveInfo = new RecordHeader.UnitBuilding(); } return defensiveInfo; }
      set { defensiveInfo = value; }
   }
   public bool IsPVP
   {
      get { return isPVP; }
   }
   public int DefenceBattle_id
   {
      // Stores nothing here. Reads and writes go to GameMain's DefenceTable_No.
      get { return GlobalBase<GameMain>.Instance.DefenceTable_No; }
      set { GlobalBase<GameMain>.Instance.DefenceTable_No = value; }
   }

   public bool AddMeleeHit()
   {
      // Counts a hit only while the incremented value stays below meleeMax. At 18 it returns true
      // and becomes 19; at 19 it returns false and the count is unchanged.
      if (meleehitCnt + 1 < meleeMax)
      {
         meleehitCnt++;
         return true;
      }
      return false;
   }
   public void RemoveMeleeHit()
   {
      // Decrements, then clamps to [0, meleeMax], so a remove at 0 leaves the count at 0 instead
      // of going negative.
      meleehitCnt -= 1;
      meleehitCnt = Mathf.Clamp(meleehitCnt, 0, meleeMax);
   }

   public bool AddBulletHit()
   {
      // Same gate as AddMeleeHit, using bulletMax. The true/false result tells the caller whether
      // the slot was taken.
      if(bulletCnt + 1 < bulletMax)
      {
         bulletCnt++;
         return true;
      }
      return false;
   }
   public void RemoveBulletHit()
   {
      // Clamped after decrementing, so extra removes never push the count below zero.
      bulletCnt -= 1;
      bulletCnt = Mathf.Clamp(bulletCnt, 0, bulletMax);
   }

   #region Normal

   /// <summary>
   /// PVE && PVP 시작 기록 남기기
   /// </summary>
   public void RequestStart(bool isPVP, int _stageIdx = 0, Action<LitJson.JsonData, int> del = null)
   {
      // If a battle is already marked as playing, the call does nothing. No delegate is stored, no
      // request is sent, and del is never invoked.
      if (isPlayingBattle)
      {
         return;
      }
      // Registered before branching, because the PVE and PVP start responses call
      // OnDelegate_Request to report back to the view.
      SetDelegate(del);
      this.isPVP = isPVP;
      if (isPVP)
      {
         // Revenge battles also enter here as PVP. OnResponsePVPStart switches the mode to REVENGE
         // when the revenge recon UI is the active one.
         battleMode = UIResult_Manager.BattleMode.PVP;
         RequestPVPStart();
      }
      else
      {

         // Only the PVE path updates stageIdx; a PVP start leaves the previous value in place.
         stageIdx = _stageIdx;
         battleMode = UIResult_Manager.BattleMode.PVE;
         RequestStageStart(stageIdx);
      }
   }

   /// <summary>
   /// 클랜전 시작 기록 남기기
   /// </summary>
   public void RequestClanStart(int stageidx, Action<LitJson.JsonData, int> del = null)
   {
      // Unlike RequestStart, this entry has no isPlayingBattle check. The packet is built by hand,
      // with clan_idx and stage_num added to the user index and token.
      SetDelegate(del);
      Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
      packet.Add("u_idx", UserDataManager.Instance.User_IDX);
      packet.Add("user_token", JalroRio.GlobalBase<UserDataManager>.Instance.users.User_Token);
      packet.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);
      packet.Add("stage_num", stageidx);
      RequestHandler.Instance.Request("/clan/war/start", packet, OnResponseClanStart);
   }

   void OnResponseClanStart(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         UserDataManager.Instance.UpdateData(jsonData);
         string[] load = UserDataManager.Instance.GetLoadEnemyPrefabNames();
         // The HUD is activated and hidden, and the scene switches to BATTLE, only inside the
         // completion callback. Enemy prefabs are therefore loaded before the battle scene opens.
         StartCoroutine(UnitPool.Instance.Load_Enemy(load, delegate
         {

            UIManager.Instance.Activate<UIHUD>();
            UIHUD uihud = (UIHUD)UIManager.Instance.Get<UIHUD>();
            if (uihud != null)
            {
               uihud.SetActive(false);
            }

            GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE);
         }));
         // This analytics call runs as soon as the load coroutine starts, without waiting for it
         // to finish.
         ThirdPartySDKManager.Instance.Retention("R_BAT_CLAN");
      }
      // Called on both success and failure, so the registered view gets the raw response and error
      // code either way.
      OnDelegate_Request(jsonData, errorCode);
   }

   /// <summary>
   /// 클랜전 종료 기록 남기기
   /// </summary>
   public void RequestClanEnd(int stageidx, bool isWin)
   {
      Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
      packet.Add("u_idx", UserDataManager.Instance.User_IDX);
      packet.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
      packet.Add("clan_idx", GlobalBase<UserDataManager>.Instance.UsersClan.ClanIdx);
      // Finish packets add the game token and the avatar HP value from CommanderManager, which
      // start packets do not carry.
      packet.Add("game_token", GlobalBase<UserDataManager>.Instance.users.Game_Token);      
      packet.Add("avatar_hp_decrease", CommanderManager.instance.GetRemainAvatarHp());
      packet.Add("stage_num", stageidx);
      // isWin decides both the endpoint and which response handler builds the result screen.
      if (isWin)
      {
         RequestHandler.Instance.Request("/clan/war/success", packet, OnResponseClanFinishSuccess);
      }
      else
      {
         RequestHandler.Instance.Request("/clan/war/failure", packet, OnResponseClanFinishFailure);
      }
   }

   void OnResponseClanFinishSuccess(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         // Level, experience and the clan war clear and max stages are read before UpdateData, so
         // the result screen receives the values from before the battle.
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         int prevStage = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.ClearStage;
         int MaxStage = GlobalBase<UserDataManager>.Instance.UsersClan.ClanData.ClanWar.ClanWarUsers.MaxStage;
         UserDataManager.Instance.UpdateData(jsonData);
         ThirdPartySDKManager.Instance.Retention("R_BAT_CLAN_WIN");
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT, 
            UIResult_Manager.BattleMode.CVC, UIResult_Manager.BattleResult.WIN,
            avatarLevel, avatarExp,prevStage, MaxStage);
      }
   }

   void OnResponseClanFinishFailure(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         // The failure path captures only level and experience; no stage values go to the result
         // scene.
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         UserDataManager.Instance.UpdateData(jsonData);
         ThirdPartySDKManager.Instance.Retention("R_BAT_CLAN_LOSE");
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT,
            UIResult_Manager.BattleMode.CVC, UIResult_Manager.BattleResult.LOSE,
            avatarLevel, avatarExp);
      }
   }

   public void RequestFinish(bool isWin)
   {
      // A tutorial battle ends locally. The flag is cleared and UITutorialManager.GameFinish runs
      // without a server request, whatever isPlayingBattle was.
      if (GlobalBase<GameMain>.Instance.CurrentScene == GameMain.SCENE.TUTORIAL_BATTLE)
      {
         isPlayingBattle = false;
         UITutorialManager.GameFinish();
         return;
      }
      // Outside the tutorial, a finish is sent only while isPlayingBattle is true. The flag is
      // cleared before dispatch, so a second call returns here.
      if (!isPlayingBattle)
      {
         return;
      }
      isPlayingBattle = false;
      switch (battleMode)
      {
         case UIResult_Manager.BattleMode.PVP:
            RequestPVPFinish(isWin);
            break;
         case UIResult_Manager.BattleMode.REVENGE:
            RequestRevangeFinish(isWin);
            break;
         case UIResult_Manager.BattleMode.PVE:
            RequestStageFinish(isWin);
            break;
         // Raid ranking uses the stage finish path, so it relies on stageIdx and the same star
         // thresholds as PVE.
         case UIResult_Manager.BattleMode.RAID_RANKING:
            RequestStageFinish(isWin);
            break;
         case UIResult_Manager.BattleMode.CVC:
            {
               // The stage to report is the cleared stage plus one. For example, a cleared stage
               // of 7 sends stage 8, while a cleared stage of 20 or more sends nothing;
               // isPlayingBattle is already false at that point.
               int nextStage = ClanFunction.GetWar_ClearStage();
               if (nextStage >= 20)
               {
                  return;
               }
               nextStage++;
               RequestClanEnd(nextStage, isWin);
            }
            break;
         case UIResult_Manager.BattleMode.DAILY:
            RequestDailyFinish(isWin);
            break;
         case UIResult_Manager.BattleMode.DEFENCE:
            RequestDefenceFinish(isWin);
            break;
      }
   }
   #endregion


   #region _Stage

   /// <summary>
   /// 스테이지 배틀 입장
   /// </summary>
   private void RequestStageStart(int stageIdx)
   {
      // The wing cost comes from the stage table row for this index. The request is sent only if
      // the resource check passes.
      int needWing = TableManager.Instance.Get<TableStage>().GetData(stageIdx).need_wing;
      if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.WING, needWing, UIBackgroundControl.EBackground_Type.COMMON))
      {
         Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
         packet.Add("stage_idx", stageIdx);
         RequestHandler.Instance.Request("/stage/start", packet, OnResponseStageStart);
      }
      else
      {
         // If the wing check fails, the view still gets a callback, with null data and error code
         // -1 and no server round trip.
         OnDelegate_Request(null, -1);
      }
   }
   void OnResponseStageStart(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         // On success the user data and wing display are refreshed, and the battle is marked as
         // PVE and playing.
         GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
         UIUserResouce_Manager.instance.UpdateWing();
         battleMode = UIResult_Manager.BattleMode.PVE;
         isPlayingBattle = true;
         string[] load = UserDataManager.Instance.GetLoadEnemyPrefabNames();
         // Enemy loading starts as a coroutine, but the scene change on the next line does not
         // wait for it, unlike the clan and defence paths.
         StartCoroutine(UnitPool.Instance.Load_Enemy(load));
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE);
      }
      OnDelegate_Request(jsonData, errorCode);
   }

   private void RequestStageFinish(bool isWin)
   {
      // Thresholds come from the same stage row that RequestStageStart used, through the stageIdx
      // stored at start.
      TableStage.Data stageData = TableManager.Instance.Get<TableStage>().GetData(stageIdx);
       Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
      packet.Add("stage_idx", stageIdx);
      packet.Add("avatar_hp_decrease", CommanderManager.instance.GetRemainAvatarHp());
      int star = 0;

      // Star count from remainTime. Below getStar1Time gives 1, [star1, star2) gives 2, and
      // [star2, star3] gives 3. For example, with thresholds 30, 60 and 90, a remainTime of 45
      // gives 2 and 75 gives 3. A value above getStar3Time matches no branch and sends 0.
      if (remainTime < stageData.getStar1Time)
         star = 1;
      else if (remainTime >= stageData.getStar1Time && remainTime < stageData.getStar2Time)
         star = 2;
      else if (remainTime >= stageData.getStar2Time && remainTime <= stageData.getStar3Time)
         star = 3;
     
      // The star value goes in both win and loss packets, but resultStars is updated only on a
      // win.
      packet.Add("star", star);
      if (isWin)
      {
         this.resultStars = star;
         RequestHandler.Instance.Request("/stage/finish/success", packet, OnResponseStageFinishSuccess);

         // The first-time analytics event is sent only for stages whose act_idx is 1, tagged with
         // the act and stage numbers.
         if (stageData.act_idx == 1)
            ThirdPartySDKManager.Instance.FIrstTime(string.Format("F_CLR_STG_{0}_{1}", stageData.act_idx, stageData.stage_num));

      }
      else
      {
         RequestHandler.Instance.Request("/stage/finish/failure", packet, OnResponseStageFinishFailure);
      }
   }

   void OnResponseStageFinishSuccess(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         // The previous stage index is captured before UpdateData, so the result screen can
         // compare it with the new one.
         int prevStage = GlobalBase<UserDataManager>.Instance.users.Stage_IDX;
         UserDataManager.Instance.UpdateData(jsonData);

         var defineConstTable = TableManager.Instance.Get<TableDefineConst>();
         JsonData rewardData = jsonData["reward"];

         // Achievement progress is derived from the updated stage index using integer division.
         // Stage_IDX 25 gives 2, 11 gives 1, and 10 gives 0.
         GlobalBase<AchievementManager>.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.ACT_CONQUEST, (UserDataManager.Instance.users.Stage_IDX - 1) / 10);

         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT,
            UIResult_Manager.BattleMode.PVE, UIResult_Manager.BattleResult.WIN,
            avatarLevel, avatarExp, prevStage, resultStars, jsonData["reward"], jsonData["reward_first"], jsonData["reward_fixed"]);
      }
      // The guide check runs whether or not the finish request succeeded.
      GuideManager.Instance.EndCheck();
   }

   void OnResponseStageFinishFailure(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         UserDataManager.Instance.UpdateData(jsonData);

         // The loss result passes the already updated stage index and null reward slots, in place
         // of the win's three reward nodes.
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT,
            UIResult_Manager.BattleMode.PVE, UIResult_Manager.BattleResult.LOSE,
            avatarLevel, avatarExp, GlobalBase<UserDataManager>.Instance.users.Stage_IDX, resultStars, null, null, null);
      }
      GuideManager.Instance.EndCheck();
   }
   #endregion
   #region _Pvp
   /// <summary>
   /// PVP 상대 검색 비용
   /// </summary>
   public int NeedPVPWing
   {
      get
      {
         // Fixed wing cost of a PVP target search, which RequestPVPTargetSearch passes to the
         // resource check.
         return 1;
      }
   }
   /// <summary>
   /// PVP 소모 정보
   /// </summary>
   public void RequestPVPLeagueInfo()
   {
      Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      // Sends only the base packet. On success the user data is updated and the world map opens in
      // PVP mode. No delegate is called for this request.
      RequestHandler.Instance.Request("/pvp/league/info", packet, OnResponsePVPLeagueInfo);
   }

   void OnResponsePVPLeagueInfo(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         UserDataManager.Instance.UpdateData(jsonData);
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.WORLD_MAP, Global.EBATTLE_TYPE.PVP);
      }
   }

   /// <summary>
   /// PVP 시작 기록 남기기
   /// </summary>
   private void RequestPVPStart()
   {
      Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
      packet.Add("u_idx", UserDataManager.Instance.User_IDX);
      packet.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
      // The opponent comes from UserDataManager.target, which an earlier target search or revenge
      // search response fills in.
      packet.Add("target_idx", GlobalBase<UserDataManager>.Instance.target.Target_IDX);
      RequestHandler.Instance.Request("/pvp/start", packet, OnResponsePVPStart);
   }
   /// <summary>
   /// Gathers the player's selected avatar, its skills, the recall count, the five deck slots and
   /// the collection, and writes them into CommanderManager's RecordManager as the attacking side.
   /// </summary>
   public void Create_OffensiveInfo()
   {
      #region 히어로
      int heroidx = GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX();
      int herolevel = GlobalBase<UserDataManager>.Instance.GetAvatar(heroidx).Unit_Level;
      //히어로 스킬 ID 
      int[] skillIDX = GlobalBase<UserDataManager>.Instance.Get_Avatarskill_Idx();
      //히어로 스킬 LVL
      int[] skillLVL = GlobalBase<UserDataManager>.Instance.Get_Avatarskill_Level();
      int reCallCnt = GlobalBase<UserDataManager>.Instance.users.Unit_Recall_CNT;
      //void => 소환포션
      int[] voids = null;
      #endregion
      #region 미니언
      List<ObscuredInt> _colcleciton = GlobalBase<UserDataManager>.Instance.users.Collection;
      List<RecordHeader.UnitBuilding.MinionInfo> minions = new List<RecordHeader.UnitBuilding.MinionInfo>();
      // Always produces five entries, one per deck slot. An empty slot, where the deck returns 0
      // or less, becomes (0, 0, slot). For example, units in slots 0 and 2 leave slots 1, 3 and 4
      // as zero entries.
      for (int i = 0; i < 5; i++)
      {
         if (GlobalBase<UserDataManager>.Instance.GetUnitIdxInSelectedDeck(i) > 0)
         {
            int unitIDX = GlobalBase<UserDataManager>.Instance.GetUnitIdxInSelectedDeck(i);
            int unitLVL = GlobalBase<UserDataManager>.Instance.GetMinion(unitIDX).Unit_Level;
            int slotIdx = i;
            minions.Add(new UnitBuilding.MinionInfo(unitIDX, unitLVL, slotIdx));
         }
         else
         {
            minions.Add(new UnitBuilding.MinionInfo(0, 0, i));
         }
      }
      #endregion

      // The RecordManager is created if it does not exist yet, so the setters below have a target.
      if (CommanderManager.instance.recordManager == null)
      {
         CommanderManager.instance.recordManager = new RecordManager();
      }
      CommanderManager.instance.recordManager.Set_OffUidx(UserDataManager.Instance.User_IDX.ToString());
      CommanderManager.instance.recordManager.Set_OffensiveAvatar(heroidx, herolevel, GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().HP_Decrease, skillIDX, skillLVL);
      CommanderManager.instance.recordManager.Set_OffMinions(minions.ToArray());
      CommanderManager.instance.recordManager.Set_OffensiveSummonEnergy(reCallCnt);
      CommanderManager.instance.recordManager.Set_OffCollectionList(GlobalBase<UserDataManager>.Instance.Get_Collection());
   }
   void OnResponsePVPStart(LitJson.JsonData jsonData, int errorCode)
   {
      // On success, the user data is refreshed before the offensive record is built from it.
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
         CommanderManager.instance.recordManager.CreateOffensive();
         Create_OffensiveInfo();

         // The mode is taken from whichever UI is open. The search screen sets PVP and the revenge
         // recon screen sets REVENGE; each spends the wing through its coroutine and marks the
         // battle as playing. If neither is active, isPlayingBattle is left unchanged.
         if (UIManager.Instance.Get<UIBattle_Search>().IsActivate)
         {
            StartCoroutine(UIManager.Instance.Get<UIBattle_Search>().Used_Wing());
            battleMode = UIResult_Manager.BattleMode.PVP;
            isPlayingBattle = true;

         }
         else if (UIManager.Instance.Get<UIBattleRevengeRecon>().IsActivate)
         {
            StartCoroutine(UIManager.Instance.Get<UIBattleRevengeRecon>().Used_Wing());
            battleMode = UIResult_Manager.BattleMode.REVENGE;
            isPlayingBattle = true;
         }
         string[] load = UserDataManager.Instance.GetLoadEnemyPrefabNames();
         StartCoroutine(UnitPool.Instance.Load_Enemy(load));
         Create_OffensiveInfo();
         // The game token is read after UpdateData and stored in the record, which the finish
         // request later serializes.
         CommanderManager.instance.recordManager.Set_Token(GlobalBase<UserDataManager>.Instance.users.Game_Token);
         ThirdPartySDKManager.Instance.Retention("R_PVP");
      }
      else
      {
         // On failure, resource info is requested again so the displayed resources match the
         // server.
         UserDataManager.Instance.Request_UserResourceInfo();
      }
      // The view delegate runs on both outcomes.
      OnDelegate_Request(jsonData, errorCode);
   }


   /// <summary>
   /// 복수전 
   /// </summary>
   void RequestRevangeFinish(bool isWin)
   {
      // Builds the same fields as RequestPVPFinish and posts to the same PVP finish endpoints.
      // Revenge results are therefore shown with BattleMode.PVP.
      Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
      packet.Add("u_idx", UserDataManager.Instance.User_IDX);
      packet.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
      packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
      packet.Add("target_idx", GlobalBase<UserDataManager>.Instance.target.Target_IDX);      
      packet.Add("avatar_hp_decrease", CommanderManager.instance.GetRemainAvatarHp());
      // The battle record is sent as Base64. A memo is added only when UnitManager has an rMemo
      // and its Check passes.
      packet.Add("record", CommanderManager.instance.recordManager.WriteRecordBase64());

      if (UnitManager.Instance.rMemo != null && UnitManager.Instance.rMemo.Check())
      {
         packet.Add("memo", GlobalFunction.MemoBase64());
      }
      if (isWin)
      {
         RequestHandler.Instance.Request("/pvp/finish/success", packet, OnResponsePVPFinishSuccess);
      }
      else
      {
         RequestHandler.Instance.Request("/pvp/finish/failure", packet, OnResponsePVPFinishFailure);
      }
   }
   void RequestPVPFinish(bool isWin)
   {
      Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
      packet.Add("u_idx", UserDataManager.Instance.User_IDX);
      packet.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
      packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
      packet.Add("target_idx", GlobalBase<UserDataManager>.Instance.target.Target_IDX);;      
      packet.Add("avatar_hp_decrease", CommanderManager.instance.GetRemainAvatarHp());
      // The record written here holds the offensive side from the PVP start response and the
      // defensive side from the target search.
      packet.Add("record", CommanderManager.instance.recordManager.WriteRecordBase64());
      if (UnitManager.Instance.rMemo != null && UnitManager.Instance.rMemo.Check())
      {
         packet.Add("memo", GlobalFunction.MemoBase64());
      }
      if (isWin)
      {
         RequestHandler.Instance.Request("/pvp/finish/success", packet, OnResponsePVPFinishSuccess);
      }
      else
      {
         RequestHandler.Instance.Request("/pvp/finish/failure", packet, OnResponsePVPFinishFailure);
      }
   }

   void OnResponsePVPFinishSuccess(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         // The league index before the battle defaults to 0 when the user has no league entry. It
         // is read before UpdateData can replace it.
         int prevLeagueIdx = 0;
         if (GlobalBase<UserDataManager>.Instance.users_league != null)
         {
            prevLeagueIdx = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
         }
         int ApvetPoint = 0;
         int HonorPoint = 0;
         int GoldPlundering = 0;
         int GoldLeagueBounty = 0;
         int LimePlundering = 0;
         int LimeLeagueBounty = 0;

         // Each reward value starts at 0 and is read from the reward node, including the nested
         // gold and lime nodes.
         ConvertJson.To(jsonData["reward"], "rank_point", ref ApvetPoint);
         ConvertJson.To(jsonData["reward"], "honor_point", ref HonorPoint);
         ConvertJson.To(jsonData["reward"]["gold"], "plunder", ref GoldPlundering);
         ConvertJson.To(jsonData["reward"]["gold"], "league", ref GoldLeagueBounty);
         ConvertJson.To(jsonData["reward"]["lime"], "plunder", ref LimePlundering);
         ConvertJson.To(jsonData["reward"]["lime"], "league", ref LimeLeagueBounty);

         UIBattleSlot_Module.attributeGroup currentAttribute;
         // If the response contains attr, its JSON text is mapped into an attributeGroup.
         // Otherwise a new group is created and OnRelease is called on it.
         if (jsonData.Keys.Contains("attr"))
         {
            var serverAttribute = jsonData["attr"].ToJson();
            currentAttribute = LitJson.JsonMapper.ToObject<UIBattleSlot_Module.attributeGroup>(serverAttribute);
         }
         else
         {
            currentAttribute = new UIBattleSlot_Module.attributeGroup();
            currentAttribute.OnRelease();
         }

         // The reward item node is taken before UpdateData and passed as the last result argument.
         JsonData test = jsonData["reward"]["item"];
         UserDataManager.Instance.UpdateData(jsonData);
         // The league index after the update, which the result screen shows next to prevLeagueIdx.
         int currentLeagueIdx = 0;
         if (GlobalBase<UserDataManager>.Instance.users_league != null)
         {
            currentLeagueIdx = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
         }
         ThirdPartySDKManager.Instance.Retention("R_PVP_WIN");
         GlobalBase<AchievementManager>.Instance.UpdateAchievement(Achievement.ACHIEVEMENT_TYPE.PVP_LEAGUE, (GlobalBase<UserDataManager>.Instance.users_league.League_IDX));
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT,
            UIResult_Manager.BattleMode.PVP, UIResult_Manager.BattleResult.WIN,
            avatarLevel, avatarExp, prevLeagueIdx, currentLeagueIdx,
            ApvetPoint, HonorPoint, GoldPlundering, GoldLeagueBounty, LimePlundering, LimeLeagueBounty, currentAttribute, test);
      }
   }
   void OnResponsePVPFinishFailure(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         int prevLeagueIdx = 0;
         if (GlobalBase<UserDataManager>.Instance.users_league != null)
         {
            prevLeagueIdx = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
         }
         int ApvetPoint = 0;
         int HonorPoint = 0;
         int GoldPlundering = 0;
         int GoldLeagueBounty = 0;
         int LimePlundering = 0;
         int LimeLeagueBounty = 0;
         // The failure path reads the same reward fields as the success path but passes no item
         // node to the result scene.
         ConvertJson.To(jsonData["reward"], "rank_point", ref ApvetPoint);
         ConvertJson.To(jsonData["reward"], "honor_point", ref HonorPoint);
         ConvertJson.To(jsonData["reward"]["gold"], "plunder", ref GoldPlundering);
         ConvertJson.To(jsonData["reward"]["gold"], "league", ref GoldLeagueBounty);
         ConvertJson.To(jsonData["reward"]["lime"], "plunder", ref LimePlundering);
         ConvertJson.To(jsonData["reward"]["lime"], "league", ref LimeLeagueBounty);
         UIBattleSlot_Module.attributeGroup currentAttribute;
         if (jsonData.Keys.Contains("attr"))
         {
            var serverAttribute = jsonData["attr"].ToJson();
            currentAttribute = LitJson.JsonMapper.ToObject<UIBattleSlot_Module.attributeGroup>(serverAttribute);
         }
         else
         {
            currentAttribute = new UIBattleSlot_Module.attributeGroup();
            currentAttribute.OnRelease();
         }

         UserDataManager.Instance.UpdateData(jsonData);
         int currentLeagueIdx = 0;
         if (GlobalBase<UserDataManager>.Instance.users_league != null)
         {
            currentLeagueIdx = GlobalBase<UserDataManager>.Instance.users_league.League_IDX;
         }
         ThirdPartySDKManager.Instance.Retention("R_PVP_LOSE");
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT,
            UIResult_Manager.BattleMode.PVP, UIResult_Manager.BattleResult.LOSE,
            avatarLevel, avatarExp, prevLeagueIdx, currentLeagueIdx,
            ApvetPoint, HonorPoint, GoldPlundering, GoldLeagueBounty, LimePlundering, LimeLeagueBounty, currentAttribute);
      }
   }

   /// <summary>
   /// 디펜스 찾기
   /// </summary>
   public bool RequestPVPTargetSearch()
   {
      // Gold is checked first against the league's search cost. For example, 500 gold against a
      // cost of 800 prints the not-enough message and returns false, and the wing check never
      // runs.
      int search = GlobalBase<UserDataManager>.Instance.users.Gold;
      int searchCost = GlobalBase<UserDataManager>.Instance.users_league.Search_Gold;
      if (search < searchCost)
      {
         UISystemMessage uiSystemMessage = UIManager.Instance.Get<UISystemMessage>();
         if (uiSystemMessage != null)
            uiSystemMessage.PrintText(GlobalFunction.GetNotEnoughString(Global.EDEF_ITEM_TYPE.GOLD));
         return false;
      }
      // The request is sent, and true returned, only when the wing check for NeedPVPWing also
      // passes.
      if (GlobalFunction.CheckUserResourceAndLinkShopPopup(Global.EDEF_ITEM_TYPE.WING, GlobalBase<BattleManager>.Instance.NeedPVPWing, UIBackgroundControl.EBackground_Type.COMMON))
      {
         Dictionary<string, System.Object> packet = new Dictionary<string, System.Object>();
         packet.Add("u_idx", UserDataManager.Instance.User_IDX);
         packet.Add("user_token", GlobalBase<UserDataManager>.Instance.users.User_Token);
         RequestHandler.Instance.Request("/pvp/target/search", packet, OnResponsePVPTargetSearch);
         return true;
      }
      return false;
   }

   void OnResponsePVPTargetSearch(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         UserDataManager.Instance.UpdateData(jsonData);
         UIUserResouce_Manager.instance.UpdateGold();
         // After updating user data and gold, the search scene opens before the defensive record
         // is rebuilt below.
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_SEARCH);
         CommanderManager.instance.recordManager.CreateDefensive();
         // JsonData is viewed as IDictionary so Contains can check which target sections the
         // response carries.
         IDictionary target_bldg = jsonData;
         if (CommanderManager.instance.recordManager == null)
         {
            CommanderManager.instance.recordManager = new RecordManager();
         }
         CommanderManager.instance.recordManager.OnClear();
         if (target_bldg.Contains("target_bldg"))
         {
            // The town map level is parsed from the target node's text and passed by ref into
            // Set_DefMap.
            int town_map_level = int.Parse(jsonData["target"]["town_map_level"].ToString());
            CommanderManager.instance.recordManager.Set_DefMap(jsonData["target_bldg"], ref town_map_level);
         }
         // The defensive avatar is set only when both the avatar and its skill list are present.
         if (target_bldg.Contains("target_avatar") && target_bldg.Contains("target_avatar_skill"))
         {
            CommanderManager.instance.recordManager.Set_DefensiveAvatar(jsonData["target_avatar"],jsonData["target_avatar_skill"]);
         }
         if (target_bldg.Contains("target_barrack"))
         {
            CommanderManager.instance.recordManager.Set_DefensiveBarrack(jsonData["target_barrack"]);
         }
         CommanderManager.instance.recordManager.Set_DefUidx(UserDataManager.Instance.target.Target_IDX.ToString());
         CommanderManager.instance.recordManager.Set_DefCollectionList(null);
      }
      else
      {
         // On failure, each search UI that is currently active is told the search failed, and
         // resources are then refreshed from the server.
         UIPVP_Lobby pvpLobby = UIManager.Instance.Get<UIPVP_Lobby>();
         if (pvpLobby != null && pvpLobby.IsActivate)
         {
            pvpLobby.SearchFail();
         }
         UIBattle_Search pvpSearch = UIManager.Instance.Get<UIBattle_Search>();
         if (pvpSearch != null && pvpSearch.IsActivate)
         {
            pvpSearch.SearchFail();
         }
         UserDataManager.Instance.Request_UserResourceInfo();
      }
   }

   /// <summary>
   /// 복수전 상대 검색
   /// </summary>
   public void Request_RevengeSearch(System.Action<JsonData, int> del = null)
   {
      SetDelegate(del);
      Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      packet.Add("target_idx", UserDataManager.Instance.target.Target_IDX);
      // A revenge search sends the target index together with the stored target token.
      packet.Add("revenge_game_token", UserDataManager.Instance.target.Target_Token);
      RequestHandler.Instance.Request("/pvp/target/search.revenge", packet, ResultMode_OnRespnseRevengeSearch);
   }
   void ResultMode_OnRespnseRevengeSearch(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         UserDataManager.Instance.UpdateData(jsonData);
         // Refreshes the money display, not gold as the normal search does, then opens the revenge
         // recon scene.
         UIUserResouce_Manager.instance.UpdateMoney();
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_REVENGE_RECON);
         // Fills the defensive record the same way as OnResponsePVPTargetSearch: key-by-key, from
         // target_bldg, target_avatar and skills, and target_barrack.
         CommanderManager.instance.recordManager.CreateDefensive();
         IDictionary target_bldg = jsonData;
         if (CommanderManager.instance.recordManager == null)
         {
            CommanderManager.instance.recordManager = new RecordManager();
         }
         CommanderManager.instance.recordManager.OnClear();
         if (target_bldg.Contains("target_bldg"))
         {
            int town_map_level = int.Parse(jsonData["target"]["town_map_level"].ToString());
            CommanderManager.instance.recordManager.Set_DefMap(jsonData["target_bldg"], ref town_map_level);
         }
         if (target_bldg.Contains("target_avatar") && target_bldg.Contains("target_avatar_skill"))
         {
            CommanderManager.instance.recordManager.Set_DefensiveAvatar(jsonData["target_avatar"],jsonData["target_avatar_skill"]);
         }
         if (target_bldg.Contains("target_barrack"))
         {
            CommanderManager.instance.recordManager.Set_DefensiveBarrack(jsonData["target_barrack"]);
         }
         CommanderManager.instance.recordManager.Set_DefUidx(UserDataManager.Instance.target.Target_IDX.ToString());
         CommanderManager.instance.recordManager.Set_DefCollectionList(null);
      }
      // The view delegate runs on success and failure alike.
      OnDelegate_Request(jsonData, errorCode);
   }
   #endregion

   #region _Daily
   /// <summary>
   /// Daily던전은 따로 시작이 없음. 곧바로 끝낼 수 있음.
   /// </summary>
   private void RequestDailyFinish(bool isWin)
   {
      // Only the game token and avatar HP value are added to the base packet; no stage index is
      // sent.
      Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
      packet.Add("avatar_hp_decrease", CommanderManager.instance.GetRemainAvatarHp());
      if (isWin)
      {
         RequestHandler.Instance.Request("/dungeon/daily/success", packet, OnResponseDailyFinishSuccess);
      }
      else
      {
         RequestHandler.Instance.Request("/dungeon/daily/failure", packet, OnResponseDailyFinishFailure);
      }
   }

   void OnResponseDailyFinishSuccess(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         // The reward node is captured before UpdateData and handed to the daily result scene.
         JsonData rewardDataTmp = jsonData["reward"];
         UserDataManager.Instance.UpdateData(jsonData);
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT, 
            UIResult_Manager.BattleMode.DAILY, UIResult_Manager.BattleResult.WIN,
            avatarLevel, avatarExp, rewardDataTmp);
      }
   }
   void OnResponseDailyFinishFailure(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         UserDataManager.Instance.UpdateData(jsonData);
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT, 
            UIResult_Manager.BattleMode.DAILY, UIResult_Manager.BattleResult.LOSE,
            avatarLevel, avatarExp);
      }
   }
   #endregion

   #region _Defence
   /// <summary>
   /// 디팬스 전 들어가기 , game_token 없음
   /// </summary>
   public void RequestDefenceStart(int stage_idx,Action<LitJson.JsonData, int> del = null)
   {
      SetDelegate(del);
      // The defence index is stored in stageIdx, so RequestDefenceFinish and the scene change
      // after loading use the same value.
      stageIdx = stage_idx;
      Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      packet.Add("defence_idx", stageIdx);
      RequestHandler.Instance.Request("/defence/start", packet, OnResponseDefenceStart);
   }

   void OnResponseDefenceStart(LitJson.JsonData jsonData, int errorCode)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         // On success the battle is marked as DEFENCE and playing, and the wing display is
         // refreshed.
         GlobalBase<UserDataManager>.Instance.UpdateData(jsonData);
         UIUserResouce_Manager.instance.UpdateWing();
         battleMode = UIResult_Manager.BattleMode.DEFENCE;
         isPlayingBattle = true;
         SpawnPool _spawnPool = UnitPool.Instance.gameObject.GetComponent<SpawnPool>();
         // If UnitPool's SpawnPool component is present, pooled Minion and Avatar units are
         // removed before enemies are loaded.
         if (_spawnPool != null)
         {
            _spawnPool.RemoveUnit("Minion");
            _spawnPool.RemoveUnit("Avatar");
         }
         // The target avatar's level and skills are filled from the player's own avatar and skill
         // data for targetAvatarIdx. Nothing is done when that index is 0 or less.
         if (GlobalBase<UserDataManager>.Instance.targetAvatarIdx > 0)
         {
            var avatarIdx = GlobalBase<UserDataManager>.Instance.targetAvatarIdx;
            GlobalBase<UserDataManager>.Instance.targetAvatarLevel = GlobalBase<UserDataManager>.Instance.GetAvatar(avatarIdx).Unit_Level;
            GlobalBase<UserDataManager>.Instance.targetAvatarSkill = new List<SkillConditionBase.ConditionData>();
            TableUnitSkill table = TableManager.Instance.Get<TableUnitSkill>();
            TableConditionList tableCondition = TableManager.Instance.Get<TableConditionList>();
            foreach (var skillItem in GlobalBase<UserDataManager>.Instance.users_avatar_skills[avatarIdx])
            {
               TableUnitSkill.Data skillData = table.GetData(skillItem.Value.Skill_IDX);
               // Only skills found in the table with skill_type 3 count. Each contributes the
               // condition data of its first buff index at the owned skill level.
               if (skillData == null || skillData.skill_type != 3)
                  continue;
               int skillBuffIdx = skillData.unit_skill_buff_idx[0];
               GlobalBase<UserDataManager>.Instance.targetAvatarSkill.Add(tableCondition.GetSkillConditionData(skillBuffIdx, skillItem.Value.Skill_Level));
            }
         }
         // targetBarracks is rebuilt from the player's own buildings. It keeps only barracks whose
         // Save_Data names an owned minion, and stores each one by position with that minion's
         // level.
         GlobalBase<UserDataManager>.Instance.targetBarracks.Clear();
         foreach (var bldgItem in GlobalBase<UserDataManager>.Instance.users_bldgs)
         {
            UserDataManager.Users_Bldg csvData = bldgItem.Value;
            TableBuilding data = TableManager.Instance.Get<TableBuilding>();
            TableBuilding.Data data2 = data.GetData(csvData.Bldg_IDX);
            if (data2.bldg_type != Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_BARRACK)
               continue;
            if (!GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(csvData.Save_Data))
               continue;
            UserDataManager.Target_Barrack barrackTmp = new UserDataManager.Target_Barrack();
            barrackTmp.Pos = csvData.Pos;
            barrackTmp.UnitIndex = csvData.Save_Data;
            barrackTmp.UnitLevel = GlobalBase<UserDataManager>.Instance.users_minions[barrackTmp.UnitIndex].Unit_Level;
            GlobalBase<UserDataManager>.Instance.targetBarracks.Add(barrackTmp.Pos, barrackTmp);
         }
         string[] load = UserDataManager.Instance.GetLoadEnemyPrefabNames();
         // After the enemy prefabs load, the HUD is shown, the mode is set to DEFENCE again, and
         // the defence scene opens with stageIdx.
         StartCoroutine(UnitPool.Instance.Load_Enemy(load, delegate
         {
            UIManager.Instance.Activate<UIHUD>();
            UIHUD uihud = (UIHUD)UIManager.Instance.Get<UIHUD>();
            if (uihud != null)
            {
               uihud.SetActive(true);
            }
            GlobalBase<BattleManager>.Instance.battleMode = UIResult_Manager.BattleMode.DEFENCE;
            GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_DEFENCE, stageIdx);
         }));

      }
      // The view delegate is called right away, before the load callback above has run.
      OnDelegate_Request(jsonData, errorCode);
   }

   private void RequestDefenceFinish(bool isWin)
   {
      Dictionary<string, System.Object> packet = GlobalFunction.GetBasePackget();
      // A win adds the remaining time, as a double, as clear_time. Both outcomes send the defence
      // index and the game token.
      packet.Add("defence_idx", stageIdx);
      if (isWin)
      {
         packet.Add("clear_time", (double)remainTime);
         packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
         RequestHandler.Instance.Request("/defence/finish/success", packet, OnResponseDefenceSuccess);
      }
      else
      {
         packet.Add("game_token", UserDataManager.Instance.users.Game_Token);
         RequestHandler.Instance.Request("/defence/finish/failure", packet, OnResponseDefenceFailure);
      }
   }

   void OnResponseDefenceSuccess(LitJson.JsonData jsonData = null, int errorCode = 0)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         UserDataManager.Instance.UpdateData(jsonData);
         // reward_type starts empty and is passed to the result scene along with the reward node.
         string rewardType = string.Empty;
         ConvertJson.To(jsonData, "reward_type", ref rewardType);
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT, 
            UIResult_Manager.BattleMode.DEFENCE, UIResult_Manager.BattleResult.WIN,
            avatarLevel, avatarExp, rewardType, jsonData["reward"]);
      }
   }

   void OnResponseDefenceFailure(LitJson.JsonData jsonData = null, int errorCode = 0)
   {
      if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE))
      {
         int avatarLevel = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
         int avatarExp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
         UserDataManager.Instance.UpdateData(jsonData);
         GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.BATTLE_RESULT, 
            UIResult_Manager.BattleMode.DEFENCE, UIResult_Manager.BattleResult.LOSE, 
            avatarLevel, avatarExp);
      }
   }
   #endregion


   /// <summary>
   /// Holds the view callback. It is created on the first SetDelegate call, and until then
   /// OnDelegate_Request does nothing.
   /// </summary>
   ReceiveHandler m_receiveHandler;   
   /// <summary>
   /// 패킷 응답 후, View에게 전달할 delegate
   /// </summary>
   public void SetDelegate(System.Action<LitJson.JsonData, int> del)
   {
      if (m_receiveHandler == null)
      {
         m_receiveHandler = new ReceiveHandler();
      }
      // Each call replaces the handler's delegate through ReceiveHandler.SetDelegate, so only the
      // most recently registered view is notified.
      m_receiveHandler.SetDelegate(del);
   }
   /// <summary>
   /// 패킷 응답 후, View에게 전달할 delegate를 호출시킨다.
   /// </summary>
   /// <param name="jsonData"></param>
   /// <param name="errorCode"></param>
   public void OnDelegate_Request(LitJson.JsonData jsonData, int errorCode)
   {
      if (m_receiveHandler != null)
      {
         m_receiveHandler.OnDelegate_Request(jsonData, errorCode);
      }
   }
}
