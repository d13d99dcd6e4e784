/*
 * Drives a Facebook login inside a WPF WebBrowser and then posts a generated PNG image, with text,
 * to the user's photos. Initialize builds a login URL and navigates the browser to it.
 * WebLogin_Navigated checks each page load for the login redirect, takes the access token from it
 * and creates the token-bearing client. It then reads the user's name and reports success once a
 * share image can be rendered. Share relies on that client, so it is meant to run only after a
 * successful login; it uploads a freshly rendered image and closes the window.
 */
using Facebook;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DAXDesktopUI.Share
{
    public class FacebookClass : SocialMediaClass
    {
        private const string AppID = "YOUR_FACEBOOK_APP_ID";
        /// <summary>
        /// This client has no token; it is used only to build the login URL and to parse redirect
        /// URLs.
        /// </summary>
        private readonly FacebookClient fbClient = new FacebookClient();
        private Uri _loginUrl;
        /// <summary>
        /// Comma-separated permissions, sent as the scope parameter when the string is not blank.
        /// </summary>
        private const string _ExtendedPermission = "user_about_me,publish_actions";
        /// <summary>
        /// Holds the token-bearing client, replaced on every parsed callback; Share posts through
        /// it.
        /// </summary>
        private FacebookClient fb;

        
        public override void Initialize(WebBrowser wb)
        {
            try
            {
                this.webBrowser = wb;
                dynamic parameters = new System.Dynamic.ExpandoObject();
                parameters.client_id = AppID;
                parameters.redirect_uri = "https://www.facebook.com/connect/login_success.html";
                // A response type of token makes the redirect to the page above carry the access
                // token in the URL, so no server-side exchange is needed.
                parameters.response_type = "token";
                parameters.display = "popup";
                //قسمت اختیاری
                if (!string.IsNullOrWhiteSpace(_ExtendedPermission))
                    parameters.scope = _ExtendedPermission;
                _loginUrl = fbClient.GetLoginUrl(parameters);
                this.webBrowser.Navigate(_loginUrl.AbsoluteUri);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        public override void WebLogin_Navigated(object sender, NavigationEventArgs e)
        {
            // When the user refuses, the redirect carries error=access_denied, so the window
            // closes before any parsing.
            if (e.Uri.ToString().Contains("error=access_denied"))
            {
                CloseWindow();
                return;
            }

            try
            {
                FacebookOAuthResult oauthResult;
                // Intermediate login pages do not parse as callbacks, so the handler returns and
                // waits for the next navigation.
                if (!fbClient.TryParseOAuthCallbackUrl(e.Uri, out oauthResult))
                {
                    return;
                }

                var accessToken = oauthResult.AccessToken;

                fb = new FacebookClient(accessToken);
                
                if (oauthResult.IsSuccess)
                {
                    
                        // Invoke runs the profile request and the success callback on the UI
                        // thread and blocks until they finish.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                dynamic me = fb.Get("me");
                                userName = me["name"];
                                // Renders an image with no profile name into a new temporary file;
                                // LoginSucceed runs only if that file exists.
                                imagePath = GetShareImageClass.GetShareImagePath(null);
                                if (File.Exists(imagePath))
                                {
                                    LoginSucceed(userName);
                                }
                            }
                            catch (Exception ex2)
                            {
                                MessageBox.Show(ex2.Message);
                            }
                        });
                }
                else
                {
                    MessageBox.Show(oauthResult.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void Share(string ProfileName, string PostText)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    
                        // Each call renders into a new temporary file, stamped with the chosen
                        // profile name.
                        imagePath = GetShareImageClass.GetShareImagePath(ProfileName);
                        if (File.Exists(imagePath))
                        {
                        // The photo bytes are sent as a PNG media object named Share, with
                        // PostText as the caption.
                        fb.Post("me/photos", new
                            {
                                message = PostText,
                                source = new FacebookMediaObject
                                    {
                                        ContentType = "image/png",
                                        FileName = "Share"
                                    }.SetValue(File.ReadAllBytes(imagePath)
                                    )
                            });
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            });

            // Runs after Invoke returns, so the window closes whether or not the upload succeeded.
            this.CloseWindow();
        }
    }
}
