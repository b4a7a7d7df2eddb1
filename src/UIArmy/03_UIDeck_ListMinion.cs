/*
 * Minion list for the deck screen; on the EDIT page a slot click first turns off unit change mode,
 * then the base click runs.
 */
using UnityEngine;
using JalroRio;

namespace UIArmy
{
    public class UIArmy_ListMinion : UIArmy_ListMinionBase
    {
        #region property
        private UIDeckManager _deckManager;
        public UIDeckManager DeckManager
        {
            get
            {
                if (_deckManager == null)
                {
                    _deckManager = JalroRio.SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                }
                return _deckManager;
            }
        }

        private UIDeckManager.DeckPage currentPage { get { return DeckManager.currPage; } }
        #endregion
        public override void OnClick_Slot(int data, GameObject go)
        {
            if (this.currentPage == UIDeckManager.DeckPage.EDIT)
            {
                DeckManager.SetUnitChangeMode(UIArmy_UnitChange.ChangeMode.NONE);
            }
            base.OnClick_Slot(data, go);
        }

    }
}
