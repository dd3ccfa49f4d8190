/*
 * Runs the tester's self-test through a fixed address rather than the target beacon. The outcome
 * is stored both in testerResult and on the Tester passed in.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using System;

namespace TaldaLia.Scheduling.Tasks
{
    internal class TaskTesterSelftest : TaskBeacon
    {
        private Tester activeTester;
        public TesterSelfTestResult testerResult = null;

        public TaskTesterSelftest(Beacon target, Tester activeTester)
          : base(target)
        {
            this.Priority = TaskPriorities.Medium;
            this.activeTester = activeTester;
        }

        protected override Result ExecuteTask()
        {
            DateTime now = DateTime.Now;
            uint macAddr = 2947526575u;

            CommandMeltafenMonSelfTest command1 = new CommandMeltafenMonSelfTest(macAddr, false);
            Result result = this.ExecuteCommand(command1, 12000, 0);
            // If the command fails, testerResult stays null and the tester's stored result is left
            // unchanged.
            if (result != Result.Success)
            {
                return result;
            }
            // A reply within 1 s of the start is not taken as a real self-test. Both results are
            // set to a failed TesterSelfTestResult(0, false), and ErrorResponse is returned.
            if ((DateTime.Now - now).TotalMilliseconds < 1000.0)
            {
				testerResult = new TesterSelfTestResult(0, false);
				activeTester.testerSelfTestResult = new TesterSelfTestResult(0, false);                
                return Result.ErrorResponse;
			}
            activeTester.testerSelfTestResult = command1.TesterSelfTestResult;
            this.testerResult = command1.TesterSelfTestResult;
            if (!command1.TesterSelfTestResult.IsSelfTestPassed())
            {
                return Result.ErrorTesterSelftest;
            }
            return result;
        }

        public override string ToString() => "Testing";
    }
}
