/*
 * Renders the current drive's command totals to a PNG with ChartDirector and loads it back as the
 * page image's source.
 */
using System.IO;
using System.Windows.Media.Imaging;
using ChartDirector;

namespace SSDWidget
{
    public partial class WindowCoreAnalyzerWorkload : DrivePage
    {
        public WindowCoreAnalyzerWorkload()
        {
            InitializeComponent();
        }

        // A pie of the current drive's read against write commands, made as
        // WindowDriveInfo.GenPieChart makes the capacity chart.
        public void ShowPieChart()
        {
            int i = DriveInfoLog.CurrDev;
            SetDriveModelLabel();
            // The ulong totals widen to double for the chart; column 0 is paired with the Read
            // label and column 1 with Write.
            double[] data = { CoreAnalyzerWorkload.gTotalCmdSumSum[i, 0], CoreAnalyzerWorkload.gTotalCmdSumSum[i, 1] };
            string[] labels = { FindResource("Read").ToString(), FindResource("Write").ToString() };
            // A relative name, so makeChart writes into the current directory and the FileStream
            // below opens that same path; drive 3 uses CoreAnalyzer3.png, and each call overwrites
            // it.
            string fileName = "CoreAnalyzer" + i + ".png";

            PieChart c = new PieChart(300, 300);
            // A center of (150, 170) and a radius of 100 keep the pie between y 70 and 270, below
            // the legend anchored at y 5.
            c.setPieSize(150, 170, 100);
            c.setData(data, labels);
            c.setBackground(0x324862, 0x324862);
            int[] cols = { 0x00f0b4, 0xcdf54b };
            c.setColors(Chart.DataColor, cols);
            LegendBox b = c.addLegend(150, 5, true, "Microsoft JhengHei Bold", 11);
            b.setAlignment(Chart.TopCenter);
            b.setFontColor(0xFFFFFF);
            b.setBackground(Chart.Transparent, Chart.Transparent);
            b.setText("<*block,width=50*>{label}<*/*><*block,width=100,halign=right*>{value}<*/*>");
            c.makeChart(fileName);

            BitmapImage image = new BitmapImage();
            using (FileStream stream = new FileStream(fileName, FileMode.Open))
            {
                image.BeginInit();
                image.StreamSource = stream;
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block closes the file.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
            }
            imgPieChart.Source = image;
        }
    }
}
