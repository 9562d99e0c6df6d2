/*
 * Shows a fixed-size dialog with the product name and version, read from the running assembly
 * through Application.ProductName and Application.ProductVersion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PCPeregrinatoService.UI
{
    /// <summary>
    /// The product's name and version, as the assembly gives them.
    /// </summary>
    public class AboutBox : Form
    {
        private Label labelProduct;
        private Button okButton;

        public AboutBox()
        {
            this.labelProduct = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // labelProduct
            // 
            this.labelProduct.Location = new Point(12, 12);
            this.labelProduct.Size = new Size(260, 40);
            // The "\n" splits the text over two lines, and the 40-pixel label height leaves room
            // for both.
            this.labelProduct.Text = Application.ProductName + "\nVersion " + Application.ProductVersion;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(192, 60);
            this.okButton.Size = new Size(80, 26);
            this.okButton.Text = "OK";
            // The button's DialogResult closes the form only when it is shown with ShowDialog.
            // This handler also closes it when it is shown with Show.
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // AboutBox
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new Size(284, 98);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About " + Application.ProductName;
            this.ResumeLayout(false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
