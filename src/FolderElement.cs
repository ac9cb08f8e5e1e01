using System.Windows;
using System.Windows.Media;

namespace WPFExplorer
{
    /// <summary>
    /// A folder tile of the file list. Fsfolder is a plain property because the folder loader
    /// reads it on its own thread; the dependency properties are set on the UI thread.
    /// </summary>
    public class FolderElement : DependencyObject
    {
        public static readonly DependencyProperty iconOpacityProperty = DependencyProperty.Register("iconOpacity", typeof(double), typeof(FolderElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty img1Property = DependencyProperty.Register("img1", typeof(ImageSource), typeof(FolderElement));
        public static readonly DependencyProperty img2Property = DependencyProperty.Register("img2", typeof(ImageSource), typeof(FolderElement));
        public static readonly DependencyProperty img3Property = DependencyProperty.Register("img3", typeof(ImageSource), typeof(FolderElement));
        public static readonly DependencyProperty subFilesProperty = DependencyProperty.Register("subFiles", typeof(int), typeof(FolderElement));
        public static readonly DependencyProperty subFoldersProperty = DependencyProperty.Register("subFolders", typeof(int), typeof(FolderElement));
        public static readonly DependencyProperty descriptionProperty = DependencyProperty.Register("description", typeof(string), typeof(FolderElement), new PropertyMetadata(""));

        private FSFolder fsfolder;

        /// <summary>
        /// Setting it clears the pictures and counts of the tile's former folder and queues the
        /// tile for the folder loader.
        /// </summary>
        public FSFolder Fsfolder
        {
            get { return fsfolder; }
            set
            {
                fsfolder = value;
                iconOpacity = 1.0;
                img1 = img2 = img3 = null;
                subFiles = subFolders = 0;
                description = "";
                BackgroundFolderInfoLoader.AddFolder(this);
            }
        }

        public double iconOpacity
        {
            get { return (double)GetValue(iconOpacityProperty); }
            set { SetValue(iconOpacityProperty, value); }
        }
        public ImageSource img1
        {
            get { return (ImageSource)GetValue(img1Property); }
            set { SetValue(img1Property, value); }
        }
        public ImageSource img2
        {
            get { return (ImageSource)GetValue(img2Property); }
            set { SetValue(img2Property, value); }
        }
        public ImageSource img3
        {
            get { return (ImageSource)GetValue(img3Property); }
            set { SetValue(img3Property, value); }
        }
        public int subFiles
        {
            get { return (int)GetValue(subFilesProperty); }
            set { SetValue(subFilesProperty, value); }
        }
        public int subFolders
        {
            get { return (int)GetValue(subFoldersProperty); }
            set { SetValue(subFoldersProperty, value); }
        }
        public string description
        {
            get { return (string)GetValue(descriptionProperty); }
            set { SetValue(descriptionProperty, value); }
        }

        /// <summary>
        /// An unreadable folder (-1 in both counts) gets no description.
        /// </summary>
        public void updateDescription()
        {
            if (subFolders < 0 || subFiles < 0) { description = ""; return; }
            description = subFolders + " folders, " + subFiles + " files";
        }
    }
}
