/*
 * Shows an error message and offers one way back. lblMessage is public and given no text here, so
 * its message is set from outside this class; OK passes Global.FirstForm to Global.ShowForm, and
 * the button is listed in centered_controls for the base class's resizing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// The error screen: lblMessage says what went wrong, and OK goes back to the first screen
    /// (the login screen).
    /// </summary>
    public class frmMajorError : frmEmbeddableForm
    {
        #region Windows Designer
        private Label lblTitle;
        public Label lblMessage;
        private Panel pnlContinue;
        private Button btnContinue;

        public frmMajorError(cGlobal global)
        {
            this.InitializeComponent();
            this.Global = global;
            this.centered_controls.Add("BTNCONTINUE");
            Initialize_Form_Resizing_Controls(this.Controls);
        }
        #endregion

        #region Events
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // Whichever form Global holds as FirstForm is shown, not a fixed one.
            this.Global.ShowForm(this.Global.FirstForm);
        }

        private void frmMajorError_Resize(object sender, EventArgs e)
        {
            Resize_Form_Controls(false);
        }
        #endregion

        #region Designer generated code
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlContinue = new System.Windows.Forms.Panel();
            this.btnContinue = new System.Windows.Forms.Button();
            this.pnlContinue.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.Color.DarkRed;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(778, 60);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Error";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // lblMessage
            // 
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Padding = new System.Windows.Forms.Padding(20, 10, 20, 10);
            this.lblMessage.Size = new System.Drawing.Size(778, 80);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlContinue
            // 
            this.pnlContinue.Controls.Add(this.btnContinue);
            this.pnlContinue.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlContinue.Name = "pnlContinue";
            this.pnlContinue.Size = new System.Drawing.Size(778, 40);
            this.pnlContinue.TabIndex = 2;
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(341, 6);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(96, 27);
            this.btnContinue.TabIndex = 0;
            this.btnContinue.Text = "OK";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // frmMajorError
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 462);
            this.Controls.Add(this.pnlContinue);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblTitle);
            this.Name = "frmMajorError";
            this.Text = "frmMajorError";
            this.Resize += new System.EventHandler(this.frmMajorError_Resize);
            this.pnlContinue.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
