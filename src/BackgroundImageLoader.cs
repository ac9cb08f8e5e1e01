/*
 * Loads image thumbnails for file tiles. AddImage applies an already cached thumbnail at once, on
 * the calling thread, and otherwise queues the tile. The loader thread in t drains the queue
 * through work, which marshals each result to the main window's dispatcher. The loop stops once
 * MainWindow.instance.running is false after a pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WPFExplorer
{
    class BackgroundImageLoader
    {

        static List<FileElement> list = new List<FileElement>();
        public static Thread t = new Thread(run);

        public static void AddImage(FileElement f)
        {
            
            // The list is locked because the loader thread removes from it.
            lock (list)
            {
                if (!list.Contains(f))
                {
                    if (ImageCacheManager.isCached(f.fullname))
                    {
                        work(f, false);
                        return;
                    }
                    // Pending tiles are inserted at a random position from 0 to Count-1, so they
                    // are not loaded in the order added. On an empty list, r.Next(0, 0) gives 0.
                    list.Insert(r.Next(0, list.Count), f);
                }
            }
           

        }

        public static void work(FileElement f, bool invoke)
        {
            Size s;
            string path = f.fullname;
            BitmapSource bmp = ImageCacheManager.getThumbnailFromPath(path, ImageCacheManager.ImageSize.Thumbnail, out s);

            Action act=new Action(()=>
            {
                f.ImgSize = s;
                // Only images larger than 400 on both sides become the background: portrait ones
                // with Uniform, others with UniformToFill. For example, 800x600 fills the tile as
                // a background, while 300x900 becomes the icon.
                if (s.Width > 400 && s.Height > 400)
                {
                    if (s.Height > s.Width)
                    {
                        f.fill = System.Windows.Media.Stretch.Uniform;
                    }
                    else
                    {
                        f.fill = System.Windows.Media.Stretch.UniformToFill;
                    }
                    f.backgroundImage = bmp;
                }
                else
                {                    
                    f.icon = bmp;                   
                }
            });

            if (invoke)
            {
                MainWindow.instance.Dispatcher.Invoke(act);
            }
            else
            {
                act();
            }
        }

        public static void run()
        {            
            while (true)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    FileElement f;
                    lock (list) { f = list[i]; }
                    // Each item is read and removed under the lock, but work runs outside it, so
                    // AddImage can keep queueing meanwhile.
                    work(f, true);
                    lock (list) { list.Remove(f); }
                    i--;
                }
                if (!MainWindow.instance.running)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }
        static Random r = new Random(DateTime.Now.Millisecond);


    }
}
