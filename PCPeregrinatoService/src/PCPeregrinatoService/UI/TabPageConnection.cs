using System.Windows.Forms;

namespace PCPeregrinatoService.UI
{
    /// <summary>
    /// The tab of one connection: its Basic_Panel above the list of its devices.
    /// </summary>
    public class TabPageConnection : TabPage
    {
        public Basic_Panel basic_Panel;
        public ScList scList;

        public TabPageConnection(Basic_Panel basic_Panel, ScList scList)
        {
            this.basic_Panel = basic_Panel;
            this.scList = scList;
        }

        public void Initialise()
        {
            this.Controls.Add(scList);
            this.Controls.Add(basic_Panel);
        }
    }
}
