/*
 * Shows either a register panel or a cannot-register panel for one unit. Registering is possible
 * when the unit has positive slot_point and the minion's Unit_EXP exceeds the count already
 * assigned. The owner supplies the unit index, the assigned count and the register action through
 * delegates; an unset delegate yields 0 or does nothing.
 */
using UnityEngine;

using JalroRio;

namespace UIArmy
{
    public class UIArmy_PopupRegist : UIObjectBase
    {
        // Event
        public System.Action onRefresh;

        // Func
        public System.Func<int> onGetUnitIndex;
        /// <summary>
        /// Called when the register button is clicked.
        /// </summary>
        public System.Action onRegist;
        /// <summary>
        /// Supplies the total already assigned; it is subtracted from the minion's Unit_EXP.
        /// </summary>
        public System.Func<int> onGetRegistCount;

        // Component
        public Transform transInfo;

        private GameObject m_objRegist;
        private UIButton m_btnRegist;

        private GameObject m_objCant;



        // --- Function ---

        /// <summary>
        /// 초기화
        /// </summary>
        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                // Without an explicit info root, child lookups search this object's own transform.
                if (transInfo == null)
                {
                    transInfo = base.transform;
                }

                m_objRegist = UITool.FindGameObject(transInfo, "Regist");

                m_btnRegist = UITool.FindComponent<UIButton>(m_objRegist, "btnRegist");
                if (m_btnRegist != null)
                {
                    EventDelegate.Set(m_btnRegist.onClick, new EventDelegate(OnClickRegist));
                }

                m_objCant = UITool.FindGameObject(transInfo, "Cant");
            }
        }

        /// <summary>
        /// 새로고침
        /// </summary>
        public override void Refresh()
        {
            UpdateUI();
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            UpdateUI();
        }

        /// <summary>
        /// UI 갱신
        /// </summary>
        private void UpdateUI()
        {
            int unitIndex = GetUnitIndex();
            TableUnit.Data dataUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(unitIndex);
            UserDataManager.Users_Minion dataMinion = GlobalBase<UserDataManager>.Instance.GetMinion(unitIndex);

            bool isRegist = false;
            // A missing table row, missing minion data or zero slot_point leaves isRegist false.
            // Example: Unit_EXP 5 with 3 assigned gives 2, so registering is allowed; with 5
            // assigned it is not.
            if (dataUnit != null && dataUnit.slot_point > 0 && dataMinion != null)
            {
                int usePoint = dataMinion.Unit_EXP - GetRegistCount();
                isRegist = usePoint > 0;
            }

            if (m_objRegist != null)
            {
                m_objRegist.SetActive(isRegist);
            }

            if (m_objCant != null)
            {
                m_objCant.SetActive(!isRegist);
            }

            // The button state follows the same flag as the panels.
            UITool.SetButtonEnable(m_btnRegist, isRegist);
        }

        /// <summary>
        /// 유닛 인덱스 받아오기
        /// </summary>
        private int GetUnitIndex()
        {
            if (onGetUnitIndex != null)
            {
                return onGetUnitIndex();
            }
            return 0;
        }

        /// <summary>
        /// 배정한 전체 점수 받아오기
        /// </summary>
        private int GetRegistCount()
        {
            if (onGetRegistCount != null)
            {
                return onGetRegistCount();
            }
            return 0;
        }

        private void OnClickRegist()
        {
            if (onRegist != null)
            {
                onRegist();
            }
        }


    }
}
