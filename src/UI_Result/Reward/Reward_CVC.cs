/*
 * Uses the base reward flow unchanged; UpdateUI does nothing.
 */
using UI_Result;

namespace UI_Result.Reward
{
    public class Reward_CVC : Reward_Base
    {
        protected override void UpdateUI(){ }
    }
}
