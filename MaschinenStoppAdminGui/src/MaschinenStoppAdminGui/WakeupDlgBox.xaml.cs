/*
 * Collects a computer name, a MAC address and a subnet mask, checks them only roughly, and closes
 * with DialogResult true on OK or false on Cancel.
 */
using System;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

namespace MaschinenStoppAdminGui
{
    /// <summary>
    /// Interaktionslogik für WakeupDlgBox.xaml
    /// </summary>
    public partial class WakeupDlgBox : Window
    {
        // ---------------------------------------------------------
        public WakeupDlgBox()
        // ---------------------------------------------------------
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        // ---------------------------------------------------------
        private void ButtonWakeup_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            if (TextBoxComputer.Text.Trim() == "") { MessageBox.Show("Bitte Computernamen eingeben."); return; }
            // Only the trimmed length is checked: 001A2B3C4D5E passes, while 00-1A-2B-3C-4D-5E (17
            // characters) is rejected.
            if (TextBoxMac.Text.Trim().Length != 12) { MessageBox.Show("Bitte gültige Mac-Adresse eingeben (12 Zeichen)."); return; }
            if (TextBoxSubnetmask.Text.Trim() == "") { MessageBox.Show("Bitte Subnetzmaske eingeben."); return; }
            // Setting DialogResult closes a dialog opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        // ---------------------------------------------------------
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            DialogResult = false;
        }

    }
}
