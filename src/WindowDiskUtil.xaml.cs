namespace SSDWidget
{
    // Disk Utility: each tool's button is enabled when the current drive supports it.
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
    }
}
