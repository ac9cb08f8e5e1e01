using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using WPFExplorer.CustomPanels;

namespace WPFExplorer
{
    /// <summary>
    /// The program's window: the file list, the navigation bar and a panel over both for the
    /// picture viewer and messages. It starts both tile loaders and opens on My Computer.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static MainWindow instance;
        /// <summary>
        /// True while the file list's tiles slide; the folder loader waits meanwhile.
        /// </summary>
        public static volatile bool isAnimating = false;

        public FSNavigator fs = new FSNavigator();
        /// <summary>
        /// False once the window has closed, which ends the image loader.
        /// </summary>
        public volatile bool running = true;
        /// <summary>
        /// Maximized, the window covers its whole monitor instead of the work area (F11).
        /// </summary>
        public bool fullscreen = false;

        public MainWindow()
        {
            instance = this;
            FSNavigator.mainWindow = this;
            InitializeComponent();
            DataContext = fs;
            fs.NavigationComplete += fs_NavigationComplete;

            BackgroundFolderInfoLoader.t.IsBackground = true;
            BackgroundFolderInfoLoader.t.Start();
            BackgroundImageLoader.t.IsBackground = true;
            BackgroundImageLoader.t.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fs.NavigateTo("mycomputer");
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(Interop.WindowProc);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            running = false;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F11)
            {
                // Maximizing again makes Windows ask for the maximized size anew.
                fullscreen = !fullscreen;
                WindowState = WindowState.Normal;
                WindowState = WindowState.Maximized;
            }
        }

        void fs_NavigationComplete()
        {
            Resources["tileWidth"] = (double)AnimatedWrapPanel.itemWidth;
            Resources["tileHeight"] = (double)AnimatedWrapPanel.itemHeight;
        }

        public void displayPanel()
        {
            pnlHost.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows an error message in pnlHost; its OK button closes the panel.
        /// </summary>
        public void showError(string message)
        {
            MessageBox mb = new MessageBox();
            pnlHost.Child = mb;
            mb.tbTitle.Text = "Error";
            mb.tbMsg.Text = message;
            mb.Close +=new Action(pnlHost_Close);
            displayPanel();
        }

        public void pnlHost_Close()
        {
            pnlHost.Visibility = Visibility.Collapsed;
            pnlHost.Child = null;
        }

        /// <summary>
        /// Opens the listed object of the tile: a folder or drive in the list, a picture in the
        /// picture viewer.
        /// </summary>
        private void lbFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            object item = lbFiles.SelectedItem;
            if (item is FSFolder) { fs.NavigateTo(((FSFolder)item).fullname); }
            else if (item is FSDrive) { fs.NavigateTo(((FSDrive)item).Fsfolder.fullname); }
            else if (item is FSFile && ((FSFile)item).IsImage)
            {
                pnlHost.Child = new PictureViewer(((FSFile)item).fullname);
                displayPanel();
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            fs.NavigateBack();
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            fs.NavigateForward();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            fs.NavigateUp();
        }

        private void btnMyComputer_Click(object sender, RoutedEventArgs e)
        {
            fs.NavigateTo("mycomputer");
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            fs.refresh();
        }

        private void btnNewFolder_Click(object sender, RoutedEventArgs e)
        {
            if (!fs.CreateFolder(tbFolderName.Text)) { showError("Can't create the folder \"" + tbFolderName.Text + "\"."); }
        }
    }
}
