using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using PCPeregrinatoService.Supporting;
using PCPeregrinatoService.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PCPeregrinatoService.Tests
{
    /// What a user has at the desk: the stand-in radio, settings of their own, and the window.
    public static class Desk
    {
        public const string RADIO = "AA:BB:CC:DD:D4:31";
        public const int RADIO_PORT = 0xD431;
        public const string PHONE = "AA:BB:CC:DD:D4:32";
        public const int PHONE_PORT = 0xD432;
        public static readonly string folder = Path.Combine(Path.GetTempPath(), "pcperegrinato-tests-" + Guid.NewGuid());

        static Desk()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "radio.txt"), new[] { RADIO, PHONE + " Phone" });
            Environment.SetEnvironmentVariable("BLUETOOTH_STANDIN", Path.Combine(folder, "radio.txt"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        /// Starts the program anew, as Program.Main does, and shows its window.
        public static UI.Connections Open()
        {
            foreach (Processing item in Processings.connections)
            {
                try { item.setEnabled(false); } catch (Exception) { }
            }
            Processings.Initialise();
            UI.Connections window = new UI.Connections();
            window.Show();
            Until(() => window.Visible);
            return window;
        }

        /// Runs the window's messages until the condition holds; false after the seconds given.
        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        public static IEnumerable<T> Find<T>(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                    yield return (T)(object)control;
                foreach (T inner in Find<T>(control))
                    yield return inner;
            }
        }

        public static TabPageConnection Tab(Form window)
        {
            return Find<TabPageConnection>(window).First();
        }

        public static ScPanel Panel(Form window, int index)
        {
            List<Control> list = Tab(window).scList.lbList;
            return list.Count > index ? list[index] as ScPanel : null;
        }

        public static void Click(Form window, string toolText)
        {
            Find<ToolStrip>(window).First().Items.Cast<ToolStripItem>().First(i => i.Text == toolText).PerformClick();
        }

        public static Button Button(Control parent, string text)
        {
            return Find<Button>(parent).First(b => b.Text == text);
        }

        /// Acts on the first open form of type T once it shows, from inside its modal loop.
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// Types the address into the add-device dialog and presses the button.
        public static void AddDevice(Form window, string address, string button)
        {
            WhenShown<PCPeregrinatoService.BlueConnector.Dialog.BTConnectionDialog>(dialog =>
            {
                Find<TextBox>(dialog).First().Text = address;
                Button(dialog, button).PerformClick();
            });
            Tab(window).basic_Panel.button2.PerformClick();
        }

        /// Enables the connection, waits for the search that this starts, allows incoming
        /// connections, and connects to the radio's port as a phone would; the window lists the
        /// phone after the remembered one.
        public static TcpClient IncomingPhone(Form window)
        {
            Tab(window).basic_Panel.checkBox2.Checked = true;
            Until(() => !Tab(window).basic_Panel.pictureBox1.Visible);
            Tab(window).basic_Panel.checkBox1.Checked = true;
            TcpClient phone = new TcpClient();
            phone.Connect("127.0.0.1", RADIO_PORT);
            Until(() => Panel(window, 1) != null && Panel(window, 1).button1.Text == "Disconnect");
            return phone;
        }

        /// True once the peer has closed the connection.
        public static bool Closed(TcpClient client)
        {
            client.ReceiveTimeout = 5000;
            try
            {
                return client.GetStream().Read(new byte[1], 0, 1) == 0;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
