/*
 * Shows a fixed manual-instructions window owned by the main window; its two text-changed handlers
 * do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace MaschinenStoppSetup
{
    /// <summary>
    /// Interaction logic for WakeupManualDlgBox.xaml
    /// </summary>
    public partial class WakeupManualDlgBox : Window
    {
        public WakeupManualDlgBox()
        {
            InitializeComponent();
            // An owned window stays above its owner and closes with it.
            Owner = Application.Current.MainWindow;
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void RichTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }
    }
}
