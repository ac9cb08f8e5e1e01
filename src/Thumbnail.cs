/*
 * Describes one thumbnail entry for binding. Its image, visibility flags and row count live in
 * dependency properties. Each of their wrappers reads or writes them through Dispatcher.Invoke on
 * the object's own dispatcher, so a loader thread can call them, blocking until the UI thread has
 * run the call. The constructor takes the caption from the URI and registers the entry with the
 * given ImageLoader. ThumbnailCollection is an observable list of these entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

namespace WPFExplorer
{
    public class ThumbnailCollection : ObservableCollection<Thumbnail>
    {
    }

    public class Thumbnail : DependencyObject
    {
        public string folderPath;
        private string text;

        public bool switchTo, error;

        public static readonly DependencyProperty OverlayDescriptionVisibilityProperty =
            DependencyProperty.Register("OverlayDescriptionVisibility", typeof(Visibility), typeof(Thumbnail));

        public static ListBox lb = null;

               

        /// <summary>
        /// Delegates matching GetValue and SetValue, so those methods can be passed to
        /// Dispatcher.Invoke along with their arguments.
        /// </summary>
        private delegate object dpGet(DependencyProperty d);
        private delegate void dpSet(DependencyProperty d, object o);
        private Uri thumbnailUri;

        public Thumbnail(Uri uri, ImageLoader imgLoader)
        {
            thumbnailUri = uri;
            if (uri != null)
            {
                // The caption is the URI's last segment, for example "c.jpg" for a URI ending in
                // /b/c.jpg; with a null URI, Text stays null.
                this.Text = uri.Segments[uri.Segments.Length - 1];
            }
            // The entry is handed to the loader before OverlayDescriptionVisibility is set to
            // Collapsed.
            imgLoader.addThumbnail(this);
            OverlayDescriptionVisibility = Visibility.Collapsed;

        }
        public Visibility DescriptionVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public Visibility OverlayDescriptionVisibility
        {
            get { return (Visibility)this.Dispatcher.Invoke(new dpGet(this.GetValue), OverlayDescriptionVisibilityProperty); }
            set { this.Dispatcher.Invoke(new dpSet(this.SetValue), OverlayDescriptionVisibilityProperty, value); }
        }

        public bool isFolder
        {
            get
            {
                // An entry counts as a folder whenever folderPath has been set.
                return folderPath != null;
            }
        }

        /// <summary>
        /// A plain field-backed property without change notification, so bindings do not pick up
        /// later changes.
        /// </summary>
        public String Text
        {
            get { return text; }
            set { text = value; }
        }


        public static readonly DependencyProperty BmpProperty =
            DependencyProperty.Register("Bmp", typeof(BitmapImage), typeof(Thumbnail));


        public BitmapImage Bmp
        {
            get { return (BitmapImage)this.Dispatcher.Invoke(new dpGet(this.GetValue), BmpProperty); }
            set { this.Dispatcher.Invoke(new dpSet(this.SetValue), BmpProperty, value); }
        }


        public static readonly DependencyProperty TextVisibilityProperty =
            DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(Thumbnail));


        public Visibility TextVisibility
        {
            get { return (Visibility)this.Dispatcher.Invoke(new dpGet(this.GetValue), TextVisibilityProperty); }
            set { this.Dispatcher.Invoke(new dpSet(this.SetValue), TextVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for NumRows.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NumRowsProperty =
            DependencyProperty.Register("NumRows", typeof(int), typeof(Thumbnail));


        public int NumRows
        {
            get { return (int)this.Dispatcher.Invoke(new dpGet(this.GetValue), NumRowsProperty); }
            set { this.Dispatcher.Invoke(new dpSet(this.SetValue), NumRowsProperty, value); }
        }

        public Uri ThumbnailUri
        {
            get
            {
                return thumbnailUri;
            }
            set
            {
                thumbnailUri = value;
            }
        }

    }
}
