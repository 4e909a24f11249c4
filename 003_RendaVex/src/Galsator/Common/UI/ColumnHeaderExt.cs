using System.Windows.Forms;

namespace Galsator.Common.UI
{
    /// <summary>
    /// A document list column that the user may hide (Visible) and the server may forbid
    /// (Accessible).
    /// </summary>
    public class ColumnHeaderExt : ColumnHeader
    {
        public bool Visible { get; set; } = true;
        public bool Accessible { get; set; } = true;

        public ColumnHeaderExt()
        {
        }

        public ColumnHeaderExt(string text, int width)
        {
            Text = text;
            Width = width;
        }

        public new object Clone()
        {
            var copy = new ColumnHeaderExt(Text, Width);
            copy.TextAlign = TextAlign;
            copy.Visible = Visible;
            copy.Accessible = Accessible;
            return copy;
        }
    }
}
