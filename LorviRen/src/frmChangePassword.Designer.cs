namespace LorviRen
{
    partial class frmChangePassword
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChangePassword));
            this.pnlSwish = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.imgSwish = new System.Windows.Forms.PictureBox();
            this.pnlError = new System.Windows.Forms.Panel();
            this.lblError = new System.Windows.Forms.Label();
            this.pnlInfo = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlAdminNotice = new System.Windows.Forms.Panel();
            this.lblAdminNotice = new System.Windows.Forms.Label();
            this.pnlRules = new System.Windows.Forms.Panel();
            this.lblRules = new System.Windows.Forms.Label();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.rowConfirm = new System.Windows.Forms.Panel();
            this.pnlConfimRight = new System.Windows.Forms.Panel();
            this.txtConfirm = new System.Windows.Forms.TextBox();
            this.lblConfirm = new System.Windows.Forms.Label();
            this.rowNew = new System.Windows.Forms.Panel();
            this.pnlNewRight = new System.Windows.Forms.Panel();
            this.txtNew = new System.Windows.Forms.TextBox();
            this.lblNew = new System.Windows.Forms.Label();
            this.rowOld = new System.Windows.Forms.Panel();
            this.pnlOldRight = new System.Windows.Forms.Panel();
            this.txtOld = new System.Windows.Forms.TextBox();
            this.lblOld = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.pnlButtonsLeft = new System.Windows.Forms.Panel();
            this.btnSkip = new System.Windows.Forms.Button();
            this.pnlButtonsRight = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlSwish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgSwish)).BeginInit();
            this.pnlError.SuspendLayout();
            this.pnlInfo.SuspendLayout();
            this.pnlAdminNotice.SuspendLayout();
            this.pnlRules.SuspendLayout();
            this.pnlFields.SuspendLayout();
            this.rowConfirm.SuspendLayout();
            this.pnlConfimRight.SuspendLayout();
            this.rowNew.SuspendLayout();
            this.pnlNewRight.SuspendLayout();
            this.rowOld.SuspendLayout();
            this.pnlOldRight.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlButtonsLeft.SuspendLayout();
            this.pnlButtonsRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSwish
            // 
            this.pnlSwish.BackColor = System.Drawing.Color.White;
            this.pnlSwish.Controls.Add(this.lblTitle);
            this.pnlSwish.Controls.Add(this.imgSwish);
            this.pnlSwish.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSwish.Location = new System.Drawing.Point(0, 0);
            this.pnlSwish.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSwish.Name = "pnlSwish";
            this.pnlSwish.Size = new System.Drawing.Size(501, 43);
            this.pnlSwish.TabIndex = 14;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(3, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(144, 21);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Change Password";
            // 
            // imgSwish
            // 
            this.imgSwish.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgSwish.Image = global::LorviRen.Properties.Resources.swish1;
            this.imgSwish.Location = new System.Drawing.Point(279, 0);
            this.imgSwish.Name = "imgSwish";
            this.imgSwish.Size = new System.Drawing.Size(222, 43);
            this.imgSwish.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgSwish.TabIndex = 0;
            this.imgSwish.TabStop = false;
            // 
            // pnlError
            // 
            this.pnlError.BackColor = System.Drawing.Color.White;
            this.pnlError.Controls.Add(this.lblError);
            this.pnlError.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlError.Location = new System.Drawing.Point(0, 43);
            this.pnlError.Margin = new System.Windows.Forms.Padding(0);
            this.pnlError.Name = "pnlError";
            this.pnlError.Padding = new System.Windows.Forms.Padding(8);
            this.pnlError.Size = new System.Drawing.Size(501, 38);
            this.pnlError.TabIndex = 4;
            this.pnlError.Visible = false;
            // 
            // lblError
            // 
            this.lblError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblError.ForeColor = System.Drawing.Color.DarkRed;
            this.lblError.Location = new System.Drawing.Point(8, 8);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(485, 22);
            this.lblError.TabIndex = 0;
            // 
            // pnlInfo
            // 
            this.pnlInfo.Controls.Add(this.lblInfo);
            this.pnlInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlInfo.Location = new System.Drawing.Point(0, 81);
            this.pnlInfo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlInfo.Name = "pnlInfo";
            this.pnlInfo.Padding = new System.Windows.Forms.Padding(8);
            this.pnlInfo.Size = new System.Drawing.Size(501, 38);
            this.pnlInfo.TabIndex = 8;
            this.pnlInfo.Visible = false;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.lblInfo.ForeColor = System.Drawing.Color.MidnightBlue;
            this.lblInfo.Location = new System.Drawing.Point(8, 8);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(485, 22);
            this.lblInfo.TabIndex = 1;
            // 
            // pnlAdminNotice
            // 
            this.pnlAdminNotice.BackColor = System.Drawing.Color.Transparent;
            this.pnlAdminNotice.Controls.Add(this.lblAdminNotice);
            this.pnlAdminNotice.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAdminNotice.Location = new System.Drawing.Point(0, 119);
            this.pnlAdminNotice.Margin = new System.Windows.Forms.Padding(0);
            this.pnlAdminNotice.Name = "pnlAdminNotice";
            this.pnlAdminNotice.Padding = new System.Windows.Forms.Padding(8);
            this.pnlAdminNotice.Size = new System.Drawing.Size(501, 134);
            this.pnlAdminNotice.TabIndex = 6;
            this.pnlAdminNotice.Visible = false;
            // 
            // lblAdminNotice
            // 
            this.lblAdminNotice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAdminNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.lblAdminNotice.ForeColor = System.Drawing.Color.DarkRed;
            this.lblAdminNotice.Location = new System.Drawing.Point(8, 8);
            this.lblAdminNotice.Margin = new System.Windows.Forms.Padding(0);
            this.lblAdminNotice.Name = "lblAdminNotice";
            this.lblAdminNotice.Size = new System.Drawing.Size(485, 118);
            this.lblAdminNotice.TabIndex = 2;
            this.lblAdminNotice.Text = resources.GetString("lblAdminNotice.Text");
            // 
            // pnlRules
            // 
            this.pnlRules.BackColor = System.Drawing.Color.Transparent;
            this.pnlRules.Controls.Add(this.lblRules);
            this.pnlRules.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRules.Location = new System.Drawing.Point(0, 253);
            this.pnlRules.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRules.Name = "pnlRules";
            this.pnlRules.Padding = new System.Windows.Forms.Padding(8);
            this.pnlRules.Size = new System.Drawing.Size(501, 140);
            this.pnlRules.TabIndex = 11;
            // 
            // lblRules
            // 
            this.lblRules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblRules.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.lblRules.Location = new System.Drawing.Point(8, 8);
            this.lblRules.Name = "lblRules";
            this.lblRules.Size = new System.Drawing.Size(485, 124);
            this.lblRules.TabIndex = 3;
            this.lblRules.Text = resources.GetString("lblRules.Text");
            // 
            // pnlFields
            // 
            this.pnlFields.BackColor = System.Drawing.Color.White;
            this.pnlFields.Controls.Add(this.rowConfirm);
            this.pnlFields.Controls.Add(this.rowNew);
            this.pnlFields.Controls.Add(this.rowOld);
            this.pnlFields.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFields.Location = new System.Drawing.Point(0, 393);
            this.pnlFields.Margin = new System.Windows.Forms.Padding(0);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Padding = new System.Windows.Forms.Padding(0, 3, 8, 0);
            this.pnlFields.Size = new System.Drawing.Size(501, 115);
            this.pnlFields.TabIndex = 12;
            // 
            // rowConfirm
            // 
            this.rowConfirm.Controls.Add(this.pnlConfimRight);
            this.rowConfirm.Controls.Add(this.lblConfirm);
            this.rowConfirm.Dock = System.Windows.Forms.DockStyle.Top;
            this.rowConfirm.Location = new System.Drawing.Point(0, 63);
            this.rowConfirm.Margin = new System.Windows.Forms.Padding(0);
            this.rowConfirm.Name = "rowConfirm";
            this.rowConfirm.Size = new System.Drawing.Size(493, 30);
            this.rowConfirm.TabIndex = 5;
            // 
            // pnlConfimRight
            // 
            this.pnlConfimRight.Controls.Add(this.txtConfirm);
            this.pnlConfimRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlConfimRight.Location = new System.Drawing.Point(151, 0);
            this.pnlConfimRight.Margin = new System.Windows.Forms.Padding(0);
            this.pnlConfimRight.Name = "pnlConfimRight";
            this.pnlConfimRight.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.pnlConfimRight.Size = new System.Drawing.Size(342, 30);
            this.pnlConfimRight.TabIndex = 2;
            // 
            // txtConfirm
            // 
            this.txtConfirm.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtConfirm.Location = new System.Drawing.Point(0, 5);
            this.txtConfirm.Name = "txtConfirm";
            this.txtConfirm.Size = new System.Drawing.Size(342, 20);
            this.txtConfirm.TabIndex = 1;
            this.txtConfirm.UseSystemPasswordChar = true;
            // 
            // lblConfirm
            // 
            this.lblConfirm.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblConfirm.Location = new System.Drawing.Point(0, 0);
            this.lblConfirm.Name = "lblConfirm";
            this.lblConfirm.Size = new System.Drawing.Size(149, 30);
            this.lblConfirm.TabIndex = 0;
            this.lblConfirm.Text = "Confirm Password:";
            this.lblConfirm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // rowNew
            // 
            this.rowNew.Controls.Add(this.pnlNewRight);
            this.rowNew.Controls.Add(this.lblNew);
            this.rowNew.Dock = System.Windows.Forms.DockStyle.Top;
            this.rowNew.Location = new System.Drawing.Point(0, 33);
            this.rowNew.Name = "rowNew";
            this.rowNew.Size = new System.Drawing.Size(493, 30);
            this.rowNew.TabIndex = 4;
            // 
            // pnlNewRight
            // 
            this.pnlNewRight.Controls.Add(this.txtNew);
            this.pnlNewRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlNewRight.Location = new System.Drawing.Point(151, 0);
            this.pnlNewRight.Margin = new System.Windows.Forms.Padding(0);
            this.pnlNewRight.Name = "pnlNewRight";
            this.pnlNewRight.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.pnlNewRight.Size = new System.Drawing.Size(342, 30);
            this.pnlNewRight.TabIndex = 2;
            // 
            // txtNew
            // 
            this.txtNew.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtNew.Location = new System.Drawing.Point(0, 5);
            this.txtNew.Name = "txtNew";
            this.txtNew.Size = new System.Drawing.Size(342, 20);
            this.txtNew.TabIndex = 1;
            this.txtNew.UseSystemPasswordChar = true;
            // 
            // lblNew
            // 
            this.lblNew.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblNew.Location = new System.Drawing.Point(0, 0);
            this.lblNew.Name = "lblNew";
            this.lblNew.Size = new System.Drawing.Size(149, 30);
            this.lblNew.TabIndex = 0;
            this.lblNew.Text = "New Password:";
            this.lblNew.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // rowOld
            // 
            this.rowOld.Controls.Add(this.pnlOldRight);
            this.rowOld.Controls.Add(this.lblOld);
            this.rowOld.Dock = System.Windows.Forms.DockStyle.Top;
            this.rowOld.Location = new System.Drawing.Point(0, 3);
            this.rowOld.Name = "rowOld";
            this.rowOld.Size = new System.Drawing.Size(493, 30);
            this.rowOld.TabIndex = 0;
            // 
            // pnlOldRight
            // 
            this.pnlOldRight.Controls.Add(this.txtOld);
            this.pnlOldRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlOldRight.Location = new System.Drawing.Point(151, 0);
            this.pnlOldRight.Margin = new System.Windows.Forms.Padding(0);
            this.pnlOldRight.Name = "pnlOldRight";
            this.pnlOldRight.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.pnlOldRight.Size = new System.Drawing.Size(342, 30);
            this.pnlOldRight.TabIndex = 2;
            // 
            // txtOld
            // 
            this.txtOld.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtOld.Location = new System.Drawing.Point(0, 5);
            this.txtOld.Name = "txtOld";
            this.txtOld.Size = new System.Drawing.Size(342, 20);
            this.txtOld.TabIndex = 1;
            this.txtOld.UseSystemPasswordChar = true;
            // 
            // lblOld
            // 
            this.lblOld.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblOld.Location = new System.Drawing.Point(0, 0);
            this.lblOld.Name = "lblOld";
            this.lblOld.Size = new System.Drawing.Size(149, 30);
            this.lblOld.TabIndex = 0;
            this.lblOld.Text = "Old Password:";
            this.lblOld.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.White;
            this.pnlButtons.Controls.Add(this.pnlButtonsLeft);
            this.pnlButtons.Controls.Add(this.pnlButtonsRight);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlButtons.Location = new System.Drawing.Point(0, 508);
            this.pnlButtons.Margin = new System.Windows.Forms.Padding(0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(501, 38);
            this.pnlButtons.TabIndex = 13;
            // 
            // pnlButtonsLeft
            // 
            this.pnlButtonsLeft.Controls.Add(this.btnSkip);
            this.pnlButtonsLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlButtonsLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlButtonsLeft.Name = "pnlButtonsLeft";
            this.pnlButtonsLeft.Size = new System.Drawing.Size(111, 38);
            this.pnlButtonsLeft.TabIndex = 11;
            // 
            // btnSkip
            // 
            this.btnSkip.Location = new System.Drawing.Point(8, 8);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(96, 23);
            this.btnSkip.TabIndex = 10;
            this.btnSkip.Text = "Skip for Now";
            this.btnSkip.UseVisualStyleBackColor = true;
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // pnlButtonsRight
            // 
            this.pnlButtonsRight.Controls.Add(this.btnCancel);
            this.pnlButtonsRight.Controls.Add(this.btnOK);
            this.pnlButtonsRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlButtonsRight.Location = new System.Drawing.Point(301, 0);
            this.pnlButtonsRight.Name = "pnlButtonsRight";
            this.pnlButtonsRight.Size = new System.Drawing.Size(200, 38);
            this.pnlButtonsRight.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(18, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 29);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(112, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 29);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // frmChangePassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(501, 550);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlFields);
            this.Controls.Add(this.pnlRules);
            this.Controls.Add(this.pnlAdminNotice);
            this.Controls.Add(this.pnlInfo);
            this.Controls.Add(this.pnlError);
            this.Controls.Add(this.pnlSwish);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChangePassword";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.pnlSwish.ResumeLayout(false);
            this.pnlSwish.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgSwish)).EndInit();
            this.pnlError.ResumeLayout(false);
            this.pnlInfo.ResumeLayout(false);
            this.pnlAdminNotice.ResumeLayout(false);
            this.pnlRules.ResumeLayout(false);
            this.pnlFields.ResumeLayout(false);
            this.rowConfirm.ResumeLayout(false);
            this.pnlConfimRight.ResumeLayout(false);
            this.pnlConfimRight.PerformLayout();
            this.rowNew.ResumeLayout(false);
            this.pnlNewRight.ResumeLayout(false);
            this.pnlNewRight.PerformLayout();
            this.rowOld.ResumeLayout(false);
            this.pnlOldRight.ResumeLayout(false);
            this.pnlOldRight.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtonsLeft.ResumeLayout(false);
            this.pnlButtonsRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Panel pnlError;
        private System.Windows.Forms.Panel pnlAdminNotice;
        private System.Windows.Forms.Label lblAdminNotice;
        private System.Windows.Forms.Panel pnlInfo;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblRules;
        private System.Windows.Forms.Panel pnlRules;
        private System.Windows.Forms.Panel pnlFields;
        private System.Windows.Forms.Panel rowConfirm;
        private System.Windows.Forms.Panel pnlConfimRight;
        private System.Windows.Forms.TextBox txtConfirm;
        private System.Windows.Forms.Label lblConfirm;
        private System.Windows.Forms.Panel rowNew;
        private System.Windows.Forms.Panel pnlNewRight;
        private System.Windows.Forms.TextBox txtNew;
        private System.Windows.Forms.Label lblNew;
        private System.Windows.Forms.Panel rowOld;
        private System.Windows.Forms.Panel pnlOldRight;
        private System.Windows.Forms.TextBox txtOld;
        private System.Windows.Forms.Label lblOld;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlButtonsLeft;
        private System.Windows.Forms.Button btnSkip;
        private System.Windows.Forms.Panel pnlButtonsRight;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel pnlSwish;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox imgSwish;
    }
}
