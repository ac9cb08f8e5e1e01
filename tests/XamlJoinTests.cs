/*
 * These tests check that the XAML's resource keys and binding paths match the program's types
 * without running WPF. src and program are set up once, in field order, before any test runs:
 * FindSource walks up to the source folder, and LoadProgram opens the built program for inspection
 * only. Each test reads a XAML file as plain XML. It collects the keys or binding paths that file
 * uses, then checks them against the code's text or against the program's public properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace WPFExplorer.Tests
{
    /// <summary>
    /// WPF does not run here, and a resource key or binding path that misses shows only on
    /// Windows. These tests read the XAML against the built program's types, through its metadata
    /// and the .NET Framework reference assemblies; nothing of the program runs.
    /// </summary>
    public class XamlJoinTests
    {
        static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string src = FindSource();
        static readonly Assembly program = LoadProgram();

        static string Setting(string key)
        {
            // Values come from AssemblyMetadata attributes on the test assembly; First throws when
            // the key is absent.
            return typeof(XamlJoinTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
        }

        static string FindSource()
        {
            string dir = AppContext.BaseDirectory;
            // Climbs one parent per step from the output folder; at the drive root
            // GetDirectoryName gives null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "src", "WPFExplorer.csproj"))) { dir = Path.GetDirectoryName(dir); }
            return Path.Combine(dir, "src");
        }

        static Assembly LoadProgram()
        {
            string programPath = Setting("ProgramPath");
            // The program joins the reference assemblies so that both it and the framework types
            // it uses can resolve; "mscorlib" names the core assembly among them.
            var paths = Directory.GetFiles(Setting("FrameworkReferencePath"), "*.dll").Append(programPath);
            var context = new MetadataLoadContext(new PathAssemblyResolver(paths), "mscorlib");
            return context.LoadFromAssemblyPath(programPath);
        }

        static XElement Root(string xamlFile)
        {
            return XDocument.Load(Path.Combine(src, xamlFile)).Root;
        }

        /// <summary>
        /// The paths of the {Binding ...} values under element that have no Source of their own,
        /// leaving out those inside a DataTemplate unless element is one.
        /// </summary>
        static IEnumerable<string> BindingPaths(XElement element)
        {
            bool inTemplate = element.Name == wpf + "DataTemplate";
            foreach (XElement e in element.DescendantsAndSelf())
            {
                // A template's bindings resolve against the item it shows, not the element's
                // DataContext, so they are checked only when the template itself is passed in.
                if (!inTemplate && e.Ancestors(wpf + "DataTemplate").Any()) { continue; }
                foreach (XAttribute a in e.Attributes())
                {
                    // "{Binding Path=Fsfolder.fullname, Mode=OneWay}" yields "Fsfolder.fullname";
                    // a bare "{Binding}" yields nothing because a path must follow.
                    Match m = Regex.Match(a.Value, @"^\{Binding\s+(?:Path=)?([\w.]+)");
                    // A binding with its own Source does not read the type under test.
                    if (m.Success && !a.Value.Contains("Source=")) { yield return m.Groups[1].Value; }
                }
            }
        }

        static void AssertResolves(string typeName, IEnumerable<string> paths)
        {
            Type type = program.GetType(typeName, true);
            foreach (string path in paths)
            {
                Type t = type;
                foreach (string name in path.Split('.'))
                {
                    // Each segment is looked up on the type the previous one returned, inherited
                    // public properties included: on FSDrive, "Fsfolder" gives FSFolder, whose
                    // "fullname" comes from FileSystemEntry.
                    PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    Assert.True(p != null, typeName + " has no property path " + path);
                    t = p.PropertyType;
                }
            }
        }

        [Theory]
        [InlineData("LBTemplateSelector.cs", "MainWindow.xaml")]
        [InlineData("FSNavigator.cs", "MainWindow.xaml")]
        [InlineData("MainWindow.xaml.cs", "MainWindow.xaml")]
        [InlineData("Gallery.xaml.cs", "Gallery.xaml")]
        public void ResourceKeysTheCodeReadsAreDeclared(string codeFile, string xamlFile)
        {
            // Elements without x:Key add null, which never equals a read key.
            var declared = Root(xamlFile).Descendants().Select(e => (string)e.Attribute(x + "Key")).ToList();
            // Matches FindResource("key") and Resources["key"], so Resources["tileWidth"] gives
            // "tileWidth"; NotEmpty keeps the test from passing with no matches.
            var read = Regex.Matches(File.ReadAllText(Path.Combine(src, codeFile)), @"(?:FindResource\(|Resources\[)""(\w+)""");
            Assert.NotEmpty(read);
            foreach (Match m in read)
            {
                Assert.Contains(m.Groups[1].Value, declared);
            }
        }

        // LBTemplateSelector picks these templates for these tile contents.
        [Theory]
        [InlineData("Drive", "WPFExplorer.FSDrive")]
        [InlineData("Folder", "WPFExplorer.FolderElement")]
        [InlineData("FileImg", "WPFExplorer.FileElement")]
        [InlineData("FileGeneric", "WPFExplorer.FileElement")]
        [InlineData("separator", "WPFExplorer.Separator")]
        public void TileTemplatesBindToTheirTiles(string key, string typeName)
        {
            // Single fails if the key is missing or declared twice.
            XElement template = Root("MainWindow.xaml").Descendants(wpf + "DataTemplate").Single(e => (string)e.Attribute(x + "Key") == key);
            var paths = BindingPaths(template).ToList();
            Assert.NotEmpty(paths);
            AssertResolves(typeName, paths);
        }

        [Fact]
        public void WindowBindsToItsNavigator()
        {
            var paths = BindingPaths(Root("MainWindow.xaml")).ToList();
            // Requiring a known path proves the window's bindings were found at all.
            Assert.Contains("CanGoBack", paths);
            AssertResolves("WPFExplorer.FSNavigator", paths);
        }

        [Fact]
        public void GalleryTilesBindToThumbnails()
        {
            // Gallery.xaml must hold exactly one DataTemplate.
            XElement template = Root("Gallery.xaml").Descendants(wpf + "DataTemplate").Single();
            AssertResolves("WPFExplorer.Thumbnail", BindingPaths(template));
        }
    }
}
