using System;
using System.Threading;

using TaldaLia.FTDI;
using TaldaLia.Protocol;
using TaldaLia.Scheduling.Results;


namespace TaldaLia.Scheduling.Commands {
   /// <summary>
   /// Base of all commands. Execute sends the request and waits for the reply frame that one of
   /// the Receive handlers accepts (returns true); the handler sets commandResult. A command with
   /// NoResponse ends right after sending.
   /// </summary>
   abstract class Command: ICommand {
      [Flags]
      internal enum Options {
         None = 0,
         NoResponse = 1
      }

      private readonly object sync = new object();
      private readonly ManualResetEvent replied = new ManualResetEvent(false);
      private bool waiting = false;

      /// <summary>
      /// Result of the last execution, set by the Receive handlers.
      /// </summary>
      protected Result commandResult = Result.None;

      public event EventHandler<CommandStartedEventArgs> CommandStarted;
      public event EventHandler<CommandCompletedEventArgs> CommandCompleted;

      /// <summary>
      /// Receiver: MeltafenMonProtocol.MacAddressDongle, MacAddressTester, MacAddressBroadcast or
      /// the address of a device.
      /// </summary>
      public uint MacAddr { get; private set; }

      public Options Option { get; set; }

      public CommandResult CommandResult {
         get { return (CommandResult)commandResult; }
      }

      protected Command(uint macAddr, Options option) {
         MacAddr = macAddr;
         Option = option;
      }

      /// <summary>
      /// Sends the request of this command.
      /// </summary>
      protected abstract Result Send();

      /// <summary>
      /// Sends the request without waiting for a reply.
      /// </summary>
      public Result SendCommand() {
         return Send();
      }

      /// <summary>
      /// Makes 1 + retry attempts while no reply comes within timeout ms (ErrorTimeout) or the
      /// link is closed (ErrorClosed); a reply, also an error reply, ends the execution.
      /// </summary>
      public Result Execute(int timeout, int retry) {
         CommandStarted?.Invoke(this, new CommandStartedEventArgs(this));

         MeltafenMonProtocol.Instance().ReceiveMeltafenMonCommandEvent += OnReceiveMeltafenMon;
         DongleCommandProtocol.Instance().ReceiveDcCommandEvent += OnReceiveDc;
         LlcProtocol.Instance().ReceiveLlcEvent += OnReceiveLlc;
         try {
            for (int attempt = 0; attempt <= retry; attempt++) {
               lock (sync) {
                  commandResult = Result.None;
                  replied.Reset();
                  waiting = true;
               }
               Result sent = Send();
               if (sent != Result.Success) {
                  lock (sync) {
                     waiting = false;
                     commandResult = sent;
                  }
                  continue;
               }
               if ((Option & Options.NoResponse) != 0) {
                  lock (sync) {
                     waiting = false;
                     commandResult = Result.Success;
                  }
                  break;
               }
               bool answered = replied.WaitOne(timeout);
               lock (sync) {
                  waiting = false;
                  if (!answered)
                     commandResult = Result.ErrorTimeout;
               }
               if (answered)
                  break;
            }
         }
         finally {
            MeltafenMonProtocol.Instance().ReceiveMeltafenMonCommandEvent -= OnReceiveMeltafenMon;
            DongleCommandProtocol.Instance().ReceiveDcCommandEvent -= OnReceiveDc;
            LlcProtocol.Instance().ReceiveLlcEvent -= OnReceiveLlc;
         }

         CommandCompleted?.Invoke(this, new CommandCompletedEventArgs(this, commandResult));
         return commandResult;
      }

      /// <summary>
      /// Handles a MeltafenMon frame from the receiver; true when it is the reply to this command.
      /// </summary>
      public virtual bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength) {
         return false;
      }

      /// <summary>
      /// Handles a dongle command frame; true when it is the reply to this command.
      /// </summary>
      public virtual bool ReceiveDcCommand(DongleCommandProtocol.DC_COMMAND dcCommand, byte[] parameter, byte parameterLength) {
         return false;
      }

      /// <summary>
      /// Handles an LLC message from the receiver; true when it is the reply to this command.
      /// </summary>
      public virtual bool ReceiveLlcCommand(LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length) {
         return false;
      }

      protected Result SendMeltafenMon(uint macAddr, MeltafenMonProtocol.NBVMON_COMMAND command, byte[] parameter) {
         return MeltafenMonProtocol.Instance().Send(FtdiDriver.Instance(), macAddr, command, parameter) ? Result.Success : Result.ErrorClosed;
      }

      private void OnReceiveMeltafenMon(uint timeStamp, uint macAddr, MeltafenMonProtocol.NBVMON_COMMAND command, byte[] parameter, byte parameterLength) {
         if (macAddr != MacAddr)
            return;
         lock (sync) {
            if (waiting && ReceiveMeltafenMonCommand(command, parameter, parameterLength))
               replied.Set();
         }
      }

      private void OnReceiveDc(uint timeStamp, DongleCommandProtocol.DC_COMMAND command, byte[] parameter, byte parameterLength) {
         lock (sync) {
            if (waiting && ReceiveDcCommand(command, parameter, parameterLength))
               replied.Set();
         }
      }

      private void OnReceiveLlc(uint timeStamp, uint macAddr, LlcProtocol.LlcMessageTypes messageType, byte[] data, byte offset, byte length) {
         if (macAddr != MacAddr)
            return;
         lock (sync) {
            if (waiting && ReceiveLlcCommand(messageType, data, offset, length))
               replied.Set();
         }
      }
   }
}
