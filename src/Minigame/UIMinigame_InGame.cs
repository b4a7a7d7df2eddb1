/*
 * Drives the in-game minigame HUD: widgets are looked up once in Init, and each open closes the
 * shared common layer and fills the labels and progress icon from the current table row. The
 * object camera is opened and the aim marker shown only when the camera has a target. Update
 * redraws the countdown every frame from MiniGameManager, while UpdateSuccessCount is public and
 * refreshes the progress text only when called. Every close or destroy closes the object camera,
 * and the retire button goes through OnClickBack to MiniGameManager.RetireGame.
 */
using JalroRio;
using UnityEngine;

namespace Minigame
{
    public class UIMinigame_InGame : UIMinigameBase
    {
        UILabel m_lblMinigameName;
        UILabel m_lblMinigameTip;

        UISprite m_imgProgressType;
        UILabel m_lblProgress;
        ResourceAttacher m_effBomb;

        UILabel m_lblRemainTime;

        UIButton m_btnRetire;

        GameObject m_objAim;

        protected override void Init()
        {
            base.Init();

            // The lookup runs only while the first cached label is still null, so later Init calls
            // reuse the same widgets.
            if (m_lblMinigameName == null)
            {
                Transform tr = transform;
                m_lblMinigameName = tr.FindChild("Anim/Title/lblGameName").GetComponent<UILabel>();
                m_lblMinigameTip = tr.FindChild("Anim/Tip/lblTip").GetComponent<UILabel>();

                m_imgProgressType = tr.FindChild("Anim/Progress/iconProgress").GetComponent<UISprite>();
                m_lblProgress = tr.FindChild("Anim/Progress/lblProgress").GetComponent<UILabel>();
                // The bomb effect sits under the progress icon; it starts hidden and SetData
                // switches it per game type.
                m_effBomb = UITool.FindComponent<ResourceAttacher>(m_imgProgressType, "Effect_Bomb");
                m_effBomb.SetActive(false);

                m_lblRemainTime = tr.FindChild("Anim/PlayTime/lblRemainTime").GetComponent<UILabel>();

                m_objAim = tr.FindChild("Anim/Tip/Aim").gameObject;

                m_btnRetire = tr.FindChild("Top/BtnCancel").GetComponent<UIButton>();
                // EventDelegate.Set replaces existing handlers, so the retire button triggers only
                // OnClickBack.
                EventDelegate.Set(m_btnRetire.onClick, new EventDelegate(OnClickBack));
            }
        }

        protected override void PrevOpen()
        {
            // The selection screen opens the common layer, so it is closed here before the HUD
            // shows.
            if (OnGetCommonLayer().IsActive == true)
            {
                OnGetCommonLayer().Close(true);
            }

            // The aim marker follows whether the camera has a target; the camera is opened only in
            // that case.
            if (SingletonBase<UIObjectCamera>.Instance.targetObj != null)
            {
                SingletonBase<UIObjectCamera>.Instance.Open();
                m_objAim.SetActive(true);
            }
            else
            {
                m_objAim.SetActive(false);
            }

            base.PrevOpen();

            SetData();
        }

        protected override void PostClose()
        {
            base.PostClose();

            // Closes the object camera on every close, whether or not PrevOpen opened it.
            SingletonBase<UIObjectCamera>.Instance.Close();
        }

        private void OnDestroy()
        {
            // Reads the singleton only if it already exists, so tearing the panel down does not go
            // through Instance when there is no camera.
            if (SingletonBase<UIObjectCamera>.Instantiated == true)
            {
                SingletonBase<UIObjectCamera>.Instance.Close();
            }
        }

        void Update()
        {
            UpdateRemainTime();
        }

        void SetData()
        {
            TableMiniGame.Data data = GetData();

            m_lblMinigameName.text = data.name;
            m_lblMinigameTip.text = data.desc_tip;

            string imgName = SingletonBase<MiniGameManager>.Instance.GetMinigameSpriteName(data.game_type);
            switch(data.game_type)
            {
                // Only the bomb type shows the effect; every other type hides it, so a reused
                // panel does not keep it from the previous game.
                case Global.MiniGameType.MINIGAME_BOMB:
                    m_effBomb.SetActive(true);
                    break;
                default:
                    m_effBomb.SetActive(false);
                    break;
            }

            m_imgProgressType.spriteName = imgName;
            // Resizes the icon to the new sprite's native size, because different game types use
            // different sprites.
            m_imgProgressType.MakePixelPerfect();

            UpdateSuccessCount();
            UpdateRemainTime();
        }

        public void UpdateSuccessCount()
        {
            TableMiniGame.Data data = GetData();
            // The format string comes from GetString by id; argument 0 is the current success
            // count and argument 1 is the three-star goal from the table row.
            m_lblProgress.text = string.Format(GlobalFunction.GetString(10080024), SingletonBase<MiniGameManager>.Instance.SuccessCount, data.star3_goal_cnt);
        }

        void UpdateRemainTime()
        {
            float timer = SingletonBase<MiniGameManager>.Instance.RemainTime;
            // The label rounds up but the colour uses the raw timer: at 9.2 seconds the time shows
            // as 10 and the colour is already red.
            int time = Mathf.CeilToInt(timer);

            if (timer < 10)
            {
                m_lblRemainTime.color = Color.red;
            }
            else if (timer < 30)
            {
                m_lblRemainTime.color = Color.yellow;
            }
            else
            {
                m_lblRemainTime.color = Color.white;
            }

            // Prints minutes and seconds within the hour: 125 gives "02 : 05", and 3725 also gives
            // "02 : 05" because hours are dropped.
            m_lblRemainTime.text = string.Format("{0:D2} : {1:D2}", (time % 3600) / 60, ((time % 3600) % 60));
        }

        public override void OnClickBack()
        {
            base.OnClickBack();

            // The base back handling runs first, then the manager retires the game.
            SingletonBase<MiniGameManager>.Instance.RetireGame();
        }
    }
}
