/*
 * At construction, builds one group box for each entry in Processings.connections, with two check
 * boxes loaded from ConnectionSettings, and stacks the groups above OK and Cancel. The two box
 * lists are filled in the same order as the connections. The OK handler walks them by index to
 * write each connection's values back, then saves. Running connections are not touched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PCPeregrinatoService.Supporting;

namespace PCPeregrinatoService.UI.Dialogs
{
    /// <summary>
    /// For each connection, whether it starts enabled and whether it allows incoming connections.
    /// OK saves both in the user's application settings; they apply when the program next starts.
    /// </summary>
    public class Settings : Form
    {
        /// <summary>
        /// The same settings instance supplies the initial check states and receives the saved
        /// ones.
        /// </summary>
        private ConnectionSettings settings = new ConnectionSettings();
        private List<CheckBox> enabledBoxes = new List<CheckBox>();
        private List<CheckBox> incomingBoxes = new List<CheckBox>();
        private Button okButton;
        private Button cancelButton;

        public Settings()
        {
            this.SuspendLayout();
            // Each group is 70 high and is followed by an 8-pixel gap, so top grows by 78 per
            // connection. With one connection the buttons sit at 86 and the client height is 86 +
            // 34 = 120.
            int top = 8;
            for (int index = 0; index < Processings.connections.Count; index++)
            {
                Guid ConnectorUUID = Processings.connections[index].connection.ConnectorUUID;
                GroupBox group = new GroupBox();
                group.Text = Processings.connections[index].connection.DISP_NAME;
                group.SetBounds(8, top, 268, 70);
                CheckBox enabledBox = new CheckBox();
                enabledBox.Text = "Enabled at start";
                enabledBox.SetBounds(10, 18, 250, 22);
                enabledBox.Checked = settings.get("Enabled", ConnectorUUID);
                CheckBox incomingBox = new CheckBox();
                incomingBox.Text = "Allow incoming connections";
                incomingBox.SetBounds(10, 42, 250, 22);
                incomingBox.Checked = settings.get("AllowIncomming", ConnectorUUID);
                group.Controls.Add(enabledBox);
                group.Controls.Add(incomingBox);
                this.Controls.Add(group);
                enabledBoxes.Add(enabledBox);
                incomingBoxes.Add(incomingBox);
                top += 78;
            }
            this.okButton = new Button();
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.SetBounds(110, top, 80, 26);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton = new Button();
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.SetBounds(196, top, 80, 26);
            this.cancelButton.Text = "Cancel";
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            // Leaves the 26-pixel button row plus an 8-pixel margin below the last group.
            this.ClientSize = new Size(284, top + 34);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs before the form closes with DialogResult.OK; Cancel closes it without saving
        /// anything.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Index i of the box lists is matched to connection i. This relies on
            // Processings.connections keeping the order and count it had when the form was built.
            for (int index = 0; index < enabledBoxes.Count; index++)
            {
                Guid ConnectorUUID = Processings.connections[index].connection.ConnectorUUID;
                // set first removes the UUID and re-adds it only when checked, so a connection is
                // listed once at most.
                settings.set("Enabled", ConnectorUUID, enabledBoxes[index].Checked);
                settings.set("AllowIncomming", ConnectorUUID, incomingBoxes[index].Checked);
            }
            // Without Save the new values would stay only in this in-memory settings object.
            settings.Save();
        }
    }
}
