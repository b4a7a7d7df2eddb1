/*
 * Sorts unit-composition entries with the shared grouping sort. Each SortData is built from a
 * composition row. Its constructor looks up the unit table row for the composed unit and reads
 * ownership and level from the user's minion dictionary once, so later key reads use those stored
 * values. GetKeyType routes ISGET to the bool getter, four table fields to the int getter and the
 * two derived stats to the float getter.
 */
using System.Collections.Generic;

using Global;
using Protocols;
using Sort;

namespace Sort
{
    public class SortUnitComposeData
    {
        public enum SortType
        {
            ISGET,          // Bool
            INDEX,          // Int
            RARITY,         // Int
            LEVEL,          // Int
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
                // Sorting ISGET descending lists owned units first, since true follows false in
                // ascending order.
                case SortType.ISGET: return KeyType.BOOL;
                case SortType.INDEX: 
                case SortType.RARITY: 
                case SortType.LEVEL: 
                case SortType.COST: return KeyType.INT;  
                case SortType.HP: 
                case SortType.DAMAGE: return KeyType.FLOAT;
            }

            return KeyType.NONE;
        }

        public class SortData : SortDataBase
        {
            public TableUnit.Data dataUnit = null;
            public TableUnitCompose.Data dataUnitCompose = null;

            private bool isGet = false;
            private int level = 0;

            public SortData(TableUnitCompose.Data data)
            {
                this.dataUnitCompose = data;
                this.dataUnit = JalroRio.SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(data.compose_unit_idx);

                // Ownership and level are captured here, so changes to the user's minions after
                // construction are not seen by this object.
                this.isGet = JalroRio.GlobalBase<UserDataManager>.Instance.users_minions.ContainsKey(dataUnitCompose.compose_unit_idx);

                this.level = 0;
                // Level stays 0 when the unit is not owned or its entry is null.
                if(this.isGet)
                {
                    var users = JalroRio.GlobalBase<UserDataManager>.Instance.users_minions[dataUnitCompose.compose_unit_idx];
                    if (users != null)
                    {
                        this.level = users.Unit_Level;
                    }
                }
            }

            public override bool GetBoolKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.ISGET: return this.isGet;
                }

                return base.GetBoolKey(sortType);
            }

            public override int GetIntKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    case SortType.INDEX: return dataUnit.idx;
                    case SortType.RARITY: return dataUnit.rarity;
                    case SortType.COST: return dataUnit.recall_cost;
                    case SortType.LEVEL: return this.level;
                }

                return base.GetIntKey(sortType);
            }

            public override float GetFloatKey(byte sortType)
            {
                switch ((SortType)sortType)
                {
                    // Gives the stat at the stored level: the base plus one increase per level
                    // above 1, with each table value truncated to int first. For hp 100,
                    // hp_increase 10 and level 3, the result is 100 + 2 × 10 = 120.
                    case SortType.HP: return (int)dataUnit.hp + ((this.level - 1) * (int)dataUnit.hp_increase);
                    case SortType.DAMAGE: return (int)dataUnit.ap + ((this.level - 1) * (int)dataUnit.ap_increase);
                }

                return base.GetFloatKey(sortType);
            }
        }
    }
}
