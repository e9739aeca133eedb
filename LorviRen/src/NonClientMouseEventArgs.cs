/*
 * Carries a mouse event together with a hit-test code and a Handled flag, both settable by
 * handlers; button, click count, position and wheel delta live in the base MouseEventArgs.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace LorviRen
{
    [DebuggerStepThrough]
    public class NonClientMouseEventArgs : MouseEventArgs
    {
        private int _hitTest;

        /// <summary>
        /// Starts false because the constructor never sets it, so only a handler can mark the event
        /// handled.
        /// </summary>
        private bool _handled;

        public NonClientMouseEventArgs(
            MouseButtons button,
            int clicks,
            int x,
            int y,
            int delta,
            int hitTest) : base(button, clicks, x, y, delta)
        {
            _hitTest = hitTest;
        }

        public int HitTest
        {
            get { return _hitTest; }
            set { _hitTest = value; }
        }

        public bool Handled
        {
            get { return _handled;}
            set { _handled = value;}
        }
    }
}
