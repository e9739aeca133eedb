/*
 * Edits the import settings and the two gateway URLs held in the static cConfiguration. OnEmbed
 * copies the current values into the controls each time the screen is shown, matching list entries
 * by their stored value. Save copies them back, keeps a list's old value when nothing is selected,
 * and trims the URLs. It then writes Settings.xml and returns to the screen named in
 * Global.Previous_Embedded_Form_Name; Cancel only returns. InitializeComponent builds the panel
 * row by row through Add_Row, so the order of its calls is the order on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Options (Options menu): the import settings and the gateway URLs that cConfiguration writes
    /// to the settings file. Save stores them and writes the file; both buttons go back to the
    /// screen the options were opened from.
    /// </summary>
    public class frmDlgOptions : frmEmbeddableForm
    {
        #region Windows Designer
        private Label lblTitle;
        private Panel pnlOptions;
        public CheckBox chkAutoScan;
        public TextBox txtReqPath;
        private Button btnBrowse;
        public ComboBox cboReportOption;
        public ComboBox cboOutputFormat;
        public ComboBox cboEmailSettings;
        public ComboBox cboExpDateFormat;
        public ComboBox cboDecimalOption;
        public CheckBox chkFirstRowFieldNames;
        public TextBox txtTransURL;
        public TextBox txtStatsURL;
        private Panel pnlButtons;
        public Button btnSave;
        private Button btnCancel;

        public frmDlgOptions(cGlobal global)
        {
            // Initialize_Form_Resizing_Controls records only controls that already exist, so it
            // must follow InitializeComponent.
            this.InitializeComponent();
            this.Global = global;
            // Resize_Form_Controls compares c.Name.ToUpper() with this list, so "pnlOptions" is
            // matched here as "PNLOPTIONS".
            this.centered_controls.Add("PNLOPTIONS");
            this.centered_controls.Add("PNLBUTTONS");
            Initialize_Form_Resizing_Controls(this.Controls);
        }
        #endregion

        /// <summary>
        /// Shows the settings as they are now.
        /// </summary>
        public override void OnEmbed()
        {
            // The flags are stored as "1" or "0"; any other stored text, blank included, shows the
            // box unchecked.
            chkAutoScan.Checked = cConfiguration.AutoScan == "1";
            txtReqPath.Text = cConfiguration.ReqPath;
            // For example, a ReportOption of "1" selects "Write the report (.RPT)".
            Select_Value(cboReportOption, cConfiguration.ReportOption);
            Select_Value(cboOutputFormat, cConfiguration.OutputFormat);
            Select_Value(cboEmailSettings, cConfiguration.EmailSettings);
            Select_Value(cboExpDateFormat, cConfiguration.ExpDateFormat);
            Select_Value(cboDecimalOption, cConfiguration.DecimalOption);
            chkFirstRowFieldNames.Checked = cConfiguration.FirstRowFieldNames == "1";
            txtTransURL.Text = cConfiguration.TaldeTo_Trans_URL;
            txtStatsURL.Text = cConfiguration.TaldeTo_Stats_URL;
        }

        /// <summary>
        /// A value the list doesn't hold leaves nothing selected, and Save then keeps the value.
        /// </summary>
        private static void Select_Value(ComboBox cbo, string value)
        {
            // Clearing first stops an earlier embed's selection from staying when the value is not
            // found.
            cbo.SelectedIndex = -1;
            for (int i = 0; i < cbo.Items.Count; i++)
            {
                // Items are matched on Value, not on the displayed text; every item built by
                // New_List is a cComboboxItem.
                if (((cComboboxItem)cbo.Items[i]).Value == value)
                {
                    cbo.SelectedIndex = i;
                    break;
                }
            }
        }

        private static string Selected_Value(ComboBox cbo, string current)
        {
            cComboboxItem item = cbo.SelectedItem as cComboboxItem;
            return item == null ? current : item.Value;
        }

        #region Events
        private void btnSave_Click(object sender, EventArgs e)
        {
            cConfiguration.AutoScan = chkAutoScan.Checked ? "1" : "0";
            cConfiguration.ReqPath = txtReqPath.Text.Trim();
            cConfiguration.ReportOption = Selected_Value(cboReportOption, cConfiguration.ReportOption);
            cConfiguration.OutputFormat = Selected_Value(cboOutputFormat, cConfiguration.OutputFormat);
            cConfiguration.EmailSettings = Selected_Value(cboEmailSettings, cConfiguration.EmailSettings);
            cConfiguration.ExpDateFormat = Selected_Value(cboExpDateFormat, cConfiguration.ExpDateFormat);
            cConfiguration.DecimalOption = Selected_Value(cboDecimalOption, cConfiguration.DecimalOption);
            cConfiguration.FirstRowFieldNames = chkFirstRowFieldNames.Checked ? "1" : "0";
            // The text is trimmed, then every trailing "/" is removed, e.g. " x/api// " becomes
            // "x/api".
            cConfiguration.TaldeTo_Trans_URL = txtTransURL.Text.Trim().TrimEnd('/');
            cConfiguration.TaldeTo_Stats_URL = txtStatsURL.Text.Trim().TrimEnd('/');
            // A blank name selects Settings.xml. A failed write is logged and not thrown, so the
            // screen still changes.
            cUtilities.Save("");

            // This depends on the opening screen having set Previous_Embedded_Form_Name before
            // showing this one.
            Global.ShowForm(Global.Previous_Embedded_Form_Name);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is stored; the next OnEmbed reloads the controls from cConfiguration, so
            // unsaved edits are lost.
            Global.ShowForm(Global.Previous_Embedded_Form_Name);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = txtReqPath.Text;
                // Only OK replaces the text, and the folder is stored only when Save is pressed.
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    txtReqPath.Text = fbd.SelectedPath;
                }
            }
        }

        private void frmDlgOptions_Resize(object sender, EventArgs e)
        {
            // Passing false only re-centres the panels; fonts keep their current size.
            Resize_Form_Controls(false);
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// The y position of the next row; each Add_Row call moves it down.
        /// </summary>
        private int row_top = 0;

        /// <summary>
        /// One row of the options panel: its label on the left, its control on the right.
        /// </summary>
        private void Add_Row(string text, Control control)
        {
            Label lbl = new Label();
            lbl.Location = new Point(0, row_top);
            lbl.Size = new Size(150, 23);
            lbl.Text = text;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            control.Location = new Point(155, row_top);
            // Narrow controls are widened to 320. txtReqPath is already 240, so it keeps that
            // width and ends at x 395, just left of Browse at 400.
            if (control.Width < 200)
            {
                control.Width = 320;
            }
            pnlOptions.Controls.Add(lbl);
            pnlOptions.Controls.Add(control);
            // Each row is 23 high, plus a 6-pixel gap.
            row_top += 29;
        }

        private static ComboBox New_List(params cComboboxItem[] items)
        {
            ComboBox cbo = new ComboBox();
            // DropDownList allows only listed items, so SelectedItem is either a cComboboxItem or
            // null.
            cbo.DropDownStyle = ComboBoxStyle.DropDownList;
            cbo.Items.AddRange(items);
            return cbo;
        }

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.chkAutoScan = new System.Windows.Forms.CheckBox();
            this.txtReqPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.cboReportOption = New_List(
                new cComboboxItem("No report", "0"),
                new cComboboxItem("Write the report (.RPT)", "1"));
            this.cboOutputFormat = New_List(
                new cComboboxItem("None", "0"),
                new cComboboxItem("Y - result only", "1"),
                new cComboboxItem("B - request line, then result", "2"),
                new cComboboxItem("L - request line, then dated result", "3"),
                new cComboboxItem("S - request line with result", "4"),
                new cComboboxItem("SL - request line with dated result", "5"),
                new cComboboxItem("E - extended layout", "6"),
                new cComboboxItem("X - XML requests", "7"));
            this.cboEmailSettings = New_List(
                new cComboboxItem("Send no receipts", "0"),
                new cComboboxItem("Email receipts on approval", "1"),
                new cComboboxItem("Always email receipts", "2"));
            this.cboExpDateFormat = New_List(
                new cComboboxItem("MMYY", "0"),
                new cComboboxItem("Not split", "1"));
            this.cboDecimalOption = New_List(
                new cComboboxItem("Implied decimal (1234 = 12.34)", "0"),
                new cComboboxItem("Whole units (12 = 12.00)", "1"));
            this.chkFirstRowFieldNames = new System.Windows.Forms.CheckBox();
            this.txtTransURL = new System.Windows.Forms.TextBox();
            this.txtStatsURL = new System.Windows.Forms.TextBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlOptions.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(778, 40);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Options";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlOptions
            // 
            this.pnlOptions.Location = new System.Drawing.Point(139, 45);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(500, 320);
            this.pnlOptions.TabIndex = 1;
            this.chkAutoScan.Name = "chkAutoScan";
            this.chkAutoScan.Text = "Scan the request folder every 3 seconds";
            this.Add_Row("AutoScan", this.chkAutoScan);
            this.txtReqPath.Name = "txtReqPath";
            this.txtReqPath.Size = new System.Drawing.Size(240, 20);
            this.Add_Row("Request folder", this.txtReqPath);
            this.btnBrowse.Location = new System.Drawing.Point(400, this.txtReqPath.Top - 1);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            this.pnlOptions.Controls.Add(this.btnBrowse);
            this.cboReportOption.Name = "cboReportOption";
            this.Add_Row("Report", this.cboReportOption);
            this.cboOutputFormat.Name = "cboOutputFormat";
            this.Add_Row("Output format", this.cboOutputFormat);
            this.cboEmailSettings.Name = "cboEmailSettings";
            this.Add_Row("Email receipts", this.cboEmailSettings);
            this.cboExpDateFormat.Name = "cboExpDateFormat";
            this.Add_Row("Expiry date format", this.cboExpDateFormat);
            this.cboDecimalOption.Name = "cboDecimalOption";
            this.Add_Row("Amounts", this.cboDecimalOption);
            this.chkFirstRowFieldNames.Name = "chkFirstRowFieldNames";
            this.chkFirstRowFieldNames.Text = "The first row holds field names";
            this.Add_Row("First row", this.chkFirstRowFieldNames);
            this.txtTransURL.Name = "txtTransURL";
            this.Add_Row("Transactions URL", this.txtTransURL);
            this.txtStatsURL.Name = "txtStatsURL";
            this.Add_Row("Stats URL", this.txtStatsURL);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Location = new System.Drawing.Point(289, 370);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(200, 35);
            this.pnlButtons.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(0, 4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(96, 27);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(104, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 27);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmDlgOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 462);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlOptions);
            this.Controls.Add(this.lblTitle);
            this.Name = "frmDlgOptions";
            this.Text = "frmDlgOptions";
            this.Resize += new System.EventHandler(this.frmDlgOptions_Resize);
            this.pnlOptions.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
