using NORLANIA.Stores;
using NORLANIA.Util;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace NORLANIA.Server
{
    /// <summary>
    /// Holds the single process-wide session token and its expiry, and lets concurrent callers
    /// share one refresh.
    /// </summary>
    public static class SessionManager
    {
        /// <summary>
        /// Allows one refresh at a time, so callers that queue up behind it see the new token
        /// instead of each sending their own request.
        /// </summary>
        private static readonly SemaphoreSlim _refreshLock = new(1, 1);

        /// <summary>
        /// Unix milliseconds. Starting at zero makes the session count as expired until the first
        /// successful refresh.
        /// </summary>
        private static long _sessionValidUntil = 0;
        private static string? _sessionToken = null;


        // A flag indicating whether the current session is still valid.
        public static bool IsSessionValid
        {
            // Expiry is exclusive: at exactly the expiry millisecond the session is already
            // invalid.
            get { return UtcDateTime.NowUnixMilliseconds() < _sessionValidUntil; }
        }

        // The current session token.
        public static string? SessionToken
        {
            get { return _sessionToken; }
        }

        /// <summary>
        /// Sends a request to the server to renew the session token
        /// if the session has expired. Returns 'true' if the session token
        /// was successfully refreshed, or 'false' if the session token is expired
        /// and could not be refreshed.
        /// </summary>
        public static async Task<bool> RefreshSessionAsync()
        {
            Console.WriteLine("Refreshing session...");
            await _refreshLock.WaitAsync();

            try
            {
                // If someone else has refreshed the session already,
                // we don't need to do anything here.
                if (IsSessionValid)
                {
                    return true;
                }

                var request = new SessionRequest();
                // Any exception from building or sending the request lands in the catch below and
                // gives false.
                var response = await request.SendAsync(true);

                // Rejects a missing or empty id and an expiry that has already passed, so a stale
                // reply never replaces the stored token.
                if (!string.IsNullOrEmpty(response?.SessionId)
                    && response.ValidUntilUnixMs > UtcDateTime.NowUnixMilliseconds())
                {
                    _sessionToken = response.SessionId;
                    _sessionValidUntil = response.ValidUntilUnixMs;

                    Console.WriteLine($"-----SessionResponse-----");
                    // The token itself is masked in the console output.
                    Console.WriteLine("Session ID: ***");
                    Console.WriteLine($"ValidUntilUnixMs: {_sessionValidUntil}");
                    Console.WriteLine($"As DateTime: {UtcDateTime.ToUtcString(_sessionValidUntil, "yyyy-MM-dd HH:mm:ss.fff")}");
                    Console.WriteLine($"Current DateTime: {UtcDateTime.ToUtcString(UtcDateTime.Now(), "yyyy-MM-dd HH:mm:ss.fff")}");
                    Console.WriteLine("Session refreshed successfully.");

                    return true;
                }

                // On failure the previous token and expiry stay as they were.
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Session refresh failed: {ex.Message}");
                return false;
            }
            finally
            {
                // Released in finally so that a throwing request cannot leave later refreshes
                // waiting forever.
                _refreshLock.Release();
            }
        }
    }
}
