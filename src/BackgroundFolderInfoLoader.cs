/*
 * Fills in folder tiles in the background. A worker loop takes queued FolderElement tiles, counts
 * the visible subfolders and files of each folder on disk, and picks up to three JPEG thumbnails
 * as a preview. It then hands the results back to the UI thread. AddFolder is the producer and run
 * the consumer; they share the static list, whose item reads, adds and removes happen under
 * lock(list). Work pauses while MainWindow.isAnimating is set, and a tile leaves the queue only
 * after its result has been applied through the main window's dispatcher. The thread in t does
 * nothing until it is started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace WPFExplorer
{
    class BackgroundFolderInfoLoader
    {

        /// <summary>
        /// Queue of tiles still waiting for folder info; a tile is removed only after its result
        /// has been delivered to the UI thread.
        /// </summary>
        static List<FolderElement> list = new List<FolderElement>();
        /// <summary>
        /// Loader thread running run; run loops forever and never returns.
        /// </summary>
        public static Thread t = new Thread(run);

        public static void AddFolder(FolderElement f)
        {
            
            // A tile is queued at most once; adding it again while it is still pending does
            // nothing. The list is locked because the loader thread removes from it.
            lock (list)
            {
                if (!list.Contains(f))
                {
                    list.Add(f);
                }
            }
           

        }

        /// <summary>
        /// Works through the queue from the front. Each pass reads the item under the lock and does
        /// the disk work outside it, so AddFolder is not blocked during the scan. After every tile
        /// the loop sleeps 10 ms once the list is empty and then checks again.
        /// </summary>
        public static void run()
        {
            while (true)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    
                    FolderElement f;
                    lock (list) { f = list[i]; }
                    // Disk scanning and thumbnail decoding wait while an animation runs, polling
                    // every 10 ms.
                    while (MainWindow.isAnimating)
                    {
                        Thread.Sleep(10);
                    }
                    // Counts start at zero and the three preview slots empty; img1, img2 and img3
                    // are filled in that order, each only while still null.
                    int numfolders = 0;
                    int numfiles = 0;
                    ImageSource img1 = null;
                    ImageSource img2 = null;
                    ImageSource img3 = null;
                    try
                    {
                        DirectoryInfo di = new DirectoryInfo(f.Fsfolder.fullname);
                        {
                            var di2 = di.EnumerateDirectories();
                            foreach (DirectoryInfo d in di2)
                            {
                                // Only subfolders that pass FSNavigator.isHiddenFolder are
                                // counted.
                                if (!FSNavigator.isHiddenFolder(d))
                                {
                                    numfolders++;
                                    try
                                    {
                                        // For the My Pictures and Public Pictures folders the
                                        // preview comes from the subfolders. Each break leaves the
                                        // file loop after one JPEG, so each subfolder gives at
                                        // most one thumbnail, in enumeration order, until the
                                        // slots are full. An exception while reading a subfolder
                                        // is swallowed, so the scan moves on to the next one.
                                        if (di.FullName == FSNavigator.pathMyPictures  || di.FullName == FSNavigator.pathPublicPictures)
                                        {
                                            var fs = d.EnumerateFiles();
                                            foreach (FileInfo fi in fs)
                                            {
                                                if (!FSNavigator.isHiddenFile(fi))
                                                {
                                                    if (fi.Extension.ToLower() == ".jpg")
                                                    {

                                                        Size s;
                                                        ImageSource imgaux = ImageCacheManager.getThumbnailFromPath(fi.FullName, ImageCacheManager.ImageSize.Thumbnail, out s);

                                                        if (img1 == null)
                                                        {
                                                            img1 = imgaux;
                                                            break;
                                                            
                                                        }
                                                        else if (img2 == null)
                                                        {
                                                            img2 = imgaux;
                                                            break;
                                                        }
                                                        else if (img3 == null)
                                                        {
                                                            img3 = imgaux;
                                                            break;
                                                        }

                                                    }
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }

                            // Counts the visible files and, among them, the .jpg ones; the
                            // extension is compared in lower case, so .JPG counts too.
                            var files = di.EnumerateFiles();
                            int numjpg = 0;
                            foreach (FileInfo fi in files)
                            {
                                if (!FSNavigator.isHiddenFile(fi))
                                {
                                    numfiles++;
                                    if (fi.Extension.ToLower() == ".jpg")
                                    {
                                        numjpg++;

                                    }
                                }
                            }

                            // The folder's own JPEGs fill whichever slots are still empty, except
                            // in the listed special folders, which take no preview from their
                            // files.
                            if (numjpg>0 && di.FullName != FSNavigator.pathMyDocuments
                                    && di.FullName != FSNavigator.pathMyMusic
                                    && di.FullName != FSNavigator.pathMyVideos
                                    && di.FullName != FSNavigator.pathMyDownloads
                                    && di.FullName != FSNavigator.pathSharedFolders
                                    && di.FullName != FSNavigator.pathPersonalFolders
                                )
                            {

                                int alreadyAdded = 0;
                                // Picks the JPEGs at positions 0, ceil(n*0.33) and ceil(n*0.66).
                                // With n = 10 that is 0, 4 and 7. With n = 1 both later positions
                                // are 1, which is never reached, so only one image is used. numjpg
                                // is reset so it can serve as the running JPEG position.
                                int nextPic = (int)Math.Ceiling(numjpg * 0.33);
                                int nextPic2 = (int)Math.Ceiling(numjpg * 0.66);
                                numjpg = 0;                        

                                // Enumerates the directory again to reach the chosen positions.
                                foreach (FileInfo fi in files)
                                {
                                    if (fi.Extension.ToLower() == ".jpg")
                                    {
                                        if (numjpg == alreadyAdded || numjpg == nextPic || numjpg == nextPic2)
                                        {
                                            if (img1 == null)
                                            {
                                                Size s;
                                                img1 = ImageCacheManager.getThumbnailFromPath(fi.FullName, ImageCacheManager.ImageSize.Thumbnail, out s);
                                            }
                                            else if (img2 == null)
                                            {
                                                Size s;
                                                img2 = ImageCacheManager.getThumbnailFromPath(fi.FullName, ImageCacheManager.ImageSize.Thumbnail, out s);
                                            }
                                            else if (img3 == null)
                                            {
                                                Size s;
                                                img3 = ImageCacheManager.getThumbnailFromPath(fi.FullName, ImageCacheManager.ImageSize.Thumbnail, out s);
                                            }
                                        }
                                        numjpg++;
                                    }

                                }
                            }    
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure reading the folder reports -1 for both counts, and the tile
                        // receives these values as subFiles and subFolders.
                        numfiles = numfolders = -1;
                    }

                    // Dispatcher.Invoke is synchronous. The loader therefore waits until the UI
                    // thread is idle and has copied the counts and images onto the tile. A tile
                    // with at least one preview image gets its icon opacity lowered to 0.4, and
                    // updateDescription runs after the counts are set.
                    MainWindow.instance.Dispatcher.Invoke(new Action(() => 
                    {
                        if (img1 != null)
                        {
                            f.iconOpacity = 0.4;
                        }
                        f.img1 = img1;
                        f.img2 = img2;
                        f.img3 = img3;
                        f.subFiles = numfiles;
                        f.subFolders = numfolders;
                        f.updateDescription();                        

                    }), DispatcherPriority.ApplicationIdle);
                    // Removing by value and then decrementing i keeps the loop at the same index,
                    // where the next item now sits.
                    lock (list) { list.Remove(f); }
                    i--;
                   
                }
                Thread.Sleep(10);
            }
        }
    }
}
