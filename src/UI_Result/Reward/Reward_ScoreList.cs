/*
 * Row filler for a list of int scores. Each row is labelled with a round number counting down from
 * the item count, and only the first row animates from zero when the onIsAnim callback returns
 * true.
 */
using System;
using UnityEngine;

namespace UI_Result.Reward
{
    public class Reward_ScoreList : UIListBase<int>
    {
        public Func<bool> onIsAnim;

        protected override void OnUpdateItem(int index, GameObject go)
        {
            base.OnUpdateItem(index, go);

            int value = this.GetData(index);
            UILabel lblRound = go.transform.FindChild("lblRound").GetComponent<UILabel>();
            UINumber lblScore = go.transform.FindChild("lblScore").GetComponent<UINumber>();

            // Round is the count minus the index, so with 3 items index 0 reads "3Round" and index
            // 2 reads "1Round".
            string round = string.Format("{0}Round", this.GetItemCount() - index);
            lblRound.text = round;

            // Only row 0 animates, starting from 0 and counting up to value with 0.5 as the
            // duration argument; every other row is set to its value at once.
            if (IsAnim() && index == 0)
            {
                lblScore.Set(0.0f, 0.0f);
                lblScore.AddValue(value, value, 0.5f);
            }
            else
            {
                lblScore.Set(value, value);
            }
        }

        private bool IsAnim()
        {
            // With no callback assigned, no row animates.
            return onIsAnim != null && onIsAnim();
        }
    }
}
