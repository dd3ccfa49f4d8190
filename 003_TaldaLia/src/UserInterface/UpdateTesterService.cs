using System;
using System.Linq;
using System.Threading;
using HidSharp;
using log4net;
using TaldaLia.Control;
using TaldaLia.Device;
using TaldaLia.Scheduling;
using TaldaLia.Scheduling.Tasks;

namespace TaldaLia.UserInterface
{
    /// <summary>
    /// The tester firmware update as the maintenance program runs it: start_update returns at once,
    /// the update connects the tester and runs TaskTesterUpdate, and finish hears the outcome once,
    /// also when it is assigned only after the update has ended. While it runs, the tester's
    /// return to the USB bus (after each restart of the update) is signalled to the update task.
    /// close ends it.
    /// </summary>
    public class UpdateTesterService
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // The tester as HidWrapper.ConnectTester opens it.
        private const int TesterVendorId = 8133;
        private const int TesterProductId = 6;

        private readonly string tupFilePath;
        private readonly object sync = new object();
        private MeltafenControl meltafenControl;
        private Thread updateThread;
        private Action<bool> onFinish;
        private bool? result;
        private bool reported;
        private bool testerPresent;
        private bool closed;

        public UpdateTesterService(string tupFilePath)
        {
            this.tupFilePath = tupFilePath;
        }

        public Action<bool> finish
        {
            get { lock (sync) { return onFinish; } }
            set
            {
                bool report = false;
                lock (sync)
                {
                    onFinish = value;
                    if (result.HasValue && !reported && value != null)
                    {
                        reported = report = true;
                    }
                }
                if (report)
                {
                    value(result.Value);
                }
            }
        }

        public void start_update()
        {
            updateThread = new Thread(Update) { IsBackground = true, Name = "UpdateTesterService" };
            updateThread.Start();
        }

        public void close()
        {
            lock (sync)
            {
                closed = true;
            }
            if (updateThread != null && updateThread != Thread.CurrentThread)
            {
                updateThread.Join();
            }
            DeviceList.Local.Changed -= OnDeviceListChanged;
            if (meltafenControl != null)
            {
                meltafenControl.TaskCompletedEvent -= OnTaskCompleted;
                meltafenControl.Dispose();
                meltafenControl = null;
            }
        }

        private void Update()
        {
            try
            {
                BeaconFirmware firmware = new BeaconFirmware(tupFilePath);
                lock (sync)
                {
                    if (closed)
                        return;
                    meltafenControl = new MeltafenControl();
                }
                meltafenControl.TaskCompletedEvent += OnTaskCompleted;
                testerPresent = TesterPresent();
                DeviceList.Local.Changed += OnDeviceListChanged;
                if (!meltafenControl.OpenCommunication())
                {
                    log.Info("Tester update: no tester");
                    Finish(false);
                    return;
                }
                meltafenControl.UpdateDongleTester("Tester", firmware);
            }
            catch (Exception e)
            {
                log.Error("Tester update failed", e);
                Finish(false);
            }
        }

        private void OnTaskCompleted(object source, TaskCompletedEventArgs e)
        {
            if (e.Task is TaskTesterUpdate)
            {
                Finish(e.Result == Result.Success);
            }
        }

        /// <summary>
        /// The tester leaves the bus when it restarts and comes back as a new device; each return
        /// releases the update task waiting for it.
        /// </summary>
        private void OnDeviceListChanged(object sender, DeviceListChangedEventArgs e)
        {
            bool present = TesterPresent();
            MeltafenControl control = meltafenControl;
            if (present && !testerPresent && control != null)
            {
                control.UsbDeviceAttachedEvent.Set();
            }
            testerPresent = present;
        }

        private static bool TesterPresent()
        {
            return DeviceList.Local.GetHidDevices(TesterVendorId, TesterProductId).Any();
        }

        private void Finish(bool success)
        {
            Action<bool> callback;
            lock (sync)
            {
                if (result.HasValue)
                    return;
                result = success;
                callback = onFinish;
                reported = callback != null;
            }
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
