/*
 * Sorts friend records with the shared grouping sort. GetKeyType tells SortBase which getter to
 * call for each SortType byte. SortData wraps a FriendData and returns the matching field: login
 * time as a double, mini-game count as an int, and name as a string.
 */
using System.Collections.Generic;

using Global;
using Protocols;
using Sort;

namespace Sort
{
    public static class SortFriendData
    {
        public enum SortType
        {
            LOGIN_TIME,  
            MINIGAME,      
            NAME,
        }

        /// <summary>
        /// Created on the first Sort call and reused afterwards.
        /// </summary>
        private static SortBase<SortData>.DelegateKeyType dGetPopup = null;

        /// <summary>
        /// Each SSortValue must carry a SortType value cast to byte; for example, new
        /// SSortValue((byte)SortType.NAME, true) sorts by name ascending.
        /// </summary>
        public static List<SortData> Sort(List<SortData> dataList, List<SSortValue> sortType)
        {
            if (null == dGetPopup) dGetPopup = new SortBase<SortData>.DelegateKeyType(GetKeyType);
            return SortBase<SortData>.Sort_Part(dGetPopup, dataList, sortType, 0);
        }

        public static KeyType GetKeyType(byte sortType)
        {
            switch((SortType)sortType)
            {
                case SortType.MINIGAME: return KeyType.INT;               
                    case SortType.LOGIN_TIME: return KeyType.DOUBLE;
                    case SortType.NAME: return KeyType.STRING;
            }

            // Any other byte gets NONE, for which Sort_Part returns an empty list.
            return KeyType.NONE;
        }

        public class SortData : SortDataBase
        {
            public Friend.FriendData target_data;

            public SortData(Friend.FriendData data)
            {
                this.target_data = data;                
            }

            public override int GetIntKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.MINIGAME: return target_data.MiniGameCount;
                }

                return base.GetIntKey(sortType);
            }

            public override double GetDoubleKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.LOGIN_TIME: return target_data.LoginTime;
                }
                return base.GetDoubleKey(sortType);
            }

            public override string GetStringKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.NAME: return target_data.Name;
                }
                return base.GetStringKey(sortType);
            }
        }
    }
}
