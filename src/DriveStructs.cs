/*
 * Declares the fixed layouts that native results are copied into, so field order, types and array
 * lengths decide every byte offset. Sequential layout keeps declaration order with the default
 * packing of 8, so each ulong starts on an 8-byte boundary and padding follows an odd run of ints.
 * Every ByValArray is embedded inline, making its SizeConst part of the struct's size. DRIVE_INFO
 * nests thirty SMART_LOG entries and one NVME_SMART_INFO inline, and the classes in DriveLogs.cs
 * keep the same values per drive.
 */
using System.Runtime.InteropServices;

namespace SSDWidget
{
    // Results of SSDWidgetFunc.dll, copied out with Marshal.PtrToStructure. The device stand-in
    // (stubs/SSDWidgetFunc/SSDWidgetFunc.c) mirrors each struct field for field: change both together.

    [StructLayout(LayoutKind.Sequential)]
    public struct SMART_LOG
    {
        /// <summary>
        /// The int and the 32 bytes end at offset 36, so 4 padding bytes put rawdata at 40 and each
        /// entry takes 48 bytes.
        /// </summary>
        public int id;
        /// <summary>
        /// These are raw bytes, not text; turning them into a string is up to the code that reads
        /// them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] attribute;
        public ulong rawdata;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NVME_SMART_INFO
    {
        public ulong CriticalWarning;
        public ulong CompositeTemperture;
        public int AvailableSpare;
        public int AvailableSpareThreshold;
        public int PercentageUsed;
        public int FlashType;
        public int SSDProtectMode;
        /// <summary>
        /// The two ulongs take 16 bytes and the five ints 20 more, ending at 36, so DataUnitsRead
        /// starts after 4 padding bytes at offset 40.
        /// </summary>
        public ulong DataUnitsRead;
        public ulong DataUnitsWritten;
        public ulong HostReadCommand;
        public ulong HostWriteCommand;
        public ulong ControllerBusyTime;
        public ulong PowerCycle;
        public ulong PowerOnHours;
        public ulong UnsafeShutdown;
        public ulong MediaAndDataIntegrityErr;
        public ulong NumberOfErrInfoLogEntries;
        public ulong WarningCompositeTemperatureTime;
        public ulong CriticalCompositeTemperatureTime;
        public ulong TemperatureSensor1;
        public ulong TemperatureSensor2;
        public ulong TemperatureSensor3;
        public ulong TemperatureSensor4;
        public ulong TemperatureSensor5;
        public ulong TemperatureSensor6;
        public ulong TemperatureSensor7;
        public ulong TemperatureSensor8;
        /// <summary>
        /// The twenty ulongs from DataUnitsRead end at offset 200; the 32- and 16-byte arrays then
        /// end at 248, a multiple of 8, so PECycle follows without padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ControllerModel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] SMARTVer;
        public ulong PECycle;
        public ulong ECCFailCnt;
        public ulong PHYErrCnt;
        public ulong CRCErrCnt;
        public ulong TotalEBBCnt;
        public ulong TotalLBBCnt;
        public ulong MaxEraseCnt;
        public ulong AvgEraseCnt;
        public ulong ProgramFailCnt;
        public ulong EraseFailCnt;
        public ulong FlashWriteSector;
        public ulong TotalSpareBlock;
        public ulong CurrentSpareBlock;
        public ulong ReadRetryCount;
        /// <summary>
        /// The prefixed groups that follow must keep exactly this order and count, and
        /// NVME_SMART_LOG has a per-drive array for each of them.
        /// </summary>
        public ulong Almedor_HostUNCErrorCount;
        public ulong Almedor_AverageEraseCount;
        public ulong Almedor_MaxEraseCount;
        public ulong Almedor_TotalEarlyBadBlcokCount;
        public ulong Almedor_TotalLaterBadBlcokCount;
        public ulong Almedor_NANDWriteSector;
        public ulong Almedor_HostWriteSector;
        public ulong Almedor_DataReadRetryCount;
        public ulong PV19E_25_DeviceCapacity;
        public ulong PV19E_25_UserCapacity;
        public ulong PV19E_25_NandRead;
        public ulong PV19E_25_NandWrite;
        public ulong PV19E_25_NandEraseSector;
        public ulong PV19E_25_WearRangeDelta;
        public ulong PV19E_25_SSDLifeUsedPercent;
        public ulong PV19E_25_WPWaterMark;
        public ulong PV19E_25_HighestTemperature;
        public ulong PV19E_25_ReadFailCount;
        public ulong PV19E_25_DataE3DError;
        public ulong PV19E_25_PhyErrorCount;
        public ulong PV19E_25_TotalBadBlockCount;
        public ulong PV19E_25_TotalEarlyBlockCount;
        public ulong PV19E_25_TotalLaterBlockCount;
        public ulong PV19E_25_ReadFailCount2;
        public ulong PV19E_25_ProgramFailCount;
        public ulong PV19E_25_EraseFailureCount;
        public ulong PV19E_25_SystemTableCopyCount;
        public ulong PV19E_25_ReadMoveTableCount;
        public ulong PV19E_25_DataReadRetryCount;
        public ulong PV19E_25_RAIDECCRetryCount;
        public ulong PV19E_25_RAIDECCFailCount;
        public ulong PV19E_25_TotalEraseCount;
        public ulong PV19E_25_MaxEraseCount;
        public ulong PV19E_25_AverageEraseCount;
        public ulong PV16E_M280_DeviceCapacity;
        public ulong PV16E_M280_UserCapacity;
        public ulong PV16E_M280_NandRead;
        public ulong PV16E_M280_NandWrite;
        public ulong PV16E_M280_NandEraseSector;
        public ulong PV16E_M280_SSDLifeRemainingPercent;
        public ulong PV16E_M280_SSDLifeUsedPercent;
        public ulong PV16E_M280_WPWaterMark;
        public ulong PV16E_M280_HighestTemperature;
        public ulong PV16E_M280_FlashUNCErrorCount;
        public ulong PV16E_M280_DataE3DError;
        public ulong PV16E_M280_PhyErrorCount;
        public ulong PV16E_M280_TotalBadBlockCount;
        public ulong PV16E_M280_TotalEarlyBlockCount;
        public ulong PV16E_M280_TotalLaterBlockCount;
        public ulong PV16E_M280_ReadFailCount;
        public ulong PV16E_M280_ProgramFailCount;
        public ulong PV16E_M280_EraseFailureCount;
        public ulong PV16E_M280_SystemTableCopyCount;
        public ulong PV16E_M280_ReadMoveTableCount;
        public ulong PV16E_M280_DataReadRetryCount;
        public ulong PV16E_M280_RAIDECCRetryCount;
        public ulong PV16E_M280_RAIDECCFailCount;
        public ulong PV16E_M280_TotalEraseCount;
        public ulong PV16E_M280_MaxEraseCount;
        public ulong PV16E_M280_AverageEraseCount;
        public ulong X2_DeviceCapacity;
        public ulong X2_UserCapacity;
        public ulong X2_NandRead;
        public ulong X2_NandWrite;
        public ulong X2_NandEraseSector;
        public ulong X2_SSDLifeRemainingPercentD3;
        public ulong X2_SSDLifeUsedPercentD3;
        public ulong X2_WPWaterMark;
        public ulong X2_HighestTemperature;
        public ulong X2_ReadFailCount;
        public ulong X2_DataE3DError;
        public ulong X2_PhyErrorCount;
        public ulong X2_TotalBadBlockCount;
        public ulong X2_TotalEarlyBadBlockCount;
        public ulong X2_TotalLaterBadBlockCount;
        public ulong X2_ReadFailCount2;
        public ulong X2_ProgramFailCount;
        public ulong X2_EraseFailureCount;
        public ulong X2_SystemTableCopyCount;
        public ulong X2_ReadMoveTableCount;
        public ulong X2_DataReadRetryCount;
        public ulong X2_RAIDECCRetryCount;
        public ulong X2_RAIDECCFailCount;
        public ulong X2_TotalEraseCount;
        public ulong X2_D2_D3_MaxEraseCount;
        public ulong X2_D2_D3_AverageEraseCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DRIVE_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] ModelName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Firmware;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Feature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] smartVer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SATASpeed;
        /// <summary>
        /// The six byte arrays end at offset 288 and these eleven ints at 332, so 4 padding bytes
        /// come before AverageEraseCount at 336.
        /// </summary>
        public int phyno;
        /// <summary>
        /// Values 8 and 17 are named RAID and NVMe by CaltenoApiIoctl.BusType.
        /// </summary>
        public int busType;
        public int Sol;
        public int PECycle;
        public int FlashType;
        public int Temperature;
        public int LifetimeLeft;
        public int scsiCmdSupportType;
        public int FormFactor;
        public int CoreSnapshotVersion;
        public int DriveLetterCnt;
        public ulong AverageEraseCount;
        public ulong MaximumEraseCount;
        public ulong TotalSectorWrite;
        public ulong TotalLaterBadCount;
        public ulong BadBlockThreshold;
        public ulong FreeBlockThreshold;
        public ulong CurrentFreeBlock;
        public ulong SSDProtectMode;
        public ulong PowerOnHours;
        public ulong VoltageValue;
        public ulong Capacity;
        public ulong TBW;
        /// <summary>
        /// One byte per letter for eight partitions, while DriveInfoLog.DriveLetter keeps chars, so
        /// each byte needs converting to char.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] DriveLetter;
        /// <summary>
        /// Eight ulongs each for free and total size, 64 bytes apiece, so PartiTot ends at offset
        /// 568.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] PartiFree;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] PartiTot;
        /// <summary>
        /// Each bool marshals by default as a 4-byte Win32 BOOL, so these eleven take 44 bytes and
        /// the native side must use 4-byte fields; any nonzero value reads as true.
        /// </summary>
        public bool isPartStartOffset4KAlignment;
        public bool isCryptoScrambleSupport;
        public bool isWriteProtctSupport;
        public bool isCoresnapshotSupport;
        public bool isDeviceSelfTestSupport;
        public bool isSecureEraseSupport;
        public bool isCoreAnalyzerSupport;
        public bool isVoltageDetectionSupport;
        public bool isRTCSupport;
        public bool isHealthStatusSupport;
        public bool isLifetimeSupport;
        /// <summary>
        /// The bools end at 612, so 4 padding bytes put this array at 616; its thirty 48-byte
        /// SMART_LOG entries take 1440 bytes and end at 2056.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public SMART_LOG[] smart;
        /// <summary>
        /// Embedded whole rather than as a pointer, so its fields continue in the same buffer.
        /// </summary>
        public NVME_SMART_INFO nvme_smart;
    }

    /// <summary>
    /// Three ints, 12 bytes with no padding; HealthStatusLog keeps the same three per drive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HEALTH_STATUS
    {
        public int percentage;
        public int status;
        public int WarningType;
    }

    /// <summary>
    /// Three ints, 12 bytes, copied per drive into LifetimeStatusLog's arrays of the same names.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LIFETIME_STATUS
    {
        public int lifetime;
        public int percentage;
        public int overlifetime;
    }

    /// <summary>
    /// Four ulongs, 32 bytes, matching WorkloadStatusLog's arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WORKLOAD_STATUS
    {
        public ulong Today;
        public ulong Daily;
        public ulong Week;
        public ulong Total;
    }

    /// <summary>
    /// LogVersion takes 4 bytes and 4 padding bytes follow, so the first ulong array starts at
    /// offset 8; the six arrays hold 28 ulongs, 224 bytes, for 232 in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_WORKLOAD
    {
        public int LogVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalCmdSumSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalSectorSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gTotalSeqRandCmdSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gReadLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gWriteLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gAligment4kSum;
    }

    /// <summary>
    /// Starts with the same six arrays but without LogVersion, so they sit at offset 0 rather than
    /// 8 and the two structs cannot be read through each other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_WORKLOAD2
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalCmdSumSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] gTotalSectorSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gTotalSeqRandCmdSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gReadLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ulong[] gWriteLensSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] gAligment4kSum;
        /// <summary>
        /// Each 168-element array adds 1344 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gStandbySum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gFlushcacheSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTRIMSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalErasedBlkSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalAVEBlkSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTotalPWcycleSum;
        /// <summary>
        /// The six-element arrays for idle time and JEDEC sit between the 168-element ones, and
        /// this order must match the native side exactly.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ulong[] gTotalIdleTimeSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gThermalhistroy;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ulong[] gJEDECSum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
        public ulong[] gTimeStepSum;
    }

    /// <summary>
    /// Two ints, 8 bytes, the same types as DriveInfoLog.PartitionNumber and PartitionOffsetAddr.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TRIM_PARAM
    {
        public int PartitionNumber;
        public int PartitionOffsetAddr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CORE_ANALYZER_INFO
    {
    }
}
