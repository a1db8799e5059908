/*
 * Keeps all scan results and settings in static arrays that any code can read and write without
 * creating an object. Each class holds one kind of result, and its arrays take the drive index as
 * their first index, so drive n's values sit at position n in every class. DriveInfoLog also holds
 * the current drive and partition selection and the refresh and test flags, and SettingLog holds
 * program-wide settings. The arrays never grow: a drive index of 56 or more throws
 * IndexOutOfRangeException.
 */
namespace SSDWidget
{
    // Per-drive stores filled by the scans in MainWindow. A drive's index is the same in every
    // store: up to 36 drives through CSMI (6 ports x 6 phys) and 20 direct ones come to 56.
    public static class DriveInfoLog
    {
        /// <summary>
        /// Index of the drive being shown; DrivePage.SetDriveModelLabel and
        /// WindowCoreAnalyzerWorkload.ShowPieChart read the arrays at this index. A slot that was
        /// never filled still reads without error, as zeros and null strings, so its label shows
        /// the Disk text, 0 and an empty model name.
        /// </summary>
        public static int CurrDev;
        /// <summary>
        /// The partition arrays have ten columns per drive, so a partition index must fall between
        /// 0 and 9 to address them.
        /// </summary>
        public static int CurrPart;
        public static int TotDevCnt;
        /// <summary>
        /// Static bools start false, so until code sets them no refresh or test counts as under
        /// way.
        /// </summary>
        public static bool isRefreshUpdating;
        public static bool isTesting;
        public static bool isRefreshInTesting;

        /// <summary>
        /// String arrays start with null in every slot, so readers must allow null for a drive that
        /// has not been filled; string concatenation turns such a null into empty text.
        /// </summary>
        public static string[] ModelName = new string[56];
        public static string[] FirmwareVersion = new string[56];
        public static string[] SerialNumber = new string[56];
        public static string[] SupportFeature = new string[56];
        public static string[] SMARTVer = new string[56];
        public static string[] DriveSpeed = new string[56];
        public static string[] LastBackupTime = new string[56];
        public static int[] Phyno = new int[56];
        /// <summary>
        /// Uses the numbering of DRIVE_INFO.busType, where CaltenoApiIoctl.BusType names 8 as RAID
        /// and 17 as NVMe; other values have no name there.
        /// </summary>
        public static int[] busType = new int[56];
        public static int[] RAIDIndex = new int[56];
        public static int[] Solution = new int[56];
        /// <summary>
        /// PECycle and FlashType here are ints like their DRIVE_INFO fields; NVME_SMART_LOG keeps
        /// its own PECycle, as ulong, and its own FlashType for each drive.
        /// </summary>
        public static int[] PECycle = new int[56];
        public static int[] FlashType = new int[56];
        public static int[] Temperature = new int[56];
        public static int[] LifetimeLeft = new int[56];
        public static int[] scsiCmdSupportType = new int[56];
        public static int[] DriveLetterCnt = new int[56];
        public static int[] FormFactor = new int[56];
        public static int[] CoreSnapshotVersion = new int[56];
        /// <summary>
        /// Unlike its neighbours, CoresnapshotMode has no field of this name in DRIVE_INFO.
        /// </summary>
        public static int[] CoresnapshotMode = new int[56];
        /// <summary>
        /// These ulong arrays match DRIVE_INFO's twelve ulong fields by name and type, except that
        /// DRIVE_INFO calls TotalCapacity simply Capacity.
        /// </summary>
        public static ulong[] AverageEraseCount = new ulong[56];
        public static ulong[] MaximumEraseCount = new ulong[56];
        public static ulong[] TotalSectorWrite = new ulong[56];
        public static ulong[] TotalLaterBadCount = new ulong[56];
        public static ulong[] BadBlockThreshold = new ulong[56];
        public static ulong[] FreeBlockThreshold = new ulong[56];
        public static ulong[] CurrentFreeBlock = new ulong[56];
        /// <summary>
        /// SSDProtectMode is ulong here but int in NVME_SMART_LOG.
        /// </summary>
        public static ulong[] SSDProtectMode = new ulong[56];
        public static ulong[] PowerOnHours = new ulong[56];
        public static ulong[] VoltageValue = new ulong[56];
        public static ulong[] TotalCapacity = new ulong[56];
        public static ulong[] TBW = new ulong[56];
        /// <summary>
        /// The first eleven flags follow DRIVE_INFO's eleven bool fields in the same order;
        /// isTRIMSupport and isDuplicateCSMItem have no field there. New bool arrays start false,
        /// so an unfilled drive reads false for every feature.
        /// </summary>
        public static bool[] isPartStartOffset4KAlignment = new bool[56];
        public static bool[] isCryptoScrambleSupport = new bool[56];
        public static bool[] isWriteProtctSupport = new bool[56];
        public static bool[] isCoresnapshotSupport = new bool[56];
        public static bool[] isDeviceSelfTestSupport = new bool[56];
        public static bool[] isSecureEraseSupport = new bool[56];
        public static bool[] isCoreAnalyzerSupport = new bool[56];
        public static bool[] isVoltageDetectionSupport = new bool[56];
        public static bool[] isRTCSupport = new bool[56];
        public static bool[] isHealthStatusSupport = new bool[56];
        public static bool[] isLifetimeSupport = new bool[56];
        public static bool[] isTRIMSupport = new bool[56];
        public static bool[] isDuplicateCSMItem = new bool[56];
        // Partitions of a drive: letters and sizes by letter order, offsets by partition number.
        public static char[,] DriveLetter = new char[56, 10];
        /// <summary>
        /// Each drive has ten partition slots here, but one DRIVE_INFO carries only eight letters
        /// and eight free and total sizes, so copying from it can fill at most columns 0 to 7.
        /// </summary>
        public static ulong[,] PartiFree = new ulong[56, 10];
        public static ulong[,] PartiTot = new ulong[56, 10];
        /// <summary>
        /// Partition number and offset are ints, the same types as the two fields of TRIM_PARAM, so
        /// a pair here copies into one TRIM_PARAM without conversion.
        /// </summary>
        public static int[,] PartitionNumber = new int[56, 10];
        public static int[,] PartitionOffsetAddr = new int[56, 10];
    }

    /// <summary>
    /// Per-drive copy of the three HEALTH_STATUS ints, plus isShowMessageDialog, which that struct
    /// does not carry.
    /// </summary>
    public static class HealthStatusLog
    {
        public static int[] percentage = new int[56];
        public static int[] status = new int[56];
        public static int[] WarningType = new int[56];
        public static bool[] isShowMessageDialog = new bool[56];
    }

    /// <summary>
    /// Per-drive form of LIFETIME_STATUS, field for field.
    /// </summary>
    public static class LifetimeStatusLog
    {
        public static int[] lifetime = new int[56];
        public static int[] percentage = new int[56];
        public static int[] overlifetime = new int[56];
    }

    /// <summary>
    /// Per-drive form of WORKLOAD_STATUS, field for field.
    /// </summary>
    public static class WorkloadStatusLog
    {
        public static ulong[] Today = new ulong[56];
        public static ulong[] Daily = new ulong[56];
        public static ulong[] Week = new ulong[56];
        public static ulong[] Total = new ulong[56];
    }

    /// <summary>
    /// Holds up to 30 SMART attributes per drive, the same count as the SMART_LOG entries in
    /// DRIVE_INFO.smart. ItemCnt itself can hold any int, but a column index must stay below 30.
    /// </summary>
    public static class SMARTLog
    {
        public static int[] ItemCnt = new int[56];
        public static int[,] ID = new int[56, 30];
        /// <summary>
        /// Attribute is a string here, while SMART_LOG.attribute is a 32-byte array, so the bytes
        /// need decoding into text.
        /// </summary>
        public static string[,] Attribute = new string[56, 30];
        public static ulong[,] RawData = new ulong[56, 30];
    }

    /// <summary>
    /// Per-drive copy of NVME_SMART_INFO with its field names in the same order; the two byte
    /// arrays there, ControllerModel and SMARTVer, are strings here.
    /// </summary>
    public static class NVME_SMART_LOG
    {
        public static ulong[] CriticalWarning = new ulong[56];
        public static ulong[] CompositeTemperture = new ulong[56];
        public static int[] AvailableSpare = new int[56];
        public static int[] AvailableSpareThreshold = new int[56];
        public static int[] PercentageUsed = new int[56];
        public static int[] FlashType = new int[56];
        public static int[] SSDProtectMode = new int[56];
        public static ulong[] DataUnitsRead = new ulong[56];
        public static ulong[] DataUnitsWritten = new ulong[56];
        public static ulong[] HostReadCommand = new ulong[56];
        public static ulong[] HostWriteCommand = new ulong[56];
        public static ulong[] ControllerBusyTime = new ulong[56];
        public static ulong[] PowerCycle = new ulong[56];
        public static ulong[] PowerOnHours = new ulong[56];
        public static ulong[] UnsafeShutdown = new ulong[56];
        public static ulong[] MediaAndDataIntegrityErr = new ulong[56];
        public static ulong[] NumberOfErrInfoLogEntries = new ulong[56];
        public static ulong[] WarningCompositeTemperatureTime = new ulong[56];
        public static ulong[] CriticalCompositeTemperatureTime = new ulong[56];
        public static ulong[] TemperatureSensor1 = new ulong[56];
        public static ulong[] TemperatureSensor2 = new ulong[56];
        public static ulong[] TemperatureSensor3 = new ulong[56];
        public static ulong[] TemperatureSensor4 = new ulong[56];
        public static ulong[] TemperatureSensor5 = new ulong[56];
        public static ulong[] TemperatureSensor6 = new ulong[56];
        public static ulong[] TemperatureSensor7 = new ulong[56];
        public static ulong[] TemperatureSensor8 = new ulong[56];
        public static string[] ControllerModel = new string[56];
        public static string[] SMARTVer = new string[56];
        public static ulong[] PECycle = new ulong[56];
        public static ulong[] ECCFailCnt = new ulong[56];
        public static ulong[] PHYErrCnt = new ulong[56];
        public static ulong[] CRCErrCnt = new ulong[56];
        public static ulong[] TotalEBBCnt = new ulong[56];
        public static ulong[] TotalLBBCnt = new ulong[56];
        public static ulong[] MaxEraseCnt = new ulong[56];
        public static ulong[] AvgEraseCnt = new ulong[56];
        public static ulong[] ProgramFailCnt = new ulong[56];
        public static ulong[] EraseFailCnt = new ulong[56];
        public static ulong[] FlashWriteSector = new ulong[56];
        public static ulong[] TotalSpareBlock = new ulong[56];
        public static ulong[] CurrentSpareBlock = new ulong[56];
        public static ulong[] ReadRetryCount = new ulong[56];
        /// <summary>
        /// From here the fields come in groups that share a prefix, each with its own set of
        /// counters: only the PV16E_M280 group has SSDLifeRemainingPercent and FlashUNCErrorCount,
        /// and only the PV19E_25 group has WearRangeDelta.
        /// </summary>
        public static ulong[] Almedor_HostUNCErrorCount = new ulong[56];
        public static ulong[] Almedor_AverageEraseCount = new ulong[56];
        public static ulong[] Almedor_MaxEraseCount = new ulong[56];
        public static ulong[] Almedor_TotalEarlyBadBlcokCount = new ulong[56];
        public static ulong[] Almedor_TotalLaterBadBlcokCount = new ulong[56];
        public static ulong[] Almedor_NANDWriteSector = new ulong[56];
        public static ulong[] Almedor_HostWriteSector = new ulong[56];
        public static ulong[] Almedor_DataReadRetryCount = new ulong[56];
        public static ulong[] PV19E_25_DeviceCapacity = new ulong[56];
        public static ulong[] PV19E_25_UserCapacity = new ulong[56];
        public static ulong[] PV19E_25_NandRead = new ulong[56];
        public static ulong[] PV19E_25_NandWrite = new ulong[56];
        public static ulong[] PV19E_25_NandEraseSector = new ulong[56];
        public static ulong[] PV19E_25_WearRangeDelta = new ulong[56];
        public static ulong[] PV19E_25_SSDLifeUsedPercent = new ulong[56];
        public static ulong[] PV19E_25_WPWaterMark = new ulong[56];
        public static ulong[] PV19E_25_HighestTemperature = new ulong[56];
        public static ulong[] PV19E_25_ReadFailCount = new ulong[56];
        public static ulong[] PV19E_25_DataE3DError = new ulong[56];
        public static ulong[] PV19E_25_PhyErrorCount = new ulong[56];
        public static ulong[] PV19E_25_TotalBadBlockCount = new ulong[56];
        public static ulong[] PV19E_25_TotalEarlyBlockCount = new ulong[56];
        public static ulong[] PV19E_25_TotalLaterBlockCount = new ulong[56];
        public static ulong[] PV19E_25_ReadFailCount2 = new ulong[56];
        public static ulong[] PV19E_25_ProgramFailCount = new ulong[56];
        public static ulong[] PV19E_25_EraseFailureCount = new ulong[56];
        public static ulong[] PV19E_25_SystemTableCopyCount = new ulong[56];
        public static ulong[] PV19E_25_ReadMoveTableCount = new ulong[56];
        public static ulong[] PV19E_25_DataReadRetryCount = new ulong[56];
        public static ulong[] PV19E_25_RAIDECCRetryCount = new ulong[56];
        public static ulong[] PV19E_25_RAIDECCFailCount = new ulong[56];
        public static ulong[] PV19E_25_TotalEraseCount = new ulong[56];
        public static ulong[] PV19E_25_MaxEraseCount = new ulong[56];
        public static ulong[] PV19E_25_AverageEraseCount = new ulong[56];
        public static ulong[] PV16E_M280_DeviceCapacity = new ulong[56];
        public static ulong[] PV16E_M280_UserCapacity = new ulong[56];
        public static ulong[] PV16E_M280_NandRead = new ulong[56];
        public static ulong[] PV16E_M280_NandWrite = new ulong[56];
        public static ulong[] PV16E_M280_NandEraseSector = new ulong[56];
        public static ulong[] PV16E_M280_SSDLifeRemainingPercent = new ulong[56];
        public static ulong[] PV16E_M280_SSDLifeUsedPercent = new ulong[56];
        public static ulong[] PV16E_M280_WPWaterMark = new ulong[56];
        public static ulong[] PV16E_M280_HighestTemperature = new ulong[56];
        public static ulong[] PV16E_M280_FlashUNCErrorCount = new ulong[56];
        public static ulong[] PV16E_M280_DataE3DError = new ulong[56];
        public static ulong[] PV16E_M280_PhyErrorCount = new ulong[56];
        public static ulong[] PV16E_M280_TotalBadBlockCount = new ulong[56];
        public static ulong[] PV16E_M280_TotalEarlyBlockCount = new ulong[56];
        public static ulong[] PV16E_M280_TotalLaterBlockCount = new ulong[56];
        public static ulong[] PV16E_M280_ReadFailCount = new ulong[56];
        public static ulong[] PV16E_M280_ProgramFailCount = new ulong[56];
        public static ulong[] PV16E_M280_EraseFailureCount = new ulong[56];
        public static ulong[] PV16E_M280_SystemTableCopyCount = new ulong[56];
        public static ulong[] PV16E_M280_ReadMoveTableCount = new ulong[56];
        public static ulong[] PV16E_M280_DataReadRetryCount = new ulong[56];
        public static ulong[] PV16E_M280_RAIDECCRetryCount = new ulong[56];
        public static ulong[] PV16E_M280_RAIDECCFailCount = new ulong[56];
        public static ulong[] PV16E_M280_TotalEraseCount = new ulong[56];
        public static ulong[] PV16E_M280_MaxEraseCount = new ulong[56];
        public static ulong[] PV16E_M280_AverageEraseCount = new ulong[56];
        public static ulong[] X2_DeviceCapacity = new ulong[56];
        public static ulong[] X2_UserCapacity = new ulong[56];
        public static ulong[] X2_NandRead = new ulong[56];
        public static ulong[] X2_NandWrite = new ulong[56];
        public static ulong[] X2_NandEraseSector = new ulong[56];
        public static ulong[] X2_SSDLifeRemainingPercentD3 = new ulong[56];
        public static ulong[] X2_SSDLifeUsedPercentD3 = new ulong[56];
        public static ulong[] X2_WPWaterMark = new ulong[56];
        public static ulong[] X2_HighestTemperature = new ulong[56];
        public static ulong[] X2_ReadFailCount = new ulong[56];
        public static ulong[] X2_DataE3DError = new ulong[56];
        public static ulong[] X2_PhyErrorCount = new ulong[56];
        public static ulong[] X2_TotalBadBlockCount = new ulong[56];
        public static ulong[] X2_TotalEarlyBadBlockCount = new ulong[56];
        public static ulong[] X2_TotalLaterBadBlockCount = new ulong[56];
        public static ulong[] X2_ReadFailCount2 = new ulong[56];
        public static ulong[] X2_ProgramFailCount = new ulong[56];
        public static ulong[] X2_EraseFailureCount = new ulong[56];
        public static ulong[] X2_SystemTableCopyCount = new ulong[56];
        public static ulong[] X2_ReadMoveTableCount = new ulong[56];
        public static ulong[] X2_DataReadRetryCount = new ulong[56];
        public static ulong[] X2_RAIDECCRetryCount = new ulong[56];
        public static ulong[] X2_RAIDECCFailCount = new ulong[56];
        public static ulong[] X2_TotalEraseCount = new ulong[56];
        public static ulong[] X2_D2_D3_MaxEraseCount = new ulong[56];
        public static ulong[] X2_D2_D3_AverageEraseCount = new ulong[56];
    }

    /// <summary>
    /// Second sizes match the SizeConst of the same arrays in CORE_ANALYZER_WORKLOAD2: 2, 2, 4, 8,
    /// 8 and 4 for the first six, 6 for idle time and JEDEC, and 168 for the others. LogVersion
    /// exists only in CORE_ANALYZER_WORKLOAD, not in the second struct.
    /// </summary>
    public static class CoreAnalyzerWorkload
    {
        public static int[] LogVersion = new int[56];
        /// <summary>
        /// WindowCoreAnalyzerWorkload.ShowPieChart reads column 0 as the Read slice and column 1 as
        /// the Write slice.
        /// </summary>
        public static ulong[,] gTotalCmdSumSum = new ulong[56, 2];
        public static ulong[,] gTotalSectorSum = new ulong[56, 2];
        public static ulong[,] gTotalSeqRandCmdSum = new ulong[56, 4];
        public static ulong[,] gReadLensSum = new ulong[56, 8];
        public static ulong[,] gWriteLensSum = new ulong[56, 8];
        public static ulong[,] gAligment4kSum = new ulong[56, 4];
        public static ulong[,] gStandbySum = new ulong[56, 168];
        public static ulong[,] gFlushcacheSum = new ulong[56, 168];
        public static ulong[,] gTRIMSum = new ulong[56, 168];
        public static ulong[,] gTotalErasedBlkSum = new ulong[56, 168];
        public static ulong[,] gTotalAVEBlkSum = new ulong[56, 168];
        public static ulong[,] gTotalPWcycleSum = new ulong[56, 168];
        public static ulong[,] gTotalIdleTimeSum = new ulong[56, 6];
        public static ulong[,] gThermalhistroy = new ulong[56, 168];
        public static ulong[,] gJEDECSum = new ulong[56, 6];
        public static ulong[,] gTimeStepSum = new ulong[56, 168];
    }

    /// <summary>
    /// Program-wide settings rather than per-drive values; only ToolName starts with a value, and
    /// the rest start as null, 0 or false.
    /// </summary>
    public static class SettingLog
    {
        public static string ToolName = "SSDWidget";
        public static string Language;
        public static string IP;
        public static int Port;
        public static string UserName;
        public static string Password;
        public static string Platform;
        public static string Group;
        public static string LogPath;
        public static int CheckStatusTime;
        public static bool isFirstStartup;
        public static bool isStartup;
        public static bool isMinimize;
        public static bool isConnect;
        public static bool isCheckStatus;
        public static bool isAutoSave;
        public static bool isTimerRunning;
    }
}
