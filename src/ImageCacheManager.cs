using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WPFExplorer
{
    /// <summary>
    /// Small decoded pictures and their own pixel sizes, cached by path. Both loader threads call
    /// it, so every picture is frozen and the cache is locked.
    /// </summary>
    public static class ImageCacheManager
    {
        public enum ImageSize { Thumbnail }

        private class CachedImage
        {
            public BitmapSource bmp;
            public Size size;
        }

        private const int thumbnailWidth = 256;
        private static Dictionary<string, CachedImage> cache = new Dictionary<string, CachedImage>();

        public static bool isCached(string path)
        {
            lock (cache)
            {
                return cache.ContainsKey(path);
            }
        }

        /// <summary>
        /// s is the picture's own pixel size. A file that can't be decoded gives null and an empty
        /// size, and is not cached.
        /// </summary>
        public static BitmapSource getThumbnailFromPath(string path, ImageSize size, out Size s)
        {
            CachedImage cached;
            lock (cache)
            {
                cache.TryGetValue(path, out cached);
            }
            if (cached != null)
            {
                s = cached.size;
                return cached.bmp;
            }

            try
            {
                cached = new CachedImage();
                using (FileStream stream = File.OpenRead(path))
                {
                    BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                    cached.size = new Size(frame.PixelWidth, frame.PixelHeight);

                    stream.Position = 0;
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = stream;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    // Only larger pictures are scaled down; a smaller one is decoded as it is.
                    if (cached.size.Width > thumbnailWidth) { bmp.DecodePixelWidth = thumbnailWidth; }
                    bmp.EndInit();
                    bmp.Freeze();
                    cached.bmp = bmp;
                }
            }
            catch (Exception)
            {
                s = new Size();
                return null;
            }

            lock (cache)
            {
                cache[path] = cached;
            }
            s = cached.size;
            return cached.bmp;
        }
    }
}
