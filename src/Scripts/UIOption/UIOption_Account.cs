/*
 * Builds the account tab of the options screen: it shows the nickname, which login platforms are
 * linked and whether Play Games is signed in, and it offers nickname change, withdrawal and
 * logout. Init looks up every widget once and wires the click handlers. PrevOpen and most server
 * replies call Refresh, which reads the current state back from UserDataManager. Linking a
 * platform is a chain of asynchronous callbacks: a platform ID is fetched, a join check asks the
 * server whether that ID already belongs to an account, and only an unused ID is sent as a link
 * request. The fields tryID and tryPlatform carry the attempt between these callbacks, so a second
 * attempt started before the replies arrive overwrites them.
 */
using JalroRio;
using LitJson;
using System;
using UnityEngine;
using GooglePlayGames;
namespace Option
{
    public class UIOption_Account : UIObjectBase, IOption
    {
        private UIGrid m_grid;

        private UILabel m_lblNickname;

        private UIInput m_inputID;

        private UIGrid m_gridPlatform;

        private UIButton m_btnGoogle;

        private UIButton m_btnFacebook;

        private UIButton m_btnGuest;

        private GameObject m_selectGoogle;

        private GameObject m_selectFacebook;

        private GameObject m_selectGuest;

        private GameObject m_objDeviceId;

        private UILabel m_lblDeviceId;

        private GameObject m_GooglePlayServices;

        private UIButton m_btnPlayServices;

        private UIGrid m_gridButton;

        private UIButton m_btnWithdraw;

        private UIButton m_btnLogout;

        private UIOption_PopupChangeNickname m_popupChangeNickname;

        /// <summary>
        /// ID returned by GetPlatformID for the link attempt in progress; the join-check and link
        /// callbacks read it later.
        /// </summary>
        private string tryID;

        /// <summary>
        /// Platform of the attempt in progress. It is set before the ID request, so the callbacks
        /// know which SDK to sign out of and which platform to record.
        /// </summary>
        private Global.LOGIN_PLATFORM tryPlatform;

        /// <summary>
        /// The body runs once, guarded by IsInit. Children are found by path under the main grid,
        /// the platform grid and the device-ID row, so these paths must match the prefab hierarchy.
        /// </summary>
        protected override void Init()
        {
            if (!base.IsInit)
            {
                base.Init();
                Transform transform = base.transform;
                this.m_grid = UITool.FindComponent<UIGrid>(transform, "Grid");
                this.m_lblNickname = UITool.FindComponent<UILabel>(this.m_grid, "NickName/lblNickname");
                UIButton uIButton = UITool.FindComponent<UIButton>(this.m_grid, "NickName/btnChange");
                EventDelegate.Add(uIButton.onClick, new EventDelegate.Callback(this.OnClickNicknameChange));
                this.m_inputID = UITool.FindComponent<UIInput>(transform, "Develop/inputID");
                this.m_gridPlatform = UITool.FindComponent<UIGrid>(this.m_grid, "Platform/PlatformGrid");
                this.m_btnGoogle = UITool.FindComponent<UIButton>(this.m_gridPlatform.transform, "btnGoogle");
                EventDelegate.Add(this.m_btnGoogle.onClick, new EventDelegate.Callback(this.OnClickGoogle));
                // Each platform button has an imgSelected child, which Refresh shows when that
                // platform is already linked.
                this.m_selectGoogle = this.m_btnGoogle.transform.FindChild("imgSelected").gameObject;
                this.m_btnFacebook = UITool.FindComponent<UIButton>(this.m_gridPlatform.transform, "btnFacebook");
                EventDelegate.Add(this.m_btnFacebook.onClick, new EventDelegate.Callback(this.OnClickFacebook));
                this.m_selectFacebook = this.m_btnFacebook.transform.FindChild("imgSelected").gameObject;
                this.m_btnGuest = UITool.FindComponent<UIButton>(this.m_gridPlatform.transform, "btnGuest");
                EventDelegate.Add(this.m_btnGuest.onClick, new EventDelegate.Callback(this.OnClickGuest));
                this.m_selectGuest = this.m_btnGuest.transform.FindChild("imgSelected").gameObject;
                this.m_objDeviceId = this.m_grid.transform.FindChild("Platform/DeviceId").gameObject;
                this.m_lblDeviceId = UITool.FindComponent<UILabel>(this.m_objDeviceId.transform, "lblDeviceId");
                UIButton uIButton2 = UITool.FindComponent<UIButton>(this.m_objDeviceId.transform, "btnCopy");
                EventDelegate.Add(uIButton2.onClick, new EventDelegate.Callback(this.OnCopyDeviceId));
                this.m_GooglePlayServices = this.m_grid.transform.FindChild("GooglePlayServices").gameObject;
                this.m_btnPlayServices = UITool.FindComponent<UIButton>(this.m_GooglePlayServices.transform, "btnGooglePlayServices");
                EventDelegate.Add(this.m_btnPlayServices.onClick, new EventDelegate.Callback(this.OnGooglePlayServices));
                this.m_gridButton = UITool.FindComponent<UIGrid>(transform, "Buttons");
                this.m_btnWithdraw = UITool.FindComponent<UIButton>(transform, "Buttons/btnWithdraw");
                EventDelegate.Add(this.m_btnWithdraw.onClick, new EventDelegate.Callback(this.OnClickWithdraw));
                this.m_btnLogout = UITool.FindComponent<UIButton>(transform, "Buttons/btnLogout");
                EventDelegate.Add(this.m_btnLogout.onClick, new EventDelegate.Callback(this.OnClickLogout));
                this.m_popupChangeNickname = UITool.FindComponent<UIOption_PopupChangeNickname>(transform, "Popup/ChangeNickname");
                // The nickname popup and the device-ID row start hidden, and nothing in this class
                // shows the device-ID row again.
                this.m_popupChangeNickname.SetActive(false);
                this.m_objDeviceId.SetActive(false);
                // Sets the main grid's row spacing before the first layout pass.
                this.m_grid.cellHeight = 115f;
                this.m_grid.Reposition();
                this.m_gridButton.Reposition();
            }
        }

        protected override void PrevOpen()
        {
            base.PrevOpen();
            // Turns the platform grid back on so that its layout can run again on every open.
            this.m_gridPlatform.enabled = true;
            this.m_gridPlatform.Reposition();
            this.Refresh();
        }

        /// <summary>
        /// A linked Google or Facebook account disables its button and shows the selected mark, so
        /// an already linked platform can't be linked again. Guest works the other way: its button
        /// is enabled and marked only while the user is a guest. Logout is disabled for guests.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.m_lblNickname.text = UserDataManager.Instance.users.User_Name;
            bool flag = UserDataManager.Instance.platforms.ContainsKey(Global.LOGIN_PLATFORM.Google);
            UITool.SetButtonEnable(this.m_btnGoogle, !flag, true);
            this.m_selectGoogle.SetActive(flag);
            flag = UserDataManager.Instance.platforms.ContainsKey(Global.LOGIN_PLATFORM.FaceBook);
            UITool.SetButtonEnable(this.m_btnFacebook, !flag, true);
            this.m_selectFacebook.SetActive(flag);
            UITool.SetButtonEnable(this.m_btnGuest, UserDataManager.Instance.IsGuest, true);
            this.m_selectGuest.SetActive(UserDataManager.Instance.IsGuest);
            // The Play Games icon is green when signed in and grey otherwise. OnGooglePlayServices
            // uses the same check to choose between signing out and signing in.
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                m_btnPlayServices.normalSprite = "Icon_Google_controller_green";
            }
            else
            {
                m_btnPlayServices.normalSprite = "Icon_Google_controller_grey";
            }
            UITool.SetButtonEnable(this.m_btnLogout, !UserDataManager.Instance.IsGuest, true);
        }

        /// <summary>
        /// Returns true when it handled a back action by closing the open nickname popup, and false
        /// when that popup wasn't open.
        /// </summary>
        public bool ClosePopup()
        {
            if (this.m_popupChangeNickname.IsActive)
            {
                this.m_popupChangeNickname.OnClickBack();
                return true;
            }
            return false;
        }

        private void OnClickNicknameChange()
        {
            this.m_popupChangeNickname.Open(true);
        }

        /// <summary>
        /// Asks for confirmation in an OK/Cancel popup with a caution icon; only OK runs
        /// RequestWithdraw.
        /// </summary>
        private void OnClickWithdraw()
        { 
            UIPopup.ContentImage.ImageSetting imageSetting = new UIPopup.ContentImage.ImageSetting();
            imageSetting.atlasName = "icon";
            imageSetting.spriteName = "Icon_Caution_Big";
            imageSetting.pixelPerfect = true;
            PopupManager.instance.AddImagePopup(181001, 10170032, imageSetting, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(new EventDelegate.Callback(this.RequestWithdraw)), null, true, UIBackgroundControl.EBackground_Type.COMMON);
        }

        private void RequestWithdraw()
        {
            // Closes the confirmation popup before the withdrawal request is sent.
            PopupManager.instance.Close(false);
            UserDataManager.Instance.RequestWithDraw(null);
        }

        private void OnClickLogout()
        {
            // Guests get the same confirmation text with a caution image added; other users get a
            // plain popup. In both cases OK goes to OnClickLogoutCallback.
            if (UserDataManager.Instance.IsGuest)
            {
                UIPopup.ContentImage.ImageSetting imageSetting = new UIPopup.ContentImage.ImageSetting();
                imageSetting.atlasName = "icon";
                imageSetting.spriteName = "Icon_Caution_Big";
                imageSetting.pixelPerfect = true;
                PopupManager.instance.AddImagePopup(181001, 30000303, imageSetting, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(new EventDelegate.Callback(this.OnClickLogoutCallback)), null, true, UIBackgroundControl.EBackground_Type.COMMON);
            }
            else
            {
                PopupManager.instance.AddPopup(181001, 30000303, PopupManager.POPUPTYPE.OK_CANCEL, new EventDelegate(new EventDelegate.Callback(this.OnClickLogoutCallback)), null, true, UIBackgroundControl.EBackground_Type.COMMON);
            }
        }

        private void OnClickLogoutCallback()
        {
            PopupManager.instance.Close(false);
            // Cancels the scheduled local push for every PUSH_EVENT_ID value before logging out.
            // The enumerator is disposed in finally, as a foreach loop would do.
            var enumer = Enum.GetValues(typeof(ThirdPartySDKManager.PUSH_EVENT_ID)).GetEnumerator();
            try
            {
                while (enumer.MoveNext())
                {
                    var i = (ThirdPartySDKManager.PUSH_EVENT_ID) enumer.Current;
                    ThirdPartySDKManager.Instance.CancelLocalPush(i);
                }
            }
            finally
            {
                var disposable = enumer as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            UserDataManager.Instance.Logout(true);
        }

        private void OnClickGoogle()
        {
            this.TryPlatformLink(Global.LOGIN_PLATFORM.Google);
        }

        private void OnClickFacebook()
        {
            this.TryPlatformLink(Global.LOGIN_PLATFORM.FaceBook);
        }

        private void OnClickGuest()
        {
            this.TryPlatformLink(Global.LOGIN_PLATFORM.Guest);
        }

        private void TryPlatformLink(Global.LOGIN_PLATFORM platform)
        {
            // The platform is stored first because ResponseGetID receives only the ID and reads
            // the platform from this field.
            this.tryPlatform = platform;
            UserDataManager.Instance.GetPlatformID(platform, new Action<bool, string>(this.ResponseGetID));
        }

        private void ResponseGetID(bool isSuccess, string pUserID)
        {
            // A failed fetch or an empty ID shows an error message and ends the attempt.
            if (!isSuccess || string.IsNullOrEmpty(pUserID))
            {
                UISystemMessage.ShowText(30000324, new object[0]);
            }
            else
            {
                this.tryID = pUserID;
                // Only third-party platforms go on to the join check. For Guest or Unknown the ID
                // is stored and nothing else happens.
                if (this.tryPlatform != Global.LOGIN_PLATFORM.Unknown && this.tryPlatform != Global.LOGIN_PLATFORM.Guest)
                {
                    UserDataManager.Instance.RequestJoinCheck(pUserID, this.tryPlatform, new Action<JsonData, int>(this.OnRequestJoinCheck));
                }
            }
        }

        /// <summary>
        /// Decides by the reply's u_idx. If it is empty, no account owns the ID yet, so a link is
        /// requested. If it equals this user's User_IDX, the ID already belongs to this account, so
        /// only the local user ID and platform are updated. Any other value means another account
        /// owns the ID. For example, an empty u_idx leads to RequestPlatformLink, while a matching
        /// u_idx shows the success message and calls Refresh.
        /// </summary>
        private void OnRequestJoinCheck(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                string empty = string.Empty;
                ConvertJson.To(jsonData, "u_idx", ref empty);
                if (string.IsNullOrEmpty(empty))
                {
                    UserDataManager.Instance.RequestPlatformLink(this.tryID, this.tryPlatform, new Action<JsonData, int>(this.OnRequestPlatformLink));
                }
                else if (UserDataManager.Instance.User_IDX.Equals(empty))
                {
                    UserDataManager.Instance.User_ID = this.tryID;
                    UserDataManager.Instance.Platform = this.tryPlatform;
                    UISystemMessage.ShowText(30000325, new object[0]);
                    this.Refresh();
                }
                else
                {
                    // Signs out of the SDK session opened to fetch the ID, so the device isn't
                    // left signed in with an ID that another account owns.
                    if (this.tryPlatform == Global.LOGIN_PLATFORM.Google)
                    {
                        PlayGamesPlatform.Instance.SignOut();
                    }
                    if (this.tryPlatform == Global.LOGIN_PLATFORM.FaceBook)
                    {
                        Facebook.Unity.FB.LogOut();
                    }
                    PopupManager.instance.AddPopup(181001, 10170047, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
                }
            }
        }
        /// <summary>
        /// On success, stores the platform list from the reply and records the new ID and platform
        /// as current. Refresh runs on success and on failure, so the buttons are reset either way.
        /// </summary>
        private void OnRequestPlatformLink(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                UserDataManager.Instance.UpdatePlatforms(jsonData);
                UISystemMessage.ShowText(30000312, new object[0]);
                UserDataManager.Instance.User_ID = this.tryID;
                UserDataManager.Instance.Platform = this.tryPlatform;
            }
            this.Refresh();
        }

        private void OnDelOtherIDLogin(string u_idx)
        {
            PopupManager.instance.Close(false);
            UserDataManager.Instance.ResetUserSaveData();
            UserDataManager.Instance.User_IDX = u_idx;
            UserDataManager.Instance.Platform = this.tryPlatform;
            UserDataManager.Instance.Logout(false);
        }

        /// <summary>
        /// Copies the guest ID to the clipboard.
        /// </summary>
        private void OnCopyDeviceId()
        {
            UniClipboard.SetText(UserDataManager.Instance.GetGuestID());
        }

        /// <summary>
        /// Works as a toggle. When signed in, it clears the "GPGS" preference and signs out.
        /// Otherwise it fetches a Google ID and continues in ResponseGetIdPlayServices.
        /// </summary>
        private void OnGooglePlayServices()
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("GPGS", false);
                PlayGamesPlatform.Instance.SignOut();
                Refresh();
            }
            else
            {
                UserDataManager.Instance.GetPlatformID(Global.LOGIN_PLATFORM.Google, new Action<bool, string>(this.ResponseGetIdPlayServices));
            }
        }

        /// <summary>
        /// If Google is already linked, the fetched ID must equal the stored user_id; a different
        /// Google account is signed out and a notice is shown. If Google isn't linked, the join
        /// check runs as it does for the link buttons. A failed fetch only refreshes the icon.
        /// </summary>
        private void ResponseGetIdPlayServices(bool isSuccess, string pUserID)
        {
            if (isSuccess)
            {
                this.tryID = pUserID;
                this.tryPlatform = Global.LOGIN_PLATFORM.Google;
                if (UserDataManager.Instance.platforms.ContainsKey(Global.LOGIN_PLATFORM.Google))
                {
                    if (!UserDataManager.Instance.platforms[Global.LOGIN_PLATFORM.Google].user_id.Equals(this.tryID))
                    {
                            PlayGamesPlatform.Instance.SignOut();
                            PopupManager.instance.AddPopup(181001, 10170048, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);

                    }
                    this.Refresh();
                }
                else
                {
                    UserDataManager.Instance.RequestJoinCheck(this.tryID, this.tryPlatform, new Action<JsonData, int>(this.OnRequestJoinCheckPlayService));
                }
            }
            else
            { 
                this.Refresh();
            }
        }

        /// <summary>
        /// Makes the same three decisions as OnRequestJoinCheck. Here, an ID that already belongs
        /// to this user shows no message, and an ID owned by another account always signs out of
        /// Play Games.
        /// </summary>
        private void OnRequestJoinCheckPlayService(JsonData jsonData, int errorCode)
        {
            if (GlobalFunction.IsSuccess(jsonData, errorCode, false))
            {
                string empty = string.Empty;
                ConvertJson.To(jsonData, "u_idx", ref empty);
                if (string.IsNullOrEmpty(empty))
                {
                    UserDataManager.Instance.RequestPlatformLink(this.tryID, this.tryPlatform, new Action<JsonData, int>(this.OnRequestPlatformLink));
                }
                else
                {                    
                    if (UserDataManager.Instance.User_IDX.Equals(empty))
                    {
                        UserDataManager.Instance.User_ID = this.tryID;
                        UserDataManager.Instance.Platform = this.tryPlatform;
                    }
                    else
                    {
                        PlayGamesPlatform.Instance.SignOut();
                        PopupManager.instance.AddPopup(181001, 10170047, PopupManager.POPUPTYPE.OK, null, null, true, UIBackgroundControl.EBackground_Type.COMMON);
                    }
                    this.Refresh();
                }
            }
        }
    }
}
