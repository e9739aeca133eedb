using System.Drawing;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// How an image fills the frame: Normal draws it once at its own size from the top left;
    /// Stretched keeps the StretchMargins edges unscaled and stretches the rest between them.
    /// </summary>
    public enum ImageSizeMode
    {
        Normal,
        Stretched
    }

    /// <summary>
    /// The frame image of one window state and how it is sized.
    /// </summary>
    public class FormStateStyle
    {
        public Image Image;
        public ImageSizeMode SizeMode = ImageSizeMode.Normal;
        public Padding StretchMargins = Padding.Empty;
    }

    /// <summary>
    /// The look of a CustomBorderForm's frame: its image, the title's colours and font, the
    /// width of the frame around the client area and where the icon sits in it.
    /// </summary>
    public class FormStyle
    {
        public FormStateStyle NormalState = new FormStateStyle();
        public Color TitleColor = SystemColors.ActiveCaptionText;
        public Color TitleShadowColor = Color.Transparent;
        public Font TitleFont = SystemFonts.CaptionFont;
        public Padding ClientAreaPadding = Padding.Empty;
        public Padding IconPadding = Padding.Empty;
    }
}
