/*
 * Shows the result of a finished minigame in two phases. PrevOpen hides every result widget and
 * sets the star sprites from MiniGameManager.StarNum, and PostOpen starts a coroutine that reveals
 * them in order. The clear or fail banner is chosen by IsRetire, then the star grade animates in,
 * the reward group follows only when the game was not retired, and the confirm button appears
 * last. Rewards are kept per slot in a list of ItemData that grows on demand, and the public
 * four-argument SetReward fills a slot from outside. Confirm returns the minigame step to NONE.
 */
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;

namespace Minigame
{
    public class UIMinigame_Reward : UIMinigameBase
    {
        ResourceAttacher m_animClear = null;
        ResourceAttacher m_animFail = null;
        NguiAnimSystem m_animClearGrade = null;
        UISprite[] m_imgStar = null;

        NguiAnimSystem m_animReward = null;
        UISprite m_imgBox = null;
        UICard.UIItemInfo m_infoReward = null;

        UIButton m_btnConfirm = null;

        List<ItemData> m_lstReward = null;

        protected override void Init()
        {
            base.Init();

            // The lookup runs only while m_animClear is still null, so widgets are found once per
            // instance.
            if (m_animClear == null)
            {
                Transform tr = transform;
                m_animClear = tr.FindChild("TopLabel/ClearAttacher").GetComponent<ResourceAttacher>();
                m_animFail = tr.FindChild("TopLabel/FailAttacher").GetComponent<ResourceAttacher>();
                m_animClear.targetActivate = false;
                m_animFail.targetActivate = false;
                m_animClear.SetActive(false);
                m_animFail.SetActive(false);

                m_animClearGrade = tr.FindChild("ClearGrade").GetComponent<NguiAnimSystem>();
                // Inactive children are included, so the stars are found while ClearGrade is
                // hidden; the returned order decides which stars count as earned.
                m_imgStar = m_animClearGrade.GetComponentsInChildren<UISprite>(true);

                m_animReward = tr.FindChild("RewardGroup").GetComponent<NguiAnimSystem>();
                m_imgBox = tr.FindChild("RewardGroup/Slot/imgBox").GetComponent<UISprite>();
                m_infoReward = UITool.FindComponent<UICard.UIItemInfo>(tr, "RewardGroup/Slot/Item");

                m_btnConfirm = tr.FindChild("BtnConfirm").GetComponent<UIButton>();
                EventDelegate.Set(m_btnConfirm.onClick, new EventDelegate(OnClick_Confirm));
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();

            SetData();
        }

        protected override void PostOpen()
        {
            base.PostOpen();

            StartCoroutine(RewardAnimation());
        }

        void SetData()
        {
            TableMiniGame.Data data = GetData();

            m_animClear.SetActive(false);
            m_animFail.SetActive(false);
            // Everything starts hidden so RewardAnimation can reveal the parts in sequence and a
            // reopened panel shows nothing from the last result.
            m_animClearGrade.gameObject.SetActive(false);
            m_animReward.gameObject.SetActive(false);
            m_btnConfirm.gameObject.SetActive(false);
            int StarNum = SingletonBase<MiniGameManager>.Instance.StarNum();
            
            for (int i = 0; i < m_imgStar.Length; i++)
            {
                // With StarNum 2, the sprites at index 0 and 1 get the full star and every later
                // one gets the back sprite.
                if (StarNum > i)
                {
                    m_imgStar[i].spriteName = "Icon_Star_big";
                }
                else
                {
                    m_imgStar[i].spriteName = "Icon_Star_big_Back";
                }
            }
            // With zero stars the reward item is hidden; with stars and reward_type "F", slot 0 is
            // shown.
            if (StarNum.Equals(0))
            {
                m_infoReward.SetActive(false);
            }
            else if (data.reward_type == "F")
            {
                SetReward(0);
            }
        }
        /// <summary>
        /// Pads the list with empty ItemData until slotIdx exists, so setting slot 2 on an empty
        /// list adds three entries; an existing slot is overwritten.
        /// </summary>
        public void SetReward(int slotIdx, Global.EDEF_ITEM_TYPE item_type, int item_idx, int item_cnt)
        {
            if (m_lstReward == null)
            {
                m_lstReward = new List<ItemData>();
            }
            while (m_lstReward.Count <= slotIdx)
            {
                m_lstReward.Add(new ItemData());
            }
            m_lstReward[slotIdx].SetData(item_type, item_idx, item_cnt);
        }

        /// <summary>
        /// Uses the same padding, so reading a slot never set returns an empty ItemData instead of
        /// throwing.
        /// </summary>
        ItemData GetRewardData(int slotIdx)
        {
            if (m_lstReward == null)
            {
                m_lstReward = new List<ItemData>();
            }
            while (m_lstReward.Count <= slotIdx)
            {
                m_lstReward.Add(new ItemData());
            }
            return m_lstReward[slotIdx];
        }

        void SetReward(int slotIdx)
        {
            ItemData item = GetRewardData(slotIdx);
            m_infoReward.SetActive(true);
            m_infoReward.SetData(item);
        }

        IEnumerator RewardAnimation()
        {
            // Waits until the end of a frame after PrevOpen hid everything before revealing
            // anything.
            yield return YieldInsturctionCache.WaitForEndOfFrame;

            // IsRetire picks both the banner and its sound effect.
            if (SingletonBase<MiniGameManager>.Instance.IsRetire.Equals(false))
            {
                SoundManager.PlaySFX("minigame_clear");
                m_animClear.SetActive(true);
            }
            else
            {
                SoundManager.PlaySFX("minigame_fail_star");
                m_animFail.SetActive(true);
            }

            m_animClearGrade.gameObject.SetActive(true);
            m_animClearGrade.PlayForward();
            if (SingletonBase<MiniGameManager>.Instance.IsRetire.Equals(false))
            {
                SoundManager.PlaySFX("minigame_star_sfx");
            }
            // The next step waits for the grade animation's move-in time.
            yield return YieldInsturctionCache.WaitForSeconds(m_animClearGrade.MoveInTime());
            if (SingletonBase<MiniGameManager>.Instance.IsRetire.Equals(false))
            {
                m_animReward.gameObject.SetActive(true);
                m_animReward.PlayForward();
            }
            // This wait runs even when the reward group stayed hidden on retire, so the confirm
            // button appears after the same delay either way.
            yield return YieldInsturctionCache.WaitForSeconds(m_animReward.MoveInTime() + 0.2f);

            m_btnConfirm.gameObject.SetActive(true);
        }

        void OnClick_Confirm()
        {
            SetMinigameStep(Minigame_Step.NONE, true);
        }
    }
}
