/*
 * Shows a small fixed-size modal form that asks for a Bluetooth address and turns it into a
 * BTRemoteDevice. The static getDeviceShowDialog creates the form, shows it over the parent window
 * and reads the text box only after the user confirms. The form is disposed before the method
 * returns.
 */
using System.Drawing;
using System.Windows.Forms;
using InTheHand.Net;

namespace PCPeregrinatoService.BlueConnector.Dialog
{
    /// <summary>
    /// Asks for the Bluetooth address of a device to add.
    /// </summary>
    public class BTConnectionDialog : Form
    {
        private Label label1;
        private TextBox addressBox;
        private Button okButton;
        private Button cancelButton;

        public BTConnectionDialog()
        {
            this.label1 = new Label();
            this.addressBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            // Layout stays suspended while the controls are built and added; ResumeLayout(false)
            // at the end resumes it without forcing an immediate layout pass.
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(260, 18);
            this.label1.Text = "Bluetooth address (00:11:22:33:44:55):";
            // 
            // addressBox
            // 
            this.addressBox.Location = new Point(12, 34);
            this.addressBox.Size = new Size(260, 22);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(106, 66);
            this.okButton.Size = new Size(80, 26);
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(192, 66);
            this.cancelButton.Size = new Size(80, 26);
            this.cancelButton.Text = "Cancel";
            // 
            // BTConnectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(284, 104);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.addressBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add device";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The device at the address that the user typed, or null after Cancel or for an empty or
        /// invalid address.
        /// </summary>
        public static BTRemoteDevice getDeviceShowDialog(IWin32Window parent, int ConnID)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // disposes it.
            using (BTConnectionDialog dialog = new BTConnectionDialog())
            {
                BluetoothAddress address;
                // The && means the text is parsed only after OK. A typed "00:11:22:33:44:55" gives
                // a device for this ConnID, while text that TryParse rejects gives null instead of
                // an exception.
                if (dialog.ShowDialog(parent) == DialogResult.OK && BluetoothAddress.TryParse(dialog.addressBox.Text, out address))
                    return new BTRemoteDevice(address, ConnID);
                return null;
            }
        }
    }
}
