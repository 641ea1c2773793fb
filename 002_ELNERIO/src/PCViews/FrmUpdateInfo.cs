/*
 * Lists the running plug-in's entries from a package list that the caller places in lSEPackages,
 * and on Download starts the url of the first such entry. The ListBox is filled once, in the Load
 * handler, while Download reads the field again when clicked; a failure to start the url is
 * logged, not thrown.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELRINEX.Common.Clss;
using TELRINEX.Common.Clss.Packages;

namespace PCViews
{
    /// <summary>
    /// Tells of a newer package of the plug-in; Download opens its address.
    /// </summary>
    public class FrmUpdateInfo : FrmBase
    {
        /// <summary>
        /// Must be set before the form loads; left null, the list stays empty and Download does
        /// nothing.
        /// </summary>
        public LSEPackages lSEPackages;

        private readonly ListBox lbPackages = new ListBox { Name = "lbPackages", Location = new Point(12, 36), Size = new Size(360, 100) };

        public FrmUpdateInfo()
        {
            Text = "ObleRa " + PluginInfo.plugin;
            ClientSize = new Size(384, 180);
            Controls.Add(new Label { Name = "lbInfo", Text = "A new version is available:", Location = new Point(12, 12), AutoSize = true });
            Controls.Add(lbPackages);
            Button btnDownload = new Button { Name = "btnDownload", Text = "Download", Location = new Point(216, 144) };
            btnDownload.Click += (sender, e) => Download();
            Button btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(297, 144), DialogResult = DialogResult.OK };
            Controls.Add(btnDownload);
            Controls.Add(btnClose);
            AcceptButton = btnClose;
            // Only packages whose plugin equals this plug-in are shown, each as "plugin version
            // notes"; a null Package array counts as empty.
            Load += (sender, e) => lbPackages.Items.AddRange((lSEPackages?.Package ?? new LSEPackage[0])
                .Where(p => p.plugin == PluginInfo.plugin)
                .Select(p => (object)(p.plugin + " " + p.version + " " + p.notes)).ToArray());
        }

        private void Download()
        {
            LSEPackage package = lSEPackages?.Package?.FirstOrDefault(p => p.plugin == PluginInfo.plugin);
            // Even when several entries are listed, only the first match is used; no match or a
            // null url returns quietly.
            if (package?.url == null) return;
            try
            {
                // The Process that Start returns, which may be null, is disposed at once; this
                // releases the handle without waiting for the started program.
                using (Process.Start(package.url))
                {
                }
            }
            catch (Exception e)
            {
                TELRINEX.Common.Logs.Log.WriteAsync(e);
            }
        }
    }
}
