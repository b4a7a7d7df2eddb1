/*
 * Converts list filter and sort enum values to display text. Each method picks a string table key
 * for the value and resolves it through GlobalFunction.GetString.
 */
namespace UIArmySort
{
    public static class UIArmySort
    {
        #region METHOD

        public static string GetViewTypeString(eViewType viewType)
        {
            int index = 0;
            // A value without a case falls back to key 0, here and in GetSortTypeString.
            switch (viewType)
            {
                case eViewType.ALL: index = 10040403; break;
                case eViewType.HAVE: index = 10040404; break;
                case eViewType.HAVENT: index = 10040405; break;
            }
            return GlobalFunction.GetString(index);
        }

        public static string GetSortTypeString(eSortType sortType)
        {
            int index = 0;
            switch (sortType)
            {
                case eSortType.RARITY: index = 10040407; break;
                case eSortType.LEVEL: index = 10040408; break;
                case eSortType.COST: index = 10040409; break;
                case eSortType.DAMAGE: index = 10040410; break;
                case eSortType.HP: index = 10040411; break;
            }
            return GlobalFunction.GetString(index);
        }
        #endregion METHOD
    }
}
