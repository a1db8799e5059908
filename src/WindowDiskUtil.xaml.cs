/*
 * Drives the Disk Utility page. The Set…Status methods copy the current drive's support flags from
 * DriveInfoLog onto the buttons and show its protect mode. The self-test runs off the UI thread
 * and reports back through the dispatcher, which clears DriveInfoLog.isTesting and runs any
 * refresh that was held back meanwhile. Security erase asks for confirmation and refuses non-NVMe
 * drives; otherwise it calls the erase and refreshes MainWindow.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SSDWidget
{
    // Disk Utility: each tool's button is enabled when the current drive supports it. Device
    // Self-Test and Security Erase run their device calls; the others have none declared.
    public partial class WindowDiskUtil : DrivePage
    {
        public bool isWPFinished;

        public WindowDiskUtil()
        {
            InitializeComponent();
        }

        // Also shows the drive's protect state, named as WindowDriveInfo names it.
        public void SetWriteProtectStatus()
        {
            int i = DriveInfoLog.CurrDev;
            btn_WriteProtect.IsEnabled = DriveInfoLog.isWriteProtctSupport[i];
            // NVMe drives keep the mode in NVME_SMART_LOG and other buses in DriveInfoLog. The
            // values 0x03 and 0x07 get their own labels; any other value, including 0, shows
            // Normal Mode.
            ulong protectMode = DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme ? (ulong)NVME_SMART_LOG.SSDProtectMode[i] : DriveInfoLog.SSDProtectMode[i];
            if (protectMode == 0x03)
                label_WriteProtectStatus.Content = FindResource("Write Protect Mode").ToString();
            else if (protectMode == 0x07)
                label_WriteProtectStatus.Content = FindResource("Read Only Mode").ToString();
            else
                label_WriteProtectStatus.Content = FindResource("Normal Mode").ToString();
        }

        public void SetCoresnapshotButtonStatus()
        {
            btn_CoreSnapshot.IsEnabled = DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev];
        }

        public void SetDeviceSelfTestButtonStatus()
        {
            btn_DeviceSelfTest.IsEnabled = DriveInfoLog.isDeviceSelfTestSupport[DriveInfoLog.CurrDev];
        }

        public void SetSecurityEraseButtonStatus()
        {
            btn_SecurityErase.IsEnabled = DriveInfoLog.isSecureEraseSupport[DriveInfoLog.CurrDev];
        }

        public void SetOptimizationButtonStatus()
        {
            btn_Optimization.IsEnabled = DriveInfoLog.isTRIMSupport[DriveInfoLog.CurrDev];
        }

        // The short self-test (mode 1) runs on a pool thread under isTesting, which defers any
        // refresh's return to Drive Info until it ends.
        private void btn_DeviceSelfTest_Click(object sender, RoutedEventArgs e)
        {
            DriveInfoLog.isTesting = true;
            // The button stays disabled until SelfTestFinished re-reads the support flag, so the
            // test cannot be started twice at once.
            btn_DeviceSelfTest.IsEnabled = false;
            // The physical drive number travels as the state object and is unboxed in RunSelfTest.
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunSelfTest), DriveInfoLog.Phyno[DriveInfoLog.CurrDev]);
        }

        private void RunSelfTest(object phyno)
        {
            int result = MainWindow.lpDLLSMARTSelfTest(1, (int)phyno);
            // Dispatcher.Invoke is synchronous, so the pool thread waits here until
            // SelfTestFinished, dialog included, has returned on the UI thread.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action<int>(SelfTestFinished), result);
        }

        private void SelfTestFinished(int result)
        {
            DriveInfoLog.isTesting = false;
            SetDeviceSelfTestButtonStatus();
            // A result of 0 counts as a pass; any other value counts as a failure.
            string message = result == 0 ? "The device self-test passed." : "The device self-test failed.";
            WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource(message).ToString(), false);
            window_message_dialog.ShowDialog();
            // A refresh asked for during the test was only recorded; it runs now, after the dialog
            // is closed.
            if (DriveInfoLog.isRefreshInTesting)
            {
                DriveInfoLog.isRefreshInTesting = false;
                ((MainWindow)Application.Current.MainWindow).Refresh();
            }
        }

        // Only an NVMe drive has an erase call (crypto erase); the drive is rescanned after it.
        private void btn_SecurityErase_Click(object sender, RoutedEventArgs e)
        {
            int i = DriveInfoLog.CurrDev;
            WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("All data on the drive will be erased. Do you want to continue?").ToString(), true);
            // Anything but OK, including closing the dialog, leaves the drive untouched.
            if (!window_message_dialog.ShowDialog().Value)
                return;
            if (DriveInfoLog.busType[i] != (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            int result = MainWindow.lpDLLNVMeCryptoErase(DriveInfoLog.Phyno[i]);
            // A result of 0 means erased and every other value is reported as a failure;
            // MainWindow refreshes in both cases.
            string message = result == 0 ? "The drive has been erased." : "The security erase failed.";
            window_message_dialog = new WindowMessageDialog(FindResource(message).ToString(), false);
            window_message_dialog.ShowDialog();
            ((MainWindow)Application.Current.MainWindow).Refresh();
        }
    }
}
