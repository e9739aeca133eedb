using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Message boxes in the program's own flat look: a bright-bordered window with the caption on
    /// the blue swish, the message, and OK.
    /// </summary>
    public static class FlatDialog
    {
        /// <summary>
        /// Shows the message and waits until the user closes it with OK (or Enter or Esc).
        /// </summary>
        public static void Announcement(string message, string caption = "Message")
        {
            using (frmAnnouncement dlg = new frmAnnouncement(message, caption))
            {
                dlg.ShowDialog();
            }
        }

        private class frmAnnouncement : WhiteMetroForm
        {
            private Label lblCaption;
            private Label lblMessage;
            private Button btnOK;

            public frmAnnouncement(string message, string caption)
                : base(true)
            {
                lblCaption = new Label();
                lblMessage = new Label();
                btnOK = new Button();
                SuspendLayout();

                lblCaption.BackColor = Color.FromArgb(226, 241, 252);
                lblCaption.Dock = DockStyle.Top;
                lblCaption.Font = new Font("Segoe UI", 11F, FontStyle.Bold, GraphicsUnit.Point);
                lblCaption.Height = 36;
                lblCaption.Padding = new Padding(10, 0, 0, 0);
                lblCaption.Text = caption ?? "";
                lblCaption.TextAlign = ContentAlignment.MiddleLeft;

                lblMessage.Dock = DockStyle.Fill;
                lblMessage.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
                lblMessage.Padding = new Padding(12);
                lblMessage.Text = message ?? "";

                btnOK.DialogResult = DialogResult.OK;
                btnOK.Size = new Size(90, 27);
                btnOK.Text = "OK";
                btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

                BackColor = Color.White;
                ClientSize = new Size(420, 100 + MessageHeight(message));
                btnOK.Location = new Point(ClientSize.Width - btnOK.Width - 13, ClientSize.Height - btnOK.Height - 12);
                Controls.Add(btnOK);
                Controls.Add(lblMessage);
                Controls.Add(lblCaption);
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterScreen;
                Text = caption ?? "";
                AcceptButton = btnOK;
                CancelButton = btnOK;
                ResumeLayout(false);
            }

            /// <summary>
            /// The height the message needs at the dialog's width, so long messages aren't cut off.
            /// </summary>
            private int MessageHeight(string message)
            {
                Size needed = TextRenderer.MeasureText(message ?? "", lblMessage.Font, new Size(420 - 24, 0), TextFormatFlags.WordBreak);
                return Math.Min(400, needed.Height);
            }
        }
    }
}
