/*
 * Shows a given message and title in a dialog owned by the main window.
 */
using System.Windows;
using System.Windows.Controls;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für MessageDlgBox.xaml
    /// </summary>
    public partial class MessageDlgBox : Window
    {
        public MessageDlgBox(string nachricht, string titel)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // The message goes into a text box.
            TextBoxMessage.Text = nachricht;
            Title = titel;
        }
    }
}
