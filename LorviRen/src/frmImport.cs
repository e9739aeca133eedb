/*
 * A Windows Forms screen that sends card transactions from batch request files to the TaldeTo
 * transaction URL over HTTP, then writes an answer file and an optional printed report next to
 * each request. A file is either opened by hand and run with Process Batch, or picked up by a
 * three-second timer that scans the configured request folder, renames each .REQ to .HLD,
 * processes it and deletes it. cConfiguration.OutputFormat picks the path. "7" sends each
 * <request> element of an XML file through ProcessXMLData. The other values go line by line
 * through ProcessData, which splits each CSV or pipe row, posts it with TaldeToPost or
 * PostGarroFenData, and decodes the reply into shared fields (approved, authcode, AVS, cvv2reply,
 * SlimID) or into a GarroFenOutput record. Answers are written to a .ZZZ file that takes the .ANS
 * name only when the run ends, and the REQ log, the .RPT report and the totals are all filled from
 * the same decoded values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Xml.Serialization;

using FingerprintLib;
using TaldeTo;


namespace LorviRen
{
    /// <summary>
    /// Batch import screen. Most state is kept in fields rather than passed as parameters: Data
    /// holds the text being processed, and parse_results leaves its decoded answer in approved,
    /// authcode, AVS, cvv2reply and SlimID, which ProcessData reads right after each call.
    /// </summary>
    public class frmImport : frmEmbeddableForm
    {
        /// <summary>
        /// Whole text of the request file, set by btnOpenFile_Click or ProcessFile. ProcessData
        /// splits this field, not the file named by its Filename argument, so it must be loaded
        /// before ProcessData is called.
        /// </summary>
        private string Data = "";
        /// <summary>
        /// Path chosen in the open dialog. btnProcessBatch_Click processes it and then offers to
        /// delete it; ProcessFile uses its own path instead.
        /// </summary>
        private string Filename = "";
        /// <summary>
        /// True while a batch loop runs, set false when it ends; both loops break after a record
        /// once it reads false.
        /// </summary>
        private bool AmRunning = false;
        /// <summary>
        /// Status letter of the last decoded reply: Y or B for approved, N for declined, E for
        /// error, U when the reply had fewer than three fields.
        /// </summary>
        private string approved = "";
        /// <summary>
        /// AVS result letter from the last reply; reset to empty for errors and unparsed replies.
        /// </summary>
        private string AVS = "";
        /// <summary>
        /// CVV2 result letter from the last reply, empty when the reply carried none.
        /// </summary>
        private string cvv2reply = "";
        /// <summary>
        /// Approval code for approvals; for declines and errors it holds the reason text, which the
        /// report prints in its AuthCode/Reason column.
        /// </summary>
        private string authcode = "";
        /// <summary>
        /// Gateway id from the third reply field; parse_results stores "-1" as "0" and also starts
        /// each reply at "0".
        /// </summary>
        private string SlimID = "";
        /// <summary>
        /// Copy of cConfiguration.AutoScan; "1" means timer-driven folder scanning. Opening a file
        /// by hand sets it to "0" for the rest of the session, until the form is loaded or embedded
        /// again.
        /// </summary>
        private string autoscan;
        /// <summary>
        /// Reason column for the S and SL answer lines; ProcessData clears it for approvals and
        /// moves authcode into it for everything else.
        /// </summary>
        private string errmsg = "";

        // A class to hold TALDETO batch file data and giveback
        private class GarroFenInput
        {
            /// <summary>
            /// Filled by column position in ProcessData's extended (E) format, columns 0 to 31 in
            /// declaration order, with transtype and the amounts normalised. recordid is column 0
            /// and is copied back into GarroFenOutput so each answer can be matched to its request.
            /// </summary>
            public string recordid = "";
            public string SiteID = "";
            public string first_name = "";
            public string last_name = "";
            public string address = "";
            public string city = "";
            public string state = "";
            public string zip = "";
            public string country = "";
            public string phone = "";
            public string email = "";
            public string clerkname = "";
            public string client_transref = "";
            public string cardpresent = "";
            public string readerpresent = "";
            public string transtype = "";
            /// <summary>
            /// After parsing this always has a decimal point: with DecimalOption "0" a bare number
            /// is read as cents ("1234" becomes "12.34"), otherwise ".00" is appended.
            /// </summary>
            public string amount = "";
            public string authcode = "";
            /// <summary>
            /// Id of a stored card. When cardnumber is empty, ProcessData shows it in the log and
            /// report as "T" followed by this id.
            /// </summary>
            public string gateid = "";
            public string processortoken = "";
            public string cardnumber = "";
            public string expmonth = "";
            public string expyear = "";
            public string cvv2 = "";
            public string corporatecard = "";
            public string po = "";
            public string salestax = "";
            public string salestaxtype = "";
            public string installmentcount = "";
            public string installmentseqno = "";
            public string recurring = "";
            public string use_pooled = "";
            public string allow_partial = "";
        }

        /// <summary>
        /// Decoded reply for one extended-format line. parse_results_batchformat resets every field
        /// except recordid and client_transref, which the caller copies from the input first.
        /// ProcessData writes all fields pipe-separated, in the order they are declared here.
        /// </summary>
        private class GarroFenOutput
        {
            public string recordid = "";
            public string gateid = "";
            /// <summary>
            /// One letter from get_cardletter when the reply gives a longer card name; a name of
            /// one character is kept as sent.
            /// </summary>
            public string cardtype = "";
            public string last4 = "";
            /// <summary>
            /// Y, N or E. A reply with status B is stored as Y, and corporatecardindicator is set
            /// to "1".
            /// </summary>
            public string approved = "";
            public string authcode = "";
            public string declinereason = "";
            public string avsreply = "";
            public string cvv2reply = "";
            /// <summary>
            /// Taken from the last dash-separated part of the fourth reply field, and only when
            /// that field has at least three parts.
            /// </summary>
            public string approvedamt = "";
            public string bal = "";
            public string corporatecardindicator = "";
            public string client_transref = "";
            public string processortoken = "";
        }
        System.Windows.Forms.StatusStrip sbStatusBar;
        System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Runs every 3000 ms while scanning is on; each tick processes all .REQ files in
        /// cConfiguration.ReqPath.
        /// </summary>
        private System.Windows.Forms.Timer Timer1;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.Button btnOpenFile;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        public System.Windows.Forms.Button btnStopScan;
        public System.Windows.Forms.Button btnProcessBatch;
        public System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel panel4;
        /// <summary>
        /// Multiline log box. ProcessData appends each processed line followed by its raw reply,
        /// and keeps only the last 65535 characters.
        /// </summary>
        private System.Windows.Forms.TextBox REQ;

        /// <summary>
        /// Global supplies the proxy that every HTTP post in this form passes to Utility.HttpPost.
        /// </summary>
        public frmImport(cGlobal global)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.Load += new System.EventHandler(this.frmImport_Load);
            Global = global;
            Initialize_Form_Resizing_Controls(this.Controls);
        }

        /// <summary>
        /// Stop Scanning and Process Batch sit at the same spot in panel3, so only one is made
        /// visible. In scan mode the timer is started. Otherwise Process Batch shows but stays
        /// disabled until btnOpenFile_Click loads a file.
        /// </summary>
        private void SetButtons()
        {
            if (autoscan == "1")
            {
                btnStopScan.Visible = true;
                btnProcessBatch.Visible = false;
                Timer1.Enabled = true;
            }
            else
            {
                btnStopScan.Visible = false;
                btnProcessBatch.Visible = true;
                btnProcessBatch.Enabled = false;
            }
        }

        /// <summary>
        /// Rereads AutoScan and clears the log and status line, so the buttons match the
        /// configuration when the form opens.
        /// </summary>
        private void frmImport_Load(System.Object sender, System.EventArgs e)
        {
            autoscan = cConfiguration.AutoScan;
            REQ.Text = "";
            lblStatus.Text = "";
            SetButtons();
        }

        /// <summary>
        /// Repeats the load steps when the form is embedded, so a change to AutoScan is picked up
        /// again at that point.
        /// </summary>
        public override void OnEmbed()
        {
            autoscan = cConfiguration.AutoScan;
            REQ.Text = "";
            lblStatus.Text = "";
            SetButtons();
        }

        #region " Windows Form Designer generated code "

        /// <summary>
        /// The designer container owns Timer1, so disposing it also stops and releases the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: a top panel holds Open File; a bottom panel holds the status label and a
        /// right-docked panel where Stop Scanning and Process Batch overlap; the fill panel holds
        /// the REQ log; the status strip is at the very bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sbStatusBar = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOpenFile = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnStopScan = new System.Windows.Forms.Button();
            this.btnProcessBatch = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.REQ = new System.Windows.Forms.TextBox();
            this.sbStatusBar.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();

            this.sbStatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.sbStatusBar.Location = new System.Drawing.Point(0, 357);
            this.sbStatusBar.Name = "sbStatusBar";
            this.sbStatusBar.Size = new System.Drawing.Size(544, 22);
            this.sbStatusBar.TabIndex = 0;

            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);

            this.Timer1.Interval = 3000;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);

            this.panel1.Controls.Add(this.btnOpenFile);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(544, 39);
            this.panel1.TabIndex = 7;

            this.btnOpenFile.Location = new System.Drawing.Point(8, 8);
            this.btnOpenFile.Name = "btnOpenFile";
            this.btnOpenFile.Size = new System.Drawing.Size(87, 23);
            this.btnOpenFile.TabIndex = 7;
            this.btnOpenFile.Text = "Open File";
            this.btnOpenFile.UseVisualStyleBackColor = true;
            this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);

            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.lblStatus);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 318);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(544, 39);
            this.panel2.TabIndex = 8;

            this.panel3.Controls.Add(this.btnStopScan);
            this.panel3.Controls.Add(this.btnProcessBatch);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(419, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(125, 39);
            this.panel3.TabIndex = 6;

            this.btnStopScan.Location = new System.Drawing.Point(8, 8);
            this.btnStopScan.Name = "btnStopScan";
            this.btnStopScan.Size = new System.Drawing.Size(87, 23);
            this.btnStopScan.TabIndex = 2;
            this.btnStopScan.Text = "Stop Scanning";
            this.btnStopScan.UseVisualStyleBackColor = true;
            this.btnStopScan.Click += new System.EventHandler(this.btnStopScan_Click);

            this.btnProcessBatch.Location = new System.Drawing.Point(8, 8);
            this.btnProcessBatch.Name = "btnProcessBatch";
            this.btnProcessBatch.Size = new System.Drawing.Size(87, 23);
            this.btnProcessBatch.TabIndex = 6;
            this.btnProcessBatch.Text = "Process Batch";
            this.btnProcessBatch.UseVisualStyleBackColor = true;
            this.btnProcessBatch.Click += new System.EventHandler(this.btnProcessBatch_Click);

            this.lblStatus.Location = new System.Drawing.Point(8, 8);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(405, 21);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.panel4.Controls.Add(this.REQ);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 39);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new System.Windows.Forms.Padding(8);
            this.panel4.Size = new System.Drawing.Size(544, 279);
            this.panel4.TabIndex = 9;

            this.REQ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.REQ.Dock = System.Windows.Forms.DockStyle.Fill;
            this.REQ.Location = new System.Drawing.Point(8, 8);
            this.REQ.Multiline = true;
            this.REQ.Name = "REQ";
            this.REQ.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.REQ.Size = new System.Drawing.Size(528, 263);
            this.REQ.TabIndex = 3;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 379);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.sbStatusBar);
            this.Name = "frmImport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TALDETO CC Batch Processing";
            this.sbStatusBar.ResumeLayout(false);
            this.sbStatusBar.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Loads the chosen file into Data and shows it in the log, then switches the form out of
        /// scan mode so the file can be run with Process Batch.
        /// </summary>
        private void btnOpenFile_Click(object sender, EventArgs e)
        {
            String filename = String.Empty;
            using (OpenFileDialog Finder = new OpenFileDialog())
            {
                // FilterIndex is 1-based, so 2 preselects "All Files"; the first entry lists both
                // .REQ and .CSV files.
                Finder.Filter = ".REQ Files (*.REQ)|*.REQ;*.CSV|All Files (*.*)|*.*";
                Finder.FilterIndex = 2;
                Finder.RestoreDirectory = true;
                if (Finder.ShowDialog() == DialogResult.OK)
                {
                    filename = Finder.FileName;
                    Text = "SLIM Batch - " + filename;
                    lblStatus.Text = filename;
                    Data = ReadFileText(filename);
                    Filename = filename;
                    REQ.Text = Data;
                    sbStatusBar.Text = "File " + filename + " Loaded!";
                    // Setting autoscan to "0" makes SetButtons hide Stop Scanning and show Process
                    // Batch. SetButtons disables that button, so it is enabled again afterwards.
                    Invoke((MethodInvoker)(() =>
                    {
                        autoscan = "0";
                        SetButtons();
                        btnProcessBatch.Enabled = true;
                    }));
                }
            }
        }

        /// <summary>
        /// Reads the file as UTF-8. On any failure it shows a message and returns "", and
        /// ProcessFile then skips processing while ProcessData finds no lines.
        /// </summary>
        private string ReadFileText(string filename)
        {
            string filetext = "";
            try
            {
                // Open the file to read from.
                filetext = File.ReadAllText(filename, Encoding.UTF8);
            }
            catch
            {
                MessageBox.Show("Can't open file: " + filename);
            }
            return filetext;
        }

        /// <summary>
        /// Builds the form post for one standard-format line and returns the raw reply text for
        /// parse_results. The credentials come from garrofen, so SiteID and PriceID reflect any
        /// site switch ProcessData made for this line.
        /// </summary>
        private string TaldeToPost(string transtype, string clerk, string invoice, string card, string expdate, string amount, string zip, string address, string authcode, string trackdata, string cvv2)
        {
            string postdata = "";
            string sendemail = "";

            postdata = "transtype=" + transtype.ToUpper();
            postdata = postdata + "&loginname=" + HttpUtility.UrlEncode(garrofen.UserName);
            postdata = postdata + "&clientid=" + HttpUtility.UrlEncode(garrofen.ClientID);
            postdata = postdata + "&siteid=" + HttpUtility.UrlEncode(garrofen.SiteID);
            postdata = postdata + "&priceid=" + HttpUtility.UrlEncode(garrofen.PriceID);
            postdata = postdata + "&password=" + HttpUtility.UrlEncode(garrofen.Password);
            postdata += "&product=GARROFEN";
            postdata += "&version=1.0";

            postdata = postdata + "&address=" + HttpUtility.UrlEncode(address);
            postdata = postdata + "&zip=" + HttpUtility.UrlEncode(zip);
            // A card value starting with "T" in either case is a stored gateway id: "T12345" is
            // sent as gateid=12345, with the prefix removed.
            if (garrofen.VB6Left(card, 1).ToUpper() == "T")
            {
                postdata = postdata + "&gateid=" + HttpUtility.UrlEncode(garrofen.VB6Right(card, card.Length - 1));
            }
            else
            {
                postdata = postdata + "&cardnumber=" + HttpUtility.UrlEncode(card);
            }
            // expdate is MMYY. Month and year are each sent only when the field has at least four
            // characters and that half is not "00": "1225" sends 12 and 25, and "0025" sends only
            // the year.
            if (expdate.Length >= 4 && garrofen.VB6Left(expdate, 2) != "00")
            {
                postdata = postdata + "&expmonth=" + HttpUtility.UrlEncode(garrofen.VB6Left(expdate, 2));
            }
            if (expdate.Length >= 4 && garrofen.VB6Right(expdate, 2) != "00")
            {
                postdata = postdata + "&expyear=" + HttpUtility.UrlEncode(garrofen.VB6Right(expdate, 2));
            }
            postdata = postdata + "&amount=" + HttpUtility.UrlEncode(amount);
            postdata = postdata + "&client_transref=" + HttpUtility.UrlEncode(invoice);
            postdata = postdata + "&authcode=" + HttpUtility.UrlEncode(authcode);
            // These three flags are sent with every post from this method and also from
            // PostGarroFenData.
            postdata += "&allow_duplicates=yes";
            postdata += "&blind_credit=yes";
            postdata += "&extra_credit=yes";
            postdata = postdata + "&trackdata=" + HttpUtility.UrlEncode(trackdata);
            postdata = postdata + "&cvv2=" + HttpUtility.UrlEncode(cvv2);
            // clerkname is left out entirely when empty, while PostGarroFenData always sends it.
            if (clerk != "")
            {
                postdata = postdata + "&clerkname=" + HttpUtility.UrlEncode(clerk);
            }

            sendemail = "";
            // EmailSettings "1" asks for mail only on approval, "2" always; any other value adds
            // no send_email field.
            if (cConfiguration.EmailSettings == "1")
            {
                sendemail = "&send_email=onapproval";
            }
            else if (cConfiguration.EmailSettings == "2")
            {
                sendemail = "&send_email=yes";
            }
            postdata = postdata + sendemail;

            string FileData = "";
            string url = cConfiguration.TaldeTo_Trans_URL + "/soft/cd_terminal_v3.asp";
            HttpPostReply reply = new HttpPostReply();
            // A 60 is passed as the timeout to the shared HTTP helper; its reply text is used
            // without checking any status.
            reply = Utility.HttpPost(url, postdata, 60, Global.getProxy());
            FileData = reply.recvdata;
            // A reply starting with a quote and "B" is rewritten to start with quote and "Y".
            // parse_results, the answer lines and the approved totals, which count only "Y", then
            // treat it as a plain approval.
            if (garrofen.VB6Left(FileData, 2) == "\"B")
            {
                FileData = "\"Y" + garrofen.VB6Right(FileData, FileData.Length - 2);
            }
            return FileData;
        }

        /// <summary>
        /// Decodes a standard-format reply into the shared fields and returns a short answer
        /// string: quote, Y or N, authcode, AVS, quote. Unparsed replies are returned unchanged.
        /// The status letter is the second character, just after the opening quote.
        /// </summary>
        private string parse_results(string sResponse)
        {
            string results = "";
            string[] data = null;
            string srecv_avs = "";
            int len = 0;
            string errbuf = "";
            string[] oldtyperesult = null;
            approved = garrofen.VB6Mid(sResponse, 2, 1);
            SlimID = "0";
            AVS = "";
            cvv2reply = "";
            authcode = "";
            errbuf = "UNKNOWN";
            Regex r;
            // Splits on commas followed by an even number of quotes, so a comma inside a quoted
            // field does not split it.
            r = new System.Text.RegularExpressions.Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            data = r.Split(sResponse);
            for (int i = 0; i < data.Length; i++)
            {
                // Each field loses leading spaces and quotes and trailing quotes, so data[0] of a
                // reply like "Y123456YM" becomes Y123456YM.
                data[i] = data[i].TrimStart(new Char[] { ' ', '"' }); //remove beginning whitespace and "
                data[i] = data[i].TrimEnd(new Char[] { '"' });        //remove ending double quote
            }
            // With fewer than three fields no gateway id can be read. The status becomes U and the
            // raw reply is both the answer and what ProcessData logs.
            if (data.Length < 3)
            {
                approved = "U";
                return sResponse;
            }
            // The third field is the gateway id; "-1" is stored as "0".
            SlimID = data[2];
            if (SlimID == "-1")
            {
                SlimID = "0";
            }
            // For an approval the first field is the status, then the auth code, then one AVS and
            // one CVV letter. For Y123456YM: srecv_avs is 123456YM (length 8), so cvv2reply is M,
            // AVS is Y and authcode is 123456, giving the answer "Y123456Y".
            if (approved == "Y" || approved == "B")
            {
                srecv_avs = garrofen.VB6Mid(data[0], 2);
                len = srecv_avs.Length;
                cvv2reply = garrofen.VB6Right(srecv_avs, 1);
                AVS = garrofen.VB6Mid(srecv_avs, len - 1, 1);
                authcode = garrofen.VB6Left(srecv_avs, len - 2);
                results = "\"Y" + authcode + AVS + "\"";
            }
            else if (approved == "N")
            {
                errbuf = garrofen.VB6Mid(data[0], 2);
                if (errbuf == "") { errbuf = "DECLINED"; }
                AVS = "";
                cvv2reply = "";
                authcode = errbuf;
                if (errbuf.IndexOf(":") > -1)
                {
                    oldtyperesult = errbuf.Split(':');
                    if (oldtyperesult.Length == 2)
                    {
                        authcode = oldtyperesult[0];
                        AVS = garrofen.VB6Mid(oldtyperesult[1], 1, 1);
                        cvv2reply = garrofen.VB6Mid(oldtyperesult[1], 2, 1);
                    }
                }
                results = "\"N" + authcode + AVS + "\"";
            }
            else if (approved == "E")
            {
                errbuf = garrofen.VB6Mid(data[0], 2);
                authcode = errbuf;
                results = "\"N" + authcode + AVS + "\"";
            }
            else
            {
                authcode = sResponse;
                results = sResponse;
            }
            return results;
        }

        /// <summary>
        /// Posts one extended-format record with every input field and fills OutputRecord from the
        /// reply. It returns the raw reply text, which ProcessData shows in the log.
        /// </summary>
        private string PostGarroFenData(GarroFenInput InputRecord, GarroFenOutput OutputRecord)
        {
            string postdata = "";
            string sendemail = "";

            postdata = "transtype=" + InputRecord.transtype.ToUpper();
            postdata = postdata + "&loginname=" + HttpUtility.UrlEncode(garrofen.UserName);
            postdata = postdata + "&clientid=" + HttpUtility.UrlEncode(garrofen.ClientID);
            postdata = postdata + "&siteid=" + HttpUtility.UrlEncode(garrofen.SiteID);
            postdata = postdata + "&priceid=" + HttpUtility.UrlEncode(garrofen.PriceID);
            postdata = postdata + "&password=" + HttpUtility.UrlEncode(garrofen.Password);
            // The product name differs from TaldeToPost's.
            postdata += "&product=TALDETO";
            postdata += "&version=1.0";

            postdata = postdata + "&first_name=" + HttpUtility.UrlEncode(InputRecord.first_name);
            postdata = postdata + "&last_name=" + HttpUtility.UrlEncode(InputRecord.last_name);
            postdata = postdata + "&address=" + HttpUtility.UrlEncode(InputRecord.address);
            postdata = postdata + "&city=" + HttpUtility.UrlEncode(InputRecord.city);
            postdata = postdata + "&state=" + HttpUtility.UrlEncode(InputRecord.state);
            postdata = postdata + "&zip=" + HttpUtility.UrlEncode(InputRecord.zip);
            postdata = postdata + "&country=" + HttpUtility.UrlEncode(InputRecord.country);
            postdata = postdata + "&phone=" + HttpUtility.UrlEncode(InputRecord.phone);
            postdata = postdata + "&email=" + HttpUtility.UrlEncode(InputRecord.email);
            postdata = postdata + "&gateid=" + HttpUtility.UrlEncode(InputRecord.gateid);
            postdata = postdata + "&cardnumber=" + HttpUtility.UrlEncode(InputRecord.cardnumber);
            postdata = postdata + "&cvv2=" + HttpUtility.UrlEncode(InputRecord.cvv2);
            postdata = postdata + "&expmonth=" + HttpUtility.UrlEncode(InputRecord.expmonth);
            postdata = postdata + "&expyear=" + HttpUtility.UrlEncode(InputRecord.expyear);
            postdata = postdata + "&amount=" + HttpUtility.UrlEncode(InputRecord.amount);
            postdata = postdata + "&client_transref=" + HttpUtility.UrlEncode(InputRecord.client_transref);
            postdata = postdata + "&authcode=" + HttpUtility.UrlEncode(InputRecord.authcode);
            postdata += "&allow_duplicates=yes";
            postdata += "&blind_credit=yes";
            postdata += "&extra_credit=yes";
            postdata = postdata + "&cardpresent=" + HttpUtility.UrlEncode(InputRecord.cardpresent);
            postdata = postdata + "&readerpresent=" + HttpUtility.UrlEncode(InputRecord.readerpresent);
            postdata = postdata + "&processortoken=" + HttpUtility.UrlEncode(InputRecord.processortoken);
            postdata = postdata + "&po=" + HttpUtility.UrlEncode(InputRecord.po);
            postdata = postdata + "&salestax=" + HttpUtility.UrlEncode(InputRecord.salestax);
            postdata = postdata + "&salestaxtype=" + HttpUtility.UrlEncode(InputRecord.salestaxtype);
            postdata = postdata + "&installmentcount=" + HttpUtility.UrlEncode(InputRecord.installmentcount);
            postdata = postdata + "&installmentseqno=" + HttpUtility.UrlEncode(InputRecord.installmentseqno);
            postdata = postdata + "&use_pooled=" + HttpUtility.UrlEncode(InputRecord.use_pooled);
            postdata = postdata + "&clerkname=" + HttpUtility.UrlEncode(InputRecord.clerkname);
            postdata = postdata + "&recurring=" + HttpUtility.UrlEncode(InputRecord.recurring);

            sendemail = "";
            if (cConfiguration.EmailSettings == "1")
            {
                sendemail = "&send_email=onapproval";
            }
            else if (cConfiguration.EmailSettings == "2")
            {
                sendemail = "&send_email=yes";
            }
            postdata = postdata + sendemail;

            string FileData = "";
            string string_to_parse = "";
            string url = cConfiguration.TaldeTo_Trans_URL + "/soft/cd_terminal_v3.asp";
            HttpPostReply reply = new HttpPostReply();
            reply = Utility.HttpPost(url, postdata, 60, Global.getProxy());
            FileData = reply.recvdata;
            string_to_parse = FileData;
            // recordid and client_transref are copied before parsing because
            // parse_results_batchformat resets every other output field but not these two.
            OutputRecord.recordid = InputRecord.recordid;
            OutputRecord.client_transref = InputRecord.client_transref;

            // The returned status prefix is not needed here; the decoded values are read from
            // OutputRecord.
            FileData = parse_results_batchformat(FileData, OutputRecord);
            return string_to_parse;
        }

        /// <summary>
        /// Decodes an extended-format reply into OutputRecord and returns Y, N or E, the raw reply
        /// for an unknown status, or the raw reply minus its closing quote when there are fewer
        /// than three fields. Fields are separated by quote-comma-quote, so commas inside fields
        /// never split them.
        /// </summary>
        private string parse_results_batchformat(string sResponse, GarroFenOutput OutputRecord)
        {
            string[] data = null;
            string srecv_avs = "";
            int len = 0;
            string errbuf = "";
            string[] oldtyperesult = null;
            string declineprefix = "";
            string status = "";
            OutputRecord.gateid = "0";
            OutputRecord.cardtype = "";
            OutputRecord.last4 = "";
            OutputRecord.approved = "";
            OutputRecord.authcode = "";
            OutputRecord.declinereason = "";
            OutputRecord.avsreply = "";
            OutputRecord.cvv2reply = "";
            OutputRecord.approvedamt = "";
            OutputRecord.bal = "";
            OutputRecord.corporatecardindicator = "";
            OutputRecord.processortoken = "";
            // The status is read before the reply is trimmed, from the character after the opening
            // quote.
            status = garrofen.VB6Mid(sResponse, 2, 1);
            // Dropping the closing quote leaves the last split element without quotes, since the
            // split removes the inner delimiters.
            if (garrofen.VB6Right(sResponse, 1) == "\"")
            {
                sResponse = garrofen.VB6Left(sResponse, sResponse.Length - 1);
            }
            string[] delimiters = { "\",\"" };
            data = sResponse.Split(delimiters, StringSplitOptions.None);

            //trim each element
            for (int i = 0; i < data.Length - 1; i++)
            {
                // The last element is not touched here; it already lost its closing quote above.
                // The others lose any quotes left inside.
                data[i] = data[i].TrimStart(new Char[] { ' ', '"' }); //remove beginning whitespace and "
                data[i] = data[i].TrimEnd(new Char[] { '"' });        //remove ending double quote
                data[i] = data[i].Replace("\"", "");                  //remove any remaining double quotes                
            }
            AVS = "";
            cvv2reply = "";
            authcode = "";
            errbuf = "";
            // Fewer than three fields leaves the record marked U with reason UNKNOWN, and the
            // reply is returned as it is.
            if (data.Length < 3)
            {
                OutputRecord.approved = "U";
                status = "U";
                OutputRecord.declinereason = "UNKNOWN";
                errbuf = "UNKNOWN";
                return sResponse;
            }
            // Field 3 is the gateway id; "-1" is stored as "0".
            OutputRecord.gateid = data[2];
            if (OutputRecord.gateid == "-1")
            {
                OutputRecord.gateid = "0";
            }
            // Field 4 is dash-separated. With three or more parts, its last part is used as the
            // approved amount and also as the balance.
            if (data.Length > 3)
            {
                oldtyperesult = data[3].Split('-');
                if (oldtyperesult.Length >= 3)
                {
                    OutputRecord.approvedamt = oldtyperesult[oldtyperesult.Length - 1];
                    if (OutputRecord.approvedamt != "")
                    {
                        OutputRecord.approvedamt = string.Format(string.Format("{0:0.00}", OutputRecord.approvedamt));
                    }
                    OutputRecord.bal = oldtyperesult[oldtyperesult.Length - 1];
                    if (OutputRecord.bal != "")
                    {
                        OutputRecord.bal = string.Format(string.Format("{0:0.00}", OutputRecord.bal));
                    }
                }

            }
            // Field 7 is the card type name and field 8 the last four digits; field 12 holds the
            // processor token.
            if (data.Length > 6)
            {
                OutputRecord.cardtype = data[6];
                if (OutputRecord.cardtype.Length > 1)
                {
                    OutputRecord.cardtype = get_cardletter(OutputRecord.cardtype);
                }
            }
            if (data.Length > 7)
            {
                OutputRecord.last4 = data[7];
            }
            if (data.Length > 11)
            {
                OutputRecord.processortoken = data[11];
            }
            // The first field is the status letter, a six-character auth code, then the AVS and
            // CVV letters. For Y123456XM: authcode is 123456, srecv_avs is XM, avsreply is X and
            // cvv2reply is M. Status B is also an approval and marks a corporate card.
            if (status == "Y" || status == "B")
            {
                OutputRecord.approved = "Y";
                srecv_avs = garrofen.VB6Mid(data[0], 8);
                len = srecv_avs.Length;
                OutputRecord.cvv2reply = garrofen.VB6Right(srecv_avs, 1);
                OutputRecord.avsreply = garrofen.VB6Mid(srecv_avs, len - 1, 1);
                OutputRecord.authcode = garrofen.VB6Mid(data[0], 2, 6);
                if (status == "B")
                {
                    OutputRecord.corporatecardindicator = "1";
                }
                declineprefix = "Y";
            }
            else if (status == "N")
            {
                OutputRecord.approved = "N";
                errbuf = data[0];
                errbuf = garrofen.VB6Mid(errbuf, 2);
                if (errbuf == "") { errbuf = "DECLINED"; }
                AVS = "";
                cvv2reply = "";
                OutputRecord.declinereason = errbuf;
                OutputRecord.authcode = errbuf;
                if (errbuf.IndexOf(":") > -1)
                {
                    oldtyperesult = errbuf.Split(':');
                    if (oldtyperesult.Length == 2)
                    {
                        OutputRecord.declinereason = oldtyperesult[0];
                        OutputRecord.avsreply = garrofen.VB6Mid(oldtyperesult[1], 1, 1);
                        OutputRecord.cvv2reply = garrofen.VB6Mid(oldtyperesult[1], 2, 1);
                    }
                }
                declineprefix = "N";
            }
            else if (status == "E")
            {
                OutputRecord.approved = "E";
                errbuf = data[0];
                errbuf = garrofen.VB6Mid(errbuf, 2);
                OutputRecord.declinereason = errbuf;
                OutputRecord.authcode = errbuf;
                declineprefix = "E";
            }
            else
            {
                OutputRecord.approved = "E";
                OutputRecord.declinereason = sResponse;
                declineprefix = sResponse;
            }
            return declineprefix;
        }

        /// <summary>
        /// Maps the gateway's card type name to a single letter. Names are matched exactly, case
        /// included, and anything else gives "?".
        /// </summary>
        private string get_cardletter(string cardname)
        {
            string retval = "";
            switch (cardname)
            {
                case "Visa":
                    retval = "V";
                    break;
                case "MasterCard":
                    retval = "M";
                    break;
                case "American Express":
                    retval = "A";
                    break;
                case "Discover":
                    retval = "D";
                    break;
                case "Diners":
                    retval = "C";
                    break;
                case "PIN Debit":
                    retval = "B";
                    break;
                case "Gift Card":
                    retval = "G";
                    break;
                case "EBT":
                    retval = "T";
                    break;
                case "Paper Check":
                    retval = "X";
                    break;
                case "Electronic Check":
                    retval = "Y";
                    break;
                default:
                    retval = "?";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Asks the gateway to close the current batch for the selected site, with an empty batch
        /// number, and returns the raw reply. ProcessData looks for a &lt;datablock&gt; element in
        /// that reply.
        /// </summary>
        private string TaldeToCloseBatch()
        {
            string postdata = "";
            postdata = "UserName=" + HttpUtility.UrlEncode(garrofen.UserName);
            postdata = postdata + "&Password=" + HttpUtility.UrlEncode(garrofen.Password);
            postdata = postdata + "&SiteID=" + HttpUtility.UrlEncode(garrofen.SiteID);
            postdata += "&BatchNumber=";

            string url = cConfiguration.TaldeTo_Trans_URL + "/wswebservices/transact.asmx/CloseBatch";
            HttpPostReply reply = new HttpPostReply();
            reply = Utility.HttpPost(url, postdata, 60, Global.getProxy());
            return reply.recvdata;
        }

        /// <summary>
        /// Left-pads to two characters: "7" becomes "00007" and then "07"; "12" stays "12". Longer
        /// input keeps only its last two characters.
        /// </summary>
        private string twozeros(string str)
        {
            str = "00" + str;
            str = garrofen.VB6Right(("00" + str), 2);
            return str;
        }

        /// <summary>
        /// Masks a card number for the report: the first six characters, then one X per digit
        /// hidden (between three and six), then the last four. A 16-digit number gives 6+6+4, a
        /// 15-digit one 6+5+4, and anything of ten characters or less is hidden by three Xs. Values
        /// starting with "T" are gateway ids and are shown unchanged.
        /// </summary>
        private string cardxx(string cardnumber)
        {
            string retval = "";
            int adjust = 0;
            if (cardnumber == "") { return ""; }
            if (garrofen.VB6Left(cardnumber, 1).ToUpper() == "T")
            {
                retval = cardnumber;
            }
            else
            {
                adjust = cardnumber.Length - 10;
                if (adjust <= 0) { adjust = 3; }
                if (adjust > 6) { adjust = 6; }
                retval = garrofen.VB6Left(cardnumber, 6) + garrofen.VB6Left("XXXXXX", adjust) + garrofen.VB6Right(cardnumber, 4);
            }
            return retval;
        }

        /// <summary>
        /// Builds one report row: transtype, invoice, amount, masked card, expiry, gateway id, auth
        /// code or reason, and AVS, in columns 6, 10, 8, 16, 4, 9, 20 and 3 wide to match the
        /// headers ProcessData writes. PadLeft and PadRight never cut, so a longer value widens its
        /// row.
        /// </summary>
        private string format_report(string approved, string invoice, string transtype, string amount, string cardnumber, string expdate, string clerk, string zip, string address, string SlimID, string authcode, string AVS)
        {
            string outputline = "";
            outputline = "";
            outputline = outputline + "" + "|" + transtype.PadRight(6) + "|" + invoice.PadRight(10) + "|" + amount.PadLeft(8) + "|" + cardxx(cardnumber).PadRight(16) + "|" + expdate.PadRight(4) + "|" + SlimID.PadRight(9) + "|" + authcode.PadRight(20) + "|" + AVS.PadRight(3) + "|";
            return outputline;
        }

        /// <summary>
        /// Returns only file names, without the folder, so auto_scan joins each one back to the
        /// path. An empty path returns null, and auto_scan treats that as no files.
        /// </summary>
        private string[] ListReqFiles(string path)
        {
            if (path == "") { return null; }
            List<string> files = new List<string>();
            DirectoryInfo d = new DirectoryInfo(path);
            FileInfo[] Files2 = d.GetFiles("*.REQ");
            foreach (System.IO.FileInfo file in Files2)
            {
                files.Add(file.Name);
            }
            return files.ToArray();
        }

        /// <summary>
        /// Deleting only when the file exists avoids errors for files that were never created, such
        /// as the first .ANS or .RPT of a request.
        /// </summary>
        private void DeleteFile(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Processes every .REQ file found, one after another within a single timer tick. Each is
        /// renamed to .HLD before work starts, so a later listing does not return it again.
        /// </summary>
        private void auto_scan(string path)
        {
            string[] files = null;
            files = ListReqFiles(path);
            if (files != null)
            {
                for (int i = 0; i < files.Length; i++)
                { //for each request file
                    string filepath = System.IO.Path.Combine(path, files[i]);
                    ProcessFile(filepath);
                }
            }
        }

        /// <summary>
        /// The .REQ file is renamed to .HLD before any work starts, so the next timer tick does not
        /// pick up the same request again. An old .HLD file is removed first because File.Move
        /// throws when the target exists. The file name (not its folder) is upper-cased before the
        /// extension is replaced, so ".req" is matched too.
        /// </summary>
        private void ProcessFile(string filename)
        {
            string hldfilename = "";
            string searchext = ".REQ";
            hldfilename = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename).ToUpper().Replace(searchext, ".HLD"));
            // A failed delete is ignored here, but File.Move then throws because the .HLD target
            // still exists.
            try
            {
                DeleteFile(hldfilename);
            }
            catch
            {
            }
            File.Move(filename, hldfilename);
            // The text is read from the renamed file, so processing no longer depends on the .REQ
            // name.
            Data = ReadFileText(hldfilename);
            REQ.Text = "Reading: " + filename;
            string outputformat = "";
            // Maps OutputFormat "0" to "7" onto the answer layouts ProcessData uses. Any other
            // value shows a message and returns before the .HLD file is deleted.
            switch (cConfiguration.OutputFormat)
            {
                case "0":
                    outputformat = "";
                    break;
                case "1":
                    outputformat = "Y";
                    break;
                case "2":
                    outputformat = "B";
                    break;
                case "3":
                    outputformat = "L";
                    break;
                case "4":
                    outputformat = "S";
                    break;
                case "5":
                    outputformat = "SL";
                    break;
                case "6":
                    outputformat = "E";
                    break;
                case "7":
                    outputformat = "X";
                    break;
                default:
                    MessageBox.Show("Please select an output option.");
                    return;
            }
            // An empty or unreadable file is not processed, but its .HLD copy is still deleted
            // below.
            if (Data != "")
            {
                // Special XML handler
                if (outputformat == "X")
                {
                    // ReportOption is passed as it is here, while Process Batch doubles it. With
                    // "1" a scan writes the report without opening it, and a manual run writes it
                    // and opens it in Notepad.
                    ProcessXMLData(hldfilename, Convert.ToInt32(cConfiguration.ReportOption));
                }
                else
                {
                    ProcessData(hldfilename, Convert.ToInt32(cConfiguration.ReportOption), cConfiguration.FirstRowFieldNames == "1" ? true : false);
                }
            }
            DeleteFile(hldfilename);
            lblStatus.Text = "Please Select File/Open";
        }

        // Stop Auto Scanning
        private void btnStopScan_Click(object sender, EventArgs e)
        {
            // Stops the timer, and labels Process Batch as Begin Scanning while autoscan is still
            // "1", because clicking it then starts the timer again.
            Timer1.Enabled = false;
            btnProcessBatch.Text = (autoscan == "1" ? "Begin Scanning" : "Process Batch");
            btnStopScan.Visible = false;
            btnProcessBatch.Visible = true;
        }

        // Process the displayed batch
        private void btnProcessBatch_Click(object sender, EventArgs e)
        {
            // In scan mode this button only restarts the timer, and the timer processes the
            // folder.
            if (autoscan == "1")
            {
                btnStopScan.Visible = true;
                btnProcessBatch.Visible = false;
                Timer1.Enabled = true;
                return;
            }
            // SiteID "0" means no site is selected, so nothing is posted.
            if (garrofen.SiteID.Equals("0"))
            {
                FlatDialog.Announcement("Please select a Site ID to use", "Error");
                return;
            }

            btnProcessBatch.Visible = false;
            string outputformat = "";
            // Same mapping as in ProcessFile; only "7" changes the path here, and the others are
            // decided again in ProcessData.
            switch (cConfiguration.OutputFormat)
            {
                case "0":
                    outputformat = "";
                    break;
                case "1":
                    outputformat = "Y";
                    break;
                case "2":
                    outputformat = "B";
                    break;
                case "3":
                    outputformat = "L";
                    break;
                case "4":
                    outputformat = "S";
                    break;
                case "5":
                    outputformat = "SL";
                    break;
                case "6":
                    outputformat = "E";
                    break;
                case "7":
                    outputformat = "X";
                    break;
                default:
                    MessageBox.Show("Please select an output option.");
                    return;
            }
            // Special XML handler
            if (outputformat == "X")
            {
                // Doubling ReportOption turns "1" into mode 2, so the report or answer file is
                // also opened in Notepad after a manual run.
                ProcessXMLData(Filename, Convert.ToInt32(cConfiguration.ReportOption) * 2);
            }
            else
            {
                ProcessData(Filename, Convert.ToInt32(cConfiguration.ReportOption) * 2, cConfiguration.FirstRowFieldNames == "1" ? true : false);
            }
            // The loaded file is only removed when the user confirms; otherwise it stays and the
            // status line keeps its name.
            if (MessageBox.Show("Delete \"" + Filename + "\"?", "Delete \"" + Filename + "\"?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                DeleteFile(Filename);
                lblStatus.Text = "Please Select File/Open";
            }
        }

        // The automated timer event to check for new .req files
        private void Timer1_Tick(System.Object sender, System.EventArgs e)
        {
            // Stop Scanning is disabled while the folder is processed, so it cannot stop the timer
            // halfway through a scan.
            btnStopScan.Enabled = false;
            auto_scan(cConfiguration.ReqPath);
            btnStopScan.Enabled = true;
        }

        // XML handler
        private void ProcessXMLData(string sFile, int iMode)
        {
            string usern = garrofen.UserName;
            string pass = garrofen.Password;
            string path = "";
            string file = "";
            // Splits on the last backslash into folder and name; a path without one leaves both
            // empty.
            int x = sFile.LastIndexOf('\\');
            if (x > -1)
            {
                path = sFile.Substring(0, x);
                file = sFile.Substring(x + 1);
            }
            FileStream fs;
            try
            {
                // Opening the stream first turns an unreadable file into a message and an early
                // return.
                fs = new FileStream(sFile, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening file: " + ex.Message);
                return;
            }
            StreamReader file_reader = new StreamReader(fs);
            string soutxmlwrap = "<responses>";
            string eoutxmlwrap = "</responses>";
            XmlDocument doc = new XmlDocument();
            // With no resolver the loader does not fetch DTDs or other external resources the
            // document refers to.
            doc.XmlResolver = null;
            try
            {
                doc.Load(sFile);
            }
            catch (Exception ex)
            {
                fs.Close();
                MessageBox.Show("Error reading XML: " + ex.Message);
                return;
            }
            XmlElement root = doc.DocumentElement;

            string outfile;
            // A scanned .HLD file is answered in .ANS. A name without .HLD, such as orders.xml
            // opened by hand, becomes ORDERS.XML and then gets .ANS appended.
            outfile = Path.Combine(Path.GetDirectoryName(sFile), Path.GetFileName(sFile).ToUpper().Replace(".HLD", ".ANS"));
            if (outfile.ToUpper().IndexOf(".ANS") < 0)
            {
                outfile = outfile + ".ANS";
            }

            string outfilezzz;
            // Replies go to a .ZZZ file with AutoFlush, which is renamed to .ANS only after the
            // last reply, so the .ANS name never shows a half-written file.
            outfilezzz = Path.Combine(Path.GetDirectoryName(outfile), Path.GetFileName(outfile).ToUpper().Replace(".ANS", ".ZZZ"));
            StreamWriter results_file = new StreamWriter(outfilezzz);
            results_file.AutoFlush = true;
            results_file.WriteLine(soutxmlwrap);

            // The absolute path only matches <request> children of a root <requests> element; any
            // other root gives no nodes and ends in the message below.
            XmlNodeList root_nodes = root.SelectNodes("/requests/request");
            if (root == null)
            {
                MessageBox.Show("Request file contains no requests!"); return;
            }
            int XMLRecordsRead = root_nodes.Count;
            if (XMLRecordsRead < 1)
            {
                fs.Close(); results_file.Close();
                MessageBox.Show("Request file missing <requests> tag!"); return;
            }
            AmRunning = true;
            int records_processed = 0;
            foreach (XmlNode root_node in root_nodes)
            {
                if (root_node != null)
                {
                    // Each request is sent as its own <request> document holding the node's inner
                    // XML.
                    string inxmlwrap = "<request>" + root_node.InnerXml + "</request>";
                    records_processed++;
                    lblStatus.Text = "Processing " + records_processed.ToString() + " of " + XMLRecordsRead.ToString();
                    string response = PostSlimCDXMLData(usern, pass, inxmlwrap);
                    XmlDocument doctemp = new XmlDocument();
                    try
                    {
                        XmlDocument doctemp2 = new XmlDocument();
                        doctemp2.LoadXml("<request>" + root_node.InnerXml + "</request>");
                        // An invoiceno of 00000 or an empty one in the reply is replaced with the
                        // request's client_transref. If the request has no client_transref,
                        // SelectSingleNode returns null, the InnerXml access throws, and the empty
                        // catch leaves the reply unchanged.
                        string senttransref = doctemp2.SelectSingleNode("request/client_transref").InnerXml;
                        XmlNode origvoid = doctemp.SelectSingleNode("reply/invoiceno");
                        response = response.Replace("<invoiceno>00000</invoiceno>", "<invoiceno>" + senttransref + "</invoiceno>");
                        response = response.Replace("<invoiceno></invoiceno>", "<invoiceno>" + senttransref + "</invoiceno>");
                    }
                    catch { }
                    // A reply that is not well-formed XML, such as the empty one when the gateway
                    // can't be reached, is answered with an error reply in its place.
                    try
                    {
                        doctemp.LoadXml(response);
                    }
                    catch (XmlException ex)
                    {
                        doctemp.LoadXml("<reply><response>Error</response><responsecode>2</responsecode><description>Reply is not valid XML: " + Utility.XMLEncode(ex.Message) + "</description></reply>");
                    }
                    // Display retrieved node's value.
                    XmlElement rootReply = doctemp.DocumentElement;

                    // Only the reply root's inner XML is kept, rewrapped as <reply>, so each
                    // answer sits as one line inside <responses>.
                    results_file.WriteLine("<reply>" + rootReply.InnerXml + "</reply>");
                }
                if (AmRunning == false) { break; }
                // Lets the form repaint the progress label and handle clicks between records.
                Application.DoEvents();
            }
            AmRunning = false;
            lblStatus.Text = "Done!   -  " + (records_processed).ToString() + " records processed.";
            results_file.WriteLine(eoutxmlwrap);
            fs.Close();
            fs.Dispose();
            fs = null;
            results_file.Close();
            results_file.Dispose();
            results_file = null;
            // The old .ANS is removed first because File.Move throws when the target exists.
            DeleteFile(outfile);
            File.Move(outfilezzz, outfile);
            if (iMode > 1) { Process.Start("notepad.exe",outfile); }
        }

        // XML Format Tag generation
        private string PostSlimCDXMLData(string sUsername, string sPassword, string sXML)
        {
            // Posts the credentials and the request XML as form fields and returns the raw reply
            // text, which ProcessXMLData expects to be a <reply> document.
            string url = cConfiguration.TaldeTo_Trans_URL + "/wswebservices/transact.asmx/ProcessTransaction";
            HttpPostReply reply = new HttpPostReply();
            string pd = "";
            pd = "&UserName=" + HttpUtility.UrlEncode(sUsername) + "&password=" + HttpUtility.UrlEncode(sPassword) + "&XMLData=" + HttpUtility.UrlEncode(sXML);
            reply = Utility.HttpPost(url, pd, 60, Global.getProxy());
            return reply.recvdata;
        }

        /// <summary>
        /// Runs each line of Data through the gateway and writes the answer file and report. mode 0
        /// writes no report, 1 writes the .RPT file, and 2 or more also opens it in Notepad;
        /// FirstRowFieldNames skips line one. Standard lines use TaldeToPost and parse_results, E
        /// lines use PostGarroFenData and parse_results_batchformat, and BT, ST or SP lines close
        /// the batch. Filename only names the output files.
        /// </summary>
        private void ProcessData(string Filename, int mode, bool FirstRowFieldNames)
        {
            string transcode = "";
            string transtype = "";
            string invoice = "";
            string clerk = "";
            string card = "";
            string expdate = "";
            string amount = "";
            string zip = "";
            string address = "";
            string request_authcode = "";
            string trackdata = "";
            string cvv2 = "";

            int n1 = 0;
            int n2 = 0;
            int n3 = 0;
            int n4 = 0;
            string[] data = null;
            string[] data2 = null;
            string line = "";
            string reply = "";
            double summary_total_sales;
            double summary_total_refunds;
            int summary_total_salescount;
            int summary_total_refundscount;
            double summary_total_approved_sales;
            double summary_total_approved_refunds;
            int summary_total_approved_salescount;
            int summary_total_approved_refundscount;
            double summary_total_declined_sales;
            double summary_total_declined_refunds;
            int summary_total_declined_salescount;
            int summary_total_declined_refundscount;
            double summary_batch_sales;
            double summary_batch_refunds;
            double summary_batch;
            int summary_total_othercount;
            double summary_total_other;
            string outputline;
            string report_line = "";
            string report_approved = "";
            string report_declined = "";
            string report_batch = "";
            string report_testrptheaders = "";
            string report_linelength = "";
            string temp = "";
            string temptok = "";
            string temptoken = "";
            string expmonth = "";
            string expyear = "";
            string cdate = "";
            string ctime = "";
            string errmsgs = "";
            string ReportFile;
            int len;
            int len2;
            string outputformat;
            GarroFenInput taldeto_b = new GarroFenInput();
            GarroFenOutput taldeto_bo = new GarroFenOutput();
            string approveddata = "";
            int i2;
            int site_found = 0;
            string outfile;
            string outfilezzz;
            bool siteid_unsupported = false;
            // Answer layouts: "" writes no answer file, Y one answer per line, B the request line
            // then its answer, L the request line then date, time and answer, S and SL the request
            // line with result columns appended (SL adds date and time), and E pipe-separated
            // GarroFenOutput fields.
            switch (cConfiguration.OutputFormat)
            {
                case "0":
                    outputformat = "";
                    break;
                case "1":
                    outputformat = "Y";
                    break;
                case "2":
                    outputformat = "B";
                    break;
                case "3":
                    outputformat = "L";
                    break;
                case "4":
                    outputformat = "S";
                    break;
                case "5":
                    outputformat = "SL";
                    break;
                case "6":
                    outputformat = "E";
                    break;
                case "7":
                    outputformat = "X";
                    break;
                default:
                    MessageBox.Show("Please select an output option.");
                    return;
            }
            Cursor.Current = Cursors.WaitCursor;
            AmRunning = true;
            REQ.Text = "";
            // Lines are split on CRLF only and blank lines are dropped, so a file using bare LF
            // endings is read as one line.
            data = Data.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries); //Get each line
            outputline = "";
            report_approved = "";
            report_declined = "";
            report_batch = "";
            // The report takes the request name with .RPT in place of .REQ (or .HLD, the name a
            // scanned request is processed under), or gets .RPT appended. The name is upper-cased;
            // its folder is kept as it is.
            ReportFile = Path.Combine(Path.GetDirectoryName(Filename), Path.GetFileName(Filename).ToUpper().Replace(".REQ", ".RPT").Replace(".HLD", ".RPT"));
            if (ReportFile.ToUpper().IndexOf(".RPT") < 0)
            {
                ReportFile = ReportFile + ".RPT";
            }
            // Any report from an earlier run of the same request is removed before a new one is
            // written.
            DeleteFile(ReportFile);
            StreamWriter file_testreport = null;
            StreamWriter file_results = null;
            if (mode > 0)
            {
                file_testreport = new StreamWriter(ReportFile);
                if (file_testreport == null)
                {
                    //Can't write to file!
                    mode = 0;
                }
                else
                {
                    file_testreport.WriteLine("");
                    file_testreport.WriteLine("Batch Processing Report for: " + Filename);
                    file_testreport.WriteLine("Formatted for Landscape printing");
                    file_testreport.WriteLine("");
                    file_testreport.WriteLine("** Run Log for Each Transaction **");
                }
            }
            // Same naming as the report: .REQ or .HLD becomes .ANS; any other name gets .ANS
            // appended.
            outfile = Path.Combine(Path.GetDirectoryName(Filename), Path.GetFileName(Filename).ToUpper().Replace(".REQ", ".ANS").Replace(".HLD", ".ANS"));
            if (outfile.ToUpper().IndexOf(".ANS") < 0)
            {
                outfile = outfile + ".ANS";
            }

            outfilezzz = Path.Combine(Path.GetDirectoryName(outfile), Path.GetFileName(outfile).ToUpper().Replace(".ANS", ".ZZZ"));
            // Answers go to the .ZZZ name and replace the .ANS file only after the loop, so the
            // .ANS is never half written.
            if (outputformat != "")
            {
                file_results = new StreamWriter(outfilezzz);
            }
            else
            {
                //don't write the result file unless ANS_OUTPUT_FORMAT is set
                DeleteFile(outfile);
            }
            // Headers are padded left but rows are padded right, both to the same widths, so the
            // bars line up.
            report_testrptheaders = "";
            report_testrptheaders += "|";
            report_testrptheaders += "Trans".PadLeft(6);
            report_testrptheaders += "|";
            report_testrptheaders += "Invoice".PadLeft(10);
            report_testrptheaders += "|";
            report_testrptheaders += "Amount".PadLeft(8);
            report_testrptheaders += "|";
            report_testrptheaders += "CardNumber".PadLeft(16);
            report_testrptheaders += "|";
            report_testrptheaders += "Exp".PadLeft(4);
            report_testrptheaders += "|";
            report_testrptheaders += "SlimID".PadLeft(9);
            report_testrptheaders += "|";
            report_testrptheaders += "AuthCode/Reason".PadLeft(20);
            report_testrptheaders += "|";
            report_testrptheaders += "AVS".PadLeft(3);
            report_testrptheaders += "|";
            report_linelength = "";
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "------".PadLeft(6);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "----------".PadLeft(10);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "--------".PadLeft(8);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "----------------".PadLeft(16);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "----".PadLeft(4);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "---------".PadLeft(9);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "--------------------".PadLeft(20);
            report_linelength = report_linelength + "|";
            report_linelength = report_linelength + "---".PadLeft(3);
            report_linelength = report_linelength + "|";
            // The report's run log has an extra status column: "|Y/N" here matches the "| " +
            // letter + " " prefix on each row, both four characters wide.
            if (mode > 0)
            {
                file_testreport.WriteLine("|---" + report_linelength);
                file_testreport.WriteLine("|Y/N" + report_testrptheaders);
                file_testreport.WriteLine("|---" + report_linelength);
            }
            summary_total_sales = 0;
            summary_total_refunds = 0;
            summary_total_salescount = 0;
            summary_total_refundscount = 0;
            summary_total_approved_sales = 0;
            summary_total_approved_refunds = 0;
            summary_total_approved_salescount = 0;
            summary_total_approved_refundscount = 0;
            summary_total_declined_sales = 0;
            summary_total_declined_refunds = 0;
            summary_total_declined_salescount = 0;
            summary_total_declined_refundscount = 0;
            summary_batch_sales = 0;
            summary_batch_refunds = 0;
            summary_batch = 0;
            summary_total_othercount = 0;
            summary_total_other = 0;
            // Progress is shown less often for larger files: under 100 lines every line, under
            // 1000 every 10th, under 10000 every 20th, otherwise every 100th.
            len = data.Length; //How many lines
            if (len < 100)
            {
                len2 = 1;
            }
            else if (len < 1000)
            {
                len2 = 10;
            }
            else if (len < 10000)
            {
                len2 = 20;
            }
            else
            {
                len2 = 100;
            }
            int temp_count = 0;
            if (FirstRowFieldNames)
            {
                n1 = 1;
            }
            else
            {
                n1 = 0;
            }
            for (; n1 < len; ++n1)
            {
                line = data[n1];
                n2 = data[n1].Length; // length of line
                if (len2 == 1 || (n1 % len2) == 0)
                {
                    lblStatus.Text = "Processing " + (n1 + 1).ToString() + " of " + len.ToString();
                }
                if (n2 > 0)
                {
                    // B and L echo the request line to the answer file before its answer.
                    if (outputformat == "B" || outputformat == "L")
                    {
                        file_results.WriteLine(data[n1]);
                    }
                    // Date and time are built from parts so each is zero-padded: 9:05:03 on 7
                    // March is written as 09:05:03 with month 03 and day 07.
                    if (outputformat == "L" || outputformat == "S" || outputformat == "SL")
                    {
                        DateTime d = Convert.ToDateTime(DateTime.Now.ToString());
                        string ye = d.Year.ToString();
                        string mo = d.Month.ToString();
                        string da = d.Day.ToString();
                        string ho = d.Hour.ToString();
                        string mi = d.Minute.ToString();
                        string se = d.Second.ToString();
                        cdate = ye + "-" + twozeros(mo) + "-" + twozeros(da);
                        ctime = twozeros(ho) + ":" + twozeros(mi) + ":" + twozeros(se);
                    }
                    // E lines are split on pipes when any pipe is present, otherwise on commas.
                    if (outputformat == "E")
                    {
                        if (data[n1].IndexOf("|") > -1)
                        {
                            data2 = data[n1].Split('|');
                        }
                        else
                        {
                            data2 = data[n1].Split(',');
                        }
                    }
                    else
                    {
                        // Quoted lines are tokenised by hand into nine fields, from transtype to
                        // the ninth column. Positions are 1-based, as VB6Mid is used here. A field
                        // starting with a quote runs to the next quote; any other field runs to
                        // the next comma.
                        if (data[n1].IndexOf("\"") > -1)
                        {
                            n3 = 1;
                            data2 = new string[9];
                            for (i2 = 0; i2 < 9; ++i2)
                            {
                                data2[i2] = "";
                            }
                            i2 = 0;
                            // For C1,"Bob",INV1: C1 ends at the comma at 3; the quote at 4 opens
                            // Bob, which ends at the quote at 8; the comma at 9 is skipped; INV1
                            // runs to the end of the line.
                            while (i2 < 9 && n3 < data[n1].Length)
                            {
                                if (garrofen.VB6Mid(data[n1], n3, 1) == "\"")
                                {
                                    temp = "\"";
                                    ++n3;
                                    temp_count = 0;
                                }
                                else
                                {
                                    temp = ",";
                                    temp_count = 1;
                                }
                                n4 = n3;
                                while (n3 < data[n1].Length && garrofen.VB6Mid(data[n1], n3, 1) != temp) ++n3;
                                if (n3 > n4)
                                {
                                    // The scan stops at the last position without comparing it. An
                                    // unquoted field therefore keeps that last character through
                                    // temp_count 1, and a quoted field drops it as its closing
                                    // quote.
                                    if (n3 == data[n1].Length)
                                    {
                                        temptoken = garrofen.VB6Mid(data[n1], n4, n3 - n4 + temp_count);
                                    }
                                    else
                                    {
                                        temptoken = garrofen.VB6Mid(data[n1], n4, n3 - n4);
                                    }
                                }
                                else
                                {
                                    temptoken = "";
                                }
                                data2[i2] = temptoken;
                                ++i2;
                                ++n3;
                                // After a closing quote the comma that follows is skipped as well,
                                // so the next field starts on its own first character.
                                if (temp == "\"" && garrofen.VB6Mid(data[n1], n3, 1) == ",")
                                {
                                    ++n3;
                                }
                            }
                        }
                        else
                        {
                            data2 = data[n1].Split(',');  // Format = transtype, clerk, invoice, cardnumber, expdate, amount, zip, address, authcode, cvv2
                        }
                    }
                    // All per-line values are cleared so nothing from the previous line carries
                    // into this one.
                    transcode = "";
                    clerk = "";
                    invoice = "";
                    card = "";
                    expdate = "";
                    amount = "";
                    address = "";
                    zip = "";
                    request_authcode = "";
                    cvv2 = "";
                    expmonth = "";
                    expyear = "";
                    trackdata = "";
                    siteid_unsupported = false;
                    reply = "";
                    // The extended format reads up to 32 columns by position into taldeto_b. Every
                    // field is cleared first so an empty column never keeps a value from the
                    // previous line.
                    if (outputformat == "E")
                    {
                        n2 = data2.Length;
                        taldeto_b.recordid = "";
                        taldeto_b.SiteID = "";
                        taldeto_b.first_name = "";
                        taldeto_b.last_name = "";
                        taldeto_b.address = "";
                        taldeto_b.city = "";
                        taldeto_b.state = "";
                        taldeto_b.zip = "";
                        taldeto_b.country = "";
                        taldeto_b.phone = "";
                        taldeto_b.email = "";
                        taldeto_b.clerkname = "";
                        taldeto_b.client_transref = "";
                        taldeto_b.cardpresent = "";
                        taldeto_b.readerpresent = "";
                        taldeto_b.transtype = "";
                        taldeto_b.amount = "";
                        taldeto_b.authcode = "";
                        taldeto_b.gateid = "";
                        taldeto_b.processortoken = "";
                        taldeto_b.cardnumber = "";
                        taldeto_b.expmonth = "";
                        taldeto_b.expyear = "";
                        taldeto_b.cvv2 = "";
                        taldeto_b.corporatecard = "";
                        taldeto_b.po = "";
                        taldeto_b.salestax = "";
                        taldeto_b.salestaxtype = "";
                        taldeto_b.installmentcount = "";
                        taldeto_b.installmentseqno = "";
                        taldeto_b.recurring = "";
                        taldeto_b.use_pooled = "";
                        if (data2 != null)
                        {
                            for (i2 = 0; i2 < data2.Length; ++i2)
                            {
                                temp = data2[i2];
                                switch (i2)
                                {
                                    case 0:
                                        taldeto_b.recordid = temp.Trim();
                                        break;
                                    case 1:
                                        taldeto_b.SiteID = temp.Trim();
                                        break;
                                    case 2:
                                        taldeto_b.first_name = temp.Trim();
                                        break;
                                    case 3:
                                        taldeto_b.last_name = temp.Trim();
                                        break;
                                    case 4:
                                        taldeto_b.address = temp.Trim();
                                        break;
                                    case 5:
                                        taldeto_b.city = temp.Trim();
                                        break;
                                    case 6:
                                        taldeto_b.state = temp.Trim();
                                        break;
                                    case 7:
                                        taldeto_b.zip = temp.Trim();
                                        break;
                                    case 8:
                                        taldeto_b.country = temp.Trim();
                                        break;
                                    case 9:
                                        taldeto_b.phone = temp.Trim();
                                        break;
                                    case 10:
                                        taldeto_b.email = temp.Trim();
                                        break;
                                    case 11:
                                        taldeto_b.clerkname = temp.Trim();
                                        break;
                                    case 12:
                                        taldeto_b.client_transref = temp.Trim();
                                        break;
                                    case 13:
                                        taldeto_b.cardpresent = temp.Trim();
                                        break;
                                    case 14:
                                        taldeto_b.readerpresent = temp.Trim();
                                        break;
                                    case 15:
                                        // Short transaction codes map to gateway types, so C1
                                        // becomes SALE and C5 or CO becomes FORCE. Any other value
                                        // is passed on upper-cased, so a full type name such as
                                        // SALE can be given directly.
                                        transtype = temp.ToUpper();
                                        switch (transtype)
                                        {
                                            case "C1":
                                                transtype = "SALE";
                                                break;
                                            case "C2":
                                                transtype = "VOID";
                                                break;
                                            case "CA":
                                            case "C4":
                                            case "C6":
                                                transtype = "AUTH";
                                                break;
                                            case "CI":
                                                transtype = "INCREMENTAL";
                                                break;
                                            case "C3":
                                                transtype = "CREDIT";
                                                break;
                                            case "C5":
                                            case "CO":
                                                transtype = "FORCE";
                                                break;
                                            case "CL":
                                                transtype = "LOAD";
                                                break;
                                        }
                                        taldeto_b.transtype = transtype.ToUpper();
                                        break;
                                    case 16:
                                        taldeto_b.amount = temp.Trim();
                                        // With DecimalOption "0", an amount without a point is in
                                        // cents: "1234" gives "12.34"; "5" is padded to "0005" and
                                        // gives "00.05"; "" gives "0.00". With any other option a
                                        // missing point gets ".00" appended.
                                        if (cConfiguration.DecimalOption == "0")
                                        {
                                            temptok = temp;
                                            if (temptok.IndexOf(".") == -1)
                                            {
                                                if (temptok.Length <= 2)
                                                {
                                                    temptok = "000" + temptok;
                                                }
                                                taldeto_b.amount = garrofen.VB6Left(temptok, temptok.Length - 2) + "." + garrofen.VB6Right(temptok, 2);
                                            }
                                        }
                                        else
                                        {
                                            temptok = temp;
                                            if (temptok.IndexOf(".") == -1)
                                            {
                                                taldeto_b.amount = temptok + ".00";
                                            }
                                        }
                                        taldeto_b.amount = string.Format(string.Format("{0:0.00}", taldeto_b.amount));
                                        break;
                                    case 17:
                                        taldeto_b.authcode = temp.Trim();
                                        break;
                                    case 18:
                                        taldeto_b.gateid = temp.Trim();
                                        break;
                                    case 19:
                                        taldeto_b.processortoken = temp.Trim();
                                        break;
                                    case 20:
                                        taldeto_b.cardnumber = temp.Trim();
                                        break;
                                    case 21:
                                        // Only the first two characters of the month column and
                                        // the last two of the year column are kept, so "2025"
                                        // becomes "25".
                                        taldeto_b.expmonth = garrofen.VB6Left(temp, 2);
                                        break;
                                    case 22:
                                        taldeto_b.expyear = garrofen.VB6Right(temp, 2);
                                        break;
                                    case 23:
                                        taldeto_b.cvv2 = temp.Trim();
                                        break;
                                    case 24:
                                        taldeto_b.corporatecard = temp.Trim();
                                        break;
                                    case 25:
                                        taldeto_b.po = temp.Trim();
                                        break;
                                    case 26:
                                        taldeto_b.salestax = temp.Trim();
                                        // An empty sales tax is left empty, while a non-empty one
                                        // gets the same decimal handling as the amount.
                                        if (temp != "")
                                        {
                                            if (cConfiguration.DecimalOption == "0")
                                            {
                                                temptok = temp;
                                                if (temptok.IndexOf(".") == -1)
                                                {
                                                    if (temptok.Length <= 2)
                                                    {
                                                        temptok = "000" + temptok;
                                                    }
                                                    taldeto_b.salestax = garrofen.VB6Left(temptok, temptok.Length - 2) + "." + garrofen.VB6Right(temptok, 2);
                                                }
                                            }
                                            else
                                            {
                                                temptok = temp;
                                                if (temptok.IndexOf(".") == -1)
                                                {
                                                    taldeto_b.salestax = temptok + ".00";
                                                }
                                            }
                                        }
                                        taldeto_b.salestax = string.Format(string.Format("{0:0.00}", taldeto_b.salestax));
                                        break;
                                    case 27:
                                        taldeto_b.salestaxtype = temp.Trim();
                                        break;
                                    case 28:
                                        taldeto_b.installmentcount = temp.Trim();
                                        break;
                                    case 29:
                                        taldeto_b.installmentseqno = temp.Trim();
                                        break;
                                    case 30:
                                        taldeto_b.recurring = temp.Trim();
                                        break;
                                    case 31:
                                        taldeto_b.use_pooled = temp.Trim();
                                        break;
                                }
                            }
                        }
                        transtype = taldeto_b.transtype;
                        // LOAD always posts an amount of 0.00.
                        if (transtype == "LOAD") { taldeto_b.amount = "0.00"; }
                        // A supplied auth code turns SALE, AUTH and FORCE into their offline
                        // forms; other types keep theirs.
                        if (taldeto_b.authcode != "")
                        {
                            switch (taldeto_b.transtype)
                            {
                                case "SALE":
                                    taldeto_b.transtype = "OFFLINE";
                                    break;
                                case "AUTH":
                                    taldeto_b.transtype = "OFFLINEAUTH";
                                    break;
                                case "FORCE":
                                    taldeto_b.transtype = "OFFLINEFORCE";
                                    break;
                            }
                        }
                        // The line's SiteID must be the current site or one in
                        // garrofen.siteid_list. A match from the list switches garrofen.SiteID and
                        // PriceID, and nothing in this form switches them back, so later lines and
                        // posts use them too.
                        int fr = 0;
                        site_found = 0;
                        if (taldeto_b.SiteID == garrofen.SiteID)
                        {
                            site_found = 1;
                        }
                        else
                        {
                            for (fr = 0; fr < garrofen.siteid_list.Count; fr++)
                            {
                                if (taldeto_b.SiteID == garrofen.siteid_list[fr])
                                {
                                    garrofen.SiteID = taldeto_b.SiteID;
                                    garrofen.PriceID = garrofen.priceid_list[fr];
                                    site_found = 1;
                                    break;
                                }
                            }
                        }
                        // An unknown site is answered without posting. The synthetic reply parses
                        // to approved E, gateway id 0 and declinereason *SITE_NOT_FOUND; the parse
                        // clears the values set just before it. reply becomes the returned status,
                        // E.
                        if (site_found == 0)
                        {
                            taldeto_bo.approved = "E";
                            taldeto_bo.declinereason = "SiteID not found";
                            taldeto_bo.authcode = taldeto_bo.declinereason;
                            reply = "\"E*SITE_NOT_FOUND\",\"XXX\",\"0\",\"0\"";
                            taldeto_bo.recordid = taldeto_b.recordid;
                            taldeto_bo.client_transref = taldeto_b.client_transref;
                            reply = parse_results_batchformat(reply, taldeto_bo);
                            if (autoscan == "0")
                            {
                                MessageBox.Show("Site not found:" + taldeto_b.SiteID);
                            }
                        }
                        else
                        {
                            reply = PostGarroFenData(taldeto_b, taldeto_bo);
                        }
                        approved = taldeto_bo.approved;
                        invoice = taldeto_b.client_transref;
                        // A positive approved amount from the reply replaces the requested one in
                        // the log and totals, so a partial approval is counted at the amount
                        // approved.
                        if (taldeto_bo.approvedamt != "" && garrofen.SafeDouble("0" + taldeto_bo.approvedamt) > 0)
                        {
                            amount = taldeto_bo.approvedamt;
                        }
                        else
                        {
                            amount = taldeto_b.amount;
                        }
                        card = taldeto_b.cardnumber;
                        // Without a card number, the stored gateway id is shown with the "T"
                        // prefix, as TaldeToPost expects.
                        if (card == "" && taldeto_b.gateid != "")
                        {
                            card = "T" + taldeto_b.gateid;
                        }
                        // Month and year are rebuilt as MMYY for the report: month "1" and year
                        // "25" give "0125".
                        expdate = garrofen.VB6Right("00" + taldeto_b.expmonth, 2) + garrofen.VB6Right("00" + taldeto_b.expyear, 2);
                        clerk = taldeto_b.clerkname;
                        zip = taldeto_b.zip;
                        address = taldeto_b.address;
                        SlimID = taldeto_bo.gateid;
                        authcode = taldeto_bo.authcode;
                        // For anything not approved, the reason is shown in the AuthCode/Reason
                        // column instead of the code.
                        if (approved != "Y")
                        {
                            authcode = taldeto_bo.declinereason;
                        }
                        AVS = taldeto_bo.avsreply;
                    }
                    else
                    {
                        // Standard columns: transtype, clerk, invoice, card, expdate, amount, zip,
                        // address, authcode, cvv2. Missing trailing columns stay empty.
                        n2 = data2.Length;
                        if (n2 > 0)
                        {
                            transcode = data2[0].ToUpper();
                        }

                        if (n2 > 1)
                        {
                            clerk = data2[1];
                        }

                        if (n2 > 2)
                        {
                            invoice = data2[2];
                        }

                        if (n2 > 3)
                        {
                            card = data2[3];
                        }

                        if (n2 > 4)
                        {
                            expdate = data2[4];
                        }

                        if (n2 > 5)
                        {
                            amount = data2[5];
                        }

                        if (n2 > 6)
                        {
                            zip = data2[6];
                        }

                        if (n2 > 7)
                        {
                            address = data2[7];
                        }

                        if (n2 > 8)
                        {
                            request_authcode = data2[8];
                        }

                        if (n2 > 9)
                        {
                            cvv2 = data2[9];
                        }

                        // The same cents rule as the extended format: with DecimalOption "0",
                        // "250" becomes "2.50".
                        if (cConfiguration.DecimalOption == "0")
                        {
                            temptok = amount;
                            if (temptok.IndexOf(".") == -1)
                            {
                                if (temptok.Length <= 2)
                                {
                                    temptok = "000" + temptok;
                                }
                                amount = garrofen.VB6Left(temptok, temptok.Length - 2) + "." + garrofen.VB6Right(temptok, 2);
                            }
                        }
                        else
                        {
                            temptok = amount;
                            if (temptok.IndexOf(".") == -1)
                            {
                                amount = temptok + ".00";
                            }
                        }
                        // With ExpDateFormat "0", an expdate like "1225" splits into month 12 and
                        // year 25. When the field is longer and ends in "?", the text after the
                        // first four characters is card track data. Other formats keep the field
                        // as it is.
                        if (cConfiguration.ExpDateFormat == "0")
                        {
                            if (expdate.Length >= 4)
                            {
                                if (expdate != "0000")
                                {
                                    trackdata = "";
                                    expmonth = garrofen.VB6Left(expdate, 2);
                                    expyear = garrofen.VB6Mid(expdate, 3, 2);
                                    if ((expdate.Length > 4) && garrofen.VB6Right(expdate, 1) == "?")
                                    {
                                        trackdata = garrofen.VB6Right(expdate, expdate.Length - 4);
                                    }
                                }
                            }
                            expdate = expmonth + expyear + trackdata;
                        }

                        temptok = "";
                        // A clerk value starting with "~" selects the site instead of naming a
                        // clerk: "~123" switches to site 123 when it is the current site or in the
                        // site list, and the clerk is sent empty.
                        if (garrofen.VB6Left(clerk, 1) == "~")
                        {
                            site_found = 0;
                            temptok = clerk.Replace("~", "");
                            clerk = "";
                            if (temptok == garrofen.SiteID)
                            {
                                site_found = 1;
                            }
                            else if (temptok != "")
                            {
                                for (int fr = 0; fr < garrofen.siteid_list.Count; fr++)
                                {
                                    if (temptok == garrofen.siteid_list[fr])
                                    {
                                        garrofen.SiteID = temptok;
                                        garrofen.PriceID = garrofen.priceid_list[fr];
                                        site_found = 1;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            site_found = 1;
                        }
                        // An unknown site is answered N in the layout's own form, logged with its
                        // line number, and shown in the log box. The line is not posted and is
                        // left out of the totals.
                        if (site_found == 0) // 1=site found, 0=site not in list
                        {
                            if (autoscan == "0")
                            {
                                MessageBox.Show("Site not found:" + temptok);
                            }
                            if (outputformat == "Y" || outputformat == "B")
                            {
                                file_results.WriteLine("\"N\"");
                            }
                            else if (outputformat == "L")
                            {
                                file_results.WriteLine("\"" + cdate + "\",\"" + ctime + "\",\"N\"");
                            }
                            else if (outputformat == "S")
                            {
                                file_results.WriteLine(data[n1] + ",\"0\",\"N\",\"\",\"SITE_NOT_FOUND:" + temptok + "\",\" \",\" \"");
                            }
                            else if (outputformat == "SL")
                            {
                                file_results.WriteLine(data[n1] + ",\"0\",\"N\",\"\",\"SITE_NOT_FOUND:" + temptok + "\",\" \",\" \",\"" + cdate + "\",\"" + ctime + "\"");
                            }
                            if (errmsgs != "") { errmsgs = errmsgs + "\r\n"; }
                            errmsgs = errmsgs + "Unsupported siteid, line " + (n1 + 1).ToString() + ", siteid:" + temptok;
                            reply = "\"NSITE_NOT_FOUND:" + temptok + "\"";
                            outputline = REQ.Text + line + "\r\n" + reply + "\r\n";
                            // The log box keeps only the last 65535 characters, so the newest
                            // lines stay visible on long runs.
                            if (outputline.Length > 65535)
                            {
                                REQ.Text = garrofen.VB6Right(outputline, 65535);
                            }
                            else
                            {
                                REQ.Text = outputline;
                            }
                            REQ.SelectAll();
                            siteid_unsupported = true;
                        }
                        else
                        {
                            transtype = "";
                            // Standard transaction codes map to gateway types; an unknown code
                            // leaves transtype empty, and the line gets an error answer below.
                            if (transcode == "C1")
                            {
                                transtype = "SALE";
                                // A ninth field makes the sale offline. That field is passed to
                                // TaldeToPost in its authcode position.
                                if (request_authcode != "")
                                {
                                    transtype = "OFFLINE";
                                }
                            }
                            else if (transcode == "C2")
                            {
                                transtype = "VOID";
                            }
                            else if (transcode == "CA" || transcode == "C4" || transcode == "C6")
                            {
                                transtype = "AUTH";
                                if (request_authcode != "")
                                {
                                    transtype = "OFFLINEAUTH";
                                }
                            }
                            else if (transcode == "CI")
                            {
                                transtype = "INCREMENTAL";
                            }
                            else if (transcode == "C3")
                            {
                                transtype = "CREDIT";
                            }
                            else if (transcode == "C5" || transcode == "CO")
                            {
                                transtype = "FORCE";
                                // A FORCE line with no auth code and no address takes its zip
                                // column as the auth code: for C5,clerk,inv,card,1225,10.00,ABC123
                                // the code ABC123 is sent and the type becomes OFFLINEFORCE.
                                if (request_authcode == "" && address == "" && zip != "")
                                {
                                    request_authcode = zip;
                                    zip = "";
                                }
                                if (request_authcode != "")
                                {
                                    transtype = "OFFLINEFORCE";
                                }
                            }
                            else if (transcode == "CL")
                            {
                                // LOAD always posts 0.00, whatever amount the line gives.
                                transtype = "LOAD";
                                amount = "0.00";
                            }
                            // Track data after the four expiry digits, ending in "?", is
                            // normalised. Data starting with "B" gets a leading "%"; data starting
                            // with neither "%" nor ";" gets a leading ";" and a trailing "?" when
                            // missing. expdate keeps only its first four characters.
                            if ((expdate.Length > 4) && garrofen.VB6Right(expdate, 1) == "?")
                            {
                                trackdata = garrofen.VB6Right(expdate, expdate.Length - 4);
                                if (garrofen.VB6Left(trackdata, 1) == "B")
                                {
                                    trackdata = "%" + trackdata;
                                }
                                else if (garrofen.VB6Left(trackdata, 1) != "%" && garrofen.VB6Left(trackdata, 1) != ";")
                                {
                                    trackdata = ";" + trackdata;
                                    if (garrofen.VB6Right(trackdata, 1) != "?")
                                    {
                                        trackdata = trackdata + "?";
                                    }
                                }
                                expdate = garrofen.VB6Left(expdate, 4);
                            }
                            if (siteid_unsupported == false && transtype != "")
                            {
                                reply = TaldeToPost(transtype, clerk, invoice, card, expdate, string.Format(string.Format("{0:0.00}", amount)), zip, address, request_authcode, trackdata, cvv2);
                                approveddata = parse_results(reply);
                            }
                            else if (transcode == "" || (transcode != "BT" && transcode != "ST" && transcode != "SP"))
                            {
                                if (reply == "")
                                {
                                    reply = "\"E*UNKNOWN_TRANSTYPE\",\"XXX\",\"0\",\"0\"";
                                }
                                approveddata = parse_results(reply);
                            }
                        }
                    }
                }
                if (siteid_unsupported == false)
                {
                    // This holds for every line except BT, ST and SP with no mapped type; E lines
                    // always pass because transcode stays empty for them.
                    if (transtype != "" || transcode == "" || (transcode != "BT" && transcode != "ST" && transcode != "SP"))
                    {
                        if (outputformat == "Y" || outputformat == "B")
                        {
                            file_results.WriteLine(approveddata);
                        }
                        else if (outputformat == "L")
                        {
                            file_results.WriteLine("\"" + cdate + "\",\"" + ctime + "\"," + approveddata);
                        }
                        else if (outputformat == "S" || outputformat == "SL")
                        {
                            // For S and SL a non-approval moves the reason out of the authcode
                            // column into the reason column. It is moved back after writing,
                            // because the report below prints it from authcode.
                            if (approved == "Y" || approved == "B") { errmsg = ""; }
                            else
                            {
                                errmsg = authcode;
                                authcode = "";
                            }
                            if (outputformat == "S")
                            {
                                file_results.WriteLine(data[n1] + ",\"" + SlimID + "\",\"" + approved + "\",\"" + authcode + "\",\"" + errmsg + "\",\"" + AVS + "\",\"" + cvv2reply + "\"");
                            }
                            else if (outputformat == "SL")
                            {
                                file_results.WriteLine(data[n1] + ",\"" + SlimID + "\",\"" + approved + "\",\"" + authcode + "\",\"" + errmsg + "\",\"" + AVS + "\",\"" + cvv2reply + "\",\"" + cdate + "\",\"" + ctime + "\"");
                            }
                            if (approved != "Y" && approved != "B")
                            {
                                authcode = errmsg;
                                errmsg = "";
                            }
                        }
                        else if (outputformat == "E")
                        {
                            // E answers list the GarroFenOutput fields in order, separated by
                            // pipes, with no quoting.
                            file_results.WriteLine(taldeto_bo.recordid + "|" + taldeto_bo.gateid + "|" + taldeto_bo.cardtype + "|" + taldeto_bo.last4 + "|" + taldeto_bo.approved + "|" + taldeto_bo.authcode + "|" + taldeto_bo.declinereason + "|" + taldeto_bo.avsreply + "|" + taldeto_bo.cvv2reply + "|" + taldeto_bo.approvedamt + "|" + taldeto_bo.bal + "|" + taldeto_bo.corporatecardindicator + "|" + taldeto_bo.client_transref + "|" + taldeto_bo.processortoken);
                        }
                        // Counts approvals since the last batch close; the close resets it.
                        if (approved == "Y" || approved == "B")
                        {
                            temp_count++;
                        }
                        report_line = format_report(approved, invoice, transtype, amount, card, expdate, clerk, zip, address, SlimID, authcode, AVS);
                        // SALE, OFFLINE, FORCE and OFFLINEFORCE count as sales and CREDIT and VOID
                        // as refunds; anything else, such as AUTH or LOAD, goes under Other. Only
                        // "Y" counts as approved, and approved sales and refunds also build the
                        // running batch total.
                        if (transtype.ToUpper() == "SALE" || transtype.ToUpper() == "OFFLINE" || transtype.ToUpper() == "FORCE" || transtype.ToUpper() == "OFFLINEFORCE")
                        {
                            summary_total_sales += garrofen.SafeDouble("0" + amount);
                            summary_total_salescount++;
                            if (approved == "Y")
                            {
                                summary_total_approved_sales += garrofen.SafeDouble("0" + amount);
                                summary_total_approved_salescount++;
                                summary_batch_sales += garrofen.SafeDouble("0" + amount);
                            }
                            else
                            {
                                summary_total_declined_sales += garrofen.SafeDouble("0" + amount);
                                summary_total_declined_salescount++;
                            }
                        }
                        else if (transtype.ToUpper() == "CREDIT" || transtype.ToUpper() == "VOID")
                        {
                            summary_total_refunds += garrofen.SafeDouble("0" + amount);
                            summary_total_refundscount++;
                            if (approved == "Y")
                            {
                                summary_total_approved_refunds += garrofen.SafeDouble("0" + amount);
                                summary_total_approved_refundscount++;
                                summary_batch_refunds += garrofen.SafeDouble("0" + amount);
                            }
                            else
                            {
                                summary_total_declined_refunds += garrofen.SafeDouble("0" + amount);
                                summary_total_declined_refundscount++;
                            }
                        }
                        else
                        {
                            summary_total_other += garrofen.SafeDouble("0" + amount);
                            summary_total_othercount++;
                        }
                        outputline = REQ.Text + line + "\r\n" + reply + "\r\n";
                        if (outputline.Length > 65535)
                        {
                            REQ.Text = garrofen.VB6Right(outputline, 65535);
                        }
                        else
                        {
                            REQ.Text = outputline;
                        }
                        REQ.SelectAll();
                        // Rows are kept for the Declined and Approved listings at the end of the
                        // report; anything not "Y" goes to Declined.
                        if (approved == "Y")
                        {
                            if (report_approved != "") { report_approved = report_approved + "\r\n"; }
                            report_approved = report_approved + report_line;
                        }
                        else
                        {
                            if (report_declined != "") { report_declined = report_declined + "\r\n"; }
                            report_declined = report_declined + report_line;
                        }
                        if (mode > 0)
                        {
                            file_testreport.WriteLine("| " + approved + " " + report_line);
                        }
                    }
                    else if (transcode == "BT" || transcode == "ST" || transcode == "SP")
                    {
                        // A batch-close line closes the current batch. The step shown after
                        // <datablock> in the reply is one-based, so n3 + 1 starts the text just
                        // after the tag, and one trailing character that sorts before a space is
                        // dropped.
                        reply = TaldeToCloseBatch();
                        temp_count = 0;
                        approved = "N";
                        report_line = format_report(approved, "", "BATCH", summary_batch.ToString("C"), "", "", "", "", "", "", reply, "");
                        n3 = reply.ToLower().IndexOf("<datablock>");
                        if (n3 > -1)
                        {
                            n3 += "<datablock>".Length;
                            n4 = reply.ToLower().IndexOf("</datablock>");
                            if (n4 > -1)
                            {
                                reply = garrofen.VB6Mid(reply, n3 + 1, n4 - n3);
                                if (string.Compare(garrofen.VB6Right(reply, 1), " ") < 0)
                                {
                                    reply = garrofen.VB6Left(reply, reply.Length - 1);
                                }
                            }
                            // The first character of the datablock is the status and the rest
                            // after a separator is the message: "Y Batch closed" gives Y and
                            // "Batch closed". Without a datablock, approved stays "N".
                            approved = garrofen.VB6Left(reply, 1);
                            authcode = garrofen.VB6Right(reply, reply.Length - 2);
                        }

                        if (outputformat == "Y" || outputformat == "B")
                        {
                            file_results.WriteLine("\"" + approved + "\"");
                        }
                        else if (outputformat == "L")
                        {
                            file_results.WriteLine("\"" + cdate + "\",\"" + ctime + "\",\"" + approved + "\"");
                        }
                        else if (outputformat == "S")
                        {
                            file_results.WriteLine(data[n1] + ",\"" + (0).ToString() + "\",\"" + approved + "\",\"\",\"\",\"\",\"\"");
                        }
                        else if (outputformat == "SL")
                        {
                            file_results.WriteLine(data[n1] + ",\"" + (0).ToString() + "\",\"" + approved + "\",\"\",\"\",\"\",\"\",\"" + cdate + "\",\"" + ctime + "\"");
                        }

                        // The batch row shows approved sales minus approved refunds since the
                        // previous close, for example 500.00 - 50.00 = 450.00, and the running
                        // sums then restart at zero.
                        summary_batch = summary_batch_sales - summary_batch_refunds;
                        report_line = format_report(approved, "", "BATCH", summary_batch.ToString("C"), "", "", "", "", "", "", authcode, "");
                        if (mode > 0)
                        {
                            file_testreport.WriteLine("| " + approved + " " + report_line);
                        }
                        if (report_batch != "") { report_batch = report_batch + "\r\n"; }
                        report_batch = report_batch + report_line;
                        summary_batch_sales = 0;
                        summary_batch_refunds = 0;
                        summary_batch = 0;
                        outputline = REQ.Text + line + "\r\n" + reply + "\r\n";
                        REQ.Text = outputline;
                        REQ.SelectAll();
                    }
                }
                else
                {
                    // This branch handles rows whose site id was not supported. Their one answer
                    // line was written where the site was found missing.
                    if (errmsgs != "") { errmsgs = errmsgs + "\r\n"; }
                    // Rows with an unknown site are listed under Error Information and logged in
                    // the report with status E.
                    errmsgs = errmsgs + "Unsupported transaction, line " + (n1 + 1).ToString() + ", type:" + transcode;
                    if (mode > 0)
                    {
                        file_testreport.WriteLine("| E " + format_report("E", "", "ttype", amount, "", "", "", "", "", "", "Error: Unsupported", ""));
                    }
                }
                // Checked after each line so a run stops between records, never in the middle of
                // one.
                if (AmRunning == false) { break; }
                Application.DoEvents();
            }
            AmRunning = false;
            // The count shown is every line read, minus the header row when there is one; batch
            // and rejected lines are included.
            if (FirstRowFieldNames)
            {
                --len;
            }
            lblStatus.Text = "Done!   -  " + (len).ToString() + " records processed.";
            // The finished .ZZZ file replaces any older .ANS. The old file is deleted first
            // because File.Move throws when the target exists.
            if (outputformat != "")
            {
                file_results.Close();
                DeleteFile(outfile);
                File.Move(outfilezzz, outfile);
            }
            // The report ends with the error log, the Declined, Approved and Batch listings, and
            // the totals, in that order.
            if (mode > 0)
            {
                file_testreport.WriteLine("|---" + report_linelength);
                if (errmsgs != "")
                {
                    file_testreport.WriteLine("");
                    file_testreport.WriteLine("");
                    file_testreport.WriteLine("** Error Information **");
                    file_testreport.WriteLine(errmsgs);
                }
                file_testreport.WriteLine("");
                file_testreport.WriteLine("");
                file_testreport.WriteLine("** Declined Listing **");
                file_testreport.WriteLine(report_linelength);
                file_testreport.WriteLine(report_testrptheaders);
                file_testreport.WriteLine(report_linelength);
                if (report_declined != "")
                {
                    file_testreport.WriteLine(report_declined);
                }
                file_testreport.WriteLine(report_linelength);

                file_testreport.WriteLine("");
                file_testreport.WriteLine("");
                file_testreport.WriteLine("** Approved Listing **");
                file_testreport.WriteLine(report_linelength);
                file_testreport.WriteLine(report_testrptheaders);
                file_testreport.WriteLine(report_linelength);
                if (report_approved != "")
                {
                    file_testreport.WriteLine(report_approved);
                }
                file_testreport.WriteLine(report_linelength);

                file_testreport.WriteLine("");
                file_testreport.WriteLine("");
                file_testreport.WriteLine("** Batch Listing **");
                file_testreport.WriteLine(report_linelength);
                file_testreport.WriteLine(report_testrptheaders);
                file_testreport.WriteLine(report_linelength);
                if (report_batch != "")
                {
                    file_testreport.WriteLine(report_batch);
                }
                file_testreport.WriteLine(report_linelength);

                file_testreport.WriteLine("");
                file_testreport.WriteLine("");
                file_testreport.WriteLine("** Processing Totals **");
                file_testreport.WriteLine("");
                file_testreport.WriteLine("  Total Attempted Sales: " + summary_total_salescount.ToString().PadLeft(5) + "  For: " + summary_total_sales.ToString("C"));
                file_testreport.WriteLine("Total Attempted Refunds: " + summary_total_refundscount.ToString().PadLeft(5) + "  For: " + summary_total_refunds.ToString("C"));
                file_testreport.WriteLine("");
                file_testreport.WriteLine("         Approved Sales: " + summary_total_approved_salescount.ToString().PadLeft(5) + "  For: " + summary_total_approved_sales.ToString("C"));
                file_testreport.WriteLine("       Approved Refunds: " + summary_total_approved_refundscount.ToString().PadLeft(5) + "  For: " + summary_total_approved_refunds.ToString("C"));
                // The net count adds approved sales and refunds, while the net amount subtracts
                // refunds from sales.
                file_testreport.WriteLine("           Net Approved: " + (summary_total_approved_salescount + summary_total_approved_refundscount).ToString().PadLeft(5) + "  For: " + (summary_total_approved_sales - summary_total_approved_refunds).ToString("C"));
                file_testreport.WriteLine("");
                file_testreport.WriteLine("         Declined Sales: " + summary_total_declined_salescount.ToString().PadLeft(5) + "  For: " + summary_total_declined_sales.ToString("C"));
                file_testreport.WriteLine("       Declined Refunds: " + summary_total_declined_refundscount.ToString().PadLeft(5) + "  For: " + summary_total_declined_refunds.ToString("C"));
                file_testreport.WriteLine("");
                file_testreport.WriteLine("     Other Transactions: " + summary_total_othercount.ToString().PadLeft(5) + "  For: " + summary_total_other.ToString("C"));
                file_testreport.WriteLine("");
                file_testreport.Close();
                // Mode 2 and above opens the report in Notepad once it is closed and complete.
                if (mode > 1)
                {
                    Process.Start("notepad.exe", ReportFile);
                }
            }
            REQ.Enabled = true;
            Cursor.Current = Cursors.Default;
        }
    }
}
