/*
 * Holds one immutable service record made of a lifetime span, a service date, a self-test result
 * and two 16-bit values. The constructor fixes all five values, and they are exposed only through
 * getters.
 */
using System;

namespace TaldaLia.Device
{
    class BeaconServiceLog
    {
        readonly TimeSpan       deviceLifeTime;
        readonly DateTime       serviceDate;
        readonly BeaconSelfTestResult beaconSelfTestResult;
        readonly ushort                   testerID;
        readonly ushort                   foo;

        public TimeSpan DeviceLifeTime
        {
            get { return deviceLifeTime; }
        }

        public DateTime ServiceDate
        {
            get { return serviceDate; }
        }

        public BeaconSelfTestResult BeaconSelfTestResult
        {
            get { return beaconSelfTestResult; }
        }

        public ushort TesterID
        {
            get { return testerID; }
        }

        public ushort Foo
        {
            get { return foo; }
        }

        /// <summary>
        /// The self-test result is stored as a reference, as given, so a null argument makes the
        /// BeaconSelfTestResult property return null.
        /// </summary>
        public BeaconServiceLog(TimeSpan deviceLifeTime, DateTime serviceDate, BeaconSelfTestResult beaconSelfTestResult, ushort testerID, ushort foo)
        {
            this.deviceLifeTime = deviceLifeTime;
            this.serviceDate = serviceDate;
            this.beaconSelfTestResult = beaconSelfTestResult;
            this.testerID = testerID;
            this.foo = foo;
        }
    }
}
