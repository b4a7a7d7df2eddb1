/*
 * Tab button for one deck manager page. It writes the page title into every child UILabel,
 * switches the Enable and Disable children when selected, and passes clicks to the owning
 * UIArmy_Tab.
 */
using UnityEngine;

namespace UIArmy.Tab
{
    public class UIArmy_TabSlot : UIListSlotBase<UIDeckManager.DeckPage>
    {
        public override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                // Labels are set only on the first Init, so when UpdateUI calls Init again, a slot
                // whose Data has changed keeps its old title.
                UILabel[] labels = JalroRio.UITool.GetComponentsInChildren<UILabel>(this, true);

                string text = GetTabTitle(Data);
                for (byte i = 0; i < labels.Length; ++i)
                {
                    labels[i].text = text;
                }
            }
        }

        string GetTabTitle(UIDeckManager.DeckPage deck_page)
        {
            int nKey = 0;

            // Pages without a case keep key 0.
            switch (deck_page)
            {
                case UIDeckManager.DeckPage.HOME: nKey = 10040142; break;
                case UIDeckManager.DeckPage.EDIT: nKey = 10040143; break;
                case UIDeckManager.DeckPage.COMPOSE: nKey = 10040121; break;
                case UIDeckManager.DeckPage.COMPOSE_RANDOM: nKey = 10040145; break;
                case UIDeckManager.DeckPage.UNIT_LAB_ATTR: nKey = 10040166; break;
                case UIDeckManager.DeckPage.ATTACK_SEQUENCE: nKey = 10040170; break;
            }

            return GlobalFunction.GetString(nKey);
        }

        protected override void UpdateUI()
        {
            Init();
        }

        public override void OnSlotSelect(bool isSelect)
        {
            base.OnSlotSelect(isSelect);

            // Either child may be missing. Each is toggled only if it is found: Enable is shown
            // when selected and Disable when not.
            GameObject enabled = JalroRio.UITool.FindGameObject(gameObject, "Enable");
            GameObject disabled = JalroRio.UITool.FindGameObject(gameObject, "Disable");
            if (enabled != null)
            { enabled.SetActive(isSelect); }
            if (disabled != null)
            { disabled.SetActive(!isSelect); }
        }

        protected override void OnClickSlot()
        {
            // m_controller must be a UIArmy_Tab, or the cast below throws.
            base.OnClickSlot();

            ((UIArmy_Tab)m_controller).OnClick_Tab(Data);
        }
    }
}
