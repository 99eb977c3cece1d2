/*
 * Start window that only loads its markup and sets the application's main window as its owner,
 * with no further logic.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Controls;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für StartDlgBox.xaml
  /// </summary>
  public partial class StartDlgBox : Window {
    public StartDlgBox() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
    }
  }

}
