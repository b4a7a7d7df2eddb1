/*
 * Lists the minigames for one building. Init makes one slot per NguiAnim child, instantiating
 * m_objBase when a child has no UIMinigame_Data, and binds each slot's button to OnClick_Minigame
 * with its array index. On open the common layer switches to select mode, and SetData blanks every
 * slot, then fills the first ones from TableMiniGame rows for the current building and enables
 * only their colliders. The prev and next buttons wrap around TableMiniGame.lstBLDG and report the
 * new building through OnChangeBLDG. A slot click reports the table idx through OnSelectMinigame,
 * so both callbacks must be assigned before any click.
 */
using System;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;

namespace Minigame
{
    public class UIMinigame_Select : UIMinigameBase
    {
        public GameObject m_objBase;

        private UIMinigame_Data[] m_slotMinigame = null;

        public Action<int> OnChangeBLDG;
        public Action<int> OnSelectMinigame;

        protected override void Init()
        {
            base.Init();

            if (m_slotMinigame == null)
            {
                // NGUI 오브젝트 처리
                Transform tr = transform;

                // Inactive children are included, so the slot count equals the number of NguiAnim
                // objects under the panel.
                NguiAnim[] anims = tr.GetComponentsInChildren<NguiAnim>(true);

                m_slotMinigame = new UIMinigame_Data[anims.Length];
                for (int i = 0; i < anims.Length; ++i)
                {
                    m_slotMinigame[i] = anims[i].GetComponentInChildren<UIMinigame_Data>();
                    if (m_slotMinigame[i] == null)
                    {
                        // Adds a copy of the m_objBase prefab under the anim and uses its
                        // UIMinigame_Data as the slot.
                        GameObject obj = NGUITools.AddChild(anims[i].transform.gameObject, m_objBase);
                        m_slotMinigame[i] = obj.GetComponent<UIMinigame_Data>();
                    }

                    UIButton btn = m_slotMinigame[i].gameObject.GetComponent<UIButton>();

                    if (btn == null)
                    {
                        btn = m_slotMinigame[i].gameObject.AddComponent<UIButton>();
                    }

                    // The handler is bound by method name, so renaming OnClick_Minigame breaks it;
                    // parameter 0 holds this iteration's slot index i.
                    EventDelegate delegateBtn = new EventDelegate();
                    delegateBtn.target = this;
                    delegateBtn.methodName = "OnClick_Minigame";
                    delegateBtn.parameters[0] = new EventDelegate.Parameter(i);
                    EventDelegate.Set(btn.onClick, delegateBtn);
                }

                UIButton btnPrev = (UIButton)tr.FindChild("btnPrev").GetComponent<UIButton>();
                UIButton btnNext = (UIButton)tr.FindChild("btnNext").GetComponent<UIButton>();

                EventDelegate.Set(btnPrev.onClick, new EventDelegate(OnClick_PrevBLDG));
                EventDelegate.Set(btnNext.onClick, new EventDelegate(OnClick_NextBLDG));
            }
        }

        protected override void PrevOpen()
        {
            // The in-game HUD closes the common layer, so it is reopened here when needed.
            if (OnGetCommonLayer().IsActive == false)
            {
                OnGetCommonLayer().Open(true);
            }
            OnGetCommonLayer().ChangeLayerType(UICommonLayer.Layer_Type.SELECT_LAYER, 10110001);

            base.PrevOpen();
            SetData();
        }

        protected override void PrevClose()
        {
            base.PrevClose();

            if (IsActive == true)
            {
                OnGetCommonLayer().ChangeLayerType(UICommonLayer.Layer_Type.NONE, 0);
            }
        }

        public void SetData()
        {
            for (int i = 0; i < m_slotMinigame.Length; i++)
            {
                // Every slot is blanked and made unclickable, so slots beyond the current
                // building's games stay inert.
                m_slotMinigame[i].SetData(0);
                m_slotMinigame[i].GetComponent<Collider>().enabled = false;
            }

            TableMiniGame tableMiniGame = SingletonBase<TableManager>.Instance.Get<TableMiniGame>();
            List<TableMiniGame.Data> lstMinigame = tableMiniGame.GetDataList(OnGetTargetBLDG());

            // Row i of the building's list goes into slot i, in table order.
            for (int i = 0; i < lstMinigame.Count; ++i)
            {
                m_slotMinigame[i].SetData(lstMinigame[i].idx);
                m_slotMinigame[i].GetComponent<Collider>().enabled = true;
            }
        }
        #region OnClick Event
        void OnClick_PrevBLDG()
        {
            TableMiniGame tableMiniGame = SingletonBase<TableManager>.Instance.Get<TableMiniGame>();
            List<int> lstBLDG = tableMiniGame.lstBLDG;
            int currBLDG = OnGetTargetBLDG();
            // If the current building is not in the list, the search leaves index 0.
            int currIndex = 0;

            for (int i = 0; i < lstBLDG.Count; ++i)
            {
                if (lstBLDG[i] == currBLDG)
                {
                    currIndex = i;
                    break;
                }
            }

            // Wraps backwards: with list [A, B, C] and current A, the index becomes 3 and C is
            // chosen. A building missing from the list also ends up at C.
            if (currIndex == 0)
            {
                currIndex = lstBLDG.Count;
            }

            OnChangeBLDG(lstBLDG[currIndex - 1]);
        }

        void OnClick_NextBLDG()
        {
            TableMiniGame tableMiniGame = SingletonBase<TableManager>.Instance.Get<TableMiniGame>();
            List<int> lstBLDG = tableMiniGame.lstBLDG;
            int currBLDG = OnGetTargetBLDG();
            int currIndex = 0;

            for (int i = 0; i < lstBLDG.Count; ++i)
            {
                if (lstBLDG[i] == currBLDG)
                {
                    currIndex = i;
                    break;
                }
            }

            // Wraps forwards: with current C at index 2, the index becomes -1 and A is chosen; a
            // building missing from the list picks B.
            if (currIndex >= lstBLDG.Count - 1)
            {
                currIndex = -1;
            }

            OnChangeBLDG(lstBLDG[currIndex + 1]);
        }

        void OnClick_Back()
        {
            SingletonBase<UIManager>.Instance.Get<UIMinigameManager>().OnClickBack();
        }

        void OnClick_Minigame(int idx)
        {
            // Passes the table idx stored in the slot, not the slot position; blank slots cannot
            // be clicked because their colliders are off.
            OnSelectMinigame(m_slotMinigame[idx].IDX);
        }
        #endregion
    }
}
