using System;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace WPFExplorer
{
    /// <summary>
    /// Shows the pictures of a folder in the gallery, or one of them whole and alone.
    /// </summary>
    public partial class PictureViewer : UserControl
    {
        /// <summary>
        /// Loads the folder of the picture at path and selects that picture, which the gallery
        /// shows once its loader has read it.
        /// </summary>
        public PictureViewer(string path)
        {
            InitializeComponent();
            gallery.hostViewer = this;
            gallery.loadFolder(Path.GetDirectoryName(path), true, false);
            foreach (Thumbnail tn in gallery.lbThumbs.Items)
            {
                if (tn.ThumbnailUri != null && string.Equals(tn.ThumbnailUri.LocalPath, path, StringComparison.OrdinalIgnoreCase))
                {
                    gallery.lbThumbs.SelectedItem = tn;
                    gallery.lbThumbs.ScrollIntoView(tn);
                    break;
                }
            }
        }

        public void Back()
        {
            MainWindow.instance.pnlHost_Close();
        }

        public void ToSingleImageMode()
        {
            Thumbnail tn = gallery.getSelectedThumb();
            if (tn == null || tn.isFolder || tn.Bmp == null) { return; }
            imgSingle.Source = tn.Bmp;
            pnlSingle.Visibility = Visibility.Visible;
        }

        private void pnlSingle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pnlSingle.Visibility = Visibility.Collapsed;
            imgSingle.Source = null;
        }
    }
}
