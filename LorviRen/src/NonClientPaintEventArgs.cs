/*
 * Bundles the Graphics, bounding rectangle and clip region that a non-client paint handler
 * receives; all three are fixed at construction and exposed read-only.
 */
using System.Diagnostics;
using System.Drawing;

namespace LorviRen
{
    [DebuggerStepThrough]
    public class NonClientPaintEventArgs : System.EventArgs
    {
        private Rectangle _bounds;
        private Region _clipRegion;
        private Graphics _graphics;

        /// <summary>
        /// Stores each argument as given with no checks, so a null Graphics or region passes
        /// straight through to handlers.
        /// </summary>
        public NonClientPaintEventArgs(Graphics g,
                                       Rectangle bounds,
                                       Region clipRegion)
        {
            _graphics = g;
            _bounds = bounds;
            _clipRegion = clipRegion;
        }

        public Rectangle Bounds
        {
            get { return _bounds; }
        }

        public Region ClipRegion
        {
            get { return _clipRegion; }
        }

        public Graphics Graphics
        {
            get { return _graphics; }
        }
    }
}
