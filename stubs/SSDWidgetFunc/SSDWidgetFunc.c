/*
 * Stand-in for SSDWidgetFunc.dll, the maker's native device library (SSD access through the OS),
 * which can't be had. It exports only the entry points SSDWidget calls on a job's path, with the
 * signatures of its DllImports, and simulates the drives described in SSDWidgetFunc.txt beside
 * this library (one [drive] block a drive, documented at the top of the sample; no file, no drive).
 * Every result is computed from the caller's inputs and the drive's block.
 *
 * Windows: gcc -shared -o SSDWidgetFunc.dll SSDWidgetFunc.c
 *          (32-bit: add -Wl,--kill-at so the stdcall names are exported undecorated)
 * Check here: gcc -shared -fPIC -Wall -Wextra -o SSDWidgetFunc.so SSDWidgetFunc.c
 */
#ifndef _WIN32
#define _GNU_SOURCE
#endif
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <time.h>

#ifdef _WIN32
#include <windows.h>
#define API __declspec(dllexport)
#define CALL __stdcall
#define CDECL __cdecl
#define PATH_SEP '\\'
#else
#include <dlfcn.h>
#define API __attribute__((visibility("default")))
#define CALL
#define CDECL
#define PATH_SEP '/'
#endif

/*
 * The result structs, mirrored field for field from src/DriveStructs.cs (same order, types and
 * array lengths): change both together. A C# bool is a 4-byte BOOL, here int32_t.
 */
typedef struct {
    int32_t id;
    char attribute[32];
    uint64_t rawdata;
} SMART_LOG;

typedef struct {
    uint64_t CriticalWarning;
    uint64_t CompositeTemperture;
    int32_t AvailableSpare;
    int32_t AvailableSpareThreshold;
    int32_t PercentageUsed;
    int32_t FlashType;
    int32_t SSDProtectMode;
    uint64_t DataUnitsRead;
    uint64_t DataUnitsWritten;
    uint64_t HostReadCommand;
    uint64_t HostWriteCommand;
    uint64_t ControllerBusyTime;
    uint64_t PowerCycle;
    uint64_t PowerOnHours;
    uint64_t UnsafeShutdown;
    uint64_t MediaAndDataIntegrityErr;
    uint64_t NumberOfErrInfoLogEntries;
    uint64_t WarningCompositeTemperatureTime;
    uint64_t CriticalCompositeTemperatureTime;
    uint64_t TemperatureSensor1;
    uint64_t TemperatureSensor2;
    uint64_t TemperatureSensor3;
    uint64_t TemperatureSensor4;
    uint64_t TemperatureSensor5;
    uint64_t TemperatureSensor6;
    uint64_t TemperatureSensor7;
    uint64_t TemperatureSensor8;
    char ControllerModel[32];
    char SMARTVer[16];
    uint64_t PECycle;
    uint64_t ECCFailCnt;
    uint64_t PHYErrCnt;
    uint64_t CRCErrCnt;
    uint64_t TotalEBBCnt;
    uint64_t TotalLBBCnt;
    uint64_t MaxEraseCnt;
    uint64_t AvgEraseCnt;
    uint64_t ProgramFailCnt;
    uint64_t EraseFailCnt;
    uint64_t FlashWriteSector;
    uint64_t TotalSpareBlock;
    uint64_t CurrentSpareBlock;
    uint64_t ReadRetryCount;
    uint64_t Almedor_HostUNCErrorCount;
    uint64_t Almedor_AverageEraseCount;
    uint64_t Almedor_MaxEraseCount;
    uint64_t Almedor_TotalEarlyBadBlcokCount;
    uint64_t Almedor_TotalLaterBadBlcokCount;
    uint64_t Almedor_NANDWriteSector;
    uint64_t Almedor_HostWriteSector;
    uint64_t Almedor_DataReadRetryCount;
    uint64_t PV19E_25_DeviceCapacity;
    uint64_t PV19E_25_UserCapacity;
    uint64_t PV19E_25_NandRead;
    uint64_t PV19E_25_NandWrite;
    uint64_t PV19E_25_NandEraseSector;
    uint64_t PV19E_25_WearRangeDelta;
    uint64_t PV19E_25_SSDLifeUsedPercent;
    uint64_t PV19E_25_WPWaterMark;
    uint64_t PV19E_25_HighestTemperature;
    uint64_t PV19E_25_ReadFailCount;
    uint64_t PV19E_25_DataE3DError;
    uint64_t PV19E_25_PhyErrorCount;
    uint64_t PV19E_25_TotalBadBlockCount;
    uint64_t PV19E_25_TotalEarlyBlockCount;
    uint64_t PV19E_25_TotalLaterBlockCount;
    uint64_t PV19E_25_ReadFailCount2;
    uint64_t PV19E_25_ProgramFailCount;
    uint64_t PV19E_25_EraseFailureCount;
    uint64_t PV19E_25_SystemTableCopyCount;
    uint64_t PV19E_25_ReadMoveTableCount;
    uint64_t PV19E_25_DataReadRetryCount;
    uint64_t PV19E_25_RAIDECCRetryCount;
    uint64_t PV19E_25_RAIDECCFailCount;
    uint64_t PV19E_25_TotalEraseCount;
    uint64_t PV19E_25_MaxEraseCount;
    uint64_t PV19E_25_AverageEraseCount;
    uint64_t PV16E_M280_DeviceCapacity;
    uint64_t PV16E_M280_UserCapacity;
    uint64_t PV16E_M280_NandRead;
    uint64_t PV16E_M280_NandWrite;
    uint64_t PV16E_M280_NandEraseSector;
    uint64_t PV16E_M280_SSDLifeRemainingPercent;
    uint64_t PV16E_M280_SSDLifeUsedPercent;
    uint64_t PV16E_M280_WPWaterMark;
    uint64_t PV16E_M280_HighestTemperature;
    uint64_t PV16E_M280_FlashUNCErrorCount;
    uint64_t PV16E_M280_DataE3DError;
    uint64_t PV16E_M280_PhyErrorCount;
    uint64_t PV16E_M280_TotalBadBlockCount;
    uint64_t PV16E_M280_TotalEarlyBlockCount;
    uint64_t PV16E_M280_TotalLaterBlockCount;
    uint64_t PV16E_M280_ReadFailCount;
    uint64_t PV16E_M280_ProgramFailCount;
    uint64_t PV16E_M280_EraseFailureCount;
    uint64_t PV16E_M280_SystemTableCopyCount;
    uint64_t PV16E_M280_ReadMoveTableCount;
    uint64_t PV16E_M280_DataReadRetryCount;
    uint64_t PV16E_M280_RAIDECCRetryCount;
    uint64_t PV16E_M280_RAIDECCFailCount;
    uint64_t PV16E_M280_TotalEraseCount;
    uint64_t PV16E_M280_MaxEraseCount;
    uint64_t PV16E_M280_AverageEraseCount;
    uint64_t X2_DeviceCapacity;
    uint64_t X2_UserCapacity;
    uint64_t X2_NandRead;
    uint64_t X2_NandWrite;
    uint64_t X2_NandEraseSector;
    uint64_t X2_SSDLifeRemainingPercentD3;
    uint64_t X2_SSDLifeUsedPercentD3;
    uint64_t X2_WPWaterMark;
    uint64_t X2_HighestTemperature;
    uint64_t X2_ReadFailCount;
    uint64_t X2_DataE3DError;
    uint64_t X2_PhyErrorCount;
    uint64_t X2_TotalBadBlockCount;
    uint64_t X2_TotalEarlyBadBlockCount;
    uint64_t X2_TotalLaterBadBlockCount;
    uint64_t X2_ReadFailCount2;
    uint64_t X2_ProgramFailCount;
    uint64_t X2_EraseFailureCount;
    uint64_t X2_SystemTableCopyCount;
    uint64_t X2_ReadMoveTableCount;
    uint64_t X2_DataReadRetryCount;
    uint64_t X2_RAIDECCRetryCount;
    uint64_t X2_RAIDECCFailCount;
    uint64_t X2_TotalEraseCount;
    uint64_t X2_D2_D3_MaxEraseCount;
    uint64_t X2_D2_D3_AverageEraseCount;
} NVME_SMART_INFO;

typedef struct {
    char ModelName[64];
    char Firmware[16];
    char SerialNumber[32];
    char Feature[128];
    char smartVer[16];
    char SATASpeed[32];
    int32_t phyno;
    int32_t busType;
    int32_t Sol;
    int32_t PECycle;
    int32_t FlashType;
    int32_t Temperature;
    int32_t LifetimeLeft;
    int32_t scsiCmdSupportType;
    int32_t FormFactor;
    int32_t CoreSnapshotVersion;
    int32_t DriveLetterCnt;
    uint64_t AverageEraseCount;
    uint64_t MaximumEraseCount;
    uint64_t TotalSectorWrite;
    uint64_t TotalLaterBadCount;
    uint64_t BadBlockThreshold;
    uint64_t FreeBlockThreshold;
    uint64_t CurrentFreeBlock;
    uint64_t SSDProtectMode;
    uint64_t PowerOnHours;
    uint64_t VoltageValue;
    uint64_t Capacity;
    uint64_t TBW;
    char DriveLetter[8];
    uint64_t PartiFree[8];
    uint64_t PartiTot[8];
    int32_t isPartStartOffset4KAlignment;
    int32_t isCryptoScrambleSupport;
    int32_t isWriteProtctSupport;
    int32_t isCoresnapshotSupport;
    int32_t isDeviceSelfTestSupport;
    int32_t isSecureEraseSupport;
    int32_t isCoreAnalyzerSupport;
    int32_t isVoltageDetectionSupport;
    int32_t isRTCSupport;
    int32_t isHealthStatusSupport;
    int32_t isLifetimeSupport;
    SMART_LOG smart[30];
    NVME_SMART_INFO nvme_smart;
} DRIVE_INFO;

typedef struct {
    int32_t percentage;
    int32_t status;
    int32_t WarningType;
} HEALTH_STATUS;

typedef struct {
    int32_t lifetime;
    int32_t percentage;
    int32_t overlifetime;
} LIFETIME_STATUS;

typedef struct {
    uint64_t Today;
    uint64_t Daily;
    uint64_t Week;
    uint64_t Total;
} WORKLOAD_STATUS;

typedef struct {
    int32_t LogVersion;
    uint64_t gTotalCmdSumSum[2];
    uint64_t gTotalSectorSum[2];
    uint64_t gTotalSeqRandCmdSum[4];
    uint64_t gReadLensSum[8];
    uint64_t gWriteLensSum[8];
    uint64_t gAligment4kSum[4];
} CORE_ANALYZER_WORKLOAD;

typedef struct {
    uint64_t gTotalCmdSumSum[2];
    uint64_t gTotalSectorSum[2];
    uint64_t gTotalSeqRandCmdSum[4];
    uint64_t gReadLensSum[8];
    uint64_t gWriteLensSum[8];
    uint64_t gAligment4kSum[4];
    uint64_t gStandbySum[168];
    uint64_t gFlushcacheSum[168];
    uint64_t gTRIMSum[168];
    uint64_t gTotalErasedBlkSum[168];
    uint64_t gTotalAVEBlkSum[168];
    uint64_t gTotalPWcycleSum[168];
    uint64_t gTotalIdleTimeSum[6];
    uint64_t gThermalhistroy[168];
    uint64_t gJEDECSum[6];
    uint64_t gTimeStepSum[168];
} CORE_ANALYZER_WORKLOAD2;


#define MAX_DRIVES 16
#define BUS_RAID 8
#define BUS_SATA 11
#define BUS_NVME 17

typedef struct {
    DRIVE_INFO info;
    int csmi_port, csmi_phy;          /* -1 when the drive is attached directly */
    int log_version;                  /* CoreAnalyzer log version */
    uint64_t read_commands, write_commands, read_sectors, write_sectors;
    int has_backup;
    int backup[6];                    /* seconds, minutes, hours, day, month, year - 2000 */
    int rtc[7];                       /* what RTC_SetTime last stored */
} SIM_DRIVE;

static SIM_DRIVE drives[MAX_DRIVES];
static int drive_count;
static int csmi_selected = -1;

static DRIVE_INFO no_drive;
static HEALTH_STATUS health;
static LIFETIME_STATUS lifetime;
static WORKLOAD_STATUS workload;
static CORE_ANALYZER_WORKLOAD core_analyzer;
static CORE_ANALYZER_WORKLOAD2 core_analyzer2;

/* The folder this library was loaded from, with a trailing separator. */
static void module_dir(char *buf, size_t size)
{
    char *sep;
    buf[0] = '\0';
#ifdef _WIN32
    HMODULE module;
    if (GetModuleHandleExA(GET_MODULE_HANDLE_EX_FLAG_FROM_ADDRESS | GET_MODULE_HANDLE_EX_FLAG_UNCHANGED_REFCOUNT,
                           (LPCSTR)(void *)&module_dir, &module))
        GetModuleFileNameA(module, buf, (DWORD)size);
#else
    Dl_info info;
    if (dladdr((void *)&module_dir, &info) && info.dli_fname)
        snprintf(buf, size, "%s", info.dli_fname);
#endif
    sep = strrchr(buf, PATH_SEP);
    if (sep)
        sep[1] = '\0';
    else
        buf[0] = '\0';
}

static void copy_text(char *dst, size_t size, const char *src)
{
    snprintf(dst, size, "%s", src);
}

static int has_word(const char *list, const char *word)
{
    char buf[512], *tok;
    copy_text(buf, sizeof buf, list);
    for (tok = strtok(buf, ", "); tok; tok = strtok(NULL, ", "))
        if (strcmp(tok, word) == 0)
            return 1;
    return 0;
}

static void set_key(SIM_DRIVE *d, const char *key, char *value)
{
    DRIVE_INFO *di = &d->info;
    NVME_SMART_INFO *nv = &di->nvme_smart;
    uint64_t n = strtoull(value, NULL, 0);

    if (!strcmp(key, "model")) copy_text(di->ModelName, sizeof di->ModelName, value);
    else if (!strcmp(key, "firmware")) copy_text(di->Firmware, sizeof di->Firmware, value);
    else if (!strcmp(key, "serial")) copy_text(di->SerialNumber, sizeof di->SerialNumber, value);
    else if (!strcmp(key, "features")) copy_text(di->Feature, sizeof di->Feature, value);
    else if (!strcmp(key, "smart_version")) { copy_text(di->smartVer, sizeof di->smartVer, value); copy_text(nv->SMARTVer, sizeof nv->SMARTVer, value); }
    else if (!strcmp(key, "speed")) copy_text(di->SATASpeed, sizeof di->SATASpeed, value);
    else if (!strcmp(key, "controller")) copy_text(nv->ControllerModel, sizeof nv->ControllerModel, value);
    else if (!strcmp(key, "bus")) di->busType = !strcmp(value, "nvme") ? BUS_NVME : !strcmp(value, "raid") ? BUS_RAID : BUS_SATA;
    else if (!strcmp(key, "phyno")) di->phyno = atoi(value);
    else if (!strcmp(key, "csmi_port")) d->csmi_port = atoi(value);
    else if (!strcmp(key, "csmi_phy")) d->csmi_phy = atoi(value);
    else if (!strcmp(key, "solution")) di->Sol = atoi(value);
    else if (!strcmp(key, "pe_cycle")) { di->PECycle = (int32_t)n; nv->PECycle = n; }
    else if (!strcmp(key, "flash_type")) { di->FlashType = (int32_t)n; nv->FlashType = (int32_t)n; }
    else if (!strcmp(key, "temperature")) di->Temperature = atoi(value);
    else if (!strcmp(key, "lifetime_left")) di->LifetimeLeft = (int32_t)n;
    else if (!strcmp(key, "scsi_cmd_type")) di->scsiCmdSupportType = (int32_t)n;
    else if (!strcmp(key, "form_factor")) di->FormFactor = (int32_t)n;
    else if (!strcmp(key, "coresnapshot_version")) di->CoreSnapshotVersion = (int32_t)n;
    else if (!strcmp(key, "avg_erase")) { di->AverageEraseCount = n; nv->AvgEraseCnt = n; }
    else if (!strcmp(key, "max_erase")) { di->MaximumEraseCount = n; nv->MaxEraseCnt = n; }
    else if (!strcmp(key, "sectors_written")) di->TotalSectorWrite = n;
    else if (!strcmp(key, "later_bad")) { di->TotalLaterBadCount = n; nv->TotalLBBCnt = n; }
    else if (!strcmp(key, "bad_threshold")) di->BadBlockThreshold = n;
    else if (!strcmp(key, "free_blocks")) di->CurrentFreeBlock = n;
    else if (!strcmp(key, "free_threshold")) di->FreeBlockThreshold = n;
    else if (!strcmp(key, "protect_mode")) { di->SSDProtectMode = n; nv->SSDProtectMode = (int32_t)n; }
    else if (!strcmp(key, "power_on_hours")) { di->PowerOnHours = n; nv->PowerOnHours = n; }
    else if (!strcmp(key, "voltage_mv")) di->VoltageValue = n;
    else if (!strcmp(key, "capacity")) di->Capacity = n;
    else if (!strcmp(key, "tbw")) di->TBW = n;
    else if (!strcmp(key, "available_spare")) nv->AvailableSpare = (int32_t)n;
    else if (!strcmp(key, "spare_threshold")) nv->AvailableSpareThreshold = (int32_t)n;
    else if (!strcmp(key, "percentage_used")) nv->PercentageUsed = (int32_t)n;
    else if (!strcmp(key, "critical_warning")) nv->CriticalWarning = n;
    else if (!strcmp(key, "data_units_read")) nv->DataUnitsRead = n;
    else if (!strcmp(key, "data_units_written")) nv->DataUnitsWritten = n;
    else if (!strcmp(key, "power_cycles")) nv->PowerCycle = n;
    else if (!strcmp(key, "unsafe_shutdowns")) nv->UnsafeShutdown = n;
    else if (!strcmp(key, "media_errors")) nv->MediaAndDataIntegrityErr = n;
    else if (!strcmp(key, "log_version")) d->log_version = (int)n;
    else if (!strcmp(key, "read_commands")) d->read_commands = n;
    else if (!strcmp(key, "write_commands")) d->write_commands = n;
    else if (!strcmp(key, "read_sectors")) d->read_sectors = n;
    else if (!strcmp(key, "write_sectors")) d->write_sectors = n;
    else if (!strcmp(key, "backup")) {
        int y, mo, da, h, mi, s;
        if (sscanf(value, "%d/%d/%d %d:%d:%d", &y, &mo, &da, &h, &mi, &s) == 6) {
            int parts[6] = { s, mi, h, da, mo, y - 2000 };
            memcpy(d->backup, parts, sizeof parts);
            d->has_backup = 1;
        }
    }
    else if (!strcmp(key, "supports")) {
        di->isWriteProtctSupport = has_word(value, "write_protect");
        di->isCoresnapshotSupport = has_word(value, "coresnapshot");
        di->isDeviceSelfTestSupport = has_word(value, "self_test");
        di->isSecureEraseSupport = has_word(value, "secure_erase");
        di->isCoreAnalyzerSupport = has_word(value, "coreanalyzer");
        di->isVoltageDetectionSupport = has_word(value, "voltage");
        di->isRTCSupport = has_word(value, "rtc");
        di->isHealthStatusSupport = has_word(value, "health");
        di->isLifetimeSupport = has_word(value, "lifetime");
        di->isCryptoScrambleSupport = has_word(value, "crypto_scramble");
    }
    else if (!strcmp(key, "partition") && di->DriveLetterCnt < 8) {
        /* letter,total bytes,free bytes,4K aligned (1/0) */
        char letter;
        unsigned long long total, free_bytes;
        int aligned, k = di->DriveLetterCnt;
        if (sscanf(value, " %c , %llu , %llu , %d", &letter, &total, &free_bytes, &aligned) == 4) {
            di->DriveLetter[k] = letter;
            di->PartiTot[k] = total;
            di->PartiFree[k] = free_bytes;
            di->isPartStartOffset4KAlignment = (k == 0 || di->isPartStartOffset4KAlignment) && aligned;
            di->DriveLetterCnt++;
        }
    }
    else if (!strcmp(key, "smart")) {
        /* ID,attribute,raw value */
        int k;
        char *name = strchr(value, ','), *raw = name ? strchr(name + 1, ',') : NULL;
        for (k = 0; k < 30 && di->smart[k].id != 0; k++)
            ;
        if (raw && k < 30) {
            *name = *raw = '\0';
            di->smart[k].id = (int32_t)strtol(value, NULL, 0);
            copy_text(di->smart[k].attribute, sizeof di->smart[k].attribute, name + 1);
            di->smart[k].rawdata = strtoull(raw + 1, NULL, 0);
        }
    }
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Reads SSDWidgetFunc.txt beside this library; each scan starts from the file as it is now. */
static void load_drives(void)
{
    char path[1024], line[512];
    FILE *f;
    SIM_DRIVE *d = NULL;

    drive_count = 0;
    csmi_selected = -1;
    module_dir(path, sizeof path);
    strncat(path, "SSDWidgetFunc.txt", sizeof path - strlen(path) - 1);
    f = fopen(path, "r");
    if (!f)
        return;
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == '#' || *s == '\0')
            continue;
        if (!strcmp(s, "[drive]")) {
            d = drive_count < MAX_DRIVES ? &drives[drive_count++] : NULL;
            if (d) {
                memset(d, 0, sizeof *d);
                d->csmi_port = d->csmi_phy = -1;
                d->info.busType = BUS_SATA;
                d->info.LifetimeLeft = 0x6F;
                d->log_version = 1;
            }
            continue;
        }
        eq = strchr(s, '=');
        if (d && eq) {
            *eq = '\0';
            set_key(d, trim(s), trim(eq + 1));
        }
    }
    fclose(f);
    /* An NVMe drive reports its composite temperature in kelvin, as the NVMe log does. */
    for (int i = 0; i < drive_count; i++)
        if (drives[i].info.busType == BUS_NVME) {
            drives[i].info.Temperature += 273;
            drives[i].info.nvme_smart.CompositeTemperture = (uint64_t)drives[i].info.Temperature;
        }
}

static SIM_DRIVE *find_by_phyno(int phyno)
{
    for (int i = 0; i < drive_count; i++)
        if (drives[i].info.phyno == phyno)
            return &drives[i];
    return NULL;
}

static int list_drive(int phyno, int nvme, int *errcode, DRIVE_INFO *out)
{
    if (drive_count == 0)
        load_drives();
    for (int i = 0; i < drive_count; i++) {
        DRIVE_INFO *di = &drives[i].info;
        if (drives[i].csmi_port < 0 && di->phyno == phyno && (di->busType == BUS_NVME) == nvme) {
            *out = *di;
            *errcode = 0;
            return 1;
        }
    }
    *errcode = 2;
    return 0;
}

/* ---- Drive lists ---- */

/* A scan starts here: true when a drive sits behind a CSMI (Intel/AMD RAID) port. */
API int CALL isIntelAMDRAID(void)
{
    load_drives();
    for (int i = 0; i < drive_count; i++)
        if (drives[i].csmi_port >= 0)
            return 1;
    return 0;
}

API int CALL GetDeviceListCsmi(int scsiPort, int phyno)
{
    csmi_selected = -1;
    for (int i = 0; i < drive_count; i++)
        if (drives[i].csmi_port == scsiPort && drives[i].csmi_phy == phyno)
            csmi_selected = i;
    return csmi_selected >= 0;
}

/* Hands back the drive GetDeviceListCsmi selected (an empty one when none is). */
API int CALL GetDriveInfo(void **ptr)
{
    *ptr = csmi_selected >= 0 ? &drives[csmi_selected].info : &no_drive;
    return csmi_selected >= 0;
}

API int CALL GetDriveList(int phyno, int index, int *errcode, DRIVE_INFO *info)
{
    (void)index;
    return list_drive(phyno, 0, errcode, info);
}

API int CALL GetNVMeDriveList(int phyno, int index, int *errcode, DRIVE_INFO *info)
{
    (void)index;
    return list_drive(phyno, 1, errcode, info);
}

/* ---- Health: 1 OK, 2 warning, 3 alert ---- */

static void *health_result(int percentage, int warning, uint64_t protecmode, uint64_t avgers, int pecycle)
{
    if (protecmode == 0x03)
        warning = 3;
    if (pecycle > 0 && avgers >= (uint64_t)pecycle && warning == 0)
        warning = 4;
    health.percentage = percentage;
    health.WarningType = warning;
    if (percentage == 0 || protecmode == 0x07)
        health.status = 3;
    else if (percentage < 20 || warning != 0)
        health.status = 2;
    else
        health.status = 1;
    return &health;
}

/* Share of the margin above the threshold that is left: 100 at twice the threshold or more. */
static int margin_percent(uint64_t value, uint64_t threshold)
{
    if (threshold == 0 || value >= 2 * threshold)
        return 100;
    if (value <= threshold)
        return 0;
    return (int)(100 * (value - threshold) / threshold);
}

/* WarningType: 0 none, 1 free blocks, 2 bad blocks, 3 write protect, 4 erase count at the P/E cycle. */
API int CALL GetHealthStatus(void **ptr, int index, const char *smartVer, int sol, uint64_t currfree, uint64_t freethreshold,
                             uint64_t laterbad, uint64_t badthreshold, uint64_t avgers, uint64_t protecmode, int pecycle)
{
    int free_pct = margin_percent(currfree, freethreshold);
    int bad_pct = badthreshold == 0 ? 100 : laterbad >= badthreshold ? 0 : (int)(100 * (badthreshold - laterbad) / badthreshold);
    int warning = free_pct < 20 ? 1 : bad_pct < 20 ? 2 : 0;
    (void)index; (void)smartVer; (void)sol;
    *ptr = health_result(free_pct < bad_pct ? free_pct : bad_pct, warning, protecmode, avgers, pecycle);
    return 1;
}

API void CALL PCIeGetHealthStatus(void **ptr, int index, int AvailSpare, int AvailSpareThreshold, uint64_t protecmode, uint64_t avgers, int pecycle)
{
    int pct = AvailSpare <= AvailSpareThreshold ? 0 :
              AvailSpareThreshold >= 100 ? 100 : 100 * (AvailSpare - AvailSpareThreshold) / (100 - AvailSpareThreshold);
    (void)index;
    if (pct > 100)
        pct = 100;
    *ptr = health_result(pct, pct < 20 ? 1 : 0, protecmode, avgers, pecycle);
}

/* ---- Lifetime: percentage left and, where the wear rate is known, days left ---- */

API int CALL GetLifetimeStatus(void **ptr, int sol, const char *sn, int index, uint64_t avgers, int pecycle, uint64_t pwrhrs)
{
    (void)sol; (void)sn; (void)index;
    memset(&lifetime, 0, sizeof lifetime);
    lifetime.percentage = 100;
    if (pecycle > 0) {
        lifetime.overlifetime = avgers >= (uint64_t)pecycle;
        lifetime.percentage = lifetime.overlifetime ? 0 : (int)(100 - 100 * avgers / (uint64_t)pecycle);
        /* Days left at the erase rate so far: erase counts left x hours per erase / 24. */
        if (!lifetime.overlifetime && avgers > 0)
            lifetime.lifetime = (int)(((uint64_t)pecycle - avgers) * pwrhrs / avgers / 24);
    }
    *ptr = &lifetime;
    return 1;
}

API void CALL PCIeGetLifetimeStatus(void **ptr, int index, int percentused)
{
    (void)index;
    memset(&lifetime, 0, sizeof lifetime);
    lifetime.percentage = percentused >= 100 ? 0 : 100 - percentused;
    lifetime.overlifetime = percentused >= 100;
    *ptr = &lifetime;
}

/* ---- Workload from a history kept beside this library ---- */

/*
 * SSDWidgetFunc_<serial>.hist holds one line a day, "<day number> <sectors written>", the count
 * first seen that day. Today is what was written since today's line, Week since the oldest line of
 * the last seven days, Daily the average a day since the first line.
 */
API int CALL GetWorkloadStatus(void **ptr, const char *sn, int index, uint64_t totsec)
{
    char path[1024], name[64];
    long today = (long)(time(NULL) / 86400), day, first_day = -1;
    unsigned long long sectors, first = totsec, today_base = totsec, week_base = totsec;
    int have_today = 0, have_week = 0;
    size_t k;
    FILE *f;

    (void)index;
    for (k = 0; sn[k] && k < sizeof name - 1; k++)
        name[k] = isalnum((unsigned char)sn[k]) ? sn[k] : '_';
    name[k] = '\0';
    module_dir(path, sizeof path);
    snprintf(path + strlen(path), sizeof path - strlen(path), "SSDWidgetFunc_%s.hist", name);

    f = fopen(path, "r");
    if (f) {
        while (fscanf(f, "%ld %llu", &day, &sectors) == 2) {
            if (first_day < 0) {
                first_day = day;
                first = sectors;
            }
            if (day > today - 7 && !have_week) {
                week_base = sectors;
                have_week = 1;
            }
            if (day == today) {
                today_base = sectors;
                have_today = 1;
            }
        }
        fclose(f);
    }
    if (!have_today && (f = fopen(path, "a")) != NULL) {
        fprintf(f, "%ld %llu\n", today, (unsigned long long)totsec);
        fclose(f);
    }
    if (first_day < 0)
        first_day = today;

    workload.Total = totsec;
    workload.Today = totsec >= today_base ? totsec - today_base : 0;
    workload.Week = totsec >= week_base ? totsec - week_base : 0;
    workload.Daily = totsec >= first ? (totsec - first) / (uint64_t)(today - first_day + 1) : 0;
    *ptr = &workload;
    return 1;
}

/* ---- CoreAnalyzer: command and sector counts from the drive's block ---- */

static SIM_DRIVE *core_analyzer_drive(int phyno, uint64_t *cmd, uint64_t *sector)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    if (d) {
        cmd[0] = d->read_commands;
        cmd[1] = d->write_commands;
        sector[0] = d->read_sectors;
        sector[1] = d->write_sectors;
    }
    return d;
}

API int CALL CoreAnalyzerCalculateWorkload(int phyno, void **ptr)
{
    SIM_DRIVE *d;
    memset(&core_analyzer, 0, sizeof core_analyzer);
    d = core_analyzer_drive(phyno, core_analyzer.gTotalCmdSumSum, core_analyzer.gTotalSectorSum);
    if (d)
        core_analyzer.LogVersion = d->log_version;
    *ptr = &core_analyzer;
    return d != NULL;
}

API int CALL CoreAnalyzerCalculateWorkload2(int phyno, void **ptr)
{
    memset(&core_analyzer2, 0, sizeof core_analyzer2);
    *ptr = &core_analyzer2;
    return core_analyzer_drive(phyno, core_analyzer2.gTotalCmdSumSum, core_analyzer2.gTotalSectorSum) != NULL;
}

API int CALL NVMeCoreAnalyzerCalculateWorkload2(int phyno, void **ptr)
{
    return CoreAnalyzerCalculateWorkload2(phyno, ptr);
}

/* ---- CoreSnapshot, voltage, clock ---- */

/* 0 and the time of the last backup, all zero when there was none; 1 when there is no such drive. */
API int CDECL GetBackupTime(int phyno, unsigned char *data)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    if (!d)
        return 1;
    for (int k = 0; k < 6; k++)
        data[k] = d->has_backup ? (unsigned char)d->backup[k] : 0;
    return 0;
}

API uint64_t CALL GetVoltageValue(int phyno, int busType, int scsiCmdSupportType)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    (void)busType; (void)scsiCmdSupportType;
    return d ? d->info.VoltageValue : 0;
}

API int CALL RTC_SetTime(int phyno, int busType, int present_second, int present_min, int present_hour, int present_week,
                         int present_day, int present_month, int present_year)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    int time_sent[7] = { present_second, present_min, present_hour, present_week, present_day, present_month, present_year };
    (void)busType;
    if (!d || !d->info.isRTCSupport)
        return 0;
    memcpy(d->rtc, time_sent, sizeof time_sent);
    return 1;
}

/* ---- Disk Utility ---- */

/*
 * 0 when the drive passes a short (1) or extended (2) self-test. 1 when there is no such drive, for
 * any other mode, or when it fails: later bad blocks at or over their threshold, or for NVMe, media
 * errors or a critical warning.
 */
API int CALL SMARTSelfTest(int mode, int phyno)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    DRIVE_INFO *di;
    if (!d || (mode != 1 && mode != 2))
        return 1;
    di = &d->info;
    if (di->BadBlockThreshold != 0 && di->TotalLaterBadCount >= di->BadBlockThreshold)
        return 1;
    if (di->busType == BUS_NVME && (di->nvme_smart.MediaAndDataIntegrityErr != 0 || di->nvme_smart.CriticalWarning != 0))
        return 1;
    return 0;
}

/* 0 for an NVMe drive whose supports names secure_erase, 1 otherwise; the erase is not simulated. */
API int CALL NVMeCryptoErase(int phyno)
{
    SIM_DRIVE *d = find_by_phyno(phyno);
    if (d && d->info.busType == BUS_NVME && d->info.isSecureEraseSupport)
        return 0;
    return 1;
}

/* ---- Start with Windows ---- */

#ifdef _WIN32
/* Runs schtasks with these arguments, with no console window; true when it exits with 0. */
static int run_schtasks(const char *args)
{
    char cmd[MAX_PATH + 128];
    STARTUPINFOA si;
    PROCESS_INFORMATION pi;
    DWORD code = 1;

    memset(&si, 0, sizeof si);
    si.cb = sizeof si;
    snprintf(cmd, sizeof cmd, "schtasks %s", args);
    if (!CreateProcessA(NULL, cmd, NULL, NULL, FALSE, CREATE_NO_WINDOW, NULL, NULL, &si, &pi))
        return 0;
    WaitForSingleObject(pi.hProcess, INFINITE);
    GetExitCodeProcess(pi.hProcess, &code);
    CloseHandle(pi.hProcess);
    CloseHandle(pi.hThread);
    return code == 0;
}
#endif

/*
 * A program that requires administrator is not started from the Run keys, so the calling exe is
 * registered as a logon task with the highest run level. Elsewhere there is no Windows logon: 0.
 */
API int CALL RegisterStartup(void)
{
#ifdef _WIN32
    char exe[MAX_PATH], args[MAX_PATH + 96];
    if (!GetModuleFileNameA(NULL, exe, sizeof exe))
        return 0;
    snprintf(args, sizeof args, "/create /f /sc onlogon /rl highest /tn SSDWidget /tr \"\\\"%s\\\"\"", exe);
    return run_schtasks(args);
#else
    return 0;
#endif
}

API int CALL UnregisterStartup(void)
{
#ifdef _WIN32
    return run_schtasks("/delete /f /tn SSDWidget");
#else
    return 0;
#endif
}

/* ---- Remote Monitor: the server can't be had, so the upload is a plain return ---- */

API int CALL TransferFileToServer(int m_devcnt, const char *ip, const char *username, const char *password,
                                  const char *platform, const char *group, int port, int mode)
{
    (void)m_devcnt; (void)ip; (void)username; (void)password; (void)platform; (void)group; (void)port; (void)mode;
    return 0;
}
