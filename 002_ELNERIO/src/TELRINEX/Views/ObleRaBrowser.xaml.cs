/*
 * Keeps a tree of incoming LSEElement objects, grouped by type, and lets the user inspect, insert,
 * delete or locate each one. Elements arrive through InterfaceListener.OnNewElement. The handler
 * finds or creates the group whose Type matches ignoring case, then replaces the element with the
 * same uuid or appends it. Selecting a tree node lists that element's fields in lbInfo. The
 * context actions take the element from the clicked control's CommandParameter. The item
 * collection is a static field that each constructor replaces and binds to the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERIO.Clss._4CAD;

using TELRINEX.Common.Interface;
using System.Windows;
using TELRINEX.Common.Clss;
using System.Windows.Controls;

namespace TELRINEX.Views
{
    /// <summary>
    /// Lógica de interacción para ObleRaBrowser.xaml
    /// </summary>
    public partial class ObleRaBrowser
    {
        internal static readonly Guid guid = new Guid("{FA0C04E6-F9E7-413A-9D33-CFE32622E7B8}");

        /// <summary>
        /// Constructor
        /// </summary>
        public ObleRaBrowser()
        {
            InitializeComponent();

            // Create new items collection
            obleRaItems = new ObleRaItems();

            // Set treeview source as items container
            tvPoinCab.ItemsSource = obleRaItems;

            InterfaceListener.OnNewElement += InterfaceListener_OnNewElement;
        }

        private void InterfaceListener_OnNewElement(LSEElement obj)
        {
            // Elements that arrive while the license is invalid are dropped and are not stored
            // anywhere.
            if (!LicenseValidator.IsValid) return;
            // Invoke runs the update on the view's dispatcher thread and blocks the caller until
            // it finishes.
            Dispatcher.Invoke(new Action(() =>
            {
                Console.Beep(500, 500);
                // Groups are only added here after this lookup fails, so each type has at most one
                // group and SingleOrDefault finds no duplicates.
                ObleRaItem root = obleRaItems.Where(item => item.Type.Equals(obj.type, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();

                if (root is null)
                {
                    root = new ObleRaItem()
                    {
                        Type = obj.type
                    };

                    obleRaItems.Add(root);
                }

                bool exist = false;

                // Matching by uuid turns a resent element into an in-place update at the same
                // index. A new uuid is appended to the end of its group.
                for (int i = 0; i < root.Elements.Count; i++)
                {
                    if (root.Elements[i].uuid == obj.uuid)
                    {
                        root.Elements[i] = obj;
                        exist = true;
                        break;
                    }
                }

                if (!exist)
                {
                    root.Elements.Add(obj);
                }
            }));
        }

        #region Buttons
        private void DelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to delete this element?", string.Format("ObleRa {0}", PluginInfo.plugin), MessageBoxButton.YesNo);

            if (result == MessageBoxResult.No)
                return;

            LSEElement lse;

            // The same handler serves both menu items and buttons, and each carries the element as
            // its CommandParameter.
            if (e.Source is MenuItem)
            {
                lse = (e.Source as MenuItem).CommandParameter as LSEElement;
            }
            else
            {
                lse = (e.Source as Button).CommandParameter as LSEElement;
            }

            var root = obleRaItems.Where(item => item.Type.Equals(lse.type, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
            root.Elements.Remove(lse);

            // An emptied group is removed from the tree. The next element of that type creates a
            // fresh group.
            if (root.Elements.Count == 0)
            {
                obleRaItems.Remove(root);
            }

            ObleRaCommandProcessor.Delete(lse);
        }

        private void InsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            LSEElement lse;
            if (e.Source is MenuItem)
            {
                lse = (e.Source as MenuItem).CommandParameter as LSEElement;
            }
            else
            {
                lse = (e.Source as Button).CommandParameter as LSEElement;
            }
            ObleRaCommandProcessor.Insert(lse);
        }
        #endregion

        #region OnSelectedItem changed
        private void TvPoinCab_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lbInfo.Items.Clear();
            if (e.NewValue is LSEElement lse)
            {
                lbInfo.Items.Add($"type: {lse.type}");
                lbInfo.Items.Add($"uuid: {lse.uuid}");
                lbInfo.Items.Add($"time: {lse.time.ToString()}");
                lbInfo.Items.Add($"flags: {lse.flags}");
                lbInfo.Items.Add($"cadlayer: {lse.cadlayer}");
            }
        }
        #endregion

        #region FileBrowserButton
        private void ShowFolder_Click(object sender, RoutedEventArgs e)
        {            
            MenuItem menuItem = e.Source as MenuItem;
            LSEElement lse = menuItem.CommandParameter as LSEElement;

            // When the listener version is above 3.3, the path is the first reference's file path.
            // Otherwise it is the process's own FilePath.
            string filePath = InterfaceListener.LSE_VERSION > 3.3m ? lse.Process.References.FilePath[0].Value : lse.Process.FilePath.Value;

            filePath = System.IO.Path.GetFullPath(filePath);
            
            // With /select, Explorer opens the containing folder with the file highlighted. The
            // using block releases the returned Process object right away.
            using (System.Diagnostics.Process.Start("explorer.exe", $"/select, \"{filePath}\"")) { }
        }
        #endregion

        static ObleRaItems obleRaItems = null;
    }

}
