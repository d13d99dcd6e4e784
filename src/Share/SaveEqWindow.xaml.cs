/*
 * Lets the user name a tuning profile and save it as a PNG image. Typing copies the name into
 * myEQ, and Save asks for a file path. The dialog starts in a folder remembered in the current
 * user's registry. After the image is written, that folder is updated and the window closes.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DAXDesktopUI.Share
{
    /// <summary>
    /// Interaction logic for SaveEQWindow.xaml
    /// </summary>
    public partial class SaveEQWindow : Window
    {
        public SaveEQWindow()
        {
            InitializeComponent();
            this.ProfileName.Focus();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Copies every edit of the name box into myEQ's ProfileName as the user types.
            this.myEQ.ProfileName = ((TextBox)sender).Text;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = SaveToDiskFolder;
            saveFileDialog1.FileName = "MyTuning";
            saveFileDialog1.DefaultExt = ".png";
            saveFileDialog1.Filter = "PNG|*.png";
            if (saveFileDialog1.ShowDialog() == true)
            {
                try
                {
                    // A new renderer draws the image straight to the chosen path, using the
                    // current text of the name box.
                    new DAXDesktopUI.Controls.CreateGEQImage() { ProfileName = this.ProfileName.Text }.CreateImage(saveFileDialog1.FileName);
                    // The folder is the path up to the last backslash, so C:\Pics\MyTuning.png
                    // stores C:\Pics. If CreateImage throws, this line is skipped and the window
                    // stays open.
                    SaveToDiskFolder = saveFileDialog1.FileName.Substring(0, saveFileDialog1.FileName.LastIndexOf(@"\"));
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Backed by the SaveToDiskFolder value in a key under HKEY_CURRENT_USER; reading it
        /// creates the key if it is absent.
        /// </summary>
        private string SaveToDiskFolder
        {
            get
            {
                var path = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fentetia\DAX");
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Fentetia\DAX");
                }
                // Falls back to My Pictures when the value is missing or its directory no longer
                // exists.
                if (key.GetValue("SaveToDiskFolder") != null && System.IO.Directory.Exists(key.GetValue("SaveToDiskFolder").ToString()))
                {
                    path = key.GetValue("SaveToDiskFolder").ToString();
                }
                key.Close();
                return path;
            }
            set
            {
                // The second argument opens the key writable, which SetValue needs.
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fentetia\DAX", true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Fentetia\DAX");
                }
                key.SetValue("SaveToDiskFolder", value);
                key.Close();
            }
        }
    }
}
