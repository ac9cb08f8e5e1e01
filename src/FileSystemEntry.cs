using System;
using System.IO;

namespace WPFExplorer
{
    /// <summary>
    /// Starts a new group of tiles in the file list; header is the group's title.
    /// </summary>
    public class Separator
    {
        public string header { get; set; }
    }

    /// <summary>
    /// What FSNavigator lists: a folder, a file or a drive.
    /// </summary>
    public class FileSystemEntry
    {
        public string fullname { get; set; }
        public string FName { get; set; }
    }

    public class FSFolder : FileSystemEntry
    {
    }

    public class FSFile : FileSystemEntry
    {
        public long size { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }

        /// <summary>
        /// The extension with its dot, or "" when the name has none.
        /// </summary>
        public string ext
        {
            get { return Path.GetExtension(FName); }
        }

        /// <summary>
        /// True for the kinds the picture viewer lists: .jpg, .jpeg, .png and .bmp, in any case.
        /// </summary>
        public bool IsImage
        {
            get
            {
                string e = ext.ToLowerInvariant();
                return e == ".jpg" || e == ".jpeg" || e == ".png" || e == ".bmp";
            }
        }

        public string sizeText
        {
            get { return FSNavigator.getSizeText(size); }
        }
    }

    public class FSDrive : FileSystemEntry
    {
        public FSFolder Fsfolder { get; set; }
        public string format { get; set; }
        public long capacity { get; set; }
        public long freespace { get; set; }
        public string drivename { get; set; }
        public string type { get; set; }

        /// <summary>
        /// Free space and capacity; empty for a drive without media, whose capacity is -1.
        /// </summary>
        public string sizeText
        {
            get
            {
                if (capacity < 0) { return ""; }
                return FSNavigator.getSizeText(freespace) + " free of " + FSNavigator.getSizeText(capacity);
            }
        }
    }
}
