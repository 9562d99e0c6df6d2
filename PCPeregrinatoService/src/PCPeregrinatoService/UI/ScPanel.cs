using System;
using System.Drawing;
using System.Windows.Forms;

namespace PCPeregrinatoService.UI
{
    /// <summary>
    /// One device in a connection's list: its name, its address or state, and its button.
    /// </summary>
    public class ScPanel : Panel
    {
        public Label label1;
        public Label label2;
        public Button button1;
        private Label errorLabel;

        /// <summary>
        /// Leaves the layout suspended; the caller resumes it once the texts are set.
        /// </summary>
        public void Initialise()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.button1 = new Button();
            this.errorLabel = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new Font(this.Font, FontStyle.Bold);
            this.label1.Location = new Point(4, 4);
            this.label1.Size = new Size(200, 18);
            // 
            // label2
            // 
            this.label2.Location = new Point(4, 22);
            this.label2.Size = new Size(200, 18);
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button1.Location = new Point(214, 8);
            this.button1.Size = new Size(90, 26);
            // 
            // errorLabel
            // 
            this.errorLabel.ForeColor = Color.Red;
            this.errorLabel.Location = new Point(4, 40);
            this.errorLabel.Size = new Size(300, 18);
            this.errorLabel.Visible = false;
            // 
            // ScPanel
            // 
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.errorLabel);
            this.Size = new Size(310, 62);
        }

        /// <summary>
        /// Shows the error's message on the panel.
        /// </summary>
        public void showError(Exception ex)
        {
            errorLabel.Text = ex.Message;
            errorLabel.Visible = true;
        }

        public void hideError()
        {
            errorLabel.Visible = false;
        }
    }
}
