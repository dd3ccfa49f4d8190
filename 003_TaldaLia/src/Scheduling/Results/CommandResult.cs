namespace TaldaLia.Scheduling.Results {
   /// <summary>
   /// Result of the last execution of a command; same members and values as Result.
   /// </summary>
   enum CommandResult {
      Success = Result.Success,
      None = Result.None,
      ErrorResponse = Result.ErrorResponse,
      ErrorTimeout = Result.ErrorTimeout,
      ErrorNoFW = Result.ErrorNoFW,
      ErrorBattery = Result.ErrorBattery,
      ErrorNotAllowed = Result.ErrorNotAllowed,
      ErrorClosed = Result.ErrorClosed,
      ErrorTesterSelftest = Result.ErrorTesterSelftest,
      Exception = Result.Exception
   }
}
