using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace LorviRen
{
    public delegate void dlgOnMoved();

    /// <summary>
    /// A form that draws its own frame instead of the system's: the window gets no system caption
    /// or sizing frame, the FormStyle's ClientAreaPadding becomes the frame around the client
    /// controls, and that frame is painted from the FormStyle and sized by dragging its edges.
    /// </summary>
    public class CustomBorderForm : Form
    {
        // Hit-test codes of the frame, numbered as Windows numbers them.
        private const int HTCLIENT = 1;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTBORDER = 18;

        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;
        private const int WS_EX_DLGMODALFRAME = 0x00000001;
        private const int WS_EX_WINDOWEDGE = 0x00000100;
        private const int WS_EX_CLIENTEDGE = 0x00000200;

        // How far along an edge from a corner a press sizes both edges of that corner.
        private const int CornerSize = 12;

        private FormStyle _formStyle = new FormStyle();
        private bool _hideTitle = false;
        private int _sizing_hit = 0;
        private Point _sizing_start;
        private Rectangle _sizing_bounds;

        public CustomBorderForm()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        #region Properties
        public FormStyle FormStyle
        {
            get { return _formStyle; }
            set
            {
                _formStyle = value ?? new FormStyle();
                Padding = _formStyle.ClientAreaPadding;
                Invalidate();
            }
        }

        /// <summary>
        /// Paints the frame into an off-screen bitmap first and copies it in one step.
        /// </summary>
        public bool NonClientAreaDoubleBuffering { get; set; }

        /// <summary>
        /// Leaves the icon and title text out of the frame.
        /// </summary>
        public bool HideTitle
        {
            get { return _hideTitle; }
            set
            {
                _hideTitle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The system draws no caption or frame; this form draws its own.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style &= ~(WS_CAPTION | WS_THICKFRAME);
                cp.ExStyle &= ~(WS_EX_DLGMODALFRAME | WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE);
                return cp;
            }
        }

        private bool Sizable
        {
            get
            {
                return WindowState == FormWindowState.Normal &&
                    (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow);
            }
        }

        private Rectangle ClientAreaBounds
        {
            get
            {
                Rectangle r = ClientRectangle;
                Padding p = _formStyle.ClientAreaPadding;
                return Rectangle.FromLTRB(r.Left + p.Left, r.Top + p.Top, r.Right - p.Right, r.Bottom - p.Bottom);
            }
        }
        #endregion

        /// <summary>
        /// Under X11 without a window manager (mono on Xvfb) nothing activates a new window, so a
        /// form that no one has activated by the time it is shown raises its own Activated.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (ActiveForm == null)
            {
                OnActivated(EventArgs.Empty);
            }
        }

        #region Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle bounds = ClientRectangle;
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            using (Region clip = new Region(bounds))
            {
                clip.Exclude(ClientAreaBounds);

                if (NonClientAreaDoubleBuffering)
                {
                    using (Bitmap buffer = new Bitmap(bounds.Width, bounds.Height))
                    using (Graphics g = Graphics.FromImage(buffer))
                    {
                        g.Clear(BackColor);
                        OnNonClientAreaPaint(new NonClientPaintEventArgs(g, bounds, clip));
                        GraphicsState state = e.Graphics.Save();
                        e.Graphics.SetClip(clip, CombineMode.Intersect);
                        e.Graphics.DrawImageUnscaled(buffer, 0, 0);
                        e.Graphics.Restore(state);
                    }
                }
                else
                {
                    OnNonClientAreaPaint(new NonClientPaintEventArgs(e.Graphics, bounds, clip));
                }
            }
        }

        /// <summary>
        /// Draws the frame image of the normal state and, unless HideTitle, the icon and title in
        /// the top of the frame; nothing is drawn outside e.ClipRegion.
        /// </summary>
        protected virtual void OnNonClientAreaPaint(NonClientPaintEventArgs e)
        {
            Graphics g = e.Graphics;
            GraphicsState state = g.Save();
            g.SetClip(e.ClipRegion, CombineMode.Intersect);

            DrawStateImage(g, e.Bounds, _formStyle.NormalState);

            if (!_hideTitle)
            {
                DrawTitle(g, e.Bounds);
            }

            g.Restore(state);
        }

        private static void DrawStateImage(Graphics g, Rectangle bounds, FormStateStyle style)
        {
            Image img = style.Image;
            if (img == null)
            {
                return;
            }

            if (style.SizeMode == ImageSizeMode.Normal)
            {
                g.DrawImage(img, new Rectangle(bounds.Location, img.Size));
                return;
            }

            // Nine parts: the corners keep their size, the edges stretch along one side and the
            // middle both ways.
            Padding m = style.StretchMargins;
            int[] sx = { 0, m.Left, img.Width - m.Right, img.Width };
            int[] sy = { 0, m.Top, img.Height - m.Bottom, img.Height };
            int[] dx = { bounds.Left, bounds.Left + m.Left, bounds.Right - m.Right, bounds.Right };
            int[] dy = { bounds.Top, bounds.Top + m.Top, bounds.Bottom - m.Bottom, bounds.Bottom };

            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Rectangle src = Rectangle.FromLTRB(sx[i], sy[j], sx[i + 1], sy[j + 1]);
                    Rectangle dst = Rectangle.FromLTRB(dx[i], dy[j], dx[i + 1], dy[j + 1]);
                    if (src.Width > 0 && src.Height > 0 && dst.Width > 0 && dst.Height > 0)
                    {
                        // Each part is copied out before it is scaled: libgdiplus (mono) draws
                        // nothing when it scales a part of an image in place.
                        using (Bitmap part = ((Bitmap)img).Clone(src, PixelFormat.Format32bppArgb))
                        {
                            g.DrawImage(part, dst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The title band is the top of the frame; the icon takes its height less the icon padding,
        /// and the text follows it, first in the shadow colour one pixel down and right.
        /// </summary>
        private void DrawTitle(Graphics g, Rectangle bounds)
        {
            Padding ip = _formStyle.IconPadding;
            Rectangle band = new Rectangle(bounds.Left, bounds.Top, bounds.Width, _formStyle.ClientAreaPadding.Top);
            int x = band.Left + ip.Left;

            int icon_size = band.Height - ip.Top - ip.Bottom;
            if (ShowIcon && Icon != null && icon_size > 0)
            {
                g.DrawIcon(Icon, new Rectangle(x, band.Top + ip.Top, icon_size, icon_size));
                x += icon_size + ip.Right;
            }

            Rectangle text = new Rectangle(x, band.Top, Math.Max(0, band.Right - x), band.Height);
            TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;
            if (_formStyle.TitleShadowColor != Color.Transparent)
            {
                Rectangle shadow = text;
                shadow.Offset(1, 1);
                TextRenderer.DrawText(g, Text, _formStyle.TitleFont, shadow, _formStyle.TitleShadowColor, flags);
            }
            TextRenderer.DrawText(g, Text, _formStyle.TitleFont, text, _formStyle.TitleColor, flags);
        }
        #endregion

        #region Frame Mouse Handling
        private int HitTest(Point p)
        {
            if (ClientAreaBounds.Contains(p))
            {
                return HTCLIENT;
            }
            if (!Sizable)
            {
                return HTBORDER;
            }

            Rectangle r = ClientRectangle;
            Padding pad = _formStyle.ClientAreaPadding;
            bool onLeft = p.X < r.Left + pad.Left;
            bool onRight = p.X >= r.Right - pad.Right;
            bool onTop = p.Y < r.Top + pad.Top;
            bool onBottom = p.Y >= r.Bottom - pad.Bottom;
            bool nearLeft = p.X < r.Left + CornerSize;
            bool nearRight = p.X >= r.Right - CornerSize;
            bool nearTop = p.Y < r.Top + CornerSize;
            bool nearBottom = p.Y >= r.Bottom - CornerSize;

            if ((onTop && nearLeft) || (onLeft && nearTop)) return HTTOPLEFT;
            if ((onTop && nearRight) || (onRight && nearTop)) return HTTOPRIGHT;
            if ((onBottom && nearLeft) || (onLeft && nearBottom)) return HTBOTTOMLEFT;
            if ((onBottom && nearRight) || (onRight && nearBottom)) return HTBOTTOMRIGHT;
            if (onLeft) return HTLEFT;
            if (onRight) return HTRIGHT;
            if (onTop) return HTTOP;
            if (onBottom) return HTBOTTOM;
            return HTBORDER;
        }

        private static Cursor SizingCursor(int hit)
        {
            switch (hit)
            {
                case HTLEFT:
                case HTRIGHT:
                    return Cursors.SizeWE;
                case HTTOP:
                case HTBOTTOM:
                    return Cursors.SizeNS;
                case HTTOPLEFT:
                case HTBOTTOMRIGHT:
                    return Cursors.SizeNWSE;
                case HTTOPRIGHT:
                case HTBOTTOMLEFT:
                    return Cursors.SizeNESW;
                default:
                    return Cursors.Default;
            }
        }

        /// <summary>
        /// Called for a press on the frame before it starts sizing; a handler may change HitTest,
        /// or set Handled to keep the press from sizing the form.
        /// </summary>
        protected virtual void OnNonClientMouseDown(NonClientMouseEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            int hit = HitTest(e.Location);
            if (hit == HTCLIENT)
            {
                return;
            }

            NonClientMouseEventArgs args = new NonClientMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, hit);
            OnNonClientMouseDown(args);

            if (!args.Handled && e.Button == MouseButtons.Left && Sizable && SizingCursor(args.HitTest) != Cursors.Default)
            {
                _sizing_hit = args.HitTest;
                _sizing_start = PointToScreen(e.Location);
                _sizing_bounds = Bounds;
                Capture = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_sizing_hit == 0)
            {
                Cursor = Sizable ? SizingCursor(HitTest(e.Location)) : Cursors.Default;
                return;
            }

            Point now = Cursor.Position;
            int dx = now.X - _sizing_start.X;
            int dy = now.Y - _sizing_start.Y;
            int left = _sizing_bounds.Left, top = _sizing_bounds.Top, right = _sizing_bounds.Right, bottom = _sizing_bounds.Bottom;

            if (_sizing_hit == HTLEFT || _sizing_hit == HTTOPLEFT || _sizing_hit == HTBOTTOMLEFT) left += dx;
            if (_sizing_hit == HTRIGHT || _sizing_hit == HTTOPRIGHT || _sizing_hit == HTBOTTOMRIGHT) right += dx;
            if (_sizing_hit == HTTOP || _sizing_hit == HTTOPLEFT || _sizing_hit == HTTOPRIGHT) top += dy;
            if (_sizing_hit == HTBOTTOM || _sizing_hit == HTBOTTOMLEFT || _sizing_hit == HTBOTTOMRIGHT) bottom += dy;

            // The size stays within MinimumSize and MaximumSize (0 means no limit); the edge that
            // moved gives way.
            int width = Limit(right - left, MinimumSize.Width, MaximumSize.Width);
            int height = Limit(bottom - top, MinimumSize.Height, MaximumSize.Height);
            if (left != _sizing_bounds.Left) left = right - width; else right = left + width;
            if (top != _sizing_bounds.Top) top = bottom - height; else bottom = top + height;

            Bounds = Rectangle.FromLTRB(left, top, right, bottom);
        }

        private static int Limit(int value, int minimum, int maximum)
        {
            if (maximum > 0 && value > maximum) value = maximum;
            if (value < minimum) value = minimum;
            return Math.Max(value, 1);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_sizing_hit != 0)
            {
                _sizing_hit = 0;
                Capture = false;
            }
        }

        /// <summary>
        /// The pointer went into a child control: the children take the form's cursor, so it goes
        /// back to the default one.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_sizing_hit == 0)
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion
    }
}
