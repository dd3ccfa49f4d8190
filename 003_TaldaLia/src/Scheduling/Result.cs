namespace TaldaLia.Scheduling {
   /// <summary>
   /// Result of a command or task execution.
   /// </summary>
   enum Result {
      /// <summary>
      /// Pinned to 0: callers test result != 0 for failure.
      /// </summary>
      Success = 0,
      /// <summary>
      /// No final answer yet (more reply frames follow).
      /// </summary>
      None,
      ErrorResponse,
      ErrorTimeout,
      ErrorNoFW,
      ErrorBattery,
      ErrorNotAllowed,
      ErrorClosed,
      ErrorTesterSelftest,
      Exception
   }
}
