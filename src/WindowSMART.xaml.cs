/*
 * Fills the S.M.A.R.T. list for the current drive, each row holding an ID, a name and a raw value.
 * NVMe drives get 17 fixed rows from NVME_SMART_LOG, and other drives get the SMARTLog items.
 */
namespace SSDWidget
{
    public partial class WindowSMART : DrivePage
    {
        public WindowSMART()
        {
            InitializeComponent();
        }

        // The current drive's S.M.A.R.T. table: SATA attributes from SMARTLog, or the NVMe
        // SMART/Health log for an NVMe drive.
        public void SetTable()
        {
            int i = DriveInfoLog.CurrDev;
            SetDriveModelLabel();
            // The list is cleared first so rows from the previously shown drive do not remain.
            listView_SMART.Items.Clear();

            if (DriveInfoLog.busType[i] == (int)CaltenoApiIoctl.BusType.BusTypeNvme)
            {
                object[] rows =
                {
                    "Critical Warning", NVME_SMART_LOG.CriticalWarning[i],
                    "Composite Temperature", NVME_SMART_LOG.CompositeTemperture[i],
                    "Available Spare", NVME_SMART_LOG.AvailableSpare[i],
                    "Available Spare Threshold", NVME_SMART_LOG.AvailableSpareThreshold[i],
                    "Percentage Used", NVME_SMART_LOG.PercentageUsed[i],
                    "Data Units Read", NVME_SMART_LOG.DataUnitsRead[i],
                    "Data Units Written", NVME_SMART_LOG.DataUnitsWritten[i],
                    "Host Read Commands", NVME_SMART_LOG.HostReadCommand[i],
                    "Host Write Commands", NVME_SMART_LOG.HostWriteCommand[i],
                    "Controller Busy Time", NVME_SMART_LOG.ControllerBusyTime[i],
                    "Power Cycles", NVME_SMART_LOG.PowerCycle[i],
                    "Power On Hours", NVME_SMART_LOG.PowerOnHours[i],
                    "Unsafe Shutdowns", NVME_SMART_LOG.UnsafeShutdown[i],
                    "Media and Data Integrity Errors", NVME_SMART_LOG.MediaAndDataIntegrityErr[i],
                    "Number of Error Information Log Entries", NVME_SMART_LOG.NumberOfErrInfoLogEntries[i],
                    "Warning Composite Temperature Time", NVME_SMART_LOG.WarningCompositeTemperatureTime[i],
                    "Critical Composite Temperature Time", NVME_SMART_LOG.CriticalCompositeTemperatureTime[i],
                };
                // rows holds name/value pairs, so 34 entries give 17 rows. The ID is the 1-based
                // row number in two hex digits, so row 10 shows as 0A.
                for (int k = 0; k < rows.Length / 2; k++)
                    listView_SMART.Items.Add(new { ID = (k + 1).ToString("X2"), Attribute = rows[2 * k], RawValue = rows[2 * k + 1] });
                // Returning here keeps the SATA loop from adding rows as well.
                return;
            }

            // The SMARTLog arrays are indexed by drive, then by item, and ItemCnt gives how many
            // items the drive has. The attribute ID itself is shown in hex.
            for (int k = 0; k < SMARTLog.ItemCnt[i]; k++)
                listView_SMART.Items.Add(new { ID = SMARTLog.ID[i, k].ToString("X2"), Attribute = SMARTLog.Attribute[i, k], RawValue = SMARTLog.RawData[i, k] });
        }
    }
}
