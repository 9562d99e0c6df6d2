/*
 * Shows one tab for each entry of Processings.connections. Each tab holds a basic panel with the
 * connection's switches and a list of device panels, one for each remote device.
 * PerformTabControlLayout rebuilds every tab from that shared list. The form then links controls
 * to data by index: basic-panel controls carry the connection index in Tag, each device button
 * carries a connection-and-device pair, and each remote device's tagObject carries the same pair
 * so its events can find their panel. Device and search events check InvokeRequired and re-run on
 * the UI thread before touching controls, while a two-second timer refreshes panel texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Remoting;
using PCPeregrinatoService.Connections;
using PCPeregrinatoService.Supporting;

namespace PCPeregrinatoService.UI
{
    public class Connections : Form
    {
        /// <summary>
        /// Static handle to the form, set by the constructor to the most recently constructed
        /// instance.
        /// </summary>
        public static Form myForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.Timer InterfaceTimer;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton3;

        /// <summary>
        /// Builds the controls, then publishes this instance through myForm; the tabs themselves
        /// are not built until Connections_Load.
        /// </summary>
        public Connections()
        {
            this.Hide();
            InitializeComponent();
            Connections.myForm = this;

        }

        #region dynamic GUI controls creation

        /// <summary>
        /// Discards every tab and rebuilds them from Processings.connections, so tab index i
        /// matches connection index i. Connections_Load and onSearchCompleted call it.
        /// </summary>
        private void PerformTabControlLayout()
        {
            // Focus leaves the pages first: Mono moves it out of a removed page into the tab control,
            // which then fails on having no pages.
            this.ActiveControl = tabControl1;
            // The pages are copied out before Clear so they can still be disposed after the tab
            // control lets go of them.
            Control[] oldPages = new Control[tabControl1.Controls.Count];
            tabControl1.Controls.CopyTo(oldPages, 0);
            tabControl1.Controls.Clear();
            foreach (Control page in oldPages)
                page.Dispose();
            // Tab-control layout stays suspended until ResumeLayout at the end of this method, so
            // filling the pages does not lay it out page by page.
            tabControl1.SuspendLayout();

            for (int index = 0; index < Processings.connections.Count; index++)
            {
                try
                {
                    // The list is handed to the page before either is initialised; the page keeps
                    // it as scList, which all later lookups use.
                    ScList list = new ScList();
                    TabPageConnection tabPage = new TabPageConnection(getbasicPanel(index), list);
                    tabPage.Text = Processings.connections[index].connection.DISP_NAME;
                    tabPage.AutoScroll = false;
                    tabControl1.Controls.Add(tabPage);
                    // Tag holds the connection index. The Layout handler re-arranges this page's
                    // device panels whenever the page lays out.
                    tabPage.Tag = index;
                    tabPage.Layout += new LayoutEventHandler(onLayoutChanged);

                    list.Initialise();
                    tabPage.Initialise();
                    // The list is emptied so that it holds only the panels added below, in
                    // remoteDevices order. Panel position j then equals device index j, which the
                    // event handlers and the timer rely on.
                    list.lbList.Clear();

                    for (int i = 0; i < Processings.connections[index].connection.remoteDevices.Count; i++)
                    {
                        ScPanel sc = getDevicePanel(index, i);
                        list.Add(sc);
                    }

                    // Arrange positions the device panels once all of them are in the list.
                    list.Arrange();
                    // Each rebuild attaches the handlers once; left attached too, they would double
                    // with every completed search.
                    Processings.connections[index].connection.EventSearchCompleted -= new PCPeregrinatoService.Connections.onSearchCompleted(onSearchCompleted);
                    // Removing a delegate that is not attached does nothing, so the first rebuild
                    // is harmless. Delegates compare equal by target and method, so later rebuilds
                    // remove the earlier one.
                    Processings.connections[index].connection.EventSearchDeviceFound -= new PCPeregrinatoService.Connections.onSearchDeviceFound(onSearchDeviceFound);
                    Processings.connections[index].connection.EventSearchCompleted += new PCPeregrinatoService.Connections.onSearchCompleted(onSearchCompleted);
                    Processings.connections[index].connection.EventSearchDeviceFound += new PCPeregrinatoService.Connections.onSearchDeviceFound(onSearchDeviceFound);

                }
                catch (Exception) { }
            }
            // Second pass over the finished pages, which brings each basic panel in line with its
            // connection. Setting checkBox2 fires onCheckSetEnabledConnectionsChanged_BasicPanel
            // only if the value differs from the one getbasicPanel already set.
            for (int index = 0; index < Processings.connections.Count; index++)
            {
                (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.checkBox2.Checked = Processings.connections[index].isEnabled();
                (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.checkBox1.Checked = Processings.connections[index].AllowIncomming;
                try
                {
                    // Writes the box back into the connection. If setEnabled throws, the lines
                    // below still follow whatever isEnabled reports.
                    Processings.connections[index].setEnabled((tabControl1.TabPages[index] as TabPageConnection).basic_Panel.checkBox2.Checked);
                }
                catch (Exception) { }

                (tabControl1.TabPages[index] as TabPageConnection).scList.Enabled = Processings.connections[index].isEnabled();
                (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.button2.Enabled = Processings.connections[index].isEnabled();
                (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.checkBox1.Enabled = Processings.connections[index].isEnabled();

            }
            // ResumeLayout(true) applies the pending layout, and PerformLayout then forces one
            // more pass with the new pages in place.
            tabControl1.ResumeLayout(true);
            tabControl1.PerformLayout();
        }

        /// <summary>
        /// Builds the top panel for connection index. Every control's Tag holds that index so the
        /// shared handlers know which connection they act on.
        /// </summary>
        private Basic_Panel getbasicPanel(int index)
        {
            Basic_Panel basicpan = new Basic_Panel();
            basicpan.Initialise();
            basicpan.button2.Click += new System.EventHandler(onAddDeviceClick_BasicPanel);
            basicpan.button2.Tag = index;
            try
            {
                // If reading the address throws, the label keeps its default text.
                basicpan.addressLabel.Text = Processings.connections[index].connection.getAddress();
            }
            catch (Exception) { }
            basicpan.button10.Click += new System.EventHandler(onStartSearchingorListening_BasicPanel);
            basicpan.button10.Tag = index;
            basicpan.checkBox1.CheckedChanged += new System.EventHandler(
                onCheckAllowIncommingConnectionsChanged_BasicPanel);
            basicpan.checkBox1.Tag = index;
            basicpan.checkBox2.CheckedChanged += new System.EventHandler(
                onCheckSetEnabledConnectionsChanged_BasicPanel);
            basicpan.checkBox2.Tag = index;
            try
            {
                // Checked is set after the CheckedChanged handler is attached. If isEnabled
                // differs from the box's current state, the handler runs now and calls setEnabled
                // plus StartSearch or StopSearch for this connection.
                basicpan.checkBox2.Checked = Processings.connections[index].isEnabled();
            }
            catch (Exception) { }
            try
            {
                basicpan.checkBox1.Checked = Processings.connections[index].AllowIncomming;
            }
            catch (Exception) { }
            // pictureBox1 marks a running search: StartSearch shows it, while StopSearch and
            // onSearchCompleted hide it.
            basicpan.pictureBox1.Visible = false;
            return basicpan;

        }

        /// <summary>
        /// Builds the panel for device index of connection indexCon. button1's Tag gets the pair
        /// that button1_Click_1 reads back.
        /// </summary>
        private ScPanel getDevicePanel(int indexCon, int index)
        {
            ScPanel scpan = new ScPanel();
            scpan.Initialise();
            scpan.button1.Tag = new Int32[] { indexCon, index };
            scpan.button1.Click += new System.EventHandler(button1_Click_1);
            // The button offers the opposite of the device's current state.
            scpan.button1.Text = Processings.connections[indexCon].connection.remoteDevices[index].isConnected() ? "Disconnect" : "Connect";
            scpan.label1.Text = Processings.connections[indexCon].connection.remoteDevices[index].getName();
            scpan.label2.Text = Processings.connections[indexCon].connection.remoteDevices[index].getAttribute();
            // A blank or all-space name falls back to the attribute text. For example, name " "
            // with attribute "X" gives the title "X"; the timer repeats this rule.
            if (scpan.label1.Text.Trim() == "")
            {
                scpan.label1.Text = scpan.label2.Text;
            }

            scpan.ResumeLayout(false);
            scpan.PerformLayout();

            // This index pair lets onConnected, onDisconnected and onError find this device's
            // panel: the tab index, then the panel's position in that tab's scList. A rebuild attaches
            // the handlers once.
            Processings.connections[indexCon].connection.remoteDevices[index].tagObject = new int[] { indexCon, index };
            Processings.connections[indexCon].connection.remoteDevices[index].EventConnected
                -= new PCPeregrinatoService.Connections.onConnectedHandler(onConnected);
            Processings.connections[indexCon].connection.remoteDevices[index].EventConnected
                += new PCPeregrinatoService.Connections.onConnectedHandler(onConnected);
            Processings.connections[indexCon].connection.remoteDevices[index].EventDisconnected
                -= new PCPeregrinatoService.Connections.onDisconnectedHandler(onDisconnected);
            Processings.connections[indexCon].connection.remoteDevices[index].EventDisconnected
                += new PCPeregrinatoService.Connections.onDisconnectedHandler(onDisconnected);
            Processings.connections[indexCon].connection.remoteDevices[index].EventError
                -= new PCPeregrinatoService.Connections.onErrorHandler(onError);
            Processings.connections[indexCon].connection.remoteDevices[index].EventError
                += new PCPeregrinatoService.Connections.onErrorHandler(onError);
            return scpan;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Re-arranges the device panels on every layout of the page, but skips a list whose lbList
        /// is null or empty.
        /// </summary>
        private void onLayoutChanged(object sender, LayoutEventArgs e)
        {
            // This handler is attached only to TabPageConnection pages in PerformTabControlLayout,
            // so the cast yields a page.
            TabPageConnection tabPage = (sender as TabPageConnection);
            if (tabPage.scList.lbList != null && tabPage.scList.lbList.Count > 0)
            {
                tabPage.scList.Arrange();
            }
        }

        /// <summary>
        /// Toggles one device. A connected device is disconnected at once and its button
        /// re-enabled. Otherwise the device goes to its connection's startWork, and the button
        /// stays disabled until onConnected or onError re-enables it.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            int[] position = (sender as Button).Tag as int[];
            int indexConn = position[0];
            int indexDevice = position[1];
            (((tabControl1.TabPages[indexConn]) as TabPageConnection).scList.lbList[indexDevice] as ScPanel).hideError();
            if (Processings.connections[indexConn].connection.remoteDevices[indexDevice].isConnected())
            {
                Processings.connections[indexConn].connection.remoteDevices[indexDevice].disconnect();
                (sender as Button).Text = "Connect";
                (sender as Button).Enabled = true;
                return;
            }
            // The device is stamped with its connection and device indices before startWork
            // receives it.
            Processings.connections[indexConn].connection.remoteDevices[indexDevice].ConnId = indexConn;
            Processings.connections[indexConn].connection.remoteDevices[indexDevice].DeviceId = indexDevice;

            Processings.connections[indexConn].startWork(Processings.connections[indexConn].connection.remoteDevices[indexDevice]);

            (sender as Button).Text = "Connecting..";
            (sender as Button).Enabled = false;
            return;
        }

        /// <summary>
        /// When raised off the UI thread, it re-invokes itself through Invoke and returns, so the
        /// code below only runs on the UI thread. The panel is found through the pair
        /// getDevicePanel stored in tagObject.
        /// </summary>
        private void onConnected(object o, connectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PCPeregrinatoService.Connections.onConnectedHandler(this.onConnected), new object[] { o, e });
                return;
            }
            int[] position = e.remoteDevice.tagObject as int[];

            Button button1 = ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).button1;
            Label label2 = ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).label2;
            button1.Text = "Disconnect";
            button1.Enabled = true;
            // The status line shows "CONNECTED" in black, replacing any error colouring.
            label2.Text = "CONNECTED";
            label2.ForeColor = Color.Black;
        }

        /// <summary>
        /// Mirror of onConnected: the button returns to "Connect" and the status line goes back to
        /// the device's attribute text.
        /// </summary>
        private void onDisconnected(object o, connectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PCPeregrinatoService.Connections.onDisconnectedHandler(onDisconnected), new object[] { o, e });
                return;
            }
            int[] position = e.remoteDevice.tagObject as int[];
            Button button1 = ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).button1;
            Label label2 = ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).label2;
            button1.Text = "Connect";
            button1.Enabled = true;
            label2.Text = e.remoteDevice.getAttribute();
            label2.ForeColor = Color.Black;
        }

        /// <summary>
        /// Signature used to marshal onSearchCompleted, whose handler type carries an extra ConnId
        /// argument.
        /// </summary>
        private delegate void onsearchcompleteddele(object sender, int ConnId, searchCompletedEventArgs e);

        /// <summary>
        /// Merges the devices a finished search reports into the connection lists. It then rebuilds
        /// every tab and hides the search indicator of tab ConnId. Each device is added to the
        /// connection named by its own ConnId, not by the ConnId argument.
        /// </summary>
        private void onSearchCompleted(object sender, int ConnId, searchCompletedEventArgs e)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(new onsearchcompleteddele(onSearchCompleted), new object[] { sender, ConnId, e });
                return;
            }
            try
            {
                foreach (RemoteDevice device in e.remoteDevices)
                {
                    Processings.connections[device.ConnId].connection.remoteDevices.addRemoteDevice(device);
                }
                // Already on the UI thread here, so Invoke runs the rebuild directly. The
                // indicator below is therefore hidden on the freshly built page, not on a disposed
                // one.
                this.Invoke(new voidtovoid(PerformTabControlLayout));
                (tabControl1.TabPages[ConnId] as TabPageConnection).basic_Panel.pictureBox1.Visible = false;
            }
            catch (Exception) { }
        }

        private delegate void onsearchdevicefounddele(object sender, searchDeviceFoundArgs e);

        /// <summary>
        /// Parameterless delegate used to run PerformTabControlLayout through Invoke.
        /// </summary>
        private delegate void voidtovoid();

        /// <summary>
        /// A return of -1 from addRemoteDevice is the case that gets a new panel, built for the
        /// last index of the list. Any other return adds no panel.
        /// </summary>
        private void onSearchDeviceFound(object sender, searchDeviceFoundArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new onsearchdevicefounddele(onSearchDeviceFound), new object[] { sender, e });
                return;
            }
            if (Processings.connections[e.remoteDevice.ConnId].connection.remoteDevices.addRemoteDevice(e.remoteDevice) == -1)
            {
                ScPanel sc = getDevicePanel(e.remoteDevice.ConnId, Processings.connections[e.remoteDevice.ConnId].connection.remoteDevices.Count - 1);
                (tabControl1.TabPages[e.remoteDevice.ConnId] as TabPageConnection).scList.Add(sc);
            }
        }

        /// <summary>
        /// Resets the device's button so the user can retry, then hands the exception to the panel
        /// to display. The panel is located through tagObject, as in onConnected.
        /// </summary>
        private void onError(object o, connectionEventArgs e, Exception ex)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PCPeregrinatoService.Connections.onErrorHandler(onError), new object[] { o, e, ex });
                return;
            }
            int[] position = e.remoteDevice.tagObject as int[];
            Button button1 = ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).button1;
            button1.Text = "Connect";
            button1.Enabled = true;
            ((tabControl1.TabPages[position[0]] as TabPageConnection).scList.lbList[position[1]] as ScPanel).showError(ex);
        }

        /// <summary>
        /// The box's Tag holds the connection index, and its state is written straight into
        /// AllowIncomming.
        /// </summary>
        private void onCheckAllowIncommingConnectionsChanged_BasicPanel(object sender, EventArgs e)
        {
            Processings.connections[(int)((sender as CheckBox).Tag)].AllowIncomming = (sender as CheckBox).Checked;
        }

        /// <summary>
        /// Applies the enable box and then reconciles the two. If setEnabled refused or threw, the
        /// final step sets Checked back to what the connection reports. That fires this handler
        /// once more, with matching values, and it stops there.
        /// </summary>
        private void onCheckSetEnabledConnectionsChanged_BasicPanel(object sender, EventArgs e)
        {
            try
            {
                // setEnabled comes before the search is started or stopped, because StartSearch does
                // nothing while the connection is disabled.
                Processings.connections[(int)((sender as CheckBox).Tag)].setEnabled((sender as CheckBox).Checked);
                if ((sender as CheckBox).Checked)
                {
                    StartSearch((int)((sender as CheckBox).Tag));
                }
                else
                {
                    StopSearch((int)((sender as CheckBox).Tag));
                }
            }
            catch (Exception) { }
            // Enabling the list, add button and allow-incoming box follows the reported state, not
            // the box.
            try
            {
                (tabControl1.TabPages[(int)((sender as CheckBox).Tag)] as TabPageConnection).scList.Enabled = Processings.connections[(int)((sender as CheckBox).Tag)].isEnabled();
                (tabControl1.TabPages[(int)((sender as CheckBox).Tag)] as TabPageConnection).basic_Panel.button2.Enabled = Processings.connections[(int)((sender as CheckBox).Tag)].isEnabled();
                (tabControl1.TabPages[(int)((sender as CheckBox).Tag)] as TabPageConnection).basic_Panel.checkBox1.Enabled = Processings.connections[(int)((sender as CheckBox).Tag)].isEnabled();
            }
            catch (Exception) { }
            if (Processings.connections[(int)((sender as CheckBox).Tag)].isEnabled() != (sender as CheckBox).Checked)
            {
                (sender as CheckBox).Checked = Processings.connections[(int)((sender as CheckBox).Tag)].isEnabled();
            }
        }

        /// <summary>
        /// The button's Tag holds the connection index; the search only starts if that connection
        /// is enabled.
        /// </summary>
        private void onStartSearchingorListening_BasicPanel(object sender, EventArgs e)
        {
            int ConnId = (int)(sender as Button).Tag;
            StartSearch(ConnId);
        }

        /// <summary>
        /// showAddDialog returns null when the dialog yields no device. A returned device goes into
        /// the connection named by its own ConnId, and a -1 from addRemoteDevice gets a new panel
        /// at the end of that tab's list.
        /// </summary>
        void onAddDeviceClick_BasicPanel(object sender, EventArgs e)
        {
            int ConnId = (int)((sender as Button).Tag);
            RemoteDevice device = Processings.connections[ConnId].connection.showAddDialog(this);
            if (device != null)
            {
                if (Processings.connections[device.ConnId].connection.remoteDevices.addRemoteDevice(device) == -1)
                {
                    ScPanel sc = getDevicePanel(device.ConnId, Processings.connections[device.ConnId].connection.remoteDevices.Count - 1);
                    (tabControl1.TabPages[device.ConnId] as TabPageConnection).scList.Add(sc);
                }
            }
        }
        #endregion

        #region utilities
        /// <summary>
        /// Starts a search and shows the indicator only when Enabled is true. Any exception,
        /// including a missing tab, is swallowed here.
        /// </summary>
        private void StartSearch(int index)
        {
            try
            {
                if (Processings.connections[index].Enabled == false)
                { }
                else
                {
                    Processings.connections[index].connection.startSearch();
                    (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.pictureBox1.Visible = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Has no catch of its own, so exceptions reach the caller; the enable-box handler wraps
        /// its call.
        /// </summary>
        private void StopSearch(int index)
        {
            Processings.connections[index].connection.stopSearch();
            (tabControl1.TabPages[index] as TabPageConnection).basic_Panel.pictureBox1.Visible = false;
        }
        #endregion

        private void button2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// On first show, builds the tabs, then starts a search for each connection that reports
        /// itself enabled.
        /// </summary>
        private void Connections_Load(object sender, EventArgs e)
        {
            PerformTabControlLayout();
            for (int i = 0; i < Processings.connections.Count; i++)
            {
                if (Processings.connections[i].isEnabled())
                {
                    StartSearch(i);
                }
            }
        }

        /// <summary>
        /// This runs every 2000 ms. Panels are matched to devices by index. Devices with no panel
        /// yet get one, built for that device. Any exception ends
        /// the current tick, and if it fires before the tabs exist, that tick is dropped.
        /// </summary>
        private void InterfaceTimer_Tick(object sender, EventArgs e)
        {
            // actualisation dynamique de quelques proprietes
            try
            {
                for (int i = 0; i < Processings.connections.Count; i++)
                {
                    for (int j = 0; j < Processings.connections[i].connection.remoteDevices.Count; j++)
                    {
                        // Panel j shows device j while the list has one. Otherwise device j gets a
                        // new panel appended.
                        if ((tabControl1.TabPages[i] as TabPageConnection).scList.lbList.Count > j)
                        {
                            RemoteDevice rm = Processings.connections[i].connection.remoteDevices[j];
                            ScPanel sc = ((tabControl1.TabPages[i] as TabPageConnection).scList.lbList[j] as ScPanel);
                            // Texts are rewritten on every tick, so changes made without an event
                            // still appear within two seconds.
                            sc.button1.Text = rm.isConnected() ? "Disconnect" : "Connect";
                            sc.label1.Text = rm.getName();
                            sc.label2.Text = rm.getAttribute();
                            if (sc.label1.Text.Trim() == "")
                            {
                                sc.label1.Text = sc.label2.Text;
                            }
                            // A connected device keeps "CONNECTED", as onConnected set it.
                            if (rm.isConnected())
                                sc.label2.Text = "CONNECTED";
                        }
                        else
                        {
                            RemoteDevice rm = Processings.connections[i].connection.remoteDevices[j];
                            // The panel is built for device j, but the tab it goes into is taken
                            // from the device's ConnId rather than from i.
                            ScPanel sc = getDevicePanel(rm.ConnId, j);
                            (tabControl1.TabPages[rm.ConnId] as TabPageConnection).scList.Add(sc);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Settings opens modally, owned by this form; a new dialog is created on each click.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            new PCPeregrinatoService.UI.Dialogs.Settings().ShowDialog(this);

        }


        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // This opens the plugins page in the default browser. Mono finds no browser for a URL
            // (it fails even where xdg-open is there), so xdg-open is asked directly then.
            try
            {
                System.Diagnostics.Process.Start("http://www.connector-plugins.example");
            }
            catch (Exception)
            {
                // This fallback call is outside any try, so a failure here escapes the click
                // handler.
                System.Diagnostics.Process.Start("xdg-open", "http://www.connector-plugins.example");
            }

        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // A new About box opens modelessly on each click, so several can be open at once.
            AboutBox aboutbox = new AboutBox();
            aboutbox.Show();

        }

        /// <summary>
        /// components owns the refresh timer, so disposing the form also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the bottom-docked tab control, a toolstrip with Help, Settings and Plugins
        /// buttons, and the refresh timer. The timer is enabled at 2000 ms as soon as it is
        /// created, before Load builds any tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Connections));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.InterfaceTimer = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tabControl1.Location = new System.Drawing.Point(0, 35);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(345, 339);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // InterfaceTimer
            // 
            this.InterfaceTimer.Enabled = true;
            this.InterfaceTimer.Interval = 2000;
            this.InterfaceTimer.Tick += new System.EventHandler(this.InterfaceTimer_Tick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton2,
            this.toolStripButton1,
            this.toolStripButton3});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(345, 25);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "Help";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "Settings";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton3.Text = "Plugins";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // Connections
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 374);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(361, 368);
            this.Name = "Connections";
            this.Text = "PcPeregrinato Connector 2.0 Beta";
            this.Load += new System.EventHandler(this.Connections_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
