/*
 * Window with no code of its own beyond loading its markup and taking the main window as owner.
 */
using System.Windows;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für ShareManualDlgBox.xaml
  /// </summary>
  public partial class ShareManualDlgBox : Window {
    public ShareManualDlgBox() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
    }
  }
}
