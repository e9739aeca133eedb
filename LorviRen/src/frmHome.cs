/*
 * The home screen shows the program name, version and logged-in user. It also shows the user's
 * non-blank message lines from Global.UserSettings, refreshed on every embed. Its one button moves
 * to the import screen, first recording this screen as the one to return to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// The home screen (double-click on the icon): the program's name and version, the logged-in
    /// user and the message lines the gateway has for the user, and a button to the import
    /// screen.
    /// </summary>
    public class frmHome : frmEmbeddableForm
    {
        #region Windows Designer
        private Label lblTitle;
        private Label lblVersion;
        private Label lblUser;
        private Label lblMessages;
        private Panel pnlContinue;
        private Button btnImport;

        public frmHome(cGlobal global)
        {
            this.InitializeComponent();
            this.Global = global;
            // Resize_Form_Controls centres btnImport within pnlContinue, its parent.
            this.centered_controls.Add("BTNIMPORT");
            Initialize_Form_Resizing_Controls(this.Controls);
        }
        #endregion

        public override void OnEmbed()
        {
            // A null name or version shows as a blank label.
            lblTitle.Text = Global.ProgramName ?? "";
            lblVersion.Text = Global.ProgramVersion ?? "";
            // With no username, the line stays empty instead of showing "Logged in as ".
            lblUser.Text = string.IsNullOrEmpty(garrofen.UserName) ? "" : "Logged in as " + garrofen.UserName;

            string messages = "";
            // Blank or whitespace lines are skipped and the others are trimmed, so "A", "", " B "
            // gives "A" and "B" on two lines.
            foreach (string line in new string[] { Global.UserSettings.messageline1, Global.UserSettings.messageline2, Global.UserSettings.messageline3, Global.UserSettings.messageline4, Global.UserSettings.messageline5 })
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    messages += line.Trim() + Environment.NewLine;
                }
            }
            lblMessages.Text = messages;
        }

        #region Events
        private void btnImport_Click(object sender, EventArgs e)
        {
            // Records this screen in Previous_Embedded_Form_Name, the name that frmDlgOptions'
            // buttons return to.
            Global.Previous_Embedded_Form_Name = Global.Current_Embedded_Form_Name;
            Global.ShowForm("FRMIMPORT");
        }

        private void frmHome_Resize(object sender, EventArgs e)
        {
            // Passing false only re-centres the button; fonts keep their current size.
            Resize_Form_Controls(false);
        }
        #endregion

        #region Designer generated code
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblMessages = new System.Windows.Forms.Label();
            this.pnlContinue = new System.Windows.Forms.Panel();
            this.btnImport = new System.Windows.Forms.Button();
            this.pnlContinue.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(778, 50);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // lblVersion
            // 
            this.lblVersion.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(778, 20);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblUser
            // 
            this.lblUser.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(778, 30);
            this.lblUser.TabIndex = 2;
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMessages
            // 
            this.lblMessages.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMessages.Name = "lblMessages";
            this.lblMessages.Padding = new System.Windows.Forms.Padding(20, 10, 20, 10);
            this.lblMessages.Size = new System.Drawing.Size(778, 110);
            this.lblMessages.TabIndex = 3;
            this.lblMessages.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlContinue
            // 
            this.pnlContinue.Controls.Add(this.btnImport);
            this.pnlContinue.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlContinue.Name = "pnlContinue";
            this.pnlContinue.Size = new System.Drawing.Size(778, 40);
            this.pnlContinue.TabIndex = 4;
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(341, 6);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(96, 27);
            this.btnImport.TabIndex = 0;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // frmHome
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 462);
            this.Controls.Add(this.pnlContinue);
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Name = "frmHome";
            this.Text = "frmHome";
            this.Resize += new System.EventHandler(this.frmHome_Resize);
            this.pnlContinue.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
