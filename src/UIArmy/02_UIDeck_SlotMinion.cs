/*
 * Allows dragging a minion slot only when the player owns that minion and the deck screen is on
 * the EDIT page.
 */
using UnityEngine;
using JalroRio;
using UICard;

namespace UIArmy
{
    public class UIArmy_SlotMinion : UIArmy_SlotMinionBase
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

        protected override void UpdateUI()
        {
            base.UpdateUI();
            var user = GlobalBase<UserDataManager>.Instance.GetMinion(Data);
            //view drag only my character
            if (user == null)
            {
                // Reached only when user is null, so this always disables dragging.
                SetDragEnable(user != null);
            }
            else
            {
                switch (currentPage)
                {
                    case UIDeckManager.DeckPage.EDIT:
                        SetDragEnable(user != null);
                        break;

                    default:
                        SetDragEnable(false);
                        break;
                }
            }
        }
    }
}
