namespace SSDWidget
{
    public class CaltenoApiIoctl
    {
        // The OS's storage bus numbering, as DRIVE_INFO.busType reports it.
        public enum BusType
        {
            BusTypeRaid = 8,
            BusTypeNvme = 17
        }
    }
}
