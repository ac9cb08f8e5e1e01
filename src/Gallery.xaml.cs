/*
 * Shows a folder's images and subfolders as a thumbnail list and previews the selected image.
 * loadFolder fills the shared "thumbnails" collection and, when clearing, replaces ImageLoader's
 * static worker thread, starting it only after all entries are added; ImageLoader.gallery points
 * back to this control. Selecting an item swaps the preview images and gm3d's materials and
 * replays the sb storyboard, pausing the myEllipse animation, which sb_Completed resumes. The back
 * and gallery buttons hand control to hostViewer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading;
using System.IO;
using System.Windows.Media.Media3D;

namespace WPFExplorer
{
    /// <summary>
    /// Interaction logic for Gallery.xaml
    /// </summary>
    public partial class Gallery : UserControl
    {
        ImageLoader imgLoader;
        bool transitionComplete = false;
        bool pauseEllipseAnim = false;

        public PictureViewer hostViewer;
        Storyboard sb;

        public Gallery()
        {
            InitializeComponent();
            sb = (Storyboard)vp.Resources["sb"];
            sb.Completed += new EventHandler(sb_Completed);
            imgLoader = new ImageLoader();

            ImageLoader.gallery = this;

            Storyboard sbe = (Storyboard)myEllipse.Resources["ani"];
            // Begun as controllable (second argument true), which is what lets Pause, Resume and
            // Stop act on it later.
            sbe.Begin(myEllipse,true);
        }

        public void loadFolder(string path,bool clear,bool recursive)
        {
            path = System.IO.Path.GetFullPath(path);
            lbThumbs.SelectedIndex = -1;
            if (!recursive) { fileName.Text = path; }
            else { fileName.Text = ""; }
            // Any exception ends the load without a message, and entries added before it stay in
            // the list; a loader thread created for them is still started.
            try
            {
                ObjectDataProvider odp = this.Resources["thumbnails"] as ObjectDataProvider;
                ThumbnailCollection thumbs = odp.Data as ThumbnailCollection;
                if (clear)
                {
                    // Decrementing i right after each RemoveAt cancels the loop's increment, so
                    // index 0 is removed again until the collection is empty.
                    for (int i=0;i<thumbs.Count;i++) { thumbs.RemoveAt(i--); }
                    // A previous loader thread is recognised by the Background flag every thread
                    // created here gets, and is aborted before ImageLoader's shared state is reset
                    // and a new lowest-priority thread is created.
                    if (ImageLoader.thread != null && (ImageLoader.thread.ThreadState & System.Threading.ThreadState.Background) == System.Threading.ThreadState.Background) { ImageLoader.thread.Abort(); }
                    ImageLoader.clear();
                    ImageLoader.threadInfo = new ThreadControl();
                    ImageLoader.thread = new System.Threading.Thread(ImageLoader.run);
                    ImageLoader.thread.IsBackground = true;
                    ImageLoader.thread.Priority = System.Threading.ThreadPriority.Lowest;
                }
                DirectoryInfo dinfo = new DirectoryInfo(path);

                // The parent tile, marked by the text "parentFolder", appears only in
                // non-recursive mode and not at a drive root, where GetPathRoot returns the path
                // itself and DirectoryInfo.Parent would be null.
                if (!recursive && (path != System.IO.Path.GetPathRoot(path)))
                {
                    Thumbnail tn = new Thumbnail(null, imgLoader);
                    tn.Bmp = new BitmapImage(new Uri("pack://application:,,,/images/folder.png"));
                    tn.folderPath = dinfo.Parent.FullName;
                    tn.Text = "parentFolder";
                    thumbs.Add(tn);
                }

                SearchOption sr = SearchOption.AllDirectories;
                if (!recursive)
                {
                    sr = SearchOption.TopDirectoryOnly;
                    DirectoryInfo[] dlist = dinfo.GetDirectories();
                    for (int i = 0; i < dlist.Length;i++)
                    {
                        if((dlist[i].Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) {continue;}
                        Thumbnail tn = new Thumbnail(null, imgLoader);
                        tn.Bmp = new BitmapImage(new Uri("pack://application:,,,/images/folder.png",UriKind.Absolute));
                        tn.folderPath = System.IO.Path.Combine(path, dlist[i].Name);
                        tn.Text = dlist[i].Name;
                        thumbs.Add(tn);
                    }
                }
                List<string> itemNames = new List<string>(100);
                // Four patterns are queried separately and merged; sorting the full paths
                // afterwards puts the list in path order rather than grouped by extension.
                FileInfo[] ffiles = dinfo.GetFiles("*.jpg", sr);
                for (int i = 0; i < ffiles.Length; i++) { itemNames.Add(ffiles[i].FullName); }
                ffiles = dinfo.GetFiles("*.jpeg", sr);
                for (int i = 0; i < ffiles.Length; i++) { itemNames.Add(ffiles[i].FullName); }
                ffiles = dinfo.GetFiles("*.png", sr);
                for (int i = 0; i < ffiles.Length; i++) { itemNames.Add(ffiles[i].FullName); }
                ffiles = dinfo.GetFiles("*.bmp", sr);
                for (int i = 0; i < ffiles.Length; i++) { itemNames.Add(ffiles[i].FullName); }

                itemNames.Sort();

                for (int i = 0; i < itemNames.Count; i++)
                {
                    thumbs.Add(new Thumbnail(new Uri(itemNames[i]), imgLoader));
                }

                if (clear) { ImageLoader.thread.Start(); }
            }
            catch (Exception)
            {
                if (clear && ImageLoader.thread != null && (ImageLoader.thread.ThreadState & System.Threading.ThreadState.Unstarted) == System.Threading.ThreadState.Unstarted) { ImageLoader.thread.Start(); }
            }
        }


        #region leftListBox


        public Thumbnail getSelectedThumb()
        {
            return (lbThumbs.SelectedItem as Thumbnail);
        }

        private void lbThumbs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Records whether the item being left was an image with a loaded bitmap;
            // changeSelection then pauses the ellipse animation.
            if (e.RemovedItems.Count > 0 && !(e.RemovedItems[0] as Thumbnail).isFolder && (e.RemovedItems[0] as Thumbnail).Bmp!=null) { pauseEllipseAnim = true; } else { pauseEllipseAnim = false; }
            changeSelection();
        }

        private void lbThumbs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Thumbnail tn = getSelectedThumb();
            if (tn != null && tn.isFolder) { loadFolder(tn.folderPath, true, false); }
        }


        /// <summary>
        /// transitionComplete is reset at the end of every call and set only by completeTransition,
        /// so each call first finishes the previous transition by copying imgPreview2 into
        /// imgPreview, then puts the new selection into imgPreview2 and replays sb.
        /// </summary>
        public void changeSelection()
        {
            Storyboard sbe = (Storyboard)myEllipse.Resources["ani"];

            Thumbnail tn = (lbThumbs.SelectedItem as Thumbnail);
            if (pauseEllipseAnim || (tn!=null && !tn.isFolder && tn.Bmp!=null)) { sbe.Pause(myEllipse); }

            if (!transitionComplete)
            {
                completeTransition();
            }
            var ImgDest = this.Resources["imgPreview2"] as Image;

            // Only an image thumbnail with a loaded bitmap is previewed; for a folder, an image
            // not yet loaded (flagged through switchTo) or no selection, the preview is emptied
            // and gm3d's back material removed.
            if (tn != null && !tn.isFolder && tn.Bmp != null)
            {
                fileName.Text = tn.Text + " (in " + System.IO.Path.GetDirectoryName(tn.ThumbnailUri.OriginalString) + ")";
                ImgDest.Source = tn.Bmp;
            }
            else
            {
                ImgDest.Source = null;
                if (tn != null)
                {
                    if (!tn.isFolder) { tn.switchTo = true; }
                    fileName.Text = tn.Text;
                }
                gm3d.BackMaterial = null;
            }
            transitionComplete = false;
            sb.Begin();
        }

        void sb_Completed(object sender, EventArgs e)
        {
            if (sb.GetCurrentState() == ClockState.Active) { return; }
            Storyboard sbe = (Storyboard)myEllipse.Resources["ani"];
            sbe.Resume(myEllipse);
        }

        void completeTransition()
        {
            transitionComplete = true;
            Image ImgSource = this.Resources["imgPreview"] as Image;
            Image ImgDest = this.Resources["imgPreview2"] as Image;
            
            // From a fresh start both materials are null, so Material gets mat1, then BackMaterial
            // gets mat2 and Material is cleared again.
            if (gm3d.Material == null) { gm3d.Material = this.Resources["mat1"] as Material; }
            if (gm3d.BackMaterial == null) { gm3d.BackMaterial = this.Resources["mat2"] as Material; gm3d.Material = null; }
            ImgSource.Source = ImgDest.Source;
        }
        #endregion

        #region gui
        private void ScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            StackPanel sv = (StackPanel)e.Source;
            // Turns wheel movement into horizontal scrolling; Delta / 20 is integer division, so
            // one notch of 120 moves the offset 6 units, to the left for wheel up.
            sv.ScrollOwner.ScrollToHorizontalOffset(sv.ScrollOwner.HorizontalOffset - e.Delta/20);
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            var sbe = (Storyboard)myEllipse.Resources["ani"];
            // Stopped rather than paused, since hostViewer takes over from here.
            sbe.Stop(myEllipse);
            hostViewer.Back();
        }

        private void btnGallery_Click(object sender, RoutedEventArgs e)
        {
            hostViewer.ToSingleImageMode();
        }
        #endregion






    }
}
