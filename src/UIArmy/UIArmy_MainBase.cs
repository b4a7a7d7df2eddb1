/*
 * Base class for army panels. It holds an optional hide group and a UIDeckManager fetched on first
 * use. Hide hides or shows the group and, by default, refreshes the panel when it is shown again.
 */
using JalroRio;
using UnityEngine;

namespace UIArmy
{
    public abstract class UIArmy_MainBase : UIObjectBase
    {
        public GameObject m_hideGroup;

        UIDeckManager _deckManager;
        public UIDeckManager DeckManager
        {
            get
            {
                if (_deckManager == null)
                {
                    _deckManager = SingletonBase<UIManager>.Instance.Get<UIDeckManager>();
                }
                return _deckManager;
            }
        }

        public void Hide(bool flag, bool refresh = true)
        {
            if (m_hideGroup != null)
            { m_hideGroup.SetActive(!flag); }
            // Refresh runs only when the panel is shown. Hiding the panel never triggers a
            // refresh.
            if (flag == false)
            {
                if (refresh == true)
                { Refresh(); }
            }
        }
    }
}
