/*
 * Runs a second login step and reports its result through Verified, RememberComputer, Message and
 * DialogResult. Send Code must succeed before the code box and OK are enabled. OK checks the code
 * through the TaldeTo.Login passed in, with the same username, password and address, and closes
 * with OK on success or Abort on refusal.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// The two-factor dialog: the user picks the phone or the email the gateway knows, Send Code
    /// asks the gateway to send a code there, and OK checks the typed code. A code the gateway
    /// refuses closes the dialog with its message, which stops the login.
    /// </summary>
    public class frmTwoFactor : WhiteMetroForm
    {
        private readonly string _username;
        private readonly string _password;
        private readonly string _ipaddress;
        private readonly string _mobilephone;
        private readonly string _email;
        private readonly TaldeTo.Login _login;

        public bool Verified { get; private set; } = false;
        public bool RememberComputer { get; private set; } = false;
        public string Message { get; private set; } = "";

        #region Windows Designer
        private Label lblTitle;
        private Label lblInfo;
        public RadioButton rbPhone;
        public RadioButton rbEmail;
        public Button btnSend;
        private Label lblCode;
        public TextBox txtCode;
        public CheckBox chkRemember;
        public Label lblStatus;
        public Button btnOK;
        public Button btnCancel;
        #endregion

        /// <summary>
        /// "Remember this computer" is offered only when the login keeps its credentials, because
        /// only then is a remembered computer looked at.
        /// </summary>
        public frmTwoFactor(string username, string password, bool save_credentials, string mobilephone, string email, TaldeTo.Login login, string ipaddress)
            : base(true)
        {
            InitializeComponent();
            _username = username;
            _password = password;
            // Nulls become empty strings so the Length checks and masking below need no null
            // checks.
            _mobilephone = mobilephone ?? "";
            _email = email ?? "";
            _login = login;
            _ipaddress = ipaddress ?? "";

            rbPhone.Text = "Text message to " + Mask_Phone(_mobilephone);
            rbEmail.Text = "Email to " + Mask_Email(_email);
            rbPhone.Enabled = _mobilephone.Length > 0;
            rbEmail.Enabled = _email.Length > 0;
            // Phone is preferred: it is checked whenever a number exists, and email is checked
            // only when there is none.
            rbPhone.Checked = rbPhone.Enabled;
            rbEmail.Checked = !rbPhone.Enabled;
            chkRemember.Enabled = save_credentials;
            // The code box and OK stay disabled until a Send Code request comes back as SUCCESS.
            txtCode.Enabled = false;
            btnOK.Enabled = false;
        }

        /// <summary>
        /// Only the last four digits show, e.g. "***-***-1234".
        /// </summary>
        private static string Mask_Phone(string phone)
        {
            // Non-digits are dropped before taking the last four, e.g. "(555) 010-9876" gives
            // "***-***-9876"; with four or fewer digits all are shown, and with none the result is
            // "***-***-".
            string digits = new string(phone.Where(char.IsDigit).ToArray());
            return "***-***-" + (digits.Length > 4 ? digits.Substring(digits.Length - 4) : digits);
        }

        /// <summary>
        /// The first letter and the domain show, e.g. "j***@example.com".
        /// </summary>
        private static string Mask_Email(string email)
        {
            int at = email.IndexOf('@');
            // No '@' (-1) or an '@' in first place (0) leaves the text unmasked, e.g. "@x.org"
            // comes back as it is.
            if (at < 1)
            {
                return email;
            }
            return email.Substring(0, 1) + "***" + email.Substring(at);
        }

        #region Button Events
        private void btnSend_Click(object sender, EventArgs e)
        {
            lblStatus.Text = "";
            TaldeTo.Login.Send2FACodeRequest req = new TaldeTo.Login.Send2FACodeRequest(_username, _password, _ipaddress,
                chkRemember.Checked ? "Y" : "N", rbEmail.Checked ? "email" : "phone");
            cUtilities.Log("Send2FACode by " + req.sendmethod);
            TaldeTo.Login.Send2FACodeReply reply = _login.Send2FACode(req, 60);

            // Only SUCCESS, in any letter case, counts; every other reply leaves the dialog open
            // so the user can retry or pick the other method.
            if (string.Equals(reply.response, "SUCCESS", StringComparison.OrdinalIgnoreCase))
            {
                lblStatus.Text = "A code was sent to " + (rbEmail.Checked ? Mask_Email(_email) : Mask_Phone(_mobilephone)) + ".";
                txtCode.Enabled = true;
                btnOK.Enabled = true;
                txtCode.Select();
            }
            else
            {
                lblStatus.Text = "Unable to send the code: " + (string.IsNullOrWhiteSpace(reply.description) ? reply.response : reply.description);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string code = txtCode.Text.Trim();
            // A blank code is rejected without calling the gateway, and the dialog stays open.
            if (code.Length == 0)
            {
                lblStatus.Text = "Please type the code you received.";
                return;
            }

            TaldeTo.Login.Check2FACodeReply reply = _login.Check2FACode(new TaldeTo.Login.Check2FACodeRequest(_username, _password, _ipaddress, code), 60);

            // RememberComputer is copied only on success; on refusal it stays false and Message
            // falls back to a fixed text when the gateway gives no description.
            if (string.Equals(reply.response, "SUCCESS", StringComparison.OrdinalIgnoreCase))
            {
                Verified = true;
                RememberComputer = chkRemember.Checked;
                Message = "";
                DialogResult = DialogResult.OK;
            }
            else
            {
                Message = string.IsNullOrWhiteSpace(reply.description) ? "The code you entered was not accepted." : reply.description;
                cUtilities.Log("Check2FACode refused : " + Message);
                // Abort, unlike Cancel, marks a refused code and always comes with a non-empty
                // Message.
                DialogResult = DialogResult.Abort;
            }
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel clears Message, so a caller sees Cancel with no text to show.
            Message = "";
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        #region Designer generated code
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.rbPhone = new System.Windows.Forms.RadioButton();
            this.rbEmail = new System.Windows.Forms.RadioButton();
            this.btnSend = new System.Windows.Forms.Button();
            this.lblCode = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.chkRemember = new System.Windows.Forms.CheckBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.FromArgb(226, 241, 252);
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblTitle.Size = new System.Drawing.Size(434, 40);
            this.lblTitle.Text = "Two-Factor Authentication";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(15, 50);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(405, 35);
            this.lblInfo.Text = "Your account asks for a security code. Choose where to send it, then type the code you receive.";
            // 
            // rbPhone
            // 
            this.rbPhone.Location = new System.Drawing.Point(25, 90);
            this.rbPhone.Name = "rbPhone";
            this.rbPhone.Size = new System.Drawing.Size(280, 24);
            this.rbPhone.TabIndex = 0;
            // 
            // rbEmail
            // 
            this.rbEmail.Location = new System.Drawing.Point(25, 116);
            this.rbEmail.Name = "rbEmail";
            this.rbEmail.Size = new System.Drawing.Size(280, 24);
            this.rbEmail.TabIndex = 1;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(315, 101);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(105, 27);
            this.btnSend.TabIndex = 2;
            this.btnSend.Text = "Send Code";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // lblCode
            // 
            this.lblCode.Location = new System.Drawing.Point(22, 155);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(60, 23);
            this.lblCode.Text = "Code";
            this.lblCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCode
            // 
            this.txtCode.Location = new System.Drawing.Point(85, 155);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(150, 20);
            this.txtCode.TabIndex = 3;
            // 
            // chkRemember
            // 
            this.chkRemember.Location = new System.Drawing.Point(85, 185);
            this.chkRemember.Name = "chkRemember";
            this.chkRemember.Size = new System.Drawing.Size(250, 24);
            this.chkRemember.TabIndex = 4;
            this.chkRemember.Text = "Remember this computer";
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = System.Drawing.Color.DarkRed;
            this.lblStatus.Location = new System.Drawing.Point(15, 215);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(405, 40);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(210, 265);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 27);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(320, 265);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 27);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmTwoFactor
            // 
            this.AcceptButton = this.btnOK;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(440, 305);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.rbPhone);
            this.Controls.Add(this.rbEmail);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.chkRemember);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTwoFactor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Two-Factor Authentication";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
