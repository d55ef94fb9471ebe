/*
 * Code-behind for a page that turns the "IA" feature on or off with a checkbox and then takes the
 * administrator through picking and saving a .pfx certificate. Its controls appear in two stages.
 * Checking the box reveals the certificate info and browse rows. Browsing then reveals the
 * password row and the save button. Every toggle is reported to whoever subscribed through the
 * interface event. A save hands the path and optional password to
 * IntelAuthenticateHelper.StoreIACertificate and records the outcome in certificateSaved, which
 * the IntelAuthenticateCertificateSaved property also reads and writes.
 */
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Security;
using System;
using Win = System.Windows.Forms;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for IAPage2.xaml
    /// </summary>
    public partial class IAPage2 : UserControl, IPluginDictionaryChangeNotifier, INotifyPropertyChanged
    {
        /// <summary>
        /// Written both by the IntelAuthenticateCertificateSaved setter and directly by the save
        /// handler. The direct write skips the setter's label and message updates.
        /// </summary>
        private bool certificateSaved = false;
        /// <summary>
        /// Holds the handlers added through the explicit KeyValueChanged event. The checkbox
        /// handlers call it with the key "IA" and the current IsChecked value.
        /// </summary>
        private NotifyHandler notifyParent;

        public event PropertyChangedEventHandler PropertyChanged;

        public IAPage2()
        {
            InitializeComponent();



            // Makes this page the binding source, so bindings in the markup resolve against its
            // own properties.
            DataContext = this;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        public bool IntelAuthenticateEnabled
        {

            // IsChecked is a nullable bool and the cast assumes it holds a value. The checkbox is
            // two-state, so it is true or false unless set otherwise.
            get { return (bool)enableIA_CB.IsChecked; }
            // Changing the value raises Checked or Unchecked, so the handlers below run, notify
            // the parent and switch control visibility. Assigning the current value raises
            // nothing.
            set { enableIA_CB.IsChecked = value; }
        }


        public bool IntelAuthenticateCertificateSaved
        {
            get { return certificateSaved; }
            // True shows the status label in green but keeps its existing content. False hides the
            // label and clears it. Both cases swap the certificate info and browser message texts.
            set
            {
                certificateSaved = value;
                if (certificateSaved)
                {
                    certSaveStatusLabel.Visibility = Visibility.Visible;
                    certSaveStatusLabel.Foreground = Brushes.Green;
                    certInfoTB.Text = Properties.Resources.IAPageExtra_Label;
                    browserMessageTB.Text = Properties.Resources.IAPage_Action1;
                }
                else
                {
                    certSaveStatusLabel.Visibility = Visibility.Hidden;
                    certSaveStatusLabel.Foreground = Brushes.Black;
                    certSaveStatusLabel.Content = string.Empty;
                    certInfoTB.Text = Properties.Resources.Certificate_Not_Available;
                    browserMessageTB.Text = Properties.Resources.BroweserMessage2;
                }
            }
        }
        // implimentation of interface
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            // Routes interface subscriptions into the private delegate, so only this class can
            // raise the event.
            add { notifyParent += value; }
            remove { notifyParent -= value; }
        }

        #region ShowHidePassword
        /// <summary>
        /// Method to show current password
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="passwordBox"></param>
        private void ShowPassword(TextBox textBox, PasswordBox passwordBox)
        {
            textBox.Visibility = Visibility.Visible;
            passwordBox.Visibility = Visibility.Hidden;
            // Copies the plain password into the read-only text box that sits in the same grid
            // cell, so it shows in place of the masked box.
            textBox.Text = passwordBox.Password;
        }
        /// <summary>
        /// Method to hide current password
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="passwordBox"></param>
        private void HidePassword(TextBox textBox, PasswordBox passwordBox)
        {
            textBox.Visibility = Visibility.Hidden;
            passwordBox.Visibility = Visibility.Visible;
            passwordBox.Focus();
        }
        #endregion

        #region PasswordImageMethods
        private void PasswordChangedHandler(PasswordBox passwordBox, Image image)
        {
            // The reveal image appears only while the password box has at least one character.
            if (passwordBox.Password.Length > 0)
                image.Visibility = Visibility.Visible;
            else
                image.Visibility = Visibility.Hidden;
        }

        private void currentPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChangedHandler(currentPasswordBox, imageCurrentPassword);
        }

        /// <summary>
        /// Leaving the image also hides the password, so releasing the mouse elsewhere does not
        /// leave it revealed.
        /// </summary>
        private void imageCurrentPassword_MouseLeave(object sender, MouseEventArgs e)
        {
            HidePassword(txtCurrentVisiblePasswordbox, currentPasswordBox);
        }

        /// <summary>
        /// The password is revealed only while a mouse button is held down on the image.
        /// </summary>
        private void imageCurrentPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowPassword(txtCurrentVisiblePasswordbox, currentPasswordBox);
        }

        private void imageCurrentPassword_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HidePassword(txtCurrentVisiblePasswordbox, currentPasswordBox);
        }
        #endregion
        /// <summary>
        /// Method to collapse or show controls
        /// </summary>
        /// <param name="val"></param>
        private void HideShowControl(Visibility val)
        {
            // First stage: rows shown as soon as the feature is checked.
            certificateInfoRow.Visibility = val;
            browserMessageTB.Visibility = val;
            browseRow.Visibility = val;
        }
        /// <summary>
        /// Method to show on browse
        /// </summary>
        /// <param name="val"></param>
        private void ShowOnBrowseClick(Visibility val)
        {
            // Second stage: password entry, save button and status label, shown only after Browse
            // is clicked.
            passwordTB.Visibility = val;
            passwordRow.Visibility = val;
            saveCertificateButton.Visibility = val;
            certSaveStatusLabel.Visibility = val;
        }

        /// <summary>
        /// Checkbox checked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enableIA_CB_Checked(object sender, RoutedEventArgs e)
        {

            enableIA_CB.Content = "Enabled";
            if (null != notifyParent)
                notifyParent("IA", enableIA_CB.IsChecked);
            // Only the first stage is shown here. The password and save controls wait for a Browse
            // click.
            HideShowControl(Visibility.Visible);
        }

        /// <summary>
        /// Checkbox unchecked event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enableIA_CB_Unchecked(object sender, RoutedEventArgs e)
        {
            enableIA_CB.Content = "Disabled";
            if (null != notifyParent)
                notifyParent("IA", enableIA_CB.IsChecked);
            HideShowControl(Visibility.Collapsed);
            // Collapses both stages, so checking again starts over at the browse row.
            ShowOnBrowseClick(Visibility.Collapsed);
        }

        /// <summary>
        /// Browse button click to fetch location of certificate file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the previous path and status before the dialog opens. If the dialog is
            // cancelled, the path stays empty.
            certSaveStatusLabel.Content = "";
            securityCertificateLocationTextBox.Text = "";
            Win.OpenFileDialog openFileDialog1 = new Win.OpenFileDialog();

            openFileDialog1.Filter = "Certificate Files(*.pfx) | *.pfx";
            // Modal Windows Forms dialog. The filter above limits the list to .pfx files.
            Win.DialogResult result = openFileDialog1.ShowDialog();

            if (result == Win.DialogResult.OK)
            {
                securityCertificateLocationTextBox.Text = openFileDialog1.FileName;


                certSaveStatusLabel.Foreground = Brushes.Black;
                certSaveStatusLabel.Content = "Save the certificate before going to next screen.";
                certSaveStatusLabel.Visibility = Visibility.Visible;
            }
            // Runs whatever the dialog result was. After a cancel, the save controls still appear
            // and a save attempt stops at the empty-path check.
            ShowOnBrowseClick(Visibility.Visible);
        }

        /// <summary>
        /// Save certificate button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveCertificateButton_Click(object sender, RoutedEventArgs e)
        {
            certSaveStatusLabel.Content = "";
            SecureString passwordss = new SecureString();
            // An empty path shows the error box and returns before the helper is called, leaving
            // the status label empty.
            if (securityCertificateLocationTextBox.Text == "")
            {
                MessageBox.Show(Properties.Resources.CertificateErrorMessage, "Error", MessageBoxButton.OK);
                return;
            }

            // A blank or whitespace-only password, such as "   ", passes null to the helper,
            // meaning no password.
            if (string.IsNullOrWhiteSpace(currentPasswordBox.Password))
            {
                passwordss = null;
            }
            else
            {
                // Copies the password character by character into the SecureString, then makes it
                // read-only before it is handed over.
                Array.ForEach(currentPasswordBox.Password.ToArray(), passwordss.AppendChar);
                passwordss.MakeReadOnly();
            }

            LANRAVANResult result = IntelAuthenticateHelper.StoreIACertificate(securityCertificateLocationTextBox.Text, passwordss);

            certSaveStatusLabel.Visibility = Visibility.Visible;

            // Only LANRAVANResult.SUCCESS counts as saved. Any other result shows the failure message
            // in red.
            if (result == LANRAVANResult.SUCCESS)
            {
                certificateSaved = true;
                certSaveStatusLabel.Foreground = Brushes.Green;
                certSaveStatusLabel.Content = Properties.Resources.CetificateSaveSuccessfullyMessage;
            }
            else
            {
                certificateSaved = false;
                certSaveStatusLabel.Foreground = Brushes.Red;
                certSaveStatusLabel.Content = Properties.Resources.CertificateFailedMessage;
            }
        }

        /// <summary>
        /// Method to hide browse ornsave certificate when user controled is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IAPageUC_Loaded(object sender, RoutedEventArgs e)
        {
            // The XAML already collapses the first-stage rows. This collapses the second stage, so
            // only the checkbox shows at first.
            ShowOnBrowseClick(Visibility.Collapsed);
        }

        #region Methods
        /// <summary>
        /// Method to allow only numbers
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public string AllowOnlyNumbers(string inputStr)
        {
            // Loops over a copy of the original characters, so shrinking inputStr does not affect
            // the loop. Each Replace removes every occurrence of a non-digit. Example: "a1b2a"
            // loses both 'a's on the first pass, giving "1b2", then 'b', giving "12".
            foreach (char ch in inputStr.ToCharArray())
            {
                // 48 through 57 are the character codes of '0' through '9'.
                if (!((ch >= 48) && (ch <= 57)))
                {
                    inputStr = inputStr.Replace(ch.ToString(), "");
                }
            }
            return inputStr;
        }
        #endregion
    }
}
