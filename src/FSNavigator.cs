/*
 * Keeps the explorer's current folder and its back and forward history, and draws each folder into
 * the main window's file list. Every navigation path, refresh and CreateFolder ends in LoadFolder.
 * LoadFolder either fills lbFiles with visible subfolders and files, or builds the My Computer
 * listing for the "mycomputer" sentinel path. If it cannot do that, it throws, and its callers
 * turn the exception into an error message. After a successful load, navigated applies item sizes
 * for the detected FolderStyle and raises NavigationComplete.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell;

namespace WPFExplorer
{
    /// <summary>
    /// Derives from DependencyObject so the colour and CanGo* values below can be registered as
    /// dependency properties, which give WPF bindings change notification.
    /// </summary>
    public class FSNavigator : DependencyObject
    {
        public static MainWindow mainWindow = null;

        public static readonly DependencyProperty BottomColorProperty = DependencyProperty.Register("BottomColor", typeof(Brush), typeof(FSNavigator));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(FSNavigator), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        /// <summary>
        /// The four CanGo* flags are not computed from state; each navigation method sets them by
        /// hand, so new code that changes backEntries, forwardEntries or CurrentPath must update
        /// them too.
        /// </summary>
        public static readonly DependencyProperty CanGoUpProperty = DependencyProperty.Register("CanGoUp", typeof(bool), typeof(FSNavigator));
        public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.Register("CanGoBack", typeof(bool), typeof(FSNavigator));
        public static readonly DependencyProperty CanGoForwardProperty = DependencyProperty.Register("CanGoForward", typeof(bool), typeof(FSNavigator));
        public static readonly DependencyProperty CanGoToMyComputerProperty = DependencyProperty.Register("CanGoToMyComputer", typeof(bool), typeof(FSNavigator));


        /// <summary>
        /// Holds a full directory path or the sentinel "mycomputer"; it stays null until the first
        /// load, which is why NavigateTo pushes no back entry for the very first folder.
        /// </summary>
        public string CurrentPath { get; set; }
        /// <summary>
        /// The top of backEntries is the folder to return to and the top of forwardEntries the one
        /// to redo; NavigateBack and NavigateForward move the current path between the two stacks.
        /// </summary>
        public Stack<string> backEntries = new Stack<string>();
        public Stack<string> forwardEntries = new Stack<string>();
        public Brush BottomColor
        {
            get { return (Brush)GetValue(BottomColorProperty); }
            set { SetValue(BottomColorProperty, value); }
        }
        public SolidColorBrush BackgroundColor
        {
            get { return (SolidColorBrush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        public bool CanGoUp
        {
            get { return (bool)GetValue(CanGoUpProperty); }
            set { SetValue(CanGoUpProperty, value); }
        }
        public bool CanGoBack
        {
            get { return (bool)GetValue(CanGoBackProperty); }
            set { SetValue(CanGoBackProperty, value); }
        }
        public bool CanGoForward
        {
            get { return (bool)GetValue(CanGoForwardProperty); }
            set { SetValue(CanGoForwardProperty, value); }
        }
        public bool CanGoToMyComputer
        {
            get { return (bool)GetValue(CanGoToMyComputerProperty); }
            set { SetValue(CanGoToMyComputerProperty, value); }
        }
        public static FolderStyle currentFolderStyle = FolderStyle.Standard;

        /// <summary>
        /// Resolved once when the type is first used; FolderStyleDetector tests folder paths
        /// against these as prefixes, and DisplayMyComputer lists several of them.
        /// </summary>
        public static string pathMyDocuments =      Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static string pathPublicDocuments =  Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        public static string pathMyPictures =       Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        public static string pathPublicPictures =   Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
        public static string pathMyMusic =          Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        public static string pathPublicMusic =      Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic);
        public static string pathMyVideos =         Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        public static string pathPublicVideos =     Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos);

        public static string pathMyDownloads = KnownFolderHelper.FromCanonicalName(KnownFolders.Downloads.CanonicalName).Path;
        public static string pathPublicDownloads = KnownFolderHelper.FromCanonicalName(KnownFolders.PublicDownloads.CanonicalName).Path;
        public static string pathPersonalFolders =  Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        public static string pathSharedFolders =    KnownFolderHelper.FromCanonicalName(KnownFolders.Public.CanonicalName).Path;

        /// <summary>
        /// Creates the folder inside the current one and reloads the listing so it appears. It
        /// returns false for the My Computer view, an empty name or any exception; an existing name
        /// still returns true, as Directory.CreateDirectory accepts existing folders.
        /// </summary>
        public bool CreateFolder(string name)
        {
            try
            {
                if (CurrentPath == "mycomputer") { return false; }// cannot create a folder from that point
                if (name == "") { return false; }
                String path = CurrentPath + "\\" + name;
                Directory.CreateDirectory(path);
                LoadFolder(CurrentPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the current folder without touching history; a failure shows the error message
        /// and returns false.
        /// </summary>
        public bool refresh()
        {
            try
            {
                return LoadFolder(CurrentPath);
            }
            catch (Exception)
            {
                showLoadError(CurrentPath);
                return false;
            }
        }

        /// <summary>
        /// Loads first and records history only afterwards, so a folder that fails to load leaves
        /// both stacks as they were and only shows an error.
        /// </summary>
        public void NavigateTo(string path)
        {
            try
            {
                string OldPath = CurrentPath;
                LoadFolder(path);

                // Navigating to the path already shown reloads it but adds no history and keeps
                // the forward stack.
                if (OldPath != CurrentPath)
                {
                    if (OldPath != null)
                    {
                        backEntries.Push(OldPath);
                        CanGoBack = true;
                    }

                    forwardEntries.Clear();
                    CanGoForward = false;
                }
            }
            catch (Exception)
            {
                showLoadError(path);
            }
        }
        private void showLoadError(string path)
        {
            mainWindow.showError("Can't load " + path + ".");
        }
        /// <summary>
        /// Runs after every successful load: it sets AnimatedWrapPanel's static item size (164×124
        /// for picture folders, 204×104 otherwise), adjusts the bottom panel, then raises
        /// NavigationComplete.
        /// </summary>
        private void navigated()
        {
            if (currentFolderStyle == FolderStyle.Pictures)
            {
                WPFExplorer.CustomPanels.AnimatedWrapPanel.itemWidth = 164;
                WPFExplorer.CustomPanels.AnimatedWrapPanel.itemHeight = 124;
            }
            else
            {
                WPFExplorer.CustomPanels.AnimatedWrapPanel.itemWidth = 204;
                WPFExplorer.CustomPanels.AnimatedWrapPanel.itemHeight = 104;
            }
            // Only the non-music branch resets tbPath's foreground; the music branch changes just
            // the bottom panel's background.
            if (currentFolderStyle == FolderStyle.Music) { mainWindow.spBottom.Background = mainWindow.Resources["znText"] as LinearGradientBrush; }
            else { mainWindow.tbPath.Foreground = mainWindow.Resources["foregroundColor"] as Brush; mainWindow.spBottom.Background = null; }
            if (NavigationComplete != null) { NavigationComplete(); }
        }
        public void NavigateUp()
        {
            DirectoryInfo di = new DirectoryInfo(CurrentPath);
            // A drive root such as "C:\" has no parent, so going up from it opens the My Computer
            // view.
            if (di.Parent == null) { NavigateTo("mycomputer"); return; }
            NavigateTo(di.Parent.FullName);
        }
        /// <summary>
        /// Valid only while backEntries has items (CanGoBack), because Pop on an empty stack
        /// throws. It calls LoadFolder directly rather than NavigateTo, so the forward stack is
        /// kept. If the load fails, both stacks are put back and the error panel is shown.
        /// </summary>
        public void NavigateBack()
        {
            string newpath = backEntries.Pop();
            forwardEntries.Push(CurrentPath);
            CanGoBack = (backEntries.Count > 0);
            CanGoForward = true;
            try
            {
                LoadFolder(newpath);
            }
            catch (Exception)
            {
                forwardEntries.Pop();
                backEntries.Push(newpath);
                CanGoBack = true;
                CanGoForward = (forwardEntries.Count > 0);
                showLoadError(newpath);
            }
        }

        /// <summary>
        /// Mirror of NavigateBack: valid only while forwardEntries has items. On a failed load it
        /// returns the path to the forward stack, removes the pushed current path from the back
        /// stack and recomputes both flags.
        /// </summary>
        public void NavigateForward()
        {
            string newpath = forwardEntries.Pop();
            backEntries.Push(CurrentPath);
            CanGoBack = true;
            CanGoForward = (forwardEntries.Count > 0);
            try
            {
                LoadFolder(newpath);
            }
            catch (Exception)
            {
                backEntries.Pop();
                forwardEntries.Push(newpath);
                CanGoForward = true;
                CanGoBack = (backEntries.Count > 0);
                showLoadError(newpath);
            }
        }

        public event Action NavigationComplete;

        public static bool isHiddenFile(FileInfo f)
        {
            if ((f.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) { return true; }
            return false;
        }

        /// <summary>
        /// Folders that are reparse points (junctions, symbolic links) are treated as hidden along
        /// with those carrying the Hidden attribute; files are filtered on Hidden only.
        /// </summary>
        public static bool isHiddenFolder(DirectoryInfo d)
        {
            if ((d.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) { return true; }
            if ((d.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) { return true; }
            return false;
        }

        /// <summary>
        /// Two decimals by default, e.g. 1536 bytes gives 1536 / 1024.0 = 1.5, shown as "1.50 KB".
        /// </summary>
        public static string getSizeText(long size)
        {
            return getSizeText(size, "{0:0.00}");
        }
        /// <summary>
        /// Boundaries are powers of 1024: below 1024 the raw count is shown with "octets", below
        /// 1024² it is scaled to KB, below 1024³ to MB, beyond that to GB. customFormat must hold a
        /// {0} placeholder.
        /// </summary>
        public static string getSizeText(long size, string customFormat)
        {
            if (size < 1024) { return size + " octets"; }
            if (size < 1048576) { return String.Format(customFormat + " KB", size / 1024.0); }
            if (size < 1073741824) { return String.Format(customFormat + " MB", size / (1024.0 * 1024.0)); }
            return String.Format(customFormat + " GB", size / (1024.0 * 1024.0 * 1024.0));
        }



        /// <summary>
        /// Always returns true. Failures come out as exceptions, which its callers catch.
        /// </summary>
        private bool LoadFolder(string newpath)
        {
            // The sentinel bypasses the file system, builds the drive and known-folder listing
            // instead and resets the style to Standard.
            if (newpath == "mycomputer")
            {
                CanGoToMyComputer = false;
                currentFolderStyle = FolderStyle.Standard;
                DisplayMyComputer();
                navigated();
                return true;
            }
            DirectoryInfo di = new DirectoryInfo(newpath);

            IEnumerable<DirectoryInfo> dirs = di.EnumerateDirectories();

            // From a real folder both going up and going to My Computer are possible;
            // DisplayMyComputer turns CanGoUp off again.
            CanGoToMyComputer = true;
            CanGoUp = true;
            mainWindow.lbFiles.Items.Clear();
            mainWindow.tbPath.Text = di.Name;

            // tbPath2 shows the parent with exactly one trailing backslash, e.g. "C:\" stays "C:\"
            // and "C:\Users" becomes "C:\Users\"; a root folder leaves it empty.
            if (di.Parent != null) { mainWindow.tbPath2.Text = di.Parent.FullName.TrimEnd(new char[] { '\\' }) + "\\"; }
            else { mainWindow.tbPath2.Text = ""; }

            foreach (DirectoryInfo d in dirs)
            {
                if (isHiddenFolder(d)) { continue; }
                mainWindow.lbFiles.Items.Add(new FSFolder() 
                {
                    fullname = d.FullName,
                    FName = d.Name
                });
            }
            // Each visible file's extension is fed to a detector created fresh for this load, so
            // extension counts never carry over from one folder to the next.
            IEnumerable<string> ffiles = Directory.EnumerateFiles(newpath);
            FolderStyleDetector ft = new FolderStyleDetector();
            foreach (string sf in ffiles)
            {
                FileInfo f = new FileInfo(sf);
                if (isHiddenFile(f)) { continue; }
                FSFile file=new FSFile()
                {
                    fullname = sf,
                    FName = f.Name,
                    size = f.Length,
                    DateCreated = f.CreationTime,
                    DateModified = f.LastWriteTime
                };
                ft.addExtension(file.ext);
                mainWindow.lbFiles.Items.Add(file);
            }
            currentFolderStyle = ft.getFolderStyle(newpath);
            // Assigned only after the whole directory listing is built, so an exception during
            // enumeration leaves CurrentPath on the previously loaded folder.
            CurrentPath = newpath;
            navigated();
            return true;
        }

        private void DisplayMyComputer()
        {
            CurrentPath = "mycomputer";
            mainWindow.tbPath.Text = "My Computer";
            mainWindow.tbPath2.Text = "";
            mainWindow.lbFiles.Items.Clear();

            mainWindow.lbFiles.Items.Add(new Separator() { header = "Common Folders" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathMyDocuments, FName = "My Documents" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathMyPictures, FName = "My Pictures" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathMyMusic, FName = "My Music" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathMyVideos, FName = "My Videos" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathMyDownloads, FName = "My Downloads" });


            mainWindow.lbFiles.Items.Add(new Separator() { header = "Profiles" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathPersonalFolders, FName = "Personal Folders" });
            mainWindow.lbFiles.Items.Add(new FSFolder() { fullname = pathSharedFolders, FName = "Public Folders" });

            mainWindow.lbFiles.Items.Add(new Separator() { header = "Drives" });

            // Network drives and drives of unknown type are left out; other types without a
            // mapping below keep a null type string.
            string[] drives = System.IO.Directory.GetLogicalDrives();
            foreach (string s in drives)
            {
                DriveInfo d = new DriveInfo(s);
                if (d.DriveType == DriveType.Network) { continue; }
                if (d.DriveType == DriveType.Unknown) { continue; }
                string format = "No Media";
                long capacity=-1, freespace=-1;
                string drivename = "";
                string type = null;
                if (d.DriveType == DriveType.Fixed) { type = "hdd"; }
                else if (d.DriveType == DriveType.Removable) { type = "removable"; }
                else if (d.DriveType == DriveType.CDRom) { type = "cdrom"; }

                // A drive that is not ready, such as an empty optical drive, is listed with format
                // "No Media", capacity and free space of -1 and no label, since DriveInfo throws
                // when those are read.
                if (d.IsReady)
                {
                    format= d.DriveFormat;
                    capacity = d.TotalSize;
                    freespace = d.TotalFreeSpace;
                    drivename =d.VolumeLabel;
                }

                // The display name drops the trailing backslash, so "C:\" shows as "C:", while
                // fullname keeps the root path for navigation.
                mainWindow.lbFiles.Items.Add(new FSDrive()
                {
                    Fsfolder = new FSFolder() { fullname = s, FName = s.TrimEnd(new char[] { '\\' }) },
                    format = format,
                    capacity = capacity,
                    freespace = freespace,
                    drivename = drivename,
                    type = type
                });
            }
            // Set here because the previous folder load turned it on; My Computer has nothing
            // above it.
            CanGoUp = false;

        }
    }
}
