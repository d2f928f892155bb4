/*
 * The main window takes its title from settings, and closing it ends the whole application.
 */
using System;
using System.Windows.Forms;

namespace UsbStealth
{
    // メイン画面
    public class UsbStealthForm : System.Windows.Forms.Form
    {
        public UsbStealthForm()
        {
            this.Text = GlobalInfo.Form_main;
            this.FormClosed += new FormClosedEventHandler(this.usbStealthForm_FormClosed);
        }

        private void usbStealthForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Exit stops the message loop that Application.Run began with PasswordForm, so all
            // open forms close; the first test checks that none remain.
            Application.Exit();
        }
    }
}
