/*
 * Base for each minigame panel. It holds the delegates the manager injects (target building,
 * common layer and step change), and gives subclasses the current minigame data and a step request
 * that is skipped when no delegate is set.
 */
#region using

using System;

using UnityEngine;
using JalroRio;
using Minigame;

#endregion

namespace Minigame
{
    public class UIMinigameBase : UIObjectBase
    {
        #region Delegate
        /// <summary>
        /// Assigned by UIMinigameManager.Init. Explain calls OnGetCommonLayer directly when it
        /// opens, so these must be set before then.
        /// </summary>
        public Func<int> OnGetTargetBLDG;
        public Func<UICommonLayer> OnGetCommonLayer;

        public Action<Minigame_Step, bool> setMinigameStep;
        #endregion

        #region Scene
        /// <summary>
        /// 미니게임 정보 구하기
        /// </summary>
        /// <returns></returns>
        protected TableMiniGame.Data GetData()
        {
            TableMiniGame.Data data = MiniGameManager.Instance.GetMiniGame();
            return data;
        }
        /// <summary>
        /// 스텝 변경 요청
        /// </summary>
        protected void SetMinigameStep(Minigame_Step type, bool viewAnim = true)
        {
            // Does nothing when no step delegate was assigned.
            if(setMinigameStep != null)
                setMinigameStep(type, viewAnim);
        }
        #endregion
    }
}
