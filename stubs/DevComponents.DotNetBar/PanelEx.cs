// Stand-in for DevComponents.DotNetBar (a commercial control suite that is not to be had):
// a panel that paints its Text in its Style's font and colours, StyleMouseOver's font under the mouse.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Paints a gradient from BackColor1 to BackColor2, an optional single-line border and the Text
    /// with ellipsis trimming. While the mouse is over an enabled panel, StyleMouseOver's font and
    /// fore colour are used. Named colour-scheme parts resolve to fixed RGB values for each style
    /// rather than coming from a colour table. CanvasColor, BackgroundImageAlpha and the mouse-over
    /// backgrounds are stored but never painted.
    /// </summary>
    public enum eDotNetBarStyle { StyleManagerControlled, Office2007 }

    public enum eColorSchemePart { None, PanelBackground, PanelBackground2, PanelBorder }

    public enum eBorderType { None, SingleLine }

    public class ItemStyleColor
    {
        private Color _color = Color.Empty;

        public int Alpha { get; set; } = 255;
        public eColorSchemePart ColorSchemePart { get; set; }

        public Color Color
        {
            get { return _color; }
            set { _color = value; ColorSchemePart = eColorSchemePart.None; }
        }

        /// <summary>The colour to paint, or Empty when there is nothing to paint.</summary>
        internal Color Resolve(eDotNetBarStyle style)
        {
            bool office = style == eDotNetBarStyle.Office2007;
            switch (ColorSchemePart)
            {
                case eColorSchemePart.PanelBackground: return office ? Color.FromArgb(239, 239, 239) : Color.FromArgb(227, 239, 255);
                case eColorSchemePart.PanelBackground2: return office ? Color.FromArgb(214, 214, 214) : Color.FromArgb(175, 210, 255);
                case eColorSchemePart.PanelBorder: return office ? Color.Gray : Color.FromArgb(101, 147, 207);
            }
            return (Alpha == 0 || _color.A == 0) ? Color.Empty : Color.FromArgb(Alpha * _color.A / 255, _color);
        }
    }

    public class ItemStyle
    {
        public ItemStyleColor BackColor1 { get; } = new ItemStyleColor();
        public ItemStyleColor BackColor2 { get; } = new ItemStyleColor();
        public ItemStyleColor ForeColor { get; } = new ItemStyleColor();
        public ItemStyleColor BorderColor { get; } = new ItemStyleColor();
        public eBorderType Border { get; set; }
        public Font Font { get; set; }
        public int GradientAngle { get; set; }
        public StringAlignment LineAlignment { get; set; } = StringAlignment.Center;
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public byte BackgroundImageAlpha { get; set; } = 255;
    }

    public class PanelEx : Control
    {
        private bool _mouseOver;

        public PanelEx()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ItemStyle Style { get; } = new ItemStyle();
        public ItemStyle StyleMouseOver { get; } = new ItemStyle();

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _mouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _mouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            Color back1 = Style.BackColor1.Resolve(ColorSchemeStyle);
            Color back2 = Style.BackColor2.Resolve(ColorSchemeStyle);
            if (back1 != Color.Empty && bounds.Width > 0 && bounds.Height > 0)
            {
                using (Brush brush = new LinearGradientBrush(bounds, back1, back2 == Color.Empty ? back1 : back2, Style.GradientAngle))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
            if (Style.Border == eBorderType.SingleLine)
            {
                using (Pen pen = new Pen(Style.BorderColor.Resolve(ColorSchemeStyle)))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, bounds.Width - 1, bounds.Height - 1);
                }
            }
            ItemStyle style = _mouseOver && Enabled ? StyleMouseOver : Style;
            Color fore = Enabled ? (style.ForeColor.Color.IsEmpty ? Style.ForeColor.Color : style.ForeColor.Color) : SystemColors.GrayText;
            Rectangle text = new Rectangle(bounds.X + Style.MarginLeft, bounds.Y, bounds.Width - Style.MarginLeft - Style.MarginRight, bounds.Height);
            Font font = style.Font ?? Style.Font ?? Font;
            using (Brush brush = new SolidBrush(fore.IsEmpty ? ForeColor : fore))
            using (StringFormat format = new StringFormat { LineAlignment = Style.LineAlignment, Trimming = StringTrimming.EllipsisCharacter })
            {
                e.Graphics.DrawString(Text, font, brush, text, format);
                if (font.Underline)
                {
                    // Drawn here, as not every graphics library underlines by itself.
                    SizeF size = e.Graphics.MeasureString(Text, font, text.Width, format);
                    float top = Style.LineAlignment == StringAlignment.Near ? text.Top
                        : Style.LineAlignment == StringAlignment.Far ? text.Bottom - size.Height : text.Top + (text.Height - size.Height) / 2;
                    using (Pen pen = new Pen(brush))
                    {
                        e.Graphics.DrawLine(pen, text.Left, top + size.Height - 2, text.Left + size.Width, top + size.Height - 2);
                    }
                }
            }
        }
    }
}
