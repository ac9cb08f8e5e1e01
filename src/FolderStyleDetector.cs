/*
 * Classifies a folder as Standard, Pictures, Music or Documents from its location and the
 * extensions of its files: LoadFolder passes each file's extension to addExtension, then calls
 * getFolderStyle once with the folder path.
 */
using System;

namespace WPFExplorer
{
    public enum FolderStyle { Standard, Pictures, Music, Documents }

    public class FolderStyleDetector
    {
        private int pictures = 0;
        private int musics = 0;
        private int documents = 0;
        private int other = 0;

        /// <summary>
        /// Matching ignores a leading dot and letter case; video extensions count toward pictures,
        /// and anything unlisted, including an empty extension, counts as other.
        /// </summary>
        public void addExtension(string ext)
        {
            ext = ext.TrimStart('.').ToLower();
            if (ext == "jpg" || ext == "jpeg" || ext == "png" || ext == "bmp" || ext == "gif") { pictures++;return; }
            if (ext == "mp4" || ext == "avi" || ext == "mov" || ext == "wmv" || ext == "asf") { pictures++; return; }
            if (ext == "mp3" || ext == "wma" || ext == "aac" || ext == "ogg" || ext == "wav") { musics++; return; }
            if (ext == "doc"|| ext=="xls" || ext == "txt" || ext == "docx" || ext == "xlsx" || ext == "rtf" || ext == "html" || ext == "htm") { documents++; return; }
            other++;
        }

        public FolderStyle getFolderStyle(string sPath)
        {
            FolderStyle res=FolderStyle.Standard;

            //special cases
            if (sPath.StartsWith(FSNavigator.pathMyDocuments) || sPath.StartsWith(FSNavigator.pathPublicDocuments)) { res = FolderStyle.Documents; }
            else
                if (sPath.StartsWith(FSNavigator.pathMyPictures) || sPath.StartsWith(FSNavigator.pathPublicPictures)) { res = FolderStyle.Pictures; }
            else
                if (sPath.StartsWith(FSNavigator.pathMyMusic) || sPath.StartsWith(FSNavigator.pathPublicMusic)) { res = FolderStyle.Music; }
            else
                if (sPath.StartsWith(FSNavigator.pathMyVideos) || sPath.StartsWith(FSNavigator.pathPublicVideos)) { res = FolderStyle.Pictures; }

            //mainstream based detection
            int total=pictures+musics+documents+other;
            // A share of more than half overrides the path rule, e.g. 6 JPGs among 10 files give
            // 0.6 and make even a folder under My Documents Pictures; with no files total is 0,
            // 0/0f is NaN, both comparisons are false and the path result stands.
            if (((float)pictures / total) > 0.5f) { res = FolderStyle.Pictures; }
            else
                if (((float)musics / total) > 0.5f) { res = FolderStyle.Music; }

            return res;
        }
    }
}
