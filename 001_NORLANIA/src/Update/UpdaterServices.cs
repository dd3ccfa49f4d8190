/*
 * Wraps one HttpClient for the update feature: it reads a JSON document into a given type and
 * streams a file to disk. GetJsonAsync reports failures as exceptions, whereas DownloadFileAsync
 * reports them by returning false and removes any file it left behind.
 */
using NORLANIA.Server;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace NORLANIA.Update
{
    public class UpdaterServices
    {
        private readonly HttpClient _httpClient;

        public UpdaterServices()
        {
            _httpClient = new HttpClient();
        }

        public async Task<T> GetJsonAsync<T>(string url)
        {
            // Checked before the try, so this InvalidOperationException reaches the caller as is,
            // not wrapped like the errors below.
            if (!RequestControl.IsNetworkAvailable)
                throw new System.InvalidOperationException("It looks like you're not connected to the internet. Please check your connection and try again.");
            try
            {
                using var response = await _httpClient.GetAsync(url);
                // A non-success status becomes an HttpRequestException, which the first catch
                // rethrows as a plain Exception keeping this message; anything else, such as
                // malformed JSON, gets the "Unable to reach" message.
                if (!response.IsSuccessStatusCode) throw new HttpRequestException("Something went wrong while communicating with the server.");
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new Exception($"Unable to reach the update server. Error: {ex.Message}", ex);
            }
        }

        public async Task<bool> DownloadFileAsync(string fileUrl, string destinationPath, IProgress<double> progress = null, CancellationToken cancellationToken = default)
        {
            // Clears an old copy first; if it can't be deleted, FileMode.Create below still
            // truncates it, or throws if it is locked, which ends in false.
            if (File.Exists(destinationPath))
            {
                try
                {
                    File.Delete(destinationPath);
                }
                catch (Exception deleteEx)
                {
                    Console.WriteLine($"Failed to delete existing file: {deleteEx.Message}");
                }
            }

            bool downloadCompleted = false;

            try
            {
                // ResponseHeadersRead returns once headers arrive, so the body is streamed in
                // chunks of up to 8192 bytes instead of being buffered in memory.
                using var response = await _httpClient.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                response.EnsureSuccessStatusCode();

                long totalBytes = response.Content.Headers.ContentLength ?? -1L;
                // Without a Content-Length the total is -1, and no progress is reported.
                bool canReportProgress = totalBytes != -1 && progress != null;

                using var contentStream = await response.Content.ReadAsStreamAsync();
                using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

                var buffer = new byte[8192];
                long totalRead = 0;
                int bytesRead;

                while (true)
                {
                    var readTask = contentStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                    // Each read races a fresh five-second delay, so the limit applies to each
                    // chunk, not to the whole download.
                    var timeoutTask = Task.Delay(TimeSpan.FromSeconds(5), cancellationToken); // 5 seconds inactivity timeout

                    var completedTask = await Task.WhenAny(readTask, timeoutTask);

                    if (completedTask == timeoutTask)
                    {
                        throw new TimeoutException("No data received in the last 5 seconds.");
                    }

                    bytesRead = await readTask;
                    if (bytesRead == 0) break; // End of stream
                    
                    await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                    totalRead += bytesRead;

                    if (canReportProgress)
                    {
                        // For a 4,000,000-byte file, after 1,000,000 bytes this reports 25.0.
                        double percent = ((double)totalRead / totalBytes) * 100.0;
                        progress?.Report(percent);
                    }

                }
                // Set only after a zero-byte read ends the stream, so every earlier exit counts as
                // incomplete.
                downloadCompleted = true; // Success
                return true;
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("Download canceled by user or application.");
                return false;
            }
            catch (TimeoutException tex)
            {
                Console.WriteLine($"Download failed: {tex.Message}");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Download failed: {ex.Message}");
                return false;
            }
            finally
            {
                // The using declarations close both streams when the try block exits, before this
                // runs, so the partial file can be deleted.
                if (!downloadCompleted && File.Exists(destinationPath))
                {
                    try
                    {
                        File.Delete(destinationPath);
                    }
                    catch (Exception deleteEx)
                    {
                        Console.WriteLine($"Failed to delete incomplete file: {deleteEx.Message}");
                    }
                }
            }
        }
    }
}
