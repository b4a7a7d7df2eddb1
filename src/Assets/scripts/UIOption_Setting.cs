/*
 * An options panel holds BGM and SFX volume sliders and two push-notification toggles. Volumes are
 * stored in ObscuredPrefs with a default of 1, and each slider change saves the value and applies
 * it to the sound systems at once. The toggles mirror flags held in UserDataManager and send a
 * server request when changed. The reply updates user data, informs the SDK manager and calls
 * Refresh, so the toggles show the stored values. isOpened is false from PrevOpen until PostOpen,
 * so toggle changes made by Refresh while opening send no request.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using Gist;
using System.Collections.Generic;

namespace Option
{
    public class UIOption_Setting : JalroRio.UIObjectBase, IOption
    {
        private UISlider m_sliderBGM    = null;
        private UISlider m_sliderSFX    = null;

        private UIToggle m_tglPush		= null;
        private UIToggle m_tglPushNight	= null;

        /// <summary>
        /// Guards both push handlers. It is false while the panel opens, so values set by Refresh
        /// are not sent back to the server.
        /// </summary>
        private bool isOpened           = false;

        #region implementation of UIObjectBase

        protected override void Init()
        {
            if( IsInit == false )
            {
                base.Init();

                Transform _transform = transform;

                m_sliderBGM = JalroRio.UITool.FindComponent< UISlider >( _transform, "BGM" );
                EventDelegate.Add( m_sliderBGM.onChange, OnChangeBGM );

                m_sliderSFX = JalroRio.UITool.FindComponent< UISlider >( _transform, "SFX" );
                EventDelegate.Add( m_sliderSFX.onChange, OnChangeSFX );

                m_tglPush = JalroRio.UITool.FindComponent<UIToggle>(_transform, "Push/Push");
                EventDelegate.Add(m_tglPush.onChange, OnChangePush);

                m_tglPushNight = JalroRio.UITool.FindComponent<UIToggle>(_transform, "Push/PushNight");
                EventDelegate.Add(m_tglPushNight.onChange, OnChangePushNight);
            }
        }
        protected override void PrevOpen()
        {
            // Cleared before Refresh runs, so any toggle change it causes is ignored by
            // OnChangePush and OnChangePushNight.
            isOpened = false;
            base.PrevOpen();

            Refresh();
        }
        protected override void PostOpen()
        {
            base.PostOpen();

            isOpened = true;
        }

        public override void Refresh()
        {
            base.Refresh();

            // 1f applies when nothing has been saved yet, which means full volume.
            m_sliderBGM.value = ObscuredPrefs.GetFloat( "Opt_VolumeBGM", 1f );
            m_sliderSFX.value = ObscuredPrefs.GetFloat( "Opt_VolumeSFX", 1f );
			
			// The toggles show the flags from UserDataManager, which OnResponsePush and
			// OnResponsePushNight update from server replies.
			m_tglPush.Set(JalroRio.GlobalBase<UserDataManager>.Instance.users.Push_Yn, false);
			m_tglPushNight.Set(JalroRio.GlobalBase<UserDataManager>.Instance.users.Push_Night_Yn, false);
        }
        #endregion

        #region EventDelegate_function
        private void OnChangeBGM()
        {
            ObscuredPrefs.SetFloat( "Opt_VolumeBGM", m_sliderBGM.value );

            // The value is applied both to SoundManager and to GameMain, so both music paths
            // follow the slider.
            SoundManager.SetVolumeMusic( m_sliderBGM.value );

            JalroRio.GlobalBase< GameMain >.Instance.SetBGMVolume( m_sliderBGM.value );
        }

        private void OnChangeSFX()
        {
            ObscuredPrefs.SetFloat( "Opt_VolumeSFX", m_sliderSFX.value );

            SoundManager.SetVolumeSFX( m_sliderSFX.value );

            // NGUI's own UI sound volume also follows the SFX slider.
            NGUITools.soundVolume = m_sliderSFX.value;
        }

        private void OnChangePush()
		{
            if (isOpened)
            {
                RequestPush(m_tglPush.value);
			}
		}

		private void OnChangePushNight()
		{
			if(isOpened)
			{
				RequestPushNight(m_tglPushNight.value);
			}
		}
        #endregion

        #region override IOption

        /// <summary>
        /// Always returns false; the panel keeps no inner popup state to close.
        /// </summary>
        public bool ClosePopup()
        {
            return false;
        }
        #endregion

        #region PushSetting
        public void RequestPush(bool flag)
		{
			Dictionary<string, object> package = GlobalFunction.GetBasePackget();

			package.Add("push_yn", (flag) ? "Y" : "N");

			// The flag is sent as "Y" or "N" under push_yn.
			JalroRio.SingletonBase<RequestHandler>.Instance.Request("/user/push_yn", package, OnResponsePush, true);
		}

		void OnResponsePush(LitJson.JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true)
			{
				JalroRio.GlobalBase <UserDataManager>.Instance.UpdateData(jsonData);

				JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.SetPushEnable(JalroRio.GlobalBase <UserDataManager>.Instance.users.Push_Yn);
			}

			// Refresh also runs on failure, so a rejected change snaps the toggle back to the
			// stored flag.
			Refresh();
		}

		public void RequestPushNight(bool flag)
		{
			Dictionary<string, object> package = GlobalFunction.GetBasePackget();

			package.Add("push_yn", (flag) ? "Y" : "N");

			// The night setting reuses the push_yn key; only the endpoint differs from
			// RequestPush.
			JalroRio.SingletonBase<RequestHandler>.Instance.Request("/user/push_night_yn", package, OnResponsePushNight, true);
		}

		void OnResponsePushNight(LitJson.JsonData jsonData, int errorCode)
		{
			if (GlobalFunction.IsSuccess(jsonData, errorCode, RequestHandler.EERROR_SHOW_TYPE.SYSTEM_MESSAGE) == true)
			{
				JalroRio.GlobalBase <UserDataManager>.Instance.UpdateData(jsonData);

				// The SDK manager receives the flag as UserDataManager holds it after UpdateData,
				// not the value that was requested.
				JalroRio.SingletonBase<ThirdPartySDKManager>.Instance.SetPushNightEnable(JalroRio.GlobalBase <UserDataManager>.Instance.users.Push_Night_Yn);
			}

			Refresh();
		}

		#endregion
	}
}
