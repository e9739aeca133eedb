/*
 * Shows an about page whose title and version are read from the running assembly's file version
 * info and whose description comes from the shared global object, with an OK button that goes back
 * to the previously embedded form. The constructor builds the controls, fills the labels,
 * registers the button for centering and then sets up resize handling, which the Resize event
 * drives afterward.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace LorviRen
{
    public class frmAbout : frmEmbeddableForm
    {
        #region Windows Designer
        private IContainer components = null;
        private Panel pnlControls;
        private PictureBox picThumb;
        private Label lblFontLarger;
        private Label lblFontSmaller;
        private Panel pnlWorkSpace;
        private Label lblCopyright;
        private Panel pnlContinue;
        private Button btnContinue;
        private Panel pnlSpacer03;
        private Label lblContact05;
        private Label lblContact04;
        private Label lblContact03;
        private Label lblContact02;
        private Label lblContact01;
        private Panel pnlSpacer02;
        private Label lblDescription;
        private Panel pnlSpacer01;
        private Label lblVersion;
        private Label lblTitle;
        private Panel panel2;

        public frmAbout(cGlobal global)
        {
            this.InitializeComponent();
            // Overwrites the global's name and version before the labels read them; the two lines
            // load the same file version info separately.
            global.ProgramName = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductName;
            global.ProgramVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            this.Global = global; this.lblTitle.Text = this.Global.ProgramName; this.lblVersion.Text = this.Global.ProgramVersion; this.lblDescription.Text = this.Global.ProgramDescription;
            // Added before the resizing setup call so that call already sees it; the entry is
            // upper-case while the button's Name is btnContinue.
            this.centered_controls.Add("BTNCONTINUE");
            Initialize_Form_Resizing_Controls(this.Controls);
        }

        #region Form Sizing
        private void frmAbout_Resize(object sender, EventArgs e)
        {
            Resize_Form_Controls(false);
        }
        #endregion
        #region Button Events
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // Goes back through the global object to whichever embedded form name it stored as
            // previous.
            this.Global.ShowForm(this.Global.Previous_Embedded_Form_Name);
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlControls = new System.Windows.Forms.Panel();
            this.picThumb = new System.Windows.Forms.PictureBox();
            this.lblFontLarger = new System.Windows.Forms.Label();
            this.lblFontSmaller = new System.Windows.Forms.Label();
            this.pnlWorkSpace = new System.Windows.Forms.Panel();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.pnlContinue = new System.Windows.Forms.Panel();
            this.btnContinue = new System.Windows.Forms.Button();
            this.pnlSpacer03 = new System.Windows.Forms.Panel();
            this.lblContact05 = new System.Windows.Forms.Label();
            this.lblContact04 = new System.Windows.Forms.Label();
            this.lblContact03 = new System.Windows.Forms.Label();
            this.lblContact02 = new System.Windows.Forms.Label();
            this.lblContact01 = new System.Windows.Forms.Label();
            this.pnlSpacer02 = new System.Windows.Forms.Panel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.pnlSpacer01 = new System.Windows.Forms.Panel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnlControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picThumb)).BeginInit();
            this.pnlWorkSpace.SuspendLayout();
            this.pnlContinue.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.picThumb);
            this.pnlControls.Controls.Add(this.lblFontLarger);
            this.pnlControls.Controls.Add(this.lblFontSmaller);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlControls.Location = new System.Drawing.Point(0, 442);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(778, 20);
            this.pnlControls.TabIndex = 12;
            // 
            // picThumb
            // 
            this.picThumb.Dock = System.Windows.Forms.DockStyle.Right;
            this.picThumb.Image = global::LorviRen.Properties.Resources.resize;
            this.picThumb.Location = new System.Drawing.Point(758, 0);
            this.picThumb.Name = "picThumb";
            this.picThumb.Size = new System.Drawing.Size(20, 20);
            this.picThumb.TabIndex = 9;
            this.picThumb.TabStop = false;
            // 
            // lblFontLarger
            // 
            this.lblFontLarger.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFontLarger.Location = new System.Drawing.Point(19, 3);
            this.lblFontLarger.Name = "lblFontLarger";
            this.lblFontLarger.Size = new System.Drawing.Size(14, 14);
            this.lblFontLarger.TabIndex = 8;
            this.lblFontLarger.Text = "A";
            // 
            // lblFontSmaller
            // 
            this.lblFontSmaller.Font = new System.Drawing.Font("Segoe UI", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFontSmaller.Location = new System.Drawing.Point(2, 4);
            this.lblFontSmaller.Margin = new System.Windows.Forms.Padding(0);
            this.lblFontSmaller.Name = "lblFontSmaller";
            this.lblFontSmaller.Size = new System.Drawing.Size(14, 14);
            this.lblFontSmaller.TabIndex = 7;
            this.lblFontSmaller.Text = "A";
            this.lblFontSmaller.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlWorkSpace
            // 
            this.pnlWorkSpace.Controls.Add(this.lblCopyright);
            this.pnlWorkSpace.Controls.Add(this.pnlContinue);
            this.pnlWorkSpace.Controls.Add(this.pnlSpacer03);
            this.pnlWorkSpace.Controls.Add(this.lblContact05);
            this.pnlWorkSpace.Controls.Add(this.lblContact04);
            this.pnlWorkSpace.Controls.Add(this.lblContact03);
            this.pnlWorkSpace.Controls.Add(this.lblContact02);
            this.pnlWorkSpace.Controls.Add(this.lblContact01);
            this.pnlWorkSpace.Controls.Add(this.pnlSpacer02);
            this.pnlWorkSpace.Controls.Add(this.lblDescription);
            this.pnlWorkSpace.Controls.Add(this.pnlSpacer01);
            this.pnlWorkSpace.Controls.Add(this.lblVersion);
            this.pnlWorkSpace.Controls.Add(this.lblTitle);
            this.pnlWorkSpace.Controls.Add(this.panel2);
            this.pnlWorkSpace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWorkSpace.Location = new System.Drawing.Point(0, 0);
            this.pnlWorkSpace.Name = "pnlWorkSpace";
            this.pnlWorkSpace.Size = new System.Drawing.Size(778, 442);
            this.pnlWorkSpace.TabIndex = 13;
            // 
            // lblCopyright
            // 
            this.lblCopyright.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCopyright.Location = new System.Drawing.Point(0, 301);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(778, 27);
            this.lblCopyright.TabIndex = 148;
            this.lblCopyright.Text = "Copyright (C) 2019 Example Payments, Inc.  All Rights Reserved";
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlContinue
            // 
            this.pnlContinue.Controls.Add(this.btnContinue);
            this.pnlContinue.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlContinue.Location = new System.Drawing.Point(0, 262);
            this.pnlContinue.Name = "pnlContinue";
            this.pnlContinue.Padding = new System.Windows.Forms.Padding(10);
            this.pnlContinue.Size = new System.Drawing.Size(778, 39);
            this.pnlContinue.TabIndex = 147;
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(337, 6);
            this.btnContinue.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(96, 27);
            this.btnContinue.TabIndex = 23;
            this.btnContinue.Text = "OK";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // pnlSpacer03
            // 
            this.pnlSpacer03.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSpacer03.Location = new System.Drawing.Point(0, 247);
            this.pnlSpacer03.Name = "pnlSpacer03";
            this.pnlSpacer03.Size = new System.Drawing.Size(778, 15);
            this.pnlSpacer03.TabIndex = 146;
            // 
            // lblContact05
            // 
            this.lblContact05.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblContact05.Location = new System.Drawing.Point(0, 220);
            this.lblContact05.Name = "lblContact05";
            this.lblContact05.Size = new System.Drawing.Size(778, 27);
            this.lblContact05.TabIndex = 145;
            this.lblContact05.Text = "support@payments.example";
            this.lblContact05.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblContact04
            // 
            this.lblContact04.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblContact04.Location = new System.Drawing.Point(0, 193);
            this.lblContact04.Name = "lblContact04";
            this.lblContact04.Size = new System.Drawing.Size(778, 27);
            this.lblContact04.TabIndex = 144;
            this.lblContact04.Text = "Support : (555) 010-0100";
            this.lblContact04.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblContact03
            // 
            this.lblContact03.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblContact03.Location = new System.Drawing.Point(0, 166);
            this.lblContact03.Name = "lblContact03";
            this.lblContact03.Size = new System.Drawing.Size(778, 27);
            this.lblContact03.TabIndex = 143;
            this.lblContact03.Text = "Springfield, ST 00000";
            this.lblContact03.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblContact02
            // 
            this.lblContact02.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblContact02.Location = new System.Drawing.Point(0, 139);
            this.lblContact02.Name = "lblContact02";
            this.lblContact02.Size = new System.Drawing.Size(778, 27);
            this.lblContact02.TabIndex = 142;
            this.lblContact02.Text = "100 Main Street";
            this.lblContact02.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblContact01
            // 
            this.lblContact01.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblContact01.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContact01.Location = new System.Drawing.Point(0, 112);
            this.lblContact01.Name = "lblContact01";
            this.lblContact01.Size = new System.Drawing.Size(778, 27);
            this.lblContact01.TabIndex = 141;
            this.lblContact01.Text = "TaldeTo Corporate Headquarters";
            this.lblContact01.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlSpacer02
            // 
            this.pnlSpacer02.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSpacer02.Location = new System.Drawing.Point(0, 97);
            this.pnlSpacer02.Name = "pnlSpacer02";
            this.pnlSpacer02.Size = new System.Drawing.Size(778, 15);
            this.pnlSpacer02.TabIndex = 140;
            // 
            // lblDescription
            // 
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDescription.Location = new System.Drawing.Point(0, 70);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblDescription.Size = new System.Drawing.Size(778, 27);
            this.lblDescription.TabIndex = 135;
            this.lblDescription.Text = "...";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlSpacer01
            // 
            this.pnlSpacer01.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSpacer01.Location = new System.Drawing.Point(0, 55);
            this.pnlSpacer01.Name = "pnlSpacer01";
            this.pnlSpacer01.Size = new System.Drawing.Size(778, 15);
            this.pnlSpacer01.TabIndex = 134;
            // 
            // lblVersion
            // 
            this.lblVersion.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblVersion.Location = new System.Drawing.Point(0, 40);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(778, 15);
            this.lblVersion.TabIndex = 133;
            this.lblVersion.Text = "Program Version";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 15);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(778, 25);
            this.lblTitle.TabIndex = 132;
            this.lblTitle.Text = "Program Name";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(778, 15);
            this.panel2.TabIndex = 131;
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 462);
            this.Controls.Add(this.pnlWorkSpace);
            this.Controls.Add(this.pnlControls);
            this.Name = "frmAbout";
            this.Text = "frmAbout";
            this.Resize += new System.EventHandler(this.frmAbout_Resize);
            this.pnlControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picThumb)).EndInit();
            this.pnlWorkSpace.ResumeLayout(false);
            this.pnlContinue.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
    #endregion
}
