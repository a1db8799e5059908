/*
 * Samples the current drive's PhysicalDisk read and write rates once a second into two rolling
 * lists and redraws both polylines from them. The Start button opens counters for the matching
 * counter instance and starts the timer. Pressing the button again, or calling ResetChart, stops
 * the timer, disposes the counters and clears the lists and labels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace SSDWidget
{
    // Dynamic Workload: the current drive's read and write bytes/s from the OS's PhysicalDisk
    // counters, sampled each second and drawn as two lines of the recent samples.
    public partial class WindowDynamicMonitor : DrivePage
    {
        /// <summary>
        /// At one sample a second, 60 samples cover the last minute.
        /// </summary>
        private const int SampleCount = 60;

        public bool isRunning;

        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private PerformanceCounter readCounter;
        private PerformanceCounter writeCounter;
        private List<double> readSamples = new List<double>();
        private List<double> writeSamples = new List<double>();

        public WindowDynamicMonitor()
        {
            InitializeComponent();
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            // The same button stops a running monitor.
            if (isRunning)
            {
                ResetChart();
                return;
            }

            // The PhysicalDisk instance of disk N is named "N C: ..." (or "N" with no letter).
            string phyno = DriveInfoLog.Phyno[DriveInfoLog.CurrDev].ToString();
            string instance = null;
            foreach (string name in new PerformanceCounterCategory("PhysicalDisk").GetInstanceNames())
            {
                // The space after the number keeps disk 1 from matching an instance such as "10
                // E:".
                if (name == phyno || name.StartsWith(phyno + " "))
                {
                    instance = name;
                    break;
                }
            }
            if (instance == null)
            {
                new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false).ShowDialog();
                return;
            }

            // The last argument opens the counters read-only.
            readCounter = new PerformanceCounter("PhysicalDisk", "Disk Read Bytes/sec", instance, true);
            writeCounter = new PerformanceCounter("PhysicalDisk", "Disk Write Bytes/sec", instance, true);
            isRunning = true;
            btn_Start.Content = "Stop";
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The first NextValue of a rate counter returns 0, so the first point of each line
            // sits at the bottom.
            AddSample(readSamples, readCounter.NextValue());
            AddSample(writeSamples, writeCounter.NextValue());
            // Bytes/s are divided by 1024 twice, so 5242880 shows as 5 MB/s.
            label_Read.Content = FindResource("Read") + ": " + Math.Round(readSamples[readSamples.Count - 1] / 1024 / 1024, 2) + " MB/s";
            label_Write.Content = FindResource("Write") + ": " + Math.Round(writeSamples[writeSamples.Count - 1] / 1024 / 1024, 2) + " MB/s";

            // Both lines share one scale: the largest sample shown reaches the top.
            double max = 1;
            // max starts at 1, so an all-zero run still divides safely and draws flat at the
            // bottom.
            for (int k = 0; k < readSamples.Count; k++)
                max = Math.Max(max, Math.Max(readSamples[k], writeSamples[k]));
            Draw(polyline_Read, readSamples, max);
            Draw(polyline_Write, writeSamples, max);
        }

        private static void AddSample(List<double> samples, double value)
        {
            samples.Add(value);
            // Dropping the oldest sample keeps each list at most 60 long, and both lists always
            // stay the same length.
            if (samples.Count > SampleCount)
                samples.RemoveAt(0);
        }

        private void Draw(System.Windows.Shapes.Polyline line, List<double> samples, double max)
        {
            // The spacing is the width divided into 59 gaps, so a full list spans the canvas; with
            // fewer samples the line stops short of the right edge.
            double step = canvas_Chart.ActualWidth / (SampleCount - 1);
            double height = canvas_Chart.ActualHeight;
            PointCollection points = new PointCollection();
            for (int k = 0; k < samples.Count; k++)
                points.Add(new Point(k * step, height - samples[k] / max * height));
            line.Points = points;
        }

        // Stops the monitor and clears the lines.
        public void ResetChart()
        {
            // The timer stops first so that no tick reads the counters after they are disposed and
            // nulled.
            dispatcherTimer.Stop();
            isRunning = false;
            btn_Start.Content = "Start";
            if (readCounter != null)
                readCounter.Dispose();
            if (writeCounter != null)
                writeCounter.Dispose();
            readCounter = null;
            writeCounter = null;
            readSamples.Clear();
            writeSamples.Clear();
            polyline_Read.Points = new PointCollection();
            polyline_Write.Points = new PointCollection();
            label_Read.Content = "";
            label_Write.Content = "";
        }
    }
}
