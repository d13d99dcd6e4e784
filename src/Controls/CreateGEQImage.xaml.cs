/*
 * Off-screen copy of the equalizer that is rendered to a PNG file. It is its own DataContext and
 * exposes read-only values taken from the shared AdvancedCtlViewModel and MainViewModel instances.
 * CreateImage rebinds, forces a layout at ImgPannel's size, then renders the control into a bitmap
 * scaled by DPIRate and encodes it.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;


namespace DAXDesktopUI.Controls
{
    /// <summary>
    /// CreateGEQImage.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGEQImage : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 120 DPI is 96 times 1.25, matching DPIRate, so a panel 800 units wide renders as a
        /// 1000-pixel image at full detail.
        /// </summary>
        private double DPI = 120;
        private double DPIRate = 1.25;

        private string _profileName;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the member name from a lambda such as () =&gt; ProfileName;
        /// a body that is not a plain member access raises nothing.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> funcEx)
        {

            MemberExpression memberEx = funcEx.Body as MemberExpression;

            if (memberEx != null)
            {

                string propertyName = memberEx.Member.Name;

                OnPropertyChanged(propertyName);

            }
        }

        public string ProfileName
        {
            set
            {
                _profileName = value;
                OnPropertyChanged("ProfileName");
            }
            get { return _profileName; }
        }

        public ViewModel.AdvancedCtlViewModel AdvVM
        {
            get { return ViewModel.AdvancedCtlViewModel.Instance; }
        }

        public string OEMLogoData
        {
            get { return ViewModel.MainViewModel.Instance.LogoData; }
        }

        /// <summary>
        /// Collapsed becomes Hidden, so an absent button still keeps its place in the image layout;
        /// Visible passes through unchanged.
        /// </summary>
        public Visibility VBVisible
        {
            get
            {
                if (AdvVM.VBBtnVisible != Visibility.Collapsed)
                    return AdvVM.VBBtnVisible;
                return Visibility.Hidden;
            }
        }

        public Visibility SVVisible
        {
            get
            {
                if (AdvVM.SVBtnVisible != Visibility.Collapsed)
                    return AdvVM.SVBtnVisible;
                return Visibility.Hidden;
            }
        }
        public Visibility DEVisible
        {
            get
            {
                if (AdvVM.DEBtnVisible != Visibility.Collapsed)
                    return AdvVM.DEBtnVisible;
                return Visibility.Hidden;
            }
        }

        public Visibility VLVisible
        {
            get
            {
                if (AdvVM.VLBtnVisible != Visibility.Collapsed)
                    return AdvVM.VLBtnVisible;
                return Visibility.Hidden;
            }
        }

        public CreateGEQImage()
        {

            this.DataContext = this;
            InitializeComponent();
            // Same symmetric range as the live equalizer sliders; assumes at least twenty Slider
            // children.
            for (int i = 0; i < 20; i++)
            {
                Slider sd = ((Slider)this.gridSliders.Children[i]);
                sd.Maximum = AdvVM.GEQMaximumRange;
                sd.Minimum = -AdvVM.GEQMaximumRange;
            }
        }

        /// <summary>
        /// Create an image according to what's displayed on this <c>Grid</c>
        /// </summary>
        public void CreateImage(string filePath)
        {
            // Clearing and restoring DataContext makes every binding read the getters again. Those
            // getters raise no change notifications of their own, so this is how the image picks
            // up the current view model state.
            this.DataContext = null;
            this.DataContext = this;
            UpdateView();
            // The bitmap size comes from ImgPannel's Width and Height, so both must be set
            // explicitly.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)(ImgPannel.Width * DPIRate),
                (int)(ImgPannel.Height * DPIRate), DPI, DPI, PixelFormats.Pbgra32);
            bmp.Render(this);
            // FileMode.Create overwrites any existing file at filePath.
            FileStream fs = new FileStream(filePath, FileMode.Create);

            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));
            enc.Save(fs);
            fs.Close();
        }

        /// <summary>
        /// update the view before create image
        /// </summary>
        private void UpdateView()
        {
            // The control is laid out by hand at ImgPannel's size because it need not be shown in
            // a window, and Render draws whatever the last layout produced.
            Size size = new Size(ImgPannel.Width, ImgPannel.Height);
            this.Measure(size);
            this.Arrange(new Rect(size));
            this.UpdateLayout();
        }

        /// <summary>
        /// Same two-line fitting as in AdvancedCtrl: shrink while over two lines, and split a
        /// single line at its last space.
        /// </summary>
        private void TextBlock_SizeChanged(object sender, EventArgs e)
        {
            TextBlock txt = (TextBlock)sender;
            if (txt == null) return;
            //Get the number of lines
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty;
            PropertyInfo lineCount = txt.GetType().GetProperty("LineCount", bindingFlags);
            int value = (int)lineCount.GetValue(txt);

            //If there are more than two lines, it reduces font size
            if (value > 2)
            {
                txt.FontSize--;
            }
            //If there just one line, it breaks at last white spaces
            else if (value == 1)
            {
                string temp = txt.Text;
                int lastIndexOfSpace = temp.LastIndexOf(' ');
                if (lastIndexOfSpace > 0)
                {
                    txt.Text = temp.Insert(lastIndexOfSpace + 1, "\n");//add "\n" to last white space
                }
            }
        }
    }
}
