using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DAXDesktopUI.Share
{
    /// <summary>
    /// A social network to share the tuning picture on: it signs the user in through a browser in
    /// the share window, then posts.
    /// </summary>
    public abstract class SocialMediaClass
    {
        protected WebBrowser webBrowser;
        protected string userName;
        protected string imagePath;

        /// <summary>
        /// Tells the window that the sign-in succeeded, with the user's name.
        /// </summary>
        public event Action<string> LoginSucceeded;

        /// <summary>
        /// Points the browser at the sign-in page.
        /// </summary>
        public abstract void Initialize(WebBrowser wb);

        public abstract void WebLogin_Navigated(object sender, NavigationEventArgs e);

        public abstract void Share(string ProfileName, string PostText);

        protected void LoginSucceed(string userName)
        {
            Action<string> handler = LoginSucceeded;
            if (handler != null)
            {
                handler(userName);
            }
        }

        /// <summary>
        /// Closes the window that holds the browser.
        /// </summary>
        protected void CloseWindow()
        {
            Window window = Window.GetWindow(webBrowser);
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
