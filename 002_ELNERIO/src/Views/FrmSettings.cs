/*
 * Lets the user edit the plug-in settings in a fixed dialog. On Load it localizes the captions,
 * applies defaults and then the saved settings, and only after that attaches the combo box
 * handlers. Closing the form saves its values, restarts the interface listener and records the
 * language in the usage statistics. Changing the language rewrites the tool name inside Load.lsp
 * next to the assembly and shows a warning popup. Changing the import format updates the static
 * ImpAsDwg at once.
 */
using TELRINEX.Common.Clss;
using TELRINEX.Common.Statistic;
using PCResources;
using PCViews;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ELNERIO.Views
{
    public partial class FrmSettings : Form
    {
        /// <summary>
        /// Static so the chosen import format is visible to other code without the dialog open;
        /// starts from the saved setting and is updated as soon as the combo box changes.
        /// </summary>
        public static bool ImpAsDwg = TELRINEXSettings.ReadSettings()?.ImportAsDwg ?? true;

        public FrmSettings()
        {
            InitializeComponent();
        }

        private void FrmSettings_Load(object sender, EventArgs e)
        {
            #region window

            Text = Resx.GetString("SETTINGS.TEXT");

            lbLanguage.Text = Resx.GetString("SETTINGS.LANGUAGE");
            gbSystem.Text = Resx.GetString("SETTINGS.SYSTEM");
            chbPlaySound.Text = Resx.GetString("SETTINGS.PLAY_SOUND");
            BuildUCS.Text = Resx.GetString("SETTINGS.BUILD_UCS");

            gbConnect4CAD.Text = Resx.GetString("gbConnect4CAD");
            btnBrowse.Text = Resx.GetString("btnBrowse");
            btnFinish.Text = Resx.GetString("FINISH");


            label1.Text = Resx.GetString("Options_Import");
            Import.Text = Resx.GetString("Options_Import_Explained");


            #endregion window

            //proceed with loading settings
            cbLanguage.SelectedIndex = 0; // default english language
            // Both defaults are set before the saved settings are read, so a failed or partial
            // read still leaves a valid selection.
            ImportAs.SelectedIndex = 0; // default DWG

            // If ReadSettings throws, or returns null so that settings.Language throws, the empty
            // catch keeps the defaults above. It also skips every remaining assignment in the
            // block.
            try
            {
                var settings = TELRINEXSettings.ReadSettings();

                //if present language will be overwritten with saved setting
                if (cbLanguage.Items.Contains(settings.Language))
                {
                    // A saved language is applied only if it is one of the three list entries;
                    // anything else leaves English selected.
                    cbLanguage.Text = settings.Language;
                }

                txtPC4CADPath.Text = settings.InterfacePath;
                rbObleRa.Checked = settings.ObleRaProtocol;
                chbPlaySound.Checked = settings.PlaySound;
                BuildUCS.Checked = settings.BuildUCSOption;
                ImportAs.Text = settings.ImportAsDwg ? "DWG" : "Images";
            }
            catch
            {
            }

            // The handlers are attached after the values above are set, so loading a saved
            // language does not trigger the Load.lsp rewrite and the popup.
            cbLanguage.SelectedIndexChanged += cbLanguage_SelectedIndexChanged;
            ImportAs.SelectedIndexChanged += ImportAs_SelectedIndexChanged;
        }

        private void ImportAs_SelectedIndexChanged(object sender, EventArgs e)
        {
            string importString = ImportAs.SelectedItem.ToString();
            ImpAsDwg = importString == "DWG";
            ImportAs.SelectedText = importString;
        }

        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangePCToolsLanguage();
            DlgPopup.ShowPopup(DlgPopup.ICON_WARNING,Resx.GetString("SETTINGS.REVIT_RELOAD"), 3000, 0);
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            dlgChoosePC4CADPath.Title = "Choose path to poincab4cad.lse file";

            if (dlgChoosePC4CADPath.ShowDialog() == DialogResult.OK)
            {
                txtPC4CADPath.Text = dlgChoosePC4CADPath.FileName;
            }
            else
            {
                // Cancelling the file dialog clears the path instead of keeping the previous one.
                txtPC4CADPath.Text = string.Empty;
            }
        }

        private void FrmSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormClosing fires both for btnFinish's Close and for the title-bar close, so every
            // way of leaving the dialog saves.
            WriteSettingsFile();
        }

        private void WriteSettingsFile()
        {
            SettingInfo settings = new SettingInfo
            {
                Language = cbLanguage.Text,
                InterfacePath = txtPC4CADPath.Text,
                ObleRaProtocol = rbObleRa.Checked,
                PlaySound = chbPlaySound.Checked,
                BuildUCSOption = BuildUCS.Checked,
                ImportAsDwg = ImportAs.Text == "DWG"
            };

            TELRINEXSettings.WriteSettings(settings);
            TELRINEX.Common.Interface.InterfaceListener.Start();

            #region save language in Statistics, if needed
            TELRINEX.Common.Statistic.Statistics s = StatisticsHelper.Statistics();

            var userLang = settings.Language;
            // The chosen language is moved to the end of the comma list. With "Deutsch,English"
            // and Deutsch chosen, Remove leaves [English] and Add gives [English, Deutsch], stored
            // as "English,Deutsch". An empty stored string yields just the chosen language.
            var userLangList = s.System.Languages.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            userLangList.Remove(userLang);
            userLangList.Add(userLang);

            if (userLangList.Count == 1)
            {
                //user has only 1 language
                s.System.Languages = string.Join("", userLangList.ToArray());
            }
            else
            {
                s.System.Languages = string.Join(",", userLangList.ToArray());
            }

            StatisticsHelper.Save(s);
            #endregion
        }

        private void ChangePCToolsLanguage()
        {
            string loadLspPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Load.lsp");
            
            // Load.lsp must exist beside the executing assembly. ReadAllText throws otherwise, and
            // the calling handler has no catch.
            string lsp = File.ReadAllText(loadLspPath);
            // The pattern matches, case-insensitively, every word that starts at a word boundary
            // with PC_Tools and has at least one more word character. A bare PC_Tools is not
            // matched. Each match is replaced with the name for the chosen language.
            Regex r = new Regex(@"\bPC_Tools\w+", RegexOptions.IgnoreCase);
            string lispToolName = getLispToolNameForLanguage();
            lsp = r.Replace(lsp, lispToolName);

            File.WriteAllText(loadLspPath, lsp);
        }

        private string getLispToolNameForLanguage()
        {
            // Any text other than Deutsch or 中文 falls back to the English name.
            switch (cbLanguage.Text)
            {
                case "Deutsch":
                    return Resx.GetString("PC_Tools", "Deutsch");
                case "中文":
                    return Resx.GetString("PC_Tools", "中文");
                default:
                    return Resx.GetString("PC_Tools", "English");
            }
        }
    }
}
