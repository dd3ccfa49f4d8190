/*
 * Holds the current Tester2 and raises CurrentTester2Changed when it is assigned, when it is reset
 * to disconnected values, and whenever Update is called. Update changes nothing; it only raises
 * the event.
 */
using NORLANIA.Models;
using System;

namespace NORLANIA.Stores
{
    public class Tester2Store
    {
        private Tester2 _currentTester2;

        public event Action CurrentTester2Changed;

        public Tester2 CurrentTester2
        {
            get
            {
                return _currentTester2;
            }
            set
            {
                // The event is raised on every assignment, even when the same instance is set
                // again.
                _currentTester2 = value;
                CurrentTester2Changed?.Invoke();
            }
        }

        public Tester2Store()
        {
            // CurrentTester2 is never null after construction; subscribers attach only after the
            // constructor, so the event raised here has no listeners yet.
            mark_as_disconnected();
        }

        internal void mark_as_disconnected()
        {
            _currentTester2 = new Tester2
            {
                AmbientLight = 0,
                AmbientNoise = 5000,
                FirmwareVersionWithSVN = new BarryVersion(1, 0), // just to show a version in UI
                SelfTest = false,
                SerialNumber = "-",
            };
            CurrentTester2Changed?.Invoke();
        }

        public void Update()
        {
            CurrentTester2Changed?.Invoke();
        }
    }
}
