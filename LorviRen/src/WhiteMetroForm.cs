/*
 * Draws a custom border from one of two border images stretched around the client area, with small
 * white Tahoma title text. The constructors store the BrightBorder choice, then build the style
 * from it. Form_Movement_Handle turns any control into a drag handle whose mouse handlers share
 * the drag flag and grab offset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LorviRen
{
    public class WhiteMetroForm : CustomBorderForm
    {
        #region Design Tools

        public WhiteMetroForm()
        {
            // BrightBorder must be set before CreateFormStyle runs, because that method reads it
            // to pick the border image.
            BrightBorder = false;
            this.FormStyle = CreateFormStyle();
        }

        public WhiteMetroForm(bool brightBorder)
        {
            BrightBorder = brightBorder;
            this.FormStyle = CreateFormStyle();
        }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        private FormStyle CreateFormStyle()
        {
            FormStyle formstyle = new FormStyle();

            if (BrightBorder)
            {
               formstyle.NormalState.Image = Properties.Resources.BrightBorder;
            }
            else
            {
               formstyle.NormalState.Image = Properties.Resources.Border;
            }

            formstyle.NormalState.SizeMode = ImageSizeMode.Stretched;
            formstyle.NormalState.StretchMargins = new Padding(3, 3, 3, 3);
            formstyle.TitleColor = Color.White;
            formstyle.TitleShadowColor = Color.White;
            formstyle.TitleFont = new Font("Tahoma", 6, FontStyle.Regular);
            formstyle.ClientAreaPadding = new Padding(3, 3, 3, 3);
            formstyle.IconPadding = new Padding(3, 3, 0, 0);

            // Building the style also turns on non-client double buffering.
            NonClientAreaDoubleBuffering = true;

            return formstyle;
        }

        #region Form Movement Call

        private bool _dragging = false;
        private Point _start_point = new Point(0, 0);
        public dlgOnMoved _onmoved = null;
        public bool BrightBorder = false;

        public void Form_Movement_Handle(Control sender)
        {
            // Removing each handler before adding it means repeated calls on the same control
            // leave one subscription per event.
            sender.MouseDown -= new MouseEventHandler(FormMover_MouseDown);
            sender.MouseDown += new MouseEventHandler(FormMover_MouseDown);
            sender.MouseUp -= new MouseEventHandler(FormMover_MouseUp);
            sender.MouseUp += new MouseEventHandler(FormMover_MouseUp);
            sender.MouseMove -= new MouseEventHandler(FormMover_MouseMove);
            sender.MouseMove += new MouseEventHandler(FormMover_MouseMove);
        }

        public void FormMover_MouseDown(object sender, MouseEventArgs e)
        {
            // Only presses in the top 80 pixels of the sender start a drag, and the press point is
            // kept as the grab offset.
            if (e.Y < 80)
            {
                _dragging = true;
                _start_point = new Point(e.X, e.Y);
            }
        }

        public void FormMover_MouseUp(object sender, MouseEventArgs e)
        {
            // This runs on every release, so _onmoved is called even when no drag started.
            _dragging = false;

            if (_onmoved != null)
            {
                _onmoved();
            }
        }

        public void FormMover_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                Point p1 = this.PointToScreen(e.Location);
                // The cursor's screen point minus the grab offset becomes the new location:
                // grabbing at (10, 20) with the cursor at screen (500, 300) puts the form at (490,
                // 280).
                this.Location = new Point(p1.X - _start_point.X, p1.Y - _start_point.Y);
            }
        }

        #endregion
    }
}
