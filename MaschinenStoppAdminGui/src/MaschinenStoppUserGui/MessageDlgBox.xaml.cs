/*
 * Shows a message dialog owned by the application's main window, with the given text in its text
 * box and the given title.
 */
using System.Windows;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaction logic for MessageDlgBox.xaml
    /// </summary>
    public partial class MessageDlgBox : Window
    {
        public MessageDlgBox(string nachricht, string titel)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            TextBoxMessage.Text = nachricht;
            Title = titel;
        }
    }
}
