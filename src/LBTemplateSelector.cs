/*
 * Chooses the item template by the item's type: drives, folder tiles, file tiles and separators.
 * File tiles get the image or the generic template depending on FsFile.IsImage, and anything else
 * falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFExplorer {
    public class LBTemplateSelector : DataTemplateSelector {
        DataTemplate drivetpl, fileimgtpl, filegenerictpl, foldertpl, separatortpl;

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // All five templates are looked up in the container's resources on the first call and
            // reused afterwards; FindResource throws if a key is missing.
            if (drivetpl == null) {
                var elem = container as FrameworkElement;

                drivetpl = elem.FindResource("Drive") as DataTemplate;
                foldertpl=elem.FindResource("Folder") as DataTemplate;
                fileimgtpl=elem.FindResource("FileImg") as DataTemplate;
                filegenerictpl = elem.FindResource("FileGeneric") as DataTemplate;
                separatortpl=elem.FindResource("separator") as DataTemplate;
            }

            if (item is FSDrive) {
                return drivetpl;
            } else if (item is FolderElement) {
                return foldertpl;
            } else if (item is FileElement) {
                FileElement file=(FileElement)item;
                if (file.FsFile.IsImage) {
                    return fileimgtpl;
                }
                return filegenerictpl;
            } else if (item is Separator) {
                return separatortpl;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
