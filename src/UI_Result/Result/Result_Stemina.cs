/*
 * Panel of minion slots showing stamina for the user's selected deck, opened only after PVP,
 * REVENGE or CVC battles and closed for any other mode. Init looks up the grid and its slots once;
 * PrevOpen then fills each slot from the selected deck or sets it to its default.
 */
using UI_Result;
using JalroRio;

namespace UI_Result.Result
{
    public class Result_Stemina : UIObjectBase
    {
        UIGrid m_grid;
        UIMinionSlot[] m_minionSlots;

        protected override void Init()
        {
            // The IsInit guard keeps the grid and slot lookup to one pass; base.Init runs only
            // inside it.
            if (IsInit.Equals(false))
            {
                base.Init();

                // Grid
                m_grid = UITool.FindComponent<UIGrid>(this);
                // Slots are collected from the grid's children and each is initialised once here.
                m_minionSlots = UITool.GetComponentsInChildren<UIMinionSlot>(m_grid, false);
                for (int i = 0; i < m_minionSlots.Length; ++i)
                { m_minionSlots[i].Init(); }
            }
        }

        public void Open(UIResult_Manager.BattleMode _mode, UIResult_Manager.BattleResult _result)
        {
            switch (_mode)
            {
                case UIResult_Manager.BattleMode.PVP:
                case UIResult_Manager.BattleMode.REVENGE:
                case UIResult_Manager.BattleMode.CVC:
                    base.Open(true);
                    break;
                default:
                    this.Close(true);
                    break;
            }
        }
        protected override void PrevOpen()
        {
            base.PrevOpen();

            //덱에 설정된 미니언만
            for (int i = 0; i < m_minionSlots.Length; ++i)
            {
                // Slot i is filled only when the selected deck number exists in users_minion_decks
                // and that deck has position i; e.g. a deck holding positions 0 and 2 fills slots
                // 0 and 2 and sets slot 1 to default.
                if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num)
                    && GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num].ContainsKey(i))
                {
                    int unit_idx = GlobalBase<UserDataManager>.Instance.users_minion_decks[GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num][i].Unit_IDX;
                    // The stamina view flag is set before ResetSetting and SetData so the slot is
                    // built with stamina shown.
                    m_minionSlots[i].m_viewStemina = true;
                    m_minionSlots[i].ResetSetting();
                    m_minionSlots[i].SetData(unit_idx);
                }
                else
                { m_minionSlots[i].SetDefault(); }
            }
        }
    }
}
