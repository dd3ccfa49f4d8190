/*
 * Holds one tester self-test outcome: a byte of failure flags plus whether the test has finished.
 * The constants give one bit each, with zero meaning no failure. The pass check and the text
 * output both read the stored value against these constants.
 */
using System;

namespace TaldaLia.Device
{
    class TesterSelfTestResult
    {
        private uint selfTestResult = 0x00;
        private bool finished = false;

        public uint SelfTestResult
        {
            get
            {
                return selfTestResult;
            }
        }

        /// <summary>
        /// Single-bit flags. Several can be set at once, and each is tested with a bitwise AND.
        /// </summary>
        public const uint SELFTS_OK = 0x00;
        public const uint SELFTS_X_TX = 0x01;
        public const uint SELFTS_X_RX = 0x02;
        public const uint SELFTS_Y_RX = 0x04;
        public const uint SELFTS_Z_RX = 0x08;
        public const uint SELFTS_ACCEL = 0x10;
        public const uint SELFTS_GYRO = 0x20;
        public const uint SELFTS_SUPPLY = 0x40;
        public const uint SELFTS_QUARZ = 0x80;

        /// <summary>
        /// The byte is widened to uint, so only the eight bits covered by the flag constants can
        /// ever be set.
        /// </summary>
        public TesterSelfTestResult(byte selfTestResult, bool finished)
        {
            this.selfTestResult = selfTestResult;
            this.finished = finished;
        }
        /// <summary>
        /// Passes only when the test has finished and no flag is set. A finished result with any
        /// bit set fails, and so does an unfinished result with no bits set.
        /// </summary>
        public bool IsSelfTestPassed()
        {
            return (selfTestResult == SELFTS_OK && this.finished);
        }
        public bool SelfTestFinished()
        {
            return this.finished;
        }
        /// <summary>
        /// This is a property named ToString, not an override, so it is read without parentheses.
        /// An unfinished result reports that state before any flags are examined.
        /// </summary>
        public string ToString
        {
            get
            {
                if (!this.finished)
                {
                    return "SELFTEST_NOT_FINISH";
                }

                if (selfTestResult == SELFTS_OK)
                {
                    return "SELFTEST_OK";
                }

                // Appends one token per set bit, in ascending bit order. For example, 0x21 gives
                // "SELFTEST_FAIL_X_SEND SELFTEST_FAIL_GYRO".
                string ret = "";
                if ((selfTestResult & SELFTS_X_TX) != 0)
                {
                    ret += "SELFTEST_FAIL_X_SEND ";
                }
                if ((selfTestResult & SELFTS_X_RX) != 0)
                {
                    ret += "SELFTEST_FAIL_X_RECEIVE ";
                }
                if ((selfTestResult & SELFTS_Y_RX) != 0)
                {
                    ret += "SELFTEST_FAIL_Y_RECEIVE ";
                }
                if ((selfTestResult & SELFTS_Z_RX) != 0)
                {
                    ret += "SELFTEST_FAIL_Z_RECEIVE ";
                }
                if ((selfTestResult & SELFTS_ACCEL) != 0)
                {
                    ret += "SELFTEST_FAIL_ACCEL ";
                }
                if ((selfTestResult & SELFTS_GYRO) != 0)
                {
                    ret += "SELFTEST_FAIL_GYRO ";
                }
                if ((selfTestResult & SELFTS_SUPPLY) != 0)
                {
                    ret += "SELFTEST_FAIL_POWER_SUPPLY ";
                }
                if ((selfTestResult & SELFTS_QUARZ) != 0)
                {
                    ret += "SELFTEST_FAIL_OSCILLATOR ";
                }
                // TrimEnd with an empty array strips trailing white space, which removes the space
                // left after the last token.
                return ret.TrimEnd(Array.Empty<char>());
            }
        }
    }
}
