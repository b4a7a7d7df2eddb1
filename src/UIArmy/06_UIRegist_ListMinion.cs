/*
 * Minion list for registration: every row's slot gets AddExp, which turns the registration count
 * of a unit from onRegistCount into a negative value.
 */
using UnityEngine;
using JalroRio;
using UIArmySort;

namespace UIArmy
{
    public class UIArmy_ListRegist : UIArmy_ListMinionBase
    {
        #region delegate
        public System.Func<int, int> onRegistCount;
        #endregion
        #region MyRegion
        protected override void OnUpdateItem(int index, GameObject go)
        {
            base.OnUpdateItem(index, go);
            UIArmy_SlotRegist slotRegist = JalroRio.UITool.FindComponent<UIArmy_SlotRegist>(go);
            if (slotRegist != null)
            {
                slotRegist.onAddExp = AddExp;
            }
        }


        /// <summary>
        /// Returns the negated count, e.g. 3 becomes -3; without a callback it returns 0.
        /// </summary>
        int AddExp(int unitIdx)
        {
            int resultValue = 0;
            if (onRegistCount != null)
            {
                resultValue = onRegistCount(unitIdx) * -1;
            }
            return resultValue;
        }
        #endregion
    }

}
