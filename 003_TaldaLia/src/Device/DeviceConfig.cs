/*
 * Subclasses call TriggerChanged to raise ChangedEvent, and the null check makes the call do
 * nothing when there are no subscribers.
 */
namespace TaldaLia.Device
{
    abstract class DeviceConfig
    {
        public delegate void ChangedDelegate();
        public event ChangedDelegate ChangedEvent;

        protected void TriggerChanged()
        {
            if (ChangedEvent != null)
            {
                ChangedEvent();
            }
        }
    }
}
