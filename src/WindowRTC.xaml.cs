/*
 * Sends the PC's current time to the drive through MainWindow and runs three shutdown schedules
 * held in Settings: a countdown, a daily time and a one-off date and time. Each schedule's
 * checkbox click validates the text, saves Settings and calls its Continue method. That method
 * turns the stored values into a due time and starts the single shared one-second timer. Each tick
 * compares the due times with now, retires or advances those that have passed and starts a Windows
 * shutdown. Cancel clears all three schedules and stops the timer.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SSDWidget.Properties;

namespace SSDWidget
{
    // RTC: sets the drive's clock, and runs three shutdown schedules kept in the settings:
    // a countdown, a daily time and a specific date and time. Only the shutdown half is written:
    // the boot half would need a device call that the program does not declare.
    public partial class WindowRTC : DrivePage
    {
        /// <summary>
        /// The formats are parsed with the invariant culture, so their slashes and colons are
        /// literal whatever the user's locale.
        /// </summary>
        private const string PeriodicFormat = "HH:mm";
        private const string SpecifcFormat = "yyyy/MM/dd HH:mm";

        // The next shutdown of each schedule; null while that schedule is off.
        private DateTime? countdownDue;
        private DateTime? periodicDue;
        private DateTime? specifcDue;
        /// <summary>
        /// One timer serves all three schedules; a tick acts only on the due times that are set.
        /// </summary>
        private DispatcherTimer alarmTimer = new DispatcherTimer();

        public WindowRTC()
        {
            InitializeComponent();
            alarmTimer.Interval = TimeSpan.FromSeconds(1);
            alarmTimer.Tick += new EventHandler(alarmTimer_Tick);
        }

        // Sets the drive's clock to now and shows the time sent.
        public void SetInfo()
        {
            SetDriveModelLabel();
            label_RTCTime.Content = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            ((MainWindow)Application.Current.MainWindow).RTCSetPresentTime(DriveInfoLog.CurrDev);
        }

        #region Stored schedules into the controls (nothing starts here)
        public void SetCountdownShutdownSetting()
        {
            checkBox_CountdownShutdown.IsChecked = Settings.Default.isCountdownShutdownSetting;
            textBox_CountdownMinutes.Text = Settings.Default.CountdownShutdownMinutesSetting.ToString();
        }

        public void SetPeriodicBootShutdownSetting()
        {
            checkBox_PeriodicBootShutdown.IsChecked = Settings.Default.isPeriodicBootShutdownSetting;
            checkBox_SelPeriodicShutdown.IsChecked = Settings.Default.isSelPeriodicShutdownSetting;
            textBox_PeriodicShutdownTime.Text = Settings.Default.PeriodicShutdownTimeSetting;
        }

        public void SetSpecifcBootShutdownSetting()
        {
            checkBox_SpecifcBootShutdown.IsChecked = Settings.Default.isSpecifcBootShutdownSetting;
            checkBox_SelSpecifcShutdown.IsChecked = Settings.Default.isSelSpecifcShutdownSetting;
            textBox_SpecifcShutdownTime.Text = Settings.Default.SpecifcShutdownTimeSetting.ToString(SpecifcFormat, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Each schedule started from its stored values
        // A deadline already past is cancelled, not run.
        public void CountdownShutdownContinue()
        {
            // The deadline is an absolute time, so after a restart the countdown resumes with the
            // time that remains rather than its full length.
            DateTime deadline = Settings.Default.CountdownShutdownDeadlineSetting;
            if (deadline <= DateTime.Now)
            {
                StopCountdown();
                return;
            }
            countdownDue = deadline;
            alarmTimer.Start();
        }

        public void PeriodicBootShutdownContinue()
        {
            DateTime time = DateTime.ParseExact(Settings.Default.PeriodicShutdownTimeSetting, PeriodicFormat, CultureInfo.InvariantCulture);
            // Only the time of day of the stored HH:mm text is kept, and it is placed on today's
            // date.
            DateTime due = DateTime.Today + time.TimeOfDay;
            // At 09:00 with 07:30 stored, today's 07:30 has passed, so the first shutdown is
            // tomorrow's; at 07:00 it is today's. A time equal to now also moves to tomorrow.
            periodicDue = due > DateTime.Now ? due : due.AddDays(1);
            alarmTimer.Start();
        }

        public void SpecifcBootShutdownContinue()
        {
            DateTime due = Settings.Default.SpecifcShutdownTimeSetting;
            if (due <= DateTime.Now)
            {
                StopSpecifc();
                return;
            }
            specifcDue = due;
            alarmTimer.Start();
        }
        #endregion

        public void SetCancelAlarmButtonStatus()
        {
            btn_CancelAlarm.IsEnabled = countdownDue != null || periodicDue != null || specifcDue != null;
        }

        private void alarmTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            bool due = false;
            // Comparing a null DateTime? with <= gives false, so a schedule that is off never
            // fires.
            if (countdownDue <= now)
            {
                StopCountdown();
                due = true;
            }
            if (periodicDue <= now)
            {
                // The daily schedule moves forward one day instead of turning off.
                periodicDue = periodicDue.Value.AddDays(1);
                due = true;
            }
            if (specifcDue <= now)
            {
                StopSpecifc();
                due = true;
            }
            SetCancelAlarmButtonStatus();
            // If several schedules fall due in the same tick, only one shutdown is started.
            if (due)
                Process.Start("shutdown", "/s /t 0");
        }

        private void checkBox_CountdownShutdown_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_CountdownShutdown.IsChecked == true)
            {
                int minutes;
                // Blank, non-numeric or below-1 text unchecks the box and leaves the stored
                // settings untouched.
                if (!int.TryParse(textBox_CountdownMinutes.Text.Trim(), out minutes) || minutes < 1)
                {
                    Refuse(checkBox_CountdownShutdown, "Please enter a whole number of minutes of 1 or more.");
                    return;
                }
                Settings.Default.isCountdownShutdownSetting = true;
                Settings.Default.CountdownShutdownMinutesSetting = minutes;
                // The deadline is saved as a fixed time, so 30 minutes entered at 14:10 stores
                // 14:40.
                Settings.Default.CountdownShutdownDeadlineSetting = DateTime.Now.AddMinutes(minutes);
                Settings.Default.Save();
                CountdownShutdownContinue();
            }
            else
            {
                StopCountdown();
            }
            SetCancelAlarmButtonStatus();
        }

        // Both boxes checked shut the computer down every day at the time.
        private void PeriodicShutdown_Click(object sender, RoutedEventArgs e)
        {
            DateTime time;
            // The schedule is on only when both boxes are checked; unchecking either box turns it
            // off.
            bool on = checkBox_PeriodicBootShutdown.IsChecked == true && checkBox_SelPeriodicShutdown.IsChecked == true;
            bool valid = DateTime.TryParseExact(textBox_PeriodicShutdownTime.Text.Trim(), PeriodicFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
            // Bad text blocks only switching on; with either box clear, the text is not checked.
            if (on && !valid)
            {
                Refuse((CheckBox)sender, "Please enter the time as HH:mm.");
                return;
            }
            Settings.Default.isPeriodicBootShutdownSetting = checkBox_PeriodicBootShutdown.IsChecked == true;
            Settings.Default.isSelPeriodicShutdownSetting = checkBox_SelPeriodicShutdown.IsChecked == true;
            if (on)
                Settings.Default.PeriodicShutdownTimeSetting = textBox_PeriodicShutdownTime.Text.Trim();
            Settings.Default.Save();
            // The due time is cleared before the restart, so turning the schedule off also drops
            // its pending due time.
            periodicDue = null;
            if (on)
                PeriodicBootShutdownContinue();
            SetCancelAlarmButtonStatus();
        }

        // Both boxes checked shut the computer down once, at the date and time.
        private void SpecifcShutdown_Click(object sender, RoutedEventArgs e)
        {
            DateTime time;
            bool on = checkBox_SpecifcBootShutdown.IsChecked == true && checkBox_SelSpecifcShutdown.IsChecked == true;
            bool valid = DateTime.TryParseExact(textBox_SpecifcShutdownTime.Text.Trim(), SpecifcFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
            if (on && !valid)
            {
                Refuse((CheckBox)sender, "Please enter the date and time as yyyy/MM/dd HH:mm.");
                return;
            }
            Settings.Default.isSpecifcBootShutdownSetting = checkBox_SpecifcBootShutdown.IsChecked == true;
            Settings.Default.isSelSpecifcShutdownSetting = checkBox_SelSpecifcShutdown.IsChecked == true;
            // The parsed value is stored, so the setting holds a DateTime rather than the typed
            // text; a date already past is then turned off by SpecifcBootShutdownContinue.
            if (on)
                Settings.Default.SpecifcShutdownTimeSetting = time;
            Settings.Default.Save();
            specifcDue = null;
            if (on)
                SpecifcBootShutdownContinue();
            SetCancelAlarmButtonStatus();
        }

        private void btn_CancelAlarm_Click(object sender, RoutedEventArgs e)
        {
            StopCountdown();
            StopSpecifc();
            periodicDue = null;
            // Only the daily schedule's two boxes are cleared here. StopCountdown and StopSpecifc
            // clear the countdown box and the one-off Sel box, and the one-off's other box is left
            // as it is.
            checkBox_PeriodicBootShutdown.IsChecked = false;
            checkBox_SelPeriodicShutdown.IsChecked = false;
            Settings.Default.isPeriodicBootShutdownSetting = false;
            Settings.Default.isSelPeriodicShutdownSetting = false;
            Settings.Default.Save();
            // The timer stays stopped until a Continue method starts it again.
            alarmTimer.Stop();
            SetCancelAlarmButtonStatus();
        }

        private void Refuse(CheckBox checkBox, string message)
        {
            // Unchecking the clicked box makes it match the settings, which were not saved.
            checkBox.IsChecked = false;
            new WindowMessageDialog(FindResource(message).ToString(), false).ShowDialog();
        }

        private void StopCountdown()
        {
            countdownDue = null;
            checkBox_CountdownShutdown.IsChecked = false;
            Settings.Default.isCountdownShutdownSetting = false;
            Settings.Default.Save();
        }

        // The specific shutdown runs once, so it is turned off when it falls due or is cancelled.
        private void StopSpecifc()
        {
            specifcDue = null;
            // Only the Sel box and its setting are cleared; the other box keeps its state.
            checkBox_SelSpecifcShutdown.IsChecked = false;
            Settings.Default.isSelSpecifcShutdownSetting = false;
            Settings.Default.Save();
        }
    }
}
