/*
 * Pairs the text a list control shows with a stored value; ToString returns Text, so the control
 * displays the text while code reads Value.
 */
namespace LorviRen
{
    public class cComboboxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public cComboboxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
