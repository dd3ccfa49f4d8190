/*
 * Enqueues one command on SYVALIXCommandHandler up to the retry count and reports the outcome on a
 * test step. Success marks the step PASSED when it is still active and not aborted. Each failure
 * while the step is active runs the callback and turns a busy step skippable, while a failure
 * after the step is no longer active ends quietly. Once every retry has failed, the step is marked
 * FAILED unless it was aborted.
 */
using System;
using System.Threading.Tasks;
using NORLANIA.FunctionTest;
using NORLANIA.Stores;

namespace NORLANIA.HID.Commands.Tester
{
	internal class RetryAndSkipCommandHelper
	{
		private TestStepStore _testStepStore;
		private readonly ProtocolCommandBase _command;
		private readonly TestStep _teststep;
		private readonly int _retrys;
		private readonly Action _callbac;

		public RetryAndSkipCommandHelper(ProtocolCommandBase command, TestStep teststep, int retrys = 3, Action callback = null)
		{
			this._command = command;
			this._teststep = teststep;
			this._retrys = retrys;
			this._callbac = callback;
			_testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
		}

		public async Task Start()
		{
			// With retrys of 0 or less the loop never runs and the step is marked FAILED straight
			// away; with the default of 3 the command is enqueued at most three times.
			for (int retry = _retrys; retry > 0; retry--)
			{
				try
				{
					await SYVALIXCommandHandler.Instance.Enqueue(_command);

					if (_teststep.State != TestState.ABORTED && _teststep == _testStepStore.ActiveTestStep)
					{
						_teststep.State = TestState.PASSED;
						_testStepStore.UpdateEvent();
					}

					return;
				}
				catch (Exception)
				{
					if (_teststep == _testStepStore.ActiveTestStep)
					{
						_callbac?.Invoke();

						if (_teststep.State == TestState.ACTIVE_BUSY && _teststep.State != TestState.ABORTED)
						{
							_teststep.State = TestState.ACTIVE_SKIPPABLE;
							System.Windows.Application.Current.Dispatcher.Invoke(() => _testStepStore.UpdateEvent());
						}
					}
					else
					{
						return;
					}
				}
			}

			if (_teststep.State != TestState.ABORTED)
			{
				_teststep.State = TestState.FAILED;
				_testStepStore.UpdateEvent();
			}
		}
	}
}
