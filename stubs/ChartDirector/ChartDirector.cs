// Stand-in for the ChartDirector chart library, which no package registry serves. Only the members
// SSDWidget calls, written from those calls: a pie chart with a legend, drawn with WPF and saved as
// a PNG. Colours are 0xRRGGBB; a high byte of 0xFF makes a colour transparent.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ChartDirector
{
    public static class Chart
    {
        public const int DataColor = 0x1000;
        public const int TopCenter = 8;
        public const int Transparent = unchecked((int)0xFF000000);

        // No code unlocks anything here: every code is refused.
        public static string setLicenseCode(string code)
        {
            return "License code refused";
        }

        internal static Brush ToBrush(int color)
        {
            byte alpha = (byte)(255 - ((color >> 24) & 0xFF));
            return new SolidColorBrush(Color.FromArgb(alpha, (byte)(color >> 16), (byte)(color >> 8), (byte)color));
        }
    }

    public class LegendBox
    {
        internal double X, Y, FontSize;
        internal string Font, Template = "{label}";
        internal int Alignment, FontColor, BackColor = Chart.Transparent;

        public void setAlignment(int alignment) { Alignment = alignment; }

        public void setFontColor(int color) { FontColor = color; }

        /// <summary>
        /// The edge colour is ignored, so no border is drawn round the legend, whereas
        /// ChartDirector draws the legend border in that colour.
        /// </summary>
        public void setBackground(int color, int edgeColor) { BackColor = color; }

        public void setText(string text) { Template = text; }
    }

    public class PieChart
    {
        private readonly int width, height;
        private double cx, cy, radius;
        private double[] data = new double[0];
        private string[] labels = new string[0];
        private int[] colors = { 0xFF0000, 0x00FF00, 0x0000FF };
        private int background = 0xFFFFFF, edge = Chart.Transparent;
        private LegendBox legend;

        public PieChart(int width, int height)
        {
            this.width = width;
            this.height = height;
            cx = width / 2.0;
            cy = height / 2.0;
            radius = Math.Min(width, height) / 3.0;
        }

        public void setPieSize(int x, int y, int r) { cx = x; cy = y; radius = r; }

        public void setData(double[] data, string[] labels) { this.data = data; this.labels = labels; }

        // Sector labels are not drawn (SSDWidget passes a transparent colour); the legend carries the values.
        public void setLabelStyle(string font, double fontSize, int color) { }

        public void setBackground(int color, int edgeColor) { background = color; edge = edgeColor; }

        /// <summary>
        /// Only a palette starting at Chart.DataColor is taken, and other starting positions are
        /// silently ignored, whereas ChartDirector writes the colours into its palette from
        /// whatever entry is given.
        /// </summary>
        public void setColors(int paletteEntry, int[] colors)
        {
            if (paletteEntry == Chart.DataColor)
                this.colors = colors;
        }

        /// <summary>
        /// The vertical flag is ignored; DrawLegend always stacks entries downward from Y, whereas
        /// ChartDirector lays them out in a row when it is false.
        /// </summary>
        public LegendBox addLegend(int x, int y, bool vertical, string font, double fontSize)
        {
            legend = new LegendBox { X = x, Y = y, Font = font, FontSize = fontSize };
            return legend;
        }

        /// <summary>
        /// The image is always encoded as PNG whatever the file name's extension, whereas
        /// ChartDirector chooses the output format from that extension.
        /// </summary>
        public bool makeChart(string fileName)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Chart.ToBrush(background), new Pen(Chart.ToBrush(edge), 1), new Rect(0, 0, width, height));
                DrawSlices(dc);
                DrawLegend(dc);
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
                encoder.Save(stream);
            return true;
        }

        // Slices run clockwise from the top, each in proportion to its share of the data.
        private void DrawSlices(DrawingContext dc)
        {
            double sum = 0;
            foreach (double v in data)
                sum += Math.Max(v, 0);
            if (sum <= 0)
                return;
            double start = -90;
            for (int i = 0; i < data.Length; i++)
            {
                double sweep = 360 * Math.Max(data[i], 0) / sum;
                Brush brush = Chart.ToBrush(colors[i % colors.Length]);
                if (sweep >= 360)
                    dc.DrawEllipse(brush, null, new Point(cx, cy), radius, radius);
                else if (sweep > 0)
                    dc.DrawGeometry(brush, null, Slice(start, sweep));
                start += sweep;
            }
        }

        private Geometry Slice(double start, double sweep)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(new Point(cx, cy), true, true);
                ctx.LineTo(PointAt(start), true, false);
                ctx.ArcTo(PointAt(start + sweep), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, true, false);
            }
            return geometry;
        }

        private Point PointAt(double degrees)
        {
            double rad = degrees * Math.PI / 180;
            return new Point(cx + radius * Math.Cos(rad), cy + radius * Math.Sin(rad));
        }

        // One line a slice: the template with {label} and {value} filled and its <*...*> markup dropped.
        private void DrawLegend(DrawingContext dc)
        {
            if (legend == null)
                return;
            Typeface typeface = new Typeface(legend.Font);
            double y = legend.Y;
            for (int i = 0; i < data.Length; i++)
            {
                string line = legend.Template.Replace("{label}", i < labels.Length ? labels[i] : "")
                    .Replace("{value}", data[i].ToString(CultureInfo.InvariantCulture));
                line = Regex.Replace(line, @"<\*[^*]*\*>", " ").Trim();
                FormattedText text = new FormattedText(line, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface,
                    legend.FontSize, Chart.ToBrush(legend.FontColor), 1.0);
                double boxSize = legend.FontSize * 0.8;
                double lineWidth = boxSize + 4 + text.Width;
                double x = legend.Alignment == Chart.TopCenter ? legend.X - lineWidth / 2 : legend.X;
                dc.DrawRectangle(Chart.ToBrush(legend.BackColor), null, new Rect(x - 2, y, lineWidth + 4, text.Height));
                dc.DrawRectangle(Chart.ToBrush(colors[i % colors.Length]), null, new Rect(x, y + (text.Height - boxSize) / 2, boxSize, boxSize));
                dc.DrawText(text, new Point(x + boxSize + 4, y));
                y += text.Height;
            }
        }
    }
}
