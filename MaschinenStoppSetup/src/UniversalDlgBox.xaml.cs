/*
 * Generic message window. Callers such as ShareDlgBox set its title and two labels before showing
 * it modally.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Controls;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für UniversalDlgBox.xaml
  /// </summary>
  public partial class UniversalDlgBox : Window {
    public UniversalDlgBox() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
    }
  }
}
