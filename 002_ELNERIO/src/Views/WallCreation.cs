/*
 * A dialog that builds straight POLYSOLID walls from pairs of points reported through
 * InterfaceListener.OnPointPicked. On load it subscribes to that event, fills its texts from
 * resources and takes the default height and width from PSOLHEIGHT and PSOLWIDTH. Each point
 * arrives as a space-separated string, is scaled from meters to the insertion units of the
 * captured database and is queued in wallPoints. The second point of a pair triggers CreateWalls,
 * which sends a _POLYSOLID command string to the active document and logs the wall length, after
 * which the queue is cleared. Closing the form removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using TELRINEX.Common.Clss;
using TELRINEX.Common.Interface;
using TELRINEX.Views;
using PCViews;

using BricscadApp = Bricscad.ApplicationServices.Application;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System.IO;

namespace ELNERIO.Views
{
    public class WallCreation : FrmBase
    {
        private System.Windows.Forms.Button btnOpenAndFinish;
        private System.Windows.Forms.NumericUpDown numWallOffset;
        private System.Windows.Forms.CheckBox chbWallOffset;
        private System.Windows.Forms.ComboBox cbWallType;
        private System.Windows.Forms.GroupBox gbCommands;
        private System.Windows.Forms.RichTextBox rtbCommands;
        private System.Windows.Forms.TextBox tbCommandString;
        private System.Windows.Forms.GroupBox gbWallType;
        private System.Windows.Forms.GroupBox gbWallOffset;
        private System.Windows.Forms.NumericUpDown numWallThickness;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox gbPreview;
        private System.Windows.Forms.PictureBox pbPreview;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCloseAndFinish;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numWidth;
        private System.Windows.Forms.NumericUpDown numHeight;
        private System.Windows.Forms.GroupBox gbTop;
        private System.Windows.Forms.GroupBox gbTopOffset;
        private System.Windows.Forms.Button btnTop;
        private System.Windows.Forms.NumericUpDown numTopOffset;
        private System.Windows.Forms.ComboBox cbTopConstraint;
        private System.Windows.Forms.GroupBox gbBottom;
        private System.Windows.Forms.ComboBox cbBottomConstraint;
        private System.Windows.Forms.GroupBox gbBottomOffset;
        private System.Windows.Forms.NumericUpDown numBottomOffset;
        private System.Windows.Forms.Button btnBottom;

        /// <summary>
        /// Captured when the form is created; picks are scaled to its units. The ObjectAppended
        /// handler detaches from the database that raised it, which CreateWalls attached to.
        /// </summary>
        private Database database = HostApplicationServices.WorkingDatabase;
        /// <summary>
        /// Holds at most one pending point between picks, because it is cleared right after the
        /// second point of a pair has been turned into a wall.
        /// </summary>
        private List<Point3d> wallPoints = new List<Point3d>();
        private System.ComponentModel.IContainer components = null;

        public WallCreation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The OnPointPicked subscription made here is undone in WndWallCreation_FormClosing;
        /// without that step the handler would stay attached after the form closes.
        /// </summary>
        private void WndWallCreation_Load(object sender, EventArgs e)
        {
            InterfaceListener.OnPointPicked += ObleRaListener_OnPointPicked;
            InterfaceListener.SynchronizingObject = this;

            Text = PCResources.Resx.GetString("WALL.TEXT");

            gbPreview.Text = PCResources.Resx.GetString("PREVIEW");
            gbWallType.Text = PCResources.Resx.GetString("WALLTYPE");
            chbWallOffset.Text = PCResources.Resx.GetString("WALL.OFFSET");

            btnOpenAndFinish.Text = PCResources.Resx.GetString("WALL.FINISH_OPEN_ROOM");
            btnHelp.Text = PCResources.Resx.GetString("HELP");

            // The preview image is read from Resources/img next to the plugin assembly, and
            // FromFile throws if the file is missing; Dispose releases this image.
            pbPreview.Image = System.Drawing.Image.FromFile(Path.Combine(
                    Path.GetDirectoryName(typeof(WallCreation).Assembly.Location), "Resources", "img", "Wall1.png"));

            tbCommandString.Text = PCResources.Resx.GetString("WALL.PC_FIRST_POINT");

            // The current POLYSOLID height and width become the defaults; a value above the
            // control's Maximum of 100000 throws when assigned.
            numHeight.Value = Decimal.Parse(BricscadApp.GetSystemVariable("PSOLHEIGHT").ToString());
            numWidth.Value = Decimal.Parse(BricscadApp.GetSystemVariable("PSOLWIDTH").ToString());
        }

        /// <summary>
        /// Expects "x y z" separated by single spaces; parsing uses the current culture, and a
        /// missing or malformed coordinate throws and ends in the message box below. Example: "1.5
        /// 2 0" with millimeter insertion units, a factor of 1000, gives (1500, 2000, 0).
        /// </summary>
        private void ObleRaListener_OnPointPicked(string sPoint, LSEElement element)
        {
            string[] pointArray = sPoint.Split(' ');
            try
            {
                string errorMsg = string.Empty;

                Point3d point3D = new Point3d(double.Parse(pointArray[0]),
                                              double.Parse(pointArray[1]),
                                              double.Parse(pointArray[2]));

                double converter = UnitsConverter.GetConversionFactor(UnitsValue.Meters, database.Insunits);
                point3D = point3D.MultiplyBy(converter);

                if (errorMsg == string.Empty)
                {
                    wallPoints.Add(point3D);
                    Console.Beep(700, 500);

                    // A count of 1 means the first point of a pair is stored, so the prompt asks
                    // for the second; a count of 2 completes the pair.
                    if (wallPoints.Count == 1)
                    {
                        tbCommandString.Text = PCResources.Resx.GetString("WALL.PC_SECOND_POINT");
                        rtbCommands.Text = "(1) " + PCResources.Resx.GetString("SUCCESS_PICKPOINT") + "\n";
                    }
                    else
                    {
                        tbCommandString.Text = PCResources.Resx.GetString("WALL.PC_FIRST_POINT");

                        if (rtbCommands.Text.Contains(PCResources.Resx.GetString("HEIGHT")))
                            rtbCommands.Text = "(1) " + PCResources.Resx.GetString("SUCCESS_PICKPOINT") + "\n";

                        rtbCommands.Text += "(2) " + PCResources.Resx.GetString("SUCCESS_PICKPOINT") + "\n";

                        // CreateWalls runs before Clear so it sees both points; clearing
                        // afterwards makes the next pick start a new pair.
                        CreateWalls(wallPoints);
                        wallPoints.Clear();
                    }
                }
                else
                {
                    Console.Beep(700, 500);
                    DlgPopup.ShowPopup(DlgPopup.ICON_ERROR, errorMsg, General.CLOSE_TIMER_TICK);
                }

                // Placing the caret at the end and scrolling keeps the newest log line in view.
                rtbCommands.Select(rtbCommands.Text.Length - 1, 0);
                rtbCommands.ScrollToCaret();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Pairs the point at every odd index with the one before it, so four points would give two
        /// walls and the two-point list from the handler gives one. Z is dropped to 0 on both ends,
        /// and the method returns false in every case.
        /// </summary>
        private bool CreateWalls(List<Point3d> wallPoints)
        {
            var doc = BricscadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            for (int i = 0; i < wallPoints.Count; i++)
            {
                if (i % 2 == 1)
                {
                    using (Transaction ts = db.TransactionManager.StartTransaction())
                    {
                        Point3d point1 = new Point3d(wallPoints[i - 1].X, wallPoints[i - 1].Y, 0);
                        Point3d point2 = new Point3d(wallPoints[i].X, wallPoints[i].Y, 0);

                        // InvariantCulture keeps a dot as the decimal mark so it cannot clash with
                        // the comma between coordinates. Example: width 0.2, height 2.5, points
                        // (0,0) and (4,0) give "_POLYSOLID\rw\r0.2\rh\r2.5\r0,0,0\r4,0,0\r\r\r",
                        // setting width and height before the two points, and the trailing returns
                        // end the command.
                        string sCommand = string.Format(CultureInfo.InvariantCulture,
                                                        "_POLYSOLID\r" +
                                                        "w\r" +
                                                        "{0}\r" +
                                                        "h\r" +
                                                        "{1}\r" +
                                                        "{2},{3},{4}\r" +
                                                        "{5},{6},{7}\r\r\r",
                            numWidth.Value, numHeight.Value,
                            point1.X, point1.Y, point1.Z,
                            point2.X, point2.Y, point2.Z);

                        // The handler is attached before the command is sent, and it removes
                        // itself after the first appended object.
                        db.ObjectAppended += Database_ObjectAppended;

                        // SendStringToExecute queues the command for the document rather than
                        // running it inside this transaction, so the commit below does not contain
                        // the solid.
                        doc.SendStringToExecute(sCommand, true, false, true);

                        ts.Commit();

                        // The logged length comes from the flattened points and is rounded to
                        // General.digitPrecision; for example (0,0) to (3,4) logs 5 followed by
                        // the Insunits name.
                        rtbCommands.Text += PCResources.Resx.GetString("WALL.WALL_MEASURED") + " " + PCResources.Resx.GetString("LENGTH") + "=" +
                            Math.Round(point1.DistanceTo(point2), TELRINEX.Common.Clss.General.digitPrecision).ToString() +
                            " " + db.Insunits.ToString() + ".\n";
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Detaching from the database that raised the event limits each subscription to a single
        /// call.
        /// </summary>
        private void Database_ObjectAppended(object sender, ObjectEventArgs e)
        {
            ((Database)sender).ObjectAppended -= Database_ObjectAppended;
        }

        private void WndWallCreation_FormClosing(object sender, FormClosingEventArgs e)
        {
            InterfaceListener.OnPointPicked -= ObleRaListener_OnPointPicked;
        }

        /// <summary>
        /// Wired to btnOpenAndFinish, and like btnCloseAndFinish it only closes the form, which
        /// also runs the FormClosing unsubscription.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            General.HelpBrowser();
        }

        private void btnCloseAndFinish_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Besides the designer components, the preview image opened from file during Load is
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing) pbPreview.Image?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: numWidth and numHeight allow one decimal place, a step of 0.1 and a
        /// Maximum of 100000. Only the three buttons with handlers, Load and FormClosing have
        /// events wired.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOpenAndFinish = new System.Windows.Forms.Button();
            this.numWallOffset = new System.Windows.Forms.NumericUpDown();
            this.chbWallOffset = new System.Windows.Forms.CheckBox();
            this.cbWallType = new System.Windows.Forms.ComboBox();
            this.gbCommands = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.numWidth = new System.Windows.Forms.NumericUpDown();
            this.numHeight = new System.Windows.Forms.NumericUpDown();
            this.tbCommandString = new System.Windows.Forms.TextBox();
            this.rtbCommands = new System.Windows.Forms.RichTextBox();
            this.gbWallType = new System.Windows.Forms.GroupBox();
            this.numWallThickness = new System.Windows.Forms.NumericUpDown();
            this.button1 = new System.Windows.Forms.Button();
            this.gbWallOffset = new System.Windows.Forms.GroupBox();
            this.gbPreview = new System.Windows.Forms.GroupBox();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCloseAndFinish = new System.Windows.Forms.Button();
            this.gbTop = new System.Windows.Forms.GroupBox();
            this.gbTopOffset = new System.Windows.Forms.GroupBox();
            this.btnTop = new System.Windows.Forms.Button();
            this.numTopOffset = new System.Windows.Forms.NumericUpDown();
            this.cbTopConstraint = new System.Windows.Forms.ComboBox();
            this.gbBottom = new System.Windows.Forms.GroupBox();
            this.cbBottomConstraint = new System.Windows.Forms.ComboBox();
            this.gbBottomOffset = new System.Windows.Forms.GroupBox();
            this.numBottomOffset = new System.Windows.Forms.NumericUpDown();
            this.btnBottom = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numWallOffset)).BeginInit();
            this.gbCommands.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
            this.gbWallType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWallThickness)).BeginInit();
            this.gbWallOffset.SuspendLayout();
            this.gbPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.gbTop.SuspendLayout();
            this.gbTopOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTopOffset)).BeginInit();
            this.gbBottom.SuspendLayout();
            this.gbBottomOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOpenAndFinish
            // 
            this.btnOpenAndFinish.Location = new System.Drawing.Point(803, 599);
            this.btnOpenAndFinish.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.btnOpenAndFinish.Name = "btnOpenAndFinish";
            this.btnOpenAndFinish.Size = new System.Drawing.Size(507, 55);
            this.btnOpenAndFinish.TabIndex = 18;
            this.btnOpenAndFinish.Text = "btnOpenAndFinish";
            this.btnOpenAndFinish.UseVisualStyleBackColor = true;
            this.btnOpenAndFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // numWallOffset
            // 
            this.numWallOffset.DecimalPlaces = 1;
            this.numWallOffset.Enabled = false;
            this.numWallOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numWallOffset.Location = new System.Drawing.Point(16, 45);
            this.numWallOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numWallOffset.Name = "numWallOffset";
            this.numWallOffset.Size = new System.Drawing.Size(477, 38);
            this.numWallOffset.TabIndex = 16;
            // 
            // chbWallOffset
            // 
            this.chbWallOffset.AutoSize = true;
            this.chbWallOffset.Location = new System.Drawing.Point(0, 0);
            this.chbWallOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.chbWallOffset.Name = "chbWallOffset";
            this.chbWallOffset.Size = new System.Drawing.Size(231, 36);
            this.chbWallOffset.TabIndex = 15;
            this.chbWallOffset.Text = "chbWallOffset";
            this.chbWallOffset.UseVisualStyleBackColor = true;
            // 
            // cbWallType
            // 
            this.cbWallType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWallType.DropDownWidth = 119;
            this.cbWallType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbWallType.FormattingEnabled = true;
            this.cbWallType.Location = new System.Drawing.Point(19, 43);
            this.cbWallType.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.cbWallType.Name = "cbWallType";
            this.cbWallType.Size = new System.Drawing.Size(311, 39);
            this.cbWallType.TabIndex = 13;
            // 
            // gbCommands
            // 
            this.gbCommands.Controls.Add(this.gbTop);
            this.gbCommands.Controls.Add(this.gbBottom);
            this.gbCommands.Controls.Add(this.label2);
            this.gbCommands.Controls.Add(this.label1);
            this.gbCommands.Controls.Add(this.numWidth);
            this.gbCommands.Controls.Add(this.numHeight);
            this.gbCommands.Controls.Add(this.tbCommandString);
            this.gbCommands.Controls.Add(this.rtbCommands);
            this.gbCommands.Location = new System.Drawing.Point(803, 0);
            this.gbCommands.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbCommands.Name = "gbCommands";
            this.gbCommands.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbCommands.Size = new System.Drawing.Size(1035, 711);
            this.gbCommands.TabIndex = 1;
            this.gbCommands.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(401, 589);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 32);
            this.label2.TabIndex = 8;
            this.label2.Text = "Width";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 589);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 32);
            this.label1.TabIndex = 8;
            this.label1.Text = "Height";
            // 
            // numWidth
            // 
            this.numWidth.DecimalPlaces = 1;
            this.numWidth.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numWidth.Location = new System.Drawing.Point(523, 587);
            this.numWidth.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numWidth.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numWidth.Name = "numWidth";
            this.numWidth.Size = new System.Drawing.Size(224, 38);
            this.numWidth.TabIndex = 7;
            // 
            // numHeight
            // 
            this.numHeight.DecimalPlaces = 1;
            this.numHeight.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numHeight.Location = new System.Drawing.Point(130, 587);
            this.numHeight.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numHeight.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numHeight.Name = "numHeight";
            this.numHeight.Size = new System.Drawing.Size(224, 38);
            this.numHeight.TabIndex = 7;
            // 
            // tbCommandString
            // 
            this.tbCommandString.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbCommandString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tbCommandString.Location = new System.Drawing.Point(19, 522);
            this.tbCommandString.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.tbCommandString.Name = "tbCommandString";
            this.tbCommandString.ReadOnly = true;
            this.tbCommandString.Size = new System.Drawing.Size(1003, 32);
            this.tbCommandString.TabIndex = 3;
            this.tbCommandString.TabStop = false;
            // 
            // rtbCommands
            // 
            this.rtbCommands.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbCommands.Location = new System.Drawing.Point(16, 31);
            this.rtbCommands.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.rtbCommands.Name = "rtbCommands";
            this.rtbCommands.ReadOnly = true;
            this.rtbCommands.Size = new System.Drawing.Size(1003, 250);
            this.rtbCommands.TabIndex = 2;
            this.rtbCommands.TabStop = false;
            this.rtbCommands.Text = "";
            // 
            // gbWallType
            // 
            this.gbWallType.Controls.Add(this.numWallThickness);
            this.gbWallType.Controls.Add(this.button1);
            this.gbWallType.Controls.Add(this.cbWallType);
            this.gbWallType.Location = new System.Drawing.Point(803, 477);
            this.gbWallType.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbWallType.Name = "gbWallType";
            this.gbWallType.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbWallType.Size = new System.Drawing.Size(507, 107);
            this.gbWallType.TabIndex = 12;
            this.gbWallType.TabStop = false;
            this.gbWallType.Text = "gbWallType";
            // 
            // numWallThickness
            // 
            this.numWallThickness.DecimalPlaces = 1;
            this.numWallThickness.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numWallThickness.Location = new System.Drawing.Point(349, 45);
            this.numWallThickness.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numWallThickness.Name = "numWallThickness";
            this.numWallThickness.Size = new System.Drawing.Size(141, 38);
            this.numWallThickness.TabIndex = 14;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(352, 100);
            this.button1.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(200, 55);
            this.button1.TabIndex = 31;
            this.button1.Text = "Measure";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            // 
            // gbWallOffset
            // 
            this.gbWallOffset.Controls.Add(this.chbWallOffset);
            this.gbWallOffset.Controls.Add(this.numWallOffset);
            this.gbWallOffset.Location = new System.Drawing.Point(1328, 477);
            this.gbWallOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbWallOffset.Name = "gbWallOffset";
            this.gbWallOffset.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbWallOffset.Size = new System.Drawing.Size(509, 107);
            this.gbWallOffset.TabIndex = 37;
            this.gbWallOffset.TabStop = false;
            // 
            // gbPreview
            // 
            this.gbPreview.Controls.Add(this.pbPreview);
            this.gbPreview.Location = new System.Drawing.Point(16, 0);
            this.gbPreview.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbPreview.Name = "gbPreview";
            this.gbPreview.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbPreview.Size = new System.Drawing.Size(773, 711);
            this.gbPreview.TabIndex = 0;
            this.gbPreview.TabStop = false;
            this.gbPreview.Text = "gbPreview";
            // 
            // pbPreview
            // 
            this.pbPreview.Location = new System.Drawing.Point(13, 29);
            this.pbPreview.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(747, 668);
            this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbPreview.TabIndex = 0;
            this.pbPreview.TabStop = false;
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(1325, 656);
            this.btnHelp.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(512, 55);
            this.btnHelp.TabIndex = 21;
            this.btnHelp.Text = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCloseAndFinish
            // 
            this.btnCloseAndFinish.Location = new System.Drawing.Point(803, 656);
            this.btnCloseAndFinish.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.btnCloseAndFinish.Name = "btnCloseAndFinish";
            this.btnCloseAndFinish.Size = new System.Drawing.Size(507, 55);
            this.btnCloseAndFinish.TabIndex = 19;
            this.btnCloseAndFinish.Text = "Close";
            this.btnCloseAndFinish.UseVisualStyleBackColor = true;
            this.btnCloseAndFinish.Click += new System.EventHandler(this.btnCloseAndFinish_Click);
            // 
            // gbTop
            // 
            this.gbTop.Controls.Add(this.gbTopOffset);
            this.gbTop.Controls.Add(this.cbTopConstraint);
            this.gbTop.Location = new System.Drawing.Point(528, 320);
            this.gbTop.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbTop.Name = "gbTop";
            this.gbTop.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbTop.Size = new System.Drawing.Size(507, 207);
            this.gbTop.TabIndex = 10;
            this.gbTop.TabStop = false;
            this.gbTop.Text = "gbTop";
            // 
            // gbTopOffset
            // 
            this.gbTopOffset.Controls.Add(this.btnTop);
            this.gbTopOffset.Controls.Add(this.numTopOffset);
            this.gbTopOffset.Location = new System.Drawing.Point(16, 93);
            this.gbTopOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbTopOffset.Name = "gbTopOffset";
            this.gbTopOffset.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbTopOffset.Size = new System.Drawing.Size(472, 100);
            this.gbTopOffset.TabIndex = 34;
            this.gbTopOffset.TabStop = false;
            this.gbTopOffset.Text = "gbTopOffset";
            // 
            // btnTop
            // 
            this.btnTop.Location = new System.Drawing.Point(251, 33);
            this.btnTop.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.btnTop.Name = "btnTop";
            this.btnTop.Size = new System.Drawing.Size(208, 55);
            this.btnTop.TabIndex = 11;
            this.btnTop.Text = "btnTop";
            this.btnTop.UseVisualStyleBackColor = true;
            // 
            // numTopOffset
            // 
            this.numTopOffset.DecimalPlaces = 1;
            this.numTopOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numTopOffset.Location = new System.Drawing.Point(16, 38);
            this.numTopOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numTopOffset.Name = "numTopOffset";
            this.numTopOffset.Size = new System.Drawing.Size(224, 38);
            this.numTopOffset.TabIndex = 10;
            // 
            // cbTopConstraint
            // 
            this.cbTopConstraint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTopConstraint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbTopConstraint.FormattingEnabled = true;
            this.cbTopConstraint.Location = new System.Drawing.Point(16, 38);
            this.cbTopConstraint.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.cbTopConstraint.Name = "cbTopConstraint";
            this.cbTopConstraint.Size = new System.Drawing.Size(465, 39);
            this.cbTopConstraint.TabIndex = 9;
            // 
            // gbBottom
            // 
            this.gbBottom.Controls.Add(this.cbBottomConstraint);
            this.gbBottom.Controls.Add(this.gbBottomOffset);
            this.gbBottom.Location = new System.Drawing.Point(0, 320);
            this.gbBottom.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbBottom.Name = "gbBottom";
            this.gbBottom.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbBottom.Size = new System.Drawing.Size(507, 207);
            this.gbBottom.TabIndex = 9;
            this.gbBottom.TabStop = false;
            this.gbBottom.Text = "gbBottom";
            // 
            // cbBottomConstraint
            // 
            this.cbBottomConstraint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBottomConstraint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbBottomConstraint.FormattingEnabled = true;
            this.cbBottomConstraint.Location = new System.Drawing.Point(19, 38);
            this.cbBottomConstraint.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.cbBottomConstraint.Name = "cbBottomConstraint";
            this.cbBottomConstraint.Size = new System.Drawing.Size(465, 39);
            this.cbBottomConstraint.TabIndex = 5;
            // 
            // gbBottomOffset
            // 
            this.gbBottomOffset.Controls.Add(this.numBottomOffset);
            this.gbBottomOffset.Controls.Add(this.btnBottom);
            this.gbBottomOffset.Location = new System.Drawing.Point(19, 93);
            this.gbBottomOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbBottomOffset.Name = "gbBottomOffset";
            this.gbBottomOffset.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbBottomOffset.Size = new System.Drawing.Size(472, 100);
            this.gbBottomOffset.TabIndex = 34;
            this.gbBottomOffset.TabStop = false;
            this.gbBottomOffset.Text = "gbBottomOffset";
            // 
            // numBottomOffset
            // 
            this.numBottomOffset.DecimalPlaces = 1;
            this.numBottomOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numBottomOffset.Location = new System.Drawing.Point(16, 38);
            this.numBottomOffset.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.numBottomOffset.Name = "numBottomOffset";
            this.numBottomOffset.Size = new System.Drawing.Size(224, 38);
            this.numBottomOffset.TabIndex = 6;
            // 
            // btnBottom
            // 
            this.btnBottom.Location = new System.Drawing.Point(251, 33);
            this.btnBottom.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.btnBottom.Name = "btnBottom";
            this.btnBottom.Size = new System.Drawing.Size(208, 55);
            this.btnBottom.TabIndex = 7;
            this.btnBottom.Text = "btnBottom";
            this.btnBottom.UseVisualStyleBackColor = true;
            // 
            // WallCreation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1851, 723);
            this.Controls.Add(this.gbPreview);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCloseAndFinish);
            this.Controls.Add(this.gbCommands);
            this.Controls.Add(this.btnOpenAndFinish);
            this.Controls.Add(this.gbWallType);
            this.Controls.Add(this.gbWallOffset);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WallCreation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Walls";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WndWallCreation_FormClosing);
            this.Load += new System.EventHandler(this.WndWallCreation_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numWallOffset)).EndInit();
            this.gbCommands.ResumeLayout(false);
            this.gbCommands.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
            this.gbWallType.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numWallThickness)).EndInit();
            this.gbWallOffset.ResumeLayout(false);
            this.gbWallOffset.PerformLayout();
            this.gbPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.gbTop.ResumeLayout(false);
            this.gbTopOffset.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numTopOffset)).EndInit();
            this.gbBottom.ResumeLayout(false);
            this.gbBottomOffset.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numBottomOffset)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
