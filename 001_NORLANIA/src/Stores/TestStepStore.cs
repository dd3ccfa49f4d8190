/*
 * Runs the function test as a state machine over an ordered list of test steps. A 500 ms timer
 * runs on a pool thread and passes each tick to the UI dispatcher, where UpdateTestStateMachine
 * runs. In init it activates the first step; in testing it advances once the active step has
 * passed or failed and the command handler is empty, prunes and advances at once on an abort, and
 * otherwise lets the step update itself; in finished it stops the timer and queues cleanup.
 * RestartFunctionTest rebuilds the list for the license level and enters init. The button handlers
 * and StopFunctionTest feed into the same machine, and changes raise CurrentTestStepChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using Newtonsoft.Json;
using NORLANIA.Commands;
using NORLANIA.Commands.BLECommands;
using NORLANIA.FunctionTest;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.license;
using NORLANIA.Models;
using NORLANIA.Util;

namespace NORLANIA.Stores
{
    public class TestStepStore
    {
        private ObservableCollection<TestStep> _list;
        /// <summary>
        /// The lock is static, so every instance's list shares it; it is the lock registered with
        /// WPF so bound views can reach the collection across threads.
        /// </summary>
        private static object _lock = new object();
        public event Action CurrentTestStepChanged;
        [JsonIgnore]
        public TestStep ActiveTestStep { get; set; }
        [JsonIgnore]
        public Prilano2 ActiveTestedPrilano { get; set; }

        /// <summary>
        /// True only in the testing state; false in init and in finished.
        /// </summary>
        [JsonIgnore]
        public bool IsFunctionTestRunning { get { return state == TestFSMState.testing; } }

        public ObservableCollection<TestStep> List
        {
            get
            {
                return _list;
            }
            set
            {
                // The event is raised only when a different collection is assigned. Collection
                // synchronization is not registered for the new collection here.
                if (value != _list)
                {
                    _list = value;
                    CurrentTestStepChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Starts as QUEUED; the setter raises CurrentTestStepChanged only when the value actually
        /// changes.
        /// </summary>
        private TestState _overallState = TestState.QUEUED;

        public TestState OverallState
        {
            get
            {
                return _overallState;
            }
            set
            {
                if (value != _overallState)
                {
                    _overallState = value;
                    CurrentTestStepChanged?.Invoke();
                }
            }
        }

        [JsonIgnore]
        private TestFSMState state; // this state is not serialized by purpose
        [JsonIgnore]
        private readonly Timer timer;

        public TestStepStore()
        {
            // The timer repeats every 500 ms but starts disabled; only the init branch of
            // UpdateTestStateMachine enables it, and only the finished branch disables it.
            timer = new Timer(500.0);
            timer.Elapsed += TimerElapsedCallback;
            timer.AutoReset = true;
            timer.Enabled = false;
        }

        /// <summary>
        /// Uses the given list as is, without calling GetTestSteps.
        /// </summary>
        public TestStepStore(ObservableCollection<TestStep> customTestSteps) : this()
        {
            _list = customTestSteps;
            BindingOperations.EnableCollectionSynchronization(List, _lock);
        }

        /// <summary>
        /// Returns this so it can be chained onto the parameterless constructor.
        /// </summary>
        public TestStepStore InitDefaultList()
        {
            _list = GetTestSteps();
            BindingOperations.EnableCollectionSynchronization(List, _lock);
            return this;
        }

        private void TimerElapsedCallback(object source, ElapsedEventArgs e)
        {
            // Once the WPF application is gone there is nothing to dispatch to, so the timer stops
            // itself.
            if (Application.Current == null)
            {
                timer.Stop();
                return;
            }
            // Invoke blocks the timer thread until the update has run on the UI thread, so the
            // tick's work on the state and the step list happens there.
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                UpdateTestStateMachine();
            });
        }

        private void UpdateTestStateMachine()
        {
            switch (state)
            {
                case TestFSMState.init:
                    // Enabling the timer here is what starts the periodic ticks. First() throws
                    // when the list is empty.
                    timer.Enabled = true;
                    state = TestFSMState.testing;
                    ActiveTestStep = _list.First();
                    teststep_activate();
                    break;
                case TestFSMState.testing:
                    // A step that passed or failed is left active while
                    // SYVALIXCommandHandler.Instance.Count is not 0, so queued commands are
                    // finished before the next step is activated.
                    if (SYVALIXCommandHandler.Instance.Count == 0 &&
                        (ActiveTestStep.State == TestState.FAILED
                         || ActiveTestStep.State == TestState.PASSED))
                    {
                        TestStateMachineAdvanceTestStep();
                    }
                    else if (ActiveTestStep.State == TestState.ABORTED)
                    {
                        // Unlike PASSED or FAILED, an abort advances without waiting for the
                        // handler count.
                        prepareTestStepListForAborted();
                        TestStateMachineAdvanceTestStep();
                    }
                    else
                    {
                        // While the step is still running, each tick hands control to the step's
                        // own state machine.
                        ActiveTestStep.UpdateStateMachine();
                    }
                    break;
                case TestFSMState.finished:
                    // When the last step finishes, TestStateMachineAdvanceTestStep has already
                    // queued one cleanup group; the next tick reaches this branch, stops the timer
                    // and queues another.
                    timer.Enabled = false;
                    SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup()
                                                        .Add(new CleanUpCancelFunctionTestCommand())
                                                        .Retrys(3));
                    break;
            }
        }

        private void teststep_activate()
        {
            try
            {
                // A step that throws is logged and reported to the user but stays active, and the
                // state machine goes on ticking with it.
                ActiveTestStep.Activate();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                string name = ActiveTestStep.Name;
                MessageBox.Show(TranslationSource.Instance["xg046_test_step"] + " '" + name + "' " + TranslationSource.Instance["xg075_encountered_unexpected_problem"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void teststep_deactivate()
        {
            try
            {
                ActiveTestStep.Deactivate();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                string name = ActiveTestStep.Name;
                MessageBox.Show(TranslationSource.Instance["xg046_test_step"] + " '" + name + "' " + TranslationSource.Instance["xg075_encountered_unexpected_problem"], TranslationSource.Instance["xf000_function_test"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void prepareTestStepListForAborted()
        {
            // When the final step itself aborts, nothing is pruned and no serial number step is
            // added.
            if (ActiveTestStep is FinishTestStep)
                return;
            // Example: for [A, B(active), C, F1, D, F2], where F1 and F2 are FinishingTestSteps,
            // index starts at 2; C is removed, F1 kept, D removed and F2 kept, leaving [A, B, F1,
            // F2].
            int index = _list.IndexOf(ActiveTestStep) + 1;
            while (index < _list.Count)
            {
                // index only moves on when a step is kept, because RemoveAt shifts the following
                // steps down into the same index.
                if (_list[index] is FinishingTestSteps)
                {
                    index++;
                }
                else
                {
                    _list.RemoveAt(index);
                }
            }
            CheckManualEnterSerialnumberNeeded();
        }

        /// <summary>
        /// Makes sure a tested device with a serial number exists after an abort. An abort in the
        /// initialization step sets serial "0" with no extra step. A later abort with no device, or
        /// with a null serial, also sets "0" and inserts an EnterSerialnumberTestStep before the
        /// first FinishingTestSteps.
        /// </summary>
        private void CheckManualEnterSerialnumberNeeded()
        {
            bool enterSerialneededPoint = false;
            if (ActiveTestStep is InitializeTestEnvironmentTestStep)
            {
                ActiveTestedPrilano = new Prilano2
                {
                    SerialNumber = "0"
                };
            }
            else if (ActiveTestedPrilano == null)
            {
                ActiveTestedPrilano = new Prilano2
                {
                    SerialNumber = "0"
                };
                enterSerialneededPoint = true;
            }
            else if (ActiveTestedPrilano.SerialNumber == null)
            {
                ActiveTestedPrilano.SerialNumber = "0";
                enterSerialneededPoint = true;
            }

            if (enterSerialneededPoint)
            {
                // When no step is a FinishingTestSteps, insertPoint stays 0 and the new step is
                // inserted at the front of the list.
                int insertPoint = 0;
                for (int i = 0; i < _list.Count; i++)
                {
                    if (_list[i] is FinishingTestSteps)
                    {
                        insertPoint = i;
                        break;
                    }
                }
                _list.Insert(insertPoint, new EnterSerialnumberTestStep());
            }
        }

        private void TestStateMachineAdvanceTestStep()
        {
            int nextIndex = 0;
            // With no active step there is nothing to deactivate, and the walk starts at index 0.
            if (ActiveTestStep != null)
            {
                teststep_deactivate();
                // IndexOf returns -1 for a step no longer in the list, which makes nextIndex 0 and
                // restarts from the first step.
                nextIndex = _list.IndexOf(ActiveTestStep) + 1;
            }
            // Running past the end of the list switches to finished, clears the active step and
            // queues cleanup with three retries.
            if (List.Count > nextIndex)
            {
                ActiveTestStep = _list[nextIndex];
                teststep_activate();
            }
            else
            {
                ActiveTestStep = null;
                state = TestFSMState.finished;
                SYVALIXCommandHandler.Instance.Enqueue(new CommandGroup()
                                                    .Add(new CleanUpCancelFunctionTestCommand())
                                                    .Retrys(3));
            }
            // Raised on every advance, including the one that finishes the test.
            CurrentTestStepChanged?.Invoke();
        }

        /// <summary>
        /// Changes the step list in place. ButtonDown, ButtonUp and SwitchSearchOnOff steps are
        /// removed without advancing i, a SwitchSearchUserConfirmationTestStep goes in after each
        /// ButtonMARK step, and each DisplayTestStep is replaced by a DisplaySegmentTestStep. On
        /// the default list, SwitchSearchOnOff, ButtonUp, ButtonDown, ButtonMARK, SwitchOff becomes
        /// ButtonMARK, SwitchSearchUserConfirmation, SwitchOff. The inserted step is visited on the
        /// next pass and kept, since it matches none of these types.
        /// </summary>
        public void ChangeForBdevice()
        {
            for (int i = 0; i < _list.Count;)
            {
                TestStep element = _list[i];

                if (element is ButtonDownTestStep || element is ButtonUpTestStep || element is SwitchSearchOnOffTestStep)
                {
                    _list.Remove(element);
                    continue;
                }

                if (element is ButtonMARKTestStep)
                {
                    _list.Insert(i + 1, new SwitchSearchUserConfirmationTestStep());
                }

                if (element is DisplayTestStep)
                {
                    _list[i] = new DisplaySegmentTestStep();
                }
                i++;
            }
        }

        /// <summary>
        /// Runs one state-machine update synchronously on the UI thread. Unlike the timer path, it
        /// does not check Application.Current for null.
        /// </summary>
        public void NextTestStep()
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                UpdateTestStateMachine();
            });
        }

        /// <summary>
        /// With the default ABORTED, the update prunes the remaining steps and advances; with
        /// PASSED or FAILED it advances only once the command handler is empty. Without an active
        /// step, the update still runs.
        /// </summary>
        public void StopFunctionTest(TestState testState = TestState.ABORTED)
        {
            if (ActiveTestStep != null)
            {
                ActiveTestStep.State = testState;
            }
            NextTestStep();
        }

        /// <summary>
        /// Runs the init branch directly, so the timer starts and the first step is activated
        /// before this method returns.
        /// </summary>
        public void RestartFunctionTest()
        {
            _list = GetTestSteps();
            ActiveTestStep = null;
            ActiveTestedPrilano = null;
            state = TestFSMState.init;
            UpdateTestStateMachine();
        }

        public void UpdateEvent()
        {
            CurrentTestStepChanged?.Invoke();
        }

        /// <summary>
        /// The active step must be in the list: IndexOf would give -1 and the indexer would throw.
        /// The old step is not deactivated and the new one is not activated.
        /// </summary>
        public void ReplaceCurrentTestStep(TestStep testStep)
        {
            int index = 0;
            index = _list.IndexOf(ActiveTestStep);
            _list[index] = testStep;
            ActiveTestStep = testStep;
        }

        /// <summary>
        /// ABORTED outranks FAILED whatever the order, so [PASSED, FAILED, ABORTED] gives ABORTED.
        /// Steps in any other state, such as QUEUED, do not affect the result, and an empty list
        /// gives PASSED.
        /// </summary>
        public TestState GetTestResult()
        {
            foreach (TestStep current in _list)
            {
                if (current.State == TestState.ABORTED)
                {
                    return TestState.ABORTED;
                }
            }
            foreach (TestStep current2 in _list)
            {
                if (current2.State == TestState.FAILED)
                {
                    return TestState.FAILED;
                }
            }
            return TestState.PASSED;
        }

        public void NextButtonClicked()
        {
            if (ActiveTestStep != null)
            {
                ActiveTestStep.ButtonNext();
                // Advances at once, without checking the step's state or the command handler
                // count.
                TestStateMachineAdvanceTestStep();
            }
        }

        public void StopButtonClicked()
        {
            if (ActiveTestStep != null)
            {
                if (ActiveTestStep is FinishingTestSteps)
                {
                    // On a finishing step, Stop only switches to finished and does not call
                    // ButtonStop; the next tick stops the timer and queues cleanup.
                    state = TestFSMState.finished;
                }
                else
                {
                    ActiveTestStep.ButtonStop();
                    UpdateTestStateMachine();
                }
            }
        }

        private ObservableCollection<TestStep> GetTestSteps()
        {
            // Licenses at Service level or higher get the service list, which differs from the
            // basic one only by the ProcedureTestStep before the comment step.
            if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= LicenceLevel.Service)
            {
                return DefaultServiceTestSteps();
            }
            return DefaultBasicTestSteps();
        }

        /// <summary>
        /// Both lists begin with InitializeTestEnvironmentTestStep, which
        /// CheckManualEnterSerialnumberNeeded handles as a special case, and end with
        /// FinishTestStep, which prepareTestStepListForAborted never prunes from.
        /// </summary>
        private ObservableCollection<TestStep> DefaultBasicTestSteps()
        {
            return new ObservableCollection<TestStep>
            {
                new InitializeTestEnvironmentTestStep(),
                new MainSwitchTestStep(),
                new DisplayBreakageTestStep(),
                new CaseAndButtonsTestStep(),
                new BatteryCompartmentTestStep(),
                new BatteryContactsTestStep(),
                new DeviceStartupTestStep(),
                new DeviceInfoTestStep(),
                new VoltageTestTestStep(),
                new PowerConsumptionTestStep(),
                new AntennaSelfTestTestStep(),
                new AntennaTestStep(),
                new TransmitFrequencyTestStep(),
                new SENDControlLEDTestStep(),
                new LCDBacklightTestStep(),
                new SpeakerTestStep(),
                new AmbientLightSensorTestStep(),
                new AmbientLightSensorCoveredTestStep(),
                new DisplayTestStep(),
                new SwitchSearchOnOffTestStep(),
                new ButtonUpTestStep(),
                new ButtonDownTestStep(),
                new ButtonMARKTestStep(),
                new SwitchOffTestStep(),
                new InsertBatteriesTestStep(),
                new NextMaintenanceDateTestStep(),
                new CommentAndObservationTestStep(),
                new FinishTestStep()
            };
        }

        private ObservableCollection<TestStep> DefaultServiceTestSteps()
        {
            return new ObservableCollection<TestStep>
            {
                new InitializeTestEnvironmentTestStep(),
                new MainSwitchTestStep(),
                new DisplayBreakageTestStep(),
                new CaseAndButtonsTestStep(),
                new BatteryCompartmentTestStep(),
                new BatteryContactsTestStep(),
                new DeviceStartupTestStep(),
                new DeviceInfoTestStep(),
                new VoltageTestTestStep(),
                new PowerConsumptionTestStep(),
                new AntennaSelfTestTestStep(),
                new AntennaTestStep(),
                new TransmitFrequencyTestStep(),
                new SENDControlLEDTestStep(),
                new LCDBacklightTestStep(),
                new SpeakerTestStep(),
                new AmbientLightSensorTestStep(),
                new AmbientLightSensorCoveredTestStep(),
                new DisplayTestStep(),
                new SwitchSearchOnOffTestStep(),
                new ButtonUpTestStep(),
                new ButtonDownTestStep(),
                new ButtonMARKTestStep(),
                new SwitchOffTestStep(),
                new InsertBatteriesTestStep(),
                new NextMaintenanceDateTestStep(),
                new ProcedureTestStep(),
                new CommentAndObservationTestStep(),
                new FinishTestStep()
            };
        }
    }
}
