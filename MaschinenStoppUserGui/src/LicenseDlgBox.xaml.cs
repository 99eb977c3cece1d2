/*
 * Dialog window owned by the main window that opens clicked hyperlinks outside the application.
 * Its text-change handler does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für LicenseDlgBox.xaml
    /// </summary>
    public partial class LicenseDlgBox : Window
    {
        public LicenseDlgBox()
        {
            this.InitializeComponent();
            // The main window must already exist when this dialog is constructed.
            this.Owner = Application.Current.MainWindow;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's absolute address is passed to Process.Start.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops WPF's own navigation.
            e.Handled = true;
        }
    }
}
