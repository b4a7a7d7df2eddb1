/*
 * Shows the selected minion deck: five slot widgets, the deck title, the average summon cost, the
 * maximum summon value and a 3D preview of the deck's prefabs. Init finds the slot and label
 * components once. PrevOpen and Refresh rebuild the display from the selected deck number and
 * users_minion_decks in UserDataManager, looking up each unit in TableUnit. Close turns off the
 * shared 3D camera while this view is active. Release releases the slots and destroys the
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using JalroRio;
using UICard;
using UIArmy;
namespace UIArmy
{
    public class UIArmy_Home : UIArmy_MainBase
    {
        public UISprite m_cameraView;
        public Transform m_transDeck;
        public Transform m_transDeckCost;
        private UIMinionInfo[] m_slotMinion;
        private UILabel m_lblDeckName;
        private UILabel m_lblSummonTotal;
        private UILabel m_lblMaxSummonValue;
        /// <summary>
        /// Holds one unit index per deck slot and is filled by SetDeckMinionIndex. Refresh reads
        /// positions 0 to 4 of this array and of m_slotMinion, so m_slotMinion needs at least five
        /// entries.
        /// </summary>
        private int[] m_minionIndex = new int[5];

        protected override void Init()
        {
            if (IsInit.Equals(false))
            {
                base.Init();

                // Passing true also finds slots that are inactive at this point. The components
                // come back in hierarchy order, and that order decides which widget is slot 0 to
                // 4.
                m_slotMinion = m_transDeck.GetComponentsInChildren<UIMinionInfo>(true);

                m_lblDeckName = JalroRio.UITool.FindComponent<UILabel>(m_transDeckCost.FindChild("lblDeckName"));
                m_lblSummonTotal = JalroRio.UITool.FindComponent<UILabel>(m_transDeckCost.FindChild("lblDeckCost"));
                m_lblMaxSummonValue = JalroRio.UITool.FindComponent<UILabel>(m_transDeckCost.FindChild("lblDeckMax"));

                for (int i = 0; i < m_slotMinion.Length; i++)
                {
                    m_slotMinion[i].SetDefault();
                }
            }
        }

        public override void Release()
        {
            if (IsInit == true)
            {
                m_lblDeckName = null;
                m_lblSummonTotal = null;
                m_lblMaxSummonValue = null;

                for (int i = 0; i < m_slotMinion.Length; i++)
                {
                    m_slotMinion[i].OnRelease();
                }
                m_slotMinion = null;
            }
            base.Release();

            // The GameObject is destroyed after base cleanup, so this view is not reused once
            // Release has run.
            Destroy(gameObject);
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            int selDeckIndex = GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
            Refresh();

            if (m_lblMaxSummonValue != null)
            {
                // The "#,0" format adds group separators and no decimals. For example, 12345 shows
                // as 12,345 under a culture that groups with commas.
                m_lblMaxSummonValue.text = GlobalBase<UserDataManager>.Instance.users.Unit_Recall_CNT.ToString("#,0");
            }
        }

        public override void Close(bool waitAnim = true)
        {
            if (m_cameraView != null &&
                this.IsActive)
            {
                // The camera is disabled only when this view has a camera target and is active.
                // Closing a view that is already inactive leaves the camera as it is.
                SingletonBase<UI3DCamera>.Instance.SetEnable(false);
            }
            base.Close(waitAnim);
        }

        public override void Refresh()
        {
            base.Refresh();

            TableUnit tableUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>();

            // This must run before the loop below, because it clears m_minionIndex and refills it
            // for the currently selected deck.
            SetDeckMinionIndex();

            int totalCost = 0;
            int validMinionCount = 0;

            string[] deck_list = new string[5];
            for (int i = 0; i < 5; ++i)
            {
                // An empty slot keeps index 0 and its widget still receives 0. When GetData
                // returns null, the slot adds nothing to the cost or the count, and its deck_list
                // entry stays null.
                TableUnit.Data data = tableUnit.GetData(m_minionIndex[i]);

                m_slotMinion[i].SetData(m_minionIndex[i]);

                if (data != null)
                {
                    totalCost += data.recall_cost;
                    validMinionCount++;

                    deck_list[i] = data.prefab;
                }
            }

            int titleIndex = 0;
            // Decks 0 to 4 each map to a title string key. Any other deck number leaves titleIndex
            // at 0.
            switch (SelectDeckIndex())
            {
                case 0: titleIndex = 10040305; break;
                case 1: titleIndex = 10040306; break;
                case 2: titleIndex = 10040307; break;
                case 3: titleIndex = 10040118; break;
                case 4: titleIndex = 10040119; break;
            }
            // The string for key 10040144 is used as the format pattern, and the deck title fills
            // {0}.
            m_lblDeckName.text = System.String.Format(GlobalFunction.GetString(10040144), GlobalFunction.GetString(titleIndex));

            if (validMinionCount > 0)
            {
                // The cost is averaged over filled slots only and shown with at most two decimals.
                // For example, costs 3, 4 and 4 give 11 / 3 = 3.666..., which shows as 3.67.
                m_lblSummonTotal.text = System.String.Format("{0}", ((float)totalCost / (float)validMinionCount).ToString("0.##"));
            }
            else
            {
                m_lblSummonTotal.text = "0";
            }

            // The preview is pushed only while the view and its hide group are both visible, so a
            // refresh while the view is hidden does not redraw the camera.
            if (IsActive == true &&
                m_hideGroup.activeSelf == true)
            {
                // The camera targets the m_cameraView sprite with an empty rect and then shows one
                // minion prefab for each deck slot.
                SingletonBase<UI3DCamera>.Instance.TargetUI(m_cameraView, new Rect(0, 0, 0, 0));
                SingletonBase<UI3DCamera>.Instance.ViewPrefab(UI3DCamera.TYPE.MINION, deck_list);
            }
        }

        void SetDeckMinionIndex()
        {
            // The array is cleared first, so slots missing from the selected deck read 0 and not a
            // previous deck's units.
            for (int i = 0; i < m_minionIndex.Length; ++i)
            { m_minionIndex[i] = 0; }
            if (GlobalBase<UserDataManager>.Instance.users_minion_decks.ContainsKey(SelectDeckIndex()) == true)
            {
                Dictionary<int, UserDataManager.Users_Minion_Deck>.Enumerator it = GlobalBase<UserDataManager>.Instance.users_minion_decks[SelectDeckIndex()].GetEnumerator();
                while (it.MoveNext() == true)
                {
                    // Each dictionary key is used directly as the slot position, so keys must stay
                    // within 0 to 4 to fit m_minionIndex.
                    m_minionIndex[it.Current.Key] = it.Current.Value.Unit_IDX;
                }
            }
        }

        /// <summary>
        /// The deck number is read from user data on every call, so Refresh and SetDeckMinionIndex
        /// always use the current selection.
        /// </summary>
        public int SelectDeckIndex()
        {
            return GlobalBase<UserDataManager>.Instance.users.Unit_Deck_Select_Num;
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            Close(true);
        }
    }
}
