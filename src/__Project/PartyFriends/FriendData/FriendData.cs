/*
 * Holds one player entry, either a friend or another user, parsed from a server JSON object. The
 * constructor seeds every field with a default and then passes the object to SetData, which can
 * also be called again later to refresh the same instance in place. SetData reads a fixed set of
 * keys and decides friend status from which identifier key is present. ChangeEnable is the only
 * other mutator; it toggles the enabled flag, which SetData always sets back on.
 */
using System;
using UnityEngine;
using LitJson;

namespace Friend
{
    public class FriendData
    {
        #region Variables
        private bool m_isEnable;
        private bool m_isFriend;
        private string m_ID;
        private string m_name;
        private int m_level;
        private int m_avatarIdx;
        private int m_costumeIdx;
        private double m_loginTime;
        private string m_clanName;
        private int m_clanMark;
        private int m_rankPoint;
        private int m_leagueIdx;
        private int m_minigameCnt;

        private double m_sendTime;    // 하트 보낼 수 있는 시간
        private double m_requestEndTime;    // 하트 요청 시간
        #endregion

        #region Property
        public bool IsEnable { get { return m_isEnable; } }
        public bool IsMyFriend { get { return m_isFriend; } }
        public string ID { get { return m_ID; } }
        public string Name { get { return m_name; } }
        public int Level { get { return m_level; } }
        public int Avatar_IDX { get { return m_avatarIdx; } }
        public int Costume_IDX { get { return m_costumeIdx; } }
        public double LoginTime { get { return m_loginTime; } }
        public string ClanName { get { return m_clanName; } }
        public int ClanMark { get { return m_clanMark; } }
        public int RankPoint { get { return m_rankPoint; } }
        public int LeagueIndex { get { return m_leagueIdx; } }
        public int MiniGameCount { get { return m_minigameCnt; } }

        public double SendTime { get { return m_sendTime; } }
        public double RequestEndTime { get { return m_requestEndTime; } }
        #endregion

        #region Method
        public FriendData(JsonData jsonData)
        {
            // These defaults are what any field keeps when SetData does not assign it, so, for
            // example, a new entry's level starts at 1 rather than 0.
            m_isEnable = true;
            m_isFriend = false;
            m_ID = string.Empty;
            m_name = string.Empty;
            m_level = 1;
            m_avatarIdx = 0;
            m_costumeIdx = 0;
            m_loginTime = 0;
            m_clanName = string.Empty;
            m_clanMark = 0;
            m_rankPoint = 0;
            m_leagueIdx = 0;
            m_sendTime = 0;
            m_requestEndTime = 0;
            m_minigameCnt = 0;
            SetData(jsonData);
        }

        #region Set / Get
        public void SetData(JsonData jsonData)
        {

            // Every refresh re-enables the entry, so an earlier ChangeEnable(false) does not
            // survive a later SetData call.
            m_isEnable = true;

            // 친구는 friend_idx 다른 사람는 u_idx
            if(jsonData.Keys.Contains("friend_idx"))
            {
                ConvertJson.To(jsonData, "friend_idx", ref m_ID);
                m_isFriend = true;
            }
            else if (jsonData.Keys.Contains("u_idx"))
            {
                ConvertJson.To(jsonData, "u_idx", ref m_ID);
                m_isFriend = false;
            }

            // This point is reached whether or not an identifier key was found. If neither key was
            // present, m_ID and m_isFriend keep what they held before, which on a new instance is
            // an empty string and false.
            ConvertJson.To(jsonData, "user_name", ref m_name);
            ConvertJson.To(jsonData, "unit_idx", ref m_avatarIdx);
            ConvertJson.To(jsonData, "costume_idx", ref m_costumeIdx);
            ConvertJson.To(jsonData, "unit_level", ref m_level);
            ConvertJson.To(jsonData, "login_time", ref m_loginTime);
            ConvertJson.To(jsonData, "clan_name", ref m_clanName);
            ConvertJson.To(jsonData, "clan_mark", ref m_clanMark);
            ConvertJson.To(jsonData, "rank_point", ref m_rankPoint);
            ConvertJson.To(jsonData, "league_idx", ref m_leagueIdx);

            // These two timestamps feed SendTime and RequestEndTime. They are taken as doubles
            // exactly as the server sends them, with no conversion to local time here.
            ConvertJson.To(jsonData, "gift_send_cooltime", ref m_sendTime );
            ConvertJson.To(jsonData, "end_time", ref m_requestEndTime );
            
            ConvertJson.To(jsonData, "mini_game_cnt", ref m_minigameCnt);
        }

        public void ChangeEnable(bool pEnable)
        {
            // Only this method can set the flag to false, and the next SetData call sets it back
            // to true.
            m_isEnable = pEnable;
        }
        #endregion
        #endregion
    }
}
