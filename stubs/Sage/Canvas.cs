// Stand-in for the maker's designer canvas (Sage.Designer.DesignSurface): draws the report's
// sections at the design scale, reports the mouse position and the section under it to the
// host's status bar, and lets a section's height be dragged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Sage.Reporting.Engine.Model;
using Sage.Reporting.Model;
using Outer = Sage.Reporting.Engine.UserInterface.DesignSurface;

namespace Sage.Designer
{
    public class DesignSurface : Control
    {
        private const int BandHeight = 16;
        private readonly Outer _outer;
        private Section _resizing;

        internal DesignSurface(Outer outer)
        {
            _outer = outer;
            BackColor = Color.White;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        private Report Report
        {
            get { return _outer.Report as Report; }
        }

        private float PixelsPerUnit
        {
            get { return (Report != null && Report.Units == "cm" ? 96f / 2.54f : 96f) * _outer.DesignScale; }
        }

        /// <summary>The sections drawn, with their top and bottom in pixels.</summary>
        private IEnumerable<Tuple<Section, int, int>> Bands()
        {
            int y = 0;
            foreach (Section section in Report == null ? new List<Section>() : Report.Sections)
            {
                if (_outer.IsPreview && (!section.Visible || section.SuppressPrinting))
                {
                    continue;
                }
                int top = y + (_outer.IsPreview ? 0 : BandHeight);
                y = top + (int)(section.Dimension.Height * PixelsPerUnit);
                yield return Tuple.Create(section, top, y);
            }
        }

        /// <summary>The host's status bar, which serves the designer's status calls too.</summary>
        private Sage.Designer.Model.IStatusBarService Status
        {
            get { return _outer.GetService(typeof(Sage.Reporting.Engine.UserInterface.IStatusBarService)) as Sage.Designer.Model.IStatusBarService; }
        }

        internal void UpdateSize()
        {
            Visible = Report != null;
            Size = Report == null ? Size.Empty : new Size((int)(Sage.Xml.ReportXml.Width(Report) * PixelsPerUnit), Math.Max(1, Bands().Select(l => l.Item3).DefaultIfEmpty(0).Max()));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            foreach (var band in Bands())
            {
                if (!_outer.IsPreview)
                {
                    Rectangle title = new Rectangle(0, band.Item2 - BandHeight, Width, BandHeight);
                    e.Graphics.FillRectangle(SystemBrushes.Control, title);
                    e.Graphics.DrawString(band.Item1.Name, Font, SystemBrushes.ControlText, title.Location);
                }
                Rectangle body = new Rectangle(0, band.Item2, Width - 1, band.Item3 - band.Item2 - 1);
                if (!band.Item1.Visible)
                {
                    using (Brush hatch = new HatchBrush(HatchStyle.BackwardDiagonal, Color.LightGray, Color.White))
                    {
                        e.Graphics.FillRectangle(hatch, body);
                    }
                }
                e.Graphics.DrawRectangle(Pens.Silver, body);
            }
        }

        private string Format(float pixels)
        {
            return PointFConverter.Format(pixels / PixelsPerUnit, Report);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Sage.Designer.Model.IStatusBarService status = Status;
            if (_resizing != null && e.Button == MouseButtons.Left)
            {
                var band = Bands().First(l => l.Item1 == _resizing);
                _resizing.Dimension = new SizeF(_resizing.Dimension.Width, Math.Max(0f, (e.Y - band.Item2) / PixelsPerUnit));
                UpdateSize();
                _outer.OnSectionResized();
            }
            var under = Bands().FirstOrDefault(l => e.Y >= l.Item2 - BandHeight && e.Y <= l.Item3);
            Cursor = under != null && Math.Abs(e.Y - under.Item3) <= 3 && !_outer.IsPreview ? Cursors.SizeNS : Cursors.Default;
            if (status != null)
            {
                status.SetLocation(Format(e.X), Format(e.Y));
                status.SetDimension(under == null ? null : Format(Width), under == null ? null : Format(under.Item3 - under.Item2));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var edge = _outer.IsPreview ? null : Bands().FirstOrDefault(l => Math.Abs(e.Y - l.Item3) <= 3);
            _resizing = edge == null ? null : edge.Item1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _resizing = null;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Sage.Designer.Model.IStatusBarService status = Status;
            if (status != null)
            {
                status.SetLocation(null, null);
                status.SetDimension(null, null);
            }
        }

        /// <summary>One printed page as an image, at 50 pixels a unit.</summary>
        internal Bitmap DrawPage(List<Section> sections, int page)
        {
            const float scale = 50f;
            Bitmap image = new Bitmap((int)(Sage.Xml.ReportXml.Width(Report) * scale), (int)(Outer.PageHeight * scale));
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                float y = -(page - 1) * Outer.PageHeight * scale;
                foreach (Section section in sections)
                {
                    float height = section.Dimension.Height * scale;
                    g.DrawRectangle(Pens.Gray, 0, y, image.Width - 1, height);
                    g.DrawString(section.Name, SystemFonts.DefaultFont, Brushes.Black, 2, y + 2);
                    y += height;
                }
            }
            return image;
        }
    }
}
