/*
 * Shows the current drive's last backup time on the CoreSnapshot page and enables its button only
 * when the drive supports this page's version. The version field starts at 1 and the subclass sets
 * it to 2 in its constructor. For version 2, SetInfo starts a five-second timer whose ticks ask
 * MainWindow to reload the time before showing it, and RecoveryPendingTimerStop stops that timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace SSDWidget
{
    // CoreSnapshot (version 1). WindowCoreSnapshotLite2 is the same page for version 2, where the
    // backup time is read again every few seconds while the page shows.
    public partial class WindowCoreSnapshot : DrivePage
    {
        protected int version = 1;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public WindowCoreSnapshot()
        {
            InitializeComponent();
            dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).GetSSDBackupTime(DriveInfoLog.CurrDev);
            ShowBackupTime();
        }

        public void SetInfo()
        {
            SetDriveModelLabel();
            ShowBackupTime();
            if (version == 2)
                dispatcherTimer.Start();
        }

        private void ShowBackupTime()
        {
            // A null entry means no backup time is known for the drive.
            if (DriveInfoLog.LastBackupTime[DriveInfoLog.CurrDev] == null)
                label_Last_Backup_Time.Content = "Never backup";
            else
                label_Last_Backup_Time.Content = DriveInfoLog.LastBackupTime[DriveInfoLog.CurrDev];
        }

        public void SetCoresnapshotButtonStatus()
        {
            int i = DriveInfoLog.CurrDev;
            // A drive reporting version 2 leaves the version-1 page's button disabled, and the
            // reverse is also true.
            btn_CoreSnapshot.IsEnabled = DriveInfoLog.isCoresnapshotSupport[i] && DriveInfoLog.CoreSnapshotVersion[i] == version;
        }

        public void RecoveryPendingTimerStop()
        {
            dispatcherTimer.Stop();
        }
    }

    public class WindowCoreSnapshotLite2 : WindowCoreSnapshot
    {
        public WindowCoreSnapshotLite2()
        {
            version = 2;
        }
    }
}
