/*
 * Builds a BricsCAD ribbon tab with six panels and keeps it in step with license and connection
 * state. CreateButtons must run first: it adds the tab to ComponentManager.Ribbon and stores the
 * connect button in a static field that SetConnectStatus later relabels, while EnableButtons finds
 * panels again through the same id constants. The toggle handlers flip static flags on
 * Command.CONNECT_OBLERA whenever a toggle's CheckState changes. The LISP panel gets one button
 * per "(defun c:" line found in .lsp files beside the assembly. Icon names get a "_darkMode"
 * suffix when the COLORTHEME system variable reads 0.
 */
using Bricscad.ApplicationServices;
using Bricscad.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ELNERIO
{
	internal static class Buttons
	{
		/// <summary>
		/// Tab and panel ids. EnableButtons looks panels up by these same strings, so an id changed
		/// here must match the lookup there.
		/// </summary>
		private const string PC_TAB_ID = "ObleRa";
		private const string PCAB_PANEL_ID = "ObleRa_OBLERA";
		private const string PCAB_TRANSFER_ID = "ObleRa_TRANSFER";
		private const string ELNERIO_LOCK_MODE_ID = "ObleRa_BTNMODES";
		private const string ELNERIO_Special_Coordinates = "ObleRa_BTNSPECIAL";
		private const string ELNERIO_LISP_Commands = "ObleRa_LSPCOMMANDS";
		/// <summary>
		/// Values used as button Id and CommandParameter. ACTIVATE and DEACTIVATE both name the
		/// single power button, whose Id EnableButtons switches between them.
		/// </summary>
		public const string ACTIVATE = "ObleRa_ACTIVATE";
		public const string DEACTIVATE = "ObleRa_DEACTIVATE";
		public const string TRANSFER = "ObleRa_TRANSFER";
		public const string CONNECT = "ObleRa_CONNECT_OBLERA";
		public const string LOCK_X = "ObleRa_LOCK_X";
		public const string LOCK_Y = "ObleRa_LOCK_Y";
		public const string LOCK_Z = "ObleRa_LOCK_Z";
		public const string SET_Z = "ObleRa_SET_Z";
		public const string P2D = "ObleRa_P2D";
		public const string P_XY_Z = "ObleRa_P_XY_Z";
		public const string LOCK_MODE = "ObleRa_LOCK_MODE";
		public const string FIX_MODE = "ObleRa_FIX_MODE";
		public const string CONNECT_MARKER = "ObleRa_CONNECT_MARKER";
		public const string CREATE_MARKER = "ObleRa_CREATE_MARKER";
		public const string CREATE_MODELLINE = "ObleRa_CREATE_MODELLINE";
		public const string CREATE_MODELLINE_PROJECTION = "ObleRa_CREATE_MODELLINE_PROJECTION";
		public const string VIEWLOG = "ObleRa_VIEWLOG";
		public const string OPTIONS = "ObleRa_OPTIONS";
		public const string ABOUT = "ObleRa_ABOUT";
		/// <summary>
		/// Folder of the loaded assembly. Every icon, LISP and PC_Tools path below is built under
		/// it.
		/// </summary>
		private static readonly string DirName = Path.GetDirectoryName(typeof(Buttons).Assembly.Location);
		/// <summary>
		/// Held so SetConnectStatus can relabel the button after the ribbon is built. It stays null
		/// until CreateButtons reaches its assignment.
		/// </summary>
		private static RibbonButton btnConnect_oblera;

		/// <summary>
		/// Appends "_darkMode" only when COLORTHEME reads 0. For example, "power" becomes
		/// "power_darkMode" at 0 and stays "power" at 1. If the variable cannot be read or
		/// converted, the error is logged and the name is returned unchanged.
		/// </summary>
		private static string GetImageWithTheme(string image)
		{
			try
			{
				short value = Convert.ToInt16(Application.GetSystemVariable("COLORTHEME"));
				if (value == 0)
				{
					image += "_darkMode";
				}
			}
			catch (Exception ex)
			{
				TELRINEX.Common.Logs.Log.WriteAsync(ex.ToString());
			}
			return image;
		}

		internal static void CreateButtons()
		{
			try
			{
				RibbonControl ribbon = ComponentManager.Ribbon;
				RibbonTab ribbonTab = new RibbonTab
				{
					Title = "ObleRa",
					Id = PC_TAB_ID
				};
				// The tab is added before any panel is filled. An exception later in this method
				// leaves the tab on the ribbon with no panels, because the panels are only
				// attached at the end.
				ribbon.Tabs.Add(ribbonTab);
				RibbonButton btnActivate = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnActiveLicense", ""),
					ToolTip = PCResources.Resx.GetString("btnActiveToolTip", ""),
					Id = ACTIVATE,
					CommandParameter = ACTIVATE,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("power") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonButton btnDeactivate = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnDeActiveLicense", ""),
					ToolTip = PCResources.Resx.GetString("btnDeActiveToolTip", ""),
					Id = DEACTIVATE,
					CommandParameter = DEACTIVATE,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("power") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonButton btnTransfer = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnObleRaTransfer", ""),
					ToolTip = PCResources.Resx.GetString("btnObleRaTransferTooltip", ""),
					Id = PCAB_TRANSFER_ID,
					CommandParameter = TRANSFER,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("transfer") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnConnect_oblera = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnConnect_oblera", ""),
					ToolTip = PCResources.Resx.GetString("btnConnect_obleraTooltip", ""),
					Id = CONNECT,
					CommandParameter = CONNECT,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("connect") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonPanelSource obleRaPanelSource = new RibbonPanelSource
				{
					Title = "ObleRa",
					Id = PCAB_PANEL_ID
				};
				// Power, connect, transfer, in that order. The power button starts as the activate
				// variant; EnableButtons later rewrites this same object into the deactivate form.
				obleRaPanelSource.Items.Add(btnActivate);
				obleRaPanelSource.Items.Add(btnConnect_oblera);
				obleRaPanelSource.Items.Add(btnTransfer);
				RibbonPanelSource lispPanelSource = new RibbonPanelSource
				{
					Title = PCResources.Resx.GetString("Lisp_Commands", ""),
					Id = ELNERIO_LISP_Commands
				};
				// One button per command name, in the order getLispCommands returns them. A name
				// that appears twice produces two buttons with the same Id.
				List<string> lispCommands = getLispCommands();
				foreach (string command in lispCommands)
				{
					// Text drops a leading "PC_", so "PC_Scan" shows as "Scan". ToolTip, Id and
					// CommandParameter keep the full name.
					RibbonButton btnLisp = new RibbonButton
					{
						Text = (command.StartsWith("PC_") ? command.Remove(0, 3) : command),
						ToolTip = command,
						Id = command,
						CommandParameter = command,
						ButtonStyle = RibbonButtonStyle.LargeWithoutText
					};
					try
					{
						// The icon file name comes from the resource entry keyed by the command
						// name. For resource value "cloud" in the dark theme,
						// LISP\Icons\cloud_darkMode.png is tried first, then LISP\Icons\cloud.png.
						// If neither exists, the miss is logged and the button keeps no image.
						string path = Path.Combine(DirName, "LISP\\Icons\\" + GetImageWithTheme(PCResources.Resx.GetString(command, "")) + ".png");
						if (File.Exists(path))
						{
							btnLisp.ImagePath = path;
						}
						else if (File.Exists(Path.Combine(DirName, "LISP\\Icons\\" + PCResources.Resx.GetString(command, "") + ".png")))
						{
							btnLisp.ImagePath = Path.Combine(DirName, "LISP\\Icons\\" + PCResources.Resx.GetString(command, "") + ".png");
						}
						else
						{
							TELRINEX.Common.Logs.Log.WriteAsync("no icon for: " + PCResources.Resx.GetString(command, "") + " in path: " + path);
						}
					}
					catch (ArgumentException ex)
					{
						TELRINEX.Common.Logs.Log.WriteAsync(ex.GetType().Name + ex.Message);
					}
					lispPanelSource.Items.Add(btnLisp);
				}
				// A ToggleList split button holding the lock-mode and fix-mode buttons added
				// below.
				RibbonSplitButton btnLockFixMode = new RibbonSplitButton
				{
					Text = PCResources.Resx.GetString("SplitButtonLockFixMode", ""),
					ToolTip = PCResources.Resx.GetString("SplitButtonLockFixMode", ""),
					Id = "btnLockFixMode",
					CommandParameter = "4Brics_LOCK_FIX_MODE",
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("Marker") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText,
					Behavior = RibbonSplitButtonBehavior.ToggleList
				};
				RibbonButton btnLockMode = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnLockMode", ""),
					ToolTip = PCResources.Resx.GetString("btnLockModeToolTip", ""),
					Id = "btnLockMode",
					CommandParameter = LOCK_MODE,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("lockmode_locked") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonButton btnFixMode = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnFixMode", ""),
					ToolTip = PCResources.Resx.GetString("btnFixModeToolTip", ""),
					Id = "btnFixMode",
					CommandParameter = FIX_MODE,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("fix_mode") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnLockFixMode.Items.Add(btnLockMode);
				btnLockFixMode.Items.Add(btnFixMode);
				// The axis toggles have no Text. Their PropertyChanged handlers turn check-state
				// changes into flag flips on Command.CONNECT_OBLERA.
				RibbonToggleButton btnLockX = new RibbonToggleButton
				{
					Id = "LOCK_X",
					CommandParameter = LOCK_X,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("lockx") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnLockX.PropertyChanged += BtnLockX_PropertyChanged;
				RibbonToggleButton btnLockY = new RibbonToggleButton
				{
					Id = "LOCK_Y",
					CommandParameter = LOCK_Y,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("locky") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnLockY.PropertyChanged += BtnLockY_PropertyChanged;
				RibbonToggleButton btnLockZ = new RibbonToggleButton
				{
					Id = "LOCK_Z",
					CommandParameter = LOCK_Z,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("lockz") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnLockZ.PropertyChanged += BtnLockZ_PropertyChanged;
				RibbonPanelSource modesPanelSource = new RibbonPanelSource
				{
					Title = PCResources.Resx.GetString("Lock_fix_axes", ""),
					Id = ELNERIO_LOCK_MODE_ID
				};
				modesPanelSource.Items.Add(btnLockFixMode);
				modesPanelSource.Items.Add(btnLockX);
				modesPanelSource.Items.Add(btnLockY);
				modesPanelSource.Items.Add(btnLockZ);
				// Reuses the lockz icon. Its handler also clears the stored Z value when it is
				// switched off.
				RibbonToggleButton btnSetZ = new RibbonToggleButton
				{
					Text = PCResources.Resx.GetString("Set_Z", ""),
					ToolTip = PCResources.Resx.GetString("Set_Z_Tooltip", ""),
					Id = "SET_Z",
					CommandParameter = SET_Z,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("lockz") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnSetZ.PropertyChanged += BtnSetZ_PropertyChanged;
				RibbonToggleButton btn2D = new RibbonToggleButton
				{
					ToolTip = PCResources.Resx.GetString("P_2D_Tooltip", ""),
					Id = "2D",
					CommandParameter = P2D,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("2D") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btn2D.PropertyChanged += Btn2D_PropertyChanged;
				RibbonToggleButton btnP_XY_Z = new RibbonToggleButton
				{
					Text = PCResources.Resx.GetString("P_XY_Z", ""),
					ToolTip = PCResources.Resx.GetString("P_XY_Z_Tooltip", ""),
					Id = "P_XY_Z",
					CommandParameter = P_XY_Z,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("Punkt_xyz") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				btnP_XY_Z.PropertyChanged += btnP_XY_Z_PropertyChanged;
				RibbonPanelSource specialPanelSource = new RibbonPanelSource
				{
					Title = PCResources.Resx.GetString("Utilities", ""),
					Id = ELNERIO_Special_Coordinates
				};
				specialPanelSource.Items.Add(btnSetZ);
				specialPanelSource.Items.Add(btn2D);
				specialPanelSource.Items.Add(btnP_XY_Z);
				RibbonButton btnOptions = new RibbonButton
				{
					Text = PCResources.Resx.GetString("btnOptions", ""),
					ToolTip = PCResources.Resx.GetString("btnOptions", ""),
					Id = "Options",
					CommandParameter = OPTIONS,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("options") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonPanelSource optionsPanelSource = new RibbonPanelSource
				{
					Title = PCResources.Resx.GetString("btnOptions", ""),
					Id = "ObleRa_OPTIONS"
				};
				optionsPanelSource.Items.Add(btnOptions);
				RibbonButton btnAbout = new RibbonButton
				{
					Text = PCResources.Resx.GetString("RIBBON_NAME_ABOUT", ""),
					ToolTip = PCResources.Resx.GetString("RIBBON_NAME_ABOUT", ""),
					Id = "About",
					CommandParameter = ABOUT,
					ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("about") + ".png"),
					ButtonStyle = RibbonButtonStyle.LargeWithoutText
				};
				RibbonPanelSource aboutPanelSource = new RibbonPanelSource
				{
					Title = PCResources.Resx.GetString("RIBBON_NAME_ABOUT", ""),
					Id = "ObleRa_ABOUT"
				};
				aboutPanelSource.Items.Add(btnAbout);
				RibbonPanel obleRaPanel = new RibbonPanel
				{
					Source = obleRaPanelSource
				};
				RibbonPanel modesPanel = new RibbonPanel
				{
					Source = modesPanelSource
				};
				RibbonPanel specialPanel = new RibbonPanel
				{
					Source = specialPanelSource
				};
				RibbonPanel optionsPanel = new RibbonPanel
				{
					Source = optionsPanelSource
				};
				RibbonPanel aboutPanel = new RibbonPanel
				{
					Source = aboutPanelSource
				};
				RibbonPanel lispPanel = new RibbonPanel
				{
					Source = lispPanelSource
				};
				// Left-to-right order of the panels on the tab. EnableButtons never changes the
				// about panel, so it stays enabled.
				ribbonTab.Panels.Add(obleRaPanel);
				ribbonTab.Panels.Add(modesPanel);
				ribbonTab.Panels.Add(specialPanel);
				ribbonTab.Panels.Add(lispPanel);
				ribbonTab.Panels.Add(optionsPanel);
				ribbonTab.Panels.Add(aboutPanel);
			}
			catch (Exception ex)
			{
				// Any failure stops the build at that point and is only logged. Buttons not yet
				// created never appear on the ribbon.
				TELRINEX.Common.Logs.Log.WriteAsync(ex.ToString());
			}
		}

		/// <summary>
		/// Flips the flag instead of reading CheckState. The flag matches the toggle only if both
		/// start in agreement and each change raises exactly one CheckState notification.
		/// </summary>
		private static void BtnLockZ_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.Is_LockOrFixZ = !Command.CONNECT_OBLERA.Is_LockOrFixZ;
			}
		}

		private static void BtnLockY_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.Is_LockOrFixY = !Command.CONNECT_OBLERA.Is_LockOrFixY;
			}
		}

		private static void BtnLockX_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.Is_LockOrFixX = !Command.CONNECT_OBLERA.Is_LockOrFixX;
			}
		}

		/// <summary>
		/// Switching SetZ off resets Z_Coordinate to 0.0. Switching it on leaves the stored value
		/// as it was.
		/// </summary>
		private static void BtnSetZ_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.SetZ = !Command.CONNECT_OBLERA.SetZ;
				if (!Command.CONNECT_OBLERA.SetZ)
					Command.CONNECT_OBLERA.Z_Coordinate = 0.0;
			}
		}

		private static void Btn2D_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.Is_2D = !Command.CONNECT_OBLERA.Is_2D;
			}
		}

		private static void btnP_XY_Z_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CheckState")
			{
				Command.CONNECT_OBLERA.P_XY_Z = !Command.CONNECT_OBLERA.P_XY_Z;
			}
		}

		/// <summary>
		/// Enables or disables the tab's controls for license state and turns the power button into
		/// activate or deactivate. PCPanel can only be hidden here, never shown: a visible panel
		/// takes the value of enabled, and a hidden one stays hidden.
		/// </summary>
		internal static void EnableButtons(bool enabled)
		{
			if (App.PCPanel != null && App.PCPanel.Visible)
			{
				App.PCPanel.Visible = enabled;
			}
			RibbonControl ribbon = ComponentManager.Ribbon;
			RibbonTab ribbonTab = ribbon.FindTab(PC_TAB_ID);
			// Every call brings the ObleRa tab to the front.
			ribbon.ActiveTab = ribbonTab;
			// There are no null checks. These lookups rely on CreateButtons having built every
			// panel with these ids.
			RibbonPanel obleRaPanel = ribbonTab.FindPanel(PCAB_PANEL_ID);
			RibbonPanel optionsPanel = ribbonTab.FindPanel("ObleRa_OPTIONS");
			optionsPanel.IsEnabled = enabled;
			RibbonPanel modesPanel = ribbonTab.FindPanel(ELNERIO_LOCK_MODE_ID);
			modesPanel.IsEnabled = enabled;
			RibbonPanel lispPanel = ribbonTab.FindPanel(ELNERIO_LISP_Commands);
			lispPanel.IsEnabled = enabled;
			RibbonPanel specialPanel = ribbonTab.FindPanel(ELNERIO_Special_Coordinates);
			specialPanel.IsEnabled = enabled;
			// The power button is matched by either Id, and its Id is rewritten. The next call
			// therefore still finds it. With enabled true it becomes DEACTIVATE with the
			// deactivate texts, and with false it returns to ACTIVATE. It is never disabled, so
			// the license can always be toggled back. The connect and transfer buttons follow
			// enabled.
			foreach (RibbonItem item in obleRaPanel.Source.Items)
			{
				if (item.Id == ACTIVATE || item.Id == DEACTIVATE)
				{
					RibbonButton ribbonButton = item as RibbonButton;
					ribbonButton.ImagePath = Path.Combine(DirName, "Resources\\img\\" + GetImageWithTheme("power") + ".png");
					ribbonButton.ButtonStyle = RibbonButtonStyle.LargeWithoutText;
					if (!enabled)
					{
						ribbonButton.Text = PCResources.Resx.GetString("btnActiveLicense", "");
						ribbonButton.ToolTip = PCResources.Resx.GetString("btnActiveToolTip", "");
						ribbonButton.Id = ACTIVATE;
						ribbonButton.CommandParameter = ACTIVATE;
					}
					else
					{
						ribbonButton.Text = PCResources.Resx.GetString("btnDeActiveLicense", "");
						ribbonButton.ToolTip = PCResources.Resx.GetString("btnDeActiveToolTip", "");
						ribbonButton.Id = DEACTIVATE;
						ribbonButton.CommandParameter = DEACTIVATE;
					}
				}
				else
				{
					item.IsEnabled = enabled;
				}
			}
			// Besides the panel-level IsEnabled set above, each item in these four panels gets the
			// same state.
			RibbonPanel[] otherPanels = new RibbonPanel[4]
			{
				modesPanel,
				optionsPanel,
				specialPanel,
				lispPanel
			};
			foreach (RibbonPanel panel in otherPanels)
			{
				foreach (RibbonItem item in panel.Source.Items)
				{
					if (!(item.Id == ACTIVATE) && !(item.Id == DEACTIVATE))
					{
						item.IsEnabled = enabled;
					}
				}
			}
		}

		/// <summary>
		/// Throws if CreateButtons has not yet assigned btnConnect_oblera.
		/// </summary>
		internal static void SetConnectStatus(bool connected)
		{
			// Only Text and ToolTip change. Id and CommandParameter stay CONNECT, so the same
			// command runs whether the labels say connect or disconnect.
			if (connected)
			{
				btnConnect_oblera.Text = PCResources.Resx.GetString("btnDisconnect_oblera", "");
				btnConnect_oblera.ToolTip = PCResources.Resx.GetString("btnDisconnect_obleraTooltip", "");
			}
			else
			{
				btnConnect_oblera.Text = PCResources.Resx.GetString("btnConnect_oblera", "");
				btnConnect_oblera.ToolTip = PCResources.Resx.GetString("btnConnect_obleraTooltip", "");
			}
		}

		/// <summary>
		/// Collects command names from every file in the LISP folder, then from two PC_Tools files,
		/// one of them named by the "PC_Tools" resource string. A missing file contributes nothing,
		/// because getCommandsFromLspFile logs its error and returns an empty list.
		/// </summary>
		public static List<string> getLispCommands()
		{
			List<string> list = new List<string>();
			List<string> files = getFiles(DirName + "\\LISP");
			files.Add(DirName + "\\PC_Tools\\" + PCResources.Resx.GetString("PC_Tools", "") + ".lsp");
			files.Add(DirName + "\\PC_Tools\\LoadCloud.lsp");
			foreach (string item in files)
			{
				list.AddRange(getCommandsFromLspFile(item));
			}
			return list;
		}

		private static List<string> getCommandsFromLspFile(string filePath)
		{
			List<string> list = new List<string>();
			List<string> lines = new List<string>();
			try
			{
				// If the file cannot be read, the error is logged and the method returns an empty
				// list.
				lines = File.ReadAllLines(filePath).ToList();
				foreach (string item in lines)
				{
					// The line must begin with "(defun c:", ignoring case, with no leading
					// whitespace. The name is the text after the first colon up to the next space.
					// "(defun c:PC_Scan (/ a)" gives "PC_Scan", but "(defun c:foo()" gives
					// "foo()". Names containing "JB_PC_Tools" are skipped.
					if (item.StartsWith("(defun c:", StringComparison.InvariantCultureIgnoreCase))
					{
						string afterColon = item.Split(':')[1];
						string commandName = afterColon.Split(' ')[0];
						if (commandName.Contains("JB_PC_Tools"))
						{
							continue;
						}
						list.Add(commandName);
					}
				}
			}
			catch (Exception ex)
			{
				TELRINEX.Common.Logs.Log.WriteAsync(ex.ToString());
			}
			return list;
		}

		/// <summary>
		/// Lists only the top-level files of the folder, with no extension filter, so every file
		/// there is read as LISP. A missing folder or denied access is logged and yields an empty
		/// list; other exceptions propagate.
		/// </summary>
		private static List<string> getFiles(string filePath)
		{
			List<string> list = new List<string>();
			try
			{
				string[] files = Directory.GetFiles(filePath);
				foreach (string item in files)
				{
					list.Add(item);
				}
			}
			catch (DirectoryNotFoundException ex)
			{
				TELRINEX.Common.Logs.Log.WriteAsync("Directory not found: " + ex.Message);
			}
			catch (UnauthorizedAccessException)
			{
				TELRINEX.Common.Logs.Log.WriteAsync("UnAuthorizedAccessException: Unable to access file. ");
			}
			return list;
		}
	}
}
