/*
 * Edits the program settings held in SettingLog. SetControlItem copies them into the controls,
 * CheckItem validates the hours and the log path, and Apply writes the controls back. Apply also
 * puts changes into effect at once: startup registration, language and MainWindow's status-check
 * timer. SaveLog appends a text report of every drive found to a file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace SSDWidget
{
    public partial class WindowSetting : DrivePage
    {
        // Apply reads the controls back only once SetControlItem has filled them.
        private bool isControlFilled;

        public WindowSetting()
        {
            InitializeComponent();
        }

        private void Item_Changed(object sender, RoutedEventArgs e)
        {
            // Any edit re-enables Apply, which disables itself again once it has applied the
            // changes.
            btn_Apply.IsEnabled = true;
        }

        private void btn_Apply_Click(object sender, RoutedEventArgs e)
        {
            // A failed check shows its message and skips Apply, so nothing is saved and the button
            // stays enabled.
            if (CheckItem())
                Apply();
        }

        // SettingLog into the controls.
        public void SetControlItem()
        {
            // Any language but ja-JP shows as index 0, which Apply stores back as en-US.
            comboBox_Selec_Lang.SelectedIndex = SettingLog.Language == "ja-JP" ? 1 : 0;
            checkBox_Startup.IsChecked = SettingLog.isStartup;
            checkBox_CheckStatus.IsChecked = SettingLog.isCheckStatus;
            textBox_CheckStatusTime.Text = SettingLog.CheckStatusTime.ToString();
            textBox_LogPath.Text = SettingLog.LogPath;
            isControlFilled = true;
        }

        // The hours must be a whole number of 1 or more and the log path not empty.
        public bool CheckItem()
        {
            // Unfilled controls have nothing to check, so callers may go on to Apply, which also
            // returns at once in that case.
            if (!isControlFilled)
                return true;
            int hours;
            if (!int.TryParse(textBox_CheckStatusTime.Text.Trim(), out hours) || hours < 1)
            {
                new WindowMessageDialog(FindResource("The check status time must be a whole number of 1 or more.").ToString(), false).ShowDialog();
                return false;
            }
            // Trim makes a path of only spaces count as empty.
            if (textBox_LogPath.Text.Trim() == "")
            {
                new WindowMessageDialog(FindResource("The log path must not be empty.").ToString(), false).ShowDialog();
                return false;
            }
            return true;
        }

        // The controls into SettingLog, taking effect at once.
        public void Apply()
        {
            if (!isControlFilled)
                return;
            MainWindow main_window = (MainWindow)Application.Current.MainWindow;
            // The old values are read before they are overwritten, so the code below can tell what
            // changed.
            bool wasStartup = SettingLog.isStartup;
            bool wasCheckStatus = SettingLog.isCheckStatus;
            int oldCheckStatusTime = SettingLog.CheckStatusTime;
            int hours;

            SettingLog.isStartup = checkBox_Startup.IsChecked == true;
            // Registered at once, as SetSetting registers the stored choice at every launch.
            if (SettingLog.isStartup != wasStartup)
            {
                if (SettingLog.isStartup)
                    MainWindow.lpDLLRegisterStartup();
                else
                    MainWindow.lpDLLUnregisterStartup();
            }
            SettingLog.isCheckStatus = checkBox_CheckStatus.IsChecked == true;
            // The hours are parsed again so Apply also works when called without CheckItem;
            // invalid text keeps the old hours.
            if (int.TryParse(textBox_CheckStatusTime.Text.Trim(), out hours) && hours >= 1)
                SettingLog.CheckStatusTime = hours;
            SettingLog.LogPath = textBox_LogPath.Text.Trim();

            SettingLog.Language = comboBox_Selec_Lang.SelectedIndex == 1 ? "ja-JP" : "en-US";
            Properties.Settings.Default.DefaultCulture = new CultureInfo(SettingLog.Language);
            new CulturesHelper();

            // If status checking is off, the timer stops. If it is on, the timer restarts only
            // when checking was just switched on, its hours changed, or it is not running. So
            // changing 24 to 12 restarts it, while unchanged settings leave a running timer's
            // schedule alone.
            if (!SettingLog.isCheckStatus)
            {
                main_window.StopCheckStatusTimer();
            }
            else if (!wasCheckStatus || oldCheckStatusTime != SettingLog.CheckStatusTime || !SettingLog.isTimerRunning)
            {
                main_window.StopCheckStatusTimer();
                main_window.StartCheckStatusTimer();
            }
            btn_Apply.IsEnabled = false;
        }

        // Appends a timestamped report of every drive found to the log.
        public void SaveLog(string path)
        {
            // Entry 0 is unused: statuses 1 to 3 print by name, and anything else, such as 5,
            // prints as its number.
            string[] status = { "", "OK", "WARNING", "ALERT" };
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("==== " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " ====");
            for (int i = 0; i < DriveInfoLog.TotDevCnt; i++)
            {
                // NVMe temperatures have 273 taken off, so a stored 313 prints as 40°C; other
                // buses print the value as stored.
                int temperature = DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme ? DriveInfoLog.Temperature[i] - 273 : DriveInfoLog.Temperature[i];
                sb.AppendLine("Disk " + DriveInfoLog.Phyno[i]);
                sb.AppendLine("  Model: " + DriveInfoLog.ModelName[i]);
                sb.AppendLine("  Firmware: " + DriveInfoLog.FirmwareVersion[i]);
                sb.AppendLine("  Serial Number: " + DriveInfoLog.SerialNumber[i]);
                sb.AppendLine("  Health: " + (HealthStatusLog.status[i] >= 1 && HealthStatusLog.status[i] <= 3 ? status[HealthStatusLog.status[i]] : HealthStatusLog.status[i].ToString())
                    + " (" + HealthStatusLog.percentage[i] + "%)");
                sb.AppendLine("  Lifetime: " + LifetimeStatusLog.percentage[i] + "%");
                sb.AppendLine("  Workload (sectors): Today " + WorkloadStatusLog.Today[i] + ", Daily " + WorkloadStatusLog.Daily[i]
                    + ", Week " + WorkloadStatusLog.Week[i] + ", Total " + WorkloadStatusLog.Total[i]);
                sb.AppendLine("  Temperature: " + temperature + "°C");
                for (int k = 0; k < SMARTLog.ItemCnt[i]; k++)
                    sb.AppendLine("  S.M.A.R.T. " + SMARTLog.ID[i, k].ToString("X2") + " " + SMARTLog.Attribute[i, k] + ": " + SMARTLog.RawData[i, k]);
            }
            // AppendAllText creates the file when it is missing and otherwise adds to its end, so
            // earlier reports stay.
            File.AppendAllText(path, sb.ToString());
        }
    }
}
