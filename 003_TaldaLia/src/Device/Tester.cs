/*
 * Plain holder for a tester's state: its software version, serial number, dongle and connection
 * flags, and its latest self-test result.
 */
namespace TaldaLia.Device
{
    class Tester
    {
        public SwVersion TesterSwVersion
        {
            get
            {
                return swVersion;
            }
            set
            {
                swVersion = value;
            }
        }
        public string TesterSerialNb
        {
            get
            {
                return testerSerialNb;
            }
            set
            {
                testerSerialNb = value;
            }
        }
        public bool IsUSBStickDongle
        {
            get
            {
                return isUSBStickDongle;
            }
            set
            {
                isUSBStickDongle = value;
            }
        }
        public bool IsTesterConnected
        {
            get
            {
                return isTesterConnected;
            }
            set
            {
                isTesterConnected = value;
            }
        }

        private SwVersion swVersion;
        /// <summary>
        /// The serial number starts as an empty string rather than null, so it can be printed or
        /// compared before it is set.
        /// </summary>
        private string testerSerialNb = "";
        private bool isUSBStickDongle;

        private bool isTesterConnected;

        /// <summary>
        /// Internal field with no property around it. It stays null until code in the assembly
        /// assigns a result.
        /// </summary>
        internal TesterSelfTestResult testerSelfTestResult;
    }
}
