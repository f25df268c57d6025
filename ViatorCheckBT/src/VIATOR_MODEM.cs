/*
 * Base modem record that holds the COM port name, the modem ID, the connection type and the HART
 * info objects. The constructor, which subclasses also run, sets the type to Unknown and creates
 * all three info objects. HartDeviceInfo is therefore non-null after construction unless a caller
 * reassigns it.
 */
namespace ViatorCheckBT
{
    public class VIATOR_MODEM
    {
        private string viatorComPortName;
        private string viatorModemID;

        public string ViatorComPortName
        {
            get { return viatorComPortName; }
            set { viatorComPortName = value; }
        }

        public string ViatorModemID
        {
            get { return viatorModemID; }
            set { viatorModemID = value; }
        }

        public HART_DEV_Info HartDeviceInfo;

        private VIATOR_MODEM_TYPE modemType;
        private HART_Status_Info HartStatusInfo;
        private HART_ID_Info HartIDInfo;

        public VIATOR_MODEM_TYPE ViatorModemType
        {
            get { return modemType; }
            set { modemType = value; }
        }

        /// <summary>
        /// Values are fixed at 0 to 3, with Unknown as 0, the default of an unset field.
        /// </summary>
        public enum VIATOR_MODEM_TYPE
        {
            Unknown = 0,
            Bluetooth = 1,
            Usb = 2,
            RS232 = 3
        }
        public VIATOR_MODEM()
        {
            ViatorModemType =  VIATOR_MODEM_TYPE.Unknown;
            HartDeviceInfo = new HART_DEV_Info();
            HartStatusInfo = new HART_Status_Info();
            HartIDInfo = new HART_ID_Info();
        }
    }
}
