using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFExplorer
{
    /// <summary>
    /// A message shown in the main window's panel; OK raises Close.
    /// </summary>
    public partial class MessageBox : UserControl
    {
        public event Action Close;

        public MessageBox()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (Close != null) { Close(); }
        }
    }
}
