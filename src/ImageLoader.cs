using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WPFExplorer
{
    /// <summary>
    /// What one run of the gallery's loader keeps: how many queued tiles it has taken.
    /// </summary>
    public class ThreadControl
    {
        public int next;
    }

    /// <summary>
    /// Loads the pictures of the gallery's tiles on a background thread. Gallery.loadFolder
    /// starts a new run for each folder it loads; a run keeps waiting for tiles appended later.
    /// </summary>
    public class ImageLoader
    {
        public static Gallery gallery;
        public static Thread thread;
        public static ThreadControl threadInfo;

        private static List<Thumbnail> queue = new List<Thumbnail>();

        public static void clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        public void addThumbnail(Thumbnail tn)
        {
            lock (queue)
            {
                queue.Add(tn);
            }
        }

        public static void run()
        {
            ThreadControl info = threadInfo;
            // Pictures are decoded at about the screen's width, for the preview and the single
            // image view.
            int width = (int)SystemParameters.PrimaryScreenWidth;
            while (true)
            {
                Thumbnail tn = null;
                lock (queue)
                {
                    if (info.next < queue.Count) { tn = queue[info.next++]; }
                }
                if (tn == null)
                {
                    Thread.Sleep(50);
                    continue;
                }
                // Folder tiles have their picture already.
                if (tn.ThumbnailUri == null) { continue; }

                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = tn.ThumbnailUri;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.DecodePixelWidth = width;
                    bmp.EndInit();
                    bmp.Freeze();
                    tn.Bmp = bmp;
                }
                catch (Exception)
                {
                    tn.error = true;
                    continue;
                }

                // The tile was selected before its picture was there: show it now, if it is still
                // the selected one.
                if (tn.switchTo)
                {
                    Gallery page = gallery;
                    page.Dispatcher.Invoke(new Action(() =>
                    {
                        if (page.getSelectedThumb() == tn) { page.changeSelection(); }
                    }));
                }
            }
        }
    }
}
