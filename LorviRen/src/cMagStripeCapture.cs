using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Catches a card swipe from a keyboard-wedge reader, which types the card's track 1 data
    /// (%B card number ^ name ^ expiry and service data ?) like keys into whatever screen has the
    /// focus. The keys of a swipe are kept out of the focused control and handed to the callback
    /// as one MagStripeCaptured.
    /// </summary>
    public class cMagStripeCapture : IMessageFilter
    {
        // %B, up to 19 digits, ^name^, YYMM, the rest of the track, ?
        private static readonly Regex Track1 = new Regex(@"^%B\d{1,19}\^[^\^]{0,26}\^\d{4}[^?]*\?$");

        private readonly int timeout_seconds;
        private readonly dlgMagStripeCaptured on_captured;
        private readonly StringBuilder buffer = new StringBuilder();
        private DateTime started = DateTime.MinValue;
        private Form held_by;

        /// <summary>
        /// Watches the given form at once; a swipe must end within timeout_seconds of its "%".
        /// </summary>
        public cMagStripeCapture(Form form, int timeout_seconds, dlgMagStripeCaptured on_captured)
        {
            this.timeout_seconds = timeout_seconds;
            this.on_captured = on_captured;
            Initialize_MagSwipe_Watchers(form);
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// Sees each key before any control does. Enter and Tab act on their key down, before a
        /// key press, so the held keys are given back first: a reader's track data holds neither
        /// before its "?".
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100;
            Keys key = (Keys)(int)m.WParam;
            if (m.Msg == WM_KEYDOWN && buffer.Length > 0 && (key == Keys.Enter || key == Keys.Tab))
            {
                Give_Back(held_by);
            }
            return false;
        }

        /// <summary>
        /// Lets the form see its controls' keys first; attaching twice to one form attaches once.
        /// </summary>
        public void Initialize_MagSwipe_Watchers(Form form)
        {
            form.KeyPreview = true;
            form.KeyPress -= Form_KeyPress;
            form.KeyPress += Form_KeyPress;
        }

        private void Form_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (buffer.Length > 0 && DateTime.Now.Subtract(started).TotalSeconds > timeout_seconds)
            {
                // Too slow for a reader: it was typed by hand, so it goes where it was typed.
                Give_Back(sender as Form);
            }

            if (buffer.Length == 0)
            {
                if (e.KeyChar != '%')
                {
                    return;
                }
                started = DateTime.Now;
                held_by = sender as Form;
                buffer.Append(e.KeyChar);
                e.Handled = true;
                return;
            }

            buffer.Append(e.KeyChar);
            e.Handled = true;

            if (buffer.Length == 2 && e.KeyChar != 'B')
            {
                // "%" followed by anything but "B" is not track data.
                Give_Back(sender as Form);
                return;
            }

            if (e.KeyChar == '?')
            {
                string swipe = buffer.ToString();
                if (Track1.IsMatch(swipe))
                {
                    buffer.Clear();
                    on_captured?.Invoke(new MagStripeCaptured(swipe));
                }
                else
                {
                    Give_Back(sender as Form);
                }
            }
        }

        /// <summary>
        /// Types the kept keys into the form's focused text box after all, and starts over.
        /// </summary>
        private void Give_Back(Form form)
        {
            string text = buffer.ToString();
            buffer.Clear();

            Control focused = form;
            while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
            {
                focused = ((ContainerControl)focused).ActiveControl;
            }

            TextBoxBase box = focused as TextBoxBase;
            if (box != null && !box.ReadOnly)
            {
                box.SelectedText = text;
            }
        }
    }
}
