/*
 * Sorts the user's owned minion records with the shared grouping sort. Each SortData keeps the
 * minion record and the unit table row looked up by its unit index. Level and experience come from
 * the record, rarity and cost from the table row, and HP and damage are derived from both. No bool
 * key exists here.
 */
using System.Collections.Generic;

using Sort;

namespace Sort
{
    public static class SortUsersMinion
    {
        /// <summary>
        /// These positions differ from the unit sorts: INDEX is 0 here but 1 there, so a byte built
        /// from one enum must not be passed to another.
        /// </summary>
        public enum SortType
        {
            INDEX, 
            LEVEL,
            EXP,
            RARITY,         // Int
            COST,           // Int
            HP,             // Float
            DAMAGE,         // Float
        }

        private static SortBase<SortData>.DelegateKeyType dGetPopup = null;

        public static List<SortData> Sort(List<SortData> dataList, List<SSortValue> sortType)
        {
            if (null == dGetPopup) dGetPopup = new SortBase<SortData>.DelegateKeyType(GetKeyType);
            return SortBase<SortData>.Sort_Part(dGetPopup, dataList, sortType, 0);
        }

        public static KeyType GetKeyType(byte sortType)
        {
            switch ((SortType)sortType)
            {
                case SortType.INDEX:
                case SortType.LEVEL:
                case SortType.EXP:
                case SortType.RARITY:
                case SortType.COST: return KeyType.INT;
                case SortType.HP: 
                case SortType.DAMAGE: return KeyType.FLOAT;
            }

            return KeyType.NONE;
        }

        public class SortData : SortDataBase
        {
            public UserDataManager.Users_Minion usersMinion = null;
            private TableUnit.Data unitData = null;

            public SortData(UserDataManager.Users_Minion data)
            {
                this.usersMinion = data;
                // The table row is looked up once here by Unit_IDX and reused for rarity, cost and
                // stats.
                this.unitData = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(usersMinion.Unit_IDX);
            }

            public override int GetIntKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.INDEX: return usersMinion.Unit_IDX;
                    case SortType.LEVEL: return usersMinion.Unit_Level;
                    case SortType.EXP: return usersMinion.Unit_EXP;
                    case SortType.RARITY: return unitData.rarity;
                    case SortType.COST: return unitData.recall_cost;
                }

                return base.GetIntKey(sortType);
            }

            public override float GetFloatKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    // Reads Unit_Level from the record on each call; for example, hp 80,
                    // hp_increase 6 and level 2 give 80 + 6 = 86.
                    case SortType.HP: return (int)unitData.hp + ((this.usersMinion.Unit_Level - 1) * (int)unitData.hp_increase);
                    case SortType.DAMAGE: return (int)unitData.ap + ((this.usersMinion.Unit_Level - 1) * (int)unitData.ap_increase);
                }

                return base.GetFloatKey(sortType);
            }
        }
    }
}
