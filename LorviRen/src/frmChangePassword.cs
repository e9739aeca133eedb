/*
 * A dialog that collects the old, new and confirmation passwords, checks them locally, and submits
 * the change through a TaldeTo Login client. The constructor fixes the mode from forceReset and
 * daysLeft: a forced reset offers only OK, a positive day count adds Skip bound to Esc, and
 * otherwise Cancel is offered. btnOK_Click runs the field checks, then
 * PasswordRules.CheckPasswordFormat, then UpdateMyPassword, and only a SUCCESS reply closes the
 * dialog. Callers read Outcome and DialogResult afterwards, and the form height is recomputed
 * whenever a panel's visibility changes.
 */
using System;
using System.Windows.Forms;

namespace LorviRen
{
    public partial class frmChangePassword : WhiteMetroForm
    {
        /// <summary>
        /// None remains if the form closes without any of the three button handlers running.
        /// </summary>
        public enum CloseReasonEx { None, Ok, Cancel, Skip }

        private readonly int _daysLeft;
        private readonly bool _forceReset;
        private readonly string _username;      // logged-in username (required for update)
        private readonly string _userType;      // "E" end user; "A" admin
        private readonly string _clientID;      // admin check: (_userType == "A" && _username == _clientID)
        private readonly cGlobal _global;
        private readonly bool _isAdmin;

        public CloseReasonEx Outcome { get; private set; } = CloseReasonEx.None;
        /// <summary>
        /// These expose the raw, untrimmed box text, which is also what the update request sends.
        /// </summary>
        public string OldPasswordText => txtOld.Text;
        public string NewPasswordText => txtNew.Text;
        public string ConfirmPasswordText => txtConfirm.Text;

        /// <summary>
        /// This passes a null global and an empty username, so btnOK_Click always stops at the
        /// username check and never reaches _global.
        /// </summary>
        public frmChangePassword()
            : this(null, 0, false, "", "", "")
        {
        }

        /// <summary>
        /// Preferred constructor with auth/context.
        /// </summary>
        public frmChangePassword(cGlobal global, int daysLeft, bool forceReset, string username, string userType, string clientID)
            : base(true)
        {
            // This must run first because InitializeMessagesAndVisibility reads and changes the
            // designer controls.
            InitializeComponent();
            _global = global;
            _daysLeft = daysLeft;
            _forceReset = forceReset;
            _username = username ?? "";
            _userType = userType ?? "";
            _clientID = clientID;

            // The comparison is case-sensitive and ordinal: ("A", "bob", "bob") gives true, while
            // ("a", "bob", "bob") or a null clientID with a non-null username gives false.
            _isAdmin = (_userType == "A" && _username == _clientID);

            // This runs after every field is assigned, because it reads _forceReset, _daysLeft and
            // _isAdmin.
            InitializeMessagesAndVisibility();
        }

        private void InitializeMessagesAndVisibility()
        {
            // Clear previous texts/controls
            lblError.Text = "";
            pnlError.Visible = false;

            // Info box below header: forced reset vs. periodic reminder
            if (_forceReset)
            {
                // A forced reset outranks the day count, so forceReset with daysLeft 5 still shows
                // this message.
                lblInfo.Text = "You are required to change your password at this time.";
                pnlInfo.Visible = true;
            }
            else if (_daysLeft > 0)
            {
                // For example, daysLeft 3 gives "You have 3 day(s) to change your password."
                // followed by two more lines.
                lblInfo.Text = "You have " + _daysLeft + " day(s) to change your password.\n" +
                               "You should change your password soon!\n" +
                               "Note: You can avoid having to change your password by turning on two-factor authentication.";
                pnlInfo.Visible = true;
            }
            else
            {
                lblInfo.Text = "";
                // Without a forced reset, a day count of zero or less hides the info box.
                pnlInfo.Visible = false;
            }

            // Admin notice visible only for admins
            pnlAdminNotice.Visible = _isAdmin;

            // ApplyMode ends by fitting the height, so the visibility changes above are counted.
            ApplyMode();
        }

        /// <summary>
        /// Sets up the visibility of the buttons and the accept/cancel buttons for the current mode.
        /// </summary>
        private void ApplyMode()
        {
            // The same precedence applies as for the info box: forced reset first, then a positive
            // day count, then the default.
            if (_forceReset)
            {
                // OK only; Esc won't cancel
                btnOK.Visible = true;
                btnCancel.Visible = false;
                btnSkip.Visible = false;
                this.AcceptButton = btnOK;
                // With no CancelButton and a borderless form, the visible OK button is the only
                // way out.
                this.CancelButton = null;
            }
            else if (_daysLeft > 0)
            {
                // OK (correct) or Skip (ESC)
                btnOK.Visible = true;
                btnCancel.Visible = false;
                btnSkip.Visible = true;
                this.AcceptButton = btnOK;
                // Esc clicks btnSkip, which records Skip and DialogResult.Ignore.
                this.CancelButton = btnSkip; // Esc = Skip
            }
            else
            {
                // OK or Cancel
                btnOK.Visible = true;
                btnCancel.Visible = true;
                btnSkip.Visible = false;
                this.AcceptButton = btnOK;
                this.CancelButton = btnCancel;
            }

            RecalculateFormHeight();
        }

        /// <summary>
        /// Hidden Top-docked panels take no space, so pnlButtons moves up and its bottom edge gives
        /// the client height the form needs.
        /// </summary>
        private void RecalculateFormHeight()
        {
            // Bottom of the button bar plus non-client border height
            int total = pnlButtons.Top + pnlButtons.Height;
            // For example, a height of 589 over a 550 client gives 39, and a button bar ending at
            // 508+38=546 makes the height 585.
            int border = (this.Height - this.ClientRectangle.Height);
            this.Height = total + border;
        }


        /// <summary>
        /// OnLoad override to recalculate form height after all controls are visible and laid out.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RecalculateFormHeight();
        }


        /// <summary>
        /// Click the "OK" button to update password.
        /// Try to call TaldeTo.Login.UpdateMyPassword with the credentials and new password.
        /// On success, close the dialog; on failure, show error message and keep dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // This hides any earlier message before the checks, so only the current failure is
            // shown.
            ClearError();

            // Checks run in order, and the first failure shows its message and returns, keeping
            // the dialog open.
            if (string.IsNullOrWhiteSpace(_username))
            {
                ShowError("Username is not available for password update.");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtOld.Text))
            {
                ShowError("Please enter your current (old) password.");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtNew.Text))
            {
                ShowError("Please enter your new password.");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtConfirm.Text))
            {
                ShowError("Please confirm your new password.");
                return;
            }
            // This is an exact comparison of the untrimmed text, so a trailing space in one box
            // causes a mismatch even though the policy check trims.
            if (txtNew.Text != txtConfirm.Text)
            {
                ShowError("The new password and its confirmation do not match.");
                return;
            }

            // Policy
            string policyErr = PasswordRules.CheckPasswordFormat(txtNew.Text);
            // An empty result from PasswordRules means every rule passed.
            if (!string.IsNullOrEmpty(policyErr))
            {
                ShowError(policyErr);
                return;
            }

            try
            {
                // The update call below runs synchronously on the UI thread, so the buttons are
                // disabled until finally restores them.
                SetBusy(true);

                // The current password goes in the password field and the new one in newpassword.
                var req = new TaldeTo.Login.UpdateMyPasswordRequest
                {
                    username = _username,
                    password = txtOld.Text,
                    newpassword = txtNew.Text
                };
                cUtilities.Log("UpdateMyPasswordRequest initialized");

                var login = new TaldeTo.Login(cConfiguration.TaldeTo_Trans_URL, cConfiguration.TaldeTo_Stats_URL);
                // Any exception from here on, including one from _global, ends in the outer catch
                // and is shown as an error.
                login.Proxy = _global.getProxy();
                login.UsePreconfigProxy = false;
                cUtilities.Log("TaldeTo Login client initialized (UpdateMyPassword)");

                TaldeTo.Login.UpdateMyPasswordReply reply;
                try
                {
                    // 60s timeout
                    reply = login.UpdateMyPassword(req, 60);
                }
                catch 
                {
                    // The rethrow hands the exception to the outer catch, which shows its message.
                    throw;
                }


                // The match ignores case, so "success" also closes the dialog.
                if (reply != null && string.Equals(reply.response, "SUCCESS", StringComparison.OrdinalIgnoreCase))
                {
                    // Success: close OK
                    Outcome = CloseReasonEx.Ok;
                    // DialogResult is set before Close, so a modal caller receives OK.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }
                else
                {
                    // Failure: prefer server description; fallback to response/code
                    string msg = (reply != null && !string.IsNullOrWhiteSpace(reply.description))
                        ? reply.description
                        : (reply != null
                            ? $"Update password failed: {reply.response ?? "UNKNOWN"}" + (string.IsNullOrWhiteSpace(reply.responsecode) ? "" : $" ({reply.responsecode})")
                            : "Update password failed: No reply received.");
                    // The description is used when it is not blank; otherwise, for example,
                    // response "FAIL" with code "42" gives "Update password failed: FAIL (42)",
                    // and a null reply gives the no-reply text.
                    ShowError(msg);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowError("Error updating password: " + ex.Message);
                return;
            }
            finally
            {
                // Restore the form state unless the form has already been closed.
                if(!this.IsDisposed && this.Visible)
                { 
                // On every failure path the form is still visible, so the buttons and the cursor
                // are restored here.
                SetBusy(false);
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Outcome = CloseReasonEx.Cancel;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            Outcome = CloseReasonEx.Skip;
            // Ignore lets callers tell a skip apart from a cancel by DialogResult alone.
            this.DialogResult = DialogResult.Ignore;
            this.Close();
        }

        private void ShowError(string message)
        {
            // A null message is treated as empty, and the panel is shown only when there is text.
            lblError.Text = message ?? "";
            pnlError.Visible = !string.IsNullOrEmpty(message);
            // Showing or hiding pnlError moves every panel below it, so the height is fitted
            // again.
            RecalculateFormHeight();
        }

        private void ClearError()
        {
            ShowError("");
            RecalculateFormHeight();
        }

        private void SetBusy(bool busy)
        {
            btnOK.Enabled = !busy;
            btnCancel.Enabled = !busy;
            btnSkip.Enabled = !busy;
            // This sets the cursor on the form itself.
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }
    }

}
