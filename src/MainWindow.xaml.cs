/*
 * Finds SSDs through a native library, copies each drive's identity, SMART, health, lifetime,
 * workload and analyzer data into shared static log classes indexed by drive slot, and switches
 * between a fixed set of page windows that display that data. A refresh can start at load, from
 * the refresh button, from a timer tick or from a window message. Each refresh clears the drive
 * combo box and scans RAID devices through CSMI when the native library reports such a controller.
 * It then scans physical drive numbers 0 to 19, calling the drive-info reader and then the health,
 * lifetime, workload and analyzer readers for each drive it finds. DriveInfoLog.CurrDev picks the
 * drive for every page, and the four tab buttons plus tabShift map the visible tabs onto it. Page
 * windows are created once in the constructor, owned by and positioned relative to this window,
 * and shown or hidden by the menu buttons rather than recreated.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using System.Text;
using System.Windows.Interop;

namespace SSDWidget
{
    public partial class MainWindow : Window
    {
        #region Import Libary
        /// <summary>
        /// Entry points in the native helper library. Those taking `ref IntPtr ptr` hand back a
        /// pointer to a result structure, which the readers below copy out with
        /// Marshal.PtrToStructure and never free. The two list calls taking an `IntPtr DRIVE_INFO`
        /// instead write into a buffer that the caller allocates and releases.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "TestDLL")]
        public static extern void lpDLLTestDLL(char[,] str);
        /// <summary>
        /// A zero return means no SATA/SCSI drive answered at this physical number.
        /// GetDriveInfo(phyno, i, raidcnt) then retries the same buffer through the NVMe variant
        /// below before giving up.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveList")]
        public static extern int lpDLLGetDriveList(int phyno, int index, ref int errcode, IntPtr DRIVE_INFO);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetNVMeDriveList")]
        public static extern int lpDLLGetNVMeDriveList(int phyno, int index, ref int errcode, IntPtr DRIVE_INFO);
        /// <summary>
        /// Used by the two-argument GetDriveInfo after a CSMI or slot listing has selected a
        /// device; the returned pointer is read into driveInfo[0].
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveInfo")]
        public static extern int lpDLLGetDriveInfo(ref IntPtr ptr);
        /// <summary>
        /// Non-NVMe health input, fed from values GetDriveInfo stored in DriveInfoLog, so it must
        /// run after that read for the same slot.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetHealthStatus")]
        public static extern int lpDLLGetHealthStatus(ref IntPtr ptr, int index, string smartVer, int Sol, UInt64 currfree, UInt64 freethreshold, UInt64 laterbad, UInt64 badthreshold, UInt64 avgers, UInt64 protecmode, int pecycle);
        /// <summary>
        /// NVMe health input takes the spare-capacity pair from the NVMe SMART log instead of block
        /// counts.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetHealthStatus")]
        public static extern void lpDLLPCIeGetHealthStatus(ref IntPtr ptr, int index, int AvailSpare, int AvailSpareThreshold, UInt64 protecmode, UInt64 avgers, int pecycle);
        /// <summary>
        /// Lifetime calculation for non-NVMe drives; GetLifetimeStatus may still replace its
        /// percentage with the drive-reported value.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetLifetimeStatus")]
        public static extern int lpDLLGetLifetimeStatus(ref IntPtr ptr, int sol, string sn, int index, UInt64 avgers, int pecycle, UInt64 pwrhrs);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetLifetimeStatus")]
        public static extern void lpDLLPCIeGetLifetimeStatus(ref IntPtr ptr, int index, int percentused);
        /// <summary>
        /// Workload figures are computed from the serial number and the total sectors written read
        /// earlier for the slot.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetWorkloadStatus")]
        public static extern int lpDLLGetWorkloadStatus(ref IntPtr ptr, string sn, int index, UInt64 totsec);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "SMARTSelfTest")]
        public static extern int lpDLLSMARTSelfTest(int mode, int phyno);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetTRIMInfo")]
        public static extern int lpDLLGetTRIMInfo(ref IntPtr ptr, int phyno, int letteridx, char letter);
        /// <summary>
        /// Sends data for m_devcnt drives using the connection settings held in SettingLog; this
        /// class always passes mode 1.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "TransferFileToServer")]
        public static extern int lpDLLTransferFileToServer(int m_devcnt, string ip, string username, string password, string platform, string group, int port, int mode);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerReadLog")]
        public static extern int lpDLLCoreAnalyzerReadLog(int phyno, int logaddr, ref IntPtr ptr);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload(int phyno, ref IntPtr ptr);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload2")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload2(int phyno, ref IntPtr ptr);
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "NVMeCoreAnalyzerCalculateWorkload2")]
        public static extern bool lpDLLNVMeCoreAnalyzerCalculateWorkload2(int phyno, ref IntPtr ptr);
        /// <summary>
        /// Cdecl call that fills a six-byte array, read by GetSSDBackupTime as second, minute,
        /// hour, day, month and year offset from 2000. A return of 0 is treated as success.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetBackupTime", CallingConvention = CallingConvention.Cdecl)]
        public static extern int lpDLLGetBackupTime(int phyno, [In, Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] Byte[] data);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "NVMeCryptoErase")]
        public static extern int lpDLLNVMeCryptoErase(int phyno);

        //RAID
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDeviceListCsmi")]
        public static extern int lpDLLGetDeviceListCsmi(int scsiPort, int phyno);

        /// <summary>
        /// RefreshUpdate asks this before each scan to decide whether the CSMI pass runs ahead of
        /// the standard scan.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "isIntelAMDRAID")]
        public static extern bool lpDLLisIntelAMDRAID();

        /// <summary>
        /// Arguments are built in RTCSetPresentTime: the weekday is a one-hot bit and the year is
        /// an offset from 2000.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "RTC_SetTime")]
        public static extern int lpDLLRTC_SetTime(int phyno, int busType, int present_second, int present_min, int present_hour, int present_week, int present_day, int present_month, int present_year);

        /// <summary>
        /// SetSetting calls one of this pair on every load, so the registration follows the stored
        /// startup setting each run.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "RegisterStartup")]
        public static extern bool lpDLLRegisterStartup();

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "UnregisterStartup")]
        public static extern bool lpDLLUnregisterStartup();
        #endregion

        /// <summary>
        /// Tray icon created in SetNotifyIcon. It is hidden and disposed both on the close button
        /// and in the Closing handler.
        /// </summary>
        System.Windows.Forms.NotifyIcon notifyIcon1;

        /// <summary>
        /// Page windows created once in the constructor and reused. The menu buttons show one and
        /// hide the rest, and Window_SizeChanged makes each of them owned by this window.
        /// </summary>
        public WindowDriveInfo window_drive_info;
        WindowSMART window_smart;
        /// <summary>
        /// window_tool and window_disk_util are two separate instances of the same page type.
        /// Btn_Tool_Click drives the first and Btn_Test_Tool_Click the second.
        /// </summary>
        WindowDiskUtil window_tool;
        WindowDiskUtil window_disk_util;
        WindowDynamicMonitor window_dynamic_monitor;
        WindowCoreAnalyzerWorkload window_core_analyzer_workload;
        WindowCoreSnapshot window_coresnapshot;
        WindowCoreSnapshotLite2 window_coresnapshotlite2;
        WindowRTC window_rtc;
        WindowRemoteMonitor window_remote_monitor;
        WindowSetting window_setting;
        WindowAbout window_about;

        Image image = new Image();
        /// <summary>
        /// Each image comes as a plain and an "_o" variant, loaded by SetButtonBrush. SwitchTab
        /// puts the tab "_o" brush on the selected tab and the plain one on the others.
        /// </summary>
        BitmapImage bitmap_btn_disk_info = new BitmapImage();
        BitmapImage bitmap_btn_disk_info_o = new BitmapImage();
        BitmapImage bitmap_btn_smart = new BitmapImage();
        BitmapImage bitmap_btn_smart_o = new BitmapImage();
        BitmapImage bitmap_btn_tool = new BitmapImage();
        BitmapImage bitmap_btn_tool_o = new BitmapImage();
        BitmapImage bitmap_btn_monitor = new BitmapImage();
        BitmapImage bitmap_btn_monitor_o = new BitmapImage();
        BitmapImage bitmap_btn_setting = new BitmapImage();
        BitmapImage bitmap_btn_setting_o = new BitmapImage();
        BitmapImage bitmap_btn_tab = new BitmapImage();
        BitmapImage bitmap_btn_tab_o = new BitmapImage();
        ImageBrush brush_btn_disk_info = new ImageBrush();
        ImageBrush brush_btn_disk_info_o = new ImageBrush();
        ImageBrush brush_btn_smart = new ImageBrush();
        ImageBrush brush_btn_smart_o = new ImageBrush();
        ImageBrush brush_btn_tool = new ImageBrush();
        ImageBrush brush_btn_tool_o = new ImageBrush();
        ImageBrush brush_btn_monitor = new ImageBrush();
        ImageBrush brush_btn_monitor_o = new ImageBrush();
        ImageBrush brush_btn_setting = new ImageBrush();
        ImageBrush brush_btn_setting_o = new ImageBrush();
        ImageBrush brush_btn_tab = new ImageBrush();
        ImageBrush brush_btn_tab_o = new ImageBrush();

        /// <summary>
        /// Number of drives from the last completed scan. Btn_Tab_Right_Control_Click uses it to
        /// stop scrolling past the last drive.
        /// </summary>
        int devCnt;
        /// <summary>
        /// Zero-based drive index shown on Tab1. The scroll buttons keep it between 0 and devCnt -
        /// 4 (0 when fewer than five drives).
        /// </summary>
        int tabShift;

        /// <summary>
        /// One-element holders for marshalled native results. Only element 0 is used and each read
        /// overwrites it, so values are copied into the log classes before the next native call.
        /// </summary>
        DRIVE_INFO[] driveInfo;
        HEALTH_STATUS[] healthStatus;
        LIFETIME_STATUS[] lifetimeStatus;
        WORKLOAD_STATUS[] workloadStatus;
        TRIM_PARAM[] trimPara;
        CORE_ANALYZER_INFO[] coreanalyzerInfo;
        CORE_ANALYZER_WORKLOAD[] coreanalyzerWorkload;
        CORE_ANALYZER_WORKLOAD2[] coreanalyzerWorkload2;

        /// <summary>
        /// Runs as a field initializer, so the chart license is set before the constructor body
        /// creates the page windows that may draw charts.
        /// </summary>
        string s = ChartDirector.Chart.setLicenseCode("YOUR-CHARTDIRECTOR-LICENSE-CODE");
        /// <summary>
        /// UnLoad unloads this domain when it is set and then clears the field.
        /// </summary>
        AppDomain appDomain;
        /// <summary>
        /// WinForms timer created by StartCheckStatusTimer. Its Tick is raised through the UI
        /// message loop, so timer_Tick can touch controls directly.
        /// </summary>
        System.Windows.Forms.Timer timer;
        bool flag_refresh;
        /// <summary>
        /// Non-null only while a ThreadRefresh is in progress. It works as a busy marker and as the
        /// dialog that RefreshUpdate closes when it finishes.
        /// </summary>
        WindowProgressDialog window_progress_dialog;


        /// <summary>
        /// The order of steps matters: settings and culture are bound first, an older copy of this
        /// executable is ended, and window events, tray icon and brushes are set up. The result
        /// holders and page windows are created next, and the language is applied last because it
        /// writes into window_setting.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The portable provider must be applied before anything reads Settings.Default, so
            // that settings come from the file beside the executable.
            Bluegrams.Application.PortableSettingsProvider.SettingsFileName = "setting.config";
            Bluegrams.Application.PortableSettingsProvider.ApplyProvider(SSDWidget.Properties.Settings.Default);
            new CulturesHelper();

            // Finds another running process of this same executable, not the current one, and
            // kills it, so the newest launch replaces an older one.
            Process app = GetRunningInstance();
            if (app != null)
                app.Kill();

            this.SizeChanged += Window_SizeChanged;
            this.StateChanged += Window_StateChanged;
            this.LocationChanged += Window_LocationChanged;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetNotifyIcon();
            SetButtonBrush();

            // Each holder is sized to one; the readers below write index 0 only.
            driveInfo = new DRIVE_INFO[1];
            healthStatus = new HEALTH_STATUS[1];
            lifetimeStatus = new LIFETIME_STATUS[1];
            workloadStatus = new WORKLOAD_STATUS[1];
            trimPara = new TRIM_PARAM[1];
            coreanalyzerInfo = new CORE_ANALYZER_INFO[1];
            coreanalyzerWorkload = new CORE_ANALYZER_WORKLOAD[1];
            coreanalyzerWorkload2 = new CORE_ANALYZER_WORKLOAD2[1];

            // Page windows must exist before SetLanguageItem, Window_SizeChanged or any refresh
            // touch them.
            window_drive_info = new WindowDriveInfo();
            window_smart = new WindowSMART();
            window_tool = new WindowDiskUtil();
            window_disk_util = new WindowDiskUtil();
            window_dynamic_monitor = new WindowDynamicMonitor();
            window_core_analyzer_workload = new WindowCoreAnalyzerWorkload();
            window_coresnapshot = new WindowCoreSnapshot();
            window_coresnapshotlite2 = new WindowCoreSnapshotLite2();
            window_rtc = new WindowRTC();
            window_remote_monitor = new WindowRemoteMonitor();
            window_setting = new WindowSetting();
            // The tab whose label has IsManipulationEnabled set is the current one. Each tab
            // handler sets exactly one of the four.
            Label_Tab1.IsManipulationEnabled = true;

            // IsDefault marks which page button is active; every page handler sets it on its own
            // button and clears it on the others.
            Btn_Disk_Info.IsDefault = true;

            // Needs window_setting to exist because it selects an entry in its language combo box.
            SetLanguageItem();
        }

        /// <summary>
        /// Picks the UI language. On first run it records the system culture in settings and saves
        /// it; later runs reuse the stored culture. Only "ja-JP" (combo index 1) and "en-US" (index
        /// 0) are recognized, and any other culture falls back to English.
        /// </summary>
        private void SetLanguageItem()
        {
            System.Globalization.CultureInfo culture = Properties.Settings.Default.DefaultCulture;

            // InitialLanguage false means no culture was ever stored. After this branch saves it,
            // later runs take the else path.
            if (!Properties.Settings.Default.InitialLanguage)
            {
                culture = System.Globalization.CultureInfo.CurrentCulture;

                Properties.Settings.Default.DefaultCulture = culture;
                Properties.Settings.Default.InitialLanguage = true;
                Properties.Settings.Default.Save();
            }
            else
            {
                culture = Properties.Settings.Default.DefaultCulture;
            }

            // Matches the culture's full name, so a neutral "ja" or another regional variant such
            // as "en-GB" lands in the English fallback.
            if (culture.ToString() == "ja-JP")
            {
                SettingLog.Language = "ja-JP";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 1;
            }
            else if (culture.ToString() == "en-US")
            {
                SettingLog.Language = "en-US";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 0;
            }
            else
            {
                SettingLog.Language = "en-US";
                window_setting.comboBox_Selec_Lang.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the first process that has the same process name and the same main module path
        /// but a different id, or null. Comparing paths means a same-named executable in another
        /// folder is not matched.
        /// </summary>
        public static Process GetRunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            string currentFilePath = current.MainModule.FileName;
            foreach (Process p in Process.GetProcessesByName(current.ProcessName))
            {
                if (p.MainModule.FileName == currentFilePath && p.Id != current.Id)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Waits one second on a pool thread and then shows the drive-info page on the UI thread.
        /// The null bar and mode 0 are only there to match the Action&lt;ProgressBar,int&gt;
        /// overload, which ignores them.
        /// </summary>
        private void ThreadInitialDialog()
        {
            int mode = 0;
            ProgressBar prgbar = null;

            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(1000);
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action<ProgressBar, int>(InitialDialog), prgbar, mode);
            });
        }

        /// <summary>
        /// Overload with the Action&lt;ProgressBar,int&gt; shape so it can be passed to
        /// Dispatcher.Invoke; both parameters are ignored.
        /// </summary>
        private void InitialDialog(ProgressBar prgbar, int mode)
        {
            window_drive_info.SetLocate(Top, Left);
            window_drive_info.Show();
        }

        /// <summary>
        /// Parameterless form used directly by SSDWidget_Loaded, already on the UI thread.
        /// </summary>
        private void InitialDialog()
        {
            window_drive_info.SetLocate(Top, Left);
            window_drive_info.Show();
        }

        #region "Main Window works"
        /// <summary>
        /// A left button press on one of the four tab labels acts as a click on that tab. A press
        /// anywhere else starts a window drag; DragMove is only valid while the left button is
        /// down, hence the button check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (sender.Equals(Label_Tab1))
                {
                    Btn_Tab1_Click(sender, e);
                }
                else if (sender.Equals(Label_Tab2))
                {
                    Btn_Tab2_Click(sender, e);
                }
                else if (sender.Equals(Label_Tab3))
                {
                    Btn_Tab3_Click(sender, e);
                }
                else if (sender.Equals(Label_Tab4))
                {
                    Btn_Tab4_Click(sender, e);
                }
                else
                {
                    DragMove();
                }
            }
        }

        /// <summary>
        /// Starts the periodic status check. Each call creates a new timer, so StopCheckStatusTimer
        /// only stops the one started most recently.
        /// </summary>
        public void StartCheckStatusTimer()
        {
            timer = new System.Windows.Forms.Timer();
            // CheckStatusTime is in hours, for example 2 hours gives 2 * 60 * 60 * 1000 =
            // 7,200,000 ms. The int product stays in range only up to 596 hours, and SetSetting
            // raises a stored 0 to 1 before this runs.
            timer.Interval = SettingLog.CheckStatusTime * 60 * 60 * 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            // Other code can read isTimerRunning to tell whether a check timer is active.
            SettingLog.isTimerRunning = true;
        }

        /// <summary>
        /// Safe to call before any timer exists: the null check skips Stop and only the flag is
        /// cleared.
        /// </summary>
        public void StopCheckStatusTimer()
        {
            if (timer != null)
                timer.Stop();
            SettingLog.isTimerRunning = false;
        }

        /// <summary>
        /// Each tick runs a full synchronous Refresh and then, when isCheckStatus is set, writes
        /// the log to the configured path.
        /// </summary>
        public void timer_Tick(object sender, EventArgs e)
        {
            Refresh();
            if (SettingLog.isCheckStatus)
                window_setting.SaveLog(SettingLog.LogPath);
        }

        /// <summary>
        /// Builds the tray icon and its menu. Double-click and "Open" both restore the window, and
        /// "Close" closes it, which runs SSDWidget_Closing.
        /// </summary>
        private void SetNotifyIcon()
        {
            notifyIcon1 = new System.Windows.Forms.NotifyIcon();

            // Loads the icon from an embedded pack resource, so no file beside the executable is
            // needed.
            System.IO.Stream iconStream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/image/DriveInfo/Enterprise.ico")).Stream;
            notifyIcon1.Icon = new System.Drawing.Icon(iconStream);           

            notifyIcon1.Visible = true;
            notifyIcon1.DoubleClick +=
                delegate(object sender, EventArgs args)
                {
                    this.Show();
                    // Show alone leaves a minimized window minimized; the state is reset so the
                    // window actually comes back.
                    this.WindowState = WindowState.Normal;
                };

            // Items appear in the order they are added: "Open" first, then "Close".
            System.Windows.Forms.ContextMenu contextMenu1 = new System.Windows.Forms.ContextMenu();

            System.Windows.Forms.MenuItem menuItemClose = new System.Windows.Forms.MenuItem();
            menuItemClose.Text = "Close";
            menuItemClose.Click += new EventHandler(delegate(Object o, EventArgs i) { Close(); });
            System.Windows.Forms.MenuItem menuItemShow = new System.Windows.Forms.MenuItem();
            menuItemShow.Text = "Open";
            menuItemShow.Click += new EventHandler(delegate(Object o, EventArgs i) { Show(); WindowState = WindowState.Normal; });

            contextMenu1.MenuItems.Add(menuItemShow);
            contextMenu1.MenuItems.Add(menuItemClose);

            notifyIcon1.ContextMenu = contextMenu1;
        }

        /// <summary>
        /// Counts every process with the current process name, wherever its executable lives, and
        /// returns true when more than one is running.
        /// </summary>
        private bool CheckProcess()
        {
            int count = System.Diagnostics.Process.GetProcessesByName(
            System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length;

            if (count > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The HWND only exists from this point, so the message hook can't be installed in the
        /// constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                source.AddHook(WndProc);
        }

        /// <summary>
        /// When the message number is 537 with wParam 7, it starts ThreadRefresh, which guards
        /// against overlapping refreshes. The result is zero and handled is left false, so WPF
        /// still handles every message normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 537)
            {
                int wpam = wParam.ToInt32();
                if (wpam == 7)
                {
                    ThreadRefresh();
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Synchronous refresh on the calling thread without a progress dialog, used by the refresh
        /// button and the timer. UpdateLayout forces the main window to apply the changed content
        /// at once.
        /// </summary>
        public void Refresh()
        {
            RefreshUpdate(null, 0);
            ((MainWindow)App.Current.MainWindow).UpdateLayout();
        }

        /// <summary>
        /// Refresh with a modal progress dialog. It returns at once when a dialog-backed refresh is
        /// already open or any refresh is in progress. Otherwise the scan is queued through a pool
        /// thread back onto the UI dispatcher, and ShowDialog is called. The dialog's message loop
        /// then runs RefreshUpdate, which stops the dialog timer, closes the dialog and clears the
        /// field, letting ShowDialog return.
        /// </summary>
        public void ThreadRefresh()
        {
            int mode = 0;
            ProgressBar prgbar = null;
            // Set before the guards, so the flag becomes true even when this call returns without
            // starting a refresh.
            flag_refresh = true;

            if (window_progress_dialog != null)
            {
                return;
            }

            if (DriveInfoLog.isRefreshUpdating)
            {
                return;
            }

            // Must be assigned before the work item is queued, because RefreshUpdate looks for
            // this field to close the dialog.
            window_progress_dialog = new WindowProgressDialog();

            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                Dispatcher.Invoke(
                    DispatcherPriority.Normal, new Action<ProgressBar, int>(RefreshUpdate), prgbar, mode);
            });
            window_progress_dialog.dispatcherTimer.Start();
            // Blocks here until RefreshUpdate closes the dialog.
            window_progress_dialog.ShowDialog();
        }


        /// <summary>
        /// Full rescan. It refuses to run twice at once, resets the drive count and combo box, runs
        /// the CSMI pass when a RAID controller is reported, then the standard pass, and ends on
        /// the drive-info page. When no drive at all is found it shows a message and exits the
        /// process.
        /// </summary>
        private void RefreshUpdate(ProgressBar prgbar, int mode)
        {
            // When a refresh is already running, any dialog opened for this call is still closed.
            // Otherwise ThreadRefresh's ShowDialog would never return.
            if (DriveInfoLog.isRefreshUpdating)
            {
                if (window_progress_dialog != null)
                {
                    window_progress_dialog.dispatcherTimer.Stop();
                    window_progress_dialog.Close();
                    window_progress_dialog = null;
                }
                return;
            }
            DriveInfoLog.isRefreshUpdating = true;
            // Both scan passes start numbering at TotDevCnt, so resetting it makes the first drive
            // found take slot 0.
            DriveInfoLog.TotDevCnt = 0;
            window_drive_info.comboBox_Selec_Drive.Items.Clear();

            // Running CSMI first gives RAID devices the lowest slots; RefreshUpdateStandard then
            // continues from the count the CSMI pass stored.
            if (lpDLLisIntelAMDRAID())
            {
                RefreshUpdateCSMI(prgbar, mode);
            }

            RefreshUpdateStandard(prgbar, mode);

            // CloseProcess ends the whole process through Environment.Exit, so nothing after this
            // point runs when no drive was found.
            if (DriveInfoLog.TotDevCnt == 0)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("There is no Calteno SSD").ToString(), false);
                window_message_dialog.ShowDialog();
                CloseProcess();
            }
            if (window_progress_dialog != null)
            {
                window_progress_dialog.dispatcherTimer.Stop();
                window_progress_dialog.Close();
                window_progress_dialog = null;
            }

            // Returns to the drive-info page, except while a test is running; see
            // Back_to_Disk_Info.
            Back_to_Disk_Info();
            DriveInfoLog.isRefreshUpdating = false;
        }

        /// <summary>
        /// Probes physical numbers 0 to 19 and stores each drive found in the next free slot,
        /// counting on from any CSMI drives already stored. For every found drive it reads health,
        /// lifetime, workload and analyzer data. It then publishes the count, trims the combo box,
        /// uploads when connected, and resets the tabs and pages.
        /// </summary>
        private void RefreshUpdateStandard(ProgressBar prgbar, int mode)
        {
            int devcnt, i, j;

            devcnt = DriveInfoLog.TotDevCnt;
            // Each physical number gets up to two attempts, with a forced collection between a
            // failed attempt and the retry.
            for (i = 0; i < 20; i++)
            {
                bool result = false;
                for (j = 0; j < 2; j++)
                {
                    // Slot devcnt receives the data and raidcnt is 0, so a RAID-typed drive found
                    // here is labelled "RAID0".
                    result = GetDriveInfo(i, devcnt, 0);
                    if (result)
                        break;
                    else
                        GC.Collect();
                }
                // The readers run in this order because each uses values GetDriveInfo stored for
                // the slot: bus type, SMART version, solution, block counts, erase counts, serial
                // number and power-on hours.
                if (result)
                {
                    GetHealthStatus(devcnt);
                    // Queues the warning dialog instead of showing it here, so the scan isn't
                    // stopped by a modal dialog.
                    ShowHealthMessage(devcnt);
                    System.GC.Collect();
                    GetLifetimeStatus(devcnt);
                    System.GC.Collect();
                    GetWorkLoadStatus(devcnt);
                    System.GC.Collect();
                    CoreAnalyzerReadSMARTLog(devcnt);
                    GC.Collect();
                    // The version-1 read stores LogVersion for the slot, and only a version of 2
                    // triggers the second read, which overwrites the version-1 counters.
                    if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                    {
                        CoreAnalyzerReadSMARTLog2(devcnt);
                    }
                    // Backup time is read only for drives that report CoreSnapshot support; other
                    // slots keep whatever LastBackupTime held before.
                    if (DriveInfoLog.isCoresnapshotSupport[devcnt])
                        GetSSDBackupTime(devcnt);
                    // The slot advances only on success. A physical number that returned data with
                    // an empty firmware string may have written some fields into this slot, and
                    // the next drive found overwrites them.
                    devcnt++;
                }
            }

            // devcnt started at the CSMI count, so 0 here means neither pass found a drive.
            // RefreshUpdate then sees TotDevCnt 0 and exits.
            if (devcnt == 0)
                return;

            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;
            // Trims any combo entries beyond the drive count and then selects the first entry.
            CheckAndFixComboItem(devcnt);
            window_drive_info.comboBox_Selec_Drive.SelectedIndex = 0;           
            // Reads DriveInfoLog.CurrDev, so the buttons reflect whichever drive is current at
            // this point.
            SetMainButtonStatus();
            // As after the CSMI scan: the upload covers every drive found, then the tabs.
            if (SettingLog.isConnect)
                TransferFileToServer();

            // Tabs are reset for the new count before the drive-info page is redrawn for the
            // current drive.
            TabSetting(devCnt);
            OnWindowDriveInfo();
            window_setting.SetControlItem();
            flag_refresh = false;
        }

        /// <summary>
        /// Shows or collapses the optional page buttons according to the current drive's bus type,
        /// feature flags and CoreSnapshot version.
        /// </summary>
        public void SetMainButtonStatus()
        {
            // Every optional feature button is shown first, and the checks below collapse those
            // the current drive lacks.
            Grid_Disk_Utility.Visibility = Visibility.Visible;
            Grid_Dynamic_Workload.Visibility = Visibility.Visible;
            Grid_RTC.Visibility = Visibility.Visible;
            Grid_CoreAnalyzer.Visibility = Visibility.Visible;
            Grid_CoreSnapshot.Visibility = Visibility.Visible;
            Grid_CoreSnapshotLite2.Visibility = Visibility.Visible;
            Grid_Remote_Monitor.Visibility = Visibility.Visible;

            // A RAID device loses four pages; disk utility, CoreSnapshot Lite2 and remote monitor
            // stay visible for it.
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                Grid_Dynamic_Workload.Visibility = Visibility.Collapsed;
                Grid_RTC.Visibility = Visibility.Collapsed;
                Grid_CoreAnalyzer.Visibility = Visibility.Collapsed;
                Grid_CoreSnapshot.Visibility = Visibility.Collapsed;
            }

            if (!DriveInfoLog.isRTCSupport[DriveInfoLog.CurrDev])
            {
                Grid_RTC.Visibility = Visibility.Collapsed;
            }
            if (!DriveInfoLog.isCoreAnalyzerSupport[DriveInfoLog.CurrDev])
            {
                Grid_CoreAnalyzer.Visibility = Visibility.Collapsed;
            }
            if (!DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev])
            {
                Grid_CoreSnapshot.Visibility = Visibility.Collapsed;
                Grid_CoreSnapshotLite2.Visibility = Visibility.Collapsed;
            }
            else
            {
                // When CoreSnapshot is supported, version 1 keeps only the CoreSnapshot button and
                // version 2 keeps only the Lite2 button. Any other version collapses both.
                if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 1)
                {
                    Grid_CoreSnapshot.Visibility = Visibility.Collapsed;
                }
                if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 2)
                {
                    Grid_CoreSnapshotLite2.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Rescans without a progress dialog and keeps the current drive selected. Slots come from
        /// GetDriveList and data from the two-argument GetDriveInfo, and the health, lifetime,
        /// workload and analyzer readers run for each slot. It does not show health dialogs or read
        /// backup times.
        /// </summary>
        public void WriteProtectRefreshUpdate()
        {
            int i = 0, j = 0;
            int devcnt = 0;
            // CurrDev is saved before the combo box is cleared and restored afterwards, so the
            // final SelectedIndex assignment reselects the drive the user was on.
            int curr = DriveInfoLog.CurrDev;

            window_drive_info.comboBox_Selec_Drive.Items.Clear();
            DriveInfoLog.CurrDev = curr;

            // Six slots with up to two attempts each. GetDriveList returns the stored devCnt, so
            // result is non-zero whenever the last full scan found any drive.
            for (i = 0; i < 6; i++)
            {
                int result = 0;
                for (j = 0; j < 2; j++)
                {
                    result = GetDriveList(i, devcnt);
                    GC.Collect();
                    // A zero result stops retrying at once; otherwise a successful GetDriveInfo
                    // ends the retries.
                    if (result == 0 || GetDriveInfo(devcnt, 0))
                    {
                        break;
                    }
                    else
                    {
                        GC.Collect();
                    }
                }
                // What gates the per-slot reads here is result alone, not whether GetDriveInfo
                // succeeded.
                if (result != 0)
                {
                    GetHealthStatus(devcnt);
                    GC.Collect();
                    GetLifetimeStatus(devcnt);
                    GC.Collect();
                    GetWorkLoadStatus(devcnt);
                    GC.Collect();
                    
                    GC.Collect();
                    CoreAnalyzerReadSMARTLog(devcnt);
                    GC.Collect();
                    if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                    {
                        CoreAnalyzerReadSMARTLog2(devcnt);
                    }
                    devcnt++;
                }
            }
            // Nothing is published or redrawn when no slot was processed; the combo box stays
            // empty.
            if (devcnt == 0)
                return;

            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;
            window_drive_info.comboBox_Selec_Drive.SelectedIndex = DriveInfoLog.CurrDev;
            OnWindowDriveInfo();
        }

        /// <summary>
        /// Walks six CSMI ports by six physical numbers and asks the native layer to list each
        /// pair. For every pair that yields a drive it runs the same per-drive readers as the
        /// standard scan, then publishes the count, uploads and sets up the tabs.
        /// </summary>
        private void RefreshUpdateCSMI(ProgressBar prgbar, int mode)
        {
            int i = 0, j = 0, k = 0;
            int devcnt = 0;

            window_drive_info.comboBox_Selec_Drive.Items.Clear();
            // Starts at the current total, which RefreshUpdate has just set to 0, so CSMI drives
            // take the lowest slots.
            devcnt = DriveInfoLog.TotDevCnt;

            for (i = 0; i < 6; i++)
            {
                for (k = 0; k < 6; k++)
                {
                    int result = lpDLLGetDeviceListCsmi(i, k);
                    GC.Collect();
                    // j counts RAID drives found so far. It is passed as raidcnt, so the labels
                    // read "RAID0", "RAID1" and so on, and it grows only when GetDriveInfo
                    // succeeds.
                    if (result != 0 && GetDriveInfo(devcnt, j))
                    {
                        GetHealthStatus(devcnt);
                        ShowHealthMessage(devcnt);
                        GC.Collect();
                        GetLifetimeStatus(devcnt);
                        GC.Collect();
                        GetWorkLoadStatus(devcnt);
                        GC.Collect();
                        
                        GC.Collect();
                        CoreAnalyzerReadSMARTLog(devcnt);
                        GC.Collect();
                        if (CoreAnalyzerWorkload.LogVersion[devcnt] == 2)
                        {
                            CoreAnalyzerReadSMARTLog2(devcnt);
                        }
                        if (DriveInfoLog.isCoresnapshotSupport[devcnt])
                            GetSSDBackupTime(devcnt);
                        devcnt++;
                        j++;
                        GC.Collect();
                    }
                }
            }
            // With no CSMI drive found, nothing is published here and the standard scan starts
            // from slot 0.
            if (devcnt == 0)
                return;

            devCnt = devcnt;
            DriveInfoLog.TotDevCnt = devcnt;
            CheckAndFixComboItem(devcnt);
            window_drive_info.comboBox_Selec_Drive.SelectedIndex = 0;

            // Uploads using the count of CSMI drives only; when the standard scan finds more
            // drives it uploads again with the full count.
            if (SettingLog.isConnect)
                TransferFileToServer();

            TabSetting(devCnt);
            OnWindowDriveInfo();
            window_setting.SetControlItem();
            flag_refresh = false;
        }

        /// <summary>
        /// Removes combo entries from the end until the count matches cnt. With 5 entries and cnt
        /// 3, it removes index 4 and then index 3. When there are fewer entries than cnt the loop
        /// doesn't run and nothing is added.
        /// </summary>
        private void CheckAndFixComboItem(int cnt)
        {
            int itemCnt = window_drive_info.comboBox_Selec_Drive.Items.Count;

            if (itemCnt == cnt)
                return;

            for (int i = itemCnt - 1; i >= cnt; i--)
                window_drive_info.comboBox_Selec_Drive.Items.RemoveAt(i);
            window_drive_info.comboBox_Selec_Drive.Items.Refresh();
        }

        /// <summary>
        /// Queues the dialog onto a pool thread that invokes back onto the UI dispatcher. The
        /// dialog therefore opens once the UI thread is free to handle it, not in the middle of the
        /// scan that called this.
        /// </summary>
        private void ShowHealthMessage(int devno)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                Dispatcher.Invoke(
                    DispatcherPriority.Normal, new Action<int>(ShowHealthMessageDialog), devno);
            });            
        }

        /// <summary>
        /// Shows up to two modal messages for a slot: one for health status 2 (warning) or 3
        /// (alert), and then, independently, one when the average erase count has reached the rated
        /// P/E cycles. Other status values show no health message.
        /// </summary>
        private void ShowHealthMessageDialog(int devno)
        {
            int WARNING = 2;
            int ALERT = 3;
            
            // The flag is true only while one of this slot's dialogs is open. A second queued call
            // for the same slot, run by the dialog's message loop, returns here instead of
            // stacking another dialog.
            if (HealthStatusLog.isShowMessageDialog[devno])
                return;

            if (HealthStatusLog.status[devno] == WARNING)
            {
                
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("WARNING").ToString() + "! " +
                    FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": "+
                    FindResource("Your SSD is reaching its life expectancy. Please back up your data for continuity").ToString(), false);
                HealthStatusLog.isShowMessageDialog[devno] = true;
                window_message_dialog.ShowDialog();
                HealthStatusLog.isShowMessageDialog[devno] = false;
            }
            else if (HealthStatusLog.status[devno] == ALERT)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("ALERT").ToString() + "! " +
                    FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": " +
                    FindResource("Your SSD health is in critical condition. Please back up your data immediately.").ToString(), false);
                HealthStatusLog.isShowMessageDialog[devno] = true;
                window_message_dialog.ShowDialog();
                HealthStatusLog.isShowMessageDialog[devno] = false;
            }

            // The erase count is truncated to int before the comparison. For example, 3000 against
            // a PECycle of 3000 shows the message, while 2999 does not.
            if ((int)DriveInfoLog.AverageEraseCount[devno] >= DriveInfoLog.PECycle[devno])
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("Disk").ToString() + DriveInfoLog.Phyno[devno] + ": " +
                    FindResource("Erase count on the SSD reaches its limited wear life of the default value.Actual life expectancy varies from the flash type on the SSD. You should schedule the replacement of the SSD.").ToString(), false);
                HealthStatusLog.isShowMessageDialog[devno] = true;
                window_message_dialog.ShowDialog();
                HealthStatusLog.isShowMessageDialog[devno] = false;
            }
        }

        /// <summary>
        /// Builds the header text as the localized "Disk", a space, the physical number, five
        /// spaces and the model name, and puts it on the SMART and tool pages.
        /// </summary>
        private void SetDriveModelDisplay()
        {
            string drive_model;
            drive_model = FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
            window_smart.label_ModelName.Content = drive_model;
            window_tool.label_ModelName.Content = drive_model;
        }

        /// <summary>
        /// Sends the total drive count and the stored connection settings to the native upload
        /// routine. The return value is not checked.
        /// </summary>
        public void TransferFileToServer()
        {
            lpDLLTransferFileToServer(DriveInfoLog.TotDevCnt, SettingLog.IP, SettingLog.UserName, SettingLog.Password, SettingLog.Platform, SettingLog.Group, SettingLog.Port, 1);
        }

        /// <summary>
        /// Unloads the auxiliary domain if one was set, then forces a collection, waits for
        /// finalizers and collects generation 0 again so finalized objects are reclaimed.
        /// </summary>
        public void UnLoad()
        {
            if (appDomain != null)
            {
                AppDomain.Unload(appDomain);
            }
            appDomain = null;
            GC.Collect(); // force finalization
            GC.WaitForPendingFinalizers();
            GC.Collect(0);
        }
        #endregion

        #region "Menu Event Handlers"
        /// <summary>
        /// Settings must load first because they start the check timer and register startup. RTC
        /// schedules come next. The first scan then runs synchronously, since no progress dialog
        /// exists yet, and the drive-info page is shown last.
        /// </summary>
        private void SSDWidget_Loaded(object sender, RoutedEventArgs e)
        {            
            SetSetting();
            SetRTCSetting();
            RefreshUpdate(null, 0);
            InitialDialog();
        }

        /// <summary>
        /// Applies any pending settings-page changes before SaveSetting copies SettingLog into the
        /// settings file. The tray icon is then hidden and disposed so it doesn't outlive the
        /// window.
        /// </summary>
        private void SSDWidget_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            window_setting.Apply();
            SaveSetting();
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
        }

        /// <summary>
        /// Loads each of the three RTC schedule settings and resumes a schedule only when its
        /// checkbox is set. The periodic and specific schedules also need their shutdown sub-option
        /// checked. The alarm-cancel button state is updated last, after all three.
        /// </summary>
        private void SetRTCSetting()
        {
            window_rtc.SetCountdownShutdownSetting();
            if (window_rtc.checkBox_CountdownShutdown.IsChecked.Value == true)
            {
                window_rtc.CountdownShutdownContinue();
            }
            window_rtc.SetPeriodicBootShutdownSetting();
            if (window_rtc.checkBox_PeriodicBootShutdown.IsChecked.Value == true)
            {
                if (window_rtc.checkBox_SelPeriodicShutdown.IsChecked.Value == true)
                {
                    window_rtc.PeriodicBootShutdownContinue();
                }
            }
            window_rtc.SetSpecifcBootShutdownSetting();
            if (window_rtc.checkBox_SpecifcBootShutdown.IsChecked.Value == true)
            {
                if (window_rtc.checkBox_SelSpecifcShutdown.IsChecked.Value == true)
                {
                    window_rtc.SpecifcBootShutdownContinue();
                }
            }
            window_rtc.SetCancelAlarmButtonStatus();
        }

        /// <summary>
        /// Copies stored settings into SettingLog, applies defaults, starts the status timer when
        /// enabled, and reconciles startup registration with the stored flag.
        /// </summary>
        private void SetSetting()
        {
            SettingLog.isFirstStartup = SSDWidget.Properties.Settings.Default.isFirstStartupSetting;
            SettingLog.IP = SSDWidget.Properties.Settings.Default.IPSetting;
            SettingLog.UserName = SSDWidget.Properties.Settings.Default.UserNameSetting;
            SettingLog.Password = SSDWidget.Properties.Settings.Default.PassowrdSetting;
            SettingLog.Platform = SSDWidget.Properties.Settings.Default.PlatformSetting;
            SettingLog.Group = SSDWidget.Properties.Settings.Default.GroupSetting;
            SettingLog.Port = SSDWidget.Properties.Settings.Default.PortSetting;
            SettingLog.CheckStatusTime = SSDWidget.Properties.Settings.Default.CheckStatusTimeSetting;
            // A stored 0 would give a timer interval of 0, which the WinForms timer rejects, so it
            // is raised to one hour.
            if (SettingLog.CheckStatusTime == 0)
                SettingLog.CheckStatusTime = 1;
            SettingLog.isStartup = SSDWidget.Properties.Settings.Default.isStartupSetting;
            SettingLog.isMinimize = SSDWidget.Properties.Settings.Default.isMinimizeSetting;
            SettingLog.isConnect = SSDWidget.Properties.Settings.Default.isConnectSetting;
            // An empty stored path falls back to a fixed log file at the root of drive C.
            if (SSDWidget.Properties.Settings.Default.LogPathSetting == "")
                SettingLog.LogPath = "C:\\EnterpriseSSDWidget.log";
            else
                SettingLog.LogPath = SSDWidget.Properties.Settings.Default.LogPathSetting;
            // On first startup, status checking and auto-save are forced on whatever the stored
            // values are. SaveSetting clears the first-startup flag, so later runs use the stored
            // values.
            if (SettingLog.isFirstStartup)
            {
                SettingLog.isCheckStatus = true;
            }
            else
            {
                SettingLog.isCheckStatus = SSDWidget.Properties.Settings.Default.isCheckStatusSetting;
            }
            if (SettingLog.isFirstStartup)
            {
                SettingLog.isAutoSave = true;
            }
            else
            {
                SettingLog.isAutoSave = SSDWidget.Properties.Settings.Default.isAutoSaveSetting;
            }

            if (SettingLog.isCheckStatus)
                StartCheckStatusTimer();
            // Either register or unregister runs on every load, so the system startup entry
            // follows the setting even after it is changed elsewhere.
            if (SettingLog.isStartup)
            {
                lpDLLRegisterStartup();
            }
            else
            {
                lpDLLUnregisterStartup();
            }
        }

        /// <summary>
        /// Writes SettingLog back into the settings file. Clearing isFirstStartupSetting before
        /// Save means the first-run defaults in SetSetting apply only once.
        /// </summary>
        private void SaveSetting()
        {
            SSDWidget.Properties.Settings.Default.IPSetting = SettingLog.IP;
            SSDWidget.Properties.Settings.Default.UserNameSetting = SettingLog.UserName;
            SSDWidget.Properties.Settings.Default.PassowrdSetting = SettingLog.Password;
            SSDWidget.Properties.Settings.Default.PlatformSetting = SettingLog.Platform;
            SSDWidget.Properties.Settings.Default.GroupSetting = SettingLog.Group;
            SSDWidget.Properties.Settings.Default.PortSetting = SettingLog.Port;
            SSDWidget.Properties.Settings.Default.isStartupSetting = SettingLog.isStartup;
            SSDWidget.Properties.Settings.Default.isMinimizeSetting = SettingLog.isMinimize;
            SSDWidget.Properties.Settings.Default.isConnectSetting = SettingLog.isConnect;
            SSDWidget.Properties.Settings.Default.LogPathSetting = SettingLog.LogPath;
            SSDWidget.Properties.Settings.Default.isCheckStatusSetting = SettingLog.isCheckStatus;
            SSDWidget.Properties.Settings.Default.CheckStatusTimeSetting = SettingLog.CheckStatusTime;
            SSDWidget.Properties.Settings.Default.isAutoSaveSetting = SettingLog.isAutoSave;

            SSDWidget.Properties.Settings.Default.isFirstStartupSetting = false;
            SSDWidget.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Switching drives in the combo box makes the selected index the current slot and redraws
        /// the drive-info page, the analyzer pie chart and the SMART table for it.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DriveInfoLog.CurrDev = (sender as ComboBox).SelectedIndex;
            OnWindowDriveInfo();
            window_core_analyzer_workload.ShowPieChart();
            window_smart.SetTable();
        }

        /// <summary>
        /// Every page button follows the same steps. It asks before leaving a running dynamic
        /// monitor, then validates and applies the settings page, where a failed CheckItem cancels
        /// the switch. It then moves IsDefault to its own button, shows its page at this window's
        /// position and hides the others, stopping the monitor chart and the Lite2 timer as it
        /// does.
        /// </summary>
        private void Btn_Disk_Info_Click(object sender, RoutedEventArgs e)
        {
            // Asks only when the monitor page is both visible and running; answering no leaves
            // every page as it was.
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = true;
            Btn_SMART.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;

            // Owner is set again before showing so the page stays tied to whichever window
            // App.Current reports as main.
            window_drive_info.Owner = App.Current.MainWindow;
            window_drive_info.SetLocate(Top, Left);
            window_drive_info.Show();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            // Hiding the monitor page is not enough on its own; its chart is reset so a later
            // visit starts fresh.
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            // Stops the Lite2 page's pending-recovery timer, which would otherwise keep running
            // while that page is hidden.
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Switches to the drive-info page without asking anything; refreshes call it when a scan
        /// ends. During a test it only records that a refresh happened and leaves the pages alone.
        /// Unlike the button handler it applies the settings page after hiding it and leaves the
        /// CoreSnapshot, Lite2 and RTC buttons' IsDefault unchanged.
        /// </summary>
        public void Back_to_Disk_Info()
        {
            if (DriveInfoLog.isTesting)
            {
                DriveInfoLog.isRefreshInTesting = true;
                return;
            }

            Btn_Disk_Info.IsDefault = true;
            Btn_SMART.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;

            window_drive_info.Owner = App.Current.MainWindow;
            window_drive_info.SetLocate(Top, Left);
            window_drive_info.Show();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
            window_setting.Apply();
        }

        /// <summary>
        /// The SMART table is rebuilt for the current drive before the page is shown.
        /// </summary>
        private void Btn_SMART_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = true;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;

            window_smart.SetLocate(Top, Left);
            window_smart.SetTable();
            window_drive_info.Hide();
            window_smart.Show();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Shows the tool page without the monitor confirmation or settings validation that the
        /// other page handlers use. The write-protect flag is reset and every button state is
        /// recomputed before Show, and the model label is set after it. Pages other than the listed
        /// ones are not hidden here.
        /// </summary>
        private void Btn_Tool_Click(object sender, RoutedEventArgs e)
        {
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_tool.SetLocate(Top, Left);
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.isWPFinished = false;
            window_tool.SetWriteProtectStatus();
            window_tool.SetCoresnapshotButtonStatus();
            window_tool.SetDeviceSelfTestButtonStatus();
            window_tool.SetSecurityEraseButtonStatus();
            window_tool.SetOptimizationButtonStatus();
            window_tool.Show();
            window_tool.SetDriveModelLabel();
            window_dynamic_monitor.Hide();
            window_core_analyzer_workload.Hide();
            window_remote_monitor.Hide();
            window_setting.Hide();
        }

        /// <summary>
        /// Shows the dynamic monitor page without any RAID or confirmation checks. The settings
        /// page is applied as it is hidden.
        /// </summary>
        private void Btn_Monitor_Click(object sender, RoutedEventArgs e)
        {
            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_dynamic_monitor.SetLocate(Top, Left);
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.SetDriveModelLabel();
            window_dynamic_monitor.Show();
            window_core_analyzer_workload.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
            window_setting.Apply();
        }

        /// <summary>
        /// Checks run in order: RAID devices, drives without analyzer support, and drives with
        /// under one power-on hour are each refused with a message. Only then does the usual
        /// confirmation and settings validation run.
        /// </summary>
        private void Btn_Core_Analyzer_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (!DriveInfoLog.isCoreAnalyzerSupport[DriveInfoLog.CurrDev])
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            // Whole hours are compared, so a drive reporting 0 hours is refused until it reports
            // at least 1.
            if (DriveInfoLog.PowerOnHours[DriveInfoLog.CurrDev] < 1)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("It must waiting the device power on over 1 hour.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = true;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            // Refreshes the settings page controls for the current drive even though that page is
            // being hidden.
            window_setting.SetControlItem();
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.SetLocate(Top, Left);
            window_core_analyzer_workload.SetDriveModelLabel();
            window_core_analyzer_workload.Show();
            // The pie chart is drawn after Show for the current drive, from the counters the
            // analyzer readers stored.
            window_core_analyzer_workload.ShowPieChart();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Opening the settings page skips CheckItem because the page being validated is the one
        /// being opened. The Apply button starts disabled each time the page opens.
        /// </summary>
        private void Btn_Setting_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = true;

            window_setting.SetLocate(Top, Left);
            window_setting.SetControlItem();
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_setting.btn_Apply.IsEnabled = false;
            window_setting.Show();
        }

        /// <summary>
        /// Redraws every section of the drive-info page for the current slot. The capacity chart
        /// must be generated before it can be shown.
        /// </summary>
        public void OnWindowDriveInfo()
        {
            window_drive_info.ShowDriveInfo();
            window_drive_info.ShowHealthStatus();
            window_drive_info.ShowLifetimeStatus();
            window_drive_info.ShowWorkloadStatus();
            window_drive_info.Show4KAlignmentStatus();
            window_drive_info.GenCapacityUsageChart();
            window_drive_info.ShowCapacityUsageChart();
        }

        /// <summary>
        /// Refuses RAID devices and then opens the disk utility instance of the tool page. The
        /// write-protect flag is reset and all button states are recomputed before Show, as in
        /// Btn_Tool_Click.
        /// </summary>
        private void Btn_Test_Tool_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = true;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_disk_util.SetLocate(Top, Left);
            window_drive_info.Hide();
            window_smart.Hide();
            window_disk_util.isWPFinished = false;
            window_disk_util.SetWriteProtectStatus();
            window_disk_util.SetCoresnapshotButtonStatus();
            window_disk_util.SetDeviceSelfTestButtonStatus();
            window_disk_util.SetSecurityEraseButtonStatus();
            window_disk_util.SetOptimizationButtonStatus();
            window_disk_util.Show();
            window_disk_util.SetDriveModelLabel();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_rtc.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Refuses RAID devices. There is no running-monitor confirmation because the target is the
        /// monitor page itself.
        /// </summary>
        private void Btn_Dynamic_Workload_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = true;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.SetLocate(Top, Left);
            window_dynamic_monitor.SetDriveModelLabel();
            window_dynamic_monitor.Show();
            window_core_analyzer_workload.Hide();
            window_rtc.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Opens the remote monitor page with its controls reloaded; leaving it from any other page
        /// handler calls its Apply.
        /// </summary>
        private void Btn_Remote_Monitor_Click(object sender, RoutedEventArgs e)
        {
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = true;
            Btn_Setting.IsDefault = false;

            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_rtc.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_remote_monitor.SetLocate(Top, Left);
            window_remote_monitor.SetControlItem();
            window_remote_monitor.Show();
            window_setting.Hide();
        }

        /// <summary>
        /// Opens only for non-RAID drives that support CoreSnapshot at version 1; every other case
        /// shows the not-supported message. This matches the button visibility rule in
        /// SetMainButtonStatus.
        /// </summary>
        private void Btn_CoreSnapshot_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (!DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev])
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 1)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = true;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.SetLocate(Top, Left);
            window_coresnapshot.SetInfo();
            window_coresnapshot.SetCoresnapshotButtonStatus();
            window_coresnapshot.Show();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Opens only for non-RAID drives that report RTC support. The page's info is reloaded
        /// before it is shown.
        /// </summary>
        private void Btn_RTC_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (!DriveInfoLog.isRTCSupport[DriveInfoLog.CurrDev])
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_RTC.IsDefault = true;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.Hide();
            window_coresnapshotlite2.RecoveryPendingTimerStop();
            window_rtc.SetLocate(Top, Left);
            window_rtc.SetInfo();
            window_rtc.Show();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Same gates as the CoreSnapshot page, except that the version must be 2.
        /// </summary>
        private void Btn_CoreSnapshotLite2_Click(object sender, RoutedEventArgs e)
        {
            if (DriveInfoLog.busType[DriveInfoLog.CurrDev] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (!DriveInfoLog.isCoresnapshotSupport[DriveInfoLog.CurrDev])
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (DriveInfoLog.CoreSnapshotVersion[DriveInfoLog.CurrDev] != 2)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The device is not supported.").ToString(), false);
                window_message_dialog.ShowDialog();
                return;
            }
            if (window_dynamic_monitor.IsVisible && window_dynamic_monitor.isRunning)
            {
                WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The monitor process will be stop while you leave this page, do you want to continue?").ToString(), true);
                if (!window_message_dialog.ShowDialog().Value)
                    return;
            }
            if (!window_setting.CheckItem())
                return;
            window_setting.Apply();

            Btn_Disk_Info.IsDefault = false;
            Btn_SMART.IsDefault = false;
            Btn_Test_Tool.IsDefault = false;
            Btn_Dynamic_Workload.IsDefault = false;
            Btn_Core_Analyzer.IsDefault = false;
            Btn_CoreSnapshot.IsDefault = false;
            Btn_CoreSnapshotLite2.IsDefault = true;
            Btn_RTC.IsDefault = false;
            Btn_Remote_Monitor.IsDefault = false;
            Btn_Setting.IsDefault = false;

            window_setting.SetControlItem();
            window_drive_info.Hide();
            window_smart.Hide();
            window_tool.Hide();
            window_disk_util.Hide();
            window_dynamic_monitor.Hide();
            window_dynamic_monitor.ResetChart();
            window_core_analyzer_workload.Hide();
            window_coresnapshot.Hide();
            window_coresnapshotlite2.SetLocate(Top, Left);
            window_coresnapshotlite2.SetInfo();
            window_coresnapshotlite2.SetCoresnapshotButtonStatus();
            window_coresnapshotlite2.Show();
            window_rtc.Hide();
            window_remote_monitor.Hide();
            window_remote_monitor.Apply();
            window_setting.Hide();
        }

        /// <summary>
        /// Centres every page window on this window with a fixed offset of +85 vertically and -23
        /// horizontally, using the drive-info page's size for all of them. For example, a 800x600
        /// main window at Left 100, Top 100 with a 600x400 page gives top 100 + 100 + 85 = 285 and
        /// left 100 + 100 - 23 = 177.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double top = Top + (this.ActualHeight - window_drive_info.ActualHeight) / 2 + 85;
            double left = Left + (this.ActualWidth - window_drive_info.ActualWidth) / 2 - 23;

            // Making each page an owned window lets Window_LocationChanged find it in OwnedWindows
            // and keeps it above and minimized with this window.
            window_drive_info.Owner = App.Current.MainWindow;
            window_drive_info.Top = top;
            window_drive_info.Left = left;
            window_smart.Owner = App.Current.MainWindow;
            window_smart.Top = top;
            window_smart.Left = left;
            window_tool.Owner = App.Current.MainWindow;
            window_tool.Top = top;
            window_tool.Left = left;
            window_disk_util.Owner = App.Current.MainWindow;
            window_disk_util.Top = top;
            window_disk_util.Left = left;
            window_dynamic_monitor.Owner = App.Current.MainWindow;
            window_dynamic_monitor.Top = top;
            window_dynamic_monitor.Left = left;
            window_rtc.Owner = App.Current.MainWindow;
            window_rtc.Top = top;
            window_rtc.Left = left;
            window_core_analyzer_workload.Owner = App.Current.MainWindow;
            window_core_analyzer_workload.Top = top;
            window_core_analyzer_workload.Left = left;
            window_coresnapshot.Owner = App.Current.MainWindow;
            window_coresnapshot.Top = top;
            window_coresnapshot.Left = left;
            window_coresnapshotlite2.Owner = App.Current.MainWindow;
            window_coresnapshotlite2.Top = top;
            window_coresnapshotlite2.Left = left;
            window_remote_monitor.Owner = App.Current.MainWindow;
            window_remote_monitor.Top = top;
            window_remote_monitor.Left = left;
            window_setting.Owner = App.Current.MainWindow;
            window_setting.Top = top;
            window_setting.Left = left;

            // Diagnostic output only; the StateChanged and LocationChanged handlers log the same
            // way.
            Console.WriteLine("SizeChanged - ({0},{1})", Top, Left);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            Console.WriteLine("StateChanged - ({0},{1})", Top, Left);
        }

        /// <summary>
        /// Moves every owned window using the same offsets as Window_SizeChanged, but with each
        /// window's own size, so pages of different sizes stay centred.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            Console.WriteLine("LocationChanged - ({0},{1})", Top, Left);
            foreach (Window owned in OwnedWindows)
            {
                owned.Top = Top + (this.ActualHeight - owned.ActualHeight) / 2 + 85;
                owned.Left = Left + (this.ActualWidth - owned.ActualWidth) / 2 - 23;
            }
        }

        /// <summary>
        /// Removes the tray icon before exiting, since Environment.Exit in CloseProcess ends the
        /// process.
        /// </summary>
        private void Btn_Close(object sender, RoutedEventArgs e)
        {
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
            CloseProcess();
        }

        /// <summary>
        /// Close runs the Closing handler, which saves settings, and Environment.Exit then ends the
        /// process even if other windows or threads are still open.
        /// </summary>
        private void CloseProcess()
        {
            Close();
            Environment.Exit(Environment.ExitCode);
        }

        private void Btn_Minimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Writes the log to the configured path and confirms with a modal message.
        /// </summary>
        public void SaveLog()
        {
            window_setting.SaveLog(SettingLog.LogPath);
            WindowMessageDialog window_message_dialog = new WindowMessageDialog(FindResource("The log has been saved").ToString(), false);
            window_message_dialog.ShowDialog();
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            SaveLog();
        }

        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// A new About window is created on each click and shown modally with the tool name.
        /// </summary>
        private void Btn_About_Click(object sender, RoutedEventArgs e)
        {
            window_about = new WindowAbout();
            window_about.label_TooName.Content = SettingLog.ToolName;
            window_about.ShowDialog();
        }

        /// <summary>
        /// Each web button passes a fixed link to Process.Start, which opens it with the system's
        /// default handler.
        /// </summary>
        private void Btn_Web1_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.ssdmaker.example/en");
        }

        private void Btn_Web2_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.ssdmaker.example/en/resource/technology");
        }

        private void Btn_Web3_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.ssdmaker.example/en/news/news-and-events");
        }

        private void Btn_Web4_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.ssdmaker.example/en/download/industrial-downloads/index/software");
        }

        /// <summary>
        /// Scrolls the function button strip by one line in each direction.
        /// </summary>
        private void btn_scroll_left_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Function_List.LineLeft();
        }

        private void btn_scroll_rigth_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer_Function_List.LineRight();
        }
        #endregion

        #region "Tab Button Working"
        private void Btn_Tab1_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = true;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = false;
            DriveInfoLog.CurrDev = tabShift;
            // Tab n sets CurrDev to (n - 1) + tabShift, so the value passed to SwitchTab works out
            // to n (1..4). For example, with tabShift 2, Tab3 gives CurrDev 4 and index 3.
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        /// <summary>
        /// With tabShift 0, Tab2 gives CurrDev 1 and passes index 2 to SwitchTab.
        /// </summary>
        private void Btn_Tab2_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = true;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = false;
            DriveInfoLog.CurrDev = 1 + tabShift;
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        private void Btn_Tab3_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = true;
            Label_Tab4.IsManipulationEnabled = false;
            DriveInfoLog.CurrDev = 2 + tabShift;
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        private void Btn_Tab4_Click(object sender, RoutedEventArgs e)
        {
            Label_Tab1.IsManipulationEnabled = false;
            Label_Tab2.IsManipulationEnabled = false;
            Label_Tab3.IsManipulationEnabled = false;
            Label_Tab4.IsManipulationEnabled = true;
            DriveInfoLog.CurrDev = 3 + tabShift;
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        /// <summary>
        /// index is the 1-based visible tab; 0 is treated like 1 (a right slide from Tab1) and 5
        /// like 4 (a left slide from Tab4). CurrDev is recomputed from
        /// tabShift, so the highlighted tab and the selected drive always agree.
        /// </summary>
        private void SwitchTab(int index)
        {
            // The cases for 0 and 5 only occur after a scroll button moves tabShift by one while
            // the current drive sits at the edge of the visible four.
            switch (index)
            {
                case 0:
                case 1:
                    DriveInfoLog.CurrDev = tabShift;
                    Btn_Tab1.Background = brush_btn_tab_o;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                case 2:
                    DriveInfoLog.CurrDev = 1 + tabShift;
                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab_o;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                case 3:
                    DriveInfoLog.CurrDev = 2 + tabShift;
                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab_o;
                    Btn_Tab4.Background = brush_btn_tab;
                    break;
                case 4:
                case 5:
                    DriveInfoLog.CurrDev = 3 + tabShift;
                    Btn_Tab1.Background = brush_btn_tab;
                    Btn_Tab2.Background = brush_btn_tab;
                    Btn_Tab3.Background = brush_btn_tab;
                    Btn_Tab4.Background = brush_btn_tab_o;
                    break;
            }
            // After the highlight moves, the drive-info page, the analyzer pie chart and the SMART
            // table are reloaded for the new CurrDev. An index outside 0 to 5 still reloads but
            // leaves CurrDev and the tab backgrounds unchanged.
            OnWindowDriveInfo();
            window_core_analyzer_workload.ShowPieChart();
            window_smart.SetTable();
        }

        /// <summary>
        /// Scrolls the four tabs one drive to the left, relabels them and reselects through
        /// SwitchTab. If the current drive moves off the right edge, index 5 selects the new Tab4.
        /// For example, CurrDev 5 at tabShift 2 becomes tabShift 1 and index 5, giving CurrDev 4.
        /// </summary>
        private void Btn_Tab_Left_Control_Click(object sender, RoutedEventArgs e)
        {
            if (tabShift == 0)
                return;

            tabShift--;
            Label_Tab1.Content = "Drive" + (tabShift + 1);
            Label_Tab2.Content = "Drive" + (tabShift + 2);
            Label_Tab3.Content = "Drive" + (tabShift + 3);
            Label_Tab4.Content = "Drive" + (tabShift + 4);
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        /// <summary>
        /// Scrolls right only while drives remain beyond Tab4. With devCnt 6, tabShift stops at 2.
        /// If the current drive was on Tab1 it falls off the left edge, index 0 selects the new
        /// Tab1 and CurrDev becomes tabShift.
        /// </summary>
        private void Btn_Tab_Right_Control_Click(object sender, RoutedEventArgs e)
        {
            if (tabShift + 4 >= devCnt)
                return;

            tabShift++;
            Label_Tab1.Content = "Drive" + (tabShift + 1);
            Label_Tab2.Content = "Drive" + (tabShift + 2);
            Label_Tab3.Content = "Drive" + (tabShift + 3);
            Label_Tab4.Content = "Drive" + (tabShift + 4);
            SwitchTab(DriveInfoLog.CurrDev + 1 - tabShift);
        }

        /// <summary>
        /// Each BitmapImage needs BeginInit/EndInit around setting UriSource before it can feed a
        /// brush. Tab1 starts highlighted, matching Label_Tab1 being the current tab in the
        /// constructor.
        /// </summary>
        private void SetButtonBrush()
        {
            bitmap_btn_disk_info.BeginInit();
            bitmap_btn_disk_info.UriSource = new Uri("pack://application:,,,/btn_disk_info.png");
            bitmap_btn_disk_info.EndInit();
            brush_btn_disk_info.ImageSource = bitmap_btn_disk_info;

            bitmap_btn_disk_info_o.BeginInit();
            bitmap_btn_disk_info_o.UriSource = new Uri("pack://application:,,,/btn_disk_info_o.png");
            bitmap_btn_disk_info_o.EndInit();
            brush_btn_disk_info_o.ImageSource = bitmap_btn_disk_info_o;

            bitmap_btn_smart.BeginInit();
            bitmap_btn_smart.UriSource = new Uri("pack://application:,,,/btn_smart.png");
            bitmap_btn_smart.EndInit();
            brush_btn_smart.ImageSource = bitmap_btn_smart;

            bitmap_btn_smart_o.BeginInit();
            bitmap_btn_smart_o.UriSource = new Uri("pack://application:,,,/btn_smart_o.png");
            bitmap_btn_smart_o.EndInit();
            brush_btn_smart_o.ImageSource = bitmap_btn_smart_o;

            bitmap_btn_monitor.BeginInit();
            bitmap_btn_monitor.UriSource = new Uri("pack://application:,,,/btn_monitor.png");
            bitmap_btn_monitor.EndInit();
            brush_btn_monitor.ImageSource = bitmap_btn_monitor;

            bitmap_btn_monitor_o.BeginInit();
            bitmap_btn_monitor_o.UriSource = new Uri("pack://application:,,,/btn_monitor_o.png");
            bitmap_btn_monitor_o.EndInit();
            brush_btn_monitor_o.ImageSource = bitmap_btn_monitor_o;

            bitmap_btn_tool.BeginInit();
            bitmap_btn_tool.UriSource = new Uri("pack://application:,,,/btn_tool.png");
            bitmap_btn_tool.EndInit();
            brush_btn_tool.ImageSource = bitmap_btn_tool;

            bitmap_btn_tool_o.BeginInit();
            bitmap_btn_tool_o.UriSource = new Uri("pack://application:,,,/btn_tool_o.png");
            bitmap_btn_tool_o.EndInit();
            brush_btn_tool_o.ImageSource = bitmap_btn_tool_o;

            bitmap_btn_setting.BeginInit();
            bitmap_btn_setting.UriSource = new Uri("pack://application:,,,/btn_setting.png");
            bitmap_btn_setting.EndInit();
            brush_btn_setting.ImageSource = bitmap_btn_setting;

            bitmap_btn_setting_o.BeginInit();
            bitmap_btn_setting_o.UriSource = new Uri("pack://application:,,,/btn_setting_o.png");
            bitmap_btn_setting_o.EndInit();
            brush_btn_setting_o.ImageSource = bitmap_btn_setting_o;

            bitmap_btn_tab.BeginInit();
            bitmap_btn_tab.UriSource = new Uri("pack://application:,,,/btn_tab.png");
            bitmap_btn_tab.EndInit();
            brush_btn_tab.ImageSource = bitmap_btn_tab;

            bitmap_btn_tab_o.BeginInit();
            bitmap_btn_tab_o.UriSource = new Uri("pack://application:,,,/btn_tab_o.png");
            bitmap_btn_tab_o.EndInit();
            brush_btn_tab_o.ImageSource = bitmap_btn_tab_o;
            Btn_Tab1.Background = brush_btn_tab_o;
        }

        /// <summary>
        /// Reads partition number and start offset for each drive letter of slot i. The first loop
        /// stores offsets in call order from index 1, and the second moves them to the index given
        /// by each letter's partition number. Letter count and holders come from driveInfo[0], the
        /// drive last read by the two-argument GetDriveInfo.
        /// </summary>
        private void GetTRIMPara(int i)
        {
            IntPtr ptr;
            ptr = new IntPtr();
            int j = 1;

            int[] PartOffsetTemp = new int[DriveInfoLog.DriveLetter.GetLength(1) + 1];

            // Runs DriveLetterCnt + 1 times. With 2 letters it calls for k = 0, 1 and 2, stores
            // partition numbers for k = 0 and 1 only, and fills PartOffsetTemp[1..3].
            for (int k = 0; k <= driveInfo[0].DriveLetterCnt; k++)
            {
                lpDLLGetTRIMInfo(ref ptr, DriveInfoLog.Phyno[i], k, DriveInfoLog.DriveLetter[i, k]);
                trimPara[0] = (TRIM_PARAM)Marshal.PtrToStructure(ptr + 0, typeof(TRIM_PARAM));
                if (k < driveInfo[0].DriveLetterCnt)
                    DriveInfoLog.PartitionNumber[i, k] = trimPara[0].PartitionNumber;
                PartOffsetTemp[j] = trimPara[0].PartitionOffsetAddr;
                j++;
            }

            // A partition number of 3 copies PartOffsetTemp[3] into PartitionOffsetAddr[i, 3]; the
            // number must fit within the size of PartOffsetTemp.
            for (int k = 0; k < driveInfo[0].DriveLetterCnt; k++)
            {
                j = DriveInfoLog.PartitionNumber[i, k];
                DriveInfoLog.PartitionOffsetAddr[i, j] = PartOffsetTemp[j];
            }
        }

        /// <summary>
        /// Reads one drive at physical number phyno into slot i. It tries the SATA/SCSI listing
        /// first and then NVMe into a buffer owned by this method, and returns false when neither
        /// answers or the firmware string is empty. Otherwise it copies every field into the log
        /// classes, adds a combo entry and returns true.
        /// </summary>
        private bool GetDriveInfo(int phyno, int i, int raidcnt)
        {
            DRIVE_INFO drive_info = new DRIVE_INFO();
            IntPtr pbuf = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DRIVE_INFO)));
            // The buffer is sized and initialised from DRIVE_INFO so the native call can write a
            // full structure into it.
            Marshal.StructureToPtr(drive_info, pbuf, false);

            int errcode = 0;
            int result = 0;
            result = lpDLLGetDriveList(phyno, 0, ref errcode, pbuf);
            if (result == 0)
            {
                result = lpDLLGetNVMeDriveList(phyno, 0, ref errcode, pbuf);
            }

            // This return path frees the buffer itself because it leaves before the try/finally
            // below takes ownership of freeing.
            if (result == 0)
            {
                Marshal.FreeHGlobal(pbuf);
                return false;
            }

            drive_info = (DRIVE_INFO)Marshal.PtrToStructure(pbuf, typeof(DRIVE_INFO));
            try
            {
                // Fixed-size byte fields are decoded as UTF-8 and every NUL is stripped, so
                // trailing padding doesn't show in labels or comparisons.
                DriveInfoLog.ModelName[i] = System.Text.Encoding.UTF8.GetString(drive_info.ModelName, 0, drive_info.ModelName.Length);
                DriveInfoLog.ModelName[i] = DriveInfoLog.ModelName[i].Replace("\0", "");
                DriveInfoLog.FirmwareVersion[i] = System.Text.Encoding.UTF8.GetString(drive_info.Firmware, 0, drive_info.Firmware.Length);
                DriveInfoLog.FirmwareVersion[i] = DriveInfoLog.FirmwareVersion[i].Replace("\0", "");
                DriveInfoLog.SerialNumber[i] = System.Text.Encoding.UTF8.GetString(drive_info.SerialNumber, 0, drive_info.SerialNumber.Length);
                DriveInfoLog.SerialNumber[i] = DriveInfoLog.SerialNumber[i].Replace("\0", "");
                DriveInfoLog.SupportFeature[i] = System.Text.Encoding.UTF8.GetString(drive_info.Feature, 0, drive_info.Feature.Length);
                DriveInfoLog.SupportFeature[i] = DriveInfoLog.SupportFeature[i].Replace("\0", "");
                DriveInfoLog.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(drive_info.smartVer, 0, drive_info.smartVer.Length);
                DriveInfoLog.SMARTVer[i] = DriveInfoLog.SMARTVer[i].Replace("\0", "");
                DriveInfoLog.DriveSpeed[i] = System.Text.Encoding.UTF8.GetString(drive_info.SATASpeed, 0, drive_info.SATASpeed.Length);
                DriveInfoLog.DriveSpeed[i] = DriveInfoLog.DriveSpeed[i].Replace("\0", "");

                DriveInfoLog.Phyno[i] = drive_info.phyno;
                DriveInfoLog.busType[i] = drive_info.busType;
                // Check duplicates with the same model name and serial number
                for (int j = 0; j < i; j++)
                {
                    // For each earlier slot j with the same model and serial number and a Phyno of
                    // -77, slot j is marked as a duplicate and its combo entry is removed.
                    DriveInfoLog.isDuplicateCSMItem[i] = false;
                    if (DriveInfoLog.ModelName[j] == DriveInfoLog.ModelName[i]
                        && DriveInfoLog.SerialNumber[j] == DriveInfoLog.SerialNumber[i]
                        && DriveInfoLog.Phyno[j] == -77)
                    {
                        DriveInfoLog.isDuplicateCSMItem[j] = true;
                        ComboUtil.RemoveItem(window_drive_info.comboBox_Selec_Drive, j.ToString());
                    }
                }

                // An empty firmware string counts as no drive. It returns false before any combo
                // entry is added, but the fields above have already been written to slot i.
                if (DriveInfoLog.FirmwareVersion[i].CompareTo("") != 0)
                {
                    // RAID devices are labelled with the RAID counter passed in; others use the
                    // localized "Disk" and the physical number. The item key is the slot index,
                    // which ComboUtil.RemoveItem matches when duplicates are removed.
                    if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
                    {
                        DriveInfoLog.RAIDIndex[i] = raidcnt;
                        window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem(
                            i.ToString(), "RAID" + raidcnt + "       " + DriveInfoLog.ModelName[i])
                            );
                    }
                    else
                    {
                        window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem
                            (i.ToString(), FindResource("Disk").ToString() + DriveInfoLog.Phyno[i] + "       " + DriveInfoLog.ModelName[i])
                            );
                    }
                    
                }
                else
                {
                    return false;
                }

                DriveInfoLog.LifetimeLeft[i] = drive_info.LifetimeLeft;
                DriveInfoLog.AverageEraseCount[i] = drive_info.AverageEraseCount;
                DriveInfoLog.TotalSectorWrite[i] = drive_info.TotalSectorWrite;
                DriveInfoLog.TotalLaterBadCount[i] = drive_info.TotalLaterBadCount;
                DriveInfoLog.BadBlockThreshold[i] = drive_info.BadBlockThreshold;
                DriveInfoLog.FreeBlockThreshold[i] = drive_info.FreeBlockThreshold;
                DriveInfoLog.CurrentFreeBlock[i] = drive_info.CurrentFreeBlock;
                DriveInfoLog.SSDProtectMode[i] = drive_info.SSDProtectMode;
                DriveInfoLog.PowerOnHours[i] = drive_info.PowerOnHours;
                DriveInfoLog.VoltageValue[i] = drive_info.VoltageValue;
                DriveInfoLog.Temperature[i] = drive_info.Temperature;
                DriveInfoLog.PECycle[i] = drive_info.PECycle;
                DriveInfoLog.FlashType[i] = drive_info.FlashType;
                DriveInfoLog.Solution[i] = drive_info.Sol;

                DriveInfoLog.TotalCapacity[i] = drive_info.Capacity;
                DriveInfoLog.scsiCmdSupportType[i] = drive_info.scsiCmdSupportType;
                DriveInfoLog.DriveLetterCnt[i] = drive_info.DriveLetterCnt;

                // Copies only the letters the drive reports; entries beyond DriveLetterCnt keep
                // their old contents.
                for (int k = 0; k < drive_info.DriveLetterCnt; k++)
                {
                    DriveInfoLog.DriveLetter[i, k] = Convert.ToChar(drive_info.DriveLetter[k]);
                    DriveInfoLog.PartiFree[i, k] = drive_info.PartiFree[k];
                    DriveInfoLog.PartiTot[i, k] = drive_info.PartiTot[k];
                }

                DriveInfoLog.isPartStartOffset4KAlignment[i] = drive_info.isPartStartOffset4KAlignment;
                DriveInfoLog.isCryptoScrambleSupport[i] = drive_info.isCryptoScrambleSupport;
                DriveInfoLog.isWriteProtctSupport[i] = drive_info.isWriteProtctSupport;
                DriveInfoLog.isCoresnapshotSupport[i] = drive_info.isCoresnapshotSupport;
                DriveInfoLog.isDeviceSelfTestSupport[i] = drive_info.isDeviceSelfTestSupport;
                DriveInfoLog.isSecureEraseSupport[i] = drive_info.isSecureEraseSupport;
                DriveInfoLog.isCoreAnalyzerSupport[i] = drive_info.isCoreAnalyzerSupport;
                DriveInfoLog.isVoltageDetectionSupport[i] = drive_info.isVoltageDetectionSupport;
                DriveInfoLog.FormFactor[i] = drive_info.FormFactor;
                DriveInfoLog.CoreSnapshotVersion[i] = drive_info.CoreSnapshotVersion;
                DriveInfoLog.isRTCSupport[i] = drive_info.isRTCSupport;
                DriveInfoLog.isHealthStatusSupport[i] = drive_info.isHealthStatusSupport;
                DriveInfoLog.isLifetimeSupport[i] = drive_info.isLifetimeSupport;

                // Up to 30 SMART attributes are copied, stopping at the first with id 0, so
                // ItemCnt is the number of leading non-zero entries.
                SMARTLog.ItemCnt[i] = 0;
                for (int k = 0; k < 30; k++)
                {
                    if (drive_info.smart[k].id == 0)
                        break;
                    SMARTLog.ID[i, k] = drive_info.smart[k].id;
                    SMARTLog.Attribute[i, k] = System.Text.Encoding.UTF8.GetString(drive_info.smart[k].attribute, 0, drive_info.smart[k].attribute.Length);
                    SMARTLog.Attribute[i, k] = SMARTLog.Attribute[i, k].Replace("\0", "");
                    SMARTLog.RawData[i, k] = drive_info.smart[k].rawdata;
                    SMARTLog.ItemCnt[i]++;
                }

                // The NVMe SMART block is copied for every drive, whatever its bus type.
                NVME_SMART_LOG.CriticalWarning[i] = drive_info.nvme_smart.CriticalWarning;
                NVME_SMART_LOG.CompositeTemperture[i] = drive_info.nvme_smart.CompositeTemperture;
                NVME_SMART_LOG.AvailableSpare[i] = drive_info.nvme_smart.AvailableSpare;
                NVME_SMART_LOG.AvailableSpareThreshold[i] = drive_info.nvme_smart.AvailableSpareThreshold;
                NVME_SMART_LOG.PercentageUsed[i] = drive_info.nvme_smart.PercentageUsed;
                NVME_SMART_LOG.DataUnitsRead[i] = drive_info.nvme_smart.DataUnitsRead;
                NVME_SMART_LOG.DataUnitsWritten[i] = drive_info.nvme_smart.DataUnitsWritten;
                NVME_SMART_LOG.HostReadCommand[i] = drive_info.nvme_smart.HostReadCommand;
                NVME_SMART_LOG.HostWriteCommand[i] = drive_info.nvme_smart.HostWriteCommand;
                NVME_SMART_LOG.ControllerBusyTime[i] = drive_info.nvme_smart.ControllerBusyTime;
                NVME_SMART_LOG.PowerCycle[i] = drive_info.nvme_smart.PowerCycle;
                NVME_SMART_LOG.PowerOnHours[i] = drive_info.nvme_smart.PowerOnHours;
                NVME_SMART_LOG.UnsafeShutdown[i] = drive_info.nvme_smart.UnsafeShutdown;
                NVME_SMART_LOG.MediaAndDataIntegrityErr[i] = drive_info.nvme_smart.MediaAndDataIntegrityErr;
                NVME_SMART_LOG.NumberOfErrInfoLogEntries[i] = drive_info.nvme_smart.NumberOfErrInfoLogEntries;
                NVME_SMART_LOG.WarningCompositeTemperatureTime[i] = drive_info.nvme_smart.WarningCompositeTemperatureTime;
                NVME_SMART_LOG.CriticalCompositeTemperatureTime[i] = drive_info.nvme_smart.CriticalCompositeTemperatureTime;
                NVME_SMART_LOG.TemperatureSensor1[i] = drive_info.nvme_smart.TemperatureSensor1;
                NVME_SMART_LOG.TemperatureSensor2[i] = drive_info.nvme_smart.TemperatureSensor2;
                NVME_SMART_LOG.TemperatureSensor3[i] = drive_info.nvme_smart.TemperatureSensor3;
                NVME_SMART_LOG.TemperatureSensor4[i] = drive_info.nvme_smart.TemperatureSensor4;
                NVME_SMART_LOG.TemperatureSensor5[i] = drive_info.nvme_smart.TemperatureSensor5;
                NVME_SMART_LOG.TemperatureSensor6[i] = drive_info.nvme_smart.TemperatureSensor6;
                NVME_SMART_LOG.TemperatureSensor7[i] = drive_info.nvme_smart.TemperatureSensor7;
                NVME_SMART_LOG.TemperatureSensor8[i] = drive_info.nvme_smart.TemperatureSensor8;
                NVME_SMART_LOG.ControllerModel[i] = System.Text.Encoding.UTF8.GetString(drive_info.nvme_smart.ControllerModel, 0, drive_info.nvme_smart.ControllerModel.Length);
                NVME_SMART_LOG.ControllerModel[i] = NVME_SMART_LOG.ControllerModel[i].Replace("\0", "");
                NVME_SMART_LOG.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(drive_info.nvme_smart.SMARTVer, 0, drive_info.nvme_smart.SMARTVer.Length);
                NVME_SMART_LOG.SMARTVer[i] = NVME_SMART_LOG.SMARTVer[i].Replace("\0", "");
                NVME_SMART_LOG.PECycle[i] = drive_info.nvme_smart.PECycle;
                NVME_SMART_LOG.FlashType[i] = drive_info.nvme_smart.FlashType;
                NVME_SMART_LOG.SSDProtectMode[i] = drive_info.nvme_smart.SSDProtectMode;
                NVME_SMART_LOG.ECCFailCnt[i] = drive_info.nvme_smart.ECCFailCnt;
                NVME_SMART_LOG.PHYErrCnt[i] = drive_info.nvme_smart.PHYErrCnt;
                NVME_SMART_LOG.CRCErrCnt[i] = drive_info.nvme_smart.CRCErrCnt;
                NVME_SMART_LOG.TotalEBBCnt[i] = drive_info.nvme_smart.TotalEBBCnt;
                NVME_SMART_LOG.TotalLBBCnt[i] = drive_info.nvme_smart.TotalLBBCnt;
                NVME_SMART_LOG.MaxEraseCnt[i] = drive_info.nvme_smart.MaxEraseCnt;
                NVME_SMART_LOG.AvgEraseCnt[i] = drive_info.nvme_smart.AvgEraseCnt;
                NVME_SMART_LOG.ProgramFailCnt[i] = drive_info.nvme_smart.ProgramFailCnt;
                NVME_SMART_LOG.EraseFailCnt[i] = drive_info.nvme_smart.EraseFailCnt;
                NVME_SMART_LOG.FlashWriteSector[i] = drive_info.nvme_smart.FlashWriteSector;
                NVME_SMART_LOG.TotalSpareBlock[i] = drive_info.nvme_smart.TotalSpareBlock;
                NVME_SMART_LOG.CurrentSpareBlock[i] = drive_info.nvme_smart.CurrentSpareBlock;
                NVME_SMART_LOG.ReadRetryCount[i] = drive_info.nvme_smart.ReadRetryCount;

                // The Almedor fields are copied only for this firmware string. For every other
                // drive they keep their previous contents.
                if (DriveInfoLog.FirmwareVersion[i].CompareTo("PNMD331C") == 0) //X1
                {
                    NVME_SMART_LOG.Almedor_HostUNCErrorCount[i] = drive_info.nvme_smart.Almedor_HostUNCErrorCount;
                    NVME_SMART_LOG.Almedor_AverageEraseCount[i] = drive_info.nvme_smart.Almedor_AverageEraseCount;
                    NVME_SMART_LOG.Almedor_MaxEraseCount[i] = drive_info.nvme_smart.Almedor_MaxEraseCount;
                    NVME_SMART_LOG.Almedor_TotalEarlyBadBlcokCount[i] = drive_info.nvme_smart.Almedor_TotalEarlyBadBlcokCount; ;
                    NVME_SMART_LOG.Almedor_TotalLaterBadBlcokCount[i] = drive_info.nvme_smart.Almedor_TotalLaterBadBlcokCount; ;
                    NVME_SMART_LOG.Almedor_NANDWriteSector[i] = drive_info.nvme_smart.Almedor_NANDWriteSector;
                    NVME_SMART_LOG.Almedor_HostWriteSector[i] = drive_info.nvme_smart.Almedor_HostWriteSector;
                    NVME_SMART_LOG.Almedor_DataReadRetryCount[i] = drive_info.nvme_smart.Almedor_DataReadRetryCount;
                }

                // Returning from inside try still runs the finally block, so the buffer is freed
                // on both the true and false paths.
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(pbuf);
            }
        }
        /// <summary>
        /// Reads the drive the native layer last selected through its own GetDriveInfo call into
        /// slot i, using the shared holder driveInfo[0]. It copies the same fields as the
        /// three-argument version, plus MaximumEraseCount, TBW and three prefixed groups of NVMe
        /// fields. raidcnt labels RAID entries as in that version.
        /// </summary>
        private bool GetDriveInfo(int i, int raidcnt)
        {
            IntPtr ptr;
            ptr = new IntPtr();

            // The native call returns a pointer to its own result structure; it is only read here
            // and never freed by this code.
            lpDLLGetDriveInfo(ref ptr);
            driveInfo[0].smart = new SMART_LOG[30];
            driveInfo[0].nvme_smart = new NVME_SMART_INFO();
            // The structure is copied from native memory into the shared holder, replacing
            // whatever the previous call left there.
            driveInfo[0] = (DRIVE_INFO)Marshal.PtrToStructure(ptr + 0, typeof(DRIVE_INFO));

            DriveInfoLog.ModelName[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].ModelName, 0, driveInfo[0].ModelName.Length);
            DriveInfoLog.ModelName[i] = DriveInfoLog.ModelName[i].Replace("\0", "");
            DriveInfoLog.FirmwareVersion[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].Firmware, 0, driveInfo[0].Firmware.Length);
            DriveInfoLog.FirmwareVersion[i] = DriveInfoLog.FirmwareVersion[i].Replace("\0", "");
            DriveInfoLog.SerialNumber[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].SerialNumber, 0, driveInfo[0].SerialNumber.Length);
            DriveInfoLog.SerialNumber[i] = DriveInfoLog.SerialNumber[i].Replace("\0", "");
            DriveInfoLog.SupportFeature[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].Feature, 0, driveInfo[0].Feature.Length);
            DriveInfoLog.SupportFeature[i] = DriveInfoLog.SupportFeature[i].Replace("\0", "");
            DriveInfoLog.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].smartVer, 0, driveInfo[0].smartVer.Length);
            DriveInfoLog.SMARTVer[i] = DriveInfoLog.SMARTVer[i].Replace("\0", "");
            DriveInfoLog.DriveSpeed[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].SATASpeed, 0, driveInfo[0].SATASpeed.Length);
            DriveInfoLog.DriveSpeed[i] = DriveInfoLog.DriveSpeed[i].Replace("\0", "");

            DriveInfoLog.Phyno[i] = driveInfo[0].phyno;
            DriveInfoLog.busType[i] = driveInfo[0].busType;

            // Check duplicates with the same model name and serial number
            for (int j = 0; j < i; j++)
            {
                DriveInfoLog.isDuplicateCSMItem[i] = false;
                if (DriveInfoLog.ModelName[j] == DriveInfoLog.ModelName[i]
                    && DriveInfoLog.SerialNumber[j] == DriveInfoLog.SerialNumber[i]
                    && DriveInfoLog.Phyno[j] == -77)
                {
                    DriveInfoLog.isDuplicateCSMItem[j] = true;
                    ComboUtil.RemoveItem(window_drive_info.comboBox_Selec_Drive, j.ToString());
                }
            }

            if (DriveInfoLog.FirmwareVersion[i].CompareTo("") != 0)
            {
                if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeRaid)
                {
                    DriveInfoLog.RAIDIndex[i] = raidcnt;
                    window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem(
                        i.ToString(), "RAID" + raidcnt + "       " + DriveInfoLog.ModelName[i])
                        );
                }
                else
                {
                    window_drive_info.comboBox_Selec_Drive.Items.Add(new ComboBoxItem(
                        i.ToString(), FindResource("Disk").ToString() + DriveInfoLog.Phyno[i] + "       " + DriveInfoLog.ModelName[i])
                        );
                }               
            }
            else
            {
                // As in the three-argument version, fields written above stay in slot i and no
                // combo entry is added.
                return false;
            }

            DriveInfoLog.LifetimeLeft[i] = driveInfo[0].LifetimeLeft;
            DriveInfoLog.AverageEraseCount[i] = driveInfo[0].AverageEraseCount;
            DriveInfoLog.MaximumEraseCount[i] = driveInfo[0].MaximumEraseCount;
            DriveInfoLog.TotalSectorWrite[i] = driveInfo[0].TotalSectorWrite;
            DriveInfoLog.TotalLaterBadCount[i] = driveInfo[0].TotalLaterBadCount;
            DriveInfoLog.BadBlockThreshold[i] = driveInfo[0].BadBlockThreshold;
            DriveInfoLog.FreeBlockThreshold[i] = driveInfo[0].FreeBlockThreshold;
            DriveInfoLog.CurrentFreeBlock[i] = driveInfo[0].CurrentFreeBlock;
            DriveInfoLog.SSDProtectMode[i] = driveInfo[0].SSDProtectMode;
            DriveInfoLog.PowerOnHours[i] = driveInfo[0].PowerOnHours;
            DriveInfoLog.VoltageValue[i] = driveInfo[0].VoltageValue;
            DriveInfoLog.Temperature[i] = driveInfo[0].Temperature;
            DriveInfoLog.PECycle[i] = driveInfo[0].PECycle;
            DriveInfoLog.FlashType[i] = driveInfo[0].FlashType;
            DriveInfoLog.Solution[i] = driveInfo[0].Sol;

            DriveInfoLog.TotalCapacity[i] = driveInfo[0].Capacity;
            DriveInfoLog.scsiCmdSupportType[i] = driveInfo[0].scsiCmdSupportType;
            DriveInfoLog.DriveLetterCnt[i] = driveInfo[0].DriveLetterCnt;

            for (int k = 0; k < driveInfo[0].DriveLetterCnt; k++)
            {
                DriveInfoLog.DriveLetter[i, k] = Convert.ToChar(driveInfo[0].DriveLetter[k]);
                DriveInfoLog.PartiFree[i, k] = driveInfo[0].PartiFree[k];
                DriveInfoLog.PartiTot[i, k] = driveInfo[0].PartiTot[k];
            }

            DriveInfoLog.isPartStartOffset4KAlignment[i] = driveInfo[0].isPartStartOffset4KAlignment;
            DriveInfoLog.isCryptoScrambleSupport[i] = driveInfo[0].isCryptoScrambleSupport;
            DriveInfoLog.isWriteProtctSupport[i] = driveInfo[0].isWriteProtctSupport;
            DriveInfoLog.isCoresnapshotSupport[i] = driveInfo[0].isCoresnapshotSupport;
            DriveInfoLog.isDeviceSelfTestSupport[i] = driveInfo[0].isDeviceSelfTestSupport;
            DriveInfoLog.isSecureEraseSupport[i] = driveInfo[0].isSecureEraseSupport;
            DriveInfoLog.isCoreAnalyzerSupport[i] = driveInfo[0].isCoreAnalyzerSupport;
            DriveInfoLog.isVoltageDetectionSupport[i] = driveInfo[0].isVoltageDetectionSupport;
            DriveInfoLog.FormFactor[i] = driveInfo[0].FormFactor;
            DriveInfoLog.CoreSnapshotVersion[i] = driveInfo[0].CoreSnapshotVersion;
            DriveInfoLog.isRTCSupport[i] = driveInfo[0].isRTCSupport;
            DriveInfoLog.isHealthStatusSupport[i] = driveInfo[0].isHealthStatusSupport;
            DriveInfoLog.isLifetimeSupport[i] = driveInfo[0].isLifetimeSupport;
            DriveInfoLog.TBW[i] = driveInfo[0].TBW;
            SMARTLog.ItemCnt[i] = 0;
            for (int k = 0; k < 30; k++)
            {
                if (driveInfo[0].smart[k].id == 0)
                    break;
                SMARTLog.ID[i, k] = driveInfo[0].smart[k].id;
                SMARTLog.Attribute[i, k] = System.Text.Encoding.UTF8.GetString(driveInfo[0].smart[k].attribute, 0, driveInfo[0].smart[k].attribute.Length);
                SMARTLog.Attribute[i, k] = SMARTLog.Attribute[i, k].Replace("\0", "");
                SMARTLog.RawData[i, k] = driveInfo[0].smart[k].rawdata;
                SMARTLog.ItemCnt[i]++;
            }

            NVME_SMART_LOG.CriticalWarning[i] = driveInfo[0].nvme_smart.CriticalWarning;
            NVME_SMART_LOG.CompositeTemperture[i] = driveInfo[0].nvme_smart.CompositeTemperture;
            NVME_SMART_LOG.AvailableSpare[i] = driveInfo[0].nvme_smart.AvailableSpare;
            NVME_SMART_LOG.AvailableSpareThreshold[i] = driveInfo[0].nvme_smart.AvailableSpareThreshold;
            NVME_SMART_LOG.PercentageUsed[i] = driveInfo[0].nvme_smart.PercentageUsed;
            NVME_SMART_LOG.DataUnitsRead[i] = driveInfo[0].nvme_smart.DataUnitsRead;
            NVME_SMART_LOG.DataUnitsWritten[i] = driveInfo[0].nvme_smart.DataUnitsWritten;
            NVME_SMART_LOG.HostReadCommand[i] = driveInfo[0].nvme_smart.HostReadCommand;
            NVME_SMART_LOG.HostWriteCommand[i] = driveInfo[0].nvme_smart.HostWriteCommand;
            NVME_SMART_LOG.ControllerBusyTime[i] = driveInfo[0].nvme_smart.ControllerBusyTime;
            NVME_SMART_LOG.PowerCycle[i] = driveInfo[0].nvme_smart.PowerCycle;
            NVME_SMART_LOG.PowerOnHours[i] = driveInfo[0].nvme_smart.PowerOnHours;
            NVME_SMART_LOG.UnsafeShutdown[i] = driveInfo[0].nvme_smart.UnsafeShutdown;
            NVME_SMART_LOG.MediaAndDataIntegrityErr[i] = driveInfo[0].nvme_smart.MediaAndDataIntegrityErr;
            NVME_SMART_LOG.NumberOfErrInfoLogEntries[i] = driveInfo[0].nvme_smart.NumberOfErrInfoLogEntries;
            NVME_SMART_LOG.WarningCompositeTemperatureTime[i] = driveInfo[0].nvme_smart.WarningCompositeTemperatureTime;
            NVME_SMART_LOG.CriticalCompositeTemperatureTime[i] = driveInfo[0].nvme_smart.CriticalCompositeTemperatureTime;
            NVME_SMART_LOG.TemperatureSensor1[i] = driveInfo[0].nvme_smart.TemperatureSensor1;
            NVME_SMART_LOG.TemperatureSensor2[i] = driveInfo[0].nvme_smart.TemperatureSensor2;
            NVME_SMART_LOG.TemperatureSensor3[i] = driveInfo[0].nvme_smart.TemperatureSensor3;
            NVME_SMART_LOG.TemperatureSensor4[i] = driveInfo[0].nvme_smart.TemperatureSensor4;
            NVME_SMART_LOG.TemperatureSensor5[i] = driveInfo[0].nvme_smart.TemperatureSensor5;
            NVME_SMART_LOG.TemperatureSensor6[i] = driveInfo[0].nvme_smart.TemperatureSensor6;
            NVME_SMART_LOG.TemperatureSensor7[i] = driveInfo[0].nvme_smart.TemperatureSensor7;
            NVME_SMART_LOG.TemperatureSensor8[i] = driveInfo[0].nvme_smart.TemperatureSensor8;
            NVME_SMART_LOG.ControllerModel[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].nvme_smart.ControllerModel, 0, driveInfo[0].nvme_smart.ControllerModel.Length);
            NVME_SMART_LOG.ControllerModel[i] = NVME_SMART_LOG.ControllerModel[i].Replace("\0", "");
            NVME_SMART_LOG.SMARTVer[i] = System.Text.Encoding.UTF8.GetString(driveInfo[0].nvme_smart.SMARTVer, 0, driveInfo[0].nvme_smart.SMARTVer.Length);
            NVME_SMART_LOG.SMARTVer[i] = NVME_SMART_LOG.SMARTVer[i].Replace("\0", "");
            NVME_SMART_LOG.PECycle[i] = driveInfo[0].nvme_smart.PECycle;
            NVME_SMART_LOG.FlashType[i] = driveInfo[0].nvme_smart.FlashType;
            NVME_SMART_LOG.SSDProtectMode[i] = driveInfo[0].nvme_smart.SSDProtectMode;
            NVME_SMART_LOG.ECCFailCnt[i] = driveInfo[0].nvme_smart.ECCFailCnt;
            NVME_SMART_LOG.PHYErrCnt[i] = driveInfo[0].nvme_smart.PHYErrCnt;
            NVME_SMART_LOG.CRCErrCnt[i] = driveInfo[0].nvme_smart.CRCErrCnt;
            NVME_SMART_LOG.TotalEBBCnt[i] = driveInfo[0].nvme_smart.TotalEBBCnt;
            NVME_SMART_LOG.TotalLBBCnt[i] = driveInfo[0].nvme_smart.TotalLBBCnt;
            NVME_SMART_LOG.MaxEraseCnt[i] = driveInfo[0].nvme_smart.MaxEraseCnt;
            NVME_SMART_LOG.AvgEraseCnt[i] = driveInfo[0].nvme_smart.AvgEraseCnt;
            NVME_SMART_LOG.ProgramFailCnt[i] = driveInfo[0].nvme_smart.ProgramFailCnt;
            NVME_SMART_LOG.EraseFailCnt[i] = driveInfo[0].nvme_smart.EraseFailCnt;
            NVME_SMART_LOG.FlashWriteSector[i] = driveInfo[0].nvme_smart.FlashWriteSector;
            NVME_SMART_LOG.TotalSpareBlock[i] = driveInfo[0].nvme_smart.TotalSpareBlock;
            NVME_SMART_LOG.CurrentSpareBlock[i] = driveInfo[0].nvme_smart.CurrentSpareBlock;
            NVME_SMART_LOG.ReadRetryCount[i] = driveInfo[0].nvme_smart.ReadRetryCount;
            // These three prefixed field groups are copied for every drive with no firmware check,
            // unlike the single-firmware block in the three-argument version.
            NVME_SMART_LOG.PV19E_25_DeviceCapacity[i] = driveInfo[0].nvme_smart.PV19E_25_DeviceCapacity;
            NVME_SMART_LOG.PV19E_25_UserCapacity[i] = driveInfo[0].nvme_smart.PV19E_25_UserCapacity;
            NVME_SMART_LOG.PV19E_25_NandRead[i] = driveInfo[0].nvme_smart.PV19E_25_NandRead;
            NVME_SMART_LOG.PV19E_25_NandWrite[i] = driveInfo[0].nvme_smart.PV19E_25_NandWrite;
            NVME_SMART_LOG.PV19E_25_NandEraseSector[i] = driveInfo[0].nvme_smart.PV19E_25_NandEraseSector;
            NVME_SMART_LOG.PV19E_25_WearRangeDelta[i] = driveInfo[0].nvme_smart.PV19E_25_WearRangeDelta;
            NVME_SMART_LOG.PV19E_25_SSDLifeUsedPercent[i] = driveInfo[0].nvme_smart.PV19E_25_SSDLifeUsedPercent;
            NVME_SMART_LOG.PV19E_25_WPWaterMark[i] = driveInfo[0].nvme_smart.PV19E_25_WPWaterMark;
            NVME_SMART_LOG.PV19E_25_HighestTemperature[i] = driveInfo[0].nvme_smart.PV19E_25_HighestTemperature;
            NVME_SMART_LOG.PV19E_25_ReadFailCount[i] = driveInfo[0].nvme_smart.PV19E_25_ReadFailCount;
            NVME_SMART_LOG.PV19E_25_DataE3DError[i] = driveInfo[0].nvme_smart.PV19E_25_DataE3DError;
            NVME_SMART_LOG.PV19E_25_PhyErrorCount[i] = driveInfo[0].nvme_smart.PV19E_25_PhyErrorCount;
            NVME_SMART_LOG.PV19E_25_TotalBadBlockCount[i] = driveInfo[0].nvme_smart.PV19E_25_TotalBadBlockCount;
            NVME_SMART_LOG.PV19E_25_TotalEarlyBlockCount[i] = driveInfo[0].nvme_smart.PV19E_25_TotalEarlyBlockCount;
            NVME_SMART_LOG.PV19E_25_TotalLaterBlockCount[i] = driveInfo[0].nvme_smart.PV19E_25_TotalLaterBlockCount;
            NVME_SMART_LOG.PV19E_25_ReadFailCount2[i] = driveInfo[0].nvme_smart.PV19E_25_ReadFailCount2;
            NVME_SMART_LOG.PV19E_25_ProgramFailCount[i] = driveInfo[0].nvme_smart.PV19E_25_ProgramFailCount;
            NVME_SMART_LOG.PV19E_25_EraseFailureCount[i] = driveInfo[0].nvme_smart.PV19E_25_EraseFailureCount;
            NVME_SMART_LOG.PV19E_25_SystemTableCopyCount[i] = driveInfo[0].nvme_smart.PV19E_25_SystemTableCopyCount;
            NVME_SMART_LOG.PV19E_25_ReadMoveTableCount[i] = driveInfo[0].nvme_smart.PV19E_25_ReadMoveTableCount;
            NVME_SMART_LOG.PV19E_25_DataReadRetryCount[i] = driveInfo[0].nvme_smart.PV19E_25_DataReadRetryCount;
            NVME_SMART_LOG.PV19E_25_RAIDECCRetryCount[i] = driveInfo[0].nvme_smart.PV19E_25_RAIDECCRetryCount;
            NVME_SMART_LOG.PV19E_25_RAIDECCFailCount[i] = driveInfo[0].nvme_smart.PV19E_25_RAIDECCFailCount;
            NVME_SMART_LOG.PV19E_25_TotalEraseCount[i] = driveInfo[0].nvme_smart.PV19E_25_TotalEraseCount;
            NVME_SMART_LOG.PV19E_25_MaxEraseCount[i] = driveInfo[0].nvme_smart.PV19E_25_MaxEraseCount;
            NVME_SMART_LOG.PV19E_25_AverageEraseCount[i] = driveInfo[0].nvme_smart.PV19E_25_AverageEraseCount;

            NVME_SMART_LOG.PV16E_M280_DeviceCapacity[i] = driveInfo[0].nvme_smart.PV16E_M280_DeviceCapacity;
            NVME_SMART_LOG.PV16E_M280_UserCapacity[i] = driveInfo[0].nvme_smart.PV16E_M280_UserCapacity;
            NVME_SMART_LOG.PV16E_M280_NandRead[i] = driveInfo[0].nvme_smart.PV16E_M280_NandRead;
            NVME_SMART_LOG.PV16E_M280_NandWrite[i] = driveInfo[0].nvme_smart.PV16E_M280_NandWrite;
            NVME_SMART_LOG.PV16E_M280_NandEraseSector[i] = driveInfo[0].nvme_smart.PV16E_M280_NandEraseSector;
            NVME_SMART_LOG.PV16E_M280_SSDLifeRemainingPercent[i] = driveInfo[0].nvme_smart.PV16E_M280_SSDLifeRemainingPercent;
            NVME_SMART_LOG.PV16E_M280_SSDLifeUsedPercent[i] = driveInfo[0].nvme_smart.PV16E_M280_SSDLifeUsedPercent;
            NVME_SMART_LOG.PV16E_M280_WPWaterMark[i] = driveInfo[0].nvme_smart.PV16E_M280_WPWaterMark;
            NVME_SMART_LOG.PV16E_M280_HighestTemperature[i] = driveInfo[0].nvme_smart.PV16E_M280_HighestTemperature;
            NVME_SMART_LOG.PV16E_M280_FlashUNCErrorCount[i] = driveInfo[0].nvme_smart.PV16E_M280_FlashUNCErrorCount;
            NVME_SMART_LOG.PV16E_M280_DataE3DError[i] = driveInfo[0].nvme_smart.PV16E_M280_DataE3DError;
            NVME_SMART_LOG.PV16E_M280_PhyErrorCount[i] = driveInfo[0].nvme_smart.PV16E_M280_PhyErrorCount;
            NVME_SMART_LOG.PV16E_M280_TotalBadBlockCount[i] = driveInfo[0].nvme_smart.PV16E_M280_TotalBadBlockCount;
            NVME_SMART_LOG.PV16E_M280_TotalEarlyBlockCount[i] = driveInfo[0].nvme_smart.PV16E_M280_TotalEarlyBlockCount;
            NVME_SMART_LOG.PV16E_M280_TotalLaterBlockCount[i] = driveInfo[0].nvme_smart.PV16E_M280_TotalLaterBlockCount;
            NVME_SMART_LOG.PV16E_M280_ReadFailCount[i] = driveInfo[0].nvme_smart.PV16E_M280_ReadFailCount;
            NVME_SMART_LOG.PV16E_M280_ProgramFailCount[i] = driveInfo[0].nvme_smart.PV16E_M280_ProgramFailCount;
            NVME_SMART_LOG.PV16E_M280_EraseFailureCount[i] = driveInfo[0].nvme_smart.PV16E_M280_EraseFailureCount;
            NVME_SMART_LOG.PV16E_M280_SystemTableCopyCount[i] = driveInfo[0].nvme_smart.PV16E_M280_SystemTableCopyCount;
            NVME_SMART_LOG.PV16E_M280_ReadMoveTableCount[i] = driveInfo[0].nvme_smart.PV16E_M280_ReadMoveTableCount;
            NVME_SMART_LOG.PV16E_M280_DataReadRetryCount[i] = driveInfo[0].nvme_smart.PV16E_M280_DataReadRetryCount;
            NVME_SMART_LOG.PV16E_M280_RAIDECCRetryCount[i] = driveInfo[0].nvme_smart.PV16E_M280_RAIDECCRetryCount;
            NVME_SMART_LOG.PV16E_M280_RAIDECCFailCount[i] = driveInfo[0].nvme_smart.PV16E_M280_RAIDECCFailCount;
            NVME_SMART_LOG.PV16E_M280_TotalEraseCount[i] = driveInfo[0].nvme_smart.PV16E_M280_TotalEraseCount;
            NVME_SMART_LOG.PV16E_M280_MaxEraseCount[i] = driveInfo[0].nvme_smart.PV16E_M280_MaxEraseCount;
            NVME_SMART_LOG.PV16E_M280_AverageEraseCount[i] = driveInfo[0].nvme_smart.PV16E_M280_AverageEraseCount;

            NVME_SMART_LOG.X2_DeviceCapacity[i] = driveInfo[0].nvme_smart.X2_DeviceCapacity;
            NVME_SMART_LOG.X2_UserCapacity[i] = driveInfo[0].nvme_smart.X2_UserCapacity;
            NVME_SMART_LOG.X2_NandRead[i] = driveInfo[0].nvme_smart.X2_NandRead;
            NVME_SMART_LOG.X2_NandWrite[i] = driveInfo[0].nvme_smart.X2_NandWrite;
            NVME_SMART_LOG.X2_NandEraseSector[i] = driveInfo[0].nvme_smart.X2_NandEraseSector;
            NVME_SMART_LOG.X2_SSDLifeRemainingPercentD3[i] = driveInfo[0].nvme_smart.X2_SSDLifeRemainingPercentD3;
            NVME_SMART_LOG.X2_SSDLifeUsedPercentD3[i] = driveInfo[0].nvme_smart.X2_SSDLifeUsedPercentD3;
            NVME_SMART_LOG.X2_WPWaterMark[i] = driveInfo[0].nvme_smart.X2_WPWaterMark;
            NVME_SMART_LOG.X2_HighestTemperature[i] = driveInfo[0].nvme_smart.X2_HighestTemperature;
            NVME_SMART_LOG.X2_ReadFailCount[i] = driveInfo[0].nvme_smart.X2_ReadFailCount;
            NVME_SMART_LOG.X2_DataE3DError[i] = driveInfo[0].nvme_smart.X2_DataE3DError;
            NVME_SMART_LOG.X2_PhyErrorCount[i] = driveInfo[0].nvme_smart.X2_PhyErrorCount;
            NVME_SMART_LOG.X2_TotalBadBlockCount[i] = driveInfo[0].nvme_smart.X2_TotalBadBlockCount;
            NVME_SMART_LOG.X2_TotalEarlyBadBlockCount[i] = driveInfo[0].nvme_smart.X2_TotalEarlyBadBlockCount;
            NVME_SMART_LOG.X2_TotalLaterBadBlockCount[i] = driveInfo[0].nvme_smart.X2_TotalLaterBadBlockCount;
            NVME_SMART_LOG.X2_ReadFailCount2[i] = driveInfo[0].nvme_smart.X2_ReadFailCount2;
            NVME_SMART_LOG.X2_ProgramFailCount[i] = driveInfo[0].nvme_smart.X2_ProgramFailCount;
            NVME_SMART_LOG.X2_EraseFailureCount[i] = driveInfo[0].nvme_smart.X2_EraseFailureCount;
            NVME_SMART_LOG.X2_SystemTableCopyCount[i] = driveInfo[0].nvme_smart.X2_SystemTableCopyCount;
            NVME_SMART_LOG.X2_ReadMoveTableCount[i] = driveInfo[0].nvme_smart.X2_ReadMoveTableCount;
            NVME_SMART_LOG.X2_DataReadRetryCount[i] = driveInfo[0].nvme_smart.X2_DataReadRetryCount;
            NVME_SMART_LOG.X2_RAIDECCRetryCount[i] = driveInfo[0].nvme_smart.X2_RAIDECCRetryCount;
            NVME_SMART_LOG.X2_RAIDECCFailCount[i] = driveInfo[0].nvme_smart.X2_RAIDECCFailCount;
            NVME_SMART_LOG.X2_TotalEraseCount[i] = driveInfo[0].nvme_smart.X2_TotalEraseCount;
            NVME_SMART_LOG.X2_D2_D3_MaxEraseCount[i] = driveInfo[0].nvme_smart.X2_D2_D3_MaxEraseCount;
            NVME_SMART_LOG.X2_D2_D3_AverageEraseCount[i] = driveInfo[0].nvme_smart.X2_D2_D3_AverageEraseCount;


            return true;
        }

        /// <summary>
        /// Asks the native layer for a health verdict on slot i, choosing the NVMe call by bus
        /// type, and stores percentage, status and warning type. ShowHealthMessageDialog reads
        /// status 2 and 3.
        /// </summary>
        private void GetHealthStatus(int i)
        {
            IntPtr ptr;
            ptr = new IntPtr();

            // NVMe drives are judged from available spare against its threshold; other drives from
            // free and bad block counts and their thresholds.
            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                lpDLLPCIeGetHealthStatus(ref ptr, i, NVME_SMART_LOG.AvailableSpare[i], NVME_SMART_LOG.AvailableSpareThreshold[i],
                    DriveInfoLog.SSDProtectMode[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i]);
            }
            else
            {
                lpDLLGetHealthStatus(ref ptr, i, DriveInfoLog.SMARTVer[i], DriveInfoLog.Solution[i], DriveInfoLog.CurrentFreeBlock[i], DriveInfoLog.FreeBlockThreshold[i],
                    DriveInfoLog.TotalLaterBadCount[i], DriveInfoLog.BadBlockThreshold[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.PECycle[i]);
            }
            // Reads the result structure through the pointer the native call set.
            healthStatus[0] = (HEALTH_STATUS)Marshal.PtrToStructure(ptr + 0, typeof(HEALTH_STATUS));

            HealthStatusLog.percentage[i] = healthStatus[0].percentage;
            HealthStatusLog.status[i] = healthStatus[0].status;
            HealthStatusLog.WarningType[i] = healthStatus[0].WarningType;
        }

        /// <summary>
        /// Gets the computed lifetime for slot i and picks the percentage to store. NVMe drives
        /// always use the computed value. Other drives use the drive-reported LifetimeLeft unless
        /// it is 0x6F, or it is 0 while the erase count is still below the P/E rating.
        /// </summary>
        private void GetLifetimeStatus(int i)
        {
            IntPtr ptr;
            ptr = new IntPtr();

            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                lpDLLPCIeGetLifetimeStatus(ref ptr, i, NVME_SMART_LOG.PercentageUsed[i]);
            }
            else
            {
                lpDLLGetLifetimeStatus(ref ptr, DriveInfoLog.Solution[i], DriveInfoLog.SerialNumber[i], i,
                    DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i], DriveInfoLog.PowerOnHours[i]);
            }
            lifetimeStatus[0] = (LIFETIME_STATUS)Marshal.PtrToStructure(ptr + 0, typeof(LIFETIME_STATUS));

            //use V2 lifetime when the drive reports it
            if (DriveInfoLog.busType[i] != (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                // Examples: LifetimeLeft 85 stores 85. LifetimeLeft 0 with erase count 1200 and
                // PECycle 3000 stores the computed value. LifetimeLeft 0 with erase count 3000 and
                // PECycle 3000 stores 0.
                if (DriveInfoLog.LifetimeLeft[i] != 0x6F) {// 0x6F means not V2
                    if ((DriveInfoLog.LifetimeLeft[i] == 0) && ((int)DriveInfoLog.AverageEraseCount[i] < DriveInfoLog.PECycle[i]))// abnormal lifetime left, use the calculated value
                        LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
                    else
                        LifetimeStatusLog.percentage[i] = DriveInfoLog.LifetimeLeft[i]; //V2 value
                }
                else
                    LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
            }
            else
            {
                LifetimeStatusLog.percentage[i] = lifetimeStatus[0].percentage;
            }

            // Lifetime and over-lifetime figures always come from the native calculation,
            // whichever percentage was chosen.
            LifetimeStatusLog.lifetime[i] = lifetimeStatus[0].lifetime;
            LifetimeStatusLog.overlifetime[i] = lifetimeStatus[0].overlifetime;
        }

        /// <summary>
        /// Gets today's, daily, weekly and total workload for slot i from its serial number and
        /// total sectors written.
        /// </summary>
        private void GetWorkLoadStatus(int i)
        {
            IntPtr ptr;
            ptr = new IntPtr();
            lpDLLGetWorkloadStatus(ref ptr, DriveInfoLog.SerialNumber[i], i, DriveInfoLog.TotalSectorWrite[i]);
            workloadStatus[0] = (WORKLOAD_STATUS)Marshal.PtrToStructure(ptr + 0, typeof(WORKLOAD_STATUS));

            WorkloadStatusLog.Today[i] = workloadStatus[0].Today;
            WorkloadStatusLog.Daily[i] = workloadStatus[0].Daily;
            WorkloadStatusLog.Week[i] = workloadStatus[0].Week;
            WorkloadStatusLog.Total[i] = workloadStatus[0].Total;
        }

        /// <summary>
        /// Reads the version-1 analyzer counters for slot i, including LogVersion, which the scan
        /// loops check to decide whether CoreAnalyzerReadSMARTLog2 runs next.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog(int i)
        {
            IntPtr ptr;
            ptr = new IntPtr();
            lpDLLCoreAnalyzerCalculateWorkload(DriveInfoLog.Phyno[i], ref ptr);
            coreanalyzerWorkload[0] = (CORE_ANALYZER_WORKLOAD)Marshal.PtrToStructure(ptr + 0, typeof(CORE_ANALYZER_WORKLOAD));

            CoreAnalyzerWorkload.LogVersion[i] = coreanalyzerWorkload[0].LogVersion;
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 0] = coreanalyzerWorkload[0].gTotalCmdSumSum[0];
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 1] = coreanalyzerWorkload[0].gTotalCmdSumSum[1];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 0] = coreanalyzerWorkload[0].gTotalSectorSum[0];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 1] = coreanalyzerWorkload[0].gTotalSectorSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 0] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[0];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 1] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 2] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[2];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 3] = coreanalyzerWorkload[0].gTotalSeqRandCmdSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 0] = coreanalyzerWorkload[0].gReadLensSum[0];
            CoreAnalyzerWorkload.gReadLensSum[i, 1] = coreanalyzerWorkload[0].gReadLensSum[1];
            CoreAnalyzerWorkload.gReadLensSum[i, 2] = coreanalyzerWorkload[0].gReadLensSum[2];
            CoreAnalyzerWorkload.gReadLensSum[i, 3] = coreanalyzerWorkload[0].gReadLensSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 4] = coreanalyzerWorkload[0].gReadLensSum[4];
            CoreAnalyzerWorkload.gReadLensSum[i, 5] = coreanalyzerWorkload[0].gReadLensSum[5];
            CoreAnalyzerWorkload.gReadLensSum[i, 6] = coreanalyzerWorkload[0].gReadLensSum[6];
            CoreAnalyzerWorkload.gReadLensSum[i, 7] = coreanalyzerWorkload[0].gReadLensSum[7];
            CoreAnalyzerWorkload.gWriteLensSum[i, 0] = coreanalyzerWorkload[0].gWriteLensSum[0];
            CoreAnalyzerWorkload.gWriteLensSum[i, 1] = coreanalyzerWorkload[0].gWriteLensSum[1];
            CoreAnalyzerWorkload.gWriteLensSum[i, 2] = coreanalyzerWorkload[0].gWriteLensSum[2];
            CoreAnalyzerWorkload.gWriteLensSum[i, 3] = coreanalyzerWorkload[0].gWriteLensSum[3];
            CoreAnalyzerWorkload.gWriteLensSum[i, 4] = coreanalyzerWorkload[0].gWriteLensSum[4];
            CoreAnalyzerWorkload.gWriteLensSum[i, 5] = coreanalyzerWorkload[0].gWriteLensSum[5];
            CoreAnalyzerWorkload.gWriteLensSum[i, 6] = coreanalyzerWorkload[0].gWriteLensSum[6];
            CoreAnalyzerWorkload.gWriteLensSum[i, 7] = coreanalyzerWorkload[0].gWriteLensSum[7];
            CoreAnalyzerWorkload.gAligment4kSum[i, 0] = coreanalyzerWorkload[0].gAligment4kSum[0];
            CoreAnalyzerWorkload.gAligment4kSum[i, 1] = coreanalyzerWorkload[0].gAligment4kSum[1];
            CoreAnalyzerWorkload.gAligment4kSum[i, 2] = coreanalyzerWorkload[0].gAligment4kSum[2];
            CoreAnalyzerWorkload.gAligment4kSum[i, 3] = coreanalyzerWorkload[0].gAligment4kSum[3];         
        }

        /// <summary>
        /// Reads the version-2 analyzer data for slot i, with a separate native call for NVMe. It
        /// overwrites the version-1 counters with version-2 values and fills the per-slot series of
        /// 168 entries.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog2(int i)
        {
            int k;
            IntPtr ptr;
            ptr = new IntPtr();
            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                lpDLLNVMeCoreAnalyzerCalculateWorkload2(DriveInfoLog.Phyno[i], ref ptr);
            }
            else
            {
                lpDLLCoreAnalyzerCalculateWorkload2(DriveInfoLog.Phyno[i], ref ptr);
            }
            coreanalyzerWorkload2[0] = (CORE_ANALYZER_WORKLOAD2)Marshal.PtrToStructure(ptr + 0, typeof(CORE_ANALYZER_WORKLOAD2));

            // These are the same fields CoreAnalyzerReadSMARTLog filled, so after a version-2 read
            // only the version-2 values remain.
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 0] = coreanalyzerWorkload2[0].gTotalCmdSumSum[0];
            CoreAnalyzerWorkload.gTotalCmdSumSum[i, 1] = coreanalyzerWorkload2[0].gTotalCmdSumSum[1];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 0] = coreanalyzerWorkload2[0].gTotalSectorSum[0];
            CoreAnalyzerWorkload.gTotalSectorSum[i, 1] = coreanalyzerWorkload2[0].gTotalSectorSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 0] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[0];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 1] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[1];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 2] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[2];
            CoreAnalyzerWorkload.gTotalSeqRandCmdSum[i, 3] = coreanalyzerWorkload2[0].gTotalSeqRandCmdSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 0] = coreanalyzerWorkload2[0].gReadLensSum[0];
            CoreAnalyzerWorkload.gReadLensSum[i, 1] = coreanalyzerWorkload2[0].gReadLensSum[1];
            CoreAnalyzerWorkload.gReadLensSum[i, 2] = coreanalyzerWorkload2[0].gReadLensSum[2];
            CoreAnalyzerWorkload.gReadLensSum[i, 3] = coreanalyzerWorkload2[0].gReadLensSum[3];
            CoreAnalyzerWorkload.gReadLensSum[i, 4] = coreanalyzerWorkload2[0].gReadLensSum[4];
            CoreAnalyzerWorkload.gReadLensSum[i, 5] = coreanalyzerWorkload2[0].gReadLensSum[5];
            CoreAnalyzerWorkload.gReadLensSum[i, 6] = coreanalyzerWorkload2[0].gReadLensSum[6];
            CoreAnalyzerWorkload.gReadLensSum[i, 7] = coreanalyzerWorkload2[0].gReadLensSum[7];
            CoreAnalyzerWorkload.gWriteLensSum[i, 0] = coreanalyzerWorkload2[0].gWriteLensSum[0];
            CoreAnalyzerWorkload.gWriteLensSum[i, 1] = coreanalyzerWorkload2[0].gWriteLensSum[1];
            CoreAnalyzerWorkload.gWriteLensSum[i, 2] = coreanalyzerWorkload2[0].gWriteLensSum[2];
            CoreAnalyzerWorkload.gWriteLensSum[i, 3] = coreanalyzerWorkload2[0].gWriteLensSum[3];
            CoreAnalyzerWorkload.gWriteLensSum[i, 4] = coreanalyzerWorkload2[0].gWriteLensSum[4];
            CoreAnalyzerWorkload.gWriteLensSum[i, 5] = coreanalyzerWorkload2[0].gWriteLensSum[5];
            CoreAnalyzerWorkload.gWriteLensSum[i, 6] = coreanalyzerWorkload2[0].gWriteLensSum[6];
            CoreAnalyzerWorkload.gWriteLensSum[i, 7] = coreanalyzerWorkload2[0].gWriteLensSum[7];
            CoreAnalyzerWorkload.gAligment4kSum[i, 0] = coreanalyzerWorkload2[0].gAligment4kSum[0];
            CoreAnalyzerWorkload.gAligment4kSum[i, 1] = coreanalyzerWorkload2[0].gAligment4kSum[1];
            CoreAnalyzerWorkload.gAligment4kSum[i, 2] = coreanalyzerWorkload2[0].gAligment4kSum[2];
            CoreAnalyzerWorkload.gAligment4kSum[i, 3] = coreanalyzerWorkload2[0].gAligment4kSum[3];
            // Each series copies exactly 168 entries, so the native structure and the static
            // arrays must both hold at least that many.
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gStandbySum[i, k] = coreanalyzerWorkload2[0].gStandbySum[k];
            }
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gFlushcacheSum[i, k] = coreanalyzerWorkload2[0].gFlushcacheSum[k];
            }
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTRIMSum[i, k] = coreanalyzerWorkload2[0].gTRIMSum[k];
            }
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalErasedBlkSum[i, k] = coreanalyzerWorkload2[0].gTotalErasedBlkSum[k];
            }
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalAVEBlkSum[i, k] = coreanalyzerWorkload2[0].gTotalAVEBlkSum[k];
            }
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTotalPWcycleSum[i, k] = coreanalyzerWorkload2[0].gTotalPWcycleSum[k];
            }
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 0] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[0];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 1] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[1];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 2] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[2];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 3] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[3];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 4] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[4];
            CoreAnalyzerWorkload.gTotalIdleTimeSum[i, 5] = coreanalyzerWorkload2[0].gTotalIdleTimeSum[5];
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gThermalhistroy[i, k] = coreanalyzerWorkload2[0].gThermalhistroy[k];
            }
            CoreAnalyzerWorkload.gJEDECSum[i, 0] = coreanalyzerWorkload2[0].gJEDECSum[0];
            CoreAnalyzerWorkload.gJEDECSum[i, 1] = coreanalyzerWorkload2[0].gJEDECSum[1];
            CoreAnalyzerWorkload.gJEDECSum[i, 2] = coreanalyzerWorkload2[0].gJEDECSum[2];
            CoreAnalyzerWorkload.gJEDECSum[i, 3] = coreanalyzerWorkload2[0].gJEDECSum[3];
            CoreAnalyzerWorkload.gJEDECSum[i, 4] = coreanalyzerWorkload2[0].gJEDECSum[4];
            CoreAnalyzerWorkload.gJEDECSum[i, 5] = coreanalyzerWorkload2[0].gJEDECSum[5];
            for (k = 0; k < 168; k++)
            {
                CoreAnalyzerWorkload.gTimeStepSum[i, k] = coreanalyzerWorkload2[0].gTimeStepSum[k];
            }
        }

        /// <summary>
        /// Sends the current local time to the drive's RTC through the native call.
        /// </summary>
        public void RTCSetPresentTime(int i)
        {
            /* transform the present time */
            int busType = DriveInfoLog.busType[i];
            // Round-tripping through a string drops the fractional seconds. Parsing uses the
            // current culture, and the "/" in the format also follows the current culture's date
            // separator.
            DateTime m_dt = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

            int present_second = m_dt.Second;
            int present_min = m_dt.Minute;
            int present_hour = m_dt.Hour;
            // The weekday is sent as a single bit: Sunday (0) gives 1, Wednesday (3) gives 8.
            int present_week = 1 << (int)m_dt.DayOfWeek;
            int present_day = m_dt.Day;
            int present_month = m_dt.Month;
            // The year is sent as an offset from 2000, so a year of 2000 + n goes out as n.
            int present_year = m_dt.Year - 2000;

            lpDLLRTC_SetTime(DriveInfoLog.Phyno[i], busType, present_second, present_min, present_hour,
                            present_week, present_day, present_month, present_year);

        }

        /// <summary>
        /// Reads the last CoreSnapshot backup time of slot i and stores it as "yyyy/MM/dd
        /// HH:mm:ss", each part zero-padded. A failed call, a zero seconds byte or a zero year byte
        /// stores "Never backup".
        /// </summary>
        public void GetSSDBackupTime(int i)
        {
            Byte[] data = new Byte[6];
            int status = lpDLLGetBackupTime(DriveInfoLog.Phyno[i], data);
            if (status == 0)
            {
                // The seconds byte gates the whole reading, so a stored time whose seconds are
                // zero is reported as never backed up.
                if (data[0] != 0)
                {
                    // Bytes run from seconds at index 0 up to the year offset at index 5.
                    int year = data[5] + 2000;
                    int month = data[4];
                    int day = data[3];
                    int hour = data[2];
                    int minute = data[1];
                    int second = data[0];
                    if (data[5] == 0)
                    {
                        DriveInfoLog.LastBackupTime[i] = "Never backup";
                    }
                    else
                    {
                        DriveInfoLog.LastBackupTime[i] = year.ToString("d2") + "/" + month.ToString("d2") + "/" + day.ToString("d2")
                                                        + " " + hour.ToString("d2") + ":" + minute.ToString("d2") + ":" + second.ToString("d2");
                    }
                }
                else
                {
                    DriveInfoLog.LastBackupTime[i] = "Never backup";
                }
            }
            else
            {
                DriveInfoLog.LastBackupTime[i] = "Never backup";
            }
        }

        /// <summary>
        /// Enables and labels one tab per drive for one to three drives; four or more drives enable
        /// all four tabs labelled Drive1 to Drive4. It does not change tabShift or the highlighted
        /// tab.
        /// </summary>
        private void TabSetting(int devCnt)
        {
            if (devCnt == 1)
            {
                Btn_Tab1.IsEnabled = true;
                Btn_Tab2.IsEnabled = false;
                Btn_Tab3.IsEnabled = false;
                Btn_Tab4.IsEnabled = false;

                Label_Tab1.IsEnabled = true;
                Label_Tab2.IsEnabled = false;
                Label_Tab3.IsEnabled = false;
                Label_Tab4.IsEnabled = false;

                Label_Tab1.Content = "Drive1"; ;
                Label_Tab2.Content = "";
                Label_Tab3.Content = "";
                Label_Tab4.Content = "";
            }
            else if (devCnt == 2)
            {
                Btn_Tab1.IsEnabled = true;
                Btn_Tab2.IsEnabled = true;
                Btn_Tab3.IsEnabled = false;
                Btn_Tab4.IsEnabled = false;

                Label_Tab1.IsEnabled = true;
                Label_Tab2.IsEnabled = true;
                Label_Tab3.IsEnabled = false;
                Label_Tab4.IsEnabled = false;

                Label_Tab1.Content = "Drive1"; ;
                Label_Tab2.Content = "Drive2";
                Label_Tab3.Content = "";
                Label_Tab4.Content = "";
            }
            else if (devCnt == 3)
            {
                Btn_Tab1.IsEnabled = true;
                Btn_Tab2.IsEnabled = true;
                Btn_Tab3.IsEnabled = true;
                Btn_Tab4.IsEnabled = false;

                Label_Tab1.IsEnabled = true;
                Label_Tab2.IsEnabled = true;
                Label_Tab3.IsEnabled = true;
                Label_Tab4.IsEnabled = false;

                Label_Tab1.Content = "Drive1"; ;
                Label_Tab2.Content = "Drive2";
                Label_Tab3.Content = "Drive3";
                Label_Tab4.Content = "";
            }
            else
            {
                Btn_Tab1.IsEnabled = true;
                Btn_Tab2.IsEnabled = true;
                Btn_Tab3.IsEnabled = true;
                Btn_Tab4.IsEnabled = true;

                Label_Tab1.IsEnabled = true;
                Label_Tab2.IsEnabled = true;
                Label_Tab3.IsEnabled = true;
                Label_Tab4.IsEnabled = true;

                Label_Tab1.Content = "Drive1"; ;
                Label_Tab2.Content = "Drive2";
                Label_Tab3.Content = "Drive3";
                Label_Tab4.Content = "Drive4";
            }
        }

        /// <summary>
        /// Ignores both arguments and returns the drive count from the last full scan after a
        /// forced collection; WriteProtectRefreshUpdate uses the result as its per-slot presence
        /// test.
        /// </summary>
        public int GetDriveList(int phyno, int index)
        {
            GC.Collect();
            return devCnt;
        }
        #endregion        
    }
}
