/*
 * OnEmbed prepares the screen each time it is embedded, restoring a remembered username from
 * cConfiguration and focusing the first box left to fill. Login runs from the button or from Enter
 * in either text box, rejects an empty field, clears the password and then calls Global.Login with
 * the remember flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// The first screen: username, password and "remember", and Login, which hands them to
    /// cGlobal.Login. A remembered username is filled in from the settings each time it shows.
    /// </summary>
    public class frmLogin : frmEmbeddableForm
    {
        #region Windows Designer
        private Panel pnlLogin;
        private Label lblTitle;
        private Label lblUsername;
        public TextBox txtUsername;
        private Label lblPassword;
        public TextBox txtPassword;
        public CheckBox chkRemember;
        public Button btnLogin;
        private Label lblMessage;

        public frmLogin(cGlobal global)
        {
            this.InitializeComponent();
            this.Global = global;
            this.centered_controls.Add("PNLLOGIN");
            Initialize_Form_Resizing_Controls(this.Controls);
        }
        #endregion

        public override void OnEmbed()
        {
            lblMessage.Text = "";
            chkRemember.Checked = cConfiguration.TaldeTo_Remember_Credentials;
            if (cConfiguration.TaldeTo_Remember_Credentials)
            {
                txtUsername.Text = cConfiguration.TaldeTo_Gateway_Username;
            }
            txtPassword.Text = "";

            // When remember is off the username box is not cleared, so a name left from an earlier
            // visit also sends focus to the password.
            if (txtUsername.Text.Length > 0)
            {
                txtPassword.Select();
            }
            else
            {
                txtUsername.Select();
            }
        }

        /// <summary>
        /// Logs in with the typed username and password; "remember" decides whether the username
        /// is kept in the settings file. The password box is emptied either way.
        /// </summary>
        public void Login()
        {
            string username = txtUsername.Text.Trim();
            string password = txtPassword.Text;

            // The username was trimmed, so one made only of spaces counts as empty here; the
            // password is checked untrimmed, so a single space passes.
            if (username.Length == 0 || password.Length == 0)
            {
                lblMessage.Text = "Please enter your username and password.";
                return;
            }

            lblMessage.Text = "";
            // Emptied before Global.Login runs, so the box is already blank whatever screen that
            // call shows next.
            txtPassword.Text = "";
            Global.Login(username, password, chkRemember.Checked);
        }

        #region Events
        private void btnLogin_Click(object sender, EventArgs e)
        {
            Login();
        }

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Marks the Enter key as handled so the text box does not also process it.
                e.SuppressKeyPress = true;
                Login();
            }
        }

        private void frmLogin_Resize(object sender, EventArgs e)
        {
            Resize_Form_Controls(false);
        }
        #endregion

        #region Designer generated code
        private void InitializeComponent()
        {
            this.pnlLogin = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkRemember = new System.Windows.Forms.CheckBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlLogin.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLogin
            // 
            this.pnlLogin.Controls.Add(this.lblTitle);
            this.pnlLogin.Controls.Add(this.lblUsername);
            this.pnlLogin.Controls.Add(this.txtUsername);
            this.pnlLogin.Controls.Add(this.lblPassword);
            this.pnlLogin.Controls.Add(this.txtPassword);
            this.pnlLogin.Controls.Add(this.chkRemember);
            this.pnlLogin.Controls.Add(this.btnLogin);
            this.pnlLogin.Controls.Add(this.lblMessage);
            this.pnlLogin.Location = new System.Drawing.Point(209, 40);
            this.pnlLogin.Name = "pnlLogin";
            this.pnlLogin.Size = new System.Drawing.Size(360, 250);
            this.pnlLogin.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(360, 30);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Log in to the TaldeTo Gateway";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblUsername
            // 
            this.lblUsername.Location = new System.Drawing.Point(20, 50);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(90, 23);
            this.lblUsername.TabIndex = 1;
            this.lblUsername.Text = "Username";
            this.lblUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(115, 50);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(220, 20);
            this.txtUsername.TabIndex = 2;
            this.txtUsername.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(20, 85);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(90, 23);
            this.lblPassword.TabIndex = 3;
            this.lblPassword.Text = "Password";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(115, 85);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(220, 20);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
            // 
            // chkRemember
            // 
            this.chkRemember.Location = new System.Drawing.Point(115, 118);
            this.chkRemember.Name = "chkRemember";
            this.chkRemember.Size = new System.Drawing.Size(220, 24);
            this.chkRemember.TabIndex = 5;
            this.chkRemember.Text = "Remember my username";
            this.chkRemember.UseVisualStyleBackColor = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(239, 152);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(96, 27);
            this.btnLogin.TabIndex = 6;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.ForeColor = System.Drawing.Color.DarkRed;
            this.lblMessage.Location = new System.Drawing.Point(20, 190);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(315, 40);
            this.lblMessage.TabIndex = 7;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(778, 462);
            this.Controls.Add(this.pnlLogin);
            this.Name = "frmLogin";
            this.Text = "frmLogin";
            this.Resize += new System.EventHandler(this.frmLogin_Resize);
            this.pnlLogin.ResumeLayout(false);
            this.pnlLogin.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
