/*
 * Lets the user edit the SmtpSection that must be assigned to MailServerSettings before the form
 * loads. OnLoad copies its sender and network values into the controls, and OK writes them back
 * into that same object.
 */
using System;
using System.Net.Configuration;
using System.Windows.Forms;

namespace fensarex.Backup.GUI.Dialogs
{
    /// <summary>
    /// Edits the mail server settings: OK writes the fields into <see cref="MailServerSettings"/>,
    /// Cancel leaves it as it was.
    /// </summary>
    internal partial class MailSettingsForm : Form
    {
        public MailSettingsForm()
        {
            InitializeComponent();
        }

        public SmtpSection MailServerSettings { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            fromTextBox.Text = MailServerSettings.From;
            hostTextBox.Text = MailServerSettings.Network.Host;
            // Setting Value throws if the stored port is outside the up-down's range of 0 to
            // 65535.
            portUpDown.Value = MailServerSettings.Network.Port;
            userNameTextBox.Text = MailServerSettings.Network.UserName;
            passwordTextBox.Text = MailServerSettings.Network.Password;
        }

        private void okButtonClick(object sender, EventArgs e)
        {
            MailServerSettings.From = fromTextBox.Text;
            MailServerSettings.Network.Host = hostTextBox.Text;
            MailServerSettings.Network.Port = (int)portUpDown.Value;
            MailServerSettings.Network.UserName = userNameTextBox.Text;
            MailServerSettings.Network.Password = passwordTextBox.Text;
            // Setting DialogResult closes the modal dialog; Cancel closes it without writing
            // anything.
            DialogResult = DialogResult.OK;
        }
    }
}
