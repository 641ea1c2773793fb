using System.Windows.Forms;

namespace PCViews
{
    /// <summary>
    /// Base of the plug-in's dialogs: centred on the host, with no taskbar entry.
    /// </summary>
    public class FrmBase : Form
    {
        public FrmBase()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}
