using System.Windows;

namespace WPFExplorer {
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public partial class App : Application {
    }
}
