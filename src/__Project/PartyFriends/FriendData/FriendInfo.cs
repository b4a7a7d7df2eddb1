/*
 * Caches a target player's avatar, relationship and minigame state for display and access checks.
 * The constructor clears a fresh instance. UpdateData then merges the optional target_avatar and
 * friend_info sections of a server response. On every call it also records building levels taken
 * from the target buildings held by the global UserDataManager, not from the JSON. GetCoolTime and
 * IsOpen read the resulting cooldown and building-level maps, and Clear empties both maps while
 * keeping the same dictionary objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Friend
{
    public class FriendInfo
    {
        #region Variables
        // User Data
        private string user_id;
        private int unit_idx;               // 아바타 인덱스
        private int unit_level;             // 레벨
        private int costume_idx;            // 코스튬 인덱스
        private int hp_decrease;            // 친구 전투력

        // Friend Data
        private string friendType;           // 친구 타입  S: 이웃, C: 친구
        private bool sameClan;              // 같은 클랜 유무
        private int giftCooltime;           // 선물 쿨타임

        // Minigame Data
        private Dictionary<byte, double> dicMinigameCoolTime;      // 미니게임 쿨타임 < 콘텐츠 종류, 쿨타임 >
        private Dictionary<Global.DEF_BLDG_TYPE, int> dicMinigameBldgLevel;     // 미니게임 건설레벨 < 건물 코드, 건물 레벨 >
        #endregion

        #region Property
        public string User_ID { get { return user_id; } }
        public int Avatar_IDX { get { return unit_idx; } }
        public int Unit_Level { get { return unit_level; } }
        public int Costume_IDX { get { return costume_idx; } }
        public int HP_Decrease { get { return hp_decrease; } }
        public string FriendType { get { return friendType; } }
        /// <summary>
        /// Only the status code "C" counts as a friend; "S", the empty string left by Clear, or any
        /// other code gives false.
        /// </summary>
        public bool IsFriend { get { return FriendType == "C"; } }
        public bool SameClan { get { return sameClan; } }
        public int GiftCoolTime { get { return giftCooltime; } }
        #endregion

        #region Method
        public FriendInfo()
        {
            Clear();
        }

        /// <summary>
        /// Only this method sets user_id, and Clear does not touch it, so the target ID persists
        /// across Clear calls, as does sameClan.
        /// </summary>
        public void SetTargetIDX(string idx)
        {
            user_id = idx;
        }
		
        /// <summary>
        /// Each section is optional and merged into the current state, so values from an earlier
        /// response stay when a later one omits them. SetMinigameBuilding runs even when both
        /// sections are absent.
        /// </summary>
        public void UpdateData(JsonData jsonData)
        {
            if (jsonData.Keys.Contains("target_avatar"))
            {
                UpdateTargetAvatar(jsonData["target_avatar"]);
            }

            if (jsonData.Keys.Contains("friend_info"))
            {
                UpdateFriendInfo(jsonData["friend_info"]);
            }

            SetMinigameBuilding();
        }

        private void UpdateTargetAvatar(JsonData jsonData)
        {
            ConvertJson.To(jsonData, "unit_idx", ref unit_idx);
            ConvertJson.To(jsonData, "unit_level", ref unit_level);
            ConvertJson.To(jsonData, "costume_idx", ref costume_idx);
            ConvertJson.To(jsonData, "hp_decrease", ref hp_decrease);
        }

        private void UpdateFriendInfo(JsonData jsonData)
        {
            ConvertJson.To(jsonData, "status", ref friendType);

            ConvertJson.To(jsonData, "gift_cooltime", ref giftCooltime);
            ConvertJson.To(jsonData, "clan_yn", ref sameClan);

            if (jsonData.Keys.Contains("mini_game_magic"))
            {
                UpdateMinigame(jsonData["mini_game_magic"]);
            }
        }

        /// <summary>
        /// Accepts either an array of num/cooltime entries or a single such object, and both paths
        /// upsert into the cooldown map. A repeated num keeps the last cooltime seen, and entries
        /// absent from this response stay in the map.
        /// </summary>
        private void UpdateMinigame(JsonData jsonData)
        {
            byte t_minigame_num = 0;
            double t_cooltime = 0;

            if (jsonData.IsArray)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    ConvertJson.To(jsonData[i], "num", ref t_minigame_num);
                    ConvertJson.To(jsonData[i], "cooltime", ref t_cooltime);

                    if (dicMinigameCoolTime.ContainsKey(t_minigame_num))
                    {
                        dicMinigameCoolTime[t_minigame_num] = t_cooltime;
                    }
                    else
                    {
                        dicMinigameCoolTime.Add(t_minigame_num, t_cooltime);
                    }
                }
            }
            else
            {
                ConvertJson.To(jsonData, "num", ref t_minigame_num);
                ConvertJson.To(jsonData, "cooltime", ref t_cooltime);

                if (dicMinigameCoolTime.ContainsKey(t_minigame_num))
                {
                    dicMinigameCoolTime[t_minigame_num] = t_cooltime;
                }
                else
                {
                    dicMinigameCoolTime.Add(t_minigame_num, t_cooltime);
                }                
            }
        }

        // 나의 미니게임건물 셋팅
        private void SetMinigameBuilding()
        {
            TableMiniGame t_tableMiniGame = JalroRio.SingletonBase<TableManager>.Instance.Get<TableMiniGame>();
            // This table list names the buildings that count as minigame buildings; only target
            // buildings whose index appears in it are recorded.
            List<int> t_minigameList = t_tableMiniGame.GetBLDGList();

            List<UserDataManager.Target_Bldg> t_targetBldgList = JalroRio.GlobalBase<UserDataManager>.Instance.target_bldgs;

            // Each matching target building stores its level under the building type from the
            // building table. If two matching buildings share a type, the later one in
            // target_bldgs wins, and a type recorded earlier stays until Clear.
            for (int i = 0; i < t_targetBldgList.Count; i++)
            {

                for (int k = 0; k < t_minigameList.Count; k++)
                {

                    if (t_targetBldgList[i].Bldg_IDX == t_minigameList[k])
                    {
                        TableBuilding.Data building = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuilding>().GetData(t_targetBldgList[i].Bldg_IDX);
                        if (dicMinigameBldgLevel.ContainsKey(building.bldg_type))
                        {
                            dicMinigameBldgLevel[building.bldg_type] = t_targetBldgList[i].Bldg_Level;
                        }
                        else
                        {
                            dicMinigameBldgLevel.Add(building.bldg_type, t_targetBldgList[i].Bldg_Level);
                        }
                    }
                }
            }
        }

        // 쿨타임
        public double GetCoolTime(byte minigameNum)
        {
            // In minigame test mode every cooldown reads as 0 regardless of stored data.
            if (JalroRio.SingletonBase<MiniGameManager>.Instance.minigameTest)
                return 0;

            // An unknown minigame number also yields 0, the same as having no cooldown.
            if (dicMinigameCoolTime.ContainsKey(minigameNum))
            {
                return dicMinigameCoolTime[minigameNum];
            }
            else
            {
                return 0;
            }
        }

        // 오픈여부
        public bool IsOpen(Global.DEF_BLDG_TYPE need_bldg, int need_level)
        {
            // A building type that was never recorded counts as closed. For example, a stored
            // level of 3 passes need_level 2 or 3 but fails 4.
            if (dicMinigameBldgLevel.ContainsKey(need_bldg) && dicMinigameBldgLevel[need_bldg] >= need_level)
            {
                return true;
            }
            return false;
        }


        public void Clear()
        {
            unit_idx = 0;           // 아바타 인덱스
            unit_level = 0;         // 레벨
            costume_idx = 0;        // 코스튬 인덱스
            hp_decrease = 0;        // 친구 전투력
            giftCooltime = 0;

            friendType = string.Empty;           // 친구 타입  S: 이웃, C: 친구
            
            // The maps are created here on the constructor's call and only emptied on later calls.
            // The building map uses FastEnumIntEqualityComparer for its enum keys.
            if(dicMinigameCoolTime == null)
            {
                dicMinigameCoolTime = new Dictionary<byte, double>();
            }

            dicMinigameCoolTime.Clear();

            if(dicMinigameBldgLevel == null)
            {
                dicMinigameBldgLevel = new Dictionary<Global.DEF_BLDG_TYPE, int>(new FastEnumIntEqualityComparer<Global.DEF_BLDG_TYPE>());    // 미니게임 건물
            }
            else
            {
                dicMinigameBldgLevel.Clear();
            }
        }
        #endregion
    }
}
