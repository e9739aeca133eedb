using System;

namespace LorviRen
{
    public delegate void dlgMagStripeCaptured(MagStripeCaptured evt);

    /// <summary>
    /// One card swipe caught by cMagStripeCapture: the track data as the reader typed it, from the
    /// start sentinel "%" to the end sentinel "?".
    /// </summary>
    public class MagStripeCaptured : EventArgs
    {
        public string MagStripe;

        public MagStripeCaptured(string magstripe)
        {
            MagStripe = magstripe;
        }
    }
}
