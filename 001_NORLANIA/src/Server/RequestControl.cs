/*
 * A process-wide throttle shared by every request type. It counts failed calls, and when the count
 * reaches three it blocks all requests for five minutes, measured in local clock time.
 */
using System;
using System.Net.NetworkInformation;

namespace NORLANIA.Server
{
    public static class RequestControl
    {
        public static bool IsServerReachable { get; set; } = true;
        private static bool _isTimeout = false;
        private static DateTime _timeoutEnd = DateTime.MinValue;
        private static int _failedRequestCounter = 0;
        private static int _totalAllowedFailedRequests = 3;

        public static bool IsTimeout
        { 
            get
            {
                // Once no block is active, or the block has run out, a count left at the limit is
                // reset so the next failure starts a fresh streak. For example, the third failure
                // sets the block and leaves the count at 3, and the first IsTimeout read after the
                // five minutes clears it.
                if (!_isTimeout || DateTime.Now >= _timeoutEnd)
                {
                    if (_failedRequestCounter >= _totalAllowedFailedRequests)
                    {
                        ClearFailedRequestCounter();
                    }
                }

                return _isTimeout && DateTime.Now < _timeoutEnd;
            }
        }

        public static bool IsNetworkAvailable
        {
            get
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
        }

        public static void IncreaseFailedRequestCounter() 
        { 
            _failedRequestCounter++;

            if (_failedRequestCounter >= _totalAllowedFailedRequests)
            {
                RequestControl.SetGlobalTimeout(TimeSpan.FromMinutes(5));
                throw new TimeoutException($"Too many failed requests. Requests have been temporarily blocked.");
            }
        }

        public static void ClearFailedRequestCounter()
        {
            _failedRequestCounter = 0;
        }

        public static void SetGlobalTimeout(TimeSpan duration)
        {
            _isTimeout = true;
            _timeoutEnd = DateTime.Now.Add(duration);
        }

        public static void ClearGlobalTimeout()
        {
            // Only lowers the flag; the failure count is left unchanged.
            _isTimeout = false;
        }
    }
}
