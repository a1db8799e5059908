using System.Windows;
using System.Windows.Controls;

namespace SSDWidget
{
    // What every page that MainWindow shows over its content area shares.
    public class DrivePage : Window
    {
        // Placed as WindowDriveInfo.SetLocate places the Drive Info page.
        public void SetLocate(double top, double left)
        {
            Top = top + 168;
            Left = left;
        }

        // The current drive, as MainWindow.SetDriveModelDisplay writes it, into the page's label_ModelName.
        public void SetDriveModelLabel()
        {
            ((Label)FindName("label_ModelName")).Content = FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
        }
    }
}
