using System.Windows;
using System.Windows.Media;

namespace WPFExplorer
{
    /// <summary>
    /// A file tile of the file list. FsFile and fullname are plain properties because the image
    /// loader reads them on its own thread; the dependency properties are set on the UI thread.
    /// </summary>
    public class FileElement : DependencyObject
    {
        public static readonly DependencyProperty ImgSizeProperty = DependencyProperty.Register("ImgSize", typeof(Size), typeof(FileElement));
        public static readonly DependencyProperty fillProperty = DependencyProperty.Register("fill", typeof(Stretch), typeof(FileElement), new PropertyMetadata(Stretch.UniformToFill));
        public static readonly DependencyProperty backgroundImageProperty = DependencyProperty.Register("backgroundImage", typeof(ImageSource), typeof(FileElement));
        public static readonly DependencyProperty iconProperty = DependencyProperty.Register("icon", typeof(ImageSource), typeof(FileElement));

        private FSFile fsfile;

        /// <summary>
        /// Setting it clears the pictures and size of the tile's former file; a picture is then
        /// handed to the image loader, which may apply a cached thumbnail at once.
        /// </summary>
        public FSFile FsFile
        {
            get { return fsfile; }
            set
            {
                fsfile = value;
                ImgSize = new Size();
                backgroundImage = null;
                icon = null;
                if (fsfile.IsImage) { BackgroundImageLoader.AddImage(this); }
            }
        }

        public string fullname
        {
            get { return fsfile.fullname; }
        }

        public Size ImgSize
        {
            get { return (Size)GetValue(ImgSizeProperty); }
            set { SetValue(ImgSizeProperty, value); }
        }
        public Stretch fill
        {
            get { return (Stretch)GetValue(fillProperty); }
            set { SetValue(fillProperty, value); }
        }
        public ImageSource backgroundImage
        {
            get { return (ImageSource)GetValue(backgroundImageProperty); }
            set { SetValue(backgroundImageProperty, value); }
        }
        public ImageSource icon
        {
            get { return (ImageSource)GetValue(iconProperty); }
            set { SetValue(iconProperty, value); }
        }
    }
}
