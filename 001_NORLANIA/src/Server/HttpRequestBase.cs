/*
 * Shared send loop for the server requests. A subclass supplies the URL, the body through
 * CreateContent and the parsing through HandleResponse. SendAsync wraps these with a
 * server-enabled check, a lock, network and global-block checks, session refresh, retries and
 * status-bar updates. Failure counting lives in RequestControl and is shared by all request types.
 * A reply with any HTTP status goes to HandleResponse; only exceptions during the send lead to a
 * retry.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using NORLANIA.license;
using NORLANIA.Util;

namespace NORLANIA.Server
{
    public abstract class HttpRequestBase<TResponse>
    {
        /// <summary>
        /// Because this is a static field in a generic class, one lock exists per TResponse.
        /// Requests with the same response type wait for each other, but requests with different
        /// response types can run at the same time.
        /// </summary>
        private static readonly AsyncLock _mutex = new AsyncLock();

        protected abstract string Url { get; }

        protected abstract TResponse HandleResponse(HttpResponseMessage response, string responseBody);

        protected virtual HttpMethod Method => HttpMethod.Post;
        protected virtual HttpContent CreateContent() => null;
        /// <summary>
        /// Each attempt gets its own cancellation source with this limit. With the defaults, a
        /// failing call can take about two 5 s sends plus two 500 ms pauses.
        /// </summary>
        protected virtual TimeSpan RequestTimeout => TimeSpan.FromSeconds(5);

        protected virtual int MaxRetries => 2;

        /// <summary>
        /// A refresh is attempted only when this and the sessionRequiredByRequest argument are both
        /// true and the current session is invalid.
        /// </summary>
        protected virtual bool RequiresSession => true;

        public async Task<TResponse> SendAsync(bool sessionRequiredByRequest = true)
        {
            // Checked before taking the lock, so a disabled server fails at once instead of
            // waiting behind another request.
            if (!NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.ContextStore>().Settings.server_active)
            {
                throw new InvalidOperationException("Invalid call to SendAsync: the operation should have been disabled, eiter at the UI level or in the code.");
            }

            // only one request at a time
            using (await _mutex.LockAsync())
            {
                if (!RequestControl.IsNetworkAvailable)
                {
                    SetResponseStatusbarIcon();
                    throw new InvalidOperationException("It looks like you're not connected to the internet. Please check your connection and try again.");
                }

                if (RequestControl.IsTimeout)
                {
                    SetResponseStatusbarIcon();
                    throw new InvalidOperationException("Request are temporarily blocked due to global timeout. Too many failed request attempts.");
                }

                bool isSessionStillValid = true;

                // Running inside the lock keeps requests of the same response type from refreshing
                // at once. A failed refresh throws without touching the failure counter.
                if (RequiresSession && !(SessionManager.IsSessionValid) && (sessionRequiredByRequest))
                {
                    isSessionStillValid = await SessionManager.RefreshSessionAsync();

                    if (!isSessionStillValid)
                    {
                        throw new InvalidOperationException("Session refresh failed.");
                    }
                }

                int attempt = 0;

                while (attempt < MaxRetries)
                {
                    attempt++;
                    bool parsing = false;

                    try
                    {
                        using (var client = new HttpClient())	
                        {
                            using (var cts = new System.Threading.CancellationTokenSource(RequestTimeout))
                            {
                                using (var request = new HttpRequestMessage(Method, Url))
                                {
                                    // CreateContent runs on every attempt, so a retry sends a
                                    // freshly built body with the session token current at that
                                    // moment.
                                    var content = CreateContent();

                                    if (content != null)
                                    {
                                        request.Content = content;

                                        var contentLength = await request.Content.ReadAsByteArrayAsync();
                                        Console.WriteLine("Content size: " + contentLength.Length.ToString());
                                    }

                                    Console.WriteLine("\nStart send async: "+Util.UtcDateTime.ToUtcString(Util.UtcDateTime.Now(), "yyyy-MM-dd HH:mm:ss.fff"));
                                    // Shows the server as syncing while the send is in flight.
                                    // SetResponseStatusbarIcon later replaces this with ready or
                                    // off.
                                    NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.NORLANIAConfigurationsStore>().CurrentNORLANIAConfigurations.ServerStatus = NORLANIA.Models.ServerState.SYNC;

                                    var response = await client.SendAsync(request, cts.Token);
                                    Console.WriteLine("\nEnd send async: " + Util.UtcDateTime.ToUtcString(Util.UtcDateTime.Now(), "yyyy-MM-dd HH:mm:ss.fff"));
                                    var responseBody = await response.Content.ReadAsStringAsync();

                                    // Any reply, including an error status, shows the server
                                    // answered, so the failure streak is reset before parsing.
                                    RequestControl.IsServerReachable = true;
                                    RequestControl.ClearFailedRequestCounter();

                                    SetResponseStatusbarIcon();

                                    // Parsing runs inside the try, but an exception from it is
                                    // passed to the caller instead of starting another attempt.
                                    parsing = true;
                                    return HandleResponse(response, responseBody);
                                }
                            }
                        }
                    }
                    catch (System.Threading.Tasks.TaskCanceledException ex) when (!ex.CancellationToken.IsCancellationRequested)
                    {
                        // Only cancellations whose token was not cancelled land here. Other
                        // cancellations fall through to the general catch below, which also lets
                        // the loop retry.
                        Console.WriteLine($"Request timed out (attempt {attempt}).");
                    }
                    catch (System.Net.Http.HttpRequestException rex) when (!parsing)
                    {
                        Console.WriteLine($"Unable to reach the server. This may be due to a network issue or the server being temporarily unavailable.");
                        Console.WriteLine($"Request failed (attempt {attempt}): {rex.Message}");
                        // Turns the status bar to off on the next SetResponseStatusbarIcon call.
                        // It stays unreachable until a later send gets a reply.
                        RequestControl.IsServerReachable = false;
                    }
                    catch (Exception ex) when (!parsing)
                    {
                        Console.WriteLine($"Request failed (attempt {attempt}): {ex.Message}");
                    }

                    await Task.Delay(500);
                }



                // Counts one failed call, not one per attempt. When this reaches RequestControl's
                // limit, the call starts the five-minute block and throws its own
                // TimeoutException, so the lines below run only for failures under the limit.
                RequestControl.IncreaseFailedRequestCounter();
                SetResponseStatusbarIcon();
                throw new TimeoutException("Request failed after multiple retries.");
            }
        }

        private void SetResponseStatusbarIcon()
        {
            if (!RequestControl.IsNetworkAvailable || !RequestControl.IsServerReachable || RequestControl.IsTimeout)
            {
                NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.NORLANIAConfigurationsStore>().CurrentNORLANIAConfigurations.ServerStatus = NORLANIA.Models.ServerState.OFF;
                return;
            }

            NORLANIA.App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.NORLANIAConfigurationsStore>().CurrentNORLANIAConfigurations.ServerStatus = NORLANIA.Models.ServerState.READY;
        }

    }
}
