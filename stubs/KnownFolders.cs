// Stand-in for the known folders of the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell),
// which no package registry here serves. It holds only what FSNavigator calls, and works each path
// out from the user's environment instead of asking the shell.
using System;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class KnownFolder
    {
        public string CanonicalName { get; private set; }
        public string Path { get; private set; }

        internal KnownFolder(string canonicalName, string path)
        {
            CanonicalName = canonicalName;
            Path = path;
        }
    }

    public static class KnownFolders
    {
        public static KnownFolder Downloads
        {
            get { return new KnownFolder("Downloads", System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads")); }
        }

        public static KnownFolder Public
        {
            get { return new KnownFolder("Public", Environment.GetEnvironmentVariable("PUBLIC")); }
        }

        public static KnownFolder PublicDownloads
        {
            get { return new KnownFolder("PublicDownloads", System.IO.Path.Combine(Public.Path, "Downloads")); }
        }
    }

    public static class KnownFolderHelper
    {
        public static KnownFolder FromCanonicalName(string canonicalName)
        {
            foreach (KnownFolder folder in new KnownFolder[] { KnownFolders.Downloads, KnownFolders.PublicDownloads, KnownFolders.Public })
            {
                if (folder.CanonicalName == canonicalName) { return folder; }
            }
            throw new ArgumentException("Unknown known folder: " + canonicalName);
        }
    }
}
