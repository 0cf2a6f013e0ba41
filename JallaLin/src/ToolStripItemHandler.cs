/*
 * Wraps a ToolStripItem so menu and toolbar entries can be enabled, disabled, shown or hidden
 * through the same four calls ControlHandler gives ordinary controls.
 */
using System.Windows.Forms;

namespace JallaLin
{
    public class ToolStripItemHandler
    {
        private ToolStripItem item;

        public ToolStripItemHandler(ToolStripItem item)
        {
            this.item = item;
        }

        public void Enable()
        {
            item.Enabled = true;
        }

        public void Disable()
        {
            item.Enabled = false;
        }

        public void Show()
        {
            item.Visible = true;
        }

        public void Hide()
        {
            item.Visible = false;
        }
    }
}
