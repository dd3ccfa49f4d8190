namespace NORLANIA.Stores
{
    /// <summary>
    /// Finite state machine states for Bluetooth test procedure 
    /// </summary>
    internal enum TestFSMState
    {
        /// <summary>
        /// The declared order gives 0, 1, 2, and an unset field is init.
        /// </summary>
        init,
        testing,
        finished,
    }
}
