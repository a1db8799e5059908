using System;
using System.Windows;
using System.Windows.Threading;

namespace SSDWidget
{
    // Shown while MainWindow rescans the drives; the scan closes it when it ends.
    public partial class WindowProgressDialog : Window
    {
        public DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public WindowProgressDialog()
        {
            InitializeComponent();
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            progressBar.Value = (progressBar.Value + 5) % 105;
        }
    }
}
