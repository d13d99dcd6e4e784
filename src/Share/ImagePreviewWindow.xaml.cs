/*
 * Shows a window that displays the image stored at the given file path.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DAXDesktopUI.Share
{
    /// <summary>
    /// Interaction logic for ImagePreviewWindow.xaml
    /// </summary>
    public partial class ImagePreviewWindow : Window
    {
        public ImagePreviewWindow(string imagePath)
        {
            InitializeComponent();
            var img = new BitmapImage();
            img.BeginInit();
            // UriKind.Absolute makes a relative path throw a UriFormatException here.
            img.UriSource = new Uri(imagePath, UriKind.Absolute);
            img.EndInit();
            image.Source = img;
        }
    }
}
