/*
 * Builds a panel with an address label, two check boxes, two buttons and a coloured square, docked
 * to the top of its parent. The controls are created in Initialise rather than the constructor, so
 * every field is null until Initialise runs. The fields are public and no event handlers are
 * attached here, so the owner sets the address text and wires the switches and buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PCPeregrinatoService.UI
{
    /// <summary>
    /// The top of a connection's tab: its address, its switches and its buttons.
    /// </summary>
    public class Basic_Panel : Panel
    {
        public Label addressLabel;
        public CheckBox checkBox2;
        public CheckBox checkBox1;
        public Button button10;
        public Button button2;
        public PictureBox pictureBox1;

        /// <summary>
        /// Call this once before touching any control; a second call would create and add another
        /// full set.
        /// </summary>
        public void Initialise()
        {
            this.addressLabel = new Label();
            this.checkBox2 = new CheckBox();
            this.checkBox1 = new CheckBox();
            this.button10 = new Button();
            this.button2 = new Button();
            this.pictureBox1 = new PictureBox();
            this.SuspendLayout();
            // 
            // addressLabel
            // 
            this.addressLabel.Location = new Point(6, 6);
            this.addressLabel.Size = new Size(300, 18);
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new Point(6, 26);
            this.checkBox2.Size = new Size(80, 22);
            this.checkBox2.Text = "Enabled";
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new Point(90, 26);
            this.checkBox1.Size = new Size(220, 22);
            this.checkBox1.Text = "Allow incoming connections";
            // 
            // button10
            // 
            this.button10.Location = new Point(6, 52);
            this.button10.Size = new Size(90, 26);
            this.button10.Text = "Search";
            // 
            // button2
            // 
            this.button2.Location = new Point(102, 52);
            this.button2.Size = new Size(90, 26);
            this.button2.Text = "Add device";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.SteelBlue;
            this.pictureBox1.Location = new Point(200, 57);
            this.pictureBox1.Size = new Size(16, 16);
            // 
            // Basic_Panel
            // 
            this.Controls.Add(this.addressLabel);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.button10);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pictureBox1);
            // Docked to the top, the panel stretches to the parent's width and keeps its height.
            // 84 pixels holds the lowest controls, the buttons, which end at 52 + 26 = 78.
            this.Dock = DockStyle.Top;
            this.Height = 84;
            this.ResumeLayout(false);
        }
    }
}
