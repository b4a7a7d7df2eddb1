/*
 * Loads the attack-order view on first use of ScriptAttackSequence and places it under this
 * transform. PrevOpen resets the view and opens it. SelectUnit sends later unit choices to the
 * same loaded instance.
 */
using JalroRio;
using UIArmy;
namespace UIArmy
{
    /// <summary> 공격순서 </summary>
    public class UIArmy_AttackSequence : UIArmy_MainBase
    {
        UISelectAttackSequence m_attackSequence;

        bool IsLoaded
        {
            get { return m_attackSequence != null; }
        }

        UISelectAttackSequence ScriptAttackSequence
        {
            get
            {
                if (m_attackSequence == null)
                {
                    m_attackSequence = UITool.LoadPrefab<UISelectAttackSequence>(transform, "Army/AttackSequence");
                }
                return m_attackSequence;
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            // Index 0 is passed on every open, so the view starts from that unit each time instead
            // of keeping the previous choice.
            ScriptAttackSequence.SetData(0);
            ScriptAttackSequence.Open();
        }

        /// <summary> 선택한 유닛 정보 업데이트 </summary>
        public void SelectUnit(int unitIdx)
        {
            ScriptAttackSequence.SetData(unitIdx);
        }
    }
}
