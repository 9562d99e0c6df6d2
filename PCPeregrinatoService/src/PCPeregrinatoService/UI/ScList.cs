using System.Collections.Generic;
using System.Windows.Forms;

namespace PCPeregrinatoService.UI
{
    /// <summary>
    /// A scrolling list of device panels, one under the other.
    /// </summary>
    public class ScList : Panel
    {
        public List<Control> lbList;

        public void Initialise()
        {
            lbList = new List<Control>();
            this.AutoScroll = true;
            this.Dock = DockStyle.Fill;
        }

        public void Add(ScPanel panel)
        {
            lbList.Add(panel);
            this.Controls.Add(panel);
            Arrange();
        }

        /// <summary>
        /// Stacks the panels in list order across the list's width.
        /// </summary>
        public void Arrange()
        {
            int top = this.AutoScrollPosition.Y;
            foreach (Control panel in lbList)
            {
                panel.SetBounds(2, top + 2, this.ClientSize.Width - 4, panel.Height);
                top += panel.Height + 2;
            }
        }
    }
}
