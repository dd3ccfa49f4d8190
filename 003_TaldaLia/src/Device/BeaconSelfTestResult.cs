/*
 * Wraps a self-test result word in which zero means every check passed and each set bit marks one
 * failed check. The constructor stores the value once, and each query masks a single bit, so one
 * value can report several failures at once. For example, 0x0021 makes IsX_TxFailed and
 * IsGyroFailed return true and IsSelfTestPassed return false.
 */
namespace TaldaLia.Device
{
    class BeaconSelfTestResult
    {
        //      FBI Self Test Results: (nonzero values indicate failure)
        const uint SELFTS_OK = 0x0000;
        const uint SELFTS_X_TX = 0x0001;
        const uint SELFTS_X_RX = 0x0002;
        const uint SELFTS_Y_RX = 0x0004;
        const uint SELFTS_Z_RX = 0x0008;
        const uint SELFTS_ACCEL = 0x0010;
        const uint SELFTS_GYRO = 0x0020;
        /// <summary>
        /// Set only by the constructor, so every query reads the same value.
        /// </summary>
        readonly uint selfTestResult;

        public uint SelfTestResult
        {
            get { return selfTestResult; }
        }

        public BeaconSelfTestResult(uint selfTestResult)
        {
            this.selfTestResult = selfTestResult;
        }

        /// <summary>
        /// This compares the whole value with zero and does not look at single bits, so a value
        /// with only an unnamed bit set, such as 0x0040, returns false here while every per-bit
        /// query also returns false.
        /// </summary>
        public bool IsSelfTestPassed()
        {
            if (selfTestResult == SELFTS_OK)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Other bits do not change the result, so 0x0003 makes both this method and IsX_RxFailed
        /// return true.
        /// </summary>
        public bool IsX_TxFailed()
        {
            if ((selfTestResult & 0x0001) == 0x01)
            { return true; }
            else
            { return false; }
        }

        public bool IsX_RxFailed()
        {
            if ((selfTestResult & 0x0002) == 0x02)
            { return true; }
            else
            { return false; }
        }

        public bool IsY_RxFailed()
        {
            if ((selfTestResult & 0x0004) == 0x04)
            { return true; }
            else
            { return false; }
        }

        public bool IsZ_RxFailed()
        {
            if ((selfTestResult & 0x0008) == 0x08)
            { return true; }
            else
            { return false; }
        }

        public bool IsAccelFailed()
        {
            if ((selfTestResult & SELFTS_ACCEL) == SELFTS_ACCEL)
            { return true; }
            else
            { return false; }
        }

        public bool IsGyroFailed()
        {
            if ((selfTestResult & SELFTS_GYRO) == SELFTS_GYRO)
            { return true; }
            else
            { return false; }
        }
    }
}
