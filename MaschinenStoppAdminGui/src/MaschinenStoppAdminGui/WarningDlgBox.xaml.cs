/*
 * Confirmation dialog shown before a remote power action. Its single button closes it with
 * DialogResult true; closing it any other way makes ShowDialog return false, and callers act only
 * on true.
 */
namespace MaschinenStoppAdminGui
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für WarningDlgBox.xaml
    /// </summary>
    public partial class WarningDlgBox : Window
    {
        // ---------------------------------------------------------
        public WarningDlgBox()
        // ---------------------------------------------------------
        {
            InitializeComponent();
            // Owner ties the dialog to the application's main window, not to the window that
            // opened it.
            Owner = Application.Current.MainWindow;
        }

        // ---------------------------------------------------------
        private void Button_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            DialogResult = true;
        }
    }
}
