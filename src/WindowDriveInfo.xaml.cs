/*
 * Shows the details of the currently selected SSD in a WPF window: identity, flash type,
 * temperature, erase counts, protect mode, supported features, health, lifetime, workload, 4K
 * alignment or supply voltage, and a capacity pie chart. The data lives in shared static stores
 * indexed by DriveInfoLog.CurrDev. The private Get* helpers fill those stores by calling native
 * functions in SSDWidgetFunc.dll and copying the returned structs out with Marshal.PtrToStructure.
 * The Show* methods read the stores and set controls. OnWindowDriveInfo runs the display steps in
 * a fixed order, and GenCapacityUsageChart must write the chart file before ShowCapacityUsageChart
 * reads it. Choosing a drive in the combo box, paging through partitions and switching the
 * lifetime mode each redraw all or part of the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Threading;

using System.IO;


using System.Linq;
using ChartDirector;

namespace SSDWidget {
	// WindowDriveInfo.xaml 的互動邏輯
	public partial class WindowDriveInfo : Window {
		
		// 指標是否要切換
		private int lifetimeMode;
		// Disk數量
		private int devCnt;

        /// <summary>
        /// One-element scratch arrays. Each Get* helper puts the struct it copies from native
        /// memory in slot 0, then copies that struct's fields into the shared stores.
        /// driveInfo[0].DriveLetterCnt also sets the loop bounds in GetTRIMPara.
        /// </summary>
        private DRIVE_INFO[] driveInfo;
        private HEALTH_STATUS[] healthStatus;
        private LIFETIME_STATUS[] lifetimeStatus;
        private WORKLOAD_STATUS[] workloadStatus;
		private TRIM_PARAM[] trimPara;
        private CORE_ANALYZER_INFO[] coreanalyzerInfo;
        private CORE_ANALYZER_WORKLOAD[] coreanalyzerWorkload;

        #region // DLL Declaration

        /// <summary>
        /// Each import binds the export named in EntryPoint, and the C# names carry an lpDLL
        /// prefix. A call that takes ref IntPtr returns its result by leaving an address in that
        /// argument, which the helpers below read with Marshal.PtrToStructure.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveList")]
		public static extern int lpDLLGetDriveList(int phyno, int index);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetNVMeDriveList")]
        public static extern int lpDLLGetNVMeDriveList(int phyno, int index);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetDriveInfo")]
		public static extern int lpDLLGetDriveInfo(ref IntPtr ptr);

        /// <summary>
        /// smartVer is marshaled as a null-terminated ANSI string (LPStr). The remaining arguments
        /// are the per-drive SMART counters that GetHealthStatus passes for drives that are not
        /// NVMe.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetHealthStatus")]
        public static extern int lpDLLGetHealthStatus( ref IntPtr ptr, int index, [MarshalAs(UnmanagedType.LPStr)] string smartVer, int Sol, ulong currfree, ulong freethreshold, ulong laterbad, ulong badthreshold, ulong avgers, ulong protecmode, int pecycle);
        
        /// <summary>
        /// This NVMe counterpart takes available spare and its threshold instead of block counts.
        /// It returns void, so its result can only be read through ptr.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetHealthStatus")]
        public static extern void lpDLLPCIeGetHealthStatus(ref IntPtr ptr, int index, int AvailSpare, int AvailSpareThreshold, ulong protecmode, ulong avgers, int pecycle);

        /// <summary>
        /// sn is marshaled as an ANSI string. For drives that are not NVMe, the lifetime comes from
        /// the erase count, the PE cycle and the power-on hours.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetLifetimeStatus")]
		public static extern int lpDLLGetLifetimeStatus( ref IntPtr ptr, int sol, [MarshalAs(UnmanagedType.LPStr)] string sn, int index, ulong avgers, int pecycle, ulong pwrhrs);

        /// <summary>
        /// For NVMe drives the lifetime is computed from the percentage-used value in the NVMe
        /// SMART store alone.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "PCIeGetLifetimeStatus")]
        public static extern void lpDLLPCIeGetLifetimeStatus(ref IntPtr ptr, int index, int percentused);

        /// <summary>
        /// totsec is the total count of written sectors, passed with the serial number by
        /// GetWorkLoadStatus.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetWorkloadStatus")]
		public static extern int lpDLLGetWorkloadStatus(ref IntPtr ptr, [MarshalAs(UnmanagedType.LPStr)] string sn, int index, ulong totsec);

		[DllImport("SSDWidgetFunc.dll", EntryPoint = "SMARTSelfTest")]
		public static extern int lpDLLSMARTSelfTest( int mode, int phyno);
		
		[DllImport("SSDWidgetFunc.dll", EntryPoint = "GetTRIMInfo")]
		public static extern int lpDLLGetTRIMInfo( ref IntPtr ptr, int phyno, int letteridx, char letter);
		
		/// <summary>
		/// The string arguments here carry no MarshalAs attribute, so they use the default string
		/// marshaling for a DllImport.
		/// </summary>
		[DllImport("SSDWidgetFunc.dll", EntryPoint = "TransferFileToServer")]
		public static extern int lpDLLTransferFileToServer(int m_devcnt, string ip, string username, string password, string platform, string group, int port, int mode);

        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerReadLog")]
        public static extern int lpDLLCoreAnalyzerReadLog(int phyno, int logaddr, ref IntPtr ptr);

        /// <summary>
        /// Fills the struct that CoreAnalyzerReadSMARTLog copies out of ptr.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "CoreAnalyzerCalculateWorkload")]
        public static extern bool lpDLLCoreAnalyzerCalculateWorkload(int phyno, ref IntPtr ptr);

        /// <summary>
        /// ShowVoltageStatus divides the returned value by 1000 before comparing it with voltages
        /// such as 3.3 and 5.0.
        /// </summary>
        [DllImport("SSDWidgetFunc.dll", EntryPoint = "GetVoltageValue")]
        public static extern ulong lpDLLGetVoltageValue(int phyno, int busType, int scsiCmdSupportType);
        #endregion

        public WindowDriveInfo() {
			
			InitializeComponent();
            
            // The scratch arrays are created before the first display so that every Get* helper
            // has a slot 0 to write into.
            this.driveInfo = new DRIVE_INFO[1];
            this.healthStatus = new HEALTH_STATUS[1];
            this.lifetimeStatus = new LIFETIME_STATUS[1];
            this.workloadStatus = new WORKLOAD_STATUS[1];
            this.trimPara = new TRIM_PARAM[1];
            this.coreanalyzerInfo = new CORE_ANALYZER_INFO[1];
            this.coreanalyzerWorkload = new CORE_ANALYZER_WORKLOAD[1];
            
            // Display Information
            this.OnWindowDriveInfo();

            // Set this.CurrPart in class
			DriveInfoLog.CurrPart = 0;
		}

		#region //  // 初始化DiskInfo，將各物件設定好位置 SetLocate(double top, double left)
		// 初始化DiskInfo，將各物件設定好位置
		// 
		// 參數
		//     top  - [double,  in] Window的Top
		//     left - [double,  in] Window的Left
		//
		// 傳回值
		//     無
		//
		// 引用元件
		//     無
				
		#endregion
		public void SetLocate(double top, double left) {
						
            // Puts the window 168 device-independent units below the given top, at the same left
            // edge.
            this.Top = top + 168;
			this.Left = left;
		}

        #region //// 將各項資訊設定至畫面          OnWindowDriveInfo()
        ///----------------------------------------------------
        /// <summary>	
        /// 將各項資訊設定至畫面
        /// - 主要是填充畫面中的文字內容與Progress Bar狀態
        /// - 也有新建餅狀圖之圖片與呈現在畫面中
        /// </summary>
        #endregion
        public void OnWindowDriveInfo() {
            // Every step reads DriveInfoLog.CurrDev on its own, so setting CurrDev before this
            // call switches all sections to that drive.
            this.ShowDriveInfo();             // 基本資料與狀態        
            this.ShowHealthStatus();          // 顯示健康度         
            this.ShowLifetimeStatus();        // 顯示生命週期         
            this.ShowWorkloadStatus();        // 顯示工作負荷
            this.Show4KAlignmentStatus();     // 顯示4K Alignment          
            // This step has to run before ShowCapacityUsageChart, because that method opens the
            // Drive{n}.png file written here.
            this.GenCapacityUsageChart();     // 新建切割中本機與已用容量比例圖
            this.ShowCapacityUsageChart();    // 顯示容量(餅狀圖)

            // Reset Main Window button color
            MainWindow main_window = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Lets the main window update its button states after each redraw.
            main_window.SetMainButtonStatus();
        }


        #region //// 寫入SSD的磁碟資訊至畫面       ShowDriveInfo()
        ///----------------------------------------------------
        /// <summary>
        /// 寫入SSD的磁碟資訊至畫面
        /// </summary>
        #endregion       
        public void ShowDriveInfo() {
			
			// i selects the row in every shared array read below, so it must be a valid device
			// index for all of them.
			int i = DriveInfoLog.CurrDev;

			label_ModelName.Content = DriveInfoLog.ModelName[i];
			label_FirmwareVersion.Content = DriveInfoLog.FirmwareVersion[i];
			label_SerialNumber.Content = DriveInfoLog.SerialNumber[i];
            label_Feature.Content = DriveInfoLog.SupportFeature[i];

            // The start value 2 is overwritten by both branches. NVMe drives take the flash type
            // from the NVMe SMART store, and all other drives from DriveInfoLog.
            int FlashType = 2;

            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                FlashType = NVME_SMART_LOG.FlashType[i];
            }
            else
            {
                FlashType = DriveInfoLog.FlashType[i];
            }

            // Codes 1 to 7 each map to a name. Any other code, including 0, shows "MLC", the same
            // as code 2.
            if (FlashType == 1)
            {
                label_FlashType.Content = "SLC";
            }
            else if (FlashType == 2)
            {
                label_FlashType.Content = "MLC";
            }
            else if (FlashType == 3)
            {
                label_FlashType.Content = "SLC-Lite";
            }
            else if (FlashType == 4)
            {
                label_FlashType.Content = "3D MLC";
            }
            else if (FlashType == 5)
            {
                label_FlashType.Content = "3D TLC";
            }
            else if (FlashType == 6)
            {
                label_FlashType.Content = "SLC-LiteX";
            }
            else if (FlashType == 7)
            {
                label_FlashType.Content = "MLC-LiteX";
            }
            else
            {
                label_FlashType.Content = "MLC";
            }                   

            label_DriveSpeed.Content = DriveInfoLog.DriveSpeed[i];

            int FinalTemperature;
            int FinalTemperatureF;

            if(DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                // For an NVMe drive the temperature is taken as kelvin and converted by subtracting
                // 273. For example, 313 gives 40 °C, and (int)(40 × 1.8) + 32 gives 104 °F. The
                // cast truncates toward zero before 32 is added.
                FinalTemperature = DriveInfoLog.Temperature[i] - 273;
                FinalTemperatureF = (int)(FinalTemperature * 1.8) + 32;
                label_Temperature.Content = FinalTemperature.ToString() + "°C / " + FinalTemperatureF.ToString() + "°F";
            }
            else
            {
                // Drives that are not NVMe report Celsius directly. For example, 40 gives
                // (int)72.0 + 32 = 104 °F, and -5 gives (int)-9.0 + 32 = 23 °F.
                FinalTemperature = DriveInfoLog.Temperature[i];
                FinalTemperatureF = (int)(FinalTemperature * 1.8) + 32;
                label_Temperature.Content = FinalTemperature.ToString() + "°C / " + FinalTemperatureF.ToString() + "°F";
            }

            // Both defaults are replaced in either branch. For drives that are not NVMe, the PE
            // cycle is cast from the int store to ulong.
            ulong AverageEraseCount = 0;
            ulong PECycle = 3000;

            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                AverageEraseCount = NVME_SMART_LOG.AvgEraseCnt[i];
                PECycle = NVME_SMART_LOG.PECycle[i];
            }
            else
            {
                AverageEraseCount = DriveInfoLog.AverageEraseCount[i];
                PECycle = (ulong)DriveInfoLog.PECycle[i];
            }

            label_AverageEraseCount.Content = AverageEraseCount;
            label_PECycle.Content = PECycle;

            // Total is a count of 512-byte sectors, cast to double before multiplying so the
            // product cannot wrap. Four divisions by 1024 turn bytes into TiB. For example,
            // 4,294,967,296 sectors × 512 = 2 TiB, shown as 2 after rounding to a whole number.
            double TBW = ((double)WorkloadStatusLog.Total[i] * 512 / 1024 / 1024 / 1024 / 1024);
            label_TBW.Content = Math.Round(TBW,0);

            ulong ProtectMode = 0;

            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                ProtectMode = (ulong)NVME_SMART_LOG.SSDProtectMode[i];
            }
            else
            {
                ProtectMode = DriveInfoLog.SSDProtectMode[i];
            }

            // 0, and any value not listed, shows Normal Mode. 0x03 shows Write Protect Mode and
            // 0x07 shows Read Only Mode. FindResource throws if a resource key is missing.
            if (ProtectMode == 0)
            {
                label_DriveStatus.Content = this.FindResource("Normal Mode").ToString();
 
            }
            else if (ProtectMode == 0x03)
            {
                label_DriveStatus.Content = this.FindResource("Write Protect Mode").ToString();
            }
            else if (ProtectMode == 0x07)
            {
                label_DriveStatus.Content = this.FindResource("Read Only Mode").ToString();
            }
            else
            {
                label_DriveStatus.Content = this.FindResource("Normal Mode").ToString();
            }

            // Core Snapshot support
            if (DriveInfoLog.isCoresnapshotSupport[i])
            {
                // The backup-time row appears only for drives with Core Snapshot support. Mode
                // 0x02 shows "Never backup" instead of the stored time.
                label_Last_Backup_Time_Title.Visibility = Visibility.Visible;
                label_Last_Backup_Time.Visibility = Visibility.Visible;
                

                if (DriveInfoLog.CoresnapshotMode[i] == 0x02) {
                    label_Last_Backup_Time.Content = "Never backup";
                }
                else {
                    label_Last_Backup_Time.Content = DriveInfoLog.LastBackupTime[i];
                }
            }
            else {
                label_Last_Backup_Time_Title.Visibility = Visibility.Hidden;
                label_Last_Backup_Time.Visibility = Visibility.Hidden;
            }

            // Reset Feature lables
            label_Feature1.Content = "";
            // All seven labels are cleared first. Otherwise, when a drive with fewer features is
            // selected, the labels would keep the features of the drive shown before.
            label_Feature2.Content = "";
            label_Feature3.Content = "";
            label_Feature4.Content = "";
            label_Feature5.Content = "";
            label_Feature6.Content = "";
            label_Feature7.Content = "";

            // At most seven features can be collected, which fits the ten slots. supportCnt is
            // both the count so far and the next free slot.
            string[] show_str = new string[10];
            int supportCnt = 0;
            if (DriveInfoLog.SupportFeature[i] != null)
            {
                // Each check is a case-sensitive substring search with IndexOf, so a token also
                // matches when it appears inside a longer word in the feature string.
                if (DriveInfoLog.SupportFeature[i].IndexOf("S.M.A.R.T.") >= 0)
                {
                    show_str[supportCnt] = "S.M.A.R.T.";
                    supportCnt++;
                }

                if (DriveInfoLog.SupportFeature[i].IndexOf("TRIM") >= 0)
                {
                    // A side effect of this display step: the drive is marked TRIM-capable in the
                    // shared store. The flag is not cleared here when TRIM is absent.
                    DriveInfoLog.isTRIMSupport[i] = true;
                    show_str[supportCnt] = "TRIM";
                    supportCnt++;
                }

                if (DriveInfoLog.SupportFeature[i].IndexOf("Security") >= 0)
                {
                    show_str[supportCnt] = "Security";
                    supportCnt++;
                }

                if (DriveInfoLog.SupportFeature[i].IndexOf("LBA48") >= 0)
                {
                    show_str[supportCnt] = "LBA48";
                    supportCnt++;
                }

                if (DriveInfoLog.SupportFeature[i].IndexOf("NCQ") >= 0)
                {
                    show_str[supportCnt] = "NCQ";
                    supportCnt++;
                }

                if (DriveInfoLog.SupportFeature[i].IndexOf("Coresnapshot") >= 0) {
                    show_str[supportCnt] = "CoreSnapshot";
                    supportCnt++;
                }

                // When voltage detection is supported, Show4KAlignmentStatus collapses the 4K grid
                // and shows the voltage grid. A passing alignment check is then listed here as a
                // feature instead.
                if (DriveInfoLog.isVoltageDetectionSupport[i] && DriveInfoLog.isPartStartOffset4KAlignment[i])
                {
                    show_str[supportCnt] = "4K Alignment";
                    supportCnt++;
                }

                // Features fill the labels in the order found. For example, SMART, TRIM and NCQ go
                // to Feature1, Feature2 and Feature3.
                for (int j = 0; j < supportCnt; j++)
                {
                    if(j == 0)
                    {
                        label_Feature1.Content = show_str[j];
                    }
                    else if (j == 1)
                    {
                        label_Feature2.Content = show_str[j];
                    }
                    else if (j == 2)
                    {
                        label_Feature3.Content = show_str[j];
                    }
                    else if (j == 3)
                    {
                        label_Feature4.Content = show_str[j];
                    }
                    else if (j == 4)
                    {
                        label_Feature5.Content = show_str[j];
                    }
                    else if (j == 5)
                    {
                        label_Feature6.Content = show_str[j];
                    }
                    else if (j == 6)
                    {
                        label_Feature7.Content = show_str[j];
                    }
                }
            }
        }


        #region //// 寫入SSD的健康度資訊至畫面     ShowHealthStatus()
        ///----------------------------------------------------
        /// <summary>
        /// 寫入SSD的健康度資訊至畫面
        /// </summary>
        #endregion        
        public void ShowHealthStatus() {
			
			int i = DriveInfoLog.CurrDev;
			// These are the codes that HealthStatusLog.status holds after GetHealthStatus copies
			// them from the native struct.
			int OK = 1;
			int WARNING = 2;
			int ALERT = 3;
            
			BitmapImage image = new BitmapImage ();

			#region // SMART尚未取之處理
			// An unsupported drive gets the unsupported image and a gray label. The method returns
			// before the status store is read.
			if (!DriveInfoLog.isHealthStatusSupport[i]) {
		
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/EnterpriseSSD/health_unsupport.png");
				image.EndInit();
			
				imgHealthStatus.Stretch = Stretch.Fill;
				imgHealthStatus.Source = image;
				label_HealthStatus.Foreground = System.Windows.Media.Brushes.Gray;
				return;
			}
			// The white color is set again because a drive without health support, selected
			// earlier, may have left the label gray.
			label_HealthStatus.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");

			#endregion


			// Only statuses 1 to 3 load an image into the BitmapImage before it is assigned below.
			if (HealthStatusLog.status [i] == OK) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_ok.png");
				image.EndInit();
			} else if (HealthStatusLog.status [i] == WARNING) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_warning.png");
				image.EndInit();
			} else if (HealthStatusLog.status [i] == ALERT) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/health_alert.png");
				image.EndInit();
			}
	
			imgHealthStatus.Stretch = Stretch.Fill;
			imgHealthStatus.Source = image;
		}


        #region //// 將SSD的生命週期資訊寫入畫面   ShowLifetimeStatus()
        ///----------------------------------------------------
        /// <summary>
        /// 將SSD的生命週期資訊寫入畫面
        /// </summary>
        #endregion
        public void ShowLifetimeStatus() {
			
			int i = DriveInfoLog.CurrDev;
			int percentlifetime = 100;
			// The start value of 100 is replaced straight away by the stored percentage.
			percentlifetime = LifetimeStatusLog.percentage[i];

			BitmapImage image = new BitmapImage ();

			#region // SMART尚未取之處理	    
			// Without lifetime support, the image, "N/A" text and grayed labels are shown, and the
			// method returns before the buckets are checked.
			if (!DriveInfoLog.isLifetimeSupport[i]) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/EnterpriseSSD/lifetime_unsupport.png");
				image.EndInit();
			
				imgLifetimeStatus.Stretch = Stretch.Fill;
				imgLifetimeStatus.Source = image;
				labelLifetime.Content = "N/A";
				labelLifetime.Foreground = System.Windows.Media.Brushes.Gray;
				label_LifetimeStatus.Foreground = System.Windows.Media.Brushes.Gray;
				return;
			}

			// Both labels are set back to white in case an unsupported drive selected earlier
			// grayed them.
			labelLifetime.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
			label_LifetimeStatus.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
			#endregion

			// The buckets are ten points wide. For example, 85 loads lifetime_8, 9 loads
			// lifetime_0, and 100 or more loads lifetime_10. The ≥100 test is a separate if, but
			// none of the else-if ranges below overlaps it, so at most one image is loaded.
			// Negative values match no bucket.
			if (percentlifetime >= 100) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_10.png");
				image.EndInit();
			}
			if ((percentlifetime < 100) && (percentlifetime >= 90)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_9.png");
				image.EndInit();
			} else if ((percentlifetime < 90) && (percentlifetime >= 80)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_8.png");
				image.EndInit();
			} else if ((percentlifetime < 80) && (percentlifetime >= 70)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_7.png");
				image.EndInit();
			} else if ((percentlifetime < 70) && (percentlifetime >= 60)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_6.png");
				image.EndInit();
			} else if ((percentlifetime < 60) && (percentlifetime >= 50)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_5.png");
				image.EndInit();
			} else if ((percentlifetime < 50) && (percentlifetime >= 40)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_4.png");
				image.EndInit();
			} else if ((percentlifetime < 40) && (percentlifetime >= 30)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_3.png");
				image.EndInit();
			} else if ((percentlifetime < 30) && (percentlifetime >= 20)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_2.png");
				image.EndInit();
			} else if ((percentlifetime < 20) && (percentlifetime >= 10)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_1.png");
				image.EndInit();
			} else if ((percentlifetime < 10) && (percentlifetime >= 0)) {
				image.BeginInit();
				image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/lifetime_0.png");
				image.EndInit();
			}
			imgLifetimeStatus.Stretch = Stretch.Fill;
			imgLifetimeStatus.Source = image;
			// lifetimeMode 0 shows the percentage. lifetimeMode 1 shows LifetimeStatusLog.lifetime
			// with the "Days" resource text.
			if (this.lifetimeMode == 1) {
				labelLifetime.Content = LifetimeStatusLog.lifetime[i] + " " + this.FindResource("Days").ToString();
			} else {
				labelLifetime.Content = percentlifetime + "%";
			}
		}


        #region //// 將SSD的工作負荷資訊寫入畫面     ShowWorkloadStatus()
        ///----------------------------------------------------
        /// <summary>
        /// 將SSD的工作負荷資訊寫入畫面
        /// </summary>
        #endregion
        public void ShowWorkloadStatus() {
			
			int i = DriveInfoLog.CurrDev;
			double toShow = 0;

			// Sectors × 512 gives bytes, and two divisions by 1024 give MB. Above 1024 MB the
			// value is divided into GB, and above 1024 GB into TB, rounded to two places. For
			// example, 4,194,304 sectors gives 2048 MB, shown as "2GB", and 1,000,000 sectors
			// shows "488.28MB".
			toShow = WorkloadStatusLog.Today[i] * 512d / 1024 / 1024;
			if (toShow > 1024) {
				toShow /= 1024;
				label_WorkloadToday.Content = toShow > 1024 ? Math.Round (toShow / 1024, 2) + "TB" : Math.Round (toShow, 2) + "GB";
			} else {
				label_WorkloadToday.Content = Math.Round (toShow, 2) + "MB";
			}
	
			toShow = WorkloadStatusLog.Daily[i] * 512d / 1024 / 1024;
			if (toShow > 1024) {
				toShow /= 1024;
				label_WorkloadDaily.Content = toShow > 1024 ? Math.Round (toShow / 1024, 2) + "TB" : Math.Round (toShow, 2) + "GB";
			} else {
				label_WorkloadDaily.Content = Math.Round (toShow, 2) + "MB";
			}
	
			toShow = WorkloadStatusLog.Week[i] * 512d / 1024 / 1024;
			if (toShow > 1024) {
				toShow /= 1024;
				label_WorkloadWeek.Content = toShow > 1024 ? Math.Round (toShow / 1024, 2) + "TB" : Math.Round (toShow, 2) + "GB";
			} else {
				label_WorkloadWeek.Content = Math.Round (toShow, 2) + "MB";
			}
	
			// Total uses the same sector store as the TBW label in ShowDriveInfo. Here it is shown
			// with a unit chosen by size instead of fixed TiB.
			toShow = WorkloadStatusLog.Total[i] * 512d / 1024 / 1024;
			if (toShow > 1024) {
				toShow /= 1024;
				label_WorkloadTotal.Content = toShow > 1024 ? Math.Round (toShow / 1024, 2) + "TB" : Math.Round (toShow, 2) + "GB";
			} else {
				label_WorkloadTotal.Content = Math.Round (toShow, 2) + "MB";
			};
		}

        #region //// 將SSD的4K Alignment資訊寫入畫面     Show4KAlignmentStatus()
        ///----------------------------------------------------
        /// <summary>
        /// 將SSD的4K Alignment資訊寫入畫面
        /// </summary>
        #endregion
        public void Show4KAlignmentStatus()
        {
            int i = DriveInfoLog.CurrDev;
            bool pass4k = DriveInfoLog.isPartStartOffset4KAlignment[i];

            BitmapImage image = new BitmapImage();

            // Exactly one of the two grids is visible. Voltage-detection support decides between
            // the voltage grid and the 4K grid.
            if (DriveInfoLog.isVoltageDetectionSupport[i])
            {
                Grid_VoltageStatus.Visibility = Visibility.Visible;
                Grid_4KAlignment.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Show 4K Grid
                Grid_VoltageStatus.Visibility = Visibility.Collapsed;
                Grid_4KAlignment.Visibility = Visibility.Visible;                
            }

            // The alignment image and label color are set whichever grid is visible. An aligned
            // drive gets alignment_o and a white label. Any other drive gets the plain image and a
            // gray label.
            if (pass4k)
            {
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/alignment_o.png");
                image.EndInit();

                label_4KAlignment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
            }
            else
            {
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/image/DriveInfo/alignment.png");
                image.EndInit();

                label_4KAlignment.Foreground = System.Windows.Media.Brushes.Gray;
            }

            

            img4KAlignmentStatus.Stretch = Stretch.Fill;
            img4KAlignmentStatus.Source = image;


           
        }


        /// <summary>
        /// Builds the used-versus-free pie chart for the whole current drive, summed over all its
        /// partitions in GB. The chart is saved under a relative file name, Drive{index}.png.
        /// </summary>
        public void GenCapacityUsageChart() {
			
			int i = DriveInfoLog.CurrDev;
			double free_spc = 0, used_spc = 0, tot_spc = 0;

			// For example, partitions of 100 GB and 50 GB with 30 GB and 20 GB free give a total
			// of 150 and a free space of 50. The used space is then 100.
			for (int j = 0; j < DriveInfoLog.DriveLetterCnt[i]; j++) {
				tot_spc += DriveInfoLog.PartiTot[i, j] / 1024d / 1024d / 1024d;
				free_spc += DriveInfoLog.PartiFree[i, j] / 1024d / 1024d / 1024d;
			}
			// Used space is taken from the unrounded sums, and only then are both values rounded
			// to two places for the chart.
			used_spc = tot_spc - free_spc;

			free_spc = Math.Round(free_spc, 2);
			used_spc = Math.Round(used_spc, 2);

			// Make Chart
			string chartPath = "Drive" + i + ".png";
			// ShowCapacityUsageChart opens the same "Drive" + index + ".png" name, so the two
			// names must stay in step.
			GenPieChart (chartPath, used_spc, free_spc);
		}


        #region //// 顯示SSD的各Drive Letter使用狀況畫面     ShowCapacityUsageChart()
        ///----------------------------------------------------
        /// <summary>
        /// 顯示SSD的各Drive Letter使用狀況畫面
        /// </summary>
        #endregion
        public void ShowCapacityUsageChart() {
			
			int devIndex = DriveInfoLog.CurrDev;
            // CurrPart selects which drive letter is shown. The chart itself always covers the
            // whole device.
            int partIndex = DriveInfoLog.CurrPart;

            /*---- Reset screen--------------------------------*/
            label_Partition.Content = "";            
            // Every optional element is hidden first, and only the elements that apply to this
            // drive are shown again below.
            imgPieChart.Visibility = Visibility.Hidden;
            Btn_Part_Sel_Right_Control.Visibility = Visibility.Hidden;
            Btn_Part_Sel_Left_Control.Visibility = Visibility.Hidden;
            imgCapcityUnsupport.Visibility = Visibility.Hidden;
            /*---- Reset screen--------------------------------*/

            // If total volume is 0 then show NA
            if (DriveInfoLog.DriveLetterCnt[devIndex] == 0) {
				// A drive with no drive letters gets the unsupported image and a gray label. The
				// method returns before any chart file is opened.
				imgCapcityUnsupport.Visibility = Visibility.Visible;
				label_Capacity.Foreground = System.Windows.Media.Brushes.Gray;
				return;
			}
			label_Capacity.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFFFF");
			imgPieChart.Visibility = Visibility.Visible;

			// Read Cake chart IMG from compurter  and bind in screen
			FileStream stream = new FileStream("Drive" + devIndex + ".png", System.IO.FileMode.Open);
			// Shows the letter for the current partition index, for example "C:".
			label_Partition.Content = DriveInfoLog.DriveLetter[devIndex, partIndex] + ":";

			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.StreamSource = stream;
			// OnLoad makes the bitmap decode completely during EndInit. That is why the stream can
			// be closed on the next lines without losing the image.
			image.CacheOption=BitmapCacheOption.OnLoad;
			image.EndInit();
			stream.Close();
			imgPieChart.BeginInit();
			imgPieChart.Source = image;
			imgPieChart.EndInit();
		}

		#region // //// 製作餅圖並存檔 GenPieChart(string FileName, double used, double free)
		// 製作餅圖並存檔
		// 
		// 參數
		//     FileName  - [string,  in] 存檔名
		//     used	     - [double,  in] 已用容量
		//     free 	 - [double,  in] 剩餘容量
		//
		// 傳回值
		//     無
		//
		// 引用元件
		//     無
		#endregion
		protected void GenPieChart(string FileName, double used, double free) {
			
			// Data
			double[] data = { 75.0, 25.0 };
			// The initial 75/25 values are replaced by the used and free sizes passed in.
			data[0] =  used;
			data[1] = free;

            string[] labels = { FindResource("Used").ToString() , FindResource("Free").ToString() }; 

			// The chart is 200 × 200 pixels. The pie is centered at (95, 120) with radius 53,
			// leaving the top part free for the legend anchored at (95, 5).
			PieChart c = new PieChart(200, 200);
			c.setPieSize(95, 120, 53);
			c.setData(data, labels);

			// default values
			c.setLabelStyle("", 8, -0x1000000);

			c.setBackground(0x324862, 0x324862);
			int[] cols = { 0x00f0b4, 0xcdf54b };
			// The two colors go to the data sectors in order: the first for used space, the second
			// for free space.
			c.setColors(Chart.DataColor, cols);

			LegendBox b = c.addLegend(95, 5, true, "Microsoft JhengHei Bold", 11);
			b.setAlignment(Chart.TopCenter);
			b.setFontColor(0xFFFFFF);
			b.setBackground(Chart.Transparent, Chart.Transparent);
			// Each legend row puts the label in a 50-pixel block and the value, right-aligned with
			// a GB suffix, in a 100-pixel block.
			b.setText("<*block,width=50*>{label}<*/*><*block,width=100,halign=right*>{value}GB<*/*>");

			// Writes the finished image to FileName, which ShowCapacityUsageChart later reads
			// back.
			c.makeChart(FileName);
		}


        #region //// Function.   DLL相關函數 ＆ Function     ＆ DLL相關函數
        /// <summary>
        /// First tries the general drive enumeration. If that finds no devices, it falls back to
        /// the NVMe enumeration. The count is stored in devCnt and returned.
        /// </summary>
        public int GetDriveList(int phyno, int index)
        {
            this.devCnt = lpDLLGetDriveList(phyno, index);

            GC.Collect();

            // If SSDWidgetFunc.dll doesn't get deivce list, then use new function to get it
            if (this.devCnt == 0){ this.devCnt = lpDLLGetNVMeDriveList(phyno, index); }
            

            GC.Collect();

            return this.devCnt;
        }

		/// <summary>
		/// Computes the health result for device i and stores its percentage, status and warning
		/// type in row i of HealthStatusLog. The native function to call is chosen by bus type.
		/// </summary>
		private void GetHealthStatus(int i) {
			IntPtr ptr = new IntPtr();

            #region // NVMe device use specific DLL Function
            // NVMe devices take the PCIe/NVMe path with spare-capacity inputs. All other
            // buses pass SMART version and block counts instead.
            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                lpDLLPCIeGetHealthStatus(ref ptr, i, NVME_SMART_LOG.AvailableSpare[i], NVME_SMART_LOG.AvailableSpareThreshold[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i]);
             
            }
            #endregion

            #region // (SCSI)SATA/SAS device use specific DLL Function
            else
            {
                lpDLLGetHealthStatus(ref ptr, i, DriveInfoLog.SMARTVer[i], DriveInfoLog.Solution[i], DriveInfoLog.CurrentFreeBlock[i], DriveInfoLog.FreeBlockThreshold[i], DriveInfoLog.TotalLaterBadCount[i], DriveInfoLog.BadBlockThreshold[i], DriveInfoLog.AverageEraseCount[i], DriveInfoLog.SSDProtectMode[i], DriveInfoLog.PECycle[i]);
            }
            #endregion

            // Copies the struct found at the address the native call left in ptr. Only three of
            // its fields are kept.
            healthStatus[0] = (HEALTH_STATUS)Marshal.PtrToStructure(ptr + 0, typeof(HEALTH_STATUS));
			HealthStatusLog.percentage   [i] = healthStatus[0].percentage;
			HealthStatusLog.status       [i] = healthStatus[0].status;
			HealthStatusLog.WarningType  [i] = healthStatus[0].WarningType;
		}

		/// <summary>
		/// Computes lifetime for device i and stores the remaining lifetime, the percentage and the
		/// over-lifetime value in row i of LifetimeStatusLog.
		/// </summary>
		private void GetLifetimeStatus(int i) {
			IntPtr ptr = new IntPtr();

            #region // NVMe device use specific DLL Function
            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                lpDLLPCIeGetLifetimeStatus(ref ptr, i, NVME_SMART_LOG.PercentageUsed[i]);
            }
            #endregion

            #region // (SCSI)SATA/SAS device use specific DLL Function
            else
            {
                lpDLLGetLifetimeStatus(ref ptr, DriveInfoLog.Solution[i], DriveInfoLog.SerialNumber[i], i,
                                         DriveInfoLog.AverageEraseCount[i], DriveInfoLog.PECycle[i], DriveInfoLog.PowerOnHours[i]);
            }
            #endregion

            lifetimeStatus[0] = (LIFETIME_STATUS)Marshal.PtrToStructure(ptr + 0, typeof(LIFETIME_STATUS));
			LifetimeStatusLog.lifetime[i]       = lifetimeStatus[0].lifetime;
			LifetimeStatusLog.percentage[i]     = lifetimeStatus[0].percentage;
			LifetimeStatusLog.overlifetime[i]   = lifetimeStatus[0].overlifetime;
        }
           
		/// <summary>
		/// Computes workload from the serial number and the total sectors written, and stores the
		/// today, daily, week and total sector counts in row i of WorkloadStatusLog.
		/// </summary>
		private void GetWorkLoadStatus(int i) {
			IntPtr ptr = new IntPtr ();
			lpDLLGetWorkloadStatus (ref ptr, DriveInfoLog.SerialNumber [i], i, DriveInfoLog.TotalSectorWrite [i]);
			workloadStatus[0] = (WORKLOAD_STATUS)Marshal.PtrToStructure (ptr + 0, typeof(WORKLOAD_STATUS));
			WorkloadStatusLog.Today[i] = workloadStatus [0].Today;
			WorkloadStatusLog.Daily[i] = workloadStatus [0].Daily;
			WorkloadStatusLog.Week[i] = workloadStatus [0].Week;
			WorkloadStatusLog.Total[i] = workloadStatus [0].Total;
		}
		/// <summary>
		/// Reads a partition number and a start offset for each drive letter of device i. Each
		/// offset is then stored under its partition number.
		/// </summary>
		private void GetTRIMPara(int i) {
			IntPtr ptr = new IntPtr();
			int partPos = 1;
			int[] offsetTemp = new int[DriveInfoLog.DriveLetter.GetLength(1) + 1];

			// The loop runs one step past DriveLetterCnt (j <= count), so one more offset is read
			// than there are letters, while PartitionNumber is stored only for the real letters.
			// offsetTemp is filled from index 1 upward, with slot 0 left unused, so it has one
			// slot more than the letter store.
			for (int j = 0; j <= driveInfo[0].DriveLetterCnt; j++) {
				// Each call passes the physical drive number, the loop index and the letter stored
				// at that index.
				lpDLLGetTRIMInfo(ref ptr, DriveInfoLog.Phyno[i], j, DriveInfoLog.DriveLetter[i, j]);
				trimPara[0] = (TRIM_PARAM)Marshal.PtrToStructure(ptr + 0, typeof(TRIM_PARAM));

				if (j < driveInfo[0].DriveLetterCnt) {
					DriveInfoLog.PartitionNumber[i, j] = trimPara[0].PartitionNumber;
				}

				offsetTemp[partPos] = trimPara[0].PartitionOffsetAddr;
				partPos++;
			}

			// Each offset is stored under the letter's partition number p, and it is taken from
			// call p - 1 of the loop above. For example, a letter with partition number 2 gets the
			// offset returned by the call with j = 1.
			for (int j = 0; j < driveInfo[0].DriveLetterCnt; j++) {
				partPos = DriveInfoLog.PartitionNumber[i, j];
				DriveInfoLog.PartitionOffsetAddr[i, partPos] = offsetTemp[partPos];
            }
		}

        /// <summary>
        /// Asks the native code to compute the workload breakdown for device i, then copies it into
        /// row i of the CoreAnalyzerWorkload store.
        /// </summary>
        private void CoreAnalyzerReadSMARTLog(int i)
        {
            
            IntPtr ptr = new IntPtr();

            lpDLLCoreAnalyzerCalculateWorkload(DriveInfoLog.Phyno[i], ref ptr);

            // The arrays are copied element by element with fixed sizes: 2 for command sums, 2 for
            // sector sums, 4 for sequential/random sums, 8 each for read and write length sums,
            // and 4 for alignment sums.
            coreanalyzerWorkload[0] = (CORE_ANALYZER_WORKLOAD)Marshal.PtrToStructure(ptr + 0, typeof(CORE_ANALYZER_WORKLOAD));

            // Store data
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
		/// Closes this window, then ends the whole process with the current exit code.
		/// Environment.Exit also ends every other window.
		/// </summary>
		private void CloseProcess() {

			this.Close();
			Environment.Exit(Environment.ExitCode);
		}
        #endregion

        #region ////      Function     主要函數ＦＵＮＣＴＩＯＮ
        public void TransferFileToServer() {
			// Passes the total device count, the connection fields from SettingLog and mode 1 to
			// the native upload function.
			lpDLLTransferFileToServer( DriveInfoLog.TotDevCnt , SettingLog.IP, SettingLog.UserName, SettingLog.Password, SettingLog.Platform, SettingLog.Group, SettingLog.Port , 1);
		}

		private void Btn_Part_Sel_Left_Control_Click(object sender, RoutedEventArgs e) {

			int dev = DriveInfoLog.CurrDev;

			// Does nothing when the drive has no letters, or when the first partition is already
			// shown. Otherwise it steps back one partition and redraws the capacity section.
			if (DriveInfoLog.DriveLetterCnt[dev] == 0) { return; }
			if (DriveInfoLog.CurrPart == 0) { return; }

			DriveInfoLog.CurrPart--;
			this.ShowCapacityUsageChart ();
		}

		private void Btn_Part_Sel_Right_Control_Click(object sender, RoutedEventArgs e) {

			int dev = DriveInfoLog.CurrDev;

			if (DriveInfoLog.DriveLetterCnt[dev] == 0) { return; }
			// Does nothing once CurrPart reaches DriveLetterCnt - 1. For example, with 3 letters
			// the index stops at 2.
			if (DriveInfoLog.CurrPart >= (DriveInfoLog.DriveLetterCnt[dev] - 1)) { return; }

			DriveInfoLog.CurrPart++;
			this.ShowCapacityUsageChart ();
		}

		private void button_Change_Lifetime_Mode_Click(object sender, RoutedEventArgs e) {
			
			// Flips between the percentage (0) and the remaining lifetime (1), and shows it again.
			if (this.lifetimeMode == 1) {
				this.lifetimeMode = 0;
			} else {
				this.lifetimeMode = 1;
			}
			// Only the lifetime section is redrawn. The other sections are unchanged by the mode.
			this.ShowLifetimeStatus();
		}
        #endregion

        #region ////      Event        主程序執行的Function
		private void Window_Loaded(object sender, RoutedEventArgs e) {
		}

		private void btn_Refresh_Click(object sender, RoutedEventArgs e) {
            MainWindow main_window = (MainWindow)System.Windows.Application.Current.MainWindow;
            // The refresh itself is done by the main window.
            main_window.Refresh();
		}

		private void btn_Save_Click(object sender, RoutedEventArgs e) {
			
            MainWindow main_window = (MainWindow)System.Windows.Application.Current.MainWindow;
            // Saving the log is handed to the main window.
            main_window.SaveLog();
        }

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			
			// Get Selected Combobox item's Value
			string index    = ComboUtil.GetItem(sender as System.Windows.Controls.ComboBox).Value;                     
            // An empty value, such as a placeholder item, leaves the current drive unchanged.
            if (index == "") { return; }

            // Int32.Parse throws on text that is not numeric. CurrDev is assigned before the
            // negative check, so a negative value is stored even though the window is not redrawn.
            DriveInfoLog.CurrDev = Int32.Parse(index);

			if (DriveInfoLog.CurrDev < 0) { return; }
			this.OnWindowDriveInfo();
		}

        private void SetDriveModelDisplay(WindowSMART window_smart)
        {
            // Produces text such as "Disk 2     ModelName", with five spaces between the physical
            // drive number and the model name.
            string wsmart_str = "Disk " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];

            window_smart.label_ModelName.Content = wsmart_str;
        }
        #endregion

        private void btn_voltage_refresh_Click(object sender, RoutedEventArgs e)
        {
            // To avoid executing DLL frequently, then disable button and delay 5s later.
            btn_voltage_refresh.IsDefault = true;
            btn_voltage_refresh.IsEnabled = false;
            this.ShowVoltageStatus();

            // The five-second wait runs on a thread-pool thread so the UI stays responsive. WPF
            // controls may only be changed on the UI thread, so Dispatcher.Invoke runs
            // ClearVoltageValue there, and the pool thread blocks until it finishes.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate {
                System.Threading.Thread.Sleep(5000);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(this.ClearVoltageValue), "");
            });
        }

        private void ShowVoltageStatus()
        {
            int i = DriveInfoLog.CurrDev;
            int phyno = DriveInfoLog.Phyno[i];
            int busType = DriveInfoLog.busType[i];
            int scsiCmdSupportType = DriveInfoLog.scsiCmdSupportType[i];
            int FormFactor = DriveInfoLog.FormFactor[i];

            ulong raw_voltageValue = lpDLLGetVoltageValue(phyno, busType, scsiCmdSupportType);
            // The native value is scaled by 1000. For example, 3300 becomes 3.3 and 5600 becomes
            // 5.6.
            double voltageValue = raw_voltageValue / 1000d;
            double PowerDuty = 3.3;
            double rangError = 0.165; //refer to https://www.sata-io.org/sites/default/files/documents/SATA-3_1_Gold_Specification_20output_090913.pdf for M.2
            label_voltage_value.Content = voltageValue;
            // The nominal value and allowed band depend on the form factor. The default is 3.3 ±
            // 0.165, which is 3.135 to 3.465. Form factor 0x03 uses 5.0 ± 0.5, which is 4.5 to
            // 5.5. Form factors 0x06 and 0x07 use 3.3 ± 3.3 × 0.05, which is the same band as the
            // default.
            switch (FormFactor)
            {
            case 0x03:
                PowerDuty = 5.0;
                rangError = PowerDuty * 0.1;//refer to https://www.sata-io.org/sites/default/files/documents/SATA-3_1_Gold_Specification_20output_090913.pdf for 2.5" 
                break;
            case 0x07:
            case 0x06:
                PowerDuty = 3.3;
                rangError = (PowerDuty * 0.05);
                break;
            default:
                break;
            }

            // Both bounds are exclusive, so exactly 5.5 on a 0x03 drive counts as OK. For example,
            // 5.6 shows the high image and 4.4 shows the low image. Exactly one of the three
            // images is visible afterward.
            if (voltageValue > PowerDuty + rangError)
            {
                imgVoltageStatusOK.Visibility = Visibility.Hidden;
                imgVoltageStatusHigh.Visibility = Visibility.Visible;
                imgVoltageStatusLow.Visibility = Visibility.Hidden;
            }
            else if (voltageValue < PowerDuty - rangError)
            {
                imgVoltageStatusOK.Visibility = Visibility.Hidden;
                imgVoltageStatusHigh.Visibility = Visibility.Hidden;
                imgVoltageStatusLow.Visibility = Visibility.Visible;
            }
            else
            {
                imgVoltageStatusOK.Visibility = Visibility.Visible;
                imgVoltageStatusHigh.Visibility = Visibility.Hidden;
                imgVoltageStatusLow.Visibility = Visibility.Hidden;
            }
        }

        private void ClearVoltageValue(string str)
        {
            // Re-enable the button and clear the shown voltage value.
            btn_voltage_refresh.IsDefault = false;
            // The button is enabled again and the shown reading is cleared, so the next press
            // makes a new native call.
            btn_voltage_refresh.IsEnabled = true;
            label_voltage_value.Content = "";
        }
    }
}
