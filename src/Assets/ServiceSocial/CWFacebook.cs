/*
 * Wraps the Facebook SDK for initialisation, login with publish permission, logout, feed sharing
 * and screenshot upload, and reports each result through Status, LastResponse, localized message
 * boxes and DataTrack events. Share branches on login state: when logged in it calls Screenshot,
 * otherwise it opens the social-share panel. OnLoginAndShare logs in with ShareAfterAutoLogin,
 * which calls Screenshot on success. Screenshot starts a coroutine that captures the frame into
 * screenshotTex and immediately feed-shares the configured link. When that share succeeds,
 * _callbackSuccess_Share uploads the captured texture to me/photos and logs a share event.
 * Initialize must run first, because it allocates the texture that the capture and upload use.
 */
using Assets.Script.Localization;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Assets.ServiceSocial
{
    public class CWFacebook : MonoBehaviour
    {
        private string sAppId = "YOUR_FACEBOOK_APP_ID";
        /// <summary>
        /// The screen size is read when the texture is created and again at each capture; every
        /// capture uses this size for both the texture and the read rectangle.
        /// </summary>
        private int width;
        private int height;
        private Texture2D LastResponseTexture { get; set; }
        /// <summary>
        /// This stays null until Initialize runs. _callbackSuccess_Share checks it for null before
        /// encoding.
        /// </summary>
        private Texture2D screenshotTex = null;
        public string Status
        {
            get;
            private set;
        }
        public string LastResponse
        {
            get;
            private set;
        }
        /// <summary>
        /// This mirrors the SDK's live login state. ShareAfterAutoLogin copies it into
        /// GameSettings.IsFacebookConnected.
        /// </summary>
        public bool IsLogin { get { return FB.IsLoggedIn; } }

        public void Initialize()
        {
            // One texture is allocated here and reused by every capture while the screen size
            // stays the same. It is RGB24 with no mipmaps.
            width = Screen.width;
            height = Screen.height;
            screenshotTex = new Texture2D(width, height, TextureFormat.RGB24, false);
            // _OnInitComplete runs when initialisation finishes, and _OnHideUnity runs when the
            // SDK hides or shows the game.
            FB.Init(this._OnInitComplete, this._OnHideUnity);

            // Status is set straight after the request is made, before initialisation has
            // completed.
            Status = "FB.Init() called with " + FB.AppId;
            Debug.Log(Status);
        }

        /// <summary>
        /// Login always asks for publish permission. Without a callback, _HandleResultLogin handles
        /// the result and logs a login event on success. The status line is set before the SDK
        /// answers, so the token it logs may be an older one.
        /// </summary>
        public void Login(FacebookDelegate<ILoginResult> loginCallback = null)
        {
            this._CallFBLoginForPublish(loginCallback);

            Status = "Login called";
            Debug.Log(Status + " | " + AccessToken.CurrentAccessToken);
        }

        public void Logout()
        {
            FB.LogOut();

            Status = "Logout called";
            Debug.Log(Status);
        }

        /// <summary>
        /// Passing false means the coroutine only captures the frame, at the end of the current
        /// frame, while the link share below is requested at once.
        /// </summary>
        public void Screenshot()
        {
            this.StartCoroutine(_TakeScreenshot(false));

            this._OnShareLinkWithoutScreenshot();
        }

        /// <summary>
        /// When not logged in, nothing is captured or shared here; the social-share panel takes
        /// over.
        /// </summary>
        public void Share()
        {
            if (FB.IsLoggedIn)
            {
                this.Screenshot();
            }
            else
            {
                UIGeneralManager.Instance.ShowPanel(Assets.Script.UI.UIPanelType.SocialShare, true);
            }
        }

        /// <summary>
        /// ShareAfterAutoLogin is the login callback, so a successful login goes straight on to
        /// Screenshot.
        /// </summary>
        public void OnLoginAndShare()
        {
            this.Login(ShareAfterAutoLogin);
        }

        private void _OnInitComplete()
        {
            Status = "Success - Check log for details";
            LastResponse = "Success Response: OnInitComplete Called\n";
            string logMessage = string.Format(
                "OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
                FB.IsLoggedIn,
                FB.IsInitialized);

            Debug.Log(logMessage);
            if (AccessToken.CurrentAccessToken != null)
            {
                Debug.Log(AccessToken.CurrentAccessToken.ToString());
            }
        }

        private void _OnHideUnity(bool isGameShown)
        {
            Status = "Success - Check log for details";
            LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
            Debug.Log("Is game shown: " + isGameShown);
        }

        /// <summary>
        /// Classifies the result in the same order as _CallbackSuccess: null, then an error, then a
        /// cancel, then a non-empty raw result, and otherwise an empty response. A cancel and a
        /// success both store the current login state in GameSettings. Only a success captures and
        /// shares, and records a login event.
        /// </summary>
        private void ShareAfterAutoLogin(ILoginResult result)
        {
            if (result == null)
            {
                LastResponse = "Null Response\n";
                Debug.Log(LastResponse);
                return;
            }

            // Some platforms return the empty string instead of null.
            if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LastResponse = "Error Response:\n" + result.Error;

                UIGeneralManager.MessageBox(
                    Assets.Script.UI.EMBType.MESSAGE,
                    string.Format(LocalizationManager.Instance.GetText("LOC_Facebook_Error"), result.Error),
                    Assets.Script.UI.EMBButton.OK
                    );
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled - Check log for details";
                LastResponse = "Cancelled Response:\n" + result.RawResult;
                if (SocialManager.Instance.facebook != null)
                {
                    Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Manager.GameSettings>.Instance.IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;
                }
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success - Check log for details";
                LastResponse = "Success Response:\n" + result.RawResult;

                Screenshot();
                if (SocialManager.Instance.facebook != null)
                {
                    Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Manager.GameSettings>.Instance.IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;
                }
                
                _callbackSuccess_Login();
            }
            else
            {
                LastResponse = "Empty Response\n";
            }
            Debug.Log(result.ToString());
        }

        /// <summary>
        /// Requests public_profile, email and user_friends read permissions. When no callback is
        /// given, it uses the same default handler as the publish login.
        /// </summary>
        private void _CallFBLoginForRead(FacebookDelegate<ILoginResult> loginCallback = null)
        {
            if (loginCallback != null)
            {
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, loginCallback);
            }
            else
            {
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, this._HandleResultLogin);
            }
        }

        private void _CallFBLoginForPublish(FacebookDelegate<ILoginResult> loginCallback = null)
        {
            if (loginCallback != null)
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, loginCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, this._HandleResultLogin);
            }
        }

        /// <summary>
        /// Waiting for WaitForEndOfFrame makes ReadPixels read a fully rendered frame. The texture
        /// is recreated when the screen size has changed, for example after a rotation, so the read
        /// rectangle always fits it.
        /// </summary>
        private System.Collections.IEnumerator _TakeScreenshot(bool isOpenDialogueInCallback)
        {
            yield return new WaitForEndOfFrame();

            width = Screen.width;
            height = Screen.height;
            if (screenshotTex.width != width || screenshotTex.height != height)
            {
                Destroy(screenshotTex);
                screenshotTex = new Texture2D(width, height, TextureFormat.RGB24, false);
            }

            screenshotTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenshotTex.Apply();

            // With the flag set, the capture is uploaded at once and _ScreenshotCallback
            // feed-shares the resulting photo.
            if (isOpenDialogueInCallback)
            {
                byte[] screenshot = screenshotTex.EncodeToJPG();
                // Time.time gives seconds since start, producing names such as "Idioman_12.5.jpg".
                string picName = "Idioman_" + Time.time + ".jpg";
                var wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", screenshot, picName);
                FB.API("me/photos", HttpMethod.POST, this._ScreenshotCallback, wwwForm);
            }
        }

        /// <summary>
        /// The result goes on to _OnShareLink only when Error is null.
        /// </summary>
        private void _ScreenshotCallback(IGraphResult result)
        {
            Debug.Log(result.RawResult);

            if (result.Error == null)
            {
                this._OnShareLink(result.RawResult);
            }
        }

        /// <summary>
        /// The link comes from the "facebookUrl" config value. The Uri constructor throws
        /// UriFormatException if that value is not a valid absolute URI.
        /// </summary>
        private void _OnShareLinkWithoutScreenshot()
        {
            string u = Singleton<GlobalValueConfig>.Instance.GetValue("facebookUrl");

            Uri shareUri = new Uri(u);
            string comment = LocalizationManager.Instance.GetText("LOC_Facebook_DefaultComment");
            FB.FeedShare(
                toId: string.Empty,
                link: shareUri,
                linkName: string.Empty,
                linkCaption: string.Empty,
                linkDescription: comment,
                picture: null,
                mediaSource: string.Empty,
                callback: _HandleResultShare);
        }

        /// <summary>
        /// Reads the photo id from the upload's JSON response and shares that photo's page as the
        /// picture. If the response does not parse to a dictionary or has no "id", nothing is
        /// shared.
        /// </summary>
        private void _OnShareLink(string rawResult)
        {
            var photoResult = Json.Deserialize(rawResult) as Dictionary<string, object>;
            if (photoResult != null && photoResult.ContainsKey("id"))
            {
                string shareUrl = "http://www.facebook.com/photo.php?fbid=" + photoResult["id"];
                string comment = LocalizationManager.Instance.GetText("LOC_Facebook_DefaultComment");

                Uri shareUri = new Uri(shareUrl);
                FB.FeedShare(
                    toId: string.Empty,
                    link: null,
                    linkName: string.Empty,
                    linkCaption: string.Empty,
                    linkDescription: comment,
                    picture: shareUri,
                    mediaSource: string.Empty,
                    callback: _HandleResultShare);
                
            }
        }

        /// <summary>
        /// This handler applies the shared result handling with no success action. It is used for
        /// the photo upload in _callbackSuccess_Share.
        /// </summary>
        private void _HandleResult(IResult result)
        {
            this._CallbackSuccess(result, null);
        }

        private void _HandleResultLogin(IResult result)
        {
            this._CallbackSuccess(result, this._callbackSuccess_Login);
        }

        /// <summary>
        /// On success this records a logout event.
        /// </summary>
        private void _HandleResultLogout(IResult result)
        {
            this._CallbackSuccess(result, this._callbackSuccess_Logout);
        }

        private void _HandleResultShare(IResult result)
        {
            this._CallbackSuccess(result, this._callbackSuccess_Share);
        }

        /// <summary>
        /// Each event is logged under FacebookAction with a single entry whose value is 1.
        /// </summary>
        private void _callbackSuccess_Login()
        {
            Dictionary<DataTrack.EDataTrackType, object> facebookLogin = new Dictionary<DataTrack.EDataTrackType, object>();
            facebookLogin.Add(DataTrack.EDataTrackType.FacebookLogin,1);
            DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, facebookLogin);
        }

        private void _callbackSuccess_Logout()
        {
            Dictionary<DataTrack.EDataTrackType, object> facebookLogout = new Dictionary<DataTrack.EDataTrackType, object>();
            facebookLogout.Add(DataTrack.EDataTrackType.FacebookLogout,1);
            DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, facebookLogout);
        }

        /// <summary>
        /// Runs after a feed share succeeds. It uploads whatever the texture holds at that moment,
        /// then logs the share event whether or not an upload was started.
        /// </summary>
        private void _callbackSuccess_Share()
        {
            if (screenshotTex != null)
            {
                byte[] screenshot = screenshotTex.EncodeToJPG();
                string picName = "Idioman_" + Time.time + ".jpg";

                var wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", screenshot, picName);
                FB.API("me/photos", HttpMethod.POST, this._HandleResult, wwwForm);
            }

            Dictionary<DataTrack.EDataTrackType, object> facebookShare = new Dictionary<DataTrack.EDataTrackType, object>();
            facebookShare.Add(DataTrack.EDataTrackType.FacebookShare, 1);
            DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, facebookShare);
        }

        /// <summary>
        /// Shared classifier for SDK results. An error takes precedence over a cancel, and the
        /// callback runs only for a non-empty raw result. A success with an empty raw result counts
        /// as "Empty Response" and runs no callback. Status is left unchanged for null and empty
        /// results.
        /// </summary>
        private void _CallbackSuccess(IResult result, onCallbackSuccess callback)
        {
            if (result == null)
            {
                LastResponse = "Null Response\n";
                Debug.Log(LastResponse);
                return;
            }

            // Some platforms return the empty string instead of null.
            if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LastResponse = "Error Response:\n" + result.Error;
                UIGeneralManager.MessageBox(
                    Assets.Script.UI.EMBType.MESSAGE,
                    string.Format(LocalizationManager.Instance.GetText("LOC_Facebook_Error"), result.Error),
                    Assets.Script.UI.EMBButton.OK);
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled - Check log for details";
                LastResponse = "Cancelled Response:\n" + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success - Check log for details";
                LastResponse = "Success Response:\n" + result.RawResult;

                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                LastResponse = "Empty Response\n";
            }

            Debug.Log(result.ToString());
        }

        private delegate void onCallbackSuccess();
    }
}
