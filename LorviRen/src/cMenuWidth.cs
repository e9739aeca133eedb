namespace LorviRen
{
    /// <summary>
    /// The two widths one main-menu item takes (image only, image and text) and the one the menu
    /// line is currently planning to give it.
    /// </summary>
    public class cMenuWidth
    {
        public int Iconic_Width;
        public int Textual_Width;
        public int Proposed_Width;

        /// <summary>
        /// Proposed_Width starts at the textual width, the width the item has when it shows its
        /// text.
        /// </summary>
        public cMenuWidth(int iconic_width, int textual_width)
        {
            Iconic_Width = iconic_width;
            Textual_Width = textual_width;
            Proposed_Width = textual_width;
        }
    }
}
