using System.Windows;

namespace DAXDesktopUI.Share
{
    /// <summary>
    /// Signs the user in to a social network in a browser, then offers the post.
    /// </summary>
    public partial class ShareWindow : Window
    {
        SocialMediaClass _socialMedia;

        public ShareWindow(SocialMediaClass socialMedia)
        {
            _socialMedia = socialMedia;
            InitializeComponent();
            LoginBrowser.Navigated += _socialMedia.WebLogin_Navigated;
            _socialMedia.LoginSucceeded += SocialMedia_LoginSucceeded;
            _socialMedia.Initialize(LoginBrowser);
        }

        /// <summary>
        /// The browser gives way to the post panel. It stays in the window, since the social
        /// network closes the window through it.
        /// </summary>
        private void SocialMedia_LoginSucceeded(string userName)
        {
            LoginBrowser.Visibility = Visibility.Collapsed;
            SharePanel.Visibility = Visibility.Visible;
            UserNameText.Text = "Signed in as " + userName;
            ProfileName.Focus();
        }

        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            new ImagePreviewWindow(GetShareImageClass.GetShareImagePath(ProfileName.Text)) { Owner = this }.ShowDialog();
        }

        private void ShareButton_Click(object sender, RoutedEventArgs e)
        {
            _socialMedia.Share(ProfileName.Text, PostText.Text);
        }
    }
}
